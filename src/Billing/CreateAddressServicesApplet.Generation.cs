/*
 * Holds the generation step of a wizard that creates address services from an address template,
 * plus the grid and control helpers it uses. CheckAssetType collects the METER-type services and
 * opens a compound meter popup when there are any. Otherwise DetermineMultipleSameServicePrompt
 * queries asset positions for addresses that allow duplicate services, and either asks the user to
 * confirm or calls CreateAddressServices directly. GenerateServicesAtAddress builds account fields
 * for the selected addresses and stores the committed ones in page state. The methods share
 * components in CompList, keyed by m_ADDRESSSERVICES, m_ADDRESSTEMPLATE and
 * m_ADDRESSTEMPLATESERVICES, and most build their Result by adding each step's Result with +=.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Data;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;
using Welririx.AssetManagement;
using Welririx.Billing;
namespace Welririx.Billing
{
	//Changes for task-PTPT00032243
	public partial class CreateAddressServicesApplet : VisualApplet
	{		
        /// <summary>
        /// Codes attached to the error Results this applet creates; in this file only NULLComponent
        /// and CONTROLNotFound are used.
        /// </summary>
        public struct ResultCodesApplet
        {
            public const long NULLComponent = 0L;
            public const long CONTROLNotFound = 1L;
            public const long NULLStateValue = 2L;
            public const long NOTFOUNDKey = 3L;
            public const long FAILEDOperation = 4L;
        }

        #region Private Methods
        /// <summary>
        /// Shows a localized message in one of two ways: as a validation message on the given
        /// control, or as an error message box when the control ID equals
        /// NullDefault.StringDefault.
        /// </summary>
        private Result DisplayMessage(string p_sMsgID, string p_strControlID, string p_sMessageValues)
        {
            Result res = Result.Success;
            string sMessage = p_sMsgID;
            // sMessage starts out holding the message ID and is passed by reference, so the
            // localized text replaces it once it is loaded.
            res += ServerApplication.Strings.LoadLocalString(ref sMessage, this, p_sMsgID);

            if (!p_strControlID.Equals(NullDefault.StringDefault))
            {
                // Only the {0} placeholder can be filled because a single value is passed; for
                // example "{0} is required" with "Area" becomes "Area is required". The
                // message-box branch below is never formatted.
                if (!p_sMessageValues.Equals(NullDefault.StringDefault))
                    sMessage = String.Format(sMessage, p_sMessageValues);
                res += Page.AddCommand(new CmdSetValidationMsg(p_strControlID, sMessage));
            }
            else
                res += OpenMessageBox(sMessage, CmdShowMessageBox.MessageBoxType.Error, "Create Address Services", "");

            return res;
        }

        /// <summary>
        /// Runs after the user closes the grid rearrange dialog, and writes the new row order back
        /// into the template before the grid is redrawn.
        /// </summary>
        public override Result GridRearrangeClosed(params Object[] args)
        {
            Result res = Result.Success;

            // The base handler runs first; if it fails, or no arguments were passed, its result is
            // returned as is and no reordering happens.
            res += base.GridRearrangeClosed(args);

            if (res.IsSuccess && args.Length > 0)
            {
                // The first argument must be the GridState of the grid that was rearranged;
                // anything else produces a CONTROLNotFound error.
                GridState gs = args[0] as GridState;
                if (gs != null)
                {
                    res += ModifyDisplayOrderAfterReArrange();
                    if (res.IsSuccess)
                    {
                        // The grid is refreshed only after the display orders were copied
                        // successfully, so it shows the updated order.
                        res += gs.Refresh(true);
                    }
                }
                else
                {
                    res += new Result(ResultCodesApplet.CONTROLNotFound, ResultSeverity.Error, "Unable to retrieve grid state from arguments");
                }
            }

            return res;
        }

        //TPW40685 LoadAddressTemplateServicesToBindGrid Unknown moniker:
        //         Decouple IAddressTemplateService to prevent moniker error
        private Result LoadAddressTemplateServicesToBindGrid(IAddressTemplate p_objAddressTemplate)
        {
            Result res = Result.Success;

            // The grid binds to this collection in CompList, so it is refilled in place rather
            // than replaced.
            IAddressTemplateServiceCollection objAddressTemplateServices = CompList.GetByID(m_ADDRESSTEMPLATESERVICES) as IAddressTemplateServiceCollection;
            if (objAddressTemplateServices != null)
            {
                // If Clear fails, the copy is skipped and the collection may be left partly
                // emptied.
                res += objAddressTemplateServices.Clear();
                if (res.IsSuccess)
                {
                    // Use CopyFrom to prevent error with moniker when CreateItems
                    // because the moniker points to IAddressTemplateService instead of the sub-class
                    res += objAddressTemplateServices.CopyFrom(p_objAddressTemplate.AddressTemplateServices);
                }
            }
            else
            {
                res += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, "Null object AddressTemplateServiceCollection in CompList in LoadAddressTemplateServicesToBindGrid().");
            }

            return res;
        }

        /// <summary>
        /// Copies each DisplayOrder from the grid's collection, which carries the user's new order,
        /// onto the template's own services with the same key.
        /// </summary>
        private Result ModifyDisplayOrderAfterReArrange()
        {
            Result res = Result.Success;

            IAddressTemplateServiceCollection objAddressTemplateServices = CompList.GetByID(m_ADDRESSTEMPLATESERVICES) as IAddressTemplateServiceCollection;
            if (objAddressTemplateServices != null)
            {
                //Fixed the DisplayOrder mixup by matching key to key.
                IAddressTemplate objAddressTemplate = CompList.GetByID(m_ADDRESSTEMPLATE) as IAddressTemplate;
                if (objAddressTemplate != null)
                {
                    // Nested scan that matches on AddressTemplateServiceKey rather than on
                    // position. For example, a template service with key 7 and order 1, whose grid
                    // row with key 7 now has order 3, gets order 3. A template service with no
                    // matching row keeps its old order.
                    foreach (IAddressTemplateService objAddressTemplateServiceFromAddressTemplate in objAddressTemplate.AddressTemplateServices)
                    {
                        foreach (IAddressTemplateService objAddressTemplateService in objAddressTemplateServices)
                        {
                            if (objAddressTemplateServiceFromAddressTemplate.AddressTemplateServiceKey.Equals(objAddressTemplateService.AddressTemplateServiceKey))
                            {
                                objAddressTemplateServiceFromAddressTemplate.DisplayOrder = objAddressTemplateService.DisplayOrder;
                                // Keys are taken as unique, so the scan stops at the first match.
                                break;
                            }
                        }
                    }
                }
                else
                {
                    res += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, "Null object AddressTemplate in CompList in ModifyDisplayOrderAfterReArrange().");
                }
            }
            else
            {
                res += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, "Null object AddressTemplateServiceCollection in CompList in ModifyDisplayOrderAfterReArrange().");
            }
            return res;
        }

        /// <summary>
        /// Shows at most one of the two edit boxes: consumption billable for CONSUMPTION services,
        /// impervious area for DRAINAGE services billed on impervious area only, and neither for
        /// every other service.
        /// </summary>
        private Result SetControlsVisibility(IAddressTemplateService p_objAddressTemplateService)
        { 
            Result res = Result.Success;
            //If the Service is CONSUMPTION, activate the consumption billable EditBox.
            if (p_objAddressTemplateService.ServiceOptions.ServiceType == ServiceDefinitionType.CONSUMPTION)
            {
                res += SetControlAttribute(m_CONSUMPTIONBILLABLEEditBox, "Visible", true);
                // The second box is changed only if the first call succeeded, so a failure can
                // leave the two boxes in a mixed state.
                if (res.IsSuccess) res += SetControlAttribute(m_IMPERVIOUSAREAEditBox, "Visible", false);
            }
            else if (p_objAddressTemplateService.ServiceOptions.ServiceType == ServiceDefinitionType.DRAINAGE && 
                     p_objAddressTemplateService.ServiceOptions.IsBillImperviousAreaOnly)
            {
                res += SetControlAttribute( m_CONSUMPTIONBILLABLEEditBox, "Visible", false);
                if (res.IsSuccess) res += SetControlAttribute(m_IMPERVIOUSAREAEditBox, "Visible", true);
            }
            else
            {
                res += SetControlAttribute(m_CONSUMPTIONBILLABLEEditBox, "Visible", false);
                if(res.IsSuccess) res += SetControlAttribute(m_IMPERVIOUSAREAEditBox, "Visible", false);
            }
            return res;
        }

        /// <summary>
        /// CHARGE services leave the service type box untouched; any other type is written as the
        /// enum value turned into a string.
        /// </summary>
        private Result  SetServiceTypeValue(IAddressTemplateService p_objAddressTemplateService)
        { 
            Result res = Result.Success;
            //Set the ServiceType Value.
            if(p_objAddressTemplateService.ServiceOptions.ServiceType != ServiceDefinitionType.CHARGE)
                res += SetControlValueContaining(m_SERVICETYPEEditBox, Converter.CastToString(p_objAddressTemplateService.ServiceOptions.ServiceType));
            return res;
        }

        //(57785) Added code to force the user to answer the AssetType specific fields.
        private Result CheckAssetType(IAddressTemplate p_objAddressTemplate, IAddressServiceCollection p_objAddressServices)
        {
            // p_objAddressTemplate is not used here; it is only passed on to the duplicate-service
            // check.
            Result res = Result.Success;

            IAddressServiceCollection objAddressServices = CompList.GetByID(m_ADDRESSSERVICES) as IAddressServiceCollection;
            if (objAddressServices != null)
            {
                // The shared collection is emptied and then refilled with only the METER-type
                // services from the incoming list. The full list is put back under this ID later,
                // if the duplicate prompt is shown.
                res += objAddressServices.Clear();
                foreach(IAddressService objAddressService in p_objAddressServices)
                {
                    if(objAddressService.ServiceOptions.AssetType == ServiceDefinitionAssetType.METER)
                    {
                        res += objAddressServices.Add(objAddressService);                    
                    }
                }

                // Any METER service sends the user to the compound meter popup first; the
                // duplicate check below runs only when there are none.
                if (objAddressServices.Count > 0)
                {
                    // The current page is saved to state before the popup opens, so the popup page
                    // can be told apart from the wizard pages.
                    SaveStateValue(m_SVCurrentPage, m_ADDRESSSERVICESCOMPOUNDMETERPOPUPPage);
                    string sTitle = NullDefault.StringDefault;
                    res += ServerApplication.Strings.LoadLocalString(ref sTitle, this, "Title");

                    // The popup URI is the applet's page path plus the popup page name, and its
                    // title is the localized "Title" string.
                    string sURI = this.PagePath + "/" + m_ADDRESSSERVICESCOMPOUNDMETERPOPUPPage;
                    res += OpenModalWindow(sURI, m_COMPOUNDPOPUPWIDTH, m_COMPOUNDPOPUPHEIGHT, sTitle);
                }
                else
                {
                    res += DetermineMultipleSameServicePrompt(p_objAddressTemplate, p_objAddressServices);
                }
            }
            else
            {
                res += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, "Null Component AddressServiceCollection in GetWaterMeterAddressServices().");
            }

            return res;
        }

        #region Task-300000496/500-Allow duplicate services for addresses with certain AMFAM
        #region Helper Method
        /// <summary>
        /// Determines if any of the addresses have certain AMFAM.
        /// </summary>
        /// <param name="addressList">List of available address keys.</param>
        /// <param name="assetType">AssetType to search.</param>
        /// <param name="isMultiplePositionExists">isMulitiPositionExists out parameter.</param>
        /// <returns>Result object</returns>
        private Result ExecuteAssetPositionsQuery(IList<int> addressList, ServiceDefinitionAssetType assetType, out bool isMultiplePositionExists)
        {
            // Sets the out flag to true when at least one asset location matches all three
            // criteria: its address is in the list, its asset type matches, and its position is
            // above 1.
            Result res = Result.Success;
            // The flag is set to false first, so it stays false if Load fails.
            isMultiplePositionExists = false;

            IAssetLocationCollection assetLocationCollection = ServerApplication.NewComponent<IAssetLocationCollection>();
            DBOperativeCollection selCrit = new DBOperativeCollection();

            selCrit.Add(new IDOperativeByCommonID("AssetManagement", "AssetLocation.Address.AddressKey", ComparisonOperator.In, addressList));
            selCrit.Add(new IDOperativeByCommonID("AssetManagement", "AssetLocation.AssetType.AssetType", ComparisonOperator.Equals, (int)assetType));
            // Position greater than 1 means the address already has a second or later asset of
            // this type. For example, addresses [10, 12] with a METER at position 2 on address 12
            // set the flag to true.
            selCrit.Add(new IDOperativeByCommonID("AssetManagement", "AssetLocation.Position", ComparisonOperator.Greater, 1));

            // This assignment replaces the earlier Success value, so the method returns exactly
            // the result of Load.
            res = assetLocationCollection.Load(selCrit);
            if (res.IsSuccess && assetLocationCollection.Count > 0)
            {
                isMultiplePositionExists = true;
            }

            return res;
        }
        #endregion
        #endregion
        /// <summary>
        /// Decides whether adding these services needs the user to confirm a duplicate service, or
        /// can go straight to CreateAddressServices with duplicates not allowed.
        /// </summary>
        private Result DetermineMultipleSameServicePrompt(IAddressTemplate p_objAddressTemplate,
                                                                    IAddressServiceCollection p_objAddressServices)
        {
            Result res = Result.Success;

            // The state value must be a List<int>; any other type or a missing value gives null
            // and takes the direct-create branch.
            IList<int> dupSvcKeys = GetStateValue(m_SVAddressAllowsDupSvc) as List<int>;
            // Used only to choose the singular or plural prompt wording.
            ArrayList addKeys = GetStateValue(m_SVSelectedAddressKeys) as ArrayList;

            bool isMultiPositionExists = false;
            // The checks run in a fixed order: water meter irrigation, then meter irrigation, then
            // meter. Each one runs only if the earlier ones found nothing, and only if some
            // incoming service has that asset type.
            if (dupSvcKeys != null && dupSvcKeys.Count > 0)
            {
                //Block when there's water meter irrigation
                if ((from x in p_objAddressServices.Cast<IAddressService>()
                     where x.ServiceOptions.AssetType == ServiceDefinitionAssetType.WATER_METER_IRRIGATION
                     select x.ServiceOptions.AssetType).Any())
                {
                    //------------------------------------------------------------------------------------------
                    //  Block the services for the selected addresses having Water Meter Irrigation AMFAM.
                    //------------------------------------------------------------------------------------------ 
                    res += ExecuteAssetPositionsQuery(dupSvcKeys, ServiceDefinitionAssetType.WATER_METER_IRRIGATION, out isMultiPositionExists);
                }

                //Block when there's metter irrigation
                if (!isMultiPositionExists)
                {
                    // Reached only when the water meter irrigation check did not set the flag,
                    // either because no such service was present or because no multi-position
                    // location was found.
                    if ((from x in p_objAddressServices.Cast<IAddressService>()
                         where x.ServiceOptions.AssetType == ServiceDefinitionAssetType.METER_IRRIGATION
                         select x.ServiceOptions.AssetType).Any())
                    {
                        //------------------------------------------------------------------------------------------
                        //  Block the services for the selected addresses having Meter Irrigation AMFAM.
                        //------------------------------------------------------------------------------------------ 
                        res += ExecuteAssetPositionsQuery(dupSvcKeys, ServiceDefinitionAssetType.METER_IRRIGATION, out isMultiPositionExists);
                    }
                }

                //Block when there's metter
                if (!isMultiPositionExists)
                {
                    // Last check. With a failed query the flag stays false, and the flow falls
                    // through to creating the services without the prompt.
                    if ((from x in p_objAddressServices.Cast<IAddressService>()
                         where x.ServiceOptions.AssetType == ServiceDefinitionAssetType.METER
                         select x.ServiceOptions.AssetType).Any())
                    {
                        //------------------------------------------------------------------------------------------
                        //  Block the services for the selected addresses having METER AMFAM.
                        //------------------------------------------------------------------------------------------ 
                        res += ExecuteAssetPositionsQuery(dupSvcKeys, ServiceDefinitionAssetType.METER, out isMultiPositionExists);
                    }
                }

                // Only the flag decides the branch; errors from the queries stay in res but do not
                // stop the direct-create call.
                if (isMultiPositionExists)
                {
                    //Save the AddAddressServices in the component list
                    CompList.RemoveByID(m_ADDRESSSERVICES);
                    // The entry is replaced with the full incoming collection, not the METER-only
                    // subset CheckAssetType may have stored, so the confirm handler can read it
                    // back.
                    CompList.Add(p_objAddressServices, m_ADDRESSSERVICES);

                    // Just change the content of the box from "Are you sure you want to add an additional
                    // service to the selected address(es)?" to "Are you sure you want to add an additional
                    // service to the fire sprinkler address?"
                    // TPW-47532 (replaced fireFighting with fire sprinkler)
                    if (addKeys.Count == 1)
                    {
                        // The answer is handled asynchronously by OnConfirmAllowDuplicateServices,
                        // so nothing is created on this path until the user responds.
                        res += OpenMessageBox(ServerApplication.Strings.LoadLocalString("PromptToAddDuplicateServiceSingleAddress", this),
                            CmdShowMessageBox.MessageBoxType.Ask,
                            new EventDelegate(OnConfirmAllowDuplicateServices),
                            new CmdShowMessageBox.MessageBoxButton[] { CmdShowMessageBox.MessageBoxButton.No });
                    }
                    else
                    {
                        // Same prompt as above with plural wording, used for more than one
                        // selected address.
                        res += OpenMessageBox(ServerApplication.Strings.LoadLocalString("PromptToAddDuplicateService", this),
                            CmdShowMessageBox.MessageBoxType.Ask,
                            new EventDelegate(OnConfirmAllowDuplicateServices),
                            new CmdShowMessageBox.MessageBoxButton[] { CmdShowMessageBox.MessageBoxButton.No });
                    }
                }
                else
                {
                    // No duplicate positions were found, so the services are created with multiple
                    // services disallowed.
                    res += CreateAddressServices(p_objAddressTemplate, p_objAddressServices, false);
                }
            }
            else
            {
                res += CreateAddressServices(p_objAddressTemplate, p_objAddressServices, false);
            }

            return res;
        }
        /// <summary>
        /// Creates an account-fields component for the current user, copies five classification
        /// codes from the template onto it, and adds account fields and services for every selected
        /// address key.
        /// </summary>
        private Result GenerateServicesAtAddress(IAddressTemplate p_objAddressTemplate, IAddressServiceCollection p_objAddressServices, bool allowMultipleServices)
        {
            Result res = Result.Success;

            #region Add Account Fields.
            if(res.IsSuccess)
            {
                // The moniker decides the concrete type; if the result is not an
                // IAddressAccountFields, an error is returned and nothing is generated.
                IAddressAccountFields objAddressAccountFields =
                    NewComponent(m_ADDRESSACCOUNTFIELDMoniker, this.CurrentUser) as IAddressAccountFields;
                if (objAddressAccountFields != null)
                {
                    //Set the ComponentCode values to the static object here.
                    objAddressAccountFields.AccountClass.Code = p_objAddressTemplate.AccountClass.Code;
                    objAddressAccountFields.AccountGroup.Code = p_objAddressTemplate.AccountGroup.Code;
                    objAddressAccountFields.AccountSubgroup.Code = p_objAddressTemplate.AccountSubgroup.Code;
                    objAddressAccountFields.Area.Code = p_objAddressTemplate.Area.Code;
                    objAddressAccountFields.BillingCycle.Code = p_objAddressTemplate.BillingCycle.Code;

                    // Without selected address keys in state, the codes are set but no accounts
                    // are added and the committed list is not saved.
                    if(res.IsSuccess && GetStateValue(m_SVSelectedAddressKeys) != null)
                    {
						ArrayList addKeys = GetStateValue(m_SVSelectedAddressKeys) as ArrayList;
                        // AddAccountFields fills this list with the addresses it commits.
                        ArrayList commitedAddresses = new ArrayList();

                        if (addKeys != null)
                        {
							//Added fix for Click Generate more than once will create additional service (GPS 66424)
							//Before run New Account Field need to clear the state value
							ClearStateValue(m_SVCommitedAddresses);
                            // Clearing first keeps committed addresses from an earlier Generate
                            // click from carrying over into this run.
                            res += objAddressAccountFields.AddAccountFields(addKeys, commitedAddresses, p_objAddressServices, allowMultipleServices);
                        }

                        if (res.IsSuccess)
                        {
                            // Runs even when the keys were not an ArrayList; in that case an empty
                            // committed list is saved.
                            SaveStateValue(m_SVCommitedAddresses, commitedAddresses);
                        }
                    }
                }
                else
                {
                    res += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, "Unable to create AddressAccountFields object in OnGenerateAccountFieldAndServices().");
                }
            }
            #endregion

            return res;
        }

        #endregion
	}
}
