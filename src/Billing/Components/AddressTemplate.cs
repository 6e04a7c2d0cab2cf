/*
 * Loads an address template by its TemplateID. The template holds five account codes and an
 * ordered set of services, each service with its quantity fields and items and its garbage fields
 * and items. AddressTemplate.LoadByID reads the template row, then hands its key to
 * AddressTemplateServiceCollection.Load. That method loads the two field collections of each
 * service, and each field collection loads the items of every field. At each level CurrentUser is
 * copied onto the child collection before its load runs. Results from all levels are added
 * together into the Result that LoadByID returns.
 */
using Welririx.Core;
using Welririx.Core.Business;

namespace Welririx.Billing
{
    #region interfaces
    public interface IAddressTemplate : IBusinessComponent
    {
        /// <summary>
        /// Filled by LoadByID from the template row. It is the key that selects the template's
        /// services.
        /// </summary>
        int AddressTemplateKey { get; set; }
        string TemplateID { get; set; }
        IComponentCode AccountClass { get; }
        IComponentCode AccountGroup { get; }
        IComponentCode AccountSubgroup { get; }
        IComponentCode Area { get; }
        IComponentCode BillingCycle { get; }
        /// <summary>
        /// Empty until LoadByID finds a template. Elements are AddressTemplateService objects
        /// ordered by displayorder.
        /// </summary>
        IAddressTemplateServiceCollection AddressTemplateServices { get; }
        Result LoadByID();
    }

    public interface IAddressTemplateService : IBusinessComponent
    {
        int AddressTemplateServiceKey { get; set; }
        /// <summary>
        /// The service load fills only this template's key through the
        /// addresstemplate__addresstemplatekey alias. The nested template is never loaded by
        /// itself.
        /// </summary>
        IAddressTemplate AddressTemplate { get; }
        IServiceOptions ServiceOptions { get; }
        int DisplayOrder { get; set; }
        double ServiceField1Value { get; set; }
        double ServiceField2Value { get; set; }
        double ServiceField3Value { get; set; }
        bool IsForBuilders { get; set; }
        IComponentCode ServiceClass1 { get; }
        IComponentCode ServiceClass2 { get; }
        double ConsumptionPercentage { get; set; }
        double ImperviousPercentage { get; set; }
        IAddressTemplateQtyFieldCollection AddressTemplateQuantityFields { get; }
        IAddressTemplateGarbageFieldCollection AddressTemplateGarbageFields { get; }
    }

    public interface IAddressTemplateServiceCollection : IBusinessCollection { }

    /// <summary>The template service an item or field belongs to, by key.</summary>
    public interface IAddressTemplateServiceReference : IBusinessComponent
    {
        /// <summary>
        /// Set on fields from their own row. On items it is set from the parameter that holds the
        /// parent service's key.
        /// </summary>
        int AddressTemplateServiceKey { get; set; }
    }

    public interface IAddressTemplateQtyField : IBusinessComponent
    {
        IQuantityField QuantityField { get; }
        IAddressTemplateServiceReference AddressTemplateService { get; }
        IAddressTemplateQtyItemCollection AddressTemplateQtyItems { get; }
    }

    public interface IAddressTemplateQtyFieldCollection : IBusinessCollection { }

    public interface IAddressTemplateQtyItem : IBusinessComponent
    {
        IQuantityItem QuantityItem { get; }
        IAddressTemplateServiceReference AddressTemplateService { get; }
        int QuantityAtAddress { get; set; }
    }

    public interface IAddressTemplateQtyItemCollection : IBusinessCollection { }

    public interface IAddressTemplateGarbageField : IBusinessComponent
    {
        IGarbageField GarbageField { get; }
        IAddressTemplateServiceReference AddressTemplateService { get; }
        int NumberOfPickups { get; set; }
        IAddressTemplateGarbageItemCollection AddressTemplateGarbageItems { get; }
    }

    public interface IAddressTemplateGarbageFieldCollection : IBusinessCollection { }

    public interface IAddressTemplateGarbageItem : IBusinessComponent
    {
        IGarbageItem GarbageItem { get; }
        IAddressTemplateServiceReference AddressTemplateService { get; }
        int QuantityAtAddress { get; set; }
    }

    public interface IAddressTemplateGarbageItemCollection : IBusinessCollection { }
    #endregion

    #region classes
    /// <summary>
    /// An address template: account fields and the services to create at addresses, loaded by TemplateID.
    /// </summary>
    public class AddressTemplate : BusinessComponent, IAddressTemplate
    {
        public int AddressTemplateKey { get; set; }
        /// <summary>
        /// The only input LoadByID needs. It is matched without regard to case.
        /// </summary>
        public string TemplateID { get; set; } = NullDefault.StringDefault;
        public IComponentCode AccountClass { get; } = new ComponentCode();
        public IComponentCode AccountGroup { get; } = new ComponentCode();
        public IComponentCode AccountSubgroup { get; } = new ComponentCode();
        public IComponentCode Area { get; } = new ComponentCode();
        public IComponentCode BillingCycle { get; } = new ComponentCode();
        public IAddressTemplateServiceCollection AddressTemplateServices { get; } = new AddressTemplateServiceCollection();

