using Welririx.Core.Business;

namespace Welririx.CDR.CodeEnforcement
{
    /// <summary>
    /// A code enforcement case type (CDR_CODEENFORCEMENT.CASETYPE);
    /// its name leads the access path "CDR/Code Enforcement/Case Types/{name}".
    /// </summary>
    public interface ICaseType : IComponent
    {
        string CaseType { get; }
        string Description { get; }
    }

    public class CaseType : Component, ICaseType
    {
        string ICaseType.CaseType
        {
            get { return Get<string>("CaseType") ?? ""; }
        }

        public string Description
        {
            get { return Get<string>("Description") ?? ""; }
        }
    }

    /// <summary>
    /// A fee library type applied to a code enforcement case type (CDR_CODEENFORCEMENT.FEETYPE).
    /// </summary>
    public interface IFeeType : IComponent
    {
        Welririx.CDR.IFeeType FeeLibraryType { get; }
        ICaseType CaseType { get; }
    }

    /// <summary>
    /// Fee types of CDR_CODEENFORCEMENT.FEETYPE; FeeLibraryType limits Load to one fee library type.
    /// </summary>
    public interface IFeeTypeCollection : IComponentCollection
    {
        int FeeLibraryType { set; }
    }

    public class FeeType : FamilyFeeType, IFeeType
    {
        public ICaseType CaseType
        {
            get { return GetRef<ICaseType>("CaseType"); }
        }
    }

    public class FeeTypeCollection : FamilyFeeTypeCollection<FeeType>, IFeeTypeCollection
    {
    }
}
