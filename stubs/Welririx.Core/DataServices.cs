// Part of the replacement of the platform, written from its callers.
using System;
using System.Collections.Generic;
using System.Data;
using Npgsql;
using Welririx.Core.Data;

namespace Welririx.Core
{
    /// <summary>
    /// Runs SQL text as given.
    /// </summary>
    public static class DataServices
    {
        /// <summary>
        /// Runs sql (joining the open DataTransaction, if any) and returns what it selects as one
        /// table per result set. Any exception becomes an error Result, and ds is then null.
        /// </summary>
        public static Result ExecSQL(DataProvider provider, string sql, IEnumerable<DBParameter> parameters, out DataSet ds)
        {
            try
            {
                ds = DataTransaction.Run(provider, command =>
                {
                    command.CommandText = sql;
                    if (parameters != null)
                        foreach (DBParameter parameter in parameters)
                            command.Parameters.AddWithValue(parameter.Name, parameter.Value ?? DBNull.Value);
                    DataSet result = new DataSet();
                    using (NpgsqlDataAdapter adapter = new NpgsqlDataAdapter(command))
                        adapter.Fill(result);
                    return result;
                });
                return Result.Success;
            }
            catch (Exception ex)
            {
                ds = null;
                return new Result(-1L, ResultSeverity.Error, ex.Message, ex);
            }
        }
    }
}
