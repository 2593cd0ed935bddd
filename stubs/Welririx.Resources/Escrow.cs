// Part of the replacement of the platform, written from its callers.
using System;
using Welririx.Core;
using Welririx.Core.Business;

namespace Welririx.Resources
{
    /// <summary>
    /// An escrow account (RESOURCES.ESCROWACCT): money a contact keeps with the agency, from which
    /// fees may be paid. Keys above 1 are accounts; 1 and less stand for none.
    /// </summary>
    public interface IEscrowAccount : IComponent
    {
        int EscrowAccountKey { get; set; }
        string AccountNumber { get; }
        string Description { get; }

        /// <summary>The account holder, loaded; an empty contact when none is set.</summary>
        IContact Contact { get; }
    }

    public class EscrowAccount : Component, IEscrowAccount
    {
        public int EscrowAccountKey
        {
            get { return Get<int>("EscrowAccountKey"); }
            set
            {
                if (Get<int>("EscrowAccountKey") != value)
                    Clear();
                Set("EscrowAccountKey", value > 0 ? (object)value : null);
            }
        }

        public string AccountNumber
        {
            get { return Get<string>("AccountNumber") ?? ""; }
        }

        public string Description
        {
            get { return Get<string>("Description") ?? ""; }
        }

        public IContact Contact
        {
            get { return GetRef<IContact>("Contact") ?? new Contact { UserInfo = UserInfo }; }
        }
    }

    /// <summary>
    /// The kinds of escrow transaction, stored as their numbers (as text, see
    /// RESOURCES.ESCROWTRN). Deposits add to the account, payments and refunds take from it.
    /// </summary>
    public enum EscrowTransactionType
    {
        Deposit = 1,
        Payment = 2,
        Refund = 3,
        Adjustment = 4
    }

    /// <summary>
    /// A transaction of an escrow account (RESOURCES.ESCROWTRN): its number, date, kind, amount
    /// (negative when it takes from the account) and the employee who entered it. Numbers above
    /// 1 are transactions.
    /// </summary>
    public interface IEscrowTransaction : IComponent
    {
        int TransactionNumber { get; set; }

        /// <summary>The account, loaded; an empty account when none is set.</summary>
        IEscrowAccount EscrowAccount { get; }

        DateTime TransactionDate { get; }
        EscrowTransactionType TransactionType { get; }
        decimal Amount { get; }

        /// <summary>The EmployeeID of who entered it.</summary>
        string TransactedBy { get; }
        string Comments { get; }
    }

    public class EscrowTransaction : Component, IEscrowTransaction
    {
        public int TransactionNumber
        {
            get { return Get<int>("TransactionNumber"); }
            set
            {
                if (Get<int>("TransactionNumber") != value)
                    Clear();
                Set("TransactionNumber", value > 0 ? (object)value : null);
            }
        }

        public IEscrowAccount EscrowAccount
        {
            get { return GetRef<IEscrowAccount>("EscrowAccount") ?? new EscrowAccount { UserInfo = UserInfo }; }
        }

        public DateTime TransactionDate
        {
            get { return Get<DateTime>("TransactionDate"); }
        }

        public EscrowTransactionType TransactionType
        {
            get { return (EscrowTransactionType)Converter.CastToInt(Get<string>("TransactionType")); }
        }

        public decimal Amount
        {
            get { return Get<decimal>("Amount"); }
        }

        public string TransactedBy
        {
            get { return Get<string>("TransactedBy") ?? ""; }
        }

        public string Comments
        {
            get { return Get<string>("Comments") ?? ""; }
        }
    }
}