        /// <summary>Loads the template with its services, their quantity and garbage fields and items.</summary>
        public Result LoadByID()
        {
            // Clear resets the whole component, so the ID to look up is saved first and put back
            // after it.
            string strTemplateID = TemplateID;
            Result objResult = Clear();
            TemplateID = strTemplateID;
            // The aliases follow the nested member path: accountclass__code is used for
            // AccountClass.Code, and likewise for the other four codes.
            objResult += LoadOne("SELECT addresstemplatekey, templateid, accountclass AS accountclass__code, accountgroup AS accountgroup__code, "
                + "accountsubgroup AS accountsubgroup__code, area AS area__code, billingcycle AS billingcycle__code FROM billing.addresstemplate WHERE upper(templateid) = upper(@p0)", TemplateID);
            // Services are loaded only when a template row matched. An unknown ID leaves the
            // service collection empty and returns the no-data result.
            if (objResult.IsSuccess && !objResult.IsNoDataFound)
            {
                AddressTemplateServiceCollection colServices = (AddressTemplateServiceCollection)AddressTemplateServices;
                // The collection has its own CurrentUser, so it is copied before the load and
                // passed on down the levels.
                colServices.CurrentUser = CurrentUser;
                objResult += colServices.Load(AddressTemplateKey);
            }
            return objResult;
        }
    }

    public class AddressTemplateService : BusinessComponent, IAddressTemplateService
    {
        public int AddressTemplateServiceKey { get; set; }
        public IAddressTemplate AddressTemplate { get; } = new AddressTemplate();
        public IServiceOptions ServiceOptions { get; } = new ServiceOptions();
        public int DisplayOrder { get; set; }
        public double ServiceField1Value { get; set; }
        public double ServiceField2Value { get; set; }
        public double ServiceField3Value { get; set; }
        public bool IsForBuilders { get; set; }
        public IComponentCode ServiceClass1 { get; } = new ComponentCode();
        public IComponentCode ServiceClass2 { get; } = new ComponentCode();
        public double ConsumptionPercentage { get; set; }
        public double ImperviousPercentage { get; set; }
        public IAddressTemplateQtyFieldCollection AddressTemplateQuantityFields { get; } = new AddressTemplateQtyFieldCollection();
        public IAddressTemplateGarbageFieldCollection AddressTemplateGarbageFields { get; } = new AddressTemplateGarbageFieldCollection();
    }

    public class AddressTemplateServiceCollection : BusinessCollection<AddressTemplateService>, IAddressTemplateServiceCollection
    {
        /// <summary>
        /// The order in which services load is displayorder. For each service its quantity fields
        /// and then its garbage fields are loaded.
        /// </summary>
        internal Result Load(int p_iAddressTemplateKey)
        {
            Result objResult = LoadItems("SELECT addresstemplateservicekey, addresstemplatekey AS addresstemplate__addresstemplatekey, serviceoptionskey AS serviceoptions__serviceoptionskey, "
                + "displayorder, servicefield1value, servicefield2value, servicefield3value, isforbuilders, serviceclass1 AS serviceclass1__code, serviceclass2 AS serviceclass2__code, "
                + "consumptionpercentage, imperviouspercentage FROM billing.addresstemplateservice WHERE addresstemplatekey = @p0 ORDER BY displayorder", p_iAddressTemplateKey);
            foreach (AddressTemplateService objService in this)
            {
                // Checked before each service: once any load has failed, the remaining services
                // get no fields. A failure on the last service still loads both of its
                // collections.
                if (!objResult.IsSuccess) break;
                AddressTemplateQtyFieldCollection colQtyFields = (AddressTemplateQtyFieldCollection)objService.AddressTemplateQuantityFields;
                AddressTemplateGarbageFieldCollection colGarbageFields = (AddressTemplateGarbageFieldCollection)objService.AddressTemplateGarbageFields;
                // Both child collections need the user before they run their queries.
                colQtyFields.CurrentUser = colGarbageFields.CurrentUser = CurrentUser;
                objResult += colQtyFields.Load(objService.AddressTemplateServiceKey);
                objResult += colGarbageFields.Load(objService.AddressTemplateServiceKey);
            }
            return objResult;
        }
    }

    public class AddressTemplateServiceReference : BusinessComponent, IAddressTemplateServiceReference
    {
        public int AddressTemplateServiceKey { get; set; }
    }

    public class AddressTemplateQtyField : BusinessComponent, IAddressTemplateQtyField
    {
        /// <summary>
        /// Not part of the interface. It is the parent key that the item query below filters on.
        /// </summary>
        public int AddressTemplateQtyFieldKey { get; set; }
        public IQuantityField QuantityField { get; } = new QuantityField();
        public IAddressTemplateServiceReference AddressTemplateService { get; } = new AddressTemplateServiceReference();
        public IAddressTemplateQtyItemCollection AddressTemplateQtyItems { get; } = new AddressTemplateQtyItemCollection();
    }

