namespace Welririx.CDR
{
    /// <summary>
    /// The kinds of CDR fee transaction a journal setup is kept for, stored as their numbers. None
    /// (0) is no type. Deposit transactions are 1 to 5, fee transactions 6 to 9, overpayment
    /// transactions 10, 11, 12 and 14. Each name has a readable English text in Strings.resx under
    /// the same key.
    /// </summary>
    public enum CDRFeeTransactionType
    {
        None = 0,

        CdrPayment = 1,
        CdrAdjustment = 2,
        CdrTransferOut = 3,
        CdrRefund = 4,
        CdrTransferIn = 5,

        InitialFee = 6,
        Adjustment = 7,
        AssignedPayment = 8,
        PlanCopy = 9,

        OverpaymentReapplyIn = 10,
        OverpaymentTransferIn = 11,
        OverpaymentInvoice = 12,
        OverpaymentRefund = 14
    }
}
