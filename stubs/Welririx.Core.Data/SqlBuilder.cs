// Part of the replacement of the platform, written from its callers.
using System.Collections;
using System.Data;
using Welririx.Core;

namespace Welririx.Core.Data
{
    /// <summary>
    /// Extra parts of a search query beyond its criteria.
    /// </summary>
    public class SqlBuilder
    {
        public SqlBuilder(DataProvider provider)
        {
            Provider = provider;
            Wheres = new DBOperativeCollection();
        }

        public DataProvider Provider { get; private set; }

        /// <summary>The criteria added to the query, joined with And.</summary>
        public DBOperativeCollection Wheres { get; private set; }

        public void AddWhereIDOperativeByCommonID(IDOperativeByCommonID criterion)
        {
            Wheres.Add(criterion);
        }

        public void AddWhereNestOperative(IDOpNestCollection nest)
        {
            Wheres.Add(nest);
        }

        /// <summary>Joins the table of a path to the query; paths of criteria join their tables already.</summary>
        public void AddTableToQuery(string family, string path)
        {
        }
    }

    /// <summary>
    /// Questions about the metadata.
    /// </summary>
    public static class MDStaticHelp
    {
        /// <summary>
        /// Adds the monikers "Family.Table" of the tables whose foreign keys point at the given table.
        /// </summary>
        public static Result FindLinkedObjects(DataProvider provider, string family, string comp, bool childrenOnly, ref ArrayList result)
        {
            DataSet ds;
            Result outcome = DataServices.ExecSQL(provider,
                "SELECT DISTINCT PF.NAME || '.' || TBL.COMMONID FROM METADATA.PRODUCTFAMILY PF "
                + "JOIN METADATA.DBTABLE TBL ON TBL.PRODFAMILYKEY = PF.PRODFAMILYKEY "
                + "JOIN METADATA.DBCOLUMN COL ON COL.TABLEKEY = TBL.TABLEKEY "
                + "JOIN METADATA.DBCOLUMNCONSTRAINTLINK LINK ON LINK.COLUMNKEY = COL.COLUMNKEY "
                + "JOIN METADATA.DBCOLUMN REFCOL ON REFCOL.COLUMNKEY = LINK.REFCOLUMNKEY "
                + "JOIN METADATA.DBTABLE REFTBL ON REFTBL.TABLEKEY = REFCOL.TABLEKEY "
                + "JOIN METADATA.PRODUCTFAMILY REFPF ON REFPF.PRODFAMILYKEY = REFTBL.PRODFAMILYKEY "
                + "WHERE UPPER(REFPF.NAME) = UPPER(@family) AND UPPER(REFTBL.COMMONID) = UPPER(@comp)",
                new[] { new DBParameter("family", family), new DBParameter("comp", comp) }, out ds);
            if (outcome.IsSuccess)
            {
                if (result == null) result = new ArrayList();
                foreach (DataRow row in ds.Tables[0].Rows)
                    result.Add(row[0].ToString());
            }
            return outcome;
        }
    }
}
