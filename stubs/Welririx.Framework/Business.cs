// Stand-in of the Welririx business component bases: component, collection and the applet's component list.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using Welririx.Core.Data;

namespace Welririx.Core.Business
{
    public interface IBusinessComponent
    {
        User CurrentUser { get; set; }
        Result Clear();
        Result CopyFrom(object p_objSource);
    }

    public interface IBusinessCollection : IBusinessComponent, IEnumerable
    {
        int Count { get; }
        object this[int p_iIndex] { get; }
        Result Add(object p_objItem);
        Result Remove(object p_objItem);
        Result SetOrderBy(object[] p_objOrderBy);
    }

    /// <summary>
    /// Base of the business components: Clear back to defaults, CopyFrom of values and nested components,
    /// and filling from a database row whose column names are property paths ("ServiceDefinition__Service").
    /// </summary>
    public abstract class BusinessComponent : IBusinessComponent
    {
        private User m_objUser = new User();

        public User CurrentUser { get { return m_objUser; } set { m_objUser = value ?? new User(); } }

        protected DataProvider Provider { get { return m_objUser.GetProvider(); } }

        public virtual Result Clear()
        {
            return CopyFrom(Activator.CreateInstance(GetType()));
        }

        public virtual Result CopyFrom(object p_objSource)
        {
            if (p_objSource == null) return new Result(this, 0, ResultSeverity.Error, "CopyFrom of a null component.");
            foreach (PropertyInfo objProperty in CopiedProperties(GetType()))
            {
                PropertyInfo objSourceProperty = p_objSource.GetType().GetProperty(objProperty.Name);
                if (objSourceProperty == null) continue;
                object objValue = objSourceProperty.GetValue(p_objSource, null);
                object objOwn = objProperty.GetValue(this, null);
                if (objOwn is IBusinessCollection)
                {
                    ((IBusinessCollection)objOwn).Clear();
                    ((IBusinessCollection)objOwn).CopyFrom(objValue);
                }
                else if (objOwn is IBusinessComponent)
                    ((IBusinessComponent)objOwn).CopyFrom(objValue);
                else if (objProperty.CanWrite)
                    objProperty.SetValue(this, objValue, null);
            }
            return Result.Success;
        }

        /// <summary>Sets the properties named by the row's columns; "__" separates a nested component's property.</summary>
        public void Fill(DataRow p_objRow)
        {
            foreach (DataColumn objColumn in p_objRow.Table.Columns)
                SetPath(this, objColumn.ColumnName.Replace("__", "."), p_objRow[objColumn]);
        }

        /// <summary>Fills the component from the first row the query returns; none is a success with IsNoDataFound.</summary>
        protected Result LoadOne(string p_strSql, params object[] p_objArgs)
        {
            DataTable objTable;
            Result objResult = Provider.Query(p_strSql, out objTable, p_objArgs);
            if (objResult.IsSuccess && objTable.Rows.Count > 0) Fill(objTable.Rows[0]);
            return objResult;
        }

        public static object GetPath(object p_objTarget, string p_strPath)
        {
            foreach (string strName in p_strPath.Split('.'))
            {
                if (p_objTarget == null) return null;
                PropertyInfo objProperty = FindProperty(p_objTarget.GetType(), strName);
                if (objProperty == null) return null;
                p_objTarget = objProperty.GetValue(p_objTarget, null);
            }
            return p_objTarget;
        }

        public static bool SetPath(object p_objTarget, string p_strPath, object p_objValue)
        {
            int iDot = p_strPath.LastIndexOf('.');
            if (iDot > 0) p_objTarget = GetPath(p_objTarget, p_strPath.Substring(0, iDot));
            PropertyInfo objProperty = p_objTarget == null ? null : FindProperty(p_objTarget.GetType(), p_strPath.Substring(iDot + 1));
            if (objProperty == null || !objProperty.CanWrite) return false;
            objProperty.SetValue(p_objTarget, Converter.ChangeType(p_objValue, objProperty.PropertyType), null);
            return true;
        }

        private static PropertyInfo FindProperty(Type p_typTarget, string p_strName)
        {
            return p_typTarget.GetProperty(p_strName, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
        }

        private static IEnumerable<PropertyInfo> CopiedProperties(Type p_typComponent)
        {
            return p_typComponent.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.Name != "CurrentUser"
                            && (p.CanWrite || typeof(IBusinessComponent).IsAssignableFrom(p.PropertyType)))
                .OrderBy(p => p.Name.EndsWith("Key") ? 0 : 1);
        }
    }

