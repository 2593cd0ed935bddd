// Part of the replacement of the platform, written from its callers.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Npgsql;
using Welririx.Core.AccessControl;
using Welririx.Core.Data;

namespace Welririx.Core.Business
{
    /// <summary>
    /// Searches for the search screens: columns by path over one table and the tables it references.
    /// </summary>
    public static class ComponentSearch
    {
        /// <summary>
        /// The first plain criterion, looking into nested groups in order; null when there is none.
        /// </summary>
        public static IDOperativeByCommonID FirstCriterion(DBOperativeCollection wheres)
        {
            if (wheres == null)
                return null;
            foreach (DBOperative item in wheres)
            {
                IDOpNestCollection nest = item as IDOpNestCollection;
                IDOperativeByCommonID first = nest != null ? FirstCriterion(nest.Items) : item as IDOperativeByCommonID;
                if (first != null)
                    return first;
            }
            return null;
        }

        /// <summary>
        /// Selects the columns that columnPaths name ("BillType.BillType",
        /// "BillTypeLineItemSetup.BillType.BillType"; all columns of the table when none are given)
        /// from the rows of family.table that match wheres, ordered by orderByPath (which may end in
        /// " DESC"; none when null or blank). The DataTable's columns are named exactly as the paths;
        /// values are as read from the database. Throws when a name or value does not fit.
        /// </summary>
        public static DataTable Search(string family, string table, IEnumerable<string> columnPaths,
            DBOperativeCollection wheres, string orderByPath, IAccessUser user)
        {
            MetaTable root = Metadata.GetTable(family, table);
            SqlQuery query = new SqlQuery(root);
            List<string> paths = columnPaths == null ? new List<string>() : columnPaths.ToList();
            if (paths.Count == 0)
                paths = root.Columns.Select(c => root.CommonId + "." + c.CommonId).ToList();

            string select = string.Join(", ", paths.Select(p => query.Column(p) + " AS \"" + p.Replace("\"", "\"\"") + "\""));
            string where = query.Where(wheres);
            string order = "";
            if (!string.IsNullOrWhiteSpace(orderByPath))
            {
                string path = orderByPath.Trim();
                bool descending = path.EndsWith(" DESC", StringComparison.OrdinalIgnoreCase);
                if (descending || path.EndsWith(" ASC", StringComparison.OrdinalIgnoreCase))
                    path = path.Substring(0, path.LastIndexOf(' ')).Trim();
                order = " ORDER BY " + query.Column(path) + (descending ? " DESC" : "");
            }
            string sql = "SELECT " + select + query.From + (where.Length > 0 ? " WHERE " + where : "") + order;

            DataProvider provider = user != null ? user.GetProvider() : null;
            return DataTransaction.Run(provider, command =>
            {
                query.Prepare(command, sql);
                DataTable result = new DataTable(root.CommonId);
                using (NpgsqlDataAdapter adapter = new NpgsqlDataAdapter(command))
                    adapter.Fill(result);
                return result;
            });
        }
    }
}
