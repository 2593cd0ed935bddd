namespace CDRCommonApplet
{
    /// <summary>
    /// Holds fee payment totals; all values are fixed at construction and cannot be changed
    /// afterwards.
    /// </summary>
    public sealed class FeeInformation
    {
        public decimal TotalPayment { get; private set; }
        public decimal OverPayment { get; private set; }
        public decimal AmountOwed { get; private set; }
        public decimal BalanceAmount { get; private set; }

        public FeeInformation(decimal totalPayment, decimal overPayment, decimal amountOwed)
        {
            this.TotalPayment = totalPayment;
            this.OverPayment = overPayment;
            this.AmountOwed = amountOwed;
            // Balance is the amount owed less the payment, e.g. 140 owed and 100 paid gives 40;
            // overpayment is not included.
            this.BalanceAmount = amountOwed - totalPayment;
        }
    }
}
