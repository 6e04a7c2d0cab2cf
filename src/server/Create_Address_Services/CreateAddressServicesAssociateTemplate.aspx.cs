using System;
using System.Web;
using System.Web.UI;
using ServerApplication = Welririx.Core.ServerApplication;
using Welririx.Core;
using Welririx.UI.Web.Controls;

namespace Welririx.Billing
{

    /// <summary>
    /// Page for associating a template with the account fields and services shown in
    /// uccAccountFieldsAndServices.
    /// </summary>
    public class CreateAddressServicesAssociateTemplate : Welririx.UI.Web.Controls.Page
    {
        #region Fields
        /// <summary>
        /// Each field name must match a control ID in the markup. If it does not, ASP.NET leaves
        /// the field null and the first access throws.
        /// </summary>
        protected System.Web.UI.HtmlControls.HtmlForm form1;
        protected Welririx.UI.Web.Controls.GroupArea gaAccountFieldsServices;
        protected Welririx.UI.Web.Controls.Label lblViewModifyAccountFieldsAndServices;
        protected Welririx.UI.Web.Controls.EditBox ebTemplateID;
        protected Welririx.UI.Web.Controls.Label lblSpecifyDifferentTemplate;
        protected Welririx.UI.Web.Controls.UserControlContainer uccAccountFieldsAndServices;
        protected Welririx.UI.Web.Controls.NavigationBar nvAddressServiceBar;
        protected Welririx.UI.Web.Controls.Button btnPrevious;
        protected Welririx.UI.Web.Controls.Button btnGenerate;
        protected Welririx.UI.Web.Controls.Button btnSpacer;
        protected Welririx.UI.Web.Controls.Button btnClear;
        protected Welririx.UI.Web.Controls.Button btnClose;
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
            // Page_Load is attached to Load in InitializeComponent, which runs first. Load is
            // raised after Init on every request, postbacks included.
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
