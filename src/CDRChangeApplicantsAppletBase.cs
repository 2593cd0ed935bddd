/*
 * Base for applets that add, edit, delete and re-flag the applicants linked to a CDR application,
 * and that route the outcome to follow-up modal views. The applet keeps its working values
 * (component ids, transfer type, responsible-account-holder mode, parent callback) in applet state
 * under string keys, and CleanUpStateSettings clears the same keys. Handlers look up the
 * application and applicant by the stored component ids in CompList, then change primary and
 * responsible-account-holder flags, save contact links inside a transaction, or set the billing
 * account. Each handler maps the Result severity or code to a CloseModalView rule and a localized
 * message. Most billing-related steps run only when the user has the "CDR Billing" server license.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.ConfigurationNew.Derived.CDR;
using Welririx.Resources;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;

namespace Welririx.CDR
{
  /// <summary>
  /// Derived applets supply the OK and Cancel handlers for the applicant check dialog and can
  /// override the virtual hooks, such as CheckBeforeAddOrUpdate and
  /// ChangeApplicantInfoForApplications, which return Success here.
  /// </summary>
  public abstract class CDRChangeApplicantsAppletBase : ChildVisualApplet
  {
    protected string _ChangeApplicantURL = "";

    protected CDRChangeApplicantsAppletBase()
    {
    }

    protected const string Applicant = "Applicant";
    protected const string SupervisorApproval = "SupervisorApproval";
    private const string ChangeAccountTransferTransaction = "ChangeAcctXferTrns";
    protected const string RespAccountHolderPropName = "RespAccountHolder";
    protected const string ContactControlAppletMoniker = "Welririx.Resources.ContactControlApplet";
    private const string ApplicationComponentCompListId = "ApplicationComponent";
    private const string ApplicantComponentCompListId = "ApplicantComponent";
    private const string ChangeRespAccountHolder = "ChangeRespAccountHolder";
    private const string ChangePrimaryApplicant = "ChangePrimaryApplicant";
    private const string RespAccountHolderFlagId = "RespAccountHolderFlagId";

    public abstract Result OnCheckApplicantOk();

    public abstract Result OnCheckApplicantCancel();

    /// <summary>
    /// Stored under the same state key string as the RespAccountHolderFlagId constant.
    /// SetDefaultValues resets it to NotSet, which lets SetRespAccountHolderCheckBoxProperties copy
    /// the application type's setting the first time it runs.
    /// </summary>
    protected CDRRespAccountHolder RespAccountHolder
    {
      get => this.GetStateValue<CDRRespAccountHolder>("RespAccountHolderFlagId");
      set => this.SaveStateValue("RespAccountHolderFlagId", value);
    }

    protected CDRApplicantChangeAction ApplicantChangeAction
    {
      get => this.GetStateValue<CDRApplicantChangeAction>(nameof (ApplicantChangeAction));
      set => this.SaveStateValue(nameof (ApplicantChangeAction), value);
    }

    /// <summary>
    /// Callback into the parent view. ApplicantEditSave invokes it directly, so it must be set
    /// before that method runs.
    /// </summary>
    protected EventDelegate SetParentValues
    {
      get => this.GetStateValue<EventDelegate>(nameof (SetParentValues));
      set => this.SaveStateValue(nameof (SetParentValues), value);
    }

    /// <summary>
    /// Holds the CompList id of the application component, not the component itself. Every handler
    /// below resolves the application through this id, so it must be set before any of them is
    /// called.
    /// </summary>
    protected string ApplicationComponentId
    {
      get => this.GetStateValue<string>("ApplicationComponent");
      set => this.SaveStateValue("ApplicationComponent", value);
    }

    /// <summary>
    /// CompList id of the applicant being edited; it is paired with ApplicationComponentId in every
    /// handler.
    /// </summary>
    protected string ApplicantComponentId
    {
      get => this.GetStateValue<string>("ApplicantComponent");
      set => this.SaveStateValue("ApplicantComponent", value);
    }

    /// <summary>
    /// Evaluated on each access, so each check asks CurrentUser again rather than caching the
    /// answer.
    /// </summary>
    protected bool HasCDRBillingLicense => this.CurrentUser.HasPurchasedServerLicense("CDR Billing");

    /// <summary>
    /// Set by the three transfer option handlers just before the approval window is opened.
    /// TransferRequiresApproval reads it later.
    /// </summary>
    protected BillingAccountChangeTransferType ChangeAccountTransferType
    {
      get => this.GetStateValue<BillingAccountChangeTransferType>("ChangeAcctXferTrns");
      set => this.SaveStateValue("ChangeAcctXferTrns", value);
    }

    public override Result InitView()
    {
      Result result = Result.Success;
      result = base.InitView();
      return result;
    }

    /// <summary>
    /// Clears each key used by the state-backed properties above, including the literal keys that
    /// match the private constants, and then lets the base class clear its own keys.
    /// </summary>
    protected override void CleanUpStateSettings()
    {
      this.ClearStateValue("SetParentValues");
      this.ClearStateValue(nameof (ApplicantChangeAction));
      this.ClearStateValue("ApplicationComponent");
      this.ClearStateValue("ApplicantComponent");
      this.ClearStateValue("ChangeAcctXferTrns");
      this.ClearStateValue("RespAccountHolderFlagId");
      base.CleanUpStateSettings();
    }

    /// <summary>
    /// Empties CompList, so any component ids still held in state no longer resolve until new
    /// components are added.
    /// </summary>
    protected override Result SetDefaultValues()
    {
      Result result = base.SetDefaultValues();
      if (this.CompList != null)
        this.CompList.Clear();
      this.RespAccountHolder = CDRRespAccountHolder.NotSet;
      return result;
    }

    protected override Result InitialLoad()
    {
      Result result = Result.Success;
      return result + base.InitialLoad();
    }

    /// <summary>
    /// Keeps at most one primary applicant and one responsible account holder: when the given
    /// applicant carries a flag, that flag is cleared on every other contact link, and
    /// CompareApplicant is used to skip the applicant itself. For example, if links A (primary) and
    /// B exist and B is marked primary, A.IsPrimary becomes false. This method always returns
    /// Success.
    /// </summary>
    protected virtual Result CheckOtherPrimaryAccountHolders(
      ICommonApplication application,
      ICommonApplicant applicant)
    {
      Result result = Result.Success;
      if (applicant.IsPrimary)
      {
        IEnumerable<ICommonApplicant> applicants = application.ContactLinks.Cast<ICommonApplicant>();
        foreach (ICommonApplicant commonApplicant in applicants.Where<ICommonApplicant>(x => x.IsPrimary && !x.CompareApplicant(applicant)))
          commonApplicant.IsPrimary = false;
      }
      if (applicant.IsRespAccountHolder)
      {
        IEnumerable<ICommonApplicant> applicants = application.ContactLinks.Cast<ICommonApplicant>();
        foreach (ICommonApplicant commonApplicant in applicants.Where<ICommonApplicant>(x => x.IsRespAccountHolder && !x.CompareApplicant(applicant)))
          commonApplicant.IsRespAccountHolder = false;
      }
      return result;
    }

    protected virtual Result CloseAndSave(string rule)
    {
      return this.CloseModalView(rule, true, false);
    }

    protected virtual Result CloseAndCancel() => this.CloseWindow();

    protected virtual Result ChangeAccount(Result res) => res;

    public virtual Result ChangeAccount() => Result.Success;

    public virtual void HandleUnpaidFees(string msg)
    {
      this.OpenMessageBox(msg, CmdShowMessageBox.MessageBoxType.Error);
    }

    protected virtual void HandleUnpaidFees(ICommonApplication application, Result res)
    {
      this.OpenMessageBox(this.GetValidationMessage(application, res), CmdShowMessageBox.MessageBoxType.Error);
    }

    /// <summary>
    /// Uses the visibility flag from CDRUtils.GetRespAccountSettings for the checkbox. If the
    /// control object is not found on the page, a client-side "visible" attribute is sent instead.
    /// Without an application type or the billing license, nothing changes and Success is returned.
    /// </summary>
    protected virtual Result SetRespAccountHolderCheckBoxProperties(
      ICommonApplicationType applicationType,
      string respAccountHolderCBCtrlId)
    {
      Result result = Result.Success;
      bool hide = false;
      bool addBuiltinAccountAsync = false;
      if (applicationType != null && this.HasCDRBillingLicense)
      {
        // The mode is taken from the application type only once, so a value already held in state
        // is kept on later calls.
        if (this.RespAccountHolder == CDRRespAccountHolder.NotSet)
          this.RespAccountHolder = applicationType.RespAccountHolder;
        result = CDRUtils.GetRespAccountSettings(applicationType, ref hide, ref addBuiltinAccountAsync);
        if (result.IsSuccess)
        {
          CheckBox control = this.FindControl<CheckBox>(this.GetDecoratedName(respAccountHolderCBCtrlId));
          if (control != null)
            control.IsVisible = hide;
          else
            result += this.SetControlAttribute(this.GetDecoratedName(respAccountHolderCBCtrlId), "visible", hide);
        }
      }
      return result;
    }

    /// <summary>
    /// Sets the grid column's HideAlways to the inverse of the flag from GetRespAccountSettings and
    /// sends a command so the client grid matches. The grid is refreshed even when the column id is
    /// not found.
    /// </summary>
    protected virtual Result ShowHideRespAccountHolderGridColumn(
      GridState gridState,
      ICommonApplicationType applicationType,
      string primaryApplicantGridColumnId,
      string respAcctHoldGridColumnId)
    {
      Result result = Result.Success;
      bool hide = false;
      bool addBuiltinAccountAsync = false;
      if (this.HasCDRBillingLicense && applicationType != null && gridState != null)
      {
        result = CDRUtils.GetRespAccountSettings(applicationType, ref hide, ref addBuiltinAccountAsync);
        if (result.IsSuccess)
        {
          GridColumn gridColumn = gridState.Columns[(object) gridState.GetColumnIndex(respAcctHoldGridColumnId, false)];
          if (gridColumn != null)
          {
            gridColumn.HideAlways = !hide;
            this.Page.AddCommand(new CmdChangeGridColumnVisibility(this.GetDecoratedName(gridState.ID), gridColumn.ID, gridColumn.HideAlways));
          }
          gridState.Refresh(true);
        }
      }
      return result;
    }

    /// <summary>
    /// Runs only when a ContactControlApplet child exists. Its PrimaryKey is first copied into the
    /// bound component property. A contact key above 1 marks an existing record, matching the keys
    /// MakeKey assigns. In "Single" change mode a failed CheckBeforeAddOrUpdate stores Finish=false
    /// and closes with OnApplicantInfoSave. Any other mode goes through
    /// ChangeApplicantInfoForApplications.
    /// </summary>
    protected virtual Result CheckContinue(IContact contact)
    {
      Result result = Result.Success;
      if (this.ChildDelegates.Count > 0)
      {
        VisualDelegate visualDelegate = this.FindChild("Welririx.Resources.ContactControlApplet");
        if (visualDelegate != null && visualDelegate.Moniker.CompareTo("Welririx.Resources.ContactControlApplet") == 0)
        {
          if (visualDelegate.Bind != null && visualDelegate.Bind.Length > 0)
            this.SetComponentProperty(visualDelegate.Bind, this.GetDelegateProperty(visualDelegate, "PrimaryKey"));
          if (contact.ContactKey > 1)
          {
            string changeMode = (string) this.GetStateValue("ChangeMode");
            if (changeMode != null && changeMode.CompareTo("Single") == 0)
            {
              result = this.CheckBeforeAddOrUpdate();
              if (!result.IsSuccess)
              {
                this.SaveStateValue("Finish", false);
                result = this.CloseModalView("OnApplicantInfoSave", false, false);
              }
            }
            else
              result = this.ChangeApplicantInfoForApplications();
          }
        }
      }
      return result;
    }

    /// <summary>
    /// Maps only the two codes used for the unpaid-fees and deposit-balance messages. Any other
    /// code gives an empty string. Messages are looked up against the base type of the running
    /// class.
    /// </summary>
    protected virtual string BeforeAddUpdateConditionFailureMsg(Result result)
    {
      string message = string.Empty;
      if (result.Code == 2290998L)
        message = this.LoadLocalString("CannotChangeAcctUnpaidFeesMsg", this.GetType().BaseType);
      else if (result.Code == 2290997L)
        message = this.LoadLocalString("CannotChangeAcctDepositBalanceMsg", this.GetType().BaseType);
      return message;
    }

    /// <summary>
    /// Validates only the first ContactControlApplet child, because of the break. The child's key
    /// is copied into the bound property only when its OnValidate neither failed nor returned a
    /// warning, so a warning leaves the binding untouched.
    /// </summary>
    protected virtual Result ValidateContact()
    {
      Result result = Result.Success;
      if (this.ChildDelegates.Count > 0)
      {
        foreach (VisualDelegate childDelegate in this.ChildDelegates)
        {
          if (childDelegate != null && childDelegate.Moniker.CompareTo("Welririx.Resources.ContactControlApplet") == 0)
          {
            result = VisualApplet.CallEventProc(childDelegate.AppletID, childDelegate.Moniker, "OnValidate", this.VContext.Data, null, this.VContext.Page, null);
            if (!result.HasFailed && result.Severity != ResultSeverity.Warning && childDelegate.Bind != null && childDelegate.Bind.Length > 0)
              this.SetComponentProperty(childDelegate.Bind, this.GetDelegateProperty(childDelegate, "PrimaryKey"));
            break;
          }
        }
      }
      return result;
    }

    /// <summary>
    /// Turns a Result code into user text. Some codes come from local strings keyed by the base
    /// type and others from the resource file of the base type's namespace. For the
    /// responsible-to-non-responsible code, a noun for the product family is formatted into the
    /// message. Codes not listed fall back to res.Message.
    /// </summary>
    protected string GetValidationMessage(ICommonApplication application, Result res)
    {
      string validationMessage = string.Empty;
      switch (res.Code)
      {
        case 2029L:
          validationMessage = this.LoadLocalString("ApplicantExpired", this.GetType().BaseType);
          break;
        case 2290970L:
          validationMessage = this.LoadLocalString("CannotChangeAcctPartialPaidFeesMsg", this.GetType().BaseType);
          break;
        case 2290972L:
          this.LoadStringFromResourceFile(ref validationMessage, "APPLICANTAccountChangeSetupError", this.GetType().BaseType.Namespace);
          break;
        case 2290976L:
          validationMessage = this.LoadLocalString("MsgDuplicateApplicant", this.GetType().BaseType);
          break;
        case 2290977L:
          this.LoadStringFromResourceFile(ref validationMessage, "CannotUpdateResponsibleToNonResponsibleAccountHolder", this.GetType().BaseType.Namespace);
          validationMessage = this.ReplaceTokenInMessage(((IApplicationBase) application.Application).CDRProductFamily, validationMessage);
          break;
        case 2290978L:
          this.LoadStringFromResourceFile(ref validationMessage, "CannotUpdatePrimaryToNonPrimaryApplicant", this.GetType().BaseType.Namespace);
          break;
        case 2290979L:
          this.LoadStringFromResourceFile(ref validationMessage, "CannotDeleteRespAccountHolder", this.GetType().BaseType.Namespace);
          break;
        case 2290980L:
          this.LoadStringFromResourceFile(ref validationMessage, "CannotDeletePrimaryApplicant", this.GetType().BaseType.Namespace);
          break;
        case 2290989L:
          validationMessage = this.LoadLocalString("ACCOUNTIdentityValFailed", this.GetType().BaseType);
          break;
        case 2290990L:
          validationMessage = this.LoadLocalString("ACCOUNTLocValFailed", this.GetType().BaseType);
          break;
        case 2290991L:
          validationMessage = this.LoadLocalString("ACCOUNTAutoValFailed", this.GetType().BaseType);
          break;
        case 2290997L:
          this.LoadStringFromResourceFile(ref validationMessage, "CannotChangeAcctDepositBalanceMsg", this.GetType().BaseType.Namespace);
          break;
        case 2290998L:
          this.LoadStringFromResourceFile(ref validationMessage, "CannotChangeAcctUnpaidFeesMsg", this.GetType().BaseType.Namespace);
          break;
        default:
          validationMessage = res.Message;
          break;
      }
      return validationMessage;
    }

    /// <summary>
    /// Saves the applicant's link inside a transaction named "Update CDR Application". Other links
    /// lose conflicting flags first, and an existing link (key above 1) is removed and the
    /// collection updated before the link is written back. A new applicant is tied to the reloaded
    /// application and added. If any step after BeginTransaction fails, the transaction is rolled
    /// back and both results are combined. A failed BeginTransaction is returned as it is.
    /// </summary>
    protected virtual Result AddOrUpdateContactLinkInformation()
    {
      Result result = Result.Success;
      ICommonApplication application = this.CompList.GetById<ICommonApplication>(this.ApplicationComponentId);
      ICommonApplicant applicant = this.CompList.GetById<ICommonApplicant>(this.ApplicantComponentId);
      if (applicant != null && application != null)
      {
        result = application.BeginTransaction("Update CDR Application");
        if (result.IsSuccess)
        {
          result = this.CheckOtherPrimaryAccountHolders(application, applicant);
          if (result.IsSuccess)
          {
            if ((int) applicant.PrimaryKey > 1)
              result = application.ContactLinks.RemoveByKey(applicant.PrimaryKey);
            if (result.IsSuccess)
              result = ((IComponent) application.ContactLinks).Update();
          }
          if (result.IsSuccess)
          {
            if ((int) applicant.PrimaryKey > 1)
            {
              result = application.UpdateContactLink(applicant);
            }
            else
            {
              // A new applicant needs its CommonApplication loaded for this application's key
              // before AddContactLink is called.
              applicant.CommonApplication.PrimaryKey = application.PrimaryKey;
              applicant.CommonApplication.LoadByKey();
              result = application.AddContactLink(applicant, false);
            }
          }
          if (result.IsSuccess)
          {
            result = application.CommitTransaction("Update CDR Application");
            if (result.IsSuccess)
            {
              // After commit the application is reloaded. The applicant variable is replaced with
              // a fresh component of the same moniker, which only affects this method's local
              // reference.
              result = application.LoadByKey();
              applicant = (ICommonApplicant) this.NewComponent(((IReadOnlyComponent) applicant).MonikerName);
              applicant.CommonApplication = application;
            }
          }
          else
            result += application.RollBackTransaction("Update CDR Application");
        }
      }
      return result;
    }

    /// <summary>
    /// Approval applies only to the TransferFeeTransactions option. If the CDR config says
    /// transfers for this product family need no approval, the flag is reset. When the config is
    /// missing, approval stays required.
    /// </summary>
    protected virtual bool TransferRequiresApproval()
    {
      bool isApprovalRequired = false;
      ICommonApplication application = this.CompList.GetById<ICommonApplication>(this.ApplicationComponentId);
      if (this.ChangeAccountTransferType == BillingAccountChangeTransferType.TransferFeeTransactions)
      {
        isApprovalRequired = true;
        CDRConfig config = (CDRConfig) Welririx.Core.ServerApplication.ConfigContext.GetConfig("CDR");
        if (config != null && !config.TransferAllAccountRequiresApproval(((IApplicationBase) application.Application).CDRProductFamily))
          isApprovalRequired = false;
      }
      return isApprovalRequired;
    }

    protected virtual Result CheckBeforeAddOrUpdate() => Result.Success;

    protected virtual Result ChangeApplicantInfoForApplications() => Result.Success;

    /// <summary>
    /// Two codes share the responsible-account-holder title and one gives the primary-applicant
    /// title. Any other code returns an empty title.
    /// </summary>
    protected virtual string GetConfirmApplicantChangeWindowTitle(long changeApplicantCode)
    {
      string title = string.Empty;
      switch (changeApplicantCode)
      {
        case 2290981L:
        case 2290982L:
          title = this.LoadLocalString("ChangeRespAccountHolder", this.GetType().BaseType);
          break;
        case 2290983L:
          title = this.LoadLocalString("ChangePrimaryApplicant", this.GetType().BaseType);
          break;
      }
      return title;
    }

    /// <summary>
    /// The page stack is stored in state under pageNav. If no Stack is stored there, nothing is
    /// pushed.
    /// </summary>
    protected void AddCurrentPage(string pageNav, string currentPageUrl)
    {
      if (!(this.GetStateValue(pageNav) is Stack stateValue))
        return;
      stateValue.Push(currentPageUrl);
    }

    /// <summary>
    /// Discards the top (current) page and returns the new top without removing it. The stack needs
    /// at least two entries, since Stack.Pop and Peek throw InvalidOperationException when it is
    /// empty.
    /// </summary>
    protected string GetPreviousPage(string pageNav)
    {
      string previousPage = string.Empty;
      if (this.GetStateValue(pageNav) is Stack stateValue)
      {
        stateValue.Pop();
        previousPage = (string) stateValue.Peek();
      }
      return previousPage;
    }

    protected string GetCurrentPage(string pageNav)
    {
      string currentPage = string.Empty;
      if (this.GetStateValue(pageNav) is Stack stateValue)
        currentPage = (string) stateValue.Peek();
      return currentPage;
    }

    /// <summary>
    /// Sets the applicant as responsible account holder first when licensed, then clears the flag
    /// on the existing primary applicant. In Single mode the old primary also loses its responsible
    /// flag, so both roles move together. A NoDataFound result from GetPrimaryApplicant leaves the
    /// flags untouched.
    /// </summary>
    public virtual Result OnPrimaryCheckYesClick(
      ICommonApplication application,
      ICommonApplicant applicantToUpdate)
    {
      Result result = Result.Success;
      ICommonApplicant primaryApplicant = null;
      if (applicantToUpdate.IsRespAccountHolder && this.HasCDRBillingLicense)
        result = this.OnRespAccountCheckYesClick(application, applicantToUpdate, application.CommonApplicationType.AccountType);
      if (result.IsSuccess)
      {
        result += application.GetPrimaryApplicant(ref primaryApplicant);
        if (result.IsSuccess && !result.IsNoDataFound)
        {
          primaryApplicant.IsPrimary = false;
          if (this.RespAccountHolder == CDRRespAccountHolder.Single)
            primaryApplicant.IsRespAccountHolder = false;
        }
      }
      return result;
    }

    public virtual Result OnPrimaryCheckNoClick(ICommonApplicant applicant)
    {
      Result result = Result.Success;
      applicant.IsPrimary = false;
      return result;
    }

    /// <summary>
    /// The contact link is saved before the billing account is set, and a failed save skips the
    /// account update.
    /// </summary>
    protected virtual Result ChangeAccountAndUpdate(
      ICommonApplication application,
      ICommonApplicant applicant)
    {
      Result result = this.AddOrUpdateContactLinkInformation();
      if (result.IsSuccess)
        result = this.UpdateAccountKey(application);
      return result;
    }

    public virtual Result OnRespAccountCheckYesClick(
      ICommonApplication application,
      ICommonApplicant applicant,
      short accountType)
    {
      return CDRUtils.SetRespAccountHolder(application, applicant, accountType);
    }

    public virtual Result OnRespAccountCheckNoClick(ICommonApplicant applicant)
    {
      Result result = Result.Success;
      applicant.IsRespAccountHolder = false;
      return result;
    }

    protected virtual Result OnCheckApplicantOk(
      ICommonApplication application,
      ICommonApplicant applicant,
      short accountType)
    {
      return this.OnPrimaryCheckYesClick(application, applicant);
    }

    /// <summary>
    /// Clears both flags before closing, and returns Success whatever CloseAndCancel reports.
    /// </summary>
    protected virtual Result OnCheckApplicantCancel(ICommonApplicant applicant)
    {
      applicant.IsRespAccountHolder = false;
      applicant.IsPrimary = false;
      this.CloseAndCancel();
      return Result.Success;
    }

    /// <summary>
    /// Handles each key the grid marked deleted: it finds the component, removes it from the
    /// collection, then deletes it. The loop stops at the first failure or missing key. With the
    /// billing license, a responsible account holder stops the loop with an error. The grid refresh
    /// result is always added, and an exception becomes a Result with code -1.
    /// </summary>
    public virtual Result DeleteApplicants<C>(C applicants, string gridId) where C : IComponentCollection
    {
      Result result = Result.Success;
      try
      {
        GridState gridState = this.GetControlValContaining<GridState>(gridId);
        if (gridState != null)
        {
          IComponent component;
          foreach (int deletedKey in gridState.DeletedKeys)
          {
            component = null;
            result = applicants.FindByKey<IComponent>(deletedKey, ref component);
            if (!result.IsSuccess || result.IsNoDataFound)
              break;
            if (this.HasCDRBillingLicense && ((ICommonApplicant) component).IsRespAccountHolder)
            {
              result = new Result(2290979L, ResultSeverity.ERROR, "The responsible account holder cannot be deleted");
              break;
            }
            result = applicants.Remove(component);
            if (!result.IsSuccess)
              break;
            result = component.Delete();
            if (!result.IsSuccess)
              break;
          }
          result += gridState.Refresh(true);
        }
      }
      catch (Exception ex)
      {
        result = new Result(-1L, ResultSeverity.Exception, ex);
      }
      return result;
    }

    /// <summary>
    /// Only detaches each deleted key from the collection and does not call Delete on the
    /// components. The loop stops at the first failed removal, and the grid is refreshed
    /// afterwards.
    /// </summary>
    public virtual Result OnDeleteApplicant<C>(C applicants, string gridId) where C : IComponentCollection
    {
      Result result = Result.Success;
      try
      {
        GridState gridState = this.GetControlValContaining<GridState>(gridId);
        if (gridState != null)
        {
          foreach (int deletedKey in gridState.DeletedKeys)
          {
            result = applicants.RemoveByKey(deletedKey);
            if (!result.IsSuccess)
              break;
          }
          result += gridState.Refresh(true);
        }
      }
      catch (Exception ex)
      {
        result = new Result(-1L, ResultSeverity.Exception, ex);
      }
      return result;
    }

    /// <summary>
    /// When the billing-account check passes, the view closes with the approval rule. The
    /// partial-paid-fee code closes with HandleUnpaidFees and its message. Any other failure leaves
    /// the view open.
    /// </summary>
    private void OpenChangeBillAccountApprovalWindow()
    {
      ICommonApplication application = (ICommonApplication) this.CompList.GetByID(this.ApplicationComponentId);
      Result result = application.Application.CheckBeforeChangingBillingAccount(this.ChangeAccountTransferType);
      if (result.IsSuccess)
      {
        this.CloseModalView("OpenChangeBillAccountApproval");
        return;
      }
      if (result.Code == CDRResultCodes.ACCOUNT_CHANGE_MULTIFUNDRECEIPT_PARTIAL_PAID_FEE)
        this.CloseModalView("HandleUnpaidFees", this.GetValidationMessage(application, result));
    }

    public virtual void OnTransferFeeTransactionsOption()
    {
      this.ChangeAccountTransferType = BillingAccountChangeTransferType.TransferFeeTransactions;
      this.OpenChangeBillAccountApprovalWindow();
    }

    public virtual void OnChangeAccountOnlyOption()
    {
      this.ChangeAccountTransferType = BillingAccountChangeTransferType.WithResetFeeTransBalance;
      this.OpenChangeBillAccountApprovalWindow();
    }

    public virtual void OnTransferUnpaidBalancesOption()
    {
      this.ChangeAccountTransferType = BillingAccountChangeTransferType.TransferDepositBalances;
      this.OpenChangeBillAccountApprovalWindow();
    }

    /// <summary>
    /// Binds the applicant to the application and reloads its type. It then clears conflicting
    /// flags, replaces the old link when editing, and adds the applicant. Keys are renumbered and
    /// the parent callback runs before the modal closes. Each step runs only if the one before it
    /// succeeded.
    /// </summary>
    protected virtual Result ApplicantEditSave(bool Edit)
    {
      ICommonApplication application = this.CompList.GetById<ICommonApplication>(this.ApplicationComponentId);
      ICommonApplicant applicant = this.CompList.GetById<ICommonApplicant>(this.ApplicantComponentId);
      Result result = Result.Success;
      applicant.CommonApplication = application;
      result = applicant.CommonApplication.CommonApplicationType.LoadByKey();
      if (result.IsSuccess)
        result = this.CheckOtherPrimaryAccountHolders(application, applicant);
      if (Edit && result.IsSuccess)
        result = application.ContactLinks.RemoveByKey(applicant.PrimaryKey);
      if (result.IsSuccess)
        result = application.ContactLinks.Add(applicant);
      if (result.IsSuccess)
      {
        this.MakeKey(application.ContactLinks);
        result = this.SetParentValues();
      }
      if (result.IsSuccess)
        result += this.CloseModalView(true, false);
      return result;
    }

    /// <summary>
    /// The view closes differently by severity. A warning goes to ChangeAccount when the
    /// application has fees, otherwise the page reloads. Info reloads, ERROR shows the unpaid-fees
    /// message, and any other severity returns without closing. An exception becomes a Result with
    /// code -1.
    /// </summary>
    protected virtual Result PrimaryCheckYesClickHandler()
    {
      Result result = Result.Success;
      try
      {
        ICommonApplication application = this.CompList.GetById<ICommonApplication>(this.ApplicationComponentId);
        ICommonApplicant applicantToUpdate = this.CompList.GetById<ICommonApplicant>(this.ApplicantComponentId);
        result = this.OnPrimaryCheckYesClick(application, applicantToUpdate);
        switch (result.Severity)
        {
          case ResultSeverity.Warning:
            if (((ICollection) ((IApplicationBase) application.Application).Fees).Count > 0)
              result = this.CloseModalView("ChangeAccount");
            else
              result = this.CloseModalView("OnCloseAndReload", true);
            break;
          case ResultSeverity.Info:
            result = this.CloseModalView("OnCloseAndReload", true);
            break;
          case ResultSeverity.ERROR:
            result = this.CloseModalView("HandleUnpaidFees", this.GetValidationMessage(application, result));
            break;
        }
      }
      catch (Exception ex)
      {
        result = new Result(-1L, ResultSeverity.Exception, ex);
      }
      return result;
    }

    /// <summary>
    /// Uses the same severity routing as PrimaryCheckYesClickHandler, except that Info closes with
    /// false rather than true and exceptions are not caught.
    /// </summary>
    protected virtual Result RespAccountCheckYesClickHandler()
    {
      Result result = Result.Success;
      ICommonApplication application = this.CompList.GetById<ICommonApplication>(this.ApplicationComponentId);
      ICommonApplicant applicant = this.CompList.GetById<ICommonApplicant>(this.ApplicantComponentId);
      result = this.OnRespAccountCheckYesClick(application, applicant, application.CommonApplicationType.AccountType);
      switch (result.Severity)
      {
        case ResultSeverity.Warning:
          if (((ICollection) ((IApplicationBase) application.Application).Fees).Count > 0)
            result = this.CloseModalView("ChangeAccount");
          else
            result = this.CloseModalView("OnCloseAndReload", true);
          break;
        case ResultSeverity.Info:
          result = this.CloseModalView("OnCloseAndReload", false);
          break;
        case ResultSeverity.ERROR:
          result = this.CloseModalView("HandleUnpaidFees", this.GetValidationMessage(application, result));
          break;
      }
      return result;
    }

    /// <summary>
    /// Runs the OK path for the applicant check and routes the outcome by severity in the same way
    /// as RespAccountCheckYesClickHandler.
    /// </summary>
    protected virtual Result CheckApplicantOkHandler()
    {
      Result result = Result.Success;
      ICommonApplication application = this.CompList.GetById<ICommonApplication>(this.ApplicationComponentId);
      ICommonApplicant applicant = this.CompList.GetById<ICommonApplicant>(this.ApplicantComponentId);
      result = this.OnCheckApplicantOk(application, applicant, application.CommonApplicationType.AccountType);
      switch (result.Severity)
      {
        case ResultSeverity.Warning:
          if (((ICollection) ((IApplicationBase) application.Application).Fees).Count > 0)
            result = this.CloseModalView("ChangeAccount");
          else
            result = this.CloseModalView("OnCloseAndReload", true);
          break;
        case ResultSeverity.Info:
          result = this.CloseModalView("OnCloseAndReload", false);
          break;
        case ResultSeverity.ERROR:
          result = this.CloseModalView("HandleUnpaidFees", this.GetValidationMessage(application, result));
          break;
      }
      return result;
    }

    /// <summary>
    /// The checkbox is hidden when the source control's value is "Remove" and shown for every other
    /// value. Without the billing license, nothing is sent.
    /// </summary>
    public virtual void OnChangeAction()
    {
      if (!this.HasCDRBillingLicense)
        return;
      if (this.GetControlValContaining<string>(this.VContext.SourceID) == "Remove")
        this.SetControlAttribute(this.GetDecoratedName("cbRespAccountHolder"), "visible", "false");
      else
        this.SetControlAttribute(this.GetDecoratedName("cbRespAccountHolder"), "visible", "true");
    }

    /// <summary>
    /// The message is expected to hold a {0} placeholder for the noun. Product families not listed
    /// give an empty noun.
    /// </summary>
    private string ReplaceTokenInMessage(CDRProductFamily productFamily, string message)
    {
      string noun = string.Empty;
      switch (productFamily)
      {
        case CDRProductFamily.Permit:
        case CDRProductFamily.Project:
        case CDRProductFamily.Admin:
        case CDRProductFamily.Business:
          noun = this.LoadLocalString("Application", this.GetType().BaseType);
          break;
        case CDRProductFamily.Case:
          noun = this.LoadLocalString("Case", this.GetType().BaseType);
          break;
        case CDRProductFamily.License:
        case CDRProductFamily.Rental:
          noun = this.LoadLocalString("License", this.GetType().BaseType);
          break;
      }
      return string.Format(message, noun);
    }

    /// <summary>
    /// Called after the contact link is saved, so the application is reloaded from its key before
    /// the billing account is chosen.
    /// </summary>
    public Result UpdateAccountKey(ICommonApplication application)
    {
      Result result = Result.Success;
      // Without the billing license nothing is loaded or saved, and Success is returned.
      if (this.HasCDRBillingLicense)
      {
        result = application.LoadByKey();
        // Sets the active billing account and saves only when the application loaded; a failed
        // load or setting is returned as it is, and nothing is saved.
        if (result.IsSuccess && !result.IsNoDataFound)
        {
          result = application.Application.SetActiveBillingAccount(application);
          if (result.IsSuccess)
            result = application.Application.Update();
        }
      }
      return result;
    }

    /// <summary>
    /// Numbers the applicants in enumeration order starting at 2, so three applicants get keys 2, 3
    /// and 4. Keys above 1 are what other methods treat as existing links.
    /// </summary>
    private void MakeKey(IComponentCollection applicants)
    {
      int key = 1;
      foreach (ICommonApplicant applicant in (IEnumerable) applicants)
      {
        ++key;
        applicant.PrimaryKey = key;
      }
    }

    /// <summary>
    /// With the billing license and Single mode, the primary and responsible flags must match. For
    /// example, IsPrimary true with IsRespAccountHolder false gives error 2290981. If that check
    /// passes, any existing link that CompareApplicant matches gives the duplicate error.
    /// </summary>
    protected virtual Result ValidateApplicant(ICommonApplication application, ICommonApplicant applicant)
    {
      Result result = Result.Success;
      if (application.CommonApplicationType.RespAccountHolder == CDRRespAccountHolder.Single && this.HasCDRBillingLicense && (!applicant.IsPrimary && applicant.IsRespAccountHolder || applicant.IsPrimary && !applicant.IsRespAccountHolder))
        result = new Result(2290981L, ResultSeverity.ERROR, "Primary/Account Holder setup validation error");
      if (result.IsSuccess)
      {
        IEnumerable<ICommonApplicant> applicants = application.ContactLinks.Cast<ICommonApplicant>();
        ICommonApplicant commonApplicant = applicants.FirstOrDefault<ICommonApplicant>(x => x.CompareApplicant(applicant));
        if (commonApplicant != null)
          result = new Result(2290976L, ResultSeverity.ERROR, "Duplicate contact");
      }
      return result;
    }

    public struct ResultCodesApplet
    {
      public static long NULLComponent;
    }
  }
}
