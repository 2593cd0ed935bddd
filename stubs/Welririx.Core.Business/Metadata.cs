// Part of the replacement of the platform, written from its callers.
using System;
using System.Collections.Generic;
using System.Data;
using NpgsqlTypes;
using Welririx.Core.Data;

namespace Welririx.Core.Business
{
    /// <summary>
    /// A product family (METADATA.PRODUCTFAMILY): its tables live in one database schema.
    /// </summary>
    public sealed class MetaFamily
    {
        public string Name { get; internal set; }
        public string Owner { get; internal set; }
        public string SchemaName { get; internal set; }
    }

    /// <summary>
    /// A table (METADATA.DBTABLE), named in monikers and paths by its COMMONID.
    /// </summary>
    public sealed class MetaTable
    {
        private readonly Dictionary<string, MetaColumn> m_Columns =
            new Dictionary<string, MetaColumn>(StringComparer.OrdinalIgnoreCase);

        internal MetaTable()
        {
            Columns = new List<MetaColumn>();
        }

        public MetaFamily Family { get; internal set; }
        public string CommonId { get; internal set; }
        public string Name { get; internal set; }
        public List<MetaColumn> Columns { get; private set; }
        public MetaColumn PrimaryKey { get; internal set; }

        /// <summary>
        /// The table as SQL: "schema"."table" in lower case, as unquoted names fold.
        /// </summary>
        public string SqlName
        {
            get { return Metadata.Quote(Family.SchemaName) + "." + Metadata.Quote(Name); }
        }

        /// <summary>
        /// The column with this COMMONID, or null.
        /// </summary>
        public MetaColumn FindColumn(string commonId)
        {
            MetaColumn column;
            return commonId != null && m_Columns.TryGetValue(commonId, out column) ? column : null;
        }

        internal void AddColumn(MetaColumn column)
        {
            Columns.Add(column);
            m_Columns[column.CommonId] = column;
            if (column.IsPrimaryKey)
                PrimaryKey = column;
        }

        public override string ToString()
        {
            return Family.Name + "." + CommonId;
        }
    }

    /// <summary>
    /// A column (METADATA.DBCOLUMN). DataType is one of int, long, decimal, string, date,
    /// datetime, bool. References is the column a foreign key on it points to, or null.
    /// </summary>
    public sealed class MetaColumn
    {
        public MetaTable Table { get; internal set; }
        public string CommonId { get; internal set; }
        public string Name { get; internal set; }
        public string DataType { get; internal set; }
        public bool IsPrimaryKey { get; internal set; }
        public MetaColumn References { get; internal set; }

        public string SqlName
        {
            get { return Metadata.Quote(Name); }
        }

        /// <summary>
        /// The Npgsql type of the column's parameters.
        /// </summary>
        public NpgsqlDbType DbType
        {
            get
            {
                switch (DataType)
                {
                    case "int": return NpgsqlDbType.Integer;
                    case "long": return NpgsqlDbType.Bigint;
                    case "decimal": return NpgsqlDbType.Numeric;
                    case "date": return NpgsqlDbType.Date;
                    case "datetime": return NpgsqlDbType.Timestamp;
                    case "bool": return NpgsqlDbType.Boolean;
                    default: return NpgsqlDbType.Text;
                }
            }
        }

        /// <summary>
        /// The value converted to the column's type; null, DBNull and "" give DBNull.
        /// </summary>
        public object ToDbValue(object value)
        {
            return ValueConverter.ToDataType(value, DataType);
        }

        public override string ToString()
        {
            return Table + "." + CommonId;
        }
    }

    /// <summary>
    /// The mapping of components to tables, read once from the METADATA tables.
    /// </summary>
    public static class Metadata
    {
        private static readonly object m_Lock = new object();
        private static Dictionary<string, MetaTable> m_Tables;

        /// <summary>
        /// The table named by family NAME and table COMMONID (any case), or null.
        /// </summary>
        public static MetaTable FindTable(string family, string table)
        {
            MetaTable result;
            if (Tables.TryGetValue(family + "." + table, out result))
                return result;
            // A family may be written with its product in front ("CDR.Planning" for "Planning").
            int dot = family == null ? -1 : family.LastIndexOf('.');
            return dot >= 0 && Tables.TryGetValue(family.Substring(dot + 1) + "." + table, out result) ? result : null;
        }

        /// <summary>
        /// The table named by family and COMMONID; throws when there is none.
        /// </summary>
        public static MetaTable GetTable(string family, string table)
        {
            MetaTable result = FindTable(family, table);
            if (result == null)
                throw new ArgumentException("No table " + family + "." + table + " in METADATA.DBTABLE.");
            return result;
        }

