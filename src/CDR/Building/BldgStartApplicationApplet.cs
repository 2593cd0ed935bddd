using Welririx.Core;
using Welririx.Core.Business;
using Welririx.UI.Web.Controls;

namespace Welririx.CDR.Building
{
    /// <summary>
    /// Starts a building application: its type, a description and its applicants, each added
    /// through the contact control and one of them ticked primary. Create stores the application
    /// with its applicants and opens its viewer.
    /// </summary>
    public class BldgStartApplicationApplet : CDRStartApplicationAppletBase
    {
        private const string m_ContactControl = "Welririx.Resources.ContactControlApplet";
        private const string m_COMPID_APPLICANT = "Applicant";

        protected override string PageUrl
        {
            get { return "~/CDR/Building/BldgStartApplication.aspx"; }
        }

        public override Result InitView()
        {
            MainComponent = "Application";
            PrimaryApplicantId = "PrimaryApplicant";
            ApplicantsGrid = "gApplicants";
            return base.InitView() + NewApplication();
        }

        /// <summary>A new application of today with no applicants, and a new applicant shown.</summary>
        private Result NewApplication(params object[] unused)
        {
            var application = NewComponent<BuildingApplication>();
            application.SetProperty("ApplicationDate", ServerApplication.GetDateToday());
            CompList.Add(MainComponent, application);
            return ReloadApplicants() + NewApplicant();
        }

        /// <summary>The building application types, after an empty choice.</summary>
        protected override Result InitialLoad()
        {
            var types = new ComponentCollection<BldgApplType>(CurrentUser);
            Result result = base.InitialLoad() + types.Load();
            AddedItems("ddbApplicationType").Add(new[] { "", "", "" });
            foreach (BldgApplType type in types)
                AddedItems("ddbApplicationType").Add(new[] { "", type.PrimaryKey.ToString(), type.ApplicationType + " " + type.Description });
            return result;
        }

        /// <summary>The responsible account holder is set only behind the "CDR Billing" licence; without it, it never changes.</summary>
        protected override Result HasResponsibleAccountHolderChanged(ref bool hasRespAccountHolderChanged)
        {
            hasRespAccountHolderChanged = false;
            return Result.Success;
        }

        /// <summary>A new applicant, shown empty in the contact control.</summary>
        private Result NewApplicant()
        {
            CompList.Add(m_COMPID_APPLICANT, NewComponent<Applicant>());
            return AddChildAppletEx(null, m_ContactControl, "uccContact", m_COMPID_APPLICANT + ".Contact");
        }

        /// <summary>Adds the applicant shown to the grid once the contact control has stored its contact.</summary>
        public Result OnAddApplicant()
        {
            Result result = ValidateChildApplets();
            if (!result.IsSuccess)
                return result;
            result = SetComponentProperty(m_COMPID_APPLICANT + ".Contact", GetDelegateProperty(FindChild(m_ContactControl), "PrimaryKey"));
            var application = CompList.GetById<ICommonApplication>(MainComponent);
            var applicant = CompList.GetById<ICommonApplicant>(m_COMPID_APPLICANT);
            // One primary applicant: a later tick moves it.
            if (applicant.IsPrimary)
                foreach (ICommonApplicant other in application.ContactLinks)
                    other.IsPrimary = false;
            result += application.AddContactLink(applicant, false);
            return result + ReloadApplicants() + NewApplicant();
        }

        public Result OnDeleteApplicant()
        {
            return DeleteApplicant(CompList.GetById<ICommonApplication>(MainComponent).ContactLinks, ApplicantsGrid);
        }

        /// <summary>
        /// Stores the application with its applicants and opens its viewer; once the viewer closes,
        /// a new application is started. Without a type or a primary applicant it is refused.
        /// </summary>
        public Result OnCreate()
        {
            var application = CompList.GetById<BuildingApplication>(MainComponent);
            ICommonApplicant primary = null;
            if (application.ApplicationType.PrimaryKey == null)
                return new Result(-1L, ResultSeverity.Error, LoadLocalString("BldgStartApplication_NoType"));
            if (application.GetPrimaryApplicant(ref primary).IsNoDataFound)
                return new Result(-1L, ResultSeverity.Error, LoadLocalString("BldgStartApplication_NoPrimaryApplicant"));
            CompList.Add(PrimaryApplicantId, primary);
            Result result = ResetAccountHolder(application, PrimaryApplicantId) + application.Add();
            if (!result.IsSuccess)
                return result;
            return CallChildApplet("Welririx.CDR.Building.BldgApplicationViewerApplet", NewApplication, application.BuildingApplicationKey, false);
        }
    }
}
