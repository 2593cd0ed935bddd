using Welririx.Core.Business;

namespace Welririx.CDR.Building
{
    /// <summary>
    /// A building application type (CDR_BUILDING.BLDGAPPLTYPE);
    /// its name leads the access path "CDR/Building/Application Types/{name}".
    /// </summary>
    public interface IApplicationType : IComponent
    {
        string ApplicationType { get; }
        string Description { get; }
    }

    public partial class BldgApplType : Component, IApplicationType
    {
        public string ApplicationType
        {
            get { return Get<string>("ApplicationType") ?? ""; }
        }

        public string Description
        {
            get { return Get<string>("Description") ?? ""; }
        }
    }

    /// <summary>
    /// A fee library type applied to a building application type (CDR_BUILDING.FEETYPE).
    /// </summary>
    public interface IFeeType : IComponent
    {
        Welririx.CDR.IFeeType FeeLibraryType { get; }
        IApplicationType ApplicationType { get; }
    }

    /// <summary>
    /// Fee types of CDR_BUILDING.FEETYPE; FeeLibraryType limits Load to one fee library type.
    /// </summary>
    public interface IFeeTypeCollection : IComponentCollection
    {
        int FeeLibraryType { set; }
    }

    public class FeeType : FamilyFeeType, IFeeType
    {
        public IApplicationType ApplicationType
        {
            get { return GetRef<IApplicationType>("ApplicationType"); }
        }
    }

    public class FeeTypeCollection : FamilyFeeTypeCollection<FeeType>, IFeeTypeCollection
    {
    }
}
