// Part of the replacement of the platform, written from its callers.
namespace Welririx.Resources
{
    /// <summary>
    /// What a journal entry was made for, so the journal viewer finds it by that record's number:
    /// a fee of a billing account transaction, a fee of a billing deposit transaction, or a CDR fee
    /// transaction.
    /// </summary>
    public enum JournalOrigin
    {
        AccTxFee = 1,
        DepTxFee = 2,
        FeeTx = 3
    }
}
