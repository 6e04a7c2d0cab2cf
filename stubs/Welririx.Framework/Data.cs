// Stand-in of the Welririx data access layer: provider, selection criteria and the SQL builder, on PostgreSQL.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Npgsql;
using Welririx.Core.Data.Paging;

namespace Welririx.Core.Data
{
    public enum OrderByDirection { Ascending, Descending }

    public enum ComparisonOperator { Equals, Greater, In, Like }

    /// <summary>
    /// The database connection of the user: runs queries with positional parameters @p0, @p1, ...
    /// </summary>
    public class DataProvider
    {
        public DataProvider(string p_strConnectionString) { ConnectionString = p_strConnectionString; }

        public string ConnectionString { get; private set; }

        public NpgsqlConnection Open()
        {
            NpgsqlConnection objConnection = new NpgsqlConnection(ConnectionString);
            objConnection.Open();
            return objConnection;
        }

        public Result Query(string p_strSql, out DataTable p_objTable, params object[] p_objArgs)
        {
            p_objTable = new DataTable();
            try
            {
                using (NpgsqlConnection objConnection = Open())
                using (NpgsqlDataAdapter objAdapter = new NpgsqlDataAdapter(Command(objConnection, null, p_strSql, p_objArgs)))
                    objAdapter.Fill(p_objTable);
                return p_objTable.Rows.Count == 0 ? Result.NoDataFound : Result.Success;
            }
            catch (Exception e)
            {
                return new Result(this, 4, ResultSeverity.Error, e.Message);
            }
        }

        public static NpgsqlCommand Command(NpgsqlConnection p_objConnection, NpgsqlTransaction p_objTransaction, string p_strSql, params object[] p_objArgs)
        {
            NpgsqlCommand objCommand = new NpgsqlCommand(p_strSql, p_objConnection, p_objTransaction);
            for (int i = 0; i < p_objArgs.Length; i++)
                objCommand.Parameters.AddWithValue("p" + i, p_objArgs[i] is Enum ? Convert.ToInt32(p_objArgs[i]) : (p_objArgs[i] ?? DBNull.Value));
            return objCommand;
        }
    }

    /// <summary>A criterion or column of a query; renders itself as SQL, adding its parameters.</summary>
    public abstract class DBOperative
    {
        public abstract string ToSql(IDictionary<string, string> p_dicColumns, List<object> p_lstArgs);
    }

    public class DBOperativeCollection : List<DBOperative> { }

    /// <summary>SQL text used as it is given.</summary>
    public class IDOpFreeForm : DBOperative
    {
        private readonly string m_strSql;
        public IDOpFreeForm(string p_strSql) { m_strSql = p_strSql; }
        public override string ToSql(IDictionary<string, string> p_dicColumns, List<object> p_lstArgs) { return m_strSql; }
    }

    /// <summary>The table a query reads, with its alias.</summary>
    public class DBOpFrom : IDOpFreeForm
    {
        public DBOpFrom(string p_strTable, string p_strAlias) : base(p_strTable + " " + p_strAlias) { }
    }

    /// <summary>A comparison of the column named by a common id with a value.</summary>
    public class IDOperativeByCommonID : DBOperative
    {
        public IDOperativeByCommonID(string p_strProduct, string p_strCommonID, ComparisonOperator p_enmOperator, object p_objValue)
        {
            Product = p_strProduct;
            CommonID = p_strCommonID;
            Operator = p_enmOperator;
            Value = p_objValue;
        }

        public string Product { get; private set; }
        public string CommonID { get; private set; }
        public ComparisonOperator Operator { get; private set; }
        public object Value { get; private set; }

        public override string ToSql(IDictionary<string, string> p_dicColumns, List<object> p_lstArgs)
        {
            string strColumn;
            if (p_dicColumns == null || !p_dicColumns.TryGetValue(CommonID, out strColumn)) strColumn = CommonID;
            if (!Regex.IsMatch(strColumn, @"^[A-Za-z_][\w.]*$")) throw new ArgumentException("Unknown common id " + CommonID);
            if (Operator == ComparisonOperator.In)
            {
                List<string> lstNames = new List<string>();
                foreach (object objValue in (IEnumerable)Value) { lstNames.Add("@p" + p_lstArgs.Count); p_lstArgs.Add(objValue); }
                return lstNames.Count == 0 ? "FALSE" : strColumn + " IN (" + string.Join(", ", lstNames) + ")";
            }
            p_lstArgs.Add(Value);
            string strOperator = Operator == ComparisonOperator.Greater ? " > " : Operator == ComparisonOperator.Like ? " ILIKE " : " = ";
            return strColumn + strOperator + "@p" + (p_lstArgs.Count - 1);
        }

        /// <summary>SELECT ... FROM p_strFrom WHERE the criteria, joined by AND; free-form ones as they are given.</summary>
        public static string Where(IEnumerable<DBOperative> p_colCriteria, IDictionary<string, string> p_dicColumns, List<object> p_lstArgs)
        {
            StringBuilder sbWhere = new StringBuilder();
            foreach (DBOperative objCriterion in p_colCriteria)
            {
                if (!(objCriterion is IDOpFreeForm) && sbWhere.Length > 0) sbWhere.Append(" AND ");
                sbWhere.Append(objCriterion.ToSql(p_dicColumns, p_lstArgs));
            }
            return sbWhere.Length == 0 ? "" : " WHERE " + sbWhere;
        }
    }

    /// <summary>
    /// Builds SELECT columns FROM table WHERE criteria from operative collections and runs it.
    /// </summary>
    public class SqlBuilder
    {
        private readonly DataProvider m_objProvider;
        private List<DBOperative> m_lstColumns = new List<DBOperative>();
        private List<DBOperative> m_lstWhere = new List<DBOperative>();

        public SqlBuilder(DataProvider p_objProvider) { m_objProvider = p_objProvider; }

        public void InitializeQuery()
        {
            m_lstColumns = new List<DBOperative>();
            m_lstWhere = new List<DBOperative>();
        }

        public void SetAllSelectColumns(DBOperativeCollection p_colReturnParams) { m_lstColumns = p_colReturnParams.ToList(); }

        public void SetAllWhereOperatives(DBOperativeCollection p_colSearchParams) { m_lstWhere = p_colSearchParams.ToList(); }

        public Result ExecuteSql(ref DataSetPager p_dsResult)
        {
            List<object> lstArgs = new List<object>();
            string strFrom = string.Join(", ", m_lstColumns.OfType<DBOpFrom>().Select(o => o.ToSql(null, lstArgs)));
            if (strFrom.Length == 0) return new Result(this, 4, ResultSeverity.Error, "No table to select from.");
            string strSql = "SELECT " + string.Join(", ", m_lstColumns.Where(o => !(o is DBOpFrom)).Select(o => o.ToSql(null, lstArgs)))
                            + " FROM " + strFrom + IDOperativeByCommonID.Where(m_lstWhere, null, lstArgs);
            DataTable objTable;
            Result objResult = m_objProvider.Query(strSql, out objTable, lstArgs.ToArray());
            if (objResult.IsSuccess)
            {
                p_dsResult = new DataSetPager();
                p_dsResult.Tables.Add(objTable);
            }
            return objResult;
        }
    }
}

namespace Welririx.Core.Data.Paging
{
    /// <summary>The result of a query, as a data set.</summary>
    public class DataSetPager : DataSet { }

    /// <summary>A view over one table of a result.</summary>
    public class DataViewPager
    {
        public DataViewPager(DataTable p_objTable) { Table = p_objTable; }
        public DataTable Table { get; private set; }
    }
}
