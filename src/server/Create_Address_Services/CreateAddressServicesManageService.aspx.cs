/*
 * Declares the server controls of a page for editing one service definition: a navigation bar, a
 * group of edit boxes for service, district and account class, and a group of settings including
 * class values, consumption billable, impervious area, service type and a builder account
 * checkbox. No handlers or data loading are written here, so the fields only give typed access to
 * controls the markup declares.
 */
using System;
using System.ComponentModel;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using Welririx.Core;
using Welririx.UI.Web.Controls;

namespace Welririx.Billing
{
	/// <summary>
	/// Summary description for CreateAddressServicesManageService.
	/// </summary>
    public class CreateAddressServicesManageService : Welririx.UI.Web.Controls.Page
	{
		protected Welririx.UI.Web.Controls.NavigationBar nbAddrTmpltService;
        protected Welririx.UI.Web.Controls.GroupArea gaServiceDef;
        protected Welririx.UI.Web.Controls.EditBox ebService;
        protected Welririx.UI.Web.Controls.EditBox ebDistrict;
		protected Welririx.UI.Web.Controls.EditBox ebAccountClass;
        protected Welririx.UI.Web.Controls.GroupArea gaAddrTmpltServices;
        /// <summary>
        /// Checkbox in the settings group, kept beside the edit boxes that hold the other
        /// per-service values.
        /// </summary>
        protected Welririx.UI.Web.Controls.CheckBox chkIncInBuilderAccount;
        protected Welririx.UI.Web.Controls.EditBox ebClass1;
        protected Welririx.UI.Web.Controls.EditBox ebClass2;
        protected Welririx.UI.Web.Controls.EditBox ebConsumptionBillable;
        protected Welririx.UI.Web.Controls.EditBox ebImperviousArea;
        protected Welririx.UI.Web.Controls.EditBox ebServiceType;
		
		/// <summary>
		/// InitializeComponent runs before base.OnInit, so any handlers wired there would be
		/// attached before the base class raises the Init event.
		/// </summary>
		protected override void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			base.OnInit(e);
		}
		
        /// <summary>
        /// Empty, so no control events are wired to handlers in this class.
        /// </summary>
        private void InitializeComponent()
        {
        }
	}
}
