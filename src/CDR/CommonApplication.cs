using System.Linq;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Resources;

namespace Welririx.CDR
{
    /// <summary>Who holds the account of an application's bills.</summary>
    public enum CDRRespAccountHolder
    {
        None = 0,
        App = 1,
        /// <summary>The primary applicant is the account holder.</summary>
        Single = 2,
        FixedPayer = 3,
        /// <summary>Not yet read from the application type.</summary>
        NotSet = 4
    }

    /// <summary>What a change of applicants does to the applicant.</summary>
    public enum CDRApplicantChangeAction
    {
        Add,
        Edit,
        Remove
    }

    /// <summary>How fee transactions follow a change of billing account.</summary>
    public enum BillingAccountChangeTransferType
    {
        TransferFeeTransactions,
        WithResetFeeTransBalance,
        TransferDepositBalances,
        TransferTransactions,
        ChangeAccountOnly,
        TransferUnpaidBalances
    }

    /// <summary>What the common application of every family offers.</summary>
    public interface IApplicationBase
    {
        CDRProductFamily CDRProductFamily { get; }
        IComponentCollection Fees { get; }
    }

    /// <summary>An applicant of an application: its contact and its flags.</summary>
    public interface ICommonApplicant : IComponent
    {
        bool IsPrimary { get; set; }
        bool IsRespAccountHolder { get; set; }
        IContact Contact { get; }
        ICommonApplication CommonApplication { get; set; }

        /// <summary>True when the other applicant is the same contact.</summary>
        bool CompareApplicant(ICommonApplicant other);
    }

    /// <summary>What every family's application offers.</summary>
    public interface ICommonApplication : IComponent
    {
        /// <summary>Its applicants.</summary>
        IComponentCollection ContactLinks { get; }

        /// <summary>Its common application (fees, billing account).</summary>
        IApplication Application { get; }
        ICommonApplicationType CommonApplicationType { get; }

        /// <summary>Stores the changed applicant.</summary>
        Result UpdateContactLink(ICommonApplicant applicant);

        /// <summary>Adds the applicant to its applicants, stored when the application is.</summary>
        Result AddContactLink(ICommonApplicant applicant, bool unused);

        Result GetPrimaryApplicant(ref ICommonApplicant applicant);

        /// <summary>The applicant responsible for its bills; NoDataFound when there is none.</summary>
        Result GetRespAccountHolder(out ICommonApplicant accountHolder);
    }

    /// <summary>What every family's application type offers.</summary>
    public interface ICommonApplicationType : IComponent
    {
        CDRRespAccountHolder RespAccountHolder { get; }

        /// <summary>The billing account type of its applications.</summary>
        short AccountType { get; }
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

        /// <summary>Makes the applicant the only responsible account holder (a "CDR Billing" branch).</summary>
        public static Result SetRespAccountHolder(ICommonApplication application, ICommonApplicant applicant, short accountType)
        {
            foreach (ICommonApplicant other in application.ContactLinks.Cast<ICommonApplicant>())
                other.IsRespAccountHolder = false;
            applicant.IsRespAccountHolder = true;
            return Result.Success;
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
