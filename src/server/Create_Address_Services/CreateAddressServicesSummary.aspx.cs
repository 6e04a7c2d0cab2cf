using System;
using ServerApplication = Welririx.Core.ServerApplication;
using Welririx.Core;
using Welririx.Core.Data;
using Welririx.UI.Web.Controls;

using Welririx.UI.Web.Events;

namespace Welririx.Billing
{
    /// <summary>
    ///		Summary description for CreateAddressServicesSummary.
    /// </summary>
    public class CreateAddressServicesSummary : Welririx.UI.Web.Controls.Page
    {
   		#region Fields
		/// <summary>
		/// Bound to the group area with this ID in the markup. Renaming either side leaves the
		/// field null.
		/// </summary>
		protected Welririx.UI.Web.Controls.GroupArea gaAccountFieldsAndSummary;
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
            // InitializeComponent runs before base.OnInit, so anything it wires is ready before
            // Init is raised.
            base.OnInit(e);
        }
        
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
        }
		#endregion
	}
}
