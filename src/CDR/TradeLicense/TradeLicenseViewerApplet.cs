namespace Welririx.CDR.TradeLicense
{
    /// <summary>The viewer of a trade license application.</summary>
    public class TradeLicenseViewerApplet : FamilyApplicationViewerApplet
    {
        protected override CDRProductFamily Family
        {
            get { return CDRProductFamily.TradeLicense; }
        }
    }

    /// <summary>Pays fees of a trade license application.</summary>
    public class TradeFeePayApplet : FamilyFeePayApplet
    {
        protected override CDRProductFamily Family
        {
            get { return CDRProductFamily.TradeLicense; }
        }
    }
}
