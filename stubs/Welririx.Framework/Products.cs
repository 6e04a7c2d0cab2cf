// Stand-ins of the other products and applets of the billing application that the wizard calls, written from its
// calls and working on the PostgreSQL tables of db/schema.sql: water routes, asset locations, the address search,
// and the route, address template and service definition popups.
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web.UI;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Data;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;

namespace Welririx.MeterManagement.Water
{
    public interface IRoute : IBusinessComponent
    {
        string RouteId { get; set; }
        int RouteKey { get; set; }
        Result LoadByID();
        Result LoadByKey();
    }

    /// <summary>Stand-in of the water meter route: found by its ID or key.</summary>
    public class Route : BusinessComponent, IRoute
    {
        public string RouteId { get; set; } = NullDefault.StringDefault;
        public int RouteKey { get; set; }

        public Result LoadByID() { return LoadOne("SELECT routekey, routeid FROM metermanagement_water.route WHERE routeid = @p0", RouteId); }

        public Result LoadByKey() { return LoadOne("SELECT routekey, routeid FROM metermanagement_water.route WHERE routekey = @p0", RouteKey); }
    }
}

namespace Welririx.AssetManagement
{
    public interface IAssetLocationCollection : IBusinessCollection
    {
        Result Load(DBOperativeCollection p_colCriteria);
    }

    public class AssetLocation : BusinessComponent
    {
        public int AssetLocationKey { get; set; }
        public int AddressKey { get; set; }
        public int AssetType { get; set; }
        public int Position { get; set; }
    }

    /// <summary>Stand-in of the asset locations of addresses: loaded by criteria on their common ids.</summary>
    public class AssetLocationCollection : BusinessCollection<AssetLocation>, IAssetLocationCollection
    {
        private static readonly Dictionary<string, string> s_dicColumns = new Dictionary<string, string>
        {
            { "AssetLocation.Address.AddressKey", "addrkey" },
            { "AssetLocation.AssetType.AssetType", "assettype" },
            { "AssetLocation.Position", "position" }
        };

        public Result Load(DBOperativeCollection p_colCriteria)
        {
            List<object> lstArgs = new List<object>();
            string strWhere = IDOperativeByCommonID.Where(p_colCriteria, s_dicColumns, lstArgs);
            return LoadItems("SELECT assetlocationkey, addrkey AS addresskey, assettype, position FROM assetmanagement.assetlocation" + strWhere, lstArgs.ToArray());
        }
    }
}

namespace Welririx.Property
{
    /// <summary>Stand-in of the embedded address search: criteria boxes SearchEdit_..., and the query they make.</summary>
    public class AddressSearchApplet : VisualApplet, IEmbeddedApplet
    {
        private static readonly string[][] s_strCriteria = { new[] { "SearchEdit_Street", "Street", "Address.Street" }, new[] { "SearchEdit_HouseNumber", "House number", "Address.HouseNumber" } };

        public void BuildView(Control p_objContainer)
        {
            p_objContainer.Controls.Clear();
            foreach (string[] strCriterion in s_strCriteria) p_objContainer.Controls.Add(new EditBox { ID = strCriterion[0], Caption = strCriterion[1] });
        }

        /// <summary>The columns AddrKey, Address, AllowDuplicateServices of ADDRESS and one criterion per filled box.</summary>
        public Result GetSearchParams(DBOperativeCollection p_colReturnParams, DBOperativeCollection p_colSearchParams, bool p_bUnused)
        {
            p_colReturnParams.Add(new DBOpFrom("PROPERTY.ADDRESS", "ADDRESS"));
            p_colReturnParams.Add(new IDOpFreeForm("ADDRESS.ADDRKEY AS \"AddrKey\""));
            p_colReturnParams.Add(new IDOpFreeForm("ADDRESS.ADDRESS AS \"Address\""));
            p_colReturnParams.Add(new IDOpFreeForm("ADDRESS.ALLOWDUPLICATESERVICES AS \"AllowDuplicateServices\""));
            foreach (string[] strCriterion in s_strCriteria)
            {
                string strValue = Converter.CastToString(Parent.VContext.ControlValues[strCriterion[0]]).Trim();
                if (strValue.Length > 0) p_colSearchParams.Add(new IDOperativeByCommonID("Property", strCriterion[2], ComparisonOperator.Like, strValue.Replace("*", "%") + "%"));
            }
            return Result.Success;
        }
    }
}

namespace Welririx.Billing
{
    /// <summary>Stand-in of the route popup: routes whose ID starts with the one typed; hands back Cells["Route.RouteKey"].</summary>
    public class BillRunRoutePopupApplet : PopupListApplet
    {
        public override string Title { get { return "Routes"; } }
        public override Result LoadRows(object[] p_objArgs, out DataTable p_objRows)
        {
            return CurrentUser.GetProvider().Query("SELECT routekey AS \"Route.RouteKey\", routeid AS \"Route.RouteId\" FROM metermanagement_water.route WHERE routeid ILIKE @p0 ORDER BY routeid",
                out p_objRows, Converter.CastToString(p_objArgs.FirstOrDefault()) + "%");
        }
    }

    /// <summary>Stand-in of the address template ID search: hands back Cells["AddressTemplate.TemplateID"].</summary>
    public class AddressTemplateTemplateIDSearchApplet : PopupListApplet
    {
        public override string Title { get { return "Address templates"; } }
        public override Result LoadRows(object[] p_objArgs, out DataTable p_objRows)
        {
            return CurrentUser.GetProvider().Query("SELECT templateid AS \"AddressTemplate.TemplateID\" FROM billing.addresstemplate WHERE templateid ILIKE @p0 ORDER BY templateid",
                out p_objRows, Converter.CastToString(p_objArgs.FirstOrDefault()) + "%");
        }
    }

    /// <summary>Stand-in of the service definition manager: lists service options; hands back the chosen key as args[0].</summary>
    public class ManageServiceDefinitionApplet : PopupListApplet
    {
        public override string Title { get { return "Service definitions"; } }
        public override Result LoadRows(object[] p_objArgs, out DataTable p_objRows)
        {
            return CurrentUser.GetProvider().Query("SELECT o.serviceoptionskey AS \"ServiceOptionsKey\", d.service AS \"Service\", o.districtcode AS \"District\", o.classcode AS \"Class\" "
                + "FROM billing.serviceoptions o JOIN billing.servicedefinition d ON d.servicedefinitionkey = o.servicedefinitionkey ORDER BY d.service, o.districtcode, o.classcode", out p_objRows);
        }
        public override object[] Picked(DataTable p_objRows, int p_iRow) { return new object[] { p_objRows.Rows[p_iRow]["ServiceOptionsKey"] }; }
    }
}
