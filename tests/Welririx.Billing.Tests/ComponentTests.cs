/*
 * Checks the billing components directly against the PostgreSQL sample data, with no site in
 * between. ServicesOf turns a stored address template into an AddressServiceCollection. Add passes
 * that collection and a list of address keys to AddressAccountFields.AddAccountFields and returns
 * the eight counts it fills in. The counting tests compare those counts with the rows written, and
 * the last two tests load a template and service options on their own.
 */
using System.Collections;
using System.Linq;
using Welririx.Core;
using Xunit;

namespace Welririx.Billing.Tests
{
    /// <summary>The billing components' rules, on the sample data in PostgreSQL.</summary>
    public class ComponentTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test starts from freshly loaded
        /// sample data.
        /// </summary>
        public ComponentTests() { Site.ResetDatabase(); }

        /// <summary>
        /// Only keys are copied: the service options key, each quantity field key and each quantity
        /// item key. Garbage fields are not carried over, so the garbage counts stay 0 here even
        /// for templates that have them.
        /// </summary>
        private static AddressServiceCollection ServicesOf(string p_strTemplateID)
        {
            AddressTemplate objTemplate = new AddressTemplate { TemplateID = p_strTemplateID };
            Assert.True(objTemplate.LoadByID().IsSuccess);
            AddressServiceCollection colServices = new AddressServiceCollection();
            foreach (IAddressTemplateService objTemplateService in objTemplate.AddressTemplateServices)
            {
                AddressService objService = new AddressService();
                objService.ServiceOptions.ServiceOptionsKey = objTemplateService.ServiceOptions.ServiceOptionsKey;
                foreach (IAddressTemplateQtyField objField in objTemplateService.AddressTemplateQuantityFields)
                {
                    AddressQuantityField objQtyField = new AddressQuantityField();
                    objQtyField.QuantityField.QuantityFieldKey = objField.QuantityField.QuantityFieldKey;
                    foreach (IAddressTemplateQtyItem objItem in objField.AddressTemplateQtyItems)
                    {
                        AddressQuantityItem objQtyItem = new AddressQuantityItem();
                        objQtyItem.QuantityItem.QuantityItemKey = objItem.QuantityItem.QuantityItemKey;
                        objQtyField.AddressQuantityItems.Add(objQtyItem);
                    }
                    objService.AddressQuantityFields.Add(objQtyField);
                }
                colServices.Add(objService);
            }
            return colServices;
        }

        private static ArrayList Add(AddressServiceCollection p_colServices, bool p_bAllowMultiple, params int[] p_iAddressKeys)
        {
            // AddAccountFields fills this list. The tests below show its slots as account fields,
            // services, quantity fields, quantity items, garbage fields, garbage items, service
            // positions and failed addresses.
            ArrayList alCounts = new ArrayList();
            AddressAccountFields objFields = new AddressAccountFields();
            // Every address is written with account class RES, which the first test checks in
            // addressaccountfields.
            objFields.AccountClass.Code = "RES";
            Assert.True(objFields.AddAccountFields(new ArrayList(p_iAddressKeys), alCounts, p_colServices, p_bAllowMultiple).IsSuccess);
            return alCounts;
        }

        [Fact]
        public void AddAccountFieldsCountsWhatItWroteInTheSummaryOrder()
        {
            // Two addresses with RESWATER give 2 account fields, 2 services each, 2 service
            // positions and no failures; the serviceposition count ties the seventh slot to
            // positions.
            ArrayList alCounts = Add(ServicesOf("RESWATER"), false, 2, 3);
            Assert.Equal(new[] { 2, 4, 0, 0, 0, 0, 2, 0 }, alCounts.Cast<int>().ToArray());
            Assert.Equal("2", Site.Scalar("SELECT count(*) FROM billing.addressaccountfields WHERE addrkey IN (2, 3) AND accountclass = 'RES'"));
            Assert.Equal("2", Site.Scalar("SELECT count(*) FROM billing.serviceposition"));
        }

        [Fact]
        public void AddAccountFieldsWritesQuantityFieldsAndItems()
        {
            // One address with RESBASIC gives 1 account field, 3 services, 1 quantity field and 2
            // quantity items, and both items appear in addressquantityitem.
            ArrayList alCounts = Add(ServicesOf("RESBASIC"), false, 2);
            Assert.Equal(new[] { 1, 3, 1, 2, 0, 0, 0, 0 }, alCounts.Cast<int>().ToArray());
            Assert.Equal("2", Site.Scalar("SELECT count(*) FROM billing.addressquantityitem"));
        }

