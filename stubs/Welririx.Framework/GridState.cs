// Stand-in of the Welririx grid state: the rows of a grid, its selection, edits and deletions.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Data.Paging;

namespace Welririx.UI.Web
{
    public class GridState
    {
        private readonly HashSet<string> m_setSelected = new HashSet<string>();

        public GridState() { Data = new GridData(); SortAscending = true; UpdatedRows = new List<GridRow>(); DeletedKeys = new ArrayList(); Columns = new Dictionary<string, string>(); }

        public class GridData { public DataTable Table = new DataTable(); }

        public class GridCell { public object Value { get; set; } }

        public class GridCells
        {
            private readonly Dictionary<string, GridCell> m_dicCells = new Dictionary<string, GridCell>(StringComparer.OrdinalIgnoreCase);
            internal void Set(string p_strName, object p_objValue) { m_dicCells[p_strName] = new GridCell { Value = p_objValue }; }
            public GridCell this[string p_strName] { get { GridCell objCell; return m_dicCells.TryGetValue(p_strName, out objCell) ? objCell : new GridCell(); } }
            public GridCell GetByInternalColumnID(string p_strColumnID) { return this[p_strColumnID]; }
        }

        public class GridRow
        {
            public string Key { get; internal set; }
            public GridCells Cells { get; internal set; }
            public DataRow Row { get; internal set; }
        }

        /// <summary>Internal column id -> table column, as the grid's columns name them.</summary>
        public Dictionary<string, string> Columns { get; private set; }
        public string KeyField { get; set; }
        public GridData Data { get; private set; }
        public DataViewPager DataSource { get { return new DataViewPager(Data.Table); } }
        public string SortColumn { get; set; }
        public bool SortAscending { get; set; }
        public List<GridRow> UpdatedRows { get; private set; }
        public ArrayList DeletedKeys { get; private set; }
        /// <summary>The component collection the grid shows, when it is bound to one.</summary>
        public IBusinessCollection BoundCollection { get; set; }

        public IEnumerable<GridRow> Rows
        {
            get
            {
                foreach (DataRow objRow in Data.Table.Rows)
                {
                    GridCells colCells = new GridCells();
                    foreach (DataColumn objColumn in Data.Table.Columns) colCells.Set(objColumn.ColumnName, objRow[objColumn]);
                    foreach (KeyValuePair<string, string> objColumn in Columns)
                        if (Data.Table.Columns.Contains(objColumn.Value)) colCells.Set(objColumn.Key, objRow[objColumn.Value]);
                    yield return new GridRow { Key = KeyOf(objRow), Cells = colCells, Row = objRow };
                }
            }
        }

        public List<GridRow> SelectedRows { get { return Rows.Where(r => m_setSelected.Contains(r.Key)).ToList(); } }

        public bool IsSelected(string p_strKey) { return m_setSelected.Contains(p_strKey); }

        internal string KeyOf(DataRow p_objRow)
        {
            return KeyField != null && p_objRow.Table.Columns.Contains(KeyField) ? Converter.CastToString(p_objRow[KeyField]) : Converter.CastToString(p_objRow.Table.Rows.IndexOf(p_objRow));
        }

        public Result AddData(DataTable p_objTable)
        {
            Data.Table = p_objTable == null ? new DataTable() : p_objTable.Copy();
            return Result.Success;
        }

        public Result ClearData()
        {
            Data.Table = new DataTable();
            m_setSelected.Clear();
            return Result.Success;
        }

        public void SelectRowByKey(object p_objKey, bool p_bSelect)
        {
            if (p_bSelect) m_setSelected.Add(Converter.CastToString(p_objKey));
            else m_setSelected.Remove(Converter.CastToString(p_objKey));
        }

        public Result ClearSelections()
        {
            m_setSelected.Clear();
            return Result.Success;
        }

        public ArrayList GetSelectedList() { return new ArrayList(SelectedRows.Select(r => r.Key).ToList()); }

        internal void SetSelection(IEnumerable<string> p_colKeys)
        {
            m_setSelected.Clear();
            m_setSelected.UnionWith(p_colKeys);
        }

        /// <summary>Reads the bound component collection again: one row per item, one column per grid column.</summary>
        public Result Refresh(bool p_bKeepSelection)
        {
            if (BoundCollection == null) return Result.Success;
            DataTable objTable = new DataTable();
            List<string> lstFields = Columns.Values.Concat(new[] { KeyField }).Where(f => f != null).Distinct().ToList();
            foreach (string strField in lstFields) objTable.Columns.Add(strField, typeof(object));
            IEnumerable<object> colItems = BoundCollection.Cast<object>();
            if (!string.IsNullOrEmpty(SortColumn))
            {
                colItems = SortAscending ? colItems.OrderBy(i => BusinessComponent.GetPath(i, SortColumn), Comparer<object>.Default)
                                         : colItems.OrderByDescending(i => BusinessComponent.GetPath(i, SortColumn), Comparer<object>.Default);
            }
            foreach (object objItem in colItems)
                objTable.Rows.Add(lstFields.Select(f => BusinessComponent.GetPath(objItem, f)).ToArray());
            Data.Table = objTable;
            if (!p_bKeepSelection) m_setSelected.Clear();
            return Result.Success;
        }
    }
}
