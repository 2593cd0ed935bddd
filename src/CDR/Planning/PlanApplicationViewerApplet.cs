namespace Welririx.CDR.Planning
{
    /// <summary>The viewer of a planning application.</summary>
    public class PlanApplicationViewerApplet : FamilyApplicationViewerApplet
    {
        protected override CDRProductFamily Family
        {
            get { return CDRProductFamily.Planning; }
        }
    }

    /// <summary>Pays fees of a planning application.</summary>
    public class PlanFeePayApplet : FamilyFeePayApplet
    {
        protected override CDRProductFamily Family
        {
            get { return CDRProductFamily.Planning; }
        }
    }
}
