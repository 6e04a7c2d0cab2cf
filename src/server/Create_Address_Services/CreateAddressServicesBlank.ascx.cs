using ServerApplication = Welririx.Core.ServerApplication;
using Welririx.Core;
using Welririx.Core.Data;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;

namespace Welririx.Billing
{
    /// <summary>
    ///		Summary description for CreateAddressServicesBlank.
    /// </summary>
    public class CreateAddressServicesBlank : System.Web.UI.UserControl
    {

        /// <summary>
        /// Initializes a new instance of the <see cref="CreateAddressServicesBlank" /> class.
        /// </summary>
        public CreateAddressServicesBlank()
        {

        }
    }
}
