namespace Welririx.CDR.Use
{
    /// <summary>The viewer of an use application.</summary>
    public class UseApplicationViewerApplet : FamilyApplicationViewerApplet
    {
        protected override CDRProductFamily Family
        {
            get { return CDRProductFamily.Use; }
        }
    }

    /// <summary>Pays fees of an use application.</summary>
    public class UseFeePayApplet : FamilyFeePayApplet
    {
        protected override CDRProductFamily Family
        {
            get { return CDRProductFamily.Use; }
        }
    }
}
