/*
 * Exercises the first wizard page, the address search, through the site: opening, the route check
 * and its popup, row selection, Clear, and the move to the template page and back. Each test posts
 * the form with Browser and reads the result from its Text and from the checked and disabled
 * states of the inputs.
 */
using Welririx.UI.Web;
using Xunit;

namespace Welririx.Billing.Tests
{
    /// <summary>Jobs 1 to 6: the search page, run through the site.</summary>
    public class SearchPageTests
    {
        /// <summary>
        /// Each test gets a new instance and so a freshly reset database.
        /// </summary>
        public SearchPageTests() { Site.ResetDatabase(); }

        [Fact]
        public void OpeningShowsTheSearchPageWithNextDisabled()
        {
            Browser objBrowser = Browser.Open();
            Assert.EndsWith("/Create_Address_Services/CreateAddressServicesSearch.aspx", objBrowser.Url);
            Assert.True(objBrowser.IsDisabled("btnNext"));
        }

        [Fact]
        public void WithoutTheRightNoPageOpens()
        {
            // Started here in the test process rather than through the site, the applet opens no
            // page, so TopFrame stays null.
            CreateAddressServicesApplet objApplet = new CreateAddressServicesApplet();
            objApplet.Start();
            Assert.Null(objApplet.TopFrame);
        }

        [Fact]
        public void SearchListsAddressesWithoutAccountFieldsOnTheRouteGiven()
        {
            // Of the Oak addresses only 1 Oak Ave is listed, and having a result enables Next.
            Browser objBrowser = Browser.Open().Post("btnSearch", "SearchEdit_Street", "Oak");
            Assert.Contains("1 Oak Ave", objBrowser.Text);
            Assert.DoesNotContain("3 Oak Ave", objBrowser.Text);
            Assert.False(objBrowser.IsDisabled("btnNext"));
            // The street box is emptied so the route alone filters: R1 keeps 12 Main St and drops
            // 14 Main St.
            objBrowser.Post("btnSearch", "SearchEdit_Street", "", "ebRouteId", "R1");
            Assert.Contains("12 Main St", objBrowser.Text);
            Assert.DoesNotContain("14 Main St", objBrowser.Text);
        }

        [Fact]
        public void AnUnknownOrWildcardRouteShowsTheInvalidRouteMessage()
        {
            Browser objBrowser = Browser.Open().Post("btnSearch", "ebRouteId", "R9");
            Assert.Contains("The billing route is not valid.", objBrowser.Text);
            // A % in the route is not taken as a wildcard; it is refused like an unknown route,
            // and Next stays disabled.
            objBrowser.Post("btnSearch", "ebRouteId", "R%");
            Assert.Contains("The billing route is not valid.", objBrowser.Text);
            Assert.True(objBrowser.IsDisabled("btnNext"));
        }

        [Fact]
        public void TheRoutePickedInItsPopupFillsTheRouteBox()
        {
            // Posting ebRouteId|popup with R typed opens the route list; Pick(1) chooses its
            // second row, R2.
            Browser objBrowser = Browser.Open().Post("ebRouteId|popup", "ebRouteId", "R");
            Assert.Contains("R3", objBrowser.Text);
            objBrowser.Pick(1);
            Assert.Contains("Billing route ID [R2]", objBrowser.Text);
        }

        [Fact]
        public void SelectAllAndClearAllSelectTheRows()
        {
            Browser objBrowser = Browser.Open().Post("btnSearch", "SearchEdit_Street", "Main").Post("lblSelectAll");
            // The grdAddress$sel checkboxes carry the address keys as their values.
            Assert.True(objBrowser.IsChecked("grdAddress$sel", "2") && objBrowser.IsChecked("grdAddress$sel", "4"));
            objBrowser.Post("lblClearAll");
            Assert.False(objBrowser.IsChecked("grdAddress$sel", "2") || objBrowser.IsChecked("grdAddress$sel", "4"));
        }

        [Fact]
        public void ClearEmptiesRouteCriteriaAndGrid()
        {
            Browser objBrowser = Browser.Open().Post("btnSearch", "SearchEdit_Street", "Main", "ebRouteId", "R1").Post("btnClear");
            // Clear empties every criteria box and the grid, and Next is disabled again.
            Assert.Contains("Billing route ID [] ... Address Street [] House number []", objBrowser.Text);
            Assert.DoesNotContain("Main St", objBrowser.Text);
            Assert.True(objBrowser.IsDisabled("btnNext"));
        }

        [Fact]
        public void NextNeedsSelectedRowsAndPreviousShowsThemAgain()
        {
            Browser objBrowser = Browser.Open().Post("btnSearch", "SearchEdit_Street", "Main").Post("btnNext");
            Assert.Contains("No addresses are selected.", objBrowser.Text);
            // Selecting key 3 lets Next through; Previous brings back the same results with only 3
            // checked.
            objBrowser.Post("btnNext", "grdAddress$sel", "3");
            Assert.EndsWith("CreateAddressServicesAssociateTemplate.aspx", objBrowser.Url);
            objBrowser.Post("btnPrevious");
            Assert.True(objBrowser.IsChecked("grdAddress$sel", "3"));
            Assert.False(objBrowser.IsChecked("grdAddress$sel", "2"));
            Assert.Contains("14 Main St", objBrowser.Text);
        }
    }
}
