/*
 * Tests the second wizard page, where a template is chosen, its account fields and services are
 * viewed and changed in the service popup, and generation is started. AtTemplatePage and
 * WithTemplate bring a browser to that page, and GenerationTests uses them as well. Services cuts
 * the service grid's text out of the page so its rows can be compared as one string. Each row
 * gives the display order, a row key that the grid's |edit|, |delete| and |up| commands take, the
 * service, district and account class, and the links.
 */
using System.Text.RegularExpressions;
using Xunit;

namespace Welririx.Billing.Tests
{
    /// <summary>Jobs 7 to 12: the template page and its service popup, run through the site.</summary>
    public class TemplatePageTests
    {
        /// <summary>
        /// Each test gets a new instance and so a freshly reset database.
        /// </summary>
        public TemplatePageTests() { Site.ResetDatabase(); }

        /// <summary>The template page for the addresses of a street, with the given rows selected.</summary>
        public static Browser AtTemplatePage(string p_strStreet, params string[] p_strKeys)
        {
            // Searches the street, then posts Next with one grdAddress$sel pair per key.
            Browser objBrowser = Browser.Open().Post("btnSearch", "SearchEdit_Street", p_strStreet);
            string[] strFields = new string[p_strKeys.Length * 2];
            for (int i = 0; i < p_strKeys.Length; i++) { strFields[2 * i] = "grdAddress$sel"; strFields[2 * i + 1] = p_strKeys[i]; }
            return objBrowser.Post("btnNext", strFields);
        }

        public static Browser WithTemplate(string p_strTemplateID, string p_strStreet = "Main", params string[] p_strKeys)
        {
            // With no keys given, address 2 is selected. Because p_strStreet has a default ahead
            // of params, WithTemplate("RESBASIC") means Main and key 2, and passing keys needs the
            // street first.
            return AtTemplatePage(p_strStreet, p_strKeys.Length == 0 ? new[] { "2" } : p_strKeys).Post("lblViewModifyAccountFieldsAndServices", "ebTemplateID", p_strTemplateID);
        }

        private static string Services(Browser p_objBrowser)
        {
            // Takes the text between the grid's last header and the Previous button; the result is
            // empty when the grid has no rows.
            return Regex.Match(p_objBrowser.Text, "District Account class (.*?) Previous").Groups[1].Value;
        }

        [Fact]
        public void TheTemplatePickedInItsPopupFillsTheTemplateBox()
        {
            // Pick(1) takes the second row of the template popup, RESWATER.
            Browser objBrowser = AtTemplatePage("Main", "2").Post("ebTemplateID|popup").Pick(1);
            Assert.Contains("Address template ID [RESWATER]", objBrowser.Text);
        }

        [Fact]
        public void ViewShowsAccountFieldsAndServicesInDisplayOrder()
        {
            // The ID is given in lowercase and still loads, and viewing locks the ID box.
            Browser objBrowser = WithTemplate("resbasic");
            Assert.Contains("Billing cycle [C1] Area [A1] Account class [RES] Group [G1] Subgroup [S1]", objBrowser.Text);
            Assert.Equal("1 2 UNITS NORTH RES Edit Delete Up 2 3 REFUSE NORTH RES Edit Delete Up 3 4 SEWER NORTH RES Edit Delete Up", Services(objBrowser));
            Assert.True(objBrowser.IsDisabled("ebTemplateID"));
        }

        [Fact]
        public void AnUnknownTemplateOrNoneShowsItsMessage()
        {
            Browser objBrowser = AtTemplatePage("Main", "2").Post("lblViewModifyAccountFieldsAndServices", "ebTemplateID", "NONE");
            Assert.Contains("The address template ID is not valid.", objBrowser.Text);
            // An empty ID gives the required message instead of the not valid one.
            objBrowser.Post("lblViewModifyAccountFieldsAndServices", "ebTemplateID", "");
            Assert.Contains("An address template ID is required.", objBrowser.Text);
        }

        [Fact]
        public void SpecifyDifferentTemplateAndClearFollowTheirBranches()
        {
            // Clear empties the account fields and the grid but stays on the template view.
            Browser objBrowser = WithTemplate("RESBASIC").Post("btnClear");
            Assert.Contains("Billing cycle [] Area [] Account class [] Group [] Subgroup []", objBrowser.Text);
            Assert.Equal("", Services(objBrowser));
            // lblSpecifyDifferentTemplate goes back to an editable, empty ID box with no account
            // fields shown.
            objBrowser.Post("lblSpecifyDifferentTemplate");
            Assert.Contains("Address template ID []", objBrowser.Text);
            Assert.False(objBrowser.IsDisabled("ebTemplateID"));
            Assert.DoesNotContain("Billing cycle", objBrowser.Text);
            // On the ID view, Clear empties the ID that was typed.
            objBrowser.Post("btnClear", "ebTemplateID", "RESWATER");
            Assert.Contains("Address template ID []", objBrowser.Text);
        }

