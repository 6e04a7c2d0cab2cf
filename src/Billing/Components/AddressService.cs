/*
 * Creates account setup at many addresses at once. AddressAccountFields.AddAccountFields takes a
 * list of address keys and a collection of AddressService objects that the caller fills. For each
 * address it inserts an account fields row from its five codes, then copies the services with
 * their quantity fields and items, garbage fields and items, and adds a service position for meter
 * services. Each address runs in its own transaction on one shared connection, so a database error
 * at one address rolls back only that address and counts it as failed. Each child row is linked to
 * its parent by the key returned from the parent's INSERT, not by the AddressServiceReference
 * objects.
 */
using System;
using System.Collections;
using Npgsql;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Data;

namespace Welririx.Billing
{
    #region interfaces
    /// <summary>The address service a field or item belongs to, by key.</summary>
    public interface IAddressServiceReference : IBusinessComponent
    {
        /// <summary>
        /// Key of an addressservice row. AddAtAddress never reads it: child rows get their parent
        /// key from the parent INSERT's RETURNING value.
        /// </summary>
        int AddressServiceKey { get; set; }
    }

    /// <summary>
    /// One service to copy to each address: AddAtAddress writes its scalar members into
    /// billing.addressservice, then walks both field collections.
    /// </summary>
    public interface IAddressService : IBusinessComponent
    {
        /// <summary>
        /// Its ServiceOptionsKey is both the key that is inserted and the key checked for an
        /// existing service. Its AssetType decides whether a service position is added, so the
        /// options must already hold the loaded asset type.
        /// </summary>
        IServiceOptions ServiceOptions { get; }
        int DisplayOrder { get; set; }
        double ServiceField1Value { get; set; }
        double ServiceField2Value { get; set; }
        double ServiceField3Value { get; set; }
        bool IsForOwners { get; set; }
        bool IsForBuilders { get; set; }
        bool IsForTenants { get; set; }
        IComponentCode ServiceClass1 { get; }
        IComponentCode ServiceClass2 { get; }
        double ConsumptionPercentage { get; set; }
        double ImperviousPercentage { get; set; }
        /// <summary>
        /// Written only into the service position row, so it matters only when the options'
        /// AssetType is METER.
        /// </summary>
        ServicePositionMeterRegUse MeterRegUse { get; set; }
        /// <summary>
        /// AddAtAddress casts each element to IAddressQuantityField. An element of another type
        /// throws a non-database exception, which ends the whole run through the outer catch.
        /// </summary>
        IBusinessCollection AddressQuantityFields { get; }
        /// <summary>
        /// Elements are cast to IAddressGarbageField, with the same effect on any element of
        /// another type as for the quantity fields.
        /// </summary>
        IBusinessCollection AddressGarbageFields { get; }
    }

    public interface IAddressServiceCollection : IBusinessCollection { }

    /// <summary>
    /// QuantityAtAddress goes into the addressquantityfield row, and AddressQuantityItems are
    /// inserted under that row's returned key.
    /// </summary>
    public interface IAddressQuantityField : IBusinessComponent
    {
        IAddressServiceReference AddressService { get; }
        IQuantityField QuantityField { get; }
        int QuantityAtAddress { get; set; }
        IBusinessCollection AddressQuantityItems { get; }
    }

    public interface IAddressQuantityItem : IBusinessComponent
    {
        IAddressServiceReference AddressService { get; }
        IQuantityItem QuantityItem { get; }
        int QuantityAtAddress { get; set; }
    }

    /// <summary>
    /// Both NumberOfPickups and QuantityAtAddress go into the addressgarbagefield row.
    /// AddressGarbageItems are inserted under its returned key.
    /// </summary>
    public interface IAddressGarbageField : IBusinessComponent
    {
        IAddressServiceReference AddressService { get; }
        IGarbageField GarbageField { get; }
        int NumberOfPickups { get; set; }
        int QuantityAtAddress { get; set; }
        IBusinessCollection AddressGarbageItems { get; }
    }

    public interface IAddressGarbageItem : IBusinessComponent
    {
        IAddressServiceReference AddressService { get; }
        IGarbageItem GarbageItem { get; }
        int QuantityAtAddress { get; set; }
    }

