// Part of the replacement of the platform, written from its callers.
using System;
using System.Linq.Expressions;
using Welririx.Cashiering;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Configuration;
using Welririx.Resources;

// Billing's payments and refunds with their account and deposit transactions. Their screens run
// only with the "CDR Billing" licence, which this installation refuses, and it has no billing
// payment tables: these classes keep their values in memory, and reading one from the database
// (LoadByKey) fails with "No table Billing.… in METADATA.DBTABLE".
namespace Welririx.Billing
{
    /// <summary>The kinds of account and deposit transaction the CDR screens look at.</summary>
    public enum TransactionType
    {
        None = 0,
        /// <summary>A charge or payment of an application fee.</summary>
        AccountFee = 1
    }

    /// <summary>The approval states of a billing refund, stored as their letters.</summary>
    [CharacterCoded]
    public enum ApprovalStatus
    {
        Approved = 'A',
        Canceled = 'C',
        Processed = 'P',
        Rejected = 'R',
        Submitted = 'S'
    }

    /// <summary>The CDR application fee a billing transaction is for; keys of 1 and less are none.</summary>
    public interface IApplicationFeeLink
    {
        int ApplicationFeeKey { get; set; }
    }

    public class ApplicationFeeLink : IApplicationFeeLink
    {
        public int ApplicationFeeKey { get; set; }
    }

    /// <summary>A line of a billing account: its kind, amount (charges negative) and fee.</summary>
    public interface IAccountTransaction : IComponent
    {
        TransactionType TransactionType { get; set; }
        decimal Amount { get; set; }
        IApplicationFeeLink ApplicationFee { get; }
        DateTime TransactionDateTime { get; }

        /// <summary>The billing refund it is part of.</summary>
        IRefund Refund { get; }
        Result CopyFrom(IAccountTransaction source);

        /// <summary>Reads the transaction the predicate finds; it fails, as there are no billing tables.</summary>
        Result Load(Expression<Func<IAccountTransaction, bool>> predicate);
    }

    public class AccountTransaction : Component, IAccountTransaction
    {
        private readonly ApplicationFeeLink m_Fee = new ApplicationFeeLink();

        public TransactionType TransactionType { get; set; }
        public decimal Amount { get; set; }
        public DateTime TransactionDateTime { get; set; }

        public IApplicationFeeLink ApplicationFee
        {
            get { return m_Fee; }
        }

        public IRefund Refund { get; } = new Refund();

        public Result Load(Expression<Func<IAccountTransaction, bool>> predicate)
        {
            return Result.Fail("No table Billing.AccountTransaction in METADATA.DBTABLE");
        }

        public Result CopyFrom(IAccountTransaction source)
        {
            if (source == null)
                return Result.Fail("No account transaction to copy from.");
            TransactionType = source.TransactionType;
            Amount = source.Amount;
            m_Fee.ApplicationFeeKey = source.ApplicationFee.ApplicationFeeKey;
            return Result.Success;
        }
    }

    /// <summary>Account transactions; Add puts one in the list without storing it.</summary>
    public interface IAccountTransactionCollection : IComponentCollection
    {
        Result Clear();
        Result Add(IAccountTransaction transaction);
    }

    public class AccountTransactionCollection : ComponentCollection<AccountTransaction>, IAccountTransactionCollection
    {
        public Result Add(IAccountTransaction transaction)
        {
            AddToList(transaction);
            return Result.Success;
        }
    }

    /// <summary>A line of a deposit: its kind, amount (charges negative) and fee.</summary>
    public interface IDepositTransaction : IComponent
    {
        TransactionType TransactionType { get; set; }
        decimal TransactionAmount { get; set; }
        IApplicationFeeLink ApplicationFee { get; }
        Result CopyFrom(IDepositTransaction source);
    }

    public class DepositTransaction : Component, IDepositTransaction
    {
        private readonly ApplicationFeeLink m_Fee = new ApplicationFeeLink();

        public TransactionType TransactionType { get; set; }
        public decimal TransactionAmount { get; set; }

        public IApplicationFeeLink ApplicationFee
        {
            get { return m_Fee; }
        }

        public Result CopyFrom(IDepositTransaction source)
        {
            if (source == null)
                return Result.Fail("No deposit transaction to copy from.");
            TransactionType = source.TransactionType;
            TransactionAmount = source.TransactionAmount;
            m_Fee.ApplicationFeeKey = source.ApplicationFee.ApplicationFeeKey;
            return Result.Success;
        }
    }

    /// <summary>Deposit transactions; Add puts one in the list without storing it.</summary>
    public interface IDepositTransactionCollection : IComponentCollection
    {
        Result Clear();
        Result Add(IDepositTransaction transaction);
    }

    public class DepositTransactionCollection : ComponentCollection<DepositTransaction>, IDepositTransactionCollection
    {
        public Result Add(IDepositTransaction transaction)
        {
            AddToList(transaction);
            return Result.Success;
        }
    }

    /// <summary>A billing payment: its key, escrow account, register transaction and lines.</summary>
    public interface IPayment : IComponent
    {
        int PaymentKey { get; set; }
        decimal Amount { get; }
        ApprovalStatus PaymentStatus { get; }
        IEscrowAccount EscrowAccount { get; }
        IRegisterTransaction CashRegisterTransNumber { get; }
        IAccountTransactionCollection AccountTransactions { get; }
        IDepositTransactionCollection DepositTransactions { get; }
    }

    public class Payment : Component, IPayment
    {
        private readonly EscrowAccount m_EscrowAccount = new EscrowAccount();
        private readonly RegisterTransaction m_RegisterTransaction = new RegisterTransaction();
        private readonly AccountTransactionCollection m_AccountTransactions = new AccountTransactionCollection();
        private readonly DepositTransactionCollection m_DepositTransactions = new DepositTransactionCollection();

        public int PaymentKey { get; set; }
        public decimal Amount { get; set; }
        public ApprovalStatus PaymentStatus { get; set; }

        public IEscrowAccount EscrowAccount
        {
            get { return m_EscrowAccount; }
        }

        public IRegisterTransaction CashRegisterTransNumber
        {
            get { return m_RegisterTransaction; }
        }

        public IAccountTransactionCollection AccountTransactions
        {
            get { return m_AccountTransactions; }
        }

        public IDepositTransactionCollection DepositTransactions
        {
            get { return m_DepositTransactions; }
        }
    }

    /// <summary>A billing account: its number and the customer who holds it.</summary>
    public interface IAccount : IComponent
    {
        int AccountKey { set; }
        string Number { get; }
        string Customer { get; }
    }

    /// <summary>A billing refund: its key and deposit transactions.</summary>
    public interface IRefund : IComponent
    {
        int RefundKey { get; set; }
        IDepositTransactionCollection DepositTransactions { get; }
    }

    public class Refund : Component, IRefund
    {
        private readonly DepositTransactionCollection m_DepositTransactions = new DepositTransactionCollection();

        public int RefundKey { get; set; }

        public IDepositTransactionCollection DepositTransactions
        {
            get { return m_DepositTransactions; }
        }
    }
}
