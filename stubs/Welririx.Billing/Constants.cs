// Part of the replacement of the platform, written from its callers.
namespace Welririx.Billing
{
    /// <summary>
    /// Codes stored in the billing tables (as their numbers).
    /// </summary>
    public static class Constants
    {
        /// <summary>
        /// Which billing a bill type or line item belongs to; CDR uses the families up to Utility.
        /// </summary>
        public enum BillingFamily
        {
            General = 0,
            Utility = 1
        }

        /// <summary>
        /// How a payment is applied to what is owed.
        /// </summary>
        public enum PaymentApplicationType
        {
            CurrentBalance = 1
        }

        /// <summary>
        /// How readings are tracked when billed.
        /// </summary>
        public enum TrackReadingsBilledByIndicator
        {
            Individual = 1
        }

        /// <summary>
        /// What kind of transaction a line item records.
        /// </summary>
        public enum LineItemSetupTypeIndicator
        {
            LIPayment = 1,
            Adjustment = 2,
            Refund = 3,
            Penalty = 4,
            PayReversal = 5
        }
    }
}
