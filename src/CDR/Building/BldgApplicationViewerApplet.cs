namespace Welririx.CDR.Building
{
    /// <summary>The viewer of a building application.</summary>
    public class BldgApplicationViewerApplet : FamilyApplicationViewerApplet
    {
        protected override CDRProductFamily Family
        {
            get { return CDRProductFamily.Building; }
        }
    }

    /// <summary>Pays fees of a building application.</summary>
    public class BldgFeePayApplet : FamilyFeePayApplet
    {
        protected override CDRProductFamily Family
        {
            get { return CDRProductFamily.Building; }
        }
    }
}
