using CDRCommonApplet;
using Welririx.Core;

namespace Welririx.CDR.Building
{
    /// <summary>
    /// Processes a building application: shows it with its type and applicants. Opened with the
    /// action "Clone", its Clone button stores a copy with the applicants under a new number and
    /// opens the copy's viewer. The rest the base does is behind the "CDR Billing" licence.
    /// </summary>
    public class BldgProcessManagerApplet : CDRProcessManagerAppletBase
    {
        protected override string PageUrl
        {
            get { return PagePath + "/BldgProcessManager.aspx"; }
        }

        /// <summary>Opens on the building application with the key, for the action ("Clone", or "" to show it).</summary>
        public Result InitView(int buildingApplicationKey, string action)
        {
            var application = (BuildingApplication)NewComponent("Welririx.CDR.Building.BuildingApplication");
            application.BuildingApplicationKey = buildingApplicationKey;
            Result result = application.LoadByKey();
            if (!result.IsSuccess || result.IsNoDataFound)
                return new Result(-1L, ResultSeverity.Error, LoadLocalString("ComponentIsNull"));
            SaveStateValue("Action", action);
            CompList.Add("Application", application);
            CompList.Add("Applicants", application.ContactLinks);
            return OpenModalWindow(PageUrl, 700, 420, "Process Application");
        }

        protected override Result InitialLoad()
        {
            return base.InitialLoad() + SetControlAttribute("btnClone", "IsVisible", IsCloningApplication);
        }

        /// <summary>The Clone button: stores the copy and opens it in its own viewer.</summary>
        public Result OnClone()
        {
            BuildingApplication copy;
            Result result = ((BuildingApplication)CompList.GetByID("Application")).Clone(out copy);
            if (!result.IsSuccess)
                return new Result(AppletResultCodes.FAILEDApplicationTypeCloning, ResultSeverity.Error, result.Description);
            return CallChildApplet(FamilyApplicationViewerApplet.ViewerMoniker(CDRProductFamily.Building), null, copy.BuildingApplicationKey, false);
        }
    }
}
