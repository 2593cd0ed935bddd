// Part of the replacement of the platform, written from its callers.
using System.Collections.Generic;
using Welririx.Core.Data;

namespace Welririx.Core.Business
{
    /// <summary>
    /// The named component transactions of this thread (BeginTransaction, CommitTransaction,
    /// RollBackTransaction of any component): the first name opens a DataTransaction that every
    /// component save joins until that name is committed or rolled back. Names begun inside it
    /// share it: their Commit only closes the name, their RollBack dooms the whole transaction, so
    /// the outer Commit then rolls back and fails.
    /// </summary>
    public static class ComponentTransaction
    {
        [System.ThreadStatic]
        private static List<string> t_Names;
        [System.ThreadStatic]
        private static DataTransaction t_Transaction;
        [System.ThreadStatic]
        private static bool t_Doomed;

        public static Result Begin(string name, DataProvider provider)
        {
            if (t_Transaction == null)
            {
                t_Transaction = new DataTransaction(provider);
                t_Names = new List<string>();
                t_Doomed = false;
            }
            t_Names.Add(name);
            return Result.Success;
        }

        public static Result Commit(string name)
        {
            if (!Close(name))
                return Result.Fail("No open transaction " + name + ".");
            if (t_Names.Count > 0)
                return Result.Success;
            bool doomed = t_Doomed;
            if (!doomed)
                t_Transaction.Commit();
            End();
            return doomed ? Result.Fail("Transaction " + name + " was rolled back by a transaction inside it.") : Result.Success;
        }

        public static Result RollBack(string name)
        {
            if (!Close(name))
                return Result.Fail("No open transaction " + name + ".");
            t_Doomed = true;
            if (t_Names.Count == 0)
                End();
            return Result.Success;
        }

        /// <summary>
        /// Rolls back whatever is still open on this thread (for the end of a request).
        /// </summary>
        public static void RollBackAll()
        {
            if (t_Transaction != null)
                End();
        }

        /// <summary>Removes the name and any name begun after it; false when it is not open.</summary>
        private static bool Close(string name)
        {
            int index = t_Names == null ? -1 : t_Names.LastIndexOf(name);
            if (index < 0)
                return false;
            t_Names.RemoveRange(index, t_Names.Count - index);
            return true;
        }

        private static void End()
        {
            DataTransaction transaction = t_Transaction;
            t_Transaction = null;
            t_Names = null;
            t_Doomed = false;
            transaction.Dispose();
        }
    }
}
