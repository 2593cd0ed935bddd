// Part of the replacement of the platform, written from its callers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Npgsql;
using NpgsqlTypes;
using Welririx.Core.Data;

namespace Welririx.Core.Business
{
    /// <summary>
    /// Builds parameterized SQL on one table (alias t0): the columns that paths name, the LEFT JOINs
    /// those paths step through (one per reference path, alias t1, t2, …) and WHERE text from
    /// criteria. Like, StartsWith and Contains compare case-insensitively (ILIKE), as the
    /// platform's SQL Server did.
    /// </summary>
    internal sealed class SqlQuery
    {
        private readonly Dictionary<string, string> m_Aliases = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private readonly StringBuilder m_Joins = new StringBuilder();
        private readonly List<NpgsqlParameter> m_Parameters = new List<NpgsqlParameter>();

        public SqlQuery(MetaTable root)
        {
            Root = root;
        }

        public MetaTable Root { get; private set; }

        /// <summary>
        /// "FROM table t0" and the joins added so far.
        /// </summary>
        public string From
        {
            get { return " FROM " + Root.SqlName + " t0" + m_Joins; }
        }

        /// <summary>
        /// The steps of a path from a table: "BillType.BillType" on table BillType is the column
        /// BillType (a leading table name is dropped unless it is also a reference column).
        /// </summary>
        public static string[] Steps(MetaTable table, string path)
        {
            string[] steps = (path ?? "").Split('.');
            if (steps.Length > 1 && string.Equals(steps[0], table.CommonId, StringComparison.OrdinalIgnoreCase))
            {
                MetaColumn first = table.FindColumn(steps[0]);
                if (first == null || first.References == null)
                    steps = steps.Skip(1).ToArray();
            }
            return steps;
        }

        /// <summary>
        /// The SQL of the column a path names ("t2.\"billtype\""), adding the joins it needs.
        /// </summary>
        public string Column(string path, out MetaColumn column)
        {
            string[] steps = Steps(Root, path);
            MetaTable table = Root;
            string alias = "t0";
            string key = "";
            for (int i = 0; ; i++)
            {
                column = table.FindColumn(steps[i]);
                if (column == null)
                    throw new ArgumentException("Path " + path + ": " + table + " has no column " + steps[i] + ".");
                if (i == steps.Length - 1)
                    return alias + "." + column.SqlName;
                if (column.References == null)
                    throw new ArgumentException("Path " + path + ": " + column + " is not a reference.");
                key += "." + column.CommonId;
                string next;
                if (!m_Aliases.TryGetValue(key, out next))
                {
                    next = "t" + (m_Aliases.Count + 1);
                    m_Aliases[key] = next;
                    m_Joins.Append(" LEFT JOIN ").Append(column.References.Table.SqlName).Append(' ').Append(next)
                        .Append(" ON ").Append(next).Append('.').Append(column.References.SqlName)
                        .Append(" = ").Append(alias).Append('.').Append(column.SqlName);
                }
                alias = next;
                table = column.References.Table;
            }
        }

        public string Column(string path)
        {
            MetaColumn column;
            return Column(path, out column);
        }

        /// <summary>
        /// The criteria as SQL ("" when there are none); top-level items are joined with And.
        /// </summary>
        public string Where(DBOperativeCollection wheres)
        {
            StringBuilder text = new StringBuilder();
            if (wheres != null)
                AppendItems(text, wheres, Concatinator.And);
            return text.ToString();
        }

        /// <summary>
        /// Adds a parameter of the column's type holding the value converted to it; returns its marker.
        /// </summary>
        public string Parameter(MetaColumn column, object value)
        {
            object dbValue;
            try
            {
                dbValue = column.ToDbValue(value);
            }
            catch (Exception ex) when (ex is FormatException || ex is InvalidCastException || ex is OverflowException)
            {
                throw new ArgumentException("'" + value + "' does not fit " + column + " (" + column.DataType + ").", ex);
            }
            return Parameter(column.DbType, dbValue);
        }

        private string Parameter(NpgsqlDbType type, object value)
        {
            string name = "p" + m_Parameters.Count;
            m_Parameters.Add(new NpgsqlParameter(name, type) { Value = value });
            return "@" + name;
        }

        /// <summary>
        /// Puts the parameters on a command.
        /// </summary>
        public void Prepare(NpgsqlCommand command, string sql)
        {
            command.CommandText = sql;
            foreach (NpgsqlParameter parameter in m_Parameters)
                command.Parameters.Add(parameter);
        }

        private void AppendItems(StringBuilder text, IEnumerable<DBOperative> items, Concatinator joiner)
        {
            foreach (DBOperative item in items)
            {
                IDOpNestCollection nest = item as IDOpNestCollection;
                string condition = nest != null ? Nest(nest) : Condition((IDOperativeByCommonID)item);
                if (condition.Length == 0)
                    continue;
                if (text.Length > 0)
                    text.Append((nest != null ? nest.Outer : joiner) == Concatinator.Or ? " OR " : " AND ");
                text.Append(condition);
            }
        }

        private string Nest(IDOpNestCollection nest)
        {
            StringBuilder inner = new StringBuilder();
            AppendItems(inner, nest.Items, nest.Inner);
            return inner.Length == 0 ? "" : "(" + inner + ")";
        }

        private string Condition(IDOperativeByCommonID op)
        {
            MetaColumn column;
            string expr = Column(op.CommonId, out column);
            object value = op.Value;
            bool isNull = ValueConverter.IsNull(value);
            string text = column.DataType == "string" ? expr : "CAST(" + expr + " AS text)";
            switch (op.Operator)
            {
                case ComparisonOperator.Equal:
                    return isNull ? expr + " IS NULL" : expr + " = " + Parameter(column, value);
                case ComparisonOperator.IsNot:
                    return isNull ? expr + " IS NOT NULL" : expr + " <> " + Parameter(column, value);
                case ComparisonOperator.IsNull:
                    return expr + " IS NULL";
                case ComparisonOperator.Greater:
                    return expr + " > " + Parameter(column, value);
                case ComparisonOperator.GreaterOrEqual:
                    return expr + " >= " + Parameter(column, value);
                case ComparisonOperator.LessOrEqual:
                    return expr + " <= " + Parameter(column, value);
                case ComparisonOperator.Less:
                    return expr + " < " + Parameter(column, value);
                case ComparisonOperator.Like:
                    return text + " ILIKE " + Parameter(NpgsqlDbType.Text, Convert.ToString(value));
                case ComparisonOperator.StartsWith:
                    return text + " ILIKE " + Parameter(NpgsqlDbType.Text, EscapeLike(value) + "%");
                case ComparisonOperator.Contains:
                    return text + " ILIKE " + Parameter(NpgsqlDbType.Text, "%" + EscapeLike(value) + "%");
                case ComparisonOperator.In:
                    IEnumerable values = value is string || !(value is IEnumerable) ? new[] { value } : (IEnumerable)value;
                    List<string> markers = values.Cast<object>().Select(v => Parameter(column, v)).ToList();
                    return markers.Count == 0 ? "FALSE" : expr + " IN (" + string.Join(", ", markers) + ")";
                default:
                    throw new ArgumentException("Unknown comparison " + op.Operator.Name() + ".");
            }
        }

        private static string EscapeLike(object value)
        {
            return Convert.ToString(value).Replace("\\", "\\\\").Replace("%", "\\%").Replace("_", "\\_");
        }
    }
}
