using Welririx.Core.Business;

namespace Welririx.CDR.BusinessLicense
{
    /// <summary>
    /// A business license type (CDR_BUSINESSLICENSE.LICTYPE);
    /// its name leads the access path "CDR/Business License/Application Types/{name}".
    /// </summary>
    public interface ILicenseType : IComponent
    {
        string LicenseType { get; }
        string Description { get; }
    }

    public class LicType : Component, ILicenseType
    {
        public string LicenseType
        {
            get { return Get<string>("LicenseType") ?? ""; }
        }

        public string Description
        {
            get { return Get<string>("Description") ?? ""; }
        }
    }

    /// <summary>
    /// A fee library type applied to a business license type (CDR_BUSINESSLICENSE.FEETYPE).
    /// </summary>
    public interface IFeeType : IComponent
    {
        Welririx.CDR.IFeeType FeeLibraryType { get; }
        ILicenseType LicenseType { get; }
    }

    /// <summary>
    /// Fee types of CDR_BUSINESSLICENSE.FEETYPE; FeeLibraryType limits Load to one fee library type.
    /// </summary>
    public interface IFeeTypeCollection : IComponentCollection
    {
        int FeeLibraryType { set; }
    }

    public class FeeType : FamilyFeeType, IFeeType
    {
        public ILicenseType LicenseType
        {
            get { return GetRef<ILicenseType>("LicenseType"); }
        }
    }

    public class FeeTypeCollection : FamilyFeeTypeCollection<FeeType>, IFeeTypeCollection
    {
    }
}
