/*
 * Drives the generation step of the wizard through the live site with Browser and checks both the
 * summary text and the rows written. Each run starts from TemplatePageTests.WithTemplate, which
 * searches a street, selects addresses, views a template and then presses Generate. RESWATER at
 * the Elm addresses stops first at the compound meter popup, where the use, the fire sprinkler
 * prompt and the duplicate services prompt are answered.
 */
using System.Text.RegularExpressions;
using Xunit;

namespace Welririx.Billing.Tests
{
    /// <summary>Jobs 13 to 17: generation, its popups and prompts, the summary and closing, run through the site.</summary>
    public class GenerationTests
    {
        /// <summary>
        /// Each test gets a new instance and so a freshly reset database.
        /// </summary>
        public GenerationTests() { Site.ResetDatabase(); }

        /// <summary>The compound meter popup for RESWATER at the Elm St addresses given.</summary>
        private static Browser AtCompoundMeterPopup(params string[] p_strKeys)
        {
            // The Url check fails the test if generation skips the popup.
            Browser objBrowser = TemplatePageTests.WithTemplate("RESWATER", "Elm", p_strKeys).Post("btnGenerate");
            Assert.EndsWith("CreateAddressServicesCompoundMeterPopup.aspx", objBrowser.Url);
            return objBrowser;
        }

        [Fact]
        public void GenerateWritesTheTemplateAtTheAddressesAndShowsTheCounts()
        {
            // RESBASIC on Main addresses 2 and 3 needs no popup and lands on the summary.
            Browser objBrowser = TemplatePageTests.WithTemplate("RESBASIC", "Main", "2", "3").Post("btnGenerate");
            Assert.EndsWith("CreateAddressServicesSummary.aspx", objBrowser.Url);
            Assert.Contains("Generation completed successfully. 2 Address Account Fields added. 6 Address Services added. 2 Address Quantity Fields added. "
                + "4 Address Quantity Items added. 2 Address Garbage Fields added. 4 Address Garbage Items added.", objBrowser.Text);
            // Address 3's quantity items sum to 2, matching the 2 and 0 stored in the template's
            // UNITS field.
            Assert.Equal("2", Site.Scalar("SELECT sum(i.quantityataddress) FROM billing.addressquantityitem i JOIN billing.addressquantityfield f USING (addressquantityfieldkey) JOIN billing.addressservice s USING (addressservicekey) WHERE s.addrkey = 3"));
            // The account fields come from the template: group G1, subgroup S1, area A1 and cycle
            // C1.
            Assert.Equal("G1/S1/A1/C1", Site.Scalar("SELECT accountgroup || '/' || accountsubgroup || '/' || area || '/' || billingcycle FROM billing.addressaccountfields WHERE addrkey = 2"));
        }

        [Fact]
        public void TheCompoundMeterUseChosenReachesTheServicePositions()
        {
            Browser objBrowser = AtCompoundMeterPopup("7");
            Assert.Contains("4 WATER", objBrowser.Text);
            // The change: event posts the edit of the cell in row 4 on its own, then Continue
            // submits the choice.
            objBrowser.Post("change:gdWaterMeterServices", "gdWaterMeterServices$e$4$CompoundMeter", "CompoundLow").Post("btnContinue");
            // Address 7 raises the fire sprinkler prompt; only after Yes is anything written.
            Assert.Contains("Are you sure you want to add an additional service to the fire sprinkler address?", objBrowser.Text);
            objBrowser.Post("__msgbox|Yes");
            Assert.Contains("1 Address Service Positions added.", objBrowser.Text);
            // The CompoundLow choice is stored as meterreguse 2 for address 7.
            Assert.Equal("2", Site.Scalar("SELECT meterreguse FROM billing.serviceposition WHERE addrkey = 7"));
        }

        [Fact]
        public void CancelInTheCompoundMeterPopupGeneratesNothing()
        {
            // Cancel returns to the template page, and no account fields are written.
            Browser objBrowser = AtCompoundMeterPopup("7").Post("btnCancel");
            Assert.EndsWith("CreateAddressServicesAssociateTemplate.aspx", objBrowser.Url);
            Assert.Equal("0", Site.Scalar("SELECT count(*) FROM billing.addressaccountfields WHERE addrkey = 7"));
        }

        [Fact]
        public void TheDuplicateServicesPromptGeneratesWithWithoutOrNotAtAll()
        {
            // With addresses 7 and 8 the duplicate prompt appears; Cancel writes nothing for
            // either.
            AtCompoundMeterPopup("7", "8").Post("btnContinue").Post("__msgbox|Cancel");
            Assert.Equal("0", Site.Scalar("SELECT count(*) FROM billing.addressaccountfields WHERE addrkey IN (7, 8)"));
            Browser objBrowser = AtCompoundMeterPopup("7", "8").Post("btnContinue");
            Assert.Contains("to the selected address(es)?", objBrowser.Text);
            // No skips the service address 8 already has, giving 3 services; after a reset, Yes
            // adds all 4, and address 8 then holds two rows of key 4.
            Assert.Contains("3 Address Services added.", objBrowser.Post("__msgbox|No").Text);
            Site.ResetDatabase();
            Assert.Contains("4 Address Services added.", AtCompoundMeterPopup("7", "8").Post("btnContinue").Post("__msgbox|Yes").Text);
            Assert.Equal("2", Site.Scalar("SELECT count(*) FROM billing.addressservice WHERE addrkey = 8 AND serviceoptionskey = 4"));
        }

        [Fact]
        public void CreateMoreShowsAnEmptySearchWithoutTheAddressesJustServed()
        {
            // After generating, the lblCreateAddressService link reopens the search page with no
            // results.
            Browser objBrowser = TemplatePageTests.WithTemplate("RESBASIC", "Main", "2").Post("btnGenerate").Post("lblCreateAddressService");
            Assert.EndsWith("CreateAddressServicesSearch.aspx", objBrowser.Url);
            Assert.DoesNotContain("Main St", objBrowser.Text);
            objBrowser.Post("btnSearch", "SearchEdit_Street", "Main");
            // Searching Main again leaves out the address that just got account fields while the
            // others still show.
            Assert.DoesNotContain("10 Main St", objBrowser.Text);
            Assert.Contains("12 Main St", objBrowser.Text);
        }

        [Fact]
        public void CloseEndsTheApplet()
        {
            Browser objBrowser = Browser.Open().Post("btnSearch", "SearchEdit_Street", "Main").Post("btnClose");
            Assert.Contains("The applet is closed.", objBrowser.Text);
            // Reopening the search page after Close shows none of the earlier results.
            objBrowser.Get("/Create_Address_Services/CreateAddressServicesSearch.aspx");
            Assert.DoesNotContain("10 Main St", objBrowser.Text);
        }
    }
}