    public interface IAddressAccountFields : IBusinessComponent
    {
        IComponentCode AccountClass { get; }
        IComponentCode AccountGroup { get; }
        IComponentCode AccountSubgroup { get; }
        IComponentCode Area { get; }
        IComponentCode BillingCycle { get; }
        Result AddAccountFields(ArrayList p_alAddressKeys, ArrayList p_alCounts, IAddressServiceCollection p_colAddressServices, bool p_bAllowMultipleServices);
    }
    #endregion

    #region classes
    public class AddressServiceReference : BusinessComponent, IAddressServiceReference
    {
        public int AddressServiceKey { get; set; }
    }

    /// <summary>
    /// Every nested object and collection is created with the instance and has only a getter, so
    /// callers fill the existing instances rather than replacing them.
    /// </summary>
    public class AddressService : BusinessComponent, IAddressService
    {
        public IServiceOptions ServiceOptions { get; } = new ServiceOptions();
        public int DisplayOrder { get; set; }
        public double ServiceField1Value { get; set; }
        public double ServiceField2Value { get; set; }
        public double ServiceField3Value { get; set; }
        public bool IsForOwners { get; set; }
        public bool IsForBuilders { get; set; }
        public bool IsForTenants { get; set; }
        public IComponentCode ServiceClass1 { get; } = new ComponentCode();
        public IComponentCode ServiceClass2 { get; } = new ComponentCode();
        public double ConsumptionPercentage { get; set; }
        public double ImperviousPercentage { get; set; }
        public ServicePositionMeterRegUse MeterRegUse { get; set; }
        public IBusinessCollection AddressQuantityFields { get; } = new AddressQuantityFieldCollection();
        public IBusinessCollection AddressGarbageFields { get; } = new AddressGarbageFieldCollection();
    }

    public class AddressServiceCollection : BusinessCollection<AddressService>, IAddressServiceCollection { }

    public class AddressQuantityField : BusinessComponent, IAddressQuantityField
    {
        public IAddressServiceReference AddressService { get; } = new AddressServiceReference();
        public IQuantityField QuantityField { get; } = new QuantityField();
        public int QuantityAtAddress { get; set; }
        public IBusinessCollection AddressQuantityItems { get; } = new AddressQuantityItemCollection();
    }

    public class AddressQuantityFieldCollection : BusinessCollection<AddressQuantityField> { }

    public class AddressQuantityItem : BusinessComponent, IAddressQuantityItem
    {
        public IAddressServiceReference AddressService { get; } = new AddressServiceReference();
        public IQuantityItem QuantityItem { get; } = new QuantityItem();
        public int QuantityAtAddress { get; set; }
    }

    public class AddressQuantityItemCollection : BusinessCollection<AddressQuantityItem> { }

    public class AddressGarbageField : BusinessComponent, IAddressGarbageField
    {
        public IAddressServiceReference AddressService { get; } = new AddressServiceReference();
        public IGarbageField GarbageField { get; } = new GarbageField();
        public int NumberOfPickups { get; set; }
        public int QuantityAtAddress { get; set; }
        public IBusinessCollection AddressGarbageItems { get; } = new AddressGarbageItemCollection();
    }

    public class AddressGarbageFieldCollection : BusinessCollection<AddressGarbageField> { }

    public class AddressGarbageItem : BusinessComponent, IAddressGarbageItem
    {
        public IAddressServiceReference AddressService { get; } = new AddressServiceReference();
        public IGarbageItem GarbageItem { get; } = new GarbageItem();
        public int QuantityAtAddress { get; set; }
    }

    public class AddressGarbageItemCollection : BusinessCollection<AddressGarbageItem> { }

    /// <summary>
    /// Account fields of addresses: creates them, with the address services, at many addresses at once.
    /// </summary>
    public class AddressAccountFields : BusinessComponent, IAddressAccountFields
    {
        #region counts, in the order the summary reads them
        /// <summary>
        /// Indexes into the eight-element count arrays and into p_alCounts after the call.
        /// FailedAddressesCount is only ever raised on the running totals, never on the per-address
        /// counts.
        /// </summary>
        public const int AccountFieldsCount = 0, AddressServicesCount = 1, QuantityFieldsCount = 2, QuantityItemsCount = 3,
            GarbageFieldsCount = 4, GarbageItemsCount = 5, ServicePositionsCount = 6, FailedAddressesCount = 7;
        #endregion

