/*
 * Gives the shared FamilyApplication base what it needs for trade licenses. The overrides name the
 * family, the status, number and type columns, and the interface its type records load as. The
 * public members rename the base's Key, ApplicationNumber, Status and Category under trade license
 * names.
 */
using System;
using Welririx.Core.Business;

namespace Welririx.CDR.TradeLicense
{
    /// <summary>The key and number of a TradeLicense (CDR_TRADELICENSE.TRADELICENSE).</summary>
    public interface ITradeLicenseBase : IFamilyApplication
    {
        int TradeLicenseKey { get; set; }
        string LicenseNumber { get; set; }
    }

    /// <summary>
    /// A TradeLicense (CDR_TRADELICENSE.TRADELICENSE): key, number, type, status and the detail fields of IFamilyApplication;
    /// its common application (Application) is what related links and plan copies hang on.
    /// </summary>
    public interface ITradeLicense : ITradeLicenseBase
    {
        ILicenseType LicenseType { get; }
        ICodeDescription TradeStatus { get; }
        string TradeLicenseCategory { get; }
    }

    public class TradeLicense : FamilyApplication, ITradeLicense
    {
        protected override CDRProductFamily Family
        {
            get { return CDRProductFamily.TradeLicense; }
        }

        protected override string StatusColumn
        {
            get { return "TradeStatus"; }
        }

        /// <summary>
        /// The type record is loaded as an ILicenseType; LicenseType reads it through Kept under
        /// the same column name as TypeColumn.
        /// </summary>
        protected override Type ApplicationTypeInterface
        {
            get { return typeof(ILicenseType); }
        }

        protected override string NumberColumn
        {
            get { return "LicenseNumber"; }
        }

        protected override string TypeColumn
        {
            get { return "LicenseType"; }
        }

        public int TradeLicenseKey
        {
            get { return Key; }
            // Writes through to the base Key, so TradeLicenseKey and Key always hold the same
            // value.
            set { Key = value; }
        }

        public string LicenseNumber
        {
            get { return ApplicationNumber; }
            // Writes through to ApplicationNumber, which the base stores in the LicenseNumber
            // column named by NumberColumn.
            set { ApplicationNumber = value; }
        }

        public ILicenseType LicenseType
        {
            get { return Kept<ILicenseType>("LicenseType"); }
        }

        public ICodeDescription TradeStatus
        {
            get { return Status; }
        }

        public string TradeLicenseCategory
        {
            get { return Category; }
        }
    }
}
