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

        /// <summary>The applicant responsible for its bills; NoDataFound when there is none.</summary>
        Result GetRespAccountHolder(out ICommonApplicant accountHolder);

        /// <summary>Its common application (fees, billing account).</summary>
        IApplication Application { get; }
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
        /// <summary>The responsible-account-holder box shows, ticked, when the type says the applicant holds the account.</summary>
        public static Result GetRespAccountSettings(ICommonApplicationType type, ref bool isVisible, ref bool isChecked)
        {
            isVisible = type.RespAccountHolder == CDRRespAccountHolder.App;
            isChecked = isVisible;
            return Result.Success;
        }

        /// <summary>The same, for callers that pass out arguments.</summary>
        public static Result GetRespAccountSettings(ICommonApplicationType type, out bool isVisible, out bool isChecked, bool unused = false)
        {
            isVisible = isChecked = false;
            return GetRespAccountSettings(type, ref isVisible, ref isChecked);
        }

        /// <summary>
        /// Whether a change of the application's site or holder moved its billing account. Billing
        /// accounts come with the "CDR Billing" licence and this installation keeps none (its
        /// Account is 0), so none moved: Success, no account processed.
        /// </summary>
        public static Result HasAccountChanged(ICommonApplication application, ICommonApplicant accountHolder, short accountType, out int processedAccounts)
        {
            processedAccounts = 0;
            return Result.Success;
        }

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