    public class AddressTemplateQtyFieldCollection : BusinessCollection<AddressTemplateQtyField>, IAddressTemplateQtyFieldCollection
    {
        internal Result Load(int p_iAddressTemplateServiceKey)
        {
            // Fields load in key order, and each field's service reference comes from its own row.
            Result objResult = LoadItems("SELECT addresstemplateqtyfieldkey, quantityfieldkey AS quantityfield__quantityfieldkey, addresstemplateservicekey AS addresstemplateservice__addresstemplateservicekey "
                + "FROM billing.addresstemplateqtyfield WHERE addresstemplateservicekey = @p0 ORDER BY addresstemplateqtyfieldkey", p_iAddressTemplateServiceKey);
            // Unlike the service loop, there is no stop on failure: every field loads its items,
            // and all results are added.
            foreach (AddressTemplateQtyField objField in this)
            {
                AddressTemplateQtyItemCollection colItems = (AddressTemplateQtyItemCollection)objField.AddressTemplateQtyItems;
                colItems.CurrentUser = CurrentUser;
                // The item table is filtered by field key only. @p1 carries the parent service's
                // key into the service reference of each item, so items point to the same service
                // as their field.
                objResult += colItems.LoadItems("SELECT quantityitemkey AS quantityitem__quantityitemkey, quantityataddress, @p1 AS addresstemplateservice__addresstemplateservicekey "
                    + "FROM billing.addresstemplateqtyitem WHERE addresstemplateqtyfieldkey = @p0 ORDER BY quantityitemkey", objField.AddressTemplateQtyFieldKey, p_iAddressTemplateServiceKey);
            }
            return objResult;
        }
    }

    public class AddressTemplateQtyItem : BusinessComponent, IAddressTemplateQtyItem
    {
        public IQuantityItem QuantityItem { get; } = new QuantityItem();
        public IAddressTemplateServiceReference AddressTemplateService { get; } = new AddressTemplateServiceReference();
        public int QuantityAtAddress { get; set; }
    }

    public class AddressTemplateQtyItemCollection : BusinessCollection<AddressTemplateQtyItem>, IAddressTemplateQtyItemCollection { }

    public class AddressTemplateGarbageField : BusinessComponent, IAddressTemplateGarbageField
    {
        public int AddressTemplateGarbageFieldKey { get; set; }
        public IGarbageField GarbageField { get; } = new GarbageField();
        public IAddressTemplateServiceReference AddressTemplateService { get; } = new AddressTemplateServiceReference();
        public int NumberOfPickups { get; set; }
        public IAddressTemplateGarbageItemCollection AddressTemplateGarbageItems { get; } = new AddressTemplateGarbageItemCollection();
    }

    public class AddressTemplateGarbageFieldCollection : BusinessCollection<AddressTemplateGarbageField>, IAddressTemplateGarbageFieldCollection
    {
        internal Result Load(int p_iAddressTemplateServiceKey)
        {
            // Garbage fields keep NumberOfPickups from the row and load in key order.
            Result objResult = LoadItems("SELECT addresstemplategarbagefieldkey, garbagefieldkey AS garbagefield__garbagefieldkey, numberofpickups, "
                + "addresstemplateservicekey AS addresstemplateservice__addresstemplateservicekey FROM billing.addresstemplategarbagefield "
                + "WHERE addresstemplateservicekey = @p0 ORDER BY addresstemplategarbagefieldkey", p_iAddressTemplateServiceKey);
            foreach (AddressTemplateGarbageField objField in this)
            {
                AddressTemplateGarbageItemCollection colItems = (AddressTemplateGarbageItemCollection)objField.AddressTemplateGarbageItems;
                colItems.CurrentUser = CurrentUser;
                // As for quantity items, @p1 supplies the parent service's key to every item.
                // Items load in garbage item key order, and every field is loaded even after an
                // earlier failure.
                objResult += colItems.LoadItems("SELECT garbageitemkey AS garbageitem__garbageitemkey, quantityataddress, @p1 AS addresstemplateservice__addresstemplateservicekey "
                    + "FROM billing.addresstemplategarbageitem WHERE addresstemplategarbagefieldkey = @p0 ORDER BY garbageitemkey", objField.AddressTemplateGarbageFieldKey, p_iAddressTemplateServiceKey);
            }
            return objResult;
        }
    }

    public class AddressTemplateGarbageItem : BusinessComponent, IAddressTemplateGarbageItem
    {
        public IGarbageItem GarbageItem { get; } = new GarbageItem();
        public IAddressTemplateServiceReference AddressTemplateService { get; } = new AddressTemplateServiceReference();
        public int QuantityAtAddress { get; set; }
    }

    public class AddressTemplateGarbageItemCollection : BusinessCollection<AddressTemplateGarbageItem>, IAddressTemplateGarbageItemCollection { }
    #endregion
}
