namespace Welririx.CDR
{
    /// <summary>
    /// Result codes of a change of an application's billing account or its holder (after a change
    /// of site or applicants), and of a check before it.
    /// </summary>
    public static class CDRResultCodes
    {
        public const long ACCOUNT_CHANGE_MULTIFUNDRECEIPT_PARTIAL_PAID_FEE = 2290970;
        public const long ACCOUNT_HOLDER_CHANGED = 2290990;
        public const long BILLING_ACCOUNT_CHANGED = 2290991;
        public const long BOTH_BILLACCT_AND_HOLDER_CHANGED = 2290992;
        public const long BILLING_ACCOUNT_CHANGED_TRANSACTIONS_TRANSFERRED = 2290993;
        public const long BILLING_ACCOUNT_CHANGED_UNPAID_BALANCE_TRANSFERRED = 2290994;
        public const long BILLING_ACCOUNT_CHANGED_ALL_TRANSACTIONS_TRANSFER_NEEDS_APPROVAL = 2290995;
        public const long BILLING_ACCOUNT_CHANGED_UNPAID_BALANCE_TRANSFER_NEEDS_APPROVAL = 2290996;
        public const long USER_SHOULD_OPEN_CASE_TO_KEEP_ACCOUNT_INFO = 2290997;
        public const long BOTH_BILLACCT_AND_HOLDER_CHANGED_NEEDS_APPROVAL = 2290998;
        public const long ACCOUNT_HOLDER_CHANGED_NEEDS_APPROVAL = 2290999;
        public const long BILLING_ACCOUNT_CHANGED_NEEDS_APPROVAL = 2291000;
    }
}
