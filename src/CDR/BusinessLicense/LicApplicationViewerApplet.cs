namespace Welririx.CDR.BusinessLicense
{
    /// <summary>The viewer of a business license application.</summary>
    public class LicApplicationViewerApplet : FamilyApplicationViewerApplet
    {
        protected override CDRProductFamily Family
        {
            get { return CDRProductFamily.BusinessLicense; }
        }
    }

    /// <summary>Pays fees of a business license application.</summary>
    public class LicenseFeePayApplet : FamilyFeePayApplet
    {
        protected override CDRProductFamily Family
        {
            get { return CDRProductFamily.BusinessLicense; }
        }
    }
}
