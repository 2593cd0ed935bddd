namespace Welririx.CDR.Project
{
    /// <summary>The viewer of a project application.</summary>
    public class ProjApplicationViewerApplet : FamilyApplicationViewerApplet
    {
        protected override CDRProductFamily Family
        {
            get { return CDRProductFamily.Project; }
        }
    }

    /// <summary>Pays fees of a project application.</summary>
    public class ProjFeePayApplet : FamilyFeePayApplet
    {
        protected override CDRProductFamily Family
        {
            get { return CDRProductFamily.Project; }
        }
    }
}