    /// <summary>
    /// Base of the business collections of items of class TItem.
    /// </summary>
    public abstract class BusinessCollection<TItem> : BusinessComponent, IBusinessCollection where TItem : BusinessComponent, new()
    {
        private readonly List<TItem> m_lstItems = new List<TItem>();

        public int Count { get { return m_lstItems.Count; } }

        public object this[int p_iIndex] { get { return m_lstItems[p_iIndex]; } }

        public IEnumerator GetEnumerator() { return m_lstItems.ToList().GetEnumerator(); }

        public Result Add(object p_objItem)
        {
            TItem objItem = p_objItem as TItem;
            if (objItem == null) return new Result(this, 0, ResultSeverity.Error, "Item of the wrong type for " + GetType().Name + ".");
            m_lstItems.Add(objItem);
            return Result.Success;
        }

        public Result Remove(object p_objItem)
        {
            return m_lstItems.Remove(p_objItem as TItem) ? Result.Success : new Result(this, 3, ResultSeverity.Error, "Item not in " + GetType().Name + ".");
        }

        public override Result Clear()
        {
            m_lstItems.Clear();
            return Result.Success;
        }

        /// <summary>Adds a copy of each item of the source collection.</summary>
        public override Result CopyFrom(object p_objSource)
        {
            Result objResult = Result.Success;
            IEnumerable colSource = p_objSource as IEnumerable;
            if (colSource == null) return new Result(this, 0, ResultSeverity.Error, "CopyFrom of a null collection.");
            foreach (object objSourceItem in colSource)
            {
                TItem objItem = new TItem { CurrentUser = CurrentUser };
                objResult += objItem.CopyFrom(objSourceItem);
                m_lstItems.Add(objItem);
            }
            return objResult;
        }

        /// <summary>Orders the items: new object[] {"Property", OrderByDirection.Ascending, ...}.</summary>
        public Result SetOrderBy(object[] p_objOrderBy)
        {
            IOrderedEnumerable<TItem> colOrdered = null;
            for (int i = 0; i + 1 < p_objOrderBy.Length; i += 2)
            {
                string strPath = Converter.CastToString(p_objOrderBy[i]);
                Func<TItem, object> fnKey = item => GetPath(item, strPath);
                bool bDescending = OrderByDirection.Descending.Equals(p_objOrderBy[i + 1]);
                colOrdered = colOrdered == null
                    ? (bDescending ? m_lstItems.OrderByDescending(fnKey) : m_lstItems.OrderBy(fnKey))
                    : (bDescending ? colOrdered.ThenByDescending(fnKey) : colOrdered.ThenBy(fnKey));
            }
            if (colOrdered != null)
            {
                List<TItem> lstOrdered = colOrdered.ToList();
                m_lstItems.Clear();
                m_lstItems.AddRange(lstOrdered);
            }
            return Result.Success;
        }

        /// <summary>Fills the collection with one item for each row the query returns.</summary>
        public Result LoadItems(string p_strSql, params object[] p_objArgs)
        {
            m_lstItems.Clear();
            DataTable objTable;
            Result objResult = Provider.Query(p_strSql, out objTable, p_objArgs);
            if (objResult.IsSuccess)
            {
                foreach (DataRow objRow in objTable.Rows)
                {
                    TItem objItem = new TItem { CurrentUser = CurrentUser };
                    objItem.Fill(objRow);
                    m_lstItems.Add(objItem);
                }
            }
            return objResult.IsSuccess ? Result.Success : objResult;
        }
    }

    /// <summary>
    /// The components an applet keeps by id.
    /// </summary>
    public class ComponentList
    {
        private readonly Dictionary<string, object> m_dicComponents = new Dictionary<string, object>();

        public void Add(object p_objComponent, string p_strID) { m_dicComponents[p_strID] = p_objComponent; }

        public object GetByID(string p_strID)
        {
            object objComponent;
            return p_strID != null && m_dicComponents.TryGetValue(p_strID, out objComponent) ? objComponent : null;
        }

        public void RemoveByID(string p_strID) { m_dicComponents.Remove(p_strID); }
    }
}
