using System;
using System.Collections.Generic;
using System.Data;
using Welririx.Cashiering;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Configuration;
using Welririx.Core.Data;
using Welririx.Resources;

namespace Welririx.CDR
{
    /// <summary>
    /// The kinds of money transaction the transaction viewer opens: a CDR payment, a CDR refund, an
    /// escrow transaction, or a deposit (which the viewer has no source for).
    /// </summary>
    public enum FeeTransactionType
    {
        Payment = 1,
        Refund = 2,
        Escrow = 3,
        Deposit = 4
    }

    /// <summary>
    /// The states of a CDR payment or refund, stored as their letters (CDR.APPAYMENT.STAT,
    /// CDR.APREFUNDTRN.STAT): entered and not yet confirmed, confirmed, or voided.
    /// </summary>
    [CharacterCoded]
    public enum PaymentStatus
    {
        Pending = 'P',
        Confirmed = 'C',
        Voided = 'V'
    }

    /// <summary>
    /// A payment of an application's fees (CDR.APPAYMENT): when, how much, its state, who took it,
    /// who paid (Contact), and the escrow account it was paid from and the register transaction it
    /// was taken in, when it was. References are kept objects: Application, Contact, EscrowAccount
    /// and RegisterTransaction are never null (an empty component when unset). Keys above 1 are
    /// payments.
    /// </summary>
    public interface IFeePayment : IComponent
    {
        int PaymentKey { get; set; }
        IApplication Application { get; }
        DateTime PaymentDate { get; }
        decimal PaymentAmount { get; }
        PaymentStatus PaymentStatus { get; }

        /// <summary>Whether the amount was confirmed (stored Y or N).</summary>
        bool AmountConfirmed { get; }

        /// <summary>The EmployeeID of who took the payment.</summary>
        string TakenBy { get; }
        IContact Contact { get; }
        IEscrowAccount EscrowAccount { get; }
        IRegisterTransaction RegisterTransaction { get; }

        /// <summary>CASH, CHECK, CARD or ESCROW.</summary>
        string PaymentMethod { get; }

        /// <summary>A check or card reference.</summary>
        string ReferenceNumber { get; }
        string Comments { get; }
    }

    public class FeePayment : LinkedComponent, IFeePayment
    {
        private static readonly Dictionary<string, Type> m_Kept = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase)
        {
            { "Application", typeof(IApplication) },
            { "Contact", typeof(IContact) },
            { "EscrowAccount", typeof(IEscrowAccount) },
            { "RegisterTransaction", typeof(IRegisterTransaction) }
        };

        protected override IDictionary<string, Type> KeptReferences
        {
            get { return m_Kept; }
        }

        public int PaymentKey
        {
            get { return Get<int>("PaymentKey"); }
            set { SetKey("PaymentKey", value); }
        }

        public IApplication Application
        {
            get { return Kept<IApplication>("Application"); }
        }

        public DateTime PaymentDate
        {
            get { return GetDate("PaymentDate"); }
        }

        public decimal PaymentAmount
        {
            get { return Get<decimal>("PaymentAmount"); }
        }

        public PaymentStatus PaymentStatus
        {
            get { return PaymentStatusCodes.Status(Get<string>("PaymentStatus")); }
        }

        public bool AmountConfirmed
        {
            get { return Get<string>("AmountConfirmed") == "Y"; }
        }

        public string TakenBy
        {
            get { return Get<string>("TakenBy") ?? ""; }
        }

        public IContact Contact
        {
            get { return Kept<IContact>("Contact"); }
        }

        public IEscrowAccount EscrowAccount
        {
            get { return Kept<IEscrowAccount>("EscrowAccount"); }
        }

        public IRegisterTransaction RegisterTransaction
        {
            get { return Kept<IRegisterTransaction>("RegisterTransaction"); }
        }

        public string PaymentMethod
        {
            get { return Get<string>("PaymentMethod") ?? ""; }
        }

        public string ReferenceNumber
        {
            get { return Get<string>("ReferenceNumber") ?? ""; }
        }

