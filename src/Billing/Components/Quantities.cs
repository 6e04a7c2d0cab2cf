/*
 * Holds two two-level option lists and loads them from the billing schema: quantity fields with
 * their quantity items, and garbage fields with their garbage items, each level keyed by the one
 * above. A caller sets a collection's parent key property (ServiceOptions for the field
 * collections, the field key for the item collections) and then calls Load, which passes that key
 * as the single @p0 parameter of a fixed query. The key of each loaded field is the value to set
 * on the matching item collection before loading that field's items. Set the key before Load: left
 * unset it is 0, and the query filters on key 0.
 */
using Welririx.Core;
using Welririx.Core.Business;

namespace Welririx.Billing
{
    #region interfaces
    public interface IQuantityField : IBusinessComponent
    {
        int QuantityFieldKey { get; set; }
        string Title { get; set; }
        string Description { get; set; }
    }

    public interface IQuantityFieldCollection : IBusinessCollection
    {
        /// <summary>Key of the service options whose fields are loaded.</summary>
        int ServiceOptions { get; set; }
        Result Load();
    }

    public interface IQuantityItem : IBusinessComponent
    {
        int QuantityItemKey { get; set; }
        string Title { get; set; }
        string Description { get; set; }
        int MinimumQuantity { get; set; }
        int MaximumQuantity { get; set; }
        int DefaultQuantity { get; set; }
    }

    public interface IQuantityItemCollection : IBusinessCollection
    {
        /// <summary>Key of the quantity field whose items are loaded.</summary>
        int QuantityField { get; set; }
        Result Load();
    }

    public interface IGarbageField : IBusinessComponent
    {
        int GarbageFieldKey { get; set; }
        string Title { get; set; }
        string Description { get; set; }
        string Contents { get; set; }
        int NumberOfPickups { get; set; }
    }

    public interface IGarbageFieldCollection : IBusinessCollection
    {
        /// <summary>Key of the service options whose fields are loaded.</summary>
        int ServiceOptions { get; set; }
        Result Load();
    }

    public interface IGarbageItem : IBusinessComponent
    {
        int GarbageItemKey { get; set; }
        double Capacity { get; set; }
        string CapacityUOM { get; set; }
        int MinimumQuantity { get; set; }
        int MaximumQuantity { get; set; }
        int DefaultQuantity { get; set; }
    }

    public interface IGarbageItemCollection : IBusinessCollection
    {
        /// <summary>Key of the garbage field whose items are loaded.</summary>
        int GarbageField { get; set; }
        Result Load();
    }
    #endregion

    #region classes
    /// <summary>
    /// One row of billing.quantityfield. Its QuantityFieldKey is the value to put in
    /// QuantityItemCollection.QuantityField to load the items of this field.
    /// </summary>
    public class QuantityField : BusinessComponent, IQuantityField
    {
        public int QuantityFieldKey { get; set; }
        /// <summary>
        /// Text properties start from NullDefault.StringDefault, not from the null a string
        /// property would otherwise hold.
        /// </summary>
        public string Title { get; set; } = NullDefault.StringDefault;
        public string Description { get; set; } = NullDefault.StringDefault;
    }

    public class QuantityFieldCollection : BusinessCollection<QuantityField>, IQuantityFieldCollection
    {
        public int ServiceOptions { get; set; }

        public Result Load()
        {
            // The selected column names match this item's property names apart from case.
            // ServiceOptions is sent as the parameter @p0 rather than written into the SQL text.
            // ORDER BY gives ascending key order, so keys 12, 5 and 9 come back as 5, 9, 12.
            return LoadItems("SELECT quantityfieldkey, title, description FROM billing.quantityfield WHERE serviceoptionskey = @p0 ORDER BY quantityfieldkey", ServiceOptions);
        }
    }

    public class QuantityItem : BusinessComponent, IQuantityItem
    {
        public int QuantityItemKey { get; set; }
        public string Title { get; set; } = NullDefault.StringDefault;
        public string Description { get; set; } = NullDefault.StringDefault;
        public int MinimumQuantity { get; set; }
        public int MaximumQuantity { get; set; }
        public int DefaultQuantity { get; set; }
    }

    public class QuantityItemCollection : BusinessCollection<QuantityItem>, IQuantityItemCollection
    {
        public int QuantityField { get; set; }

        public Result Load()
        {
            // The six columns match QuantityItem's six properties by name. The rows are filtered
            // on the field key held in QuantityField.
            return LoadItems("SELECT quantityitemkey, title, description, minimumquantity, maximumquantity, defaultquantity "
                + "FROM billing.quantityitem WHERE quantityfieldkey = @p0 ORDER BY quantityitemkey", QuantityField);
        }
    }

    /// <summary>
    /// One row of billing.garbagefield. Its GarbageFieldKey is the value to put in
    /// GarbageItemCollection.GarbageField to load the container sizes offered for this field.
    /// </summary>
    public class GarbageField : BusinessComponent, IGarbageField
    {
        public int GarbageFieldKey { get; set; }
        public string Title { get; set; } = NullDefault.StringDefault;
        public string Description { get; set; } = NullDefault.StringDefault;
        public string Contents { get; set; } = NullDefault.StringDefault;
        public int NumberOfPickups { get; set; }
    }

    public class GarbageFieldCollection : BusinessCollection<GarbageField>, IGarbageFieldCollection
    {
        public int ServiceOptions { get; set; }

        public Result Load()
        {
            // ServiceOptions is passed as @p0, as in QuantityFieldCollection.Load. Both field
            // kinds of one service options key come from the same key value.
            return LoadItems("SELECT garbagefieldkey, title, description, contents, numberofpickups FROM billing.garbagefield WHERE serviceoptionskey = @p0 ORDER BY garbagefieldkey", ServiceOptions);
        }
    }

    public class GarbageItem : BusinessComponent, IGarbageItem
    {
        public int GarbageItemKey { get; set; }
        /// <summary>
        /// Capacity is a double, read together with the unit text in CapacityUOM.
        /// </summary>
        public double Capacity { get; set; }
        public string CapacityUOM { get; set; } = NullDefault.StringDefault;
        public int MinimumQuantity { get; set; }
        public int MaximumQuantity { get; set; }
        public int DefaultQuantity { get; set; }
    }

    public class GarbageItemCollection : BusinessCollection<GarbageItem>, IGarbageItemCollection
    {
        public int GarbageField { get; set; }

        public Result Load()
        {
            // There is no title column here: an item is shown by its capacity and unit. The rows
            // are filtered on GarbageField and sorted by garbageitemkey.
            return LoadItems("SELECT garbageitemkey, capacity, capacityuom, minimumquantity, maximumquantity, defaultquantity "
                + "FROM billing.garbageitem WHERE garbagefieldkey = @p0 ORDER BY garbageitemkey", GarbageField);
        }
    }
    #endregion
}
