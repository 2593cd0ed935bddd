using Welririx.Core.Business;

namespace Welririx.CDR.Use
{
    /// <summary>
    /// A use application type (CDR_USE.USEAPPLTYPE);
    /// its name leads the access path "CDR/Use/Application Types/{name}".
    /// </summary>
    public interface IApplicationType : IComponent
    {
        string ApplicationType { get; }
        string Description { get; }
    }

    public class UseApplType : Component, IApplicationType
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
    /// A fee library type applied to a use application type (CDR_USE.FEETYPE).
    /// </summary>
    public interface IFeeType : IComponent
    {
        Welririx.CDR.IFeeType FeeLibraryType { get; }
        IApplicationType ApplicationType { get; }
    }

    /// <summary>
    /// Fee types of CDR_USE.FEETYPE; FeeLibraryType limits Load to one fee library type.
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
