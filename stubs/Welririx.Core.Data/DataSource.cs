// Part of the replacement of the platform, written from its callers.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Welririx.Core.Business;

namespace Welririx.Core.Data
{
    /// <summary>The aggregate functions a selected column may be put through.</summary>
    public enum FunctionType
    {
        Count
    }

    /// <summary>A function of selected columns (e.g. COUNT of a path), as a column to select.</summary>
    public class IDOpFunction : DBOperative
    {
        public IDOpFunction(FunctionType function, object[] arguments)
        {
            Function = function;
            Arguments = arguments;
        }

        public FunctionType Function { get; private set; }
        public object[] Arguments { get; private set; }

        public override object Value
        {
            get { return null; }
        }
    }

    /// <summary>The table a selection starts from; paths from it reach the tables it joins.</summary>
    public class CDBSchema
    {
        internal MetaTable Root { get; set; }
    }

    /// <summary>A selection's rows, as one table.</summary>
    public class DataSetPager : DataSet
    {
    }

    /// <summary>Makes the schema of a selection from the METADATA tables.</summary>
    public class SchemaLoader
    {
        public SchemaLoader(DataProvider provider)
        {
        }

        public Result GenerateSchemaByCommonID(string family, string table, ref CDBSchema schema)
        {
            schema = new CDBSchema { Root = Metadata.GetTable(family, table) };
            return Result.Success;
        }

        /// <summary>A table reached by a path joins the selection when a selected or compared path steps through it.</summary>
        public Result AddToSchemaByCommonID(string family, string path, ref CDBSchema schema)
        {
            return schema == null ? Result.Fail("No schema to add " + path + " to.") : Result.Success;
        }
    }

    /// <summary>Selects columns (or functions of them) of a schema's rows that match criteria.</summary>
    public class DataSource
    {
        private CDBSchema m_Schema;
        private DataProvider m_Provider;

        public Result Init(CDBSchema schema, DataProvider provider)
        {
            m_Schema = schema;
            m_Provider = provider ?? DataProvider.Default;
            return schema == null ? Result.Fail("No schema.") : Result.Success;
        }

        public Result Select_AsSingleTable(DBOperativeCollection select, DBOperativeCollection where, out DataSet result)
        {
            DataSetPager pager;
            Result res = Select(select, where, false, out pager);
            result = pager;
            return res;
        }

        /// <summary>The distinct rows of the selected columns, when distinct columns are given.</summary>
        public Result Select_AsSingleTable(DBOperativeCollection select, DBOperativeCollection where, object groupBy,
            DBOperativeCollection distinct, object orderBy, object having, object pageSize, out DataSetPager result)
        {
            return Select(select, where, distinct != null && distinct.Count > 0, out result);
        }

        private Result Select(DBOperativeCollection select, DBOperativeCollection where, bool distinct, out DataSetPager result)
        {
            result = null;
            try
            {
                SqlQuery query = new SqlQuery(m_Schema.Root);
                List<string> columns = select.Select(op => op is IDOpFunction
                    ? "COUNT(" + query.Column(((IDOperativeByCommonID)((IDOpFunction)op).Arguments[0]).CommonId) + ")"
                    : query.Column(((IDOperativeByCommonID)op).CommonId)).ToList();
                string condition = query.Where(where);
                string sql = "SELECT " + (distinct ? "DISTINCT " : "") + string.Join(", ", columns) + query.From
                    + (condition.Length > 0 ? " WHERE " + condition : "");
                DataSetPager rows = new DataSetPager();
                DataTransaction.Run(m_Provider, command =>
                {
                    query.Prepare(command, sql);
                    using (IDataReader reader = command.ExecuteReader())
                        rows.Tables.Add().Load(reader);
                    return 0;
                });
                result = rows;
                return Result.Success;
            }
            catch (Exception ex)
            {
                return new Result(-1L, ResultSeverity.Error, ex.Message, ex);
            }
        }
    }
}
