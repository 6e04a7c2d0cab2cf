using System;
using ServerApplication = Welririx.Core.ServerApplication;
using Welririx.Core;
using Welririx.Core.Data;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;

namespace Welririx.Billing
{
    /// <summary>
    /// Search page that lists matching addresses in grdAddress, with search, next, clear and close
    /// buttons in the navigation bar.
    /// </summary>
    public class CreateAddressServicesSearch : Welririx.UI.Web.Controls.Page
    {
        #region Fields
        /// <summary>
        /// Field names must match the control IDs in the markup exactly, spelling included as in
        /// nvAccountSlection, for ASP.NET to bind them.
        /// </summary>
        protected System.Web.UI.HtmlControls.HtmlForm Form1;
        protected Welririx.UI.Web.Controls.GroupArea gaSearch;
        protected Welririx.UI.Web.Controls.EditBox ebRouteId;
        protected Welririx.UI.Web.Controls.Label lblAddress;
        protected Welririx.UI.Web.Controls.UserControlContainer uccAddressSearch;
        protected Welririx.UI.Web.Controls.Label lblClearAll;
        protected Welririx.UI.Web.Controls.Label lblSelectAll;
        protected Welririx.UI.Web.Controls.NavigationBar nvAccountSlection;
        protected Welririx.UI.Web.Controls.Button btnSearch;
        protected Welririx.UI.Web.Controls.Button btnNext;
        protected Welririx.UI.Web.Controls.Button btnSpacer;
        protected Welririx.UI.Web.Controls.Button btnClear;
        protected Welririx.UI.Web.Controls.Button btnClose;
        /// <summary>
        /// The grid and its column fields are bound the same way, by the IDs given to the grid and
        /// its columns in the markup.
        /// </summary>
        protected Welririx.UI.Web.Controls.Grid grdAddress;
        protected Welririx.UI.Web.Controls.GridColumn gcAddressKey;
        protected Welririx.UI.Web.Controls.GridColumn gcAddress;
        #endregion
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
            // InitializeComponent attaches Page_Load before base.OnInit raises Init, so the
            // handler is registered ahead of the Load event.
            base.OnInit(e);
        }
        
        /// <summary>
        /// The event handler for the Load event.
        /// </summary>
        /// <param name="sender">The sender (object).</param>
        /// <param name="e">Event arguments.</param>
        protected void Page_Load(object sender, System.EventArgs e)
        {
        }
        
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.Load += new System.EventHandler(this.Page_Load);
        }
        #endregion
        
    }
}
