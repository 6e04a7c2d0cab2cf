/*
 * Holds the service lookup data used by address services and templates: coded values, service
 * definitions, service fields and their allowed values, and service options. ServiceOptions loads
 * itself when its key is set to a new value above 1. That load joins the options to their
 * definition and then loads up to three service fields. A loading flag keeps the load from
 * starting again while it is running. ServiceOptionsCollection finds the options of a service by
 * name, district and class. ServiceFieldValueCollection lists the values of one service field.
 */
using Welririx.Core;
using Welririx.Core.Business;

namespace Welririx.Billing
{
    #region interfaces
    /// <summary>A coded value (class, district, area, billing cycle ...).</summary>
    public interface IComponentCode : IBusinessComponent
    {
        /// <summary>
        /// Defaults to NullDefault.StringDefault rather than null.
        /// </summary>
        string Code { get; set; }
    }

    public interface IServiceDefinition : IBusinessComponent
    {
        string Service { get; set; }
        ServiceDefinitionCategory ServiceCategory { get; set; }
    }

    public interface IServiceField : IBusinessComponent
    {
        int ServiceFieldKey { get; set; }
        string Title { get; set; }
        bool IsValidateValue { get; set; }
        double DefaultValue { get; set; }
        /// <summary>
        /// Uses ServiceFieldKey, which must be set first. It fills title, validation flag and
        /// default value from billing.servicefield.
        /// </summary>
        Result LoadByKey();
    }

    public interface IServiceOptions : IBusinessComponent
    {
        int ServiceOptionsKey { get; set; }
        IServiceDefinition ServiceDefinition { get; }
        IComponentCode ServiceDistrict { get; }
        IComponentCode Class { get; }
        ServiceDefinitionType ServiceType { get; set; }
        ServiceDefinitionAssetType AssetType { get; set; }
        bool IsBillImperviousAreaOnly { get; set; }
        IServiceField ServiceField1 { get; }
        IServiceField ServiceField2 { get; }
        IServiceField ServiceField3 { get; }
        IComponentCode ServiceClass1 { get; }
        IComponentCode ServiceClass2 { get; }
        double ConsumptionPercentage { get; set; }
        bool IsForOwners { get; set; }
        bool IsForBuilders { get; set; }
        bool IsForTenants { get; set; }
        Result LoadByKey();
    }

    public interface IServiceOptionsCollection : IBusinessCollection
    {
        Result LoadServices(string p_strService, string p_strDistrict, string p_strClass);
    }

    public interface IServiceFieldValue : IBusinessComponent
    {
        double Value { get; set; }
    }

    public interface IServiceFieldValueCollection : IBusinessCollection
    {
        int ServiceField { get; set; }
        Result Load();
    }
    #endregion

    #region classes
    public class ComponentCode : BusinessComponent, IComponentCode
    {
        public string Code { get; set; } = NullDefault.StringDefault;
    }

    public class ServiceDefinition : BusinessComponent, IServiceDefinition
    {
        public string Service { get; set; } = NullDefault.StringDefault;
        public ServiceDefinitionCategory ServiceCategory { get; set; }
    }

    public class ServiceField : BusinessComponent, IServiceField
    {
        public int ServiceFieldKey { get; set; }
        public string Title { get; set; } = NullDefault.StringDefault;
        public bool IsValidateValue { get; set; }
        public double DefaultValue { get; set; }

        public Result LoadByKey()
        {
            return LoadOne("SELECT servicefieldkey, title, isvalidatevalue, defaultvalue FROM billing.servicefield WHERE servicefieldkey = @p0", ServiceFieldKey);
        }
    }

    /// <summary>
    /// A service definition's options for a district and class. Setting the key of an unloaded one loads it.
    /// </summary>
    public class ServiceOptions : BusinessComponent, IServiceOptions
    {
        private int m_iServiceOptionsKey;
        /// <summary>
        /// True only while LoadByKey runs, so a key assigned during the load cannot start a second
        /// load.
        /// </summary>
        private bool m_bLoading;

        public int ServiceOptionsKey
        {
            get { return m_iServiceOptionsKey; }
            set
            {
                // A load starts only for a key above 1 that differs from the current one. Example:
                // setting 7 on a new object loads it, setting 7 again does nothing, and setting 0
                // or 1 only stores the value.
                bool bLoad = value > 1 && value != m_iServiceOptionsKey && !m_bLoading;
                // The key is stored before the load, because LoadByKey queries by
                // ServiceOptionsKey.
                m_iServiceOptionsKey = value;
                if (bLoad) LoadByKey();
            }
        }

