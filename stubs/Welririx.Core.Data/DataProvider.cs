// Part of the replacement of the platform, written from its callers.
using System;
using System.Configuration;
using Npgsql;

namespace Welririx.Core.Data
{
    /// <summary>
    /// Where the data lives: a PostgreSQL database. The connection string is the environment
    /// variable WX_DB when set, else the Web.config connection string "Welririx".
    /// </summary>
    public class DataProvider
    {
        private static readonly DataProvider m_Default = new DataProvider();
        private string m_ConnectionString;

        public static DataProvider Default
        {
            get { return m_Default; }
        }

        public PlatformVendor PlatformVendor
        {
            get { return PlatformVendor.PostgreSQL; }
        }

        /// <summary>How SQL text for this database is written.</summary>
        public SqlDialect Dialect
        {
            get { return SqlDialect.PostgreSQL; }
        }

        /// <summary>
        /// The connection string; read from the environment or Web.config unless set here.
        /// </summary>
        public string ConnectionString
        {
            get
            {
                if (!string.IsNullOrEmpty(m_ConnectionString))
                    return m_ConnectionString;
                string env = Environment.GetEnvironmentVariable("WX_DB");
                if (!string.IsNullOrEmpty(env))
                    return env;
                ConnectionStringSettings setting = ConfigurationManager.ConnectionStrings["Welririx"];
                if (setting == null || string.IsNullOrEmpty(setting.ConnectionString))
                    throw new InvalidOperationException(
                        "No database: set WX_DB or the connection string \"Welririx\" in Web.config.");
                return setting.ConnectionString;
            }
            set { m_ConnectionString = value; }
        }

        /// <summary>
        /// Opens a new connection; the caller disposes it.
        /// </summary>
        public NpgsqlConnection OpenConnection()
        {
            NpgsqlConnection connection = new NpgsqlConnection(ConnectionString);
            connection.Open();
            return connection;
        }
    }

    /// <summary>
    /// The spelling of SQL details that differ between databases.
    /// </summary>
    public class SqlDialect
    {
        public static readonly SqlDialect PostgreSQL = new SqlDialect("@");

        private readonly string m_ParameterPrefix;

        private SqlDialect(string parameterPrefix)
        {
            m_ParameterPrefix = parameterPrefix;
        }

        /// <summary>
        /// The marker of a named parameter in SQL text ("ebAPNO" gives "@ebAPNO"); a DBParameter
        /// of the bare name binds it.
        /// </summary>
        public string CreateParameterName(string name)
        {
            return m_ParameterPrefix + name;
        }
    }
}
