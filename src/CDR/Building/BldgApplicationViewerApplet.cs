namespace Welririx.CDR.Building
{
    /// <summary>The viewer of a building application.</summary>
    public class BldgApplicationViewerApplet : FamilyApplicationViewerApplet
    {
        protected override CDRProductFamily Family
        {
            get { return CDRProductFamily.Building; }
        }

        /// <summary>Opens the change of the application's applicants; the viewer reloads when it closes.</summary>
        public Welririx.Core.Result OnChangeApplicants()
        {
            return CallChildApplet("Welririx.CDR.Building.BldgChangeApplicantsApplet", OnApplicationReload, InfoKey);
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