        public IServiceDefinition ServiceDefinition { get; } = new ServiceDefinition();
        public IComponentCode ServiceDistrict { get; } = new ComponentCode();
        public IComponentCode Class { get; } = new ComponentCode();
        public ServiceDefinitionType ServiceType { get; set; }
        public ServiceDefinitionAssetType AssetType { get; set; }
        public bool IsBillImperviousAreaOnly { get; set; }
        public IServiceField ServiceField1 { get; } = new ServiceField();
        public IServiceField ServiceField2 { get; } = new ServiceField();
        public IServiceField ServiceField3 { get; } = new ServiceField();
        public IComponentCode ServiceClass1 { get; } = new ComponentCode();
        public IComponentCode ServiceClass2 { get; } = new ComponentCode();
        public double ConsumptionPercentage { get; set; }
        public bool IsForOwners { get; set; }
        public bool IsForBuilders { get; set; }
        public bool IsForTenants { get; set; }

        public Result LoadByKey()
        {
            Result objResult = Result.Success;
            m_bLoading = true;
            try
            {
                // Definition columns come from the joined servicedefinition row. The three
                // servicefieldNkey columns fill the nested fields' keys, which the loop below
                // uses.
                objResult += LoadOne(
                    "SELECT o.serviceoptionskey, d.service AS servicedefinition__service, d.servicecategory AS servicedefinition__servicecategory, d.servicetype, "
                    + "o.districtcode AS servicedistrict__code, o.classcode AS class__code, o.assettype, o.isbillimperviousareaonly, "
                    + "o.servicefield1key AS servicefield1__servicefieldkey, o.servicefield2key AS servicefield2__servicefieldkey, o.servicefield3key AS servicefield3__servicefieldkey, "
                    + "o.serviceclass1 AS serviceclass1__code, o.serviceclass2 AS serviceclass2__code, o.consumptionpercentage, o.isforowners, o.isforbuilders, o.isfortenants "
                    + "FROM billing.serviceoptions o JOIN billing.servicedefinition d ON d.servicedefinitionkey = o.servicedefinitionkey WHERE o.serviceoptionskey = @p0", ServiceOptionsKey);
                foreach (IServiceField objField in new[] { ServiceField1, ServiceField2, ServiceField3 })
                {
                    // Only fields with a key above 1 are loaded. After the first failure the later
                    // fields are skipped.
                    if (objResult.IsSuccess && objField.ServiceFieldKey > 1) objResult += objField.LoadByKey();
                }
            }
            finally
            {
                // Cleared even when the load throws, so later key changes can load again.
                m_bLoading = false;
            }
            return objResult;
        }
    }

    public class ServiceOptionsCollection : BusinessCollection<ServiceOptions>, IServiceOptionsCollection
    {
        /// <summary>The options of a service (by its name) for a district and an account class.</summary>
        public Result LoadServices(string p_strService, string p_strDistrict, string p_strClass)
        {
            // A null argument becomes an empty string, and all three comparisons ignore case. Only
            // serviceoptionskey is selected, so with the setter above, an item given a key above 1
            // loads its own details.
            return LoadItems("SELECT o.serviceoptionskey FROM billing.serviceoptions o JOIN billing.servicedefinition d ON d.servicedefinitionkey = o.servicedefinitionkey "
                + "WHERE upper(d.service) = upper(@p0) AND upper(o.districtcode) = upper(@p1) AND upper(o.classcode) = upper(@p2) ORDER BY o.serviceoptionskey",
                p_strService ?? "", p_strDistrict ?? "", p_strClass ?? "");
        }
    }

    public class ServiceFieldValue : BusinessComponent, IServiceFieldValue
    {
        public double Value { get; set; }
    }

    public class ServiceFieldValueCollection : BusinessCollection<ServiceFieldValue>, IServiceFieldValueCollection
    {
        /// <summary>
        /// Key of the service field whose values are listed. It must be set before Load.
        /// </summary>
        public int ServiceField { get; set; }

        public Result Load()
        {
            // Values come back in ascending order. An unknown key gives an empty collection.
            return LoadItems("SELECT value FROM billing.servicefieldvalue WHERE servicefieldkey = @p0 ORDER BY value", ServiceField);
        }
    }
    #endregion
}
