namespace Welririx.CDR.CodeEnforcement
{
    /// <summary>The viewer of a code enforcement application.</summary>
    public class CaseViewerApplet : FamilyApplicationViewerApplet
    {
        protected override CDRProductFamily Family
        {
            get { return CDRProductFamily.CodeEnforcement; }
        }
    }

    /// <summary>Pays fees of a code enforcement application.</summary>
    public class CaseFeePayApplet : FamilyFeePayApplet
    {
        protected override CDRProductFamily Family
        {
            get { return CDRProductFamily.CodeEnforcement; }
        }
    }
}
