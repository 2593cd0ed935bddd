using Welririx.Core;
using Welririx.Core.Business;

namespace Welririx.CDR
{
    /// <summary>Who holds the account of an application's bills.</summary>
    public enum CDRRespAccountHolder
    {
        None = 0,
        App = 1
    }

    /// <summary>An applicant of an application.</summary>
    public interface ICommonApplicant : IComponent
    {
    }

    /// <summary>What every family's application offers.</summary>
    public interface ICommonApplication : IComponent
    {
        Result GetPrimaryApplicant(ref ICommonApplicant applicant);
    }

    /// <summary>What every family's application type offers.</summary>
    public interface ICommonApplicationType : IComponent
    {
        CDRRespAccountHolder RespAccountHolder { get; }
    }

    /// <summary>
    /// Settings of the primary applicant and the responsible account holder when applications are
    /// added with billing.
    /// </summary>
    public static class CDRUtils
    {
        /// <summary>The primary-applicant box shows, ticked, when the applicant holds the account.</summary>
        public static Result GetBulkAddPrimaryApplicantSettings(CDRRespAccountHolder holder, ref bool isVisible, ref bool isChecked)
        {
            isVisible = holder == CDRRespAccountHolder.App;
            isChecked = isVisible;
            return Result.Success;
        }

        /// <summary>The ticked primary applicant also holds the account when the type says the applicant does.</summary>
        public static Result GetPrimaryAndResponsibleAccountHolderSettings(ICommonApplicationType type, bool isPrimaryApplicantChecked,
            ref bool isPrimaryApplicant, ref bool isResponsibleAccountHolder)
        {
            isPrimaryApplicant = isPrimaryApplicantChecked;
            isResponsibleAccountHolder = isPrimaryApplicantChecked && type.RespAccountHolder == CDRRespAccountHolder.App;
            return Result.Success;
        }
    }
}