        [Fact]
        public void AddingAQuantityServiceShowsItsItemsAndSavesThemWithinTheirRanges()
        {
            // Save before Load is refused with a message.
            Browser objBrowser = WithTemplate("RESWATER").Post("lblAddressTemplateServices").Post("btnSave");
            Assert.Contains("Click Load to load the service definition before saving.", objBrowser.Text);
            // Service, district and class are typed in lowercase and still load UNITS.
            objBrowser.Post("lblLoadOrEditService", "ebService", "units", "ebDistrict", "north", "ebAccountClass", "res");
            // Each item shows its value and its allowed range, with ? where a bound is not set.
            Assert.Contains("Units factor [1] QUANTITY FIELDS Dwelling units - Units at the address Apartments [1] (1-5) Suites [0] (0-?)", objBrowser.Text);
            // 6 is outside the Apartments range 1-5 and is refused with that range in the message.
            objBrowser.Post("btnSave", "ebQtyItemAtAddress2", "6");
            Assert.Contains("Apartments [6] Enter a value from 1 to 5.", objBrowser.Text);
            // 10000 for Suites is refused as well, with the message asserted.
            objBrowser.Post("btnSave", "ebQtyItemAtAddress2", "4", "ebQtyItemAtAddress3", "10000");
            Assert.Contains("Suites [10000] The value must be between 0 and ?.", objBrowser.Text);
            objBrowser.Post("btnSave", "ebQtyItemAtAddress2", "4", "ebQtyItemAtAddress3", "0");
            // The saved service is added with display order 3 and row key 7, and editing it shows
            // that Apartments kept 4.
            Assert.Contains("3 7 UNITS NORTH RES", Services(objBrowser));
            objBrowser.Post("gdAddressTemplateServices|edit|7");
            Assert.Contains("Apartments [4] (1-5)", objBrowser.Text);
        }

        [Fact]
        public void AGarbageServiceLoadsItsItemsAndTheEditToggleClearsThem()
        {
            // REFUSE, row key 3, is deleted first so that it can be loaded again without the
            // already exists message.
            Browser objBrowser = WithTemplate("RESBASIC").Post("gdAddressTemplateServices|delete|3").Post("lblAddressTemplateServices")
                .Post("lblLoadOrEditService", "ebService", "REFUSE", "ebDistrict", "NORTH", "ebAccountClass", "RES");
            // A garbage service shows its pickups and its container items with their ranges, and
            // Load locks the service box.
            Assert.Contains("Number of Pickups [1] 64 GAL [1] (1-3) 96 GAL [0] (0-2)", objBrowser.Text);
            Assert.True(objBrowser.IsDisabled("ebService"));
            // Posting the same link again unlocks the box and drops the loaded items.
            objBrowser.Post("lblLoadOrEditService");
            Assert.False(objBrowser.IsDisabled("ebService"));
            Assert.Contains("Load Service type", objBrowser.Text);
            // Cancel adds nothing, so the grid keeps UNITS and SEWER, renumbered 1 and 2.
            objBrowser.Post("btnCancel");
            Assert.Equal("1 2 UNITS NORTH RES Edit Delete Up 2 4 SEWER NORTH RES Edit Delete Up", Services(objBrowser));
        }

        [Fact]
        public void LoadShowsTheMessageOfAServiceItCannotAdd()
        {
            Browser objBrowser = WithTemplate("RESBASIC").Post("lblAddressTemplateServices")
                .Post("lblLoadOrEditService", "ebService", "NOSUCH", "ebDistrict", "NORTH", "ebAccountClass", "RES");
            Assert.Contains("No service definition was found for this service, district and account class.", objBrowser.Text);
            // District and class carry over from the previous post, so only the service changes
            // for each case.
            objBrowser.Post("lblLoadOrEditService", "ebService", "ACCTFEE");
            Assert.Contains("The service is account based and cannot be added to an address template.", objBrowser.Text);
            // UNITS is already in RESBASIC, so Main address 2 gets the already exists message.
            objBrowser.Post("lblLoadOrEditService", "ebService", "UNITS");
            Assert.Contains("The service already exists in the address template.", objBrowser.Text);
            objBrowser.Post("lblLoadOrEditService", "ebService", "");
            Assert.Contains("A service is required.", objBrowser.Text);
        }

