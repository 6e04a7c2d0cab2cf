/*
 * Declares the server controls of a popup page that lists address template services in a grid with
 * columns for display order, service key, service, district and account class. Page_Load does no
 * work, so nothing in this class fills the grid or sets the message label.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using Welririx.Core;

namespace Welririx.Billing
{
    /// <summary>
    /// Summary description for CreateAddressServicesCompoundMeterPopup.
    /// </summary>
    public class CreateAddressServicesCompoundMeterPopup : Welririx.UI.Web.Controls.Page
    {
        /// <summary>
        /// ASP.NET assigns these protected fields from controls in the page markup whose IDs match
        /// the field names, so renaming one without its markup ID leaves it null.
        /// </summary>
        protected Welririx.UI.Web.Controls.GroupArea gaAccountFieldsServices;
        protected Welririx.UI.Web.Controls.Label lblMessage;
        protected Welririx.UI.Web.Controls.GroupArea gaAddressTemplateServices;
        protected Welririx.UI.Web.Controls.Grid gdAddressTemplateServices;
        protected Welririx.UI.Web.Controls.GridColumn gcDisplayOrder;
        protected Welririx.UI.Web.Controls.GridColumn gcAddressTemplateServiceKey;
        protected Welririx.UI.Web.Controls.GridColumn gcService;
        protected Welririx.UI.Web.Controls.GridColumn gcDistrict;
        protected Welririx.UI.Web.Controls.GridColumn gcAccountClass;

        /// <summary>
        /// Empty, so requests and postbacks run only the base page behaviour.
        /// </summary>
        protected void Page_Load(object sender, System.EventArgs e)
        {
           
        }
    }
}
