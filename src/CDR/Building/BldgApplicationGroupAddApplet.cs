using System;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Resources;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;

namespace Welririx.CDR.Building
{
    /// <summary>
    /// Adds applications to a Building application group from a building application: each new
    /// application has the source's type, the details the base copies from the source's (none when
    /// it has none) and the source's primary applicant; the applicant window picks another of its
    /// applicants. The group is picked in the application groups popup; the
    /// grid lists the group's applications, each opening in its viewer.
    /// </summary>
    public class BldgApplicationGroupAddApplet : BaseApplicationGroupAddApplet
    {
        private const string m_COMPID_SOURCE = "Source";
        private const string m_COMPID_SOURCEDETAILS = "SourceDetails";
        private const string m_COMPID_APPLICANT = "PrimaryApplicant";
        private const string m_COMPID_GROUP = "Group";
        private const string m_COMPID_GROUPAPPLICATIONS = "GroupApplications";

        protected override string PageUrl
        {
            get { return PagePath + "/BldgApplicationGroupAdd.aspx"; }
        }

        /// <summary>Opens on the building application with the key, its details and its primary applicant.</summary>
        public Result InitView(int buildingApplicationKey)
        {
            var source = NewComponent<BuildingApplication>();
            source.BuildingApplicationKey = buildingApplicationKey;
            Result result = source.LoadByKey();
            if (!result.IsSuccess || result.IsNoDataFound)
                return Result.Fail("Building application " + buildingApplicationKey + " does not exist.");
            var details = NewComponent<ApplicationDetailCollection>();
            details.SetProperty("BuildingApplication", buildingApplicationKey);
            result = details.Load();
            ICommonApplicant primary = null;
            source.GetPrimaryApplicant(ref primary);
            IContact applicant = NewComponent<IContact>();
            applicant.ContactKey = primary == null ? 0 : primary.Contact.ContactKey;
            result += applicant.LoadByKey();
            CompList.Add(m_COMPID_SOURCE, source);
            CompList.Add(m_COMPID_SOURCEDETAILS, details);
            CompList.Add(m_COMPID_APPLICANT, applicant);
            CompList.Add(m_COMPID_GROUP, NewComponent<IApplicationGroup>());
            return result.IsSuccess ? OpenModalWindow(PageUrl, 760, 600, "Add Applications to a Group") : result;
        }

        /// <summary>The group button: the Building application groups popup.</summary>
        public Result OnPickGroup()
        {
            return CallChildApplet("Welririx.CDR.ApplicationGroupPopupApplet", new EventDelegate(OnGroupPicked), true, CDRProductFamily.Building);
        }

        /// <summary>Takes the group picked and lists its applications.</summary>
        public Result OnGroupPicked(params object[] values)
        {
            object key = PickedKey(values);
            if (key == null)
                return Result.Success;
            var group = (IApplicationGroup)CompList.GetByID(m_COMPID_GROUP);
            group.ApplicationGroupKey = Convert.ToInt32(key);
            return group.LoadByKey() + LoadGroupApplications();
        }

        /// <summary>The applicant button: the source's applicants, to pick the primary applicant of the new applications.</summary>
        public Result OnEditApplicant()
        {
            int key = ((IFamilyApplication)CompList.GetByID(m_COMPID_SOURCE)).Application.ApplicationKey;
            Result result = CallChildApplet("Welririx.CDR.PlanCopyApplicantPopupApplet", new EventDelegate(OnApplicantPicked), key);
            return result.IsSuccess ? ChildDelegates[ChildDelegates.Count - 1].Applet.SetViewTabTitle(GetEditApplicantWindowTitle()) : result;
        }

        /// <summary>Takes the contact picked as the primary applicant.</summary>
        public Result OnApplicantPicked(params object[] values)
        {
            object key = PickedKey(values);
            if (key == null)
                return Result.Success;
            var applicant = (IContact)CompList.GetByID(m_COMPID_APPLICANT);
            applicant.ContactKey = Convert.ToInt32(key);
            return applicant.LoadByKey();
        }

