namespace Welririx.CDR
{
    /// <summary>
    /// The class of a fee type (CDR.FEETYPE.FEECLASS). Invalid is what a screen gives for a value
    /// it cannot read; None is no class (the empty fee type, key 1).
    /// </summary>
    public enum ApplicationFeeType
    {
        Invalid = -1,
        None = 0,
        AdditionalDeposit = 1,
        AtCost = 2,
        InitialDeposit = 3,
        Standard = 4
    }

    /// <summary>
    /// What an at-cost fee type is charged for (CDR.FEETYPE.ATCOSTUSEDFOR); None for the other classes.
    /// </summary>
    public enum FeeTypeUsedFor
    {
        None = 0,
        Inspection = 1,
        Review = 2
    }

    /// <summary>
    /// How a fee type version gives its value: an amount, a formula, or a rate table (a rate code
    /// and a formula). The names are the values of the version page's value type dropdown.
    /// </summary>
    public enum CDRFeeValueCalcType
    {
        Decimal = 0,
        Formula = 1,
        RateTable = 2
    }

    /// <summary>
    /// How a fee type version gives its quantity: a number or a formula.
    /// </summary>
    public enum CDRFeeQuantityCalcType
    {
        Decimal = 0,
        Formula = 1
    }

    /// <summary>
    /// How an initial deposit version gives its minimum balance: an amount or a formula.
    /// </summary>
    public enum CDRFeeMinBalanceCalcType
    {
        Decimal = 0,
        Formula = 1
    }
}
