namespace Welririx.CDR.Building
{
    /// <summary>The viewer of a building application.</summary>
    public class BldgApplicationViewerApplet : FamilyApplicationViewerApplet
    {
        protected override CDRProductFamily Family
        {
            get { return CDRProductFamily.Building; }
        }

        /// <summary>The Add to Group button: adds applications of this one's type to a group.</summary>
        public Welririx.Core.Result OnAddApplicationGroup()
        {
            return CallChildApplet("Welririx.CDR.Building.BldgApplicationGroupAddApplet", null, System.Convert.ToInt32(InfoKey));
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
