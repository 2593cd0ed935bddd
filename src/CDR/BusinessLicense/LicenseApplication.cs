/*
 * A business license application built on the shared family application. Its overrides give the
 * product family, the status, number and type columns, and the type interface. Its own properties
 * expose the shared Key, ApplicationNumber, Status and Category under license names. LicenseKey
 * and LicenseNumber read and write the same values as Key and ApplicationNumber.
 */
using System;
using Welririx.Core.Business;

namespace Welririx.CDR.BusinessLicense
{
    /// <summary>The key and number of a LicenseApplication (CDR_BUSINESSLICENSE.LICENSEAPPLICATION).</summary>
    public interface ILicenseApplicationBase : IFamilyApplication
    {
        int LicenseKey { get; set; }
        string LicenseNumber { get; set; }
    }

    /// <summary>
    /// A LicenseApplication (CDR_BUSINESSLICENSE.LICENSEAPPLICATION): key, number, type, status and the detail fields of IFamilyApplication;
    /// its common application (Application) is what related links and plan copies hang on.
    /// </summary>
    public interface ILicenseApplication : ILicenseApplicationBase
    {
        ILicenseType LicenseType { get; }
        ICodeDescription BusinessLicenseStatus { get; }
        string BusinessLicenseCategory { get; }
    }

    public class LicenseApplication : FamilyApplication, ILicenseApplication
    {
        protected override CDRProductFamily Family
        {
            get { return CDRProductFamily.BusinessLicense; }
        }

        protected override string StatusColumn
        {
            get { return "BusinessLicenseStatus"; }
        }

        protected override Type ApplicationTypeInterface
        {
            get { return typeof(ILicenseType); }
        }

        /// <summary>
        /// BuildingApplication overrides neither NumberColumn nor TypeColumn; here the number and
        /// type come from the LicenseNumber and LicenseType columns.
        /// </summary>
        protected override string NumberColumn
        {
            get { return "LicenseNumber"; }
        }

        protected override string TypeColumn
        {
            get { return "LicenseType"; }
        }

        public int LicenseKey
        {
            get { return Key; }
            set { Key = value; }
        }

        /// <summary>
        /// Setting LicenseNumber sets ApplicationNumber, so a change made through either name shows
        /// in both.
        /// </summary>
        public string LicenseNumber
        {
            get { return ApplicationNumber; }
            set { ApplicationNumber = value; }
        }

        public ILicenseType LicenseType
        {
            // The kept reference has the same name as TypeColumn.
            get { return Kept<ILicenseType>("LicenseType"); }
        }

        public ICodeDescription BusinessLicenseStatus
        {
            get { return Status; }
        }

        /// <summary>
        /// This property is read-only: a category can't be changed through it.
        /// </summary>
        public string BusinessLicenseCategory
        {
            get { return Category; }
        }
    }
}
