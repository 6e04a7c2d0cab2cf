/*
 * Runs a multi-page wizard that creates address services for a batch of addresses. The wizard goes
 * from route-filtered address search and selection, to choosing an address template, then to the
 * template's services, and ends on a summary page. The current page is kept as a state value under
 * m_SVCurrentPage, and InitialLoad reads it on each load to decide what to render. Every handler
 * saves that value before or after calling SetViewPage. The business components live in CompList
 * under fixed string IDs, and SetDefaultValues must create them first: handlers fetch them with
 * GetByID and return NULLComponent errors when they are absent. Each step adds its outcome to a
 * running Result, and later steps usually run only while res.IsSuccess holds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Welririx.Core;
using System.Data;
using Welririx.Core.Business;
using Welririx.Core.Data;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;
using Welririx.Core.Data.Paging;
using Welririx.MeterManagement.Water;


namespace Welririx.Billing
{
    public partial class CreateAddressServicesApplet : Welririx.UI.Web.VisualApplet
    {
        #region constants
        private const string m_MANAGESERVICEDEFINITIONAPPLETMoniker = "Welririx.Billing.ManageServiceDefinitionApplet";
        private const string m_ADDRESSTEMPLATETEMPLATEIDSEARCHAPPLETMoniker = "Welririx.Billing.AddressTemplateTemplateIDSearchApplet";
        /// <summary>
        /// Names the child applet that ShowSummaryPage looks up with FindChild and removes from
        /// ChildDelegates before it switches to the summary view.
        /// </summary>
        private const string m_ADDRESSSEARCHApplet = "Welririx.Property.AddressSearchApplet";
        /// <summary>
        /// Child applet opened by OnClickAddressSelectionAddressRoutePopup; it returns the user's
        /// route choice to OnSelectAddressSelectionAddressRoute as a GridState.
        /// </summary>
        private const string m_ROUTESEARCHApplet = "Welririx.Billing.BillRunRoutePopupApplet";

        /// <summary>
        /// Monikers passed to NewComponent to create business components; SetDefaultValues and the
        /// Generate and Continue handlers create their components from these strings.
        /// </summary>
        private const string m_ROUTEMoniker = "Welririx.MeterManagement.Water.Route";
        private const string m_ADDRESSTEMPLATEMoniker = "Welririx.Billing.AddressTemplate";
        private const string m_ADDRESSTEMPLATEGARBAGEFIELDMoniker = "Welririx.Billing.AddressTemplateGarbageField";
        private const string m_ADDRESSTEMPLATEGARBAGEITEMMoniker = "Welririx.Billing.AddressTemplateGarbageItem";
        private const string m_ADDRESSTEMPLATEQTYFIELDMoniker = "Welririx.Billing.AddressTemplateQtyField";
        private const string m_ADDRESSTEMPLATEQTYITEMMoniker = "Welririx.Billing.AddressTemplateQtyItem";
        private const string m_ADDRESSTEMPLATEQTYITEMSMoniker = "Welririx.Billing.AddressTemplateQtyItemCollection";
        private const string m_ADDRESSTEMPLATEGARBAGEITEMSMoniker = "Welririx.Billing.AddressTemplateGarbageItemCollection";
        private const string m_ADDRESSTEMPLATESERVICEMoniker = "Welririx.Billing.AddressTemplateService";        
        private const string m_ADDRESSTEMPLATESERVICESMoniker = "Welririx.Billing.AddressTemplateServiceCollection";
        private const string m_QUANTITYFIELDSMoniker = "Welririx.Billing.QuantityFieldCollection";
        private const string m_QUANTITYITEMSMoniker = "Welririx.Billing.QuantityItemCollection";
        private const string m_GARBAGEFIELDSMoniker = "Welririx.Billing.GarbageFieldCollection";
        private const string m_GARBAGEITEMSMoniker = "Welririx.Billing.GarbageItemCollection";
        private const string m_SERVICEFIELDMoniker = "Welririx.Billing.ServiceField";
        private const string m_SERVICEFIELDVALUESMoniker = "Welririx.Billing.ServiceFieldValueCollection";
        private const string m_SERVICEOPTIONSSMoniker = "Welririx.Billing.ServiceOptionsCollection";
        private const string m_ADDRESSSERVICESSMoniker = "Welririx.Billing.AddressServiceCollection";
        private const string m_ADDRESSSERVICEMoniker = "Welririx.Billing.AddressService";        
        private const string m_ADDRESSACCOUNTFIELDMoniker = "Welririx.Billing.AddressAccountFields";
        private const string m_ADDRESSQUANTITYFIELDMoniker = "Welririx.Billing.AddressQuantityField";
        private const string m_ADDRESSQUANTITYITEMMoniker = "Welririx.Billing.AddressQuantityItem";
        private const string m_ADDRESSGARBAGEFIELDMoniker = "Welririx.Billing.AddressGarbageField";
        private const string m_ADDRESSGARBAGEITEMMoniker = "Welririx.Billing.AddressGarbageItem";

        /// <summary>
        /// CompList IDs. SetDefaultValues registers each component under one of these strings, and
        /// handlers retrieve it with CompList.GetByID using the same string, so both sides must use
        /// the identical constant or the lookup returns null.
        /// </summary>
        private const string m_ADDRESSTEMPLATE = "AddressTemplate";
        private const string m_ADDRESSTEMPLATESERVICES = "AddressTemplateServiceCollection";
        private const string m_ADDRESSTEMPLATEGARBAGEITEMS = "AddressTemplateGarbageItemCollection";
        private const string m_ADDRESSTEMPLATEQTYITEMS = "AddressTemplateQtyItemCollection";
        private const string m_ADDRESSTEMPLATESERVICE = "AddressTemplateService";
        private const string m_QUANTITYFIELDS = "QuantityFieldCollection";
        private const string m_QUANTITYITEMS = "QuantityItemCollection";
        private const string m_GARBAGEITEMS = "GarbageItemCollection";
        private const string m_SERVICEOPTIONS = "ServiceOptions";
        private const string m_ROUTE = "Route";
       

        #region page constants
        /// <summary>
        /// View file names. The .aspx names also serve as the stored current-page value that
        /// InitialLoad compares against, so renaming one changes which InitialLoad branch runs for
        /// that page.
        /// </summary>
        private const string m_ASSOCIATEADDRESSTEMPLATESERVICEPage = "CreateAddressServicesManageService.aspx";
        private const string m_CREATEADDRESSSERVICESBLANKPage = "CreateAddressServicesBlank.ascx";
        private const string m_CREATEADDRESSSERVICESACCOUNTFIELDSANDSERVICESASCXPage = "CreateAddressServicesAccountFields.ascx";
        private const string m_GENERATESUMMARYPage = "CreateAddressServicesSummary.aspx";
        private const string m_ADDRESSSEARCHPage = "CreateAddressServicesSearch.aspx";
        private const string m_ASSOCIATEADDRESSTEMPLATEPage = "CreateAddressServicesAssociateTemplate.aspx";
        private const string m_CREATEADDRESSSERVICESSERVICEFIELDASCX = "CreateAddressServicesServiceField.ascx";
        private const string m_CREATEADDRESSSERVICESADDRESSTEMPLATEQUANTITYITEMASCX = "CreateAddressServicesQuantityGarbageItems.ascx";
        #endregion 
        // height and width of expand/shrink page set
        private const int m_WIDTH = 533;
        private const int m_HEIGHT = 524;
        private const string m_PAGETITLE = "Service";

        /// <summary>
        /// Key column name read from each address grid row in OnClickSelectAll; a row whose key
        /// converts to NullDefault.IntDefault is treated as having no address and is skipped.
        /// </summary>
        private const string m_gcAddressKey = "AddrKey";
        /// <summary>
        /// Alternative key-column spelling for the address key.
        /// </summary>
        private const string m_gcComIdAddressKey = "AddressKey";

        #region Messages

        /// <summary>
        /// Message IDs passed to DisplayMessage; OnClickAddressSelectionNext passes
        /// m_NOTSELECTEDADDRESSES when the user selected no address.
        /// </summary>
        private const string m_INVALIDSERVICEFIELDVALUE = "InvalidServiceFieldValue";
        private const string m_SERVICEALREADYEXISTS = "ServiceAlreadyExists";
        private const string m_SERVICEDEFNOTFOUND = "ServiceDefNotFound";
        private const string m_VALUEOUTOFRANGE = "ValueOutOfRange";
        private const string m_INVALIDTEMPLATEID = "INVALIDAddressTemplate";
        private const string m_NOTSELECTEDADDRESSES = "NOTSELECTEDAddresses";
        private const string m_REQUIREDADDRESSTEMPLATE = "REQUIREDAddressTemplate";
        private const string m_INVALIDBILLINGROUTE = "INVALIDBillingRoute";
        private const string m_ACCOUNTBASEDSERVICE = "AccountBasedService";
        private const string m_NOTCLICKEDLOADLINK = "NOTCLICKEDLoadLink"; 
	    private const string m_REQUIREDSERVICE = "REQUIREDService";

        # endregion

        # region Control names

        /// <summary>
        /// Control IDs. m_ADDRESSGrid goes through GetDecoratedName before it is looked up, while
        /// names such as m_ROUTEIDEditbox and m_TEMPLATEIDEditBox are passed directly to client
        /// commands like CmdSetFocus.
        /// </summary>
        private const string m_TEMPLATEIDEditBox = "ebTemplateID";
        private const string m_ACCOUNTFIELDSANDSERVICESUcc = "uccAccountFieldsAndServices";
        private const string m_SPECIFYDIFFERENTTEMPLATELabel = "lblSpecifyDifferentTemplate";
        private const string m_VIEWMODIFYACCOUNTFIELDSANDSERVICESLabel = "lblViewModifyAccountFieldsAndServices";
        private const string m_SERVICEEditBox = "ebService";
        private const string m_DISTRICTEditBox = "ebDistrict";
        private const string m_ACCOUNTCLASSEditBox = "ebAccountClass";
        private const string m_SERVICEFIELDUcc = "UCCServiceField";
        private const string m_QUANTITYGARBAGEFIELDUcc = "UCCQuantityGarbageField";
        private const string m_ADDRTMPLTSERVICESGrid = "gdAddressTemplateServices";
        private const string m_ACCOUNTFIELDSANDSUMMARYGroupArea = "gaAccountFieldsAndSummary";
        private const string m_ADDRESSGrid = "grdAddress";
        private const string m_ROUTEIDEditbox = "ebRouteId";
        private const string m_SERVICEFIELDGroupArea = "gaServiceField";
        private const string m_GARBAGEQUANTITYFIELDGroupArea = "gaGarbageQuantityField";
        private const string m_SERVICETYPEEditBox = "ebServiceType";
        private const string m_CONSUMPTIONBILLABLEEditBox = "ebConsumptionBillable";
        private const string m_LOADOREDITSERVICELable = "lblLoadOrEditService";
        private const string m_SERVICECLASS1EditBox = "ebClass1";
        private const string m_SERVICECLASS2EditBox = "ebClass2";
        private const string m_IMPERVIOUSAREAEditBox = "ebImperviousArea"; 
        #endregion

        #region state variable
        /// <summary>
        /// Keys for per-context state values. CleanUpStateSettings clears six of them when the
        /// context ends, and the navigation handlers clear chosen subsets so that moving back keeps
        /// some earlier choices and drops others.
        /// </summary>
        private const string m_SVTemplateIDEnabled = "TemplateIDEnabled";
        private const string m_SVCurrentPage = "CurrentPage";
        private const string m_SVSaveButtonClicked = "SaveClicked";
        private const string m_SVGarbageQuantityItems = "GarbageQuantityItems";
        private const string m_SVCommitedAddresses = "alCommitedAddresses";
        private const string m_SVSelectedAddressKeys = "AddressKeyArrayList";
        private const string m_SVAddressSearchGridState = "AddressSearchGridState";
        private const string m_SVAddressAllowsDupSvc = "AddressAllowsDupSvc";

        private const string m_METERMANAGEMENTWATERProductFamily = "MeterManagement.Water";
        private const string m_PROPERTYProductFamily = "Property";
        #endregion

        // new apppage for Compound Meter
        private const string m_ADDRESSSERVICESCOMPOUNDMETERPOPUPPage = "CreateAddressServicesCompoundMeterPopup.aspx";
        /// <summary>
        /// Size for the compound-meter popup page. InitialLoad accepts that page as a valid current
        /// page and renders nothing extra for it.
        /// </summary>
        private const int m_COMPOUNDPOPUPWIDTH = 674;
        private const int m_COMPOUNDPOPUPHEIGHT = 500;
        #endregion

        // component list connstants
        private const string m_ADDRESSSERVICES = "AddressServiceCollection";

        #region public methods

        #region over-ridden methods
        /// <summary>
        /// Url of the first page of the applet
        /// </summary>
        protected override string PageUrl
        {
            // Builds the address search page path under PagePath. InitView uses it as the wizard's
            // entry view, and the other handlers build the same path directly when they return to
            // search.
            get
            {
                return PagePath + @"/" + m_ADDRESSSEARCHPage;
            }
        }

        /// <summary>
        /// Clean up state settings when we are done with the context
        /// </summary>
        protected override void CleanUpStateSettings()
        {
            // The base cleanup runs first, then the wizard keys are removed, so reopening the
            // applet starts with no current page, no selected addresses and no cached search grid.
            base.CleanUpStateSettings();
            ClearStateValue(m_SVTemplateIDEnabled);
            ClearStateValue(m_SVSelectedAddressKeys);
            ClearStateValue(m_SVAddressSearchGridState);
            ClearStateValue(m_SVCommitedAddresses);
            ClearStateValue(m_SVCurrentPage);
            ClearStateValue(m_SVAddressAllowsDupSvc);
        }

        /// <summary>
        /// Creates the shared components once per context and registers them in CompList; the
        /// handlers below fetch them rather than creating their own.
        /// </summary>
        protected override Welririx.Core.Result SetDefaultValues()
        {
            //initialize return to success
            Welririx.Core.Result res = Welririx.Core.Result.Success;

            // call base method
            ///////////////////////////
            res  += base.SetDefaultValues();

            // Components are created only if the base defaults succeeded. A NewComponent call that
            // yields null is skipped without adding an error, and the failure shows up later as a
            // NULLComponent result from whichever handler looks up that ID.
            if (res.IsSuccess)
            {

                //Create AddressServices
                IRoute oRoute = NewComponent(m_ROUTEMoniker, this.CurrentUser) as IRoute;
                if (oRoute != null)
                {
                    // The route holds the user's route filter; the popup callback loads it and
                    // OnClickAddressSelectionSearch reads its RouteKey.
                    this.CompList.Add(oRoute, m_ROUTE);
                }

                // The template is cleared by OnClickAddressSelectionNext and validated and read by
                // OnGenerateAccountFieldAndServices.
                IAddressTemplate oAddrTemplate = NewComponent(m_ADDRESSTEMPLATEMoniker, this.CurrentUser) as IAddressTemplate;
                if (oAddrTemplate != null)
                {
                    this.CompList.Add(oAddrTemplate, m_ADDRESSTEMPLATE);
                }
                IAddressTemplateService oAddrTemplateService = NewComponent(m_ADDRESSTEMPLATESERVICEMoniker, this.CurrentUser) as IAddressTemplateService;
                if (oAddrTemplateService != null)
                {
                    this.CompList.Add(oAddrTemplateService, m_ADDRESSTEMPLATESERVICE);
                }
                IAddressTemplateServiceCollection oAddressService = NewComponent(m_ADDRESSTEMPLATESERVICESMoniker, this.CurrentUser) as IAddressTemplateServiceCollection;
                if (oAddressService != null)
                {
                    this.CompList.Add(oAddressService, m_ADDRESSTEMPLATESERVICES);
                }

                // This collection is the one OnClickContinue and OnClickPromptGridUpdate read
                // back. OnGenerateAccountFieldAndServices and OnClickContinue build fresh
                // collections of their own for comparison and generation instead of reusing it.
                IAddressServiceCollection oAddrServices = NewComponent(m_ADDRESSSERVICESSMoniker, this.CurrentUser) as IAddressServiceCollection;
                if (oAddrServices != null)
                {
                    this.CompList.Add(oAddrServices, m_ADDRESSSERVICES);
                }
            }            
            return res;
        }

        /// <summary>
        /// Initialize the View when the page is loaded
        /// </summary>
        /// <returns></returns>
        public override Welririx.Core.Result InitView()
        {
            Welririx.Core.Result res = Welririx.Core.Result.Success;
            
            // Access gate on a numeric permission ID. Without it no view page is set, and the
            // method still returns Success.
            if (this.CurrentUser.HasAccess(29262))
            {
                // The current page is saved before the view is set, so the InitialLoad that
                // follows takes the address search branch.
                SaveStateValue(m_SVCurrentPage, m_ADDRESSSEARCHPage);
                res += SetViewPage(this.PageUrl);
            }
            
            return res;
        }

        /// <summary>
        /// Initial loading of the applet 
        /// </summary>
        /// <returns></returns>
        protected override Welririx.Core.Result InitialLoad()
        {
            Welririx.Core.Result res = Result.Success;
            res += base.InitialLoad();
            if (res.IsSuccess)
            {
                // Dispatches on the stored page name. If no page is stored, nothing is rendered
                // and the result stays Success.
                object oCurrentPage = this.GetStateValue(m_SVCurrentPage);
                if (oCurrentPage != null)
                {
                    string sCurrentPage = Converter.CastToString(oCurrentPage);
                    if (sCurrentPage.Equals(m_ADDRESSSEARCHPage))
                    {
                        res += RenderAddressSelectionPage();
                        if (res.IsSuccess)
                        {
                            // Focus moves to the route ID box only after the selection page
                            // rendered successfully.
                            res += Page.AddCommand(new CmdSetFocus(m_ROUTEIDEditbox));
                        }
                    }
                    else if (sCurrentPage.Equals(m_ASSOCIATEADDRESSTEMPLATEPage))
                    {
                        // On the template page the "specify different template" label is hidden
                        // and focus goes to the template ID box, whose entry
                        // OnGenerateAccountFieldAndServices validates.
                        res += Page.AddCommand(new CmdSetControlAttribute(m_SPECIFYDIFFERENTTEMPLATELabel, "Visible", false));
                        res += Page.AddCommand(new CmdSetFocus(m_TEMPLATEIDEditBox));
                    }
                    else if (sCurrentPage.Equals(m_ASSOCIATEADDRESSTEMPLATESERVICEPage))
                    {
                        res += RenderAddressTemplateServicePage();                   
                    }
                    else if (sCurrentPage.Equals(m_GENERATESUMMARYPage))
                    {
                        // The summary is rendered only when committed addresses were stored. The
                        // `as ArrayList` cast gives null if the stored object is some other type,
                        // and that null is passed on unchanged.
                        if (this.GetStateValue(m_SVCommitedAddresses) != null)
                        {
                            ArrayList commitedAddresses = this.GetStateValue(m_SVCommitedAddresses) as ArrayList;
                            res += ShowGenerateAccountFieldsAndServicesSummary(commitedAddresses);
                        }
                    }
                    else if (!sCurrentPage.Equals(m_ADDRESSSERVICESCOMPOUNDMETERPOPUPPage))
                    {
                        res += new Result(this, ResultCodesApplet.NULLStateValue, ResultSeverity.Error, "Invalid page :" + sCurrentPage + ": in InitialLoad().");
                    }
                }
            }
            return res;
        }


        #endregion

        #region Commands
        

        /// <summary>
        /// Opens the route search popup, passing the current RouteId as its argument; the user's
        /// choice comes back through the OnSelectAddressSelectionAddressRoute callback rather than
        /// through this method's result.
        /// </summary>
        public Welririx.Core.Result OnClickAddressSelectionAddressRoutePopup()
        {
            Result result = Result.Success;
            IRoute oRoute = CompList.GetByID(m_ROUTE) as IRoute;
            if (oRoute != null)
            {
                result += CallChildApplet(m_ROUTESEARCHApplet, new EventDelegate(OnSelectAddressSelectionAddressRoute), new object[] { oRoute.RouteId });
            }
            else
            {
                result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, "Null object Route in CompList in OnClickAddressSelectionAddressRoutePopup().");
            }
            return result;
        }
     
        /// <summary>
        /// Clear selected address filters
        /// </summary>
        /// <returns></returns>
		public Welririx.Core.Result OnClickAddressSelectionClear()
        {
            Welririx.Core.Result res = Result.Success;
        
            //Clear Billing Route
            res += ClearBillingRoute();
			// The address search is cleared only if clearing the billing route succeeded, so a
			// failed route clear leaves the previous search results in place.
			if (res.IsSuccess)
            {
				res += ClearAddressSearch(true);
			}
        
            return res;
        }

        /// <summary>
        /// Carry out address selection
        /// </summary>
        /// <returns></returns>
        public Welririx.Core.Result OnClickAddressSelectionNext()
        {
            Welririx.Core.Result res = Result.Success;
            // Starts at the null default. GetSelectedAddresses sets the count through the out
            // parameter and stores the selected keys under m_SVSelectedAddressKeys, which is read
            // back just below.
            int numSelected = NullDefault.IntDefault; // number of addresses selected        

            //Get Selected Addresses
            res += GetSelectedAddresses(out numSelected);

            if (res.IsSuccess)
            {
                // Both the stored key list and a positive count are needed to advance. If the list
                // is missing, the method returns without a message.
                ArrayList selAddressKeys = GetStateValue(m_SVSelectedAddressKeys) as ArrayList;
                if (selAddressKeys != null)
                {
                    if (numSelected > 0)
                    {
                        //Move to next page
                        SaveStateValue(m_SVCurrentPage, m_ASSOCIATEADDRESSTEMPLATEPage);
						// The view switches first. The template is then cleared, and
						// TemplateIDEnabled is set to true only if the switch succeeded, so
						// OnGenerateAccountFieldAndServices will validate whatever template ID the
						// user types next.
						res += SetViewPage(this.PagePath + @"/" + m_ASSOCIATEADDRESSTEMPLATEPage);
                        if (res.IsSuccess)
                        {
                            IAddressTemplate oAddrTemplate = CompList.GetByID(m_ADDRESSTEMPLATE) as IAddressTemplate;
                            if (oAddrTemplate != null)
                            {

                                //clear the AddressTemplate                            
                                res += oAddrTemplate.Clear();
                                SaveStateValue(m_SVTemplateIDEnabled, true );
                                

                            }
                            else
                            {
                                res += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, "Null object AddressTemplate in CompList in OnClickAddressSelectionNext().");
                            }

                        }
                    }
                    else
                    {
                        // With zero addresses selected, the user gets the "not selected" message
                        // and stays on the search page.
                        res += DisplayMessage(m_NOTSELECTEDADDRESSES, NullDefault.StringDefault, NullDefault.StringDefault);
                    }
                }
            }
            return res;
        }

        /// <summary>
        /// Search for addresses based on filter
        /// </summary>
        /// <returns></returns>
        public Welririx.Core.Result OnClickAddressSelectionSearch()
        {
            Welririx.Core.Result res = Result.Success;// return result
            // If page validation fails, no search runs and the method still returns Success.
            if (this.ValidatePageControls())
            {
                int routeKey = NullDefault.IntDefault; // Route key private variables
                IRoute oRoute = CompList.GetByID(m_ROUTE) as IRoute;
                if (oRoute != null)
                {                    
                    // routeKey is taken from the route even when validation adds an error, but the
                    // search below runs only if res is still successful.
                    res += ValidateAddressRoute(oRoute);
                    routeKey  = oRoute.RouteKey;
                }
                else
                {
                    res += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, "Null object Route in CompList in OnClickAddressSelectionSearch().");
                }

				//Get Search Results
                if (res.IsSuccess)
                {                     
                    DataSetPager addressSearchResult = null;
				    // SearchAddresses fills the pager through the ref argument; a null pager or a
				    // failed result leaves the grid and the Next button untouched.
				    res += SearchAddresses(routeKey , ref addressSearchResult);   
                    if (res.IsSuccess && addressSearchResult != null)
                    {
                        if (addressSearchResult.Tables.Count > 0)
                        {
                            GridState gsAddress = GetControlValue(GetDecoratedName(m_ADDRESSGrid)) as GridState;
                            if (gsAddress != null)
                            {
                                // The cached grid state and the grid's rows are dropped before the
                                // first result table is loaded, so a new search replaces the
                                // earlier results and never appends to them.
                                ClearStateValue(m_SVAddressSearchGridState);
                                res += gsAddress.ClearData();
                                if (res.IsSuccess)
                                {
                                    res += gsAddress.AddData(addressSearchResult.Tables[0]);
                                }
                            }
                            else
                            {
                                res += new Result(this, ResultCodesApplet.CONTROLNotFound, ResultSeverity.Error, "Null Control gsAddress (GridState) in OnClickAddressSelectionSearch()");
                            }

                            // Next is enabled only when the search returned at least one row. Zero
                            // rows or zero tables disable it, which stops the user from advancing
                            // with nothing to select.
                            if (res.IsSuccess & addressSearchResult.Tables[0].Rows.Count > 0)
                            {
                                res += Page.AddCommand(new CmdSetInternalButtonDisabled("btnNext", false));
                            }
                            else
                            {
                                res += Page.AddCommand(new CmdSetInternalButtonDisabled("btnNext", true));
                            }
                        }
                        else
                        {
                            res += Page.AddCommand(new CmdSetInternalButtonDisabled("btnNext", true)); 
                        }
                    }
                }              
            }
            return res;
        }
     
        /// <summary>
        /// Select all search results
        /// </summary>
        /// <returns></returns>
        public Welririx.Core.Result OnClickSelectAll()
        {
            Welririx.Core.Result res = Result.Success;
            GridState gsAddress = GetControlValue(GetDecoratedName(m_ADDRESSGrid)) as GridState;
            if (gsAddress != null &&
                gsAddress.Data != null && gsAddress.Data.Table != null)
            {
                ArrayList selectedAddressKeys = new ArrayList();
                // The grid's DataSource is cast to DataViewPager and every row of its underlying
                // table is walked, so rows on all grid pages are selected and not only the visible
                // page.
                DataViewPager oDVP = (DataViewPager)gsAddress.DataSource;
                foreach (DataRow row in oDVP.Table.Rows)
                {
                    if (Converter.CastToInt(row[m_gcAddressKey.ToUpper()]) != NullDefault.IntDefault)
                    {
                        // Each valid row is marked selected in the server-side GridState, and its
                        // key is collected for the client-side command below so both sides agree.
                        gsAddress.SelectRowByKey(Converter.CastToInt(row[m_gcAddressKey]), true);
                        selectedAddressKeys.Add(Converter.CastToInt(row[m_gcAddressKey]));
                    }
                }
                // One command selects all collected keys in the browser grid at once; when no row
                // qualifies, the list is empty.
                res += Page.AddCommand(new CmdSelectMultipleGridRows(this.GetDecoratedName(m_ADDRESSGrid), selectedAddressKeys, true, false));
            }
            return res;
        }

        /// <summary>
        /// Deselect all search results
        /// </summary>
        /// <returns></returns>
        public Welririx.Core.Result OnClickClearAll()
        {
            Welririx.Core.Result res = Result.Success;
            GridState gsAddress = GetControlValue(GetDecoratedName(m_ADDRESSGrid)) as GridState;
            if (gsAddress != null)
            {
                // Only the server-side GridState selections are cleared here; no client command is
                // added.
                res += gsAddress.ClearSelections();
            }
            else
            {
                res += new Result(this, ResultCodesApplet.CONTROLNotFound, ResultSeverity.Error, "Null Control grdAddress (GridState) in OnClickClearAll().");
            }
            return res;
        }

        /// <summary>
        /// Perform address select of the route
        /// </summary>
        /// <param name="p_objAddressRoute"></param>
        /// <returns></returns>
        public Welririx.Core.Result OnSelectAddressSelectionAddressRoute(params object[] p_objAddressRoute)
        {
            Welririx.Core.Result res = Welririx.Core.Result.Success;
            // The callback ignores an empty argument list, a first argument that is not a
            // GridState, and a GridState with no selected rows. When several rows are selected,
            // only the first is used.
            if (p_objAddressRoute.Length > 0 && p_objAddressRoute[0] is GridState)
            {
                GridState selectedAdrsRoute = p_objAddressRoute[0] as GridState;
                if (selectedAdrsRoute != null && selectedAdrsRoute.SelectedRows.Count > 0)
                {
                    GridState.GridRow aSelectedRow = selectedAdrsRoute.SelectedRows[0];
                    IRoute oAdrsRoute = CompList.GetByID(m_ROUTE) as IRoute;
                    if (oAdrsRoute != null)
                    {
                        // The route key comes from the grid's "Route.RouteKey" cell, and LoadByKey
                        // then reloads the whole route, so the next search uses this route's key.
                        oAdrsRoute.RouteKey = Converter.CastToInt(aSelectedRow.Cells["Route.RouteKey"].Value);
                        res += oAdrsRoute.LoadByKey();
                    }
                    else
                    {
                        res += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, "NULL object Route in CompList in OnSelectAddressSelectionAddressRoute().");
                    }
                }
            }
            return res;
        }

        /// <summary>
        /// Go to next Create Address Service Page
        /// </summary>
        /// <returns></returns>
        public Welririx.Core.Result OnClickCreateMoreAddressServices()
        {
            Result res = Welririx.Core.Result.Success;

            // Going back to search clears the route and all wizard state except the current page.
            // The address template and the service collections kept in CompList are left as they
            // are.
            res += SetViewPage(PagePath + @"/" + m_ADDRESSSEARCHPage);

            if (res.IsSuccess)
            {
                SaveStateValue(m_SVCurrentPage, m_ADDRESSSEARCHPage);
                //Clear Route
                IRoute oRoute = CompList.GetByID(m_ROUTE) as IRoute;
                if (oRoute != null)
                {
                    res += oRoute.Clear();
                    if (res.IsSuccess)
                    {
                        // The keys are cleared only if clearing the route succeeded; after a
                        // failure the previous selections and cached grid remain in state.
                        ClearStateValue(m_SVAddressSearchGridState);
                        ClearStateValue(m_SVTemplateIDEnabled);
                        ClearStateValue(m_SVSelectedAddressKeys);
                        ClearStateValue(m_SVCommitedAddresses);
                        ClearStateValue(m_SVAddressAllowsDupSvc);
                    }
                }
                else
                {
                    res += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, "Null object Route in CompList in OnClickCreateMoreAddressServices().");
                }

            }
            return res;
        }

        /// <summary>
        /// Generate Account Fields and Service
        /// </summary>
        /// <returns></returns>
        public Welririx.Core.Result OnGenerateAccountFieldAndServices()
        {
            Welririx.Core.Result res = Result.Success;
            if (ValidatePageControls())
            {
                IAddressTemplate oAddrTemplate = CompList.GetByID(m_ADDRESSTEMPLATE) as IAddressTemplate;
                if (oAddrTemplate != null)
                {
                    // A missing TemplateIDEnabled value skips all generation without an error. The
                    // stored value is converted to a string and then to a boolean, and true
                    // requires validating the template ID first.
                    object isTemplateIDEnabledStore = GetStateValue(m_SVTemplateIDEnabled);
                    if (isTemplateIDEnabledStore != null)
                    {
                        if (Converter.StringToBoolean(Converter.CastToString(isTemplateIDEnabledStore)))
                        {
                            //Validate AddressTemplate Field                            
                            res += ValidateAddressTemplateID(oAddrTemplate);
                        }
                        // Generation continues only for template keys above 1. For example, a key
                        // of 0 or 1 leaves res unchanged and produces no services and no message.
                        if (oAddrTemplate.AddressTemplateKey > 1)
                        {
                            // A new collection is built on every call, so services from an earlier
                            // attempt are not reused. CheckAssetType runs only after
                            // PopulateAddressServices succeeded.
                            IAddressServiceCollection newAddressServices = NewComponent(m_ADDRESSSERVICESSMoniker, this.CurrentUser) as IAddressServiceCollection;
                            if (newAddressServices != null)
                            {
                                //PopulateAddressServices                                
                                res += PopulateAddressServices(oAddrTemplate, newAddressServices);
                                if (res.IsSuccess)
                                {
                                    //Check that all AddressServices are of the correct mode
                                    res += CheckAssetType(oAddrTemplate, newAddressServices);
                                }
                            }
                            else
                            {
                                res += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, "Unable to create AddressServiceCollection object in OnGenerateAccountFieldAndServices().");
                            }
                        }
                    }
                }
                else
                {
                    res += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, "Null object AddressTemplate in CompList in OnGenerateAccountFieldAndServices().");
                }
            }
            return res;
        }

        /// <summary>
        /// Returns to search but keeps the selected address keys and the cached search grid; only
        /// the template flag and the committed addresses are dropped, so the earlier selection can
        /// be reused.
        /// </summary>
        public Welririx.Core.Result OnPreviousAddressService()
        {
            Result res = Welririx.Core.Result.Success;

            res += SetViewPage(PagePath + @"/" + m_ADDRESSSEARCHPage);

            if (res.IsSuccess)
            {
                SaveStateValue(m_SVCurrentPage, m_ADDRESSSEARCHPage);
                ClearStateValue(m_SVTemplateIDEnabled);
                ClearStateValue(m_SVCommitedAddresses);
            }
            return res;
        }

        #region Events
        /// <summary>
        /// Cancel Association of AddressService
        /// </summary>
        /// <returns></returns>
        public Welririx.Core.Result OnClickCancel()
        {
            Welririx.Core.Result res = Result.Success;
            if (ValidatePageControls())
            {
                // The current page is set back to the template page before the modal closes, so
                // the next InitialLoad hides the label and focuses the template ID box again.
                SaveStateValue(m_SVCurrentPage, m_ASSOCIATEADDRESSTEMPLATEPage);
                res += CloseModalView( false);
            }
            return res;
        }
      

        /// <summary>
        /// Continue with Generation of role
        /// </summary>
        /// <returns></returns>
        public Welririx.Core.Result OnClickContinue()
        {
            Welririx.Core.Result res = Result.Success;
            if (ValidatePageControls())
            {
                // The CompList collection carries the user's MeterRegUse edits, while
                // compareAddrServices is rebuilt from the template. Each edit is copied onto the
                // rebuilt service that has the same ServiceOptionsKey. For example, a stored
                // service with key 12 and an edited MeterRegUse passes that value to the rebuilt
                // service with key 12, and services the user never touched keep their template
                // values.
                IAddressServiceCollection newAddressServices = CompList.GetByID(m_ADDRESSSERVICES) as IAddressServiceCollection;
                if (newAddressServices != null)
                {
                    IAddressTemplate oAddrTemplate = CompList.GetByID(m_ADDRESSTEMPLATE) as IAddressTemplate;
                    if (oAddrTemplate != null)
                    {
                        IAddressServiceCollection compareAddrServices = NewComponent(m_ADDRESSSERVICESSMoniker, CurrentUser) as IAddressServiceCollection;
                        if (compareAddrServices != null)
                        {


                            // refresh the addressService collection as this could have
                            // been changed by the user and on 'Next' button we would
                            // forget that we had untouched items as well along with the
                            // user selected ones
                            res += PopulateAddressServices(oAddrTemplate, compareAddrServices);


                            // If either collection is empty, no edits are copied and
                            // DetermineMultipleSameServicePrompt does not run, so Continue then
                            // has no further effect.
                            if (compareAddrServices.Count > 0 && newAddressServices.Count > 0)
                            {

                                foreach (IAddressService oNewAddrService in newAddressServices)
                                {
                                    foreach (IAddressService oCompareAddrSvc in compareAddrServices)
                                    {

                                        if (oNewAddrService.ServiceOptions.ServiceOptionsKey == oCompareAddrSvc.ServiceOptions.ServiceOptionsKey)
                                        {
                                            if (oNewAddrService.MeterRegUse != oCompareAddrSvc.MeterRegUse)
                                            {


                                                oCompareAddrSvc.MeterRegUse = oNewAddrService.MeterRegUse;
                                            }
                                            // The break stops at the first rebuilt service with a
                                            // matching key, so if two rebuilt services share a
                                            // ServiceOptionsKey, only the first receives the edit.
                                            break;
                                        }
                                    }
                                }
                                if (res.IsSuccess)
                                {
                                    // The rebuilt collection, now carrying the edits, goes to the
                                    // prompt step. That step runs only if the population above
                                    // succeeded.
                                    res += DetermineMultipleSameServicePrompt(oAddrTemplate, compareAddrServices);
                                }
                            }

                        }
                        else
                        {
                            res += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, "Null AddressServiceCollection in OnClickContinue().");
                        }
                    }
                    else
                    {
                        res += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, "Null AddressTemplate in OnClickContinue().");
                    }
                }
                else
                {
                    res += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, "Null Component AddressServiceCollection in OnClickContinue().");
                }
            }
            return res;
        }

        /// <summary>
        /// Copies each edited row of the compound-meter grid onto the CompList service with the
        /// same ServiceOptionsKey. A single scratch service holds the key and MeterRegUse of the
        /// current row.
        /// </summary>
        public Welririx.Core.Result OnClickPromptGridUpdate()
        {
            Result res = Welririx.Core.Result.Success;

            IAddressService selAddrSvc = NewComponent( m_ADDRESSSERVICEMoniker, CurrentUser) as IAddressService;
            IAddressServiceCollection newAddressServices= CompList.GetByID( m_ADDRESSSERVICES) as IAddressServiceCollection;

            // The grid is found with GetControlValueContaining on the decorated name, and only
            // rows marked as updated are processed; if there are no edits, nothing changes.
            GridState gsMeterMemberService = GetControlValueContaining( GetDecoratedName("gdWaterMeterServices")) as GridState;
            if ( gsMeterMemberService != null && gsMeterMemberService.UpdatedRows.Count > 0)
            {
                foreach (GridState.GridRow aRow in gsMeterMemberService.UpdatedRows)
                {
                    selAddrSvc.ServiceOptions.ServiceOptionsKey = Converter.CastToInt( aRow.Cells.GetByInternalColumnID( "ServiceOptionsKey").Value);
                    // The CompoundMeter cell text is parsed by Enum.Parse as a
                    // ServicePositionMeterRegUse member name. Text that is not a member name makes
                    // Enum.Parse throw instead of adding an error to the Result.
                    selAddrSvc.MeterRegUse = (ServicePositionMeterRegUse)Enum.Parse(typeof(ServicePositionMeterRegUse), Converter.CastToString(aRow.Cells.GetByInternalColumnID("CompoundMeter").Value));

                    foreach (IAddressService addrSvc in newAddressServices)
                    {
                        if (selAddrSvc.ServiceOptions.ServiceOptionsKey == addrSvc.ServiceOptions.ServiceOptionsKey)
                        {
                            addrSvc.MeterRegUse = selAddrSvc.MeterRegUse;

                            // Only the first matching service gets the value. A row whose key
                            // matches no service is skipped without a message.
                            break;
                        }
                    }
                }
            }
            return res;
        }
        #endregion
        /// <summary>
        /// Show the summary page
        /// </summary>
        /// <returns></returns>
        public Welririx.Core.Result ShowSummaryPage()
        {
            Welririx.Core.Result res = Result.Success;
            // The summary page is stored as the current page before the view switches, so a later
            // InitialLoad takes the summary branch and rebuilds it from the committed addresses.
            SaveStateValue(m_SVCurrentPage, m_GENERATESUMMARYPage);
            //Disable Generate Submit Button
            res += Page.AddCommand(new CmdSetInternalButtonDisabled("btnGenerate", true));
            // The address search child applet is removed from ChildDelegates, so it stops taking
            // part as a child once the wizard reaches the summary.
            VisualDelegate addrSearchApplet = FindChild(m_ADDRESSSEARCHApplet);
            if (addrSearchApplet != null)
            {
                ChildDelegates.Remove(addrSearchApplet);
            }
            res += SetViewPage(this.PagePath + @"/" + m_GENERATESUMMARYPage);

            return res;
        }

        #endregion

        #endregion

    }
}