        /// <summary>The Add button: adds the number of applications asked for to the group picked.</summary>
        public override Result OnCreateApplicationGroup()
        {
            var group = (IApplicationGroup)CompList.GetByID(m_COMPID_GROUP);
            int count = GetControlValue<int>("ebCount");
            if (group.ApplicationGroupKey <= 1 || count <= 0)
                return OpenMessageBox(LoadLocalString("GroupAddNeedsGroupAndCount"));
            Result result = Result.Success;
            for (int i = 0; i < count && result.IsSuccess; i++)
                result = AddApplication(group.ApplicationGroupKey);
            return result + LoadGroupApplications();
        }

        /// <summary>
        /// Adds one application of the source's type to the group, with its common application, the
        /// source's details and primary applicant. The details whose type the start screen does not
        /// show come blank with the application and take the source's data (CopyDetails); the
        /// others are new details (CopyStartDetails).
        /// </summary>
        private Result AddApplication(int groupKey)
        {
            var source = (BuildingApplication)CompList.GetByID(m_COMPID_SOURCE);
            var application = NewComponent<BuildingApplication>();
            application.SetProperty("ApplicationType", source.ApplicationType.PrimaryKey);
            application.SetProperty("ApplicationGroup", groupKey);
            application.SetProperty("ApplicationDate", ServerApplication.GetDateToday());
            var contact = (IContact)CompList.GetByID(m_COMPID_APPLICANT);
            if (contact.ContactKey > 1)
            {
                var applicant = new Applicant { UserInfo = CurrentUser, IsPrimary = true };
                applicant.SetProperty("Contact", contact.ContactKey);
                application.AddContactLink(applicant, false);
            }
            // Stores the application with its common application and its primary applicant.
            Result result = application.Add();
            if (!result.IsSuccess)
                return result;
            string number = source.ApplicationNumber;
            application.ApplicationNumber = number.Substring(0, number.LastIndexOf('-') + 1) + application.BuildingApplicationKey.ToString("0000");
            result = application.Update();
            var sourceDetails = (IComponentCollection)CompList.GetByID(m_COMPID_SOURCEDETAILS);
            if (result.IsSuccess && sourceDetails.Count > 0)
            {
                var details = NewComponent<ApplicationDetailCollection>();
                details.Parent = application;
                foreach (IComponent detail in sourceDetails)
                    if (!detail.GetProperty<bool>("ApplicationDetailType.IsShownInStartApplication"))
                    {
                        IComponent blank = ServerApplication.NewComponent(typeof(ApplicationDetail).FullName, application, CurrentUser);
                        blank.SetProperty("ApplicationDetailType", detail.GetProperty("ApplicationDetailType"));
                        result += details.Add(blank);
                    }
                result += CopyStartDetails<ApplicationDetailTypeCollection>(details, sourceDetails, true);
                result += CopyDetails(details, sourceDetails);
            }
            return result;
        }

        /// <summary>Lists the applications of the group picked.</summary>
        private Result LoadGroupApplications()
        {
            var applications = new ComponentCollection<BuildingApplication>(CurrentUser);
            applications.SetProperty("ApplicationGroup", ((IApplicationGroup)CompList.GetByID(m_COMPID_GROUP)).ApplicationGroupKey);
            CompList.Add(m_COMPID_GROUPAPPLICATIONS, applications);
            return applications.Load();
        }

        /// <summary>The grid's select: opens the application in its viewer.</summary>
        public Result OnOpenApplication()
        {
            object key = PickedKey(GetControlValue("gApplications"));
            if (key == null)
                return Result.Success;
            return CallChildApplet(FamilyApplicationViewerApplet.ViewerMoniker(CDRProductFamily.Building), null, Convert.ToInt32(key), false);
        }

        /// <summary>The key of the row selected in the grid state a popup hands back (or a grid holds); null when none.</summary>
        private static object PickedKey(params object[] values)
        {
            GridState grid = values.Length > 0 ? values[0] as GridState : null;
            return grid == null ? null : grid.SelectedKey;
        }
    }
}
