// Part of the replacement of the platform, written from its callers.
using System;
using Npgsql;

namespace Welririx.Core.Data
{
    /// <summary>
    /// A database transaction that the component engine and DataServices join while it is open on
    /// this thread: <c>using (var tx = new DataTransaction()) { …; tx.Commit(); }</c>. Disposing
    /// without Commit rolls back. A DataTransaction opened inside another one joins the outer one
    /// (its Commit and Dispose do nothing; the outer one decides).
    /// </summary>
    public sealed class DataTransaction : IDisposable
    {
        [ThreadStatic]
        private static DataTransaction t_Current;

        private readonly bool m_Owner;
        private NpgsqlConnection m_Connection;
        private NpgsqlTransaction m_Transaction;

        public DataTransaction()
            : this(null)
        {
        }

        public DataTransaction(DataProvider provider)
        {
            if (t_Current != null)
                return;
            m_Owner = true;
            m_Connection = (provider ?? DataProvider.Default).OpenConnection();
            m_Transaction = m_Connection.BeginTransaction();
            t_Current = this;
        }

        public void Commit()
        {
            if (m_Owner && m_Transaction != null)
            {
                m_Transaction.Commit();
                m_Transaction = null;
            }
        }

        public void Dispose()
        {
            if (!m_Owner || m_Connection == null)
                return;
            t_Current = null;
            if (m_Transaction != null)
                m_Transaction.Rollback();
            m_Transaction = null;
            m_Connection.Dispose();
            m_Connection = null;
        }

        /// <summary>
        /// Runs work on the open transaction of this thread, else on a connection of its own.
        /// </summary>
        public static T Run<T>(DataProvider provider, Func<NpgsqlCommand, T> work)
        {
            DataTransaction current = t_Current;
            if (current != null)
            {
                using (NpgsqlCommand command = current.m_Connection.CreateCommand())
                {
                    command.Transaction = current.m_Transaction;
                    return work(command);
                }
            }
            using (NpgsqlConnection connection = (provider ?? DataProvider.Default).OpenConnection())
            using (NpgsqlCommand command = connection.CreateCommand())
            {
                return work(command);
            }
        }
    }
}
