using Welririx.Core.Business;

namespace Welririx.CDR.TradeLicense
{
    /// <summary>
    /// A trade license type (CDR_TRADELICENSE.TRADELICTYPE);
    /// its name leads the access path "CDR/Trade License/License Types/{name}".
    /// </summary>
    public interface ILicenseType : IComponent
    {
        string LicenseType { get; }
        string Description { get; }
    }

    public class TradeLicType : Component, ILicenseType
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
    /// A fee library type applied to a trade license type (CDR_TRADELICENSE.FEETYPE).
    /// </summary>
    public interface IFeeType : IComponent
    {
        Welririx.CDR.IFeeType FeeLibraryType { get; }
        ILicenseType LicenseType { get; }
    }

    /// <summary>
    /// Fee types of CDR_TRADELICENSE.FEETYPE; FeeLibraryType limits Load to one fee library type.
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
