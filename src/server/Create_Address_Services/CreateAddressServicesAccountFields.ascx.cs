using System;
using ServerApplication = Welririx.Core.ServerApplication;
using Welririx.Core;
using Welririx.Core.Data;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;


namespace Welririx.Billing
{
    /// <summary>
    /// User control that shows the account field edit boxes and the address template services grid
    /// inside two group areas.
    /// </summary>
    public class CreateAddressServicesAccountFields : System.Web.UI.UserControl
    {
        /// <summary>
        /// ASP.NET binds these protected fields to controls in the markup that have the same ID. A
        /// rename has to be made in both places, or the field stays null.
        /// </summary>
        protected Welririx.UI.Web.Controls.GroupArea gaAccountFields;
        protected Welririx.UI.Web.Controls.EditBox ebBillingCycle;
        protected Welririx.UI.Web.Controls.EditBox ebArea;
        protected Welririx.UI.Web.Controls.EditBox ebAccountClass;
        protected Welririx.UI.Web.Controls.EditBox ebGroup;
        protected Welririx.UI.Web.Controls.EditBox ebSubGroup;
        protected Welririx.UI.Web.Controls.Label lblAccountFields;
        protected Welririx.UI.Web.Controls.GroupArea gaAddressTemplateServices;
        protected Welririx.UI.Web.Controls.Label lblAddressTemplateServices;
        protected Welririx.UI.Web.Controls.Grid gdAddressTemplateServices;
        protected Welririx.UI.Web.Controls.GridColumn gcDisplayOrder;
        protected Welririx.UI.Web.Controls.GridColumn gcAddressTemplateServiceKey;
        protected Welririx.UI.Web.Controls.GridColumn gcService;
        protected Welririx.UI.Web.Controls.GridColumn gcDistrict;
        protected Welririx.UI.Web.Controls.GridColumn gcAccountClass;

        #region Web Form Designer generated code
        /// <summary>
        /// Raises the Init event.
        /// </summary>
        /// <param name="e">Event arguments.</param>
        protected override void OnInit(EventArgs e)
        {
            //
            // CODEGEN: This call is required by the ASP.NET Web Form Designer.
            //
            InitializeComponent();
            // InitializeComponent runs before base.OnInit, so any handlers it attaches are in
            // place before Init is raised.
            base.OnInit(e);
        }
		
		/// <summary>
        ///		Required method for Designer support - do not modify
        ///		the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {

        }
        #endregion
    }
}