        [Fact]
        public void AServiceTheAddressHasIsAddedAgainOnlyWhenAllowed()
        {
            // Address 8 already has one of RESWATER's two services, so with p_bAllowMultiple false
            // only 1 is added; with true both are, leaving two rows for service options key 4.
            Assert.Equal(1, (int)Add(ServicesOf("RESWATER"), false, 8)[1]);
            // The reset undoes the first run, so the second starts from the same data.
            Site.ResetDatabase();
            Assert.Equal(2, (int)Add(ServicesOf("RESWATER"), true, 8)[1]);
            Assert.Equal("2", Site.Scalar("SELECT count(*) FROM billing.addressservice WHERE addrkey = 8 AND serviceoptionskey = 4"));
        }

        [Fact]
        public void AFailingAddressIsRolledBackAndCounted()
        {
            // Address 6 fails and address 2 succeeds. The counts cover only address 2 plus 1 in
            // the last slot, and none of address 6's services remain.
            ArrayList alCounts = Add(ServicesOf("RESWATER"), false, 6, 2);
            Assert.Equal(new[] { 1, 2, 0, 0, 0, 0, 1, 1 }, alCounts.Cast<int>().ToArray());
            Assert.Equal("0", Site.Scalar("SELECT count(*) FROM billing.addressservice WHERE addrkey = 6"));
        }

        [Fact]
        public void TemplateLoadsByIDWithItsServicesInDisplayOrderAndTheirFieldsAndItems()
        {
            // The ID is given in lowercase and still loads RESBASIC.
            AddressTemplate objTemplate = new AddressTemplate { TemplateID = "resbasic" };
            Result objResult = objTemplate.LoadByID();
            Assert.False(objResult.IsNoDataFound);
            Assert.Equal("C1", objTemplate.BillingCycle.Code);
            Assert.Equal(new[] { "UNITS", "REFUSE", "SEWER" }, objTemplate.AddressTemplateServices.Cast<IAddressTemplateService>().Select(s => s.ServiceOptions.ServiceDefinition.Service).ToArray());
            IAddressTemplateService objUnits = (IAddressTemplateService)objTemplate.AddressTemplateServices[0];
            Assert.Equal(ServiceDefinitionAssetType.Quantity, objUnits.ServiceOptions.AssetType);
            // The first quantity field of UNITS has two items whose QuantityAtAddress values are 2
            // and 0, in that order.
            Assert.Equal(new[] { 2, 0 }, ((IAddressTemplateQtyField)objUnits.AddressTemplateQuantityFields[0]).AddressTemplateQtyItems.Cast<IAddressTemplateQtyItem>().Select(i => i.QuantityAtAddress).ToArray());
            IAddressTemplateGarbageField objGarbage = (IAddressTemplateGarbageField)((IAddressTemplateService)objTemplate.AddressTemplateServices[1]).AddressTemplateGarbageFields[0];
            Assert.Equal(2, objGarbage.AddressTemplateGarbageItems.Count);
            // An unknown ID is reported through IsNoDataFound.
            Assert.True(new AddressTemplate { TemplateID = "NONE" }.LoadByID().IsNoDataFound);
        }

        [Fact]
        public void ServicesLoadByServiceDistrictAndClass()
        {
            ServiceOptionsCollection colOptions = new ServiceOptionsCollection();
            // The service is matched from lowercase "water"; for SOUTH and COM the first option is
            // key 7, of type CONSUMPTION.
            Assert.True(colOptions.LoadServices("water", "SOUTH", "COM").IsSuccess);
            Assert.Equal(7, ((IServiceOptions)colOptions[0]).ServiceOptionsKey);
            Assert.Equal(ServiceDefinitionType.CONSUMPTION, ((IServiceOptions)colOptions[0]).ServiceType);
            // Reloading the same collection with class RES finds nothing yet succeeds, and Count 0
            // shows the earlier item was cleared.
            Assert.True(colOptions.LoadServices("WATER", "SOUTH", "RES").IsSuccess);
            Assert.Equal(0, colOptions.Count);
        }
    }
}