        /// <summary>
        /// The five codes are copied unchanged into the account fields row of every address in the
        /// call.
        /// </summary>
        public IComponentCode AccountClass { get; } = new ComponentCode();
        public IComponentCode AccountGroup { get; } = new ComponentCode();
        public IComponentCode AccountSubgroup { get; } = new ComponentCode();
        public IComponentCode Area { get; } = new ComponentCode();
        public IComponentCode BillingCycle { get; } = new ComponentCode();

        /// <summary>
        /// For each address, in one transaction: its account fields, a copy of each service (again only when
        /// p_bAllowMultipleServices if the address has it already) with its quantity and garbage fields and items,
        /// and a service position for each meter service. An address that fails is rolled back and counted.
        /// p_alCounts receives: account fields, services, quantity fields, quantity items, garbage fields,
        /// garbage items, service positions, failed addresses.
        /// </summary>
        public Result AddAccountFields(ArrayList p_alAddressKeys, ArrayList p_alCounts, IAddressServiceCollection p_colAddressServices, bool p_bAllowMultipleServices)
        {
            // Running totals, holding only addresses whose transaction committed, plus the failed
            // addresses.
            int[] iTotals = new int[8];
            try
            {
                // One connection serves every address. If it cannot be opened, the outer catch
                // returns the error before any address is tried.
                using (NpgsqlConnection objConnection = Provider.Open())
                {
                    foreach (object objAddressKey in p_alAddressKeys)
                    {
                        // Counts for this address only. They are merged into iTotals after Commit,
                        // so rows that are rolled back are never counted. Example: three addresses
                        // with two services each, and the second address fails. The totals are
                        // then 2 account fields, 4 services and 1 failed address.
                        int[] iCounts = new int[8];
                        using (NpgsqlTransaction objTransaction = objConnection.BeginTransaction())
                        {
                            try
                            {
                                // Each key in the list is converted to an int here. A conversion
                                // failure is not a PostgresException, so it goes to the outer
                                // catch.
                                AddAtAddress(objConnection, objTransaction, Converter.CastToInt(objAddressKey), p_colAddressServices, p_bAllowMultipleServices, iCounts);
                                objTransaction.Commit();
                                for (int i = 0; i < iCounts.Length; i++) iTotals[i] += iCounts[i];
                            }
                            catch (PostgresException)
                            {
                                // Only database errors are handled per address. Processing then
                                // goes on with the next key, and the addresses already committed
                                // stay committed.
                                objTransaction.Rollback();
                                iTotals[FailedAddressesCount]++;
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Returns error code 4 and leaves p_alCounts as the caller passed it. Addresses
                // committed before the exception stay in the database.
                return new Result(this, 4, ResultSeverity.Error, "Unable to add account fields: " + e.Message);
            }
            // Any earlier contents are discarded. The list receives exactly eight integers, in the
            // order of the count constants.
            p_alCounts.Clear();
            foreach (int iTotal in iTotals) p_alCounts.Add(iTotal);
            return Result.Success;
        }

        private void AddAtAddress(NpgsqlConnection p_objConnection, NpgsqlTransaction p_objTransaction, int p_iAddressKey,
            IAddressServiceCollection p_colAddressServices, bool p_bAllowMultipleServices, int[] p_iCounts)
        {
            // Binds every statement to this address's connection and transaction, so a rollback
            // undoes all of them. For a plain INSERT the returned value is ignored.
            Func<string, object[], object> fnScalar = (sql, args) => DataProvider.Command(p_objConnection, p_objTransaction, sql, args).ExecuteScalar();
            // Inserted before any service, and even if every service is then skipped as already
            // present.
            fnScalar("INSERT INTO billing.addressaccountfields (addrkey, accountclass, accountgroup, accountsubgroup, area, billingcycle) VALUES (@p0, @p1, @p2, @p3, @p4, @p5)",
                new object[] { p_iAddressKey, AccountClass.Code, AccountGroup.Code, AccountSubgroup.Code, Area.Code, BillingCycle.Code });
            p_iCounts[AccountFieldsCount]++;
            foreach (IAddressService objService in p_colAddressServices)
            {
                // ExecuteScalar returns null when no row matches, so only a service already at the
                // address is skipped, together with its fields, items and service position. The
                // check runs inside the transaction and sees earlier inserts. Example: two
                // services with options key 12 in the collection gives one row when multiples are
                // not allowed.
                if (!p_bAllowMultipleServices && fnScalar("SELECT 1 FROM billing.addressservice WHERE addrkey = @p0 AND serviceoptionskey = @p1",
                        new object[] { p_iAddressKey, objService.ServiceOptions.ServiceOptionsKey }) != null)
                    continue;
                // RETURNING gives the new addressservicekey, which becomes the parent key of every
                // field and service position inserted below.
                object objServiceKey = fnScalar("INSERT INTO billing.addressservice (addrkey, serviceoptionskey, displayorder, servicefield1value, servicefield2value, servicefield3value, "
                    + "isforowners, isforbuilders, isfortenants, serviceclass1, serviceclass2, consumptionpercentage, imperviouspercentage) "
                    + "VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8, @p9, @p10, @p11, @p12) RETURNING addressservicekey",
                    new object[] { p_iAddressKey, objService.ServiceOptions.ServiceOptionsKey, objService.DisplayOrder, objService.ServiceField1Value, objService.ServiceField2Value,
                        objService.ServiceField3Value, objService.IsForOwners, objService.IsForBuilders, objService.IsForTenants, objService.ServiceClass1.Code,
                        objService.ServiceClass2.Code, objService.ConsumptionPercentage, objService.ImperviousPercentage });
                p_iCounts[AddressServicesCount]++;
                foreach (IAddressQuantityField objField in objService.AddressQuantityFields)
                {
                    // The returned key links the quantity items below to this field row.
                    object objFieldKey = fnScalar("INSERT INTO billing.addressquantityfield (addressservicekey, quantityfieldkey, quantityataddress) VALUES (@p0, @p1, @p2) RETURNING addressquantityfieldkey",
                        new object[] { objServiceKey, objField.QuantityField.QuantityFieldKey, objField.QuantityAtAddress });
                    p_iCounts[QuantityFieldsCount]++;
                    foreach (IAddressQuantityItem objItem in objField.AddressQuantityItems)
                    {
                        fnScalar("INSERT INTO billing.addressquantityitem (addressquantityfieldkey, quantityitemkey, quantityataddress) VALUES (@p0, @p1, @p2)",
                            new object[] { objFieldKey, objItem.QuantityItem.QuantityItemKey, objItem.QuantityAtAddress });
                        p_iCounts[QuantityItemsCount]++;
                    }
                }
                foreach (IAddressGarbageField objField in objService.AddressGarbageFields)
                {
                    // The returned key links the garbage items below to this field row.
                    object objFieldKey = fnScalar("INSERT INTO billing.addressgarbagefield (addressservicekey, garbagefieldkey, numberofpickups, quantityataddress) VALUES (@p0, @p1, @p2, @p3) RETURNING addressgarbagefieldkey",
                        new object[] { objServiceKey, objField.GarbageField.GarbageFieldKey, objField.NumberOfPickups, objField.QuantityAtAddress });
                    p_iCounts[GarbageFieldsCount]++;
                    foreach (IAddressGarbageItem objItem in objField.AddressGarbageItems)
                    {
                        fnScalar("INSERT INTO billing.addressgarbageitem (addressgarbagefieldkey, garbageitemkey, quantityataddress) VALUES (@p0, @p1, @p2)",
                            new object[] { objFieldKey, objItem.GarbageItem.GarbageItemKey, objItem.QuantityAtAddress });
                        p_iCounts[GarbageItemsCount]++;
                    }
                }
                // Only asset type value 4 (METER, also named Meter) adds a position. Other meter
                // values such as CompoundMeter or ScaleMeter do not.
                if (objService.ServiceOptions.AssetType == ServiceDefinitionAssetType.METER)
                {
                    fnScalar("INSERT INTO billing.serviceposition (addressservicekey, addrkey, meterreguse) VALUES (@p0, @p1, @p2)",
                        new object[] { objServiceKey, p_iAddressKey, objService.MeterRegUse });
                    p_iCounts[ServicePositionsCount]++;
                }
            }
        }
    }
    #endregion
}