        public string Comments
        {
            get { return Get<string>("Comments") ?? ""; }
        }
    }

    /// <summary>
    /// A refund of money paid for an application's fees (CDR.APREFUNDTRN): when, how much, its
    /// state, the employee who made it, to whom (Contact), the payment it gives back, and the
    /// escrow account and register transaction it went through, when it did. References are kept
    /// objects, never null. Numbers above 1 are refunds.
    /// </summary>
    public interface IRefundTransaction : IComponent
    {
        int RefundTransactionNumber { get; set; }
        IApplication Application { get; }

        /// <summary>The payment refunded; an empty payment when the refund names none.</summary>
        IFeePayment Payment { get; }
        DateTime TransactionDate { get; }
        decimal RefundAmount { get; }
        PaymentStatus RefundStatus { get; }
        bool AmountConfirmed { get; }

        /// <summary>The EmployeeID of who made the refund.</summary>
        string TransactionEmployee { get; }
        IContact Contact { get; }
        IEscrowAccount EscrowAccount { get; }
        IRegisterTransaction RegisterTransaction { get; }
        string Comments { get; }
    }

    public class RefundTransaction : LinkedComponent, IRefundTransaction
    {
        private static readonly Dictionary<string, Type> m_Kept = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase)
        {
            { "Application", typeof(IApplication) },
            { "Payment", typeof(IFeePayment) },
            { "Contact", typeof(IContact) },
            { "EscrowAccount", typeof(IEscrowAccount) },
            { "RegisterTransaction", typeof(IRegisterTransaction) }
        };

        protected override IDictionary<string, Type> KeptReferences
        {
            get { return m_Kept; }
        }

        public int RefundTransactionNumber
        {
            get { return Get<int>("RefundTransactionNumber"); }
            set { SetKey("RefundTransactionNumber", value); }
        }

        public IApplication Application
        {
            get { return Kept<IApplication>("Application"); }
        }

        public IFeePayment Payment
        {
            get { return Kept<IFeePayment>("Payment"); }
        }

        public DateTime TransactionDate
        {
            get { return GetDate("TransactionDate"); }
        }

        public decimal RefundAmount
        {
            get { return Get<decimal>("RefundAmount"); }
        }

        public PaymentStatus RefundStatus
        {
            get { return PaymentStatusCodes.Status(Get<string>("RefundStatus")); }
        }

        public bool AmountConfirmed
        {
            get { return Get<string>("AmountConfirmed") == "Y"; }
        }

        public string TransactionEmployee
        {
            get { return Get<string>("TransactionEmployee") ?? ""; }
        }

        public IContact Contact
        {
            get { return Kept<IContact>("Contact"); }
        }

        public IEscrowAccount EscrowAccount
        {
            get { return Kept<IEscrowAccount>("EscrowAccount"); }
        }

        public IRegisterTransaction RegisterTransaction
        {
            get { return Kept<IRegisterTransaction>("RegisterTransaction"); }
        }

        public string Comments
        {
            get { return Get<string>("Comments") ?? ""; }
        }
    }

    /// <summary>
    /// A fee charged to an application (CDR.APFEE, table COMMONID "Fee"): the fee type version it
    /// was assessed from and its amount. Keys above 1 are fees.
    /// </summary>
    public interface IApplicationFee : IComponent
    {
        int ApplicationFeeKey { get; set; }
        IApplication Application { get; }

        /// <summary>The version assessed; its FeeType gives the fee's code and description.</summary>
        IFeeTypeVersion FeeTypeVersion { get; }
        decimal FeeAmount { get; }
    }

    /// <summary>
    /// A fee of an application as its viewer lists it: with its balance (the sum of its lines;
    /// negative when overpaid) and whether it is kept out of the application's lists
    /// (CDR.APFEE.HIDDEN).
    /// </summary>
    public interface IFee : IApplicationFee
    {
        bool IsHiddenInApplication { get; }
        decimal Balance { get; }
    }

    /// <summary>The fee classes the viewer asks for: Deposit, the class of fees that open a deposit.</summary>
    public static class FeeClass
    {
        public const ApplicationFeeType Deposit = ApplicationFeeType.InitialDeposit;
    }

    public class ApplicationFee : LinkedComponent, IFee
    {
        private static readonly Dictionary<string, Type> m_Kept = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase)
        {
            { "Application", typeof(IApplication) },
            { "FeeTypeVersion", typeof(IFeeTypeVersion) }
        };

        protected override IDictionary<string, Type> KeptReferences
        {
            get { return m_Kept; }
        }

        /// <summary>
        /// The table is "Fee" (paths read "Fee.ApplicationFeeKey"); no class can be named
        /// Welririx.CDR.Fee, as that is a namespace.
        /// </summary>
        protected override string TableName
        {
            get { return "Fee"; }
        }

        public int ApplicationFeeKey
        {
            get { return Get<int>("ApplicationFeeKey"); }
            set { SetKey("ApplicationFeeKey", value); }
        }

        public IApplication Application
        {
            get { return Kept<IApplication>("Application"); }
        }

        public IFeeTypeVersion FeeTypeVersion
        {
            get { return Kept<IFeeTypeVersion>("FeeTypeVersion"); }
        }

        public decimal FeeAmount
        {
            get { return Get<decimal>("FeeAmount"); }
        }

        public bool IsHiddenInApplication
        {
            get { return Get<bool>("IsHiddenInApplication"); }
        }

        public decimal Balance
        {
            get
            {
                DataSet ds;
                DataServices.ExecSQL(Provider, "SELECT COALESCE(SUM(AMOUNT), 0) FROM CDR.APFEETRAN WHERE APFEEKEY = @fee",
                    new[] { new DBParameter("fee", ApplicationFeeKey) }, out ds).Assert("Unable to sum the lines of fee " + ApplicationFeeKey);
                return Convert.ToDecimal(ds.Tables[0].Rows[0][0]);
            }
        }
    }

    /// <summary>
    /// A line that moves money on one application fee (CDR.APFEETRAN): its kind, amount and
    /// date, and the payment or refund it is part of. A fee's balance is the sum of its
    /// lines: assessments add, payments post negative FPAY lines, refunds positive FPAY, FREF or
    /// OREF lines. References are kept objects, never null.
    /// </summary>
    public interface IFeeTransaction : IComponent
    {
        int FeeTransactionKey { get; set; }
        IApplicationFee Fee { get; }

        /// <summary>FASM (assessed), FPAY (paid), FREF (fee refunded) or OREF (overpayment refunded).</summary>
        string TransactionType { get; }
        decimal Amount { get; set; }
        DateTime TransactionDate { get; }
        IFeePayment AssociatedPayment { get; }
        IRefundTransaction AssociatedRefund { get; }

        /// <summary>Takes every value of the other line, its key too.</summary>
        Result CopyFrom(IFeeTransaction source);
    }

    public class FeeTransaction : LinkedComponent, IFeeTransaction
    {
        private static readonly Dictionary<string, Type> m_Kept = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase)
        {
            { "Fee", typeof(IApplicationFee) },
            { "AssociatedPayment", typeof(IFeePayment) },
            { "AssociatedRefund", typeof(IRefundTransaction) }
        };

        protected override IDictionary<string, Type> KeptReferences
        {
            get { return m_Kept; }
        }

        public int FeeTransactionKey
        {
            get { return Get<int>("FeeTransactionKey"); }
            set { SetKey("FeeTransactionKey", value); }
        }

        public IApplicationFee Fee
        {
            get { return Kept<IApplicationFee>("Fee"); }
        }

        public string TransactionType
        {
            get { return Get<string>("TransactionType") ?? ""; }
        }

        public decimal Amount
        {
            get { return Get<decimal>("Amount"); }
            set { Set("Amount", value); }
        }

        public DateTime TransactionDate
        {
            get { return GetDate("TransactionDate"); }
        }

        public IFeePayment AssociatedPayment
        {
            get { return Kept<IFeePayment>("AssociatedPayment"); }
        }

        public IRefundTransaction AssociatedRefund
        {
            get { return Kept<IRefundTransaction>("AssociatedRefund"); }
        }

        public Result CopyFrom(IFeeTransaction source)
        {
            return CopyFrom(source, true, false, false, false);
        }
    }

    /// <summary>
    /// Fee transaction lines. Load(criteria) reads the lines the criteria match; Load() reads those
    /// of AssociatedRefund when it is set (above 1). Add puts a line in the list without storing it
    /// (the viewer's per-fee sums are such a list); Clear empties the list.
    /// </summary>
    public interface IFeeTransactionCollection : IComponentCollection
    {
        /// <summary>The refund (RefundTransactionNumber) whose lines Load() reads; 1 and less: none.</summary>
        int AssociatedRefund { get; set; }
        Result Clear();
        Result Add(IFeeTransaction feeTransaction);
    }

    public class FeeTransactionCollection : ComponentCollection<FeeTransaction>, IFeeTransactionCollection
    {
        public int AssociatedRefund { get; set; }

        public override Result Load(DBOperativeCollection wheres)
        {
            if (wheres == null && AssociatedRefund > 1)
            {
                wheres = new DBOperativeCollection();
                wheres.Add(new IDOperativeByCommonID("CDR", "FeeTransaction.AssociatedRefund", ComparisonOperator.Equal, AssociatedRefund));
            }
            return base.Load(wheres);
        }

        public Result Add(IFeeTransaction feeTransaction)
        {
            if (feeTransaction == null)
                return Result.Fail("No fee transaction to add.");
            AddToList(feeTransaction);
            return Result.Success;
        }
    }

    internal static class PaymentStatusCodes
    {
        /// <summary>The state a stored letter stands for; Pending when there is none.</summary>
        public static PaymentStatus Status(string code)
        {
            return string.IsNullOrEmpty(code) ? PaymentStatus.Pending : (PaymentStatus)code[0];
        }
    }
}
