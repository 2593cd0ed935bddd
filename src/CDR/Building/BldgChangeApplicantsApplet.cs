using System;
using System.Linq;
using Welririx.Core;
using Welririx.UI.Web.Controls;

namespace Welririx.CDR.Building
{
    /// <summary>
    /// Changes the applicants of a building application: adds and edits them through the contact
    /// control, deletes them, keeps one primary applicant and asks on the check page before the
    /// primary applicant changes.
    /// </summary>
    public class BldgChangeApplicantsApplet : CDRChangeApplicantsAppletBase
    {
        protected override string PageUrl
        {
            get { return "~/CDR/Building/BldgChangeApplicants.aspx"; }
        }

        public Result InitView(int buildingApplicationKey)
        {
            _ChangeApplicantURL = "~/CDR/ChangeApplicantCheck.aspx";
            ApplicationComponentId = "Application";
            ApplicantComponentId = "Applicant";
            var application = NewComponent<BuildingApplication>();
            application.BuildingApplicationKey = buildingApplicationKey;
            CompList.Add(ApplicationComponentId, application);
            return application.LoadByKey() + OnEditApplicant(null) + OpenModalWindow(PageUrl, 700, 560, "Change Applicants");
        }

        /// <summary>Shows the applicant of the key in the contact control; without a key, a new applicant.</summary>
        public Result OnEditApplicant(object key)
        {
            var applicant = NewComponent<Applicant>();
            Result result = applicant.SetProperty("ApplicantKey", key ?? 0) + (key == null ? Result.Success : applicant.LoadByKey());
            applicant.CommonApplication = CompList.GetById<ICommonApplication>(ApplicationComponentId);
            CompList.Add(ApplicantComponentId, applicant);
            return result + AddChildAppletEx(null, ContactControlAppletMoniker, "uccContact", ApplicantComponentId + ".Contact");
        }

        /// <summary>
        /// Saves the applicant shown once the contact control has stored its contact; a new one must
        /// be a contact not yet on the application. Another primary applicant is asked about first.
        /// </summary>
        public Result OnSaveApplicant()
        {
            var application = CompList.GetById<ICommonApplication>(ApplicationComponentId);
            var applicant = CompList.GetById<ICommonApplicant>(ApplicantComponentId);
            Result result = ValidateContact();
            if (result.IsSuccess && Convert.ToInt32(applicant.PrimaryKey) <= 1)
                result = ValidateApplicant(application, applicant);
            if (!result.IsSuccess)
                return new Result(result.Code, ResultSeverity.Error, GetValidationMessage(application, result));
            ICommonApplicant primary = null;
            application.GetPrimaryApplicant(ref primary);
            if (applicant.IsPrimary && primary != null && !primary.CompareApplicant(applicant))
                return OpenModalWindow(_ChangeApplicantURL, 500, 200, GetConfirmApplicantChangeWindowTitle(2290983L));
            return Save();
        }

        /// <summary>Yes on the check page: the applicant becomes the primary one in place of the former.</summary>
        public override Result OnCheckApplicantOk()
        {
            Result result = CheckApplicantOkHandler();
            return result.IsSuccess ? Save() + CloseModalView() : result;
        }

        /// <summary>No on the check page: the applicant is saved, not primary; the primary applicant stays.</summary>
        public override Result OnCheckApplicantCancel()
        {
            return OnCheckApplicantCancel(CompList.GetById<ICommonApplicant>(ApplicantComponentId)) + Save();
        }

        /// <summary>Deletes the applicants ticked for deletion; the primary applicant is kept.</summary>
        public Result OnDeleteApplicant()
        {
            var application = CompList.GetById<ICommonApplication>(ApplicationComponentId);
            ICommonApplicant primary = null;
            application.GetPrimaryApplicant(ref primary);
            GridState grid = GetControlValContaining<GridState>("gApplicants");
            if (primary != null && grid.DeletedKeys.Cast<object>().Any(k => Convert.ToString(k) == Convert.ToString(primary.PrimaryKey)))
                return new Result(2290980L, ResultSeverity.Error, GetValidationMessage(application, new Result(2290980L, ResultSeverity.Error, "")));
            return DeleteApplicants(application.ContactLinks, "gApplicants");
        }

        /// <summary>Saves the applicant shown; a refused save reloads the applicants and tells why.</summary>
        private Result Save()
        {
            var application = CompList.GetById<ICommonApplication>(ApplicationComponentId);
            Result result = AddOrUpdateContactLinkInformation();
            if (result.IsSuccess)
                return result + OnEditApplicant(null);
            application.LoadByKey();
            return new Result(result.Code, ResultSeverity.Error, GetValidationMessage(application, result));
        }
    }
}
