using Welririx.Core;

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
        public Result OnChangeApplicants()
        {
            return CallChildApplet("Welririx.CDR.Building.BldgChangeApplicantsApplet", OnApplicationReload, InfoKey);
        }

        /// <summary>The Change Site button; the viewer shows the new site when it closes.</summary>
        public Result OnChangeSite()
        {
            return CallChildApplet("Welririx.CDR.Building.BldgChangeSiteApplet", OnApplicationReload, InfoKey);
        }

        /// <summary>The Clone button: the process manager, to clone the application.</summary>
        public Result OnCloneApplication()
        {
            return CallChildApplet("Welririx.CDR.Building.BldgProcessManagerApplet", null, InfoKey, "Clone");
        }

        /// <summary>The Inspections button: the inspection schedule of the application.</summary>
        public Result OnScheduleInspections()
        {
            return CallChildApplet("Welririx.CDR.Building.BldgInspectionScheduleApplet", null, InfoKey);
        }

        /// <summary>The Add to Group button: adds applications of this one's type to a group.</summary>
        public Result OnAddApplicationGroup()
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
