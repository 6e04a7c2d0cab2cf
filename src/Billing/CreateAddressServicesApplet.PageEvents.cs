/*
 * Event handlers for a page that attaches billing services to addresses through an address
 * template, plus private helpers for route and address search. Every handler starts from
 * Result.Success, adds each step's Result with +=, and usually runs later steps only while
 * IsSuccess holds. Most handlers read shared components from CompList by ID (the address template,
 * the template service, the route) and change them in place. Choices that must survive postbacks
 * are kept with SaveStateValue: the current popup page, whether the template ID box is editable,
 * selected address keys and the last search grid. Client-side effects such as visibility, enabling
 * and focus are queued as Page commands, not set on controls directly.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Data;
using Welririx.Core.Data.Paging;
using Welririx.UI.Web;
using Welririx.UI.Web.Events;
using Welririx.MeterManagement.Water;
using Welririx.UI.Web.Controls;

namespace Welririx.Billing
{
    public partial class CreateAddressServicesApplet : VisualApplet
    {
        #region Methods

        #region ACCOUNT FIELDS AND SERVICES SECTION

        /// <summary>
        /// Opens the add-service popup, but only when the template in CompList already has a key
        /// above zero; with no key it quietly returns success. The current page is saved before
        /// SetAddressTemplateService runs, which gets the template key and 1 as its arguments.
        /// </summary>
        public Result OnClickAddAddressTemplateService()
        {
            Result result = Result.Success;
            IAddressTemplate objAddressTemplate = CompList.GetByID(m_ADDRESSTEMPLATE) as IAddressTemplate;
            if (null != objAddressTemplate)
            {
                if (objAddressTemplate.AddressTemplateKey > 0)
                {
                    //1.Open AssociateAddressTemplateService in pop up page.
                    if (result.IsSuccess)
                    {
                        // Runs first, so a failure to open the modal window stops the state save
                        // and the service setup below.
                        result += OpenModalWindow(this.PagePath + "/" + m_ASSOCIATEADDRESSTEMPLATESERVICEPage, m_WIDTH, m_HEIGHT, m_PAGETITLE);
                    }
                    //2. Set the default Address Template Service for Account Fields Services Definition
                    if (result.IsSuccess)
                    {
                        this.SaveStateValue(m_SVCurrentPage, m_ASSOCIATEADDRESSTEMPLATESERVICEPage);
                        result += SetAddressTemplateService(objAddressTemplate.AddressTemplateKey, 1);
                    }
                }
            }
            else
            {
                // When the template component is missing, an error Result is returned and no popup
                // is opened.
                result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, "Null object AddressTemplate in CompList in OnClickAddAddressTemplateService().");
            }
            return result;
        }

        /// <summary>
        /// Deletes the service selected for deletion in the services grid from the in-memory
        /// template. Its quantity and garbage field collections are emptied, it is removed, the
        /// display order of the services left is recomputed, and the grid is refreshed.
        /// </summary>
        public Result OnClickDeleteAddressTemplateService()
        {
            Result result = Result.Success;
            GridState objGrid = GetControlValueContaining(GetDecoratedName(m_ADDRTMPLTSERVICESGrid)) as GridState;
            if (objGrid != null)
            {
                // Stays at the null default when no service in the collection matches the key, and
                // that value is still passed to SetDisplayOrderForAddressTemplateServices.
                int iOldDisplayOrder = NullDefault.IntDefault;
                // Only the first deleted key is handled, even if the grid state reports several.
                int iAddressTemplateServiceKey = Converter.CastToInt(objGrid.DeletedKeys[0]);
                if (iAddressTemplateServiceKey != NullDefault.IntDefault)
                {
                    IAddressTemplate objAddressTemplate = CompList.GetByID(m_ADDRESSTEMPLATE) as IAddressTemplate;
                    if (null != objAddressTemplate)
                    {
                        foreach (IAddressTemplateService itemAddrTmpltSvc in objAddressTemplate.AddressTemplateServices)
                        {
                            if (itemAddrTmpltSvc.AddressTemplateServiceKey == iAddressTemplateServiceKey)
                            {
                                // Child field collections are emptied before the parent is
                                // removed. If either Clear fails, the loop stops with the service
                                // still in the template.
                                result += itemAddrTmpltSvc.AddressTemplateQuantityFields.Clear();
                                if (result.IsSuccess)
                                {
                                    result += itemAddrTmpltSvc.AddressTemplateGarbageFields.Clear();
                                }
                                if (!result.IsSuccess) break;

                                // Captured before removal so the services after the gap can be
                                // renumbered against the old position.
                                iOldDisplayOrder = itemAddrTmpltSvc.DisplayOrder;
                                result += objAddressTemplate.AddressTemplateServices.Remove(itemAddrTmpltSvc);
                                // Leaves the loop right after Remove, so enumeration does not go
                                // on over the changed collection.
                                break;
                            }
                        }
                        if (result.IsSuccess)
                        {
                            // Reordering and the grid refresh run only if the clears and the
                            // removal all succeeded.
                            result += SetDisplayOrderForAddressTemplateServices(objAddressTemplate, iOldDisplayOrder);
                            if (result.IsSuccess)
                            {
                                result += RefreshAddressTemplateServiceGrid();
                            }
                        }
                    }
                    else
                    {
                        result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, "Null object AddressTemplate in CompList in OnClickDeleteAddressTemplateService().");
                    }
                }
                else
                {
                    result += new Result(this, ResultCodesApplet.NOTFOUNDKey, ResultSeverity.Error, "AddressTemplateServiceKey not found in OnClickDeleteAddressTemplateService().");
                }
            }
            else
            {
                result += new Result(this, ResultCodesApplet.CONTROLNotFound, ResultSeverity.Error, "gdAddressTemplateServices (Grid) Control not found in OnClickDeleteAddressTemplateService().");
            }
            return result;
        }

        /// <summary>
        /// Opens the same popup as the add handler, but for an existing service. Its arguments are
        /// swapped compared with the add path: 1 first, then the service key taken from the event
        /// argument.
        /// </summary>
        public Result OnClickEditAddressTemplateService(object p_objAddressTemplateServiceKey)
        {
            Result result = Result.Success;

            // Rejects a null argument and any argument whose string form is not longer than the
            // null-default integer, and reports that as a missing key.
            if ((null != p_objAddressTemplateServiceKey) && (Converter.CastToString(p_objAddressTemplateServiceKey).Length > NullDefault.IntDefault))
            {
                //1.Open AssociateAddressTemplateService in pop up page.
                result += OpenModalWindow(this.PagePath + "/" + m_ASSOCIATEADDRESSTEMPLATESERVICEPage, m_WIDTH, m_HEIGHT, m_PAGETITLE);
                //2. Set the default Address Template Service for Account Fields Services Definition
                if (result.IsSuccess)
                {
					// The page name is stored only after the modal opens successfully, so a failed
					// open leaves the previous current-page state in place.
					this.SaveStateValue(m_SVCurrentPage, m_ASSOCIATEADDRESSTEMPLATESERVICEPage);
					result += SetAddressTemplateService(1, Converter.CastToInt(p_objAddressTemplateServiceKey));
                }
            }
            else
            {
                result += new Result(this, ResultCodesApplet.NOTFOUNDKey, ResultSeverity.Error, "AddressTemplateService Key not found in OnClickEditAddressTemplateService().");
            }
            return result;
        }

        /// <summary>
        /// Passes the text now in the template ID box to the template ID search applet as its
        /// starting value. OnCloseAddressTemplateID is registered as the callback that receives the
        /// user's pick.
        /// </summary>
        public Result OnClickPopupAddressTemplateIDs()
        {
            Result result = Result.Success;
            string strTemplateId = Converter.CastToString(GetControlValueContaining(m_TEMPLATEIDEditBox));
            result += CallChildApplet(m_ADDRESSTEMPLATETEMPLATEIDSEARCHAPPLETMoniker, new EventDelegate(OnCloseAddressTemplateID), strTemplateId);
            return (result);
        }

        /// <summary>
        /// Resets the page so a new template can be chosen; it undoes what
        /// OnClickViewModifyAccountFieldsAndServices sets up. The template component is cleared,
        /// the services area is swapped for the blank page, the ID box is made editable again and
        /// emptied, and the labels are switched back.
        /// </summary>
        public Result OnClickSpecifyDifferentTemplate()
        {
            Result result = Result.Success;
            IAddressTemplate objAddressTemplate = CompList.GetByID(m_ADDRESSTEMPLATE) as IAddressTemplate;
            if (null != objAddressTemplate)
            {
                result += objAddressTemplate.Clear();
            }
            else
            {
                result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, "Null object AddressTemplate in CompList in OnClickSpecifyDifferentTemplate().");
            }
            //2. Hide Account Fields and Services surrogate control (that will be used to load the different templates), hide template change prompt
            //view mod label and make the template id edit box editable
            if (result.IsSuccess)
            {
                // Runs only if clearing succeeded; a missing template component also stops it,
                // because an error Result was already added.
                result += SwapView(m_ACCOUNTFIELDSANDSERVICESUcc, PagePath + "/" + m_CREATEADDRESSSERVICESBLANKPage);
            }
            if (result.IsSuccess)
            {
                // The saved state mirrors the enabled attribute queued just below, so later
                // requests can restore the ID box as editable.
                this.SaveStateValue(m_SVTemplateIDEnabled, true);
                result += this.Page.AddCommand(new CmdSetControlAttribute(m_SPECIFYDIFFERENTTEMPLATELabel, "Visible", false));
                result += this.Page.AddCommand(new CmdSetControlAttribute(m_TEMPLATEIDEditBox, "enabled", true));
                result += this.Page.AddCommand(new CmdSetControlAttribute(m_VIEWMODIFYACCOUNTFIELDSANDSERVICESLabel, "Visible", true));
                result += this.Page.AddCommand(new CmdSetFocus(m_TEMPLATEIDEditBox));
                result += SetControlValueContaining(m_TEMPLATEIDEditBox, NullDefault.StringDefault);
            }
            return result;
        }

        /// <summary>
        /// Checks the entered template ID and, when it resolves to a template whose key is above 1,
        /// shows the account fields and services area. The ID box is then locked and the services
        /// grid is loaded.
        /// </summary>
        public Result OnClickViewModifyAccountFieldsAndServices()
        {
            Result result = Result.Success;
            IAddressTemplate objAddressTemplate = CompList.GetByID(m_ADDRESSTEMPLATE) as IAddressTemplate;
            if (null != objAddressTemplate)
            {
                // An empty template ID shows the required-template message on the ID box and skips
                // validation.
                if (objAddressTemplate.TemplateID.Length > 0)
                {
                    // Editable is saved before validation. It is switched to false only after the
                    // services view has been swapped in, so a template that does not resolve
                    // leaves the ID box editable.
                    this.SaveStateValue(m_SVTemplateIDEnabled, true);
                    //1. Validate AddressTemplate
                    result += ValidateAddressTemplateID(objAddressTemplate);
                    // Checked whatever ValidateAddressTemplateID returned: a key of 1 or less
                    // means nothing is swapped or loaded, while any earlier error stays in result.
                    if (objAddressTemplate.AddressTemplateKey > 1)
                    {
                        result += SwapView(m_ACCOUNTFIELDSANDSERVICESUcc, PagePath + "/" + m_CREATEADDRESSSERVICESACCOUNTFIELDSANDSERVICESASCXPage);
                        //2. Show/Hide Labels
                        if (result.IsSuccess)
                        {
                            this.SaveStateValue(m_SVTemplateIDEnabled, false);
                            result += this.Page.AddCommand(new CmdSetControlAttribute(m_SPECIFYDIFFERENTTEMPLATELabel, "Visible", true));
                            result += this.Page.AddCommand(new CmdSetControlAttribute(m_TEMPLATEIDEditBox, "enabled", false));
                            result += this.Page.AddCommand(new  CmdSetControlAttribute(m_VIEWMODIFYACCOUNTFIELDSANDSERVICESLabel, "Visible", false));
                        }
                        //3. Load and Bind Grid
                        if (result.IsSuccess)
                        {
                            // The grid is bound last, after the view holding it has been swapped
                            // in and the labels changed.
                            result += LoadAddressTemplateServicesToBindGrid(objAddressTemplate);
                        }
                    }
                }
                else
                {
                    result += DisplayMessage(m_REQUIREDADDRESSTEMPLATE, m_TEMPLATEIDEditBox, NullDefault.StringDefault);
                }
            }
            else
            {
                result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, "Null object AddressTemplate in CompList in OnClickShowAddressTemplateSection().");
            }
            return result;
        }

        /// <summary>
        /// Callback for the add/edit service popup; the keys it is passed are ignored and only the
        /// services grid is refreshed.
        /// </summary>
        public Result OnCloseAddEditAddressTemplateService(params object[] p_objKeys)
        {
            Result result = Result.Success;
            result += RefreshAddressTemplateServiceGrid();
            return result;
        }

        /// <summary>
        /// Callback from the template ID search applet. Only a GridState first argument is acted
        /// on; anything else returns success with no change.
        /// </summary>
        public Result OnCloseAddressTemplateID(params object[] p_objAddressTemplateID)
        {
            Result result = Result.Success;
            if (p_objAddressTemplateID.Length > 0 && p_objAddressTemplateID[0] is GridState)
            {
                GridState objGrid = p_objAddressTemplateID[0] as GridState;
                if (null != objGrid)
                {
                    // Uses the first selected row and copies its TemplateID cell into the control
                    // named by VContext.SourceID, the control that raised the event, rather than
                    // into a fixed control.
                    GridState.GridRow grdrow = objGrid.SelectedRows[0];
                    string strAddressTemplateID = Converter.CastToString(grdrow.Cells["AddressTemplate.TemplateID"].Value);
                    result += SetControlValue(base.VContext.SourceID, strAddressTemplateID);
                    if (result.IsSuccess)
                    {
                        result += this.Page.AddCommand(new CmdSetFocus(m_TEMPLATEIDEditBox));
                    }
                }
            }
            return result;
        }

        #endregion


        #region SERVICE DEFINITION SECTION

        /// <summary>
        /// Copies the loaded service options into the definition edit boxes: both service class
        /// codes, consumption percentage and service type. It switches the toggle label to "Edit",
        /// sets control visibility and fills the impervious-area box with 100 or 0. The label value
        /// decides which branch OnClickLoadOrEditServiceDefinition takes next time.
        /// </summary>
        public Result SetControlVisiblityOnLoadServices()
        {
            IAddressTemplateService objService = CompList.GetByID(m_ADDRESSTEMPLATESERVICE) as IAddressTemplateService;
            Result result = Result.Success;
            result += SetControlValueContaining(m_SERVICECLASS1EditBox, objService.ServiceOptions.ServiceClass1.Code);
            result += SetControlValueContaining(m_SERVICECLASS2EditBox, objService.ServiceOptions.ServiceClass2.Code);
            result += SetControlValueContaining(m_CONSUMPTIONBILLABLEEditBox, objService.ServiceOptions.ConsumptionPercentage);
            result += SetControlValueContaining(m_SERVICETYPEEditBox, Converter.CastToString(objService.ServiceOptions.ServiceType));
            result += SetControlValueContaining(m_LOADOREDITSERVICELable, "Edit");

            if (result.IsSuccess)
            {
                result += SetControlsVisibility(objService);
            }

            // Impervious area has only two values: 100 when the option bills impervious area only,
            // otherwise 0.
            if (objService.ServiceOptions.IsBillImperviousAreaOnly)
            {
                result += SetControlValueContaining(m_IMPERVIOUSAREAEditBox, 100);
            }
            else
            {
                result += SetControlValueContaining(m_IMPERVIOUSAREAEditBox, 0);
            }
            if (result.IsSuccess)
            {
                // Runs last, with false as its argument; the reverse path in
                // OnClickLoadOrEditServiceDefinition passes true.
                result += DisableServiceDefEditBoxes(false);
            }
            return (result);
        }

        /// <summary>
        /// Toggles the service definition between Load and Edit, but only for a service whose key
        /// is 1 or less; for higher keys nothing happens.
        /// </summary>
        public Result OnClickLoadOrEditServiceDefinition()
        {
            Result result = Result.Success;
            IAddressTemplateService objAddrTmpltSvc = CompList.GetByID(m_ADDRESSTEMPLATESERVICE) as IAddressTemplateService;
            if (null != objAddrTmpltSvc)
            {
                if (objAddrTmpltSvc.AddressTemplateServiceKey<= 1)
                {
                    string strLabel = Converter.CastToString(GetControlValueContaining(m_LOADOREDITSERVICELable));
                    // Compared in upper case, so "Load", "LOAD" and "load" all take the load
                    // branch and any other text takes the edit-reset branch.
                    if (strLabel.ToUpper().Equals("LOAD"))
                    {
                        // A blank service name shows the required-service message on the service
                        // box instead of validating.
                        if (!(objAddrTmpltSvc.ServiceOptions.ServiceDefinition.Service.Equals(NullDefault.StringDefault)))
                        {
                            bool bOk = true;
                            result += ValidateServiceDefinition(objAddrTmpltSvc, out bOk);
                            if (result.IsSuccess)
                            {
                                // ValidateServiceDefinition can succeed yet report bOk false; in
                                // that case nothing is loaded and no error is added.
                                if (bOk)
                                {
                                    result += SetControlVisiblityOnLoadServices();
                                }
                            }
                        }
                        else
                        {
                            result += DisplayMessage(m_REQUIREDSERVICE, m_SERVICEEditBox, NullDefault.StringDefault);
                        }
                    }
                    else
                    {
                        // Edit branch: the label goes back to "Load" and both field collections
                        // are cleared. Both Clear calls run even if the first fails, but the edit
                        // boxes are changed only if all three steps succeeded.
                        result += SetControlValueContaining(m_LOADOREDITSERVICELable, "Load");
                        result += objAddrTmpltSvc.AddressTemplateGarbageFields.Clear();
                        result += objAddrTmpltSvc.AddressTemplateQuantityFields.Clear();
                        if (result.IsSuccess)
                        {
                            result += DisableServiceDefEditBoxes(true);
                        }
                    }
                }                
            }
            else
            {
                result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, "Null object AddressTemplateService in CompList in OnClickLoadOrEditServiceDefinition().");
            }
            return result;
        }

        /// <summary>
        /// Opens the service definition manager with "Address" as its argument.
        /// OnSelectServiceDefinition is the callback that receives the chosen options key.
        /// </summary>
        public Result OnClickPopupServiceDefinition()
        {
            Result result = Result.Success;
            result += CallChildApplet(m_MANAGESERVICEDEFINITIONAPPLETMoniker, new EventDelegate(OnSelectServiceDefinition), "Address");
            if (!result.IsSuccess)
            {
                result += new Result(this, ResultCodesApplet.FAILEDOperation, ResultSeverity.Error, "Unable to perform operation in OnClickPopupServiceDefinition().");
            }
            return result;
        }

        /// <summary>
        /// Saves the current service only after the page controls pass validation and every present
        /// service field value passes validation. A failed page validation returns success without
        /// doing anything.
        /// </summary>
        public Result OnSaveAddressTemplateService()
        {
            Result result = Result.Success;
            if (ValidatePageControls())
            {
                IAddressTemplateService objAddrTmpltService = CompList.GetByID(m_ADDRESSTEMPLATESERVICE) as IAddressTemplateService;
                if (null != objAddrTmpltService)
                {
                    bool bOk = true;
                    // One slot per service field. Slot i-1 holds field i, so a field box that is
                    // not present keeps 0.0 in its slot.
                    double[] dDefaultValues = new double[3];
                    for (int icount = 1; icount <= 3; icount++)
                    {
                        // Builds names ebServiceField1 to ebServiceField3; only fields whose
                        // control value exists are validated.
                        if (null != GetControlValueContaining(string.Concat("ebServiceField", icount)))
                        {
                            result += ValidateServiceFieldValues(icount, ref bOk, ref dDefaultValues[icount - 1]);
                        }
                        // Stops at the first field that fails or is rejected, so later fields are
                        // not validated and their slots stay at whatever they held.
                        if ((!result.IsSuccess) || (!bOk))
                            break;
                    }
                    if (result.IsSuccess)
                    {
                        if (bOk)
                        {
                            // A service whose key is exactly 1 may only be saved after its
                            // definition was loaded. If the label still reads Load, the
                            // not-clicked-load message is shown and nothing is saved. Any other
                            // key saves directly.
                            if (objAddrTmpltService.AddressTemplateServiceKey == 1)
                            {
                                string strLabel = Converter.CastToString(GetControlValueContaining(m_LOADOREDITSERVICELable));
                                if (strLabel.ToUpper().Equals("LOAD"))
                                {
                                    result += DisplayMessage(m_NOTCLICKEDLOADLINK, NullDefault.StringDefault, NullDefault.StringDefault);
                                }
                                else
                                {
                                    result += SaveAddressTemplateService(objAddrTmpltService, dDefaultValues);
                                }
                            }
                            else
                            {
                                result += SaveAddressTemplateService(objAddrTmpltService, dDefaultValues);
                            }
                        }
                    }
                }
                else
                {
                    result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, "Null object AddressTemplateService in CompList in OnSaveAddressTemplateService().");
                }
            }
            return result;
        }

        /// <summary>
        /// Sets the options key from the first argument and reloads ServiceOptions by that key. A
        /// null or empty argument list returns success with no change.
        /// </summary>
        public Result OnSelectServiceDefinition(params object[] p_objServiceOption)
        {
            Result result = Result.Success;
            if ((null != p_objServiceOption) && (p_objServiceOption.Length > 0))
            {
                IAddressTemplateService objAddrTmpltService = CompList.GetByID(m_ADDRESSTEMPLATESERVICE) as IAddressTemplateService;
                if (null != objAddrTmpltService)
                {
                    objAddrTmpltService.ServiceOptions.ServiceOptionsKey = Converter.CastToInt(p_objServiceOption[0]);
                    // LoadByKey is called on the existing ServiceOptions object, so the service
                    // keeps the same options instance with new data.
                    result += objAddrTmpltService.ServiceOptions.LoadByKey();
                    if (!result.IsSuccess)
                    {
                        result += new Result(this, ResultCodesApplet.FAILEDOperation, ResultSeverity.Error, "Unable to load ServiceOption in OnSelectServiceDefinition().");
                    }
                }
                else
                {
                    result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, "Null object AddressTemplateService in CompList in OnSelectServiceDefinition().");
                }
            }
            return result;
        }

        /// <summary>
        /// Validates field 1 on text change. The validated value and the bOk flag are thrown away;
        /// only a failing Result is passed on, with an extra error added.
        /// </summary>
        public Result OnTextChangeServiceField1()
        {
            Result result = Result.Success;
            bool bOk = true;
            double dDefaultValue = NullDefault.DoubleDefault;
            result += ValidateServiceFieldValues(1, ref bOk, ref dDefaultValue);
            if (!result.IsSuccess)
            {
                result += new Result(this, ResultCodesApplet.FAILEDOperation, ResultSeverity.Error, "Unable to perform operation in OnTextChangeServiceField1().");
            }
            return result;
        }

        /// <summary>
        /// Same as the field 1 handler, for field 2.
        /// </summary>
        public Result OnTextChangeServiceField2()
        {
            Result result = Result.Success;
            double dDefaultValue = NullDefault.DoubleDefault;
            bool bOk = true;
            result += ValidateServiceFieldValues(2, ref bOk, ref dDefaultValue);
            if (!result.IsSuccess)
            {
                result += new Result(this, ResultCodesApplet.FAILEDOperation, ResultSeverity.Error, "Unable to perform operation in OnTextChangeServiceField2().");
            }
            return result;
        }

        /// <summary>
        /// Same as the field 1 handler, for field 3.
        /// </summary>
        public Result OnTextChangeServiceField3()
        {
            Result result = Result.Success;
            double dDefaultValue = NullDefault.DoubleDefault;
            bool bOk = true;
            result += ValidateServiceFieldValues(3, ref bOk, ref dDefaultValue);
            if (!result.IsSuccess)
            {
                result += new Result(this, ResultCodesApplet.FAILEDOperation, ResultSeverity.Error, "Unable to perform operation in OnTextChangeServiceField3().");
            }
            return result;
        }
        #endregion


		#region PRIVATE

        /// <summary>
        /// Disables the Next button and, if asked, blanks every control whose name contains
        /// "SearchEdit_". It then drops the saved selection and search grid state and empties the
        /// current address grid data.
        /// </summary>
        private Result ClearAddressSearch(bool p_bClearCriteria)
        {
            Result result = Result.Success;
            // Clear button
            result += this.Page.AddCommand(new CmdSetInternalButtonDisabled("btnNext", true));

            if (p_bClearCriteria)
            {
                // Names are gathered first and set afterwards, so the control-value dictionary is
                // not changed while its enumerator is in use.
                IDictionaryEnumerator objEnum = base.VContext.ControlValues.GetEnumerator();
                ArrayList arrKeys = new ArrayList();

                while (objEnum.MoveNext())
                {
                    if (Converter.CastToString(objEnum.Key).IndexOf("SearchEdit_") != -1)
                        arrKeys.Add(Converter.CastToString(objEnum.Key));
                }

                foreach (object objKey in arrKeys)
                {
                    if (Converter.CastToString(objKey).IndexOf("SearchEdit_") != -1)
                        result += SetControlValueContaining(Converter.CastToString(objKey), NullDefault.StringDefault);
                }
            }

            if (result.IsSuccess)
            {
                // Removing both state values makes RenderAddressSelectionPage treat the next
                // render as a first visit.
                this.ClearStateValue(m_SVSelectedAddressKeys);
                this.ClearStateValue(m_SVAddressSearchGridState);

                GridState objGridState = GetControlValueContaining(m_ADDRESSGrid) as GridState;
                if (null != objGridState)
                {
                    result += objGridState.ClearData();
                }
            }	
            return result;
        }

        /// <summary>
        /// Clears the route component; only if that succeeds does it queue focus on the route ID
        /// box and blank it.
        /// </summary>
        private Result ClearBillingRoute()
        {
            Result result = Result.Success;
            IRoute objRoute = CompList.GetByID(m_ROUTE) as IRoute;
            if (null != objRoute)
            {
                result += objRoute.Clear();
            }
            else
            {
                result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, "Null object Route in CompList in ClearBillingRoute().");
            }
            
            if (result.IsSuccess)
            {
                result += this.Page.AddCommand(new  CmdSetFocus(m_ROUTEIDEditbox));
                result += SetControlValueContaining(m_ROUTEIDEditbox, NullDefault.StringDefault);
            }
            return  result;
        }

		/// <summary>
		/// Counts distinct address keys among the selected grid rows and records which of them
		/// allow duplicate services. It saves both lists and the grid itself to state for later
		/// renders.
		/// </summary>
		private Result GetSelectedAddresses(out int p_iSelectedAddresses)
        {
            Result result = Result.Success;
            int iSelectedAddresses = 0;
            // get grid state
            GridState gsAddress = GetControlValue(GetDecoratedName(m_ADDRESSGrid)) as GridState;
            if (null != gsAddress)
            {
                ArrayList arrSelectedAddressKeys = new ArrayList();
				IList<int> arrAddAllwdDuplicateSvc = new List<int>();

                gsAddress.GetSelectedList();
                foreach (GridState.GridRow rowAddress in gsAddress.SelectedRows)
                {
                    // Keys are de-duplicated with a linear search. For selected rows with keys 5,
                    // 5 and 7 the count is 2 and the saved list is [5, 7].
                    if (!(arrSelectedAddressKeys.Contains(Converter.CastToInt(rowAddress.Cells.GetByInternalColumnID(m_gcComIdAddressKey).Value))))
                    {
                        arrSelectedAddressKeys.Add(Converter.CastToInt(rowAddress.Cells.GetByInternalColumnID(m_gcComIdAddressKey).Value));
                        iSelectedAddresses++;
                    }
                    // This list is not de-duplicated: two selected rows with key 5 and "Y" add 5
                    // twice.
                    if (Converter.CastToString(rowAddress.Cells.GetByInternalColumnID("AllowDuplicateServices").Value).Equals("Y"))
                    {
                        arrAddAllwdDuplicateSvc.Add(Converter.CastToInt(rowAddress.Cells.GetByInternalColumnID(m_gcComIdAddressKey).Value));
                    }
                }

                this.SaveStateValue(m_SVAddressAllowsDupSvc, arrAddAllwdDuplicateSvc); 
				this.SaveStateValue(m_SVSelectedAddressKeys, arrSelectedAddressKeys);
                // Keeping the whole GridState lets SetPreviousAddressSearchInfo redisplay the same
                // results and sort order without running the search again.
                this.SaveStateValue(m_SVAddressSearchGridState, gsAddress);
            }
            else
            {
                result += new Result(this, ResultCodesApplet.CONTROLNotFound, ResultSeverity.Error, "Null Control grdAddress (gridState) in GetSelectedAddresses().");
            }
            p_iSelectedAddresses = iSelectedAddresses;
            return result;
        }

        /// <summary>
        /// Saved selected keys decide the mode: when none are saved the search is reset without
        /// touching the criteria, otherwise the previous results and selection are restored into
        /// the grid.
        /// </summary>
        private Result RenderAddressSelectionPage()
        {
            Result result = Result.Success;
            object objSelectedAddressKeys = this.GetStateValue(m_SVSelectedAddressKeys);
            // If first time through, clear the address search controls to prevent stale data
            if (null == objSelectedAddressKeys)
            {
                result += ClearAddressSearch(false);
            }
            else		// otherwise load previous net results
            {
                Grid gAddress = FindControl(m_ADDRESSGrid) as Grid;
                if (null != gAddress)
                {
                    result += SetPreviousAddressSearchInfo(gAddress, objSelectedAddressKeys as ArrayList);
                }
                else
                {
                    result += new Result(this, ResultCodesApplet.CONTROLNotFound, ResultSeverity.Error, "Null Control grdAddress (Grid) in RenderAddressSelectionPage()");
                }
            }
            return result;
        }

        /// <summary>
        /// Asks the address search child applet for its select columns and where clauses. It adds
        /// clauses that leave out addresses already in ADDRESSACCOUNTFIELDS and, for a non-zero
        /// route key, keeps only addresses on that route. The query runs into the pager passed by
        /// reference.
        /// </summary>
        private Result SearchAddresses(int p_iRouteKey, ref DataSetPager p_dsMatchingAddresses)
        {
            Result result = Result.Success;
            DBOperativeCollection objReturnParams = new DBOperativeCollection();
            DBOperativeCollection objSearchParams = new DBOperativeCollection();

            VisualDelegate chAddressApp = FindChild(m_ADDRESSSEARCHApplet);
            if (null != chAddressApp)
            {
                result += CallChildApplet(chAddressApp, "GetSearchParams", objReturnParams, objSearchParams, false);
            }
            else
            {
                result += new Result(this, ResultCodesApplet.CONTROLNotFound, ResultSeverity.Error, "Child applet not found in SearchAddresses()");
            }

            if (result.IsSuccess)
            {
                SqlBuilder objSqlBuilder = new SqlBuilder(Context.CurrentUser.GetProvider());
                objSqlBuilder.InitializeQuery();

                // The leading AND is added only when the child returned criteria, so the clause is
                // never the first one with a dangling AND.
                if (objSearchParams.Count > 0)
                    objSearchParams.Add(new IDOpFreeForm(" AND ADDRESS.ADDRKEY NOT IN ( SELECT ADDRESSACCOUNTFIELDS.ADDRKEY FROM BILLING.ADDRESSACCOUNTFIELDS ADDRESSACCOUNTFIELDS WHERE ADDRESSACCOUNTFIELDS.ADDRKEY IS NOT NULL ) "));
                else
                    objSearchParams.Add(new IDOpFreeForm(" ADDRESS.ADDRKEY NOT IN ( SELECT ADDRESSACCOUNTFIELDS.ADDRKEY FROM BILLING.ADDRESSACCOUNTFIELDS ADDRESSACCOUNTFIELDS WHERE ADDRESSACCOUNTFIELDS.ADDRKEY IS NOT NULL ) "));
                //#4710353: Restrict the search based on routes.
                if (p_iRouteKey != 0)
                {
                    // Always prefixed with AND, which is valid because the exclusion clause above
                    // is always added first. A route key of 0 means no route filter.
                    objSearchParams.Add(new IDOpFreeForm(" AND ADDRESS.ADDRKEY IN ( SELECT RTADDR.ADDRKEY FROM METERMANAGEMENT_WATER.RTADDR RTADDR WHERE RTADDR.ROUTEKEY = "+ p_iRouteKey + " ) "));
                }

                if (result.IsSuccess)
                {
                    objSqlBuilder.SetAllSelectColumns(objReturnParams);
                    objSqlBuilder.SetAllWhereOperatives(objSearchParams);
                    result += objSqlBuilder.ExecuteSql(ref p_dsMatchingAddresses);
                }
            }
            return result;
        }

        /// <summary>
        /// Reloads the grid from the saved search GridState. When saved keys exist and the data has
        /// rows, the Next button is enabled, those rows are reselected on the client and the saved
        /// sort column and direction are restored; otherwise Next is disabled.
        /// </summary>
        private Result SetPreviousAddressSearchInfo(Grid p_gAddress, ArrayList p_arrSelectedAddressKeys)
        {
            Result result = Result.Success;
            // load the data again from the previous search
            object previousAddressSearch = this.GetStateValue(m_SVAddressSearchGridState);

            if (previousAddressSearch != null)
            {
                GridState gsAddressSearch = previousAddressSearch as GridState;
                // Rows are reselected only after the data has been added back to the grid.
                result += p_gAddress.AddData(gsAddressSearch.DataSource);

                if (result.IsSuccess)
                {
                    // select appropriate rows
                    if (p_arrSelectedAddressKeys.Count > 0 && gsAddressSearch.Data.Table.Rows.Count > 0 )
                    {
                        // exit button disableing
                        result += this.Page.AddCommand(new CmdSetInternalButtonDisabled("btnNext", false));

                        result += this.Page.AddCommand(new CmdSelectMultipleGridRows(GetDecoratedName(p_gAddress.ID), p_arrSelectedAddressKeys,true,false));
                        p_gAddress.SortColumn = gsAddressSearch.SortColumn;
                        p_gAddress.SortAscending = gsAddressSearch.SortAscending;
                    }
                    else
                    {
                        result += this.Page.AddCommand(new CmdSetInternalButtonDisabled("btnNext", true));
                    }
                }
            }	
            return result;

        }

		/// <summary>
		/// Checks the route ID entered in the route component. A route whose ID is non-empty but
		/// cannot be loaded, finds no data, or contains a '%' wildcard is marked invalid with key
		/// -1, and the invalid-route message and focus go to the route box.
		/// </summary>
		private Result ValidateAddressRoute(IRoute p_objRoute)
		{
			Result result = Result.Success;
            // Kept before Clear so the user's entry is put back on the cleared component and used
            // for the lookup.
            string strRouteID = p_objRoute.RouteId;
			// Clear Route component
			result += p_objRoute.Clear();
			if (result.IsSuccess)
			{
				p_objRoute.RouteId = strRouteID;
				// Invalid the route if anything is entered.
				if (strRouteID.Length > 0)
				{
					bool bSearch = false;
					Result objLoadResult = Result.Success;
					// An ID such as "R1%" is treated as a search pattern: no load is tried and it
					// counts as invalid.
					if (strRouteID.IndexOf('%')<0)
						objLoadResult += p_objRoute.LoadByID();
					else
						bSearch = true;
					// Load problems go into a separate Result, so a failed lookup becomes a user
					// message and key -1 instead of an error returned to the caller.
					if ((!objLoadResult.IsSuccess) || (objLoadResult.IsNoDataFound == true) || (bSearch == true))
					{
						p_objRoute.RouteKey = -1;
						result += this.Page.AddCommand(new  CmdSetFocus(m_ROUTEIDEditbox));
						result += DisplayMessage(m_INVALIDBILLINGROUTE, m_ROUTEIDEditbox, NullDefault.StringDefault);
					}
				}
			}
			return result;
		}
		#endregion PRIVATE

		#endregion Methods
	}
}