        /// <summary>
        /// The table a moniker names: "Agency.Family.Table" or "Family.Table"; null when none.
        /// </summary>
        public static MetaTable FindTable(string moniker)
        {
            string family, table;
            return SplitMoniker(moniker, out family, out table) ? FindTable(family, table) : null;
        }

        /// <summary>
        /// Splits a moniker into its family (the part before the last) and table (the last part).
        /// </summary>
        public static bool SplitMoniker(string moniker, out string family, out string table)
        {
            string[] parts = (moniker ?? "").Split('.');
            family = parts.Length >= 2 ? parts[parts.Length - 2] : null;
            table = parts.Length >= 2 ? parts[parts.Length - 1] : null;
            return family != null;
        }

        /// <summary>
        /// Forgets what was read, so the next use reads the METADATA tables again.
        /// </summary>
        public static void Reset()
        {
            lock (m_Lock)
                m_Tables = null;
        }

        internal static string Quote(string name)
        {
            return "\"" + name.ToLowerInvariant().Replace("\"", "\"\"") + "\"";
        }

        private static Dictionary<string, MetaTable> Tables
        {
            get
            {
                lock (m_Lock)
                    return m_Tables ?? (m_Tables = Read());
            }
        }

        private static DataTable Query(string sql)
        {
            DataSet ds;
            Result result = DataServices.ExecSQL(DataProvider.Default, sql, null, out ds);
            if (result.HasFailed)
                throw new InvalidOperationException("Reading METADATA failed: " + result.Description, result.Exception);
            return ds.Tables[0];
        }

        private static Dictionary<string, MetaTable> Read()
        {
            Dictionary<int, MetaFamily> families = new Dictionary<int, MetaFamily>();
            foreach (DataRow row in Query("SELECT PRODFAMILYKEY, NAME, OWNER, SCHEMANAME FROM METADATA.PRODUCTFAMILY").Rows)
                families[Convert.ToInt32(row[0])] = new MetaFamily
                {
                    Name = row[1].ToString(),
                    Owner = row[2].ToString(),
                    SchemaName = row[3].ToString()
                };

            Dictionary<int, MetaTable> tablesByKey = new Dictionary<int, MetaTable>();
            Dictionary<string, MetaTable> tables = new Dictionary<string, MetaTable>(StringComparer.OrdinalIgnoreCase);
            foreach (DataRow row in Query("SELECT TABLEKEY, PRODFAMILYKEY, COMMONID, NAME FROM METADATA.DBTABLE").Rows)
            {
                MetaFamily family;
                if (!families.TryGetValue(Convert.ToInt32(row[1]), out family))
                    continue;
                MetaTable table = new MetaTable { Family = family, CommonId = row[2].ToString(), Name = row[3].ToString() };
                tablesByKey[Convert.ToInt32(row[0])] = table;
                tables[family.Name + "." + table.CommonId] = table;
            }

            Dictionary<int, MetaColumn> columns = new Dictionary<int, MetaColumn>();
            foreach (DataRow row in Query("SELECT COLUMNKEY, TABLEKEY, COMMONID, NAME, DATATYPE, ISPRIMARYKEY " +
                                          "FROM METADATA.DBCOLUMN ORDER BY COLUMNKEY").Rows)
            {
                MetaTable table;
                if (!tablesByKey.TryGetValue(Convert.ToInt32(row[1]), out table))
                    continue;
                MetaColumn column = new MetaColumn
                {
                    Table = table,
                    CommonId = row[2].ToString(),
                    Name = row[3].ToString(),
                    DataType = row[4].ToString().Trim().ToLowerInvariant(),
                    IsPrimaryKey = ValueConverter.To<bool>(row[5])
                };
                columns[Convert.ToInt32(row[0])] = column;
                table.AddColumn(column);
            }

            foreach (DataRow row in Query("SELECT LINK.COLUMNKEY, LINK.REFCOLUMNKEY FROM METADATA.DBCONSTRAINT CST " +
                                          "JOIN METADATA.DBCOLUMNCONSTRAINTLINK LINK ON LINK.CONSTRAINTKEY = CST.CONSTRAINTKEY " +
                                          "WHERE CST.TYPE = 'F' AND LINK.COLORDER = 1").Rows)
            {
                MetaColumn column, referenced;
                if (columns.TryGetValue(Convert.ToInt32(row[0]), out column) &&
                    columns.TryGetValue(Convert.ToInt32(row[1]), out referenced))
                    column.References = referenced;
            }
            return tables;
        }
    }
}