        [Fact]
        public void AServiceInTheTemplateMayBeLoadedAgainForAddressesThatAllowDuplicates()
        {
            // For Elm address 7 the same UNITS service leads to a question instead of the already
            // exists message.
            Browser objBrowser = WithTemplate("RESBASIC", "Elm", "7").Post("lblAddressTemplateServices")
                .Post("lblLoadOrEditService", "ebService", "UNITS", "ebDistrict", "NORTH", "ebAccountClass", "RES");
            Assert.Contains("Do you want to add it again?", objBrowser.Text);
            // No leaves nothing loaded.
            objBrowser.Post("__msgbox|No");
            Assert.DoesNotContain("QUANTITY FIELDS", objBrowser.Text);
            // The link is posted twice, once to unlock the box and once to load again, which
            // repeats the question.
            objBrowser.Post("lblLoadOrEditService").Post("lblLoadOrEditService").Post("__msgbox|Yes");
            Assert.Contains("Apartments [1] (1-5)", objBrowser.Text);
            objBrowser.Post("btnSave");
            // The second UNITS is saved with display order 4.
            Assert.Contains("4 5 UNITS NORTH RES", Services(objBrowser));
        }

        [Fact]
        public void AServiceFieldValueIsCheckedAgainstItsList()
        {
            // Pick(2) takes SEWER from the service popup, then Load fills in its fields.
            Browser objBrowser = WithTemplate("RESWATER").Post("lblAddressTemplateServices").Post("ebService|popup").Pick(2).Post("lblLoadOrEditService");
            Assert.Contains("Service [SEWER]", objBrowser.Text);
            Assert.Contains("Pipe size [0.75]", objBrowser.Text);
            // The change event checks the field at once and lists the valid values.
            objBrowser.Post("change:ebServiceField1", "ebServiceField1", "3");
            Assert.Contains("Invalid value. The valid values are: 0.75, 1, 1.5, 2.", objBrowser.Text);
            // Save with the invalid value stays in the popup.
            objBrowser.Post("btnSave");
            Assert.EndsWith("CreateAddressServicesManageService.aspx", objBrowser.Url);
            // 1.5 is valid, so the service saves with row key 7, and editing shows the value kept.
            objBrowser.Post("btnSave", "ebServiceField1", "1.5");
            Assert.Contains("3 7 SEWER NORTH RES", Services(objBrowser));
            Assert.Contains("Pipe size [1.5]", objBrowser.Post("gdAddressTemplateServices|edit|7").Text);
        }

        [Fact]
        public void EditingAServiceSavesItsNewValues()
        {
            // Editing locks the service box and shows the stored Apartments value 2.
            Browser objBrowser = WithTemplate("RESBASIC").Post("gdAddressTemplateServices|edit|2");
            Assert.Contains("Apartments [2] (1-5)", objBrowser.Text);
            Assert.True(objBrowser.IsDisabled("ebService"));
            // Saves Apartments 5 with the builder account box checked, then reopens the row to see
            // 5.
            objBrowser.Post("btnSave", "ebQtyItemAtAddress2", "5", "chkIncInBuilderAccount", "Y").Post("gdAddressTemplateServices|edit|2");
            Assert.Contains("Apartments [5] (1-5)", objBrowser.Text);
            // Cancel closes the popup, and Generate writes address 2 with the builder flag on that
            // service.
            objBrowser.Post("btnCancel").Post("btnGenerate");
            Assert.Equal("True", Site.Scalar("SELECT isforbuilders FROM billing.addressservice WHERE addrkey = 2 AND serviceoptionskey = 2"));
        }

        [Fact]
        public void DeleteAndRearrangeRenumberTheDisplayOrders()
        {
            // Deleting row key 2 renumbers the remaining rows from 1.
            Browser objBrowser = WithTemplate("RESBASIC").Post("gdAddressTemplateServices|delete|2");
            Assert.Equal("1 3 REFUSE NORTH RES Edit Delete Up 2 4 SEWER NORTH RES Edit Delete Up", Services(objBrowser));
            // Up on row key 4 swaps it with the row above and renumbers both.
            objBrowser.Post("gdAddressTemplateServices|up|4");
            Assert.Equal("1 4 SEWER NORTH RES Edit Delete Up 2 3 REFUSE NORTH RES Edit Delete Up", Services(objBrowser));
            objBrowser.Post("btnGenerate");
            // Generating keeps the new order: options key 5 gets display order 1 at address 2.
            Assert.Equal("1", Site.Scalar("SELECT displayorder FROM billing.addressservice WHERE addrkey = 2 AND serviceoptionskey = 5"));
        }
    }
}
