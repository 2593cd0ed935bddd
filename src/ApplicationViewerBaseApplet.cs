/*
 * Shared base for applets that show an application and its fees. It keeps per-viewer settings in
 * the applet state store: the billing flag, the search group box id, the fees subtab, the tab
 * decorator and the registered tabs. It fills the fee tab panes with .ascx pages whose paths are
 * built from the concrete viewer type, a tab index and a billing suffix. Fee actions open
 * product-family child applets with UpdateFees as the return callback. UpdateFees reloads the
 * application through the subclass and then rewrites the payment labels and refreshes the fee
 * grids. Subclasses supply the application object, the reload, and the access rules for the fees
 * area.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Data;
using Welririx.Billing;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Data;
using Welririx.Core.Data.Paging;
using Welririx.Security;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;
using Welririx.Utilities;

namespace Welririx.CDR {
  /// <summary>
  /// Nearly every fee method here starts from GetCDRApplicationObject. When it returns null, those
  /// methods skip their work and return their initial success result. ShouldShowAccountNumberColumn
  /// instead returns false.
  /// </summary>
  public abstract class ApplicationViewerBaseApplet : InfoViewerApplet {
    public struct ResultCodesApplet {
      public static long ComponentIsNull = new Result("CDR:ApplicationViewerBaseApplet.ComponentIsNull", "Unable to load application.", Severity.Error, 0);
    }

    /// <summary>
    /// Entry stored in TabIds under its Name. ClientId is the client id of the tab page that was
    /// filled. Rule is the name of the rule method that fills it, for example "Rule_swpFees".
    /// </summary>
    public struct TabStruct {
      public string ClientId;
      public string Rule;
      public string Name;
    }

    protected const string m_OnParentTab = "BoolOnParentTab";
    protected const string m_CurrentTab = "CurrentTab";

    /// <summary>
    /// Component id for the account component in CompList. SetAccountNumber and
    /// GetResponsibleAccountHolderName both read this one component, so they share whatever account
    /// it last loaded.
    /// </summary>
    protected const string m_COMPID_ACCOUNT = "Account";

    protected const string RespAccountHolderPropName = "ApplicationType.RespAccountHolder";

    /// <summary>
    /// These keys name values in the applet state store, together with m_OnParentTab, m_CurrentTab
    /// and the literal "TabDecorator". CleanUpStateSettings clears every one of them, so a key
    /// added here should also be cleared there.
    /// </summary>
    protected const string STATEVALUEID_USECDRBILLING = "UseCDRBillingFlag";
    protected const string STATEVALUEID_GBSEARCHID = "GBSearchID";
    protected const string STATEVALUEID_CURRENTFEESSUBTAB = "CurrentFeesSubtab";
    protected const string STATEVALUEID_DEC_TabPaneUCC = "TabPaneUCC";
    protected const string m_TABIDS = "TabIds";
    protected const string STATEVALUEID_HASVIEWACCESS = "HasViewAccess";
    private const string m_UseDefaultTab = "m_UseDefaultTab";

    /// <summary>
    /// Milestone key whose constraints are currently held in _milestoneConstraints. It starts at 0,
    /// so the first call with a key above 1 triggers a load. Both fields live on the instance, not
    /// in the state store.
    /// </summary>
    private int _milestoneConstraintKey;
    private IComponentCollection _milestoneConstraints;

    /// <summary>
    /// Called by InitialLoad after the header text is set, and only when the loaded id refers to
    /// the fees tab pane.
    /// </summary>
    protected abstract Result SetAccessOnFeesArea();
    protected abstract Result SetAccessFromApType(TabPane tp);
    /// <summary>
    /// Called by UpdateFees with no keys after a fee child applet returns. The payment labels and
    /// grids are refreshed from the reloaded application only if this succeeds.
    /// </summary>
    public abstract Result OnApplicationReload(params object[] keys);
    /// <summary>
    /// Source of the application for every fee operation below. Returning null makes those
    /// operations do nothing.
    /// </summary>
    protected abstract IApplication GetCDRApplicationObject();

    public ApplicationViewerBaseApplet() : base() {
    }

    /// <summary>
    /// Checks the license on each read rather than caching it. UseCDRBilling uses the same check as
    /// its default.
    /// </summary>
    protected bool HasCDRBillingLicense {
      get {
        return CurrentUser.HasPurchasedServerLicense("CDR Billing");
      }
    }

    public bool UseCDRBilling {
      get {
        // CDR requirement - billing capability (setup and device) is installed, set Billing use default on (turn off billing use only when CDR doesn't have BILLING license)
        bool blnDefaultBilling = CurrentUser.HasPurchasedServerLicense("CDR Billing");
        if (GetStateValue(STATEVALUEID_USECDRBILLING) != null) {
          blnDefaultBilling = (bool)GetStateValue(STATEVALUEID_USECDRBILLING);
        }
        return blnDefaultBilling;
      }

      set {
        SaveStateValue(STATEVALUEID_USECDRBILLING, value);
      }
    }

    public string GBSearchID {
      // An unset value reads as an empty string. So CollapseSearchGB called before
      // RegisterSearchGB sends its command with an empty id.
      get {
        string GBCLID = "";
        if (GetStateValue(STATEVALUEID_GBSEARCHID) != null) {
          GBCLID = GetStateValue<string>(STATEVALUEID_GBSEARCHID);
        }
        return GBCLID;
      }
      set {
        SaveStateValue(STATEVALUEID_GBSEARCHID, value);
      }
    }

    public string CurrentFeesSubtab {
      // An unset value reads as an empty string rather than null. InitialLoad then relies on
      // matching a page title to pick the subtab.
      get {
        string tabName = "";
        if (GetStateValue(STATEVALUEID_CURRENTFEESSUBTAB) != null) {
          tabName = GetStateValue<string>(STATEVALUEID_CURRENTFEESSUBTAB);
        }
        return tabName;
      }
      set {
        SaveStateValue(STATEVALUEID_CURRENTFEESSUBTAB, value);
      }
    }

    public string TabDecorator {
      // Prefix joined to control ids, as in TabDecorator + "tpApplInfo". It reads as null when
      // unset, because the value is cast directly.
      get {
        return (string)GetStateValue("TabDecorator");
      }
      set {
        SaveStateValue("TabDecorator", value);
      }
    }
    protected string DecoratorTabPane {
      get {
        return (GetStateValue(STATEVALUEID_DEC_TabPaneUCC) != null) ? (string)GetStateValue(STATEVALUEID_DEC_TabPaneUCC) : "";
      }
      set {
        SaveStateValue(STATEVALUEID_DEC_TabPaneUCC, value);
      }
    }
    /// <summary>
    /// Returned exactly as stored. AddTabId iterates it, so it must be set before Rule_swpFees
    /// runs.
    /// </summary>
    public HybridDictionary TabIds {
      get {
        return (HybridDictionary)GetStateValue(m_TABIDS);
      }
      set {
        SaveStateValue(m_TABIDS, value);
      }
    }
    public bool HasViewAccess {
      // Unboxed without a null test. Reading it before a value has been saved throws a
      // NullReferenceException.
      get {
        return (bool)GetStateValue(STATEVALUEID_HASVIEWACCESS);
      }
      set {
        SaveStateValue(STATEVALUEID_HASVIEWACCESS, value);
      }
    }
    protected bool UseDefaultTab {
      get {
        // Reads false when nothing has been saved, unlike HasViewAccess.
        return GetStateValue(m_UseDefaultTab) != null && (bool)GetStateValue(m_UseDefaultTab);
      }
      set {
        SaveStateValue(m_UseDefaultTab, value);
      }
    }

    /// <summary>
    /// Runs the base load first. All fees handling is skipped when the base fails or id is null.
    /// </summary>
    protected override Result InitialLoad(string id) {
      Result res = Result.Success;
      res += base.InitialLoad(id);
      if (res.IsSuccess && id != null) {

        // The fees pane is present only when its page is in this request's control tree. In that
        // case the deposits subtab is shown or hidden and the remembered subtab is reselected.
        TabPane tbAppInfo = FindControl<TabPane>("tpApplicationFees");
        if (tbAppInfo != null) {
          bool showDepositsTab = false;
          showDepositsTab = ShowDepositsTab();
          // Plain assignment is harmless here, because res is known to be a success at this point.
          // The command shows the deposits page only when the application has visible deposit
          // fees.
          res = Page.AddCommand(new CmdShowTab(GetDecoratedName("tpApplicationFees"), "tpgFeeDeposits", showDepositsTab));          
          if (CurrentFeesSubtab != null) {
            foreach (TabPage page in tbAppInfo.Pages) {
              if (page.Title == CurrentFeesSubtab) {
                // Leaving the loop here keeps the pane's current page. A hidden deposits page is
                // therefore never made current, even if it was the last one chosen.
                if (page.TabId == "tpgFeeDeposits" && !showDepositsTab) break;
                tbAppInfo.Current = page;
                break;
              }
            }
          }
        } else {
          // When the pane is not rendered, the subtab value posted for it is stored instead. A
          // later load that renders the pane can then restore it by title.
          CurrentFeesSubtab = GetControlValue<string>(TabDecorator + "tpApplicationFees");
        }

        // Header text and the subclass access rules for fees apply only to loads of the fees pane.
        // Each step runs only if the previous one succeeded.
        if (id.IndexOf("tpApplicationFees") != -1) {
          if (res.IsSuccess) {
            res += SetHeaderAreaText();
          }
          if (res.IsSuccess) {
            res += SetAccessOnFeesArea();
          }
        }
      }
      return res;
    }

    protected override void CleanUpStateSettings() {
      // The base cleanup runs first, then every key of this class is cleared. After that a new
      // viewer starts from defaults, for example UseCDRBilling falls back to the license.
      base.CleanUpStateSettings(); 
      ClearStateValue(m_TABIDS);
      ClearStateValue(m_OnParentTab);
      ClearStateValue(m_CurrentTab);
      ClearStateValue(m_UseDefaultTab);
      ClearStateValue("TabDecorator");
      ClearStateValue(STATEVALUEID_DEC_TabPaneUCC);
      ClearStateValue(STATEVALUEID_USECDRBILLING);
      ClearStateValue(STATEVALUEID_HASVIEWACCESS);
      ClearStateValue(STATEVALUEID_CURRENTFEESSUBTAB);
      ClearStateValue(STATEVALUEID_GBSEARCHID);
    }

    /// <summary>
    /// The billing account number label is visible only when billing is in use. The account is
    /// still loaded into the shared component either way, because GetResponsibleAccountHolderName
    /// reads it later.
    /// </summary>
    protected virtual Result SetHeaderAreaText() {
      Result res = Result.Success;
      IApplication CDRApp;
      TextTemplate control = FindControl<TextTemplate>("ttBillingAccountNumber");
      if (control != null) {
        if (UseCDRBilling) {
          control.Visible = true;
        } else {
          control.Visible = false;
        }
      }
      CDRApp = GetCDRApplicationObject();
      if (CDRApp != null) {
        res += SetAccountNumber(CDRApp.Account);
      }

      return res;
    }

    /// <summary>
    /// The group box's client id is stored, so later requests can collapse it by id even when the
    /// control itself is not in the tree.
    /// </summary>
    protected void RegisterSearchGB() {
      GroupBox gbtControl = (GroupBox)FindControl("GBSearch");
      if(gbtControl != null)
        GBSearchID = gbtControl.ClientID;
    }

    protected Result CollapseSearchGB() {
      Result res = Page.AddCommand(new CmdCollapseGroupBox(GBSearchID, true));
      return res;
    }

    /// <summary>
    /// Looks up a localized message by id. A missing or empty string shows no box. The result is
    /// success in every case.
    /// </summary>
    protected Result DisplayMessage(string sMsgID) {
      Result res = Result.Success;
      string sMsgPass = "";
      sMsgPass = LoadLocalString(sMsgID);
      if (sMsgPass != null && sMsgPass.Length > 0) {
        OpenMessageBox(sMsgPass);
      }
      return res;
    }

    /// <summary>
    /// Caches one constraint collection per applet instance. The collection is created on the first
    /// call with that call's T, and later calls cast the same instance, so every call must use the
    /// same T. Keys of 1 or less never load. For example, a call with 5 loads and records 5, a
    /// second call with 5 reuses it, and a call with 7 reloads into the same collection. A first
    /// call with 0 returns an empty collection.
    /// </summary>
    protected T GetConstraints<T>(int milestoneKey) where T : IComponentCollection {
      if (_milestoneConstraints == null) {
        _milestoneConstraints = NewComponent<T>();
      }

      // Reloading only on a key change keeps repeated requests for the same milestone from
      // querying again.
      if (_milestoneConstraintKey != milestoneKey && milestoneKey > 1) {
        DBOperativeCollection operativeCollect = new DBOperativeCollection();
        operativeCollect.Add(new IDOperativeByCommonID(_milestoneConstraints.TablesProductFamily,
              "Constraint.Milestone.ProcessStateKey", ComparisonOperator.Equal, milestoneKey));
        _milestoneConstraints.MaxRecords = 0;
        _milestoneConstraints.Load(operativeCollect).Assert(string.Format("Unable to load constraints for milestone key {0}", milestoneKey));
        // The key is recorded after the load, so the cache is marked current only for a key that
        // actually went through Load.
        _milestoneConstraintKey = milestoneKey;
      }

      return (T)_milestoneConstraints;
    }

    /// <summary>
    /// Builds the path of a fee subpage. For a BldgApplicationViewerApplet with tabId 3 and billing
    /// on, the result is "{PagePath}/BldgApplViewerTabFeeTransactionsBilling.ascx". A viewer type
    /// that matches no branch, or a tabId outside 0 to 3, contributes an empty part to the name.
    /// </summary>
    private string GetFeeTabPageFileName(int tabId) {
      string AppviewerName = this.GetType().ToString();
      string tmpAppviewerName = "";
      string feeTabPageName = "";
      string useCDRBilling = "";
      string PagePath = "";
      // GetType().ToString() is the full type name, so Contains matches the class name inside its
      // namespace. The first branch that matches wins.
      if (AppviewerName.Contains("BldgApplicationViewerApplet")) {
        tmpAppviewerName = "BldgApplViewerTab";
      } else if (AppviewerName.ToString().Contains("LicApplicationViewerApplet")) {
        tmpAppviewerName = "LicenseApplViewerTab";
      } else if (AppviewerName.ToString().Contains("CaseViewerApplet")) {
        tmpAppviewerName = "CaseViewerTab";
      } else if (AppviewerName.ToString().Contains("PlanApplicationViewerApplet")) {
        tmpAppviewerName = "PlanApplViewerTab";
      } else if (AppviewerName.ToString().Contains("ProjApplicationViewerApplet")) {
        tmpAppviewerName = "ProjApplViewerTab";
      } else if (AppviewerName.ToString().Contains("TradeLicenseViewerApplet")) {
        tmpAppviewerName = "TradeApplViewerTab";
      } else if (AppviewerName.ToString().Contains("UseApplicationViewerApplet")) {
        tmpAppviewerName = "UseApplViewerTab";
      }
      switch (tabId) {
        case 0:
          feeTabPageName = "FeesMain";
          break;
        case 1:
          feeTabPageName = "AllFees";
          break;
        case 2:
          feeTabPageName = "FeeDeposits";
          break;
        case 3:
          feeTabPageName = "FeeTransactions";
          break;
      }
      // Billing pages are separate .ascx files that share the non-billing name plus this suffix.
      if (UseCDRBilling) {
        useCDRBilling = "Billing";
      }
      PagePath = string.Format("{0}/{1}{2}{3}.ascx", this.PagePath, tmpAppviewerName, feeTabPageName, useCDRBilling);
      return PagePath;
    }

    /// <summary>
    /// keys[0] is the client id of the tab page to fill. The parent-tab flag is cleared and "Fees"
    /// is recorded as the current tab before the main fee page is loaded into the tpApplInfo pane.
    /// </summary>
    public Result Rule_swpFees(params object[] keys) {
      Result res = Result.Success;
      ClearStateValue(m_OnParentTab);
      SaveStateValue(m_CurrentTab, "Fees");
      // With billing, the page is filled only when an application exists. Otherwise res stays
      // success and the tab is left as it was.
      if (UseCDRBilling) {
        IApplication CDRApp = GetCDRApplicationObject();
        if (CDRApp != null) {
          res = FillTab(TabDecorator + "tpApplInfo", (string)keys[0], this.GetFeeTabPageFileName(0));
        }
      } else {
        res = FillTab(TabDecorator + "tpApplInfo", (string)keys[0], this.GetFeeTabPageFileName(0));
      }
      // The tab is registered even when filling was skipped or failed. AddTabId ignores the call
      // if "Fees" is already recorded.
      AddTabId("Fees", (string)keys[0], "Rule_swpFees");
      return res;
    }

    /// <summary>
    /// The subtab rules differ only in the page index passed to GetFeeTabPageFileName. Each fills
    /// the tpApplicationFees pane under the decorated name.
    /// </summary>
    public Result Rule_SwapAllFees(params object[] keys) {
      Result res = Result.Success;
      res = FillTab(GetDecoratedName("tpApplicationFees"), (string)keys[0],
        this.GetFeeTabPageFileName(1));
      return res;
    }

    public Result Rule_SwapFeeDeposits(params object[] keys) {
      Result res = Result.Success;
      res = FillTab(GetDecoratedName("tpApplicationFees"), (string)keys[0],
        this.GetFeeTabPageFileName(2));
      return res;
    }

    /// <summary>
    /// The transactions subtab also rewrites the payment labels and adds billing transactions when
    /// billing is on. It then removes cashiering columns when that license is absent. Each step
    /// depends on the previous one succeeding.
    /// </summary>
    public Result Rule_SwapFeeTransactions(params object[] keys) {
      Result res = Result.Success;
      res = FillTab(GetDecoratedName("tpApplicationFees"), (string)keys[0],
        this.GetFeeTabPageFileName(3));
      if (res.IsSuccess) {
        res += SetFeesText();
      }
      if (res.IsSuccess && UseCDRBilling) {
        res += LoadBillingTransactionsGrid();
      }
      if (res.IsSuccess) {
        res += HideTransactionsGridsCashieringColumns();
      }

      return res;

    }

    /// <summary>
    /// Fills three labels from localized templates: last payment, last payment status, and total
    /// number of payments. Without billing they read FeePayments; with billing they read Payments.
    /// A template that is missing or empty leaves its label untouched.
    /// </summary>
    protected Result SetFeesText() {
      Result res = Result.Success;
      IApplication pcdrApp;
      string sText = null;
      pcdrApp = GetCDRApplicationObject();
      if (pcdrApp != null) {
        sText = LoadLocalString("TTLastPayment", GetType());
        if (sText != null && sText.Length > 0) {
          if (pcdrApp.FeePayments != null) {
            // The last payment is the one with the highest PaymentKey. Because the search starts
            // at 0, only positive keys count. For example, keys 12 (50.00) and 17 (20.00) give key
            // 17 and "20.00", placed into template slots {0} and {1}.
            int lngLasPayKey = 0;
            decimal decLastPayAmount = 0.0M;
            if (!UseCDRBilling) {
              foreach (IFeePayment payment in pcdrApp.FeePayments) {
                if (lngLasPayKey < payment.PaymentKey) {
                  lngLasPayKey = payment.PaymentKey;
                  decLastPayAmount = payment.PaymentAmount;
                }
              }
            } else {
              foreach (IPayment payment in pcdrApp.Payments) {
                if (lngLasPayKey < payment.PaymentKey) {
                  lngLasPayKey = payment.PaymentKey;
                  decLastPayAmount = payment.Amount;
                }
              }
            }
            // When FeePayments is null the template is written unformatted, with its placeholders
            // still in it.
            sText = string.Format(sText, lngLasPayKey, decLastPayAmount.ToString("N"));
          }
          SetControlValue("labelLastPaymentTxt", sText);
        }
        sText = LoadLocalString("TTLastPaymentStatus", GetType());
        {
          {
            if(sText != null && sText.Length > 0) {
              int lngLasPayKey = 0;
              string lastPayStatus = "";
              if(pcdrApp.FeePayments != null) {
                if(!UseCDRBilling) {
                  foreach(IFeePayment payment in pcdrApp.FeePayments) {
                    if(lngLasPayKey < payment.PaymentKey) {
                      lngLasPayKey = payment.PaymentKey;
                      lastPayStatus = payment.PaymentStatus.ToString();
                    }
                  }
                } else {
                  foreach(IPayment payment in pcdrApp.Payments) {
                    if(lngLasPayKey < payment.PaymentKey) {
                      lngLasPayKey = payment.PaymentKey;
                      lastPayStatus = payment.PaymentStatus.ToString();
                    }
                  }
                }
              }
              // A key of 0 means no positive-keyed payment was found. The status slot gets a
              // single space, so the label shows no stale status.
              if(lngLasPayKey == 0) {
                sText = string.Format(sText, " ");
              } else {
                sText = string.Format(sText, lastPayStatus);
              }
              SetControlValue("labelLastPaymentStatusTxt", sText);
            }
    
            sText = null;
            // Only this string load contributes to the returned result. The other lookups just
            // leave their labels unchanged on failure.
            res += ServerApplication.Strings.LoadLocalString(ref sText, this, "TTTotalPaymentNum");
            if(sText != null && sText.Length > 0) {
              if(pcdrApp.FeePayments != null) {
                if(!UseCDRBilling) {
                  sText = string.Format(sText, pcdrApp.FeePayments.Count);
                } else {
                  sText = string.Format(sText, pcdrApp.Payments.Count);
                }
              }
              SetControlValue("labelTotalNumOfPaymentsTxt", sText);
            }
          }
        }
      }
      return res;
    }

    /// <summary>
    /// Records a tab once per name, and the first registration wins. A later call with the same
    /// name keeps the original client id and rule. The scan also avoids HybridDictionary.Add
    /// throwing on a duplicate key, since entries are keyed by name.
    /// </summary>
    protected virtual void AddTabId(string name, string id, string rule) {
      TabStruct tabStruct;
      bool found = false;
      foreach (DictionaryEntry item in TabIds) {
        if (((TabStruct)item.Value).Name == name) {
          found = true;
          break;
        }
      }
      if (!found) {
        tabStruct = new TabStruct();
        tabStruct.ClientId = id;
        tabStruct.Name = name;
        tabStruct.Rule = rule;
        TabIds.Add(name, tabStruct);
      }
    }
    /// <summary>
    /// Returns true when the application has at least one fee that is not hidden and whose fee type
    /// class is Deposit. Any failure while building the schema or querying leaves the result false,
    /// which hides the deposits subtab.
    /// </summary>
    private bool ShowDepositsTab() {
      Result res = Result.Success;
      bool hasDeposit = false;
      IApplication application = this.GetCDRApplicationObject();
      if (application != null) {
        DataSet resultDataSet = null;
        DBOperativeCollection selectDBOperativecollection = new DBOperativeCollection();
        DBOperativeCollection whereParameters = new DBOperativeCollection();

        // Selection parameters - must include a key field and a count
        selectDBOperativecollection.Add(new IDOpFunction(FunctionType.Count, new object[] { new IDOperativeByCommonID("CDR", "Fee.ApplicationFeeKey") }));

        // Where clause parameters
        whereParameters.Add<IFee>(x => x.Application.ApplicationKey == application.ApplicationKey
          && x.IsHiddenInApplication == false
          && x.FeeTypeVersion.FeeType.FeeClass == FeeClass.Deposit);

        // The schema joins Fee to Application, FeeTypeVersion and FeeType so that the where clause
        // can reach the application key and the fee class.
        CDBSchema schema = null;
        DataSource ds = new DataSource();
        SchemaLoader loader = new SchemaLoader(CurrentUser.GetProvider());

        // Make Schema                              
        if (res.IsSuccess) {
          res += loader.GenerateSchemaByCommonID("CDR", "Fee", ref schema);
        }

        if (res.IsSuccess) {
          res += loader.AddToSchemaByCommonID("CDR", "Fee.Application", ref schema);
        }

        if (res.IsSuccess) {
          res += loader.AddToSchemaByCommonID("CDR", "Fee.FeeTypeVersion", ref schema);
        }
        if (res.IsSuccess) {
          res += loader.AddToSchemaByCommonID("CDR", "Fee.FeeTypeVersion.FeeType", ref schema);
        }
        if (res.IsSuccess) {
          res += ds.Init(schema, CurrentUser.GetProvider());
        }
        if (res.IsSuccess) {
          res += ds.Select_AsSingleTable(selectDBOperativecollection, whereParameters, out resultDataSet);
        }
        if (res.IsSuccess && resultDataSet != null && resultDataSet.Tables[0].Rows != null) {
          // The count sits in the first column of the first row. Any value above zero means
          // deposits exist.
          int filterHitsNum = Convert.ToInt32(resultDataSet.Tables[0].Rows[0][0]);
          if (filterHitsNum > 0) hasDeposit = true;
        }
      }
      return hasDeposit;
    }

    /// <summary>
    /// Without the Cashiering license, removes the register transaction and receipt columns from
    /// the payments grid and the register transaction column from the transactions grid. The live
    /// Grid control is used when it is in the tree; otherwise the stored grid state whose id
    /// contains the name is used. Each column is removed only if a scan finds it, so a grid already
    /// stripped is left alone. The result is success in every case.
    /// </summary>
    protected Result HideTransactionsGridsCashieringColumns() {
      Result result = Result.Success;
      // Check if has cashiering license
      if (!CurrentUser.HasPurchasedServerLicense("Cashiering")) {
        // If has no modes then need to hide the columns that 
        // are attached to cashiering object on the Payments and Transactions grids

        // Payment grid for cashiering column
        Grid gridFP = FindControl<Grid>("gFeePayments");
        GridState gridState = null;
        if (gridFP != null) {
          gridState = gridFP.State;
        } else {
          gridState = GetControlValueContaining<GridState>("gFeePayments");
        }
        if (gridState != null) {
          bool foundCol = false;
          foreach (GridColumn col in gridState.Columns) {
            if (col.ID.Equals("gcPayTranRegisterTranNo"))
              foundCol = true;
          }
          if (foundCol)
            gridState.Columns.Remove(gridState.Columns["gcPayTranRegisterTranNo"]);
          foundCol = false;
          foreach (GridColumn col in gridState.Columns) {
            if (col.ID.Equals("gcPayTranRegisterReceiptNo"))
              foundCol = true;
          }
          if (foundCol)
            gridState.Columns.Remove(gridState.Columns["gcPayTranRegisterReceiptNo"]);
        }

        // Transaction grid for cashiering column
        Grid gridFT = FindControl<Grid>("gFeeTransactions");
        gridState = null;
        if (gridFT != null) {
          gridState = gridFT.State;
        } else {
          gridState = GetControlValueContaining<GridState>("gFeeTransactions");
        }
        if (gridState != null) {
          bool foundCol = false;
          foreach (GridColumn col in gridState.Columns) {
            if (col.ID.Equals("gcFeeTranPaymentRegisterTranNo"))
              foundCol = true;
          }
          if (foundCol)
            gridState.Columns.Remove(gridState.Columns["gcFeeTranPaymentRegisterTranNo"]);
        }
      }
      return result;
    }

    /// <summary>
    /// Refreshes whichever of the four fee grid states are stored and skips any that are absent.
    /// The result is success in every case.
    /// </summary>
    protected Result RefreshFeeGrids() {
      Result res = Result.Success;
      GridState FeePaymentGridState = (GridState)GetControlValueContaining("gAllFees");
      if (FeePaymentGridState != null) {
        FeePaymentGridState.Refresh(true);
      }

      GridState depositAcctGridState = (GridState)GetControlValueContaining("gDepositAccts");
      if (depositAcctGridState != null) {
        depositAcctGridState.Refresh(true);
      }

      GridState feePmtsGridState = (GridState)GetControlValueContaining("gFeePayments");
      if (feePmtsGridState != null) {
        feePmtsGridState.Refresh(true);
      }
      GridState feeTransGridState = (GridState)GetControlValueContaining("gFeeTransactions");
      if (feeTransGridState != null) {
        feeTransGridState.Refresh(true);
      }

      return res;

    }

    /// <summary>
    /// Callback run when a fee child applet returns. The fees subtab posted under the decorated
    /// pane name is saved first, so the reload can reselect it. Then the application is reloaded
    /// through the subclass and the labels are rewritten. Each later step runs only if everything
    /// before it succeeded.
    /// </summary>
    public Result UpdateFees(params object[] obj) {
      Result res = Result.Success;
      string tmp = GetDecoratedName("tpApplicationFees");
      if (tmp != null) {
        CurrentFeesSubtab = GetControlValContaining<string>(GetDecoratedName("tpApplicationFees"));
      }
      res = OnApplicationReload();
      if (res.IsSuccess) {
        res += SetFeesText();
      }
      if (res.IsSuccess) {
        // With billing, transactions come from LoadBillingTransactionsGrid. Otherwise the stored
        // transactions grid is simply refreshed.
        if (UseCDRBilling) {
          res += LoadBillingTransactionsGrid();
        } else {
          GridState feeTransGridState = (GridState)GetControlValueContaining("gFeeTransactions");
          if (feeTransGridState != null) {
            feeTransGridState.Refresh(true);
          }
        }
      }
      if (res.IsSuccess) {
        GridState depositAcctGridState = (GridState)GetControlValueContaining("gDepositAccts");
        if (depositAcctGridState != null) {
          depositAcctGridState.Refresh(true);
        }
      }
      if (res.IsSuccess) {
        GridState feePmtsGridState = (GridState)GetControlValueContaining("gFeePayments");
        if (feePmtsGridState != null) {
          feePmtsGridState.Refresh(true);
        }
      }
      return res;

    }

    /// <summary>
    /// Maps a product family to the namespace and class prefix of its fee applets. For example,
    /// Building with "FeePayApplet" becomes "Welririx.CDR.Building.BldgFeePayApplet". A family not
    /// listed maps to an empty prefix.
    /// </summary>
    private string GetCDRProductFamilyFeeAppletPrefix(CDRProductFamily cdrProductFamily) {
      string cdrAppleteNamePrefix = "";
      switch (cdrProductFamily) {
        case CDRProductFamily.Building:
          cdrAppleteNamePrefix = "Welririx.CDR.Building.Bldg";
          break;
        case CDRProductFamily.BusinessLicense:
          cdrAppleteNamePrefix = "Welririx.CDR.BusinessLicense.License";
          break;
        case CDRProductFamily.CodeEnforcement:
          cdrAppleteNamePrefix = "Welririx.CDR.CodeEnforcement.Case";
          break;
        case CDRProductFamily.Planning:
          cdrAppleteNamePrefix = "Welririx.CDR.Planning.Plan";
          break;
        case CDRProductFamily.Project:
          cdrAppleteNamePrefix = "Welririx.CDR.Project.Proj";
          break;
        case CDRProductFamily.TradeLicense:
          cdrAppleteNamePrefix = "Welririx.CDR.TradeLicense.Trade";
          break;
        case CDRProductFamily.Use:
          cdrAppleteNamePrefix = "Welririx.CDR.Use.Use";
          break;
      }
      return cdrAppleteNamePrefix;
    }

    /// <summary>
    /// Opens the family's fee applet with the family application key as its only argument, and sets
    /// UpdateFees to run on return. Nothing opens unless that key is above 1.
    /// </summary>
    private Result CallFeeChildApplet(string feeAppletName) {
      Result res = Result.Success;
      IApplication CDRApp;
      CDRApp = GetCDRApplicationObject();
      if (CDRApp != null) {
        string cdrAppletName = "";
        cdrAppletName = string.Format("{0}{1}", GetCDRProductFamilyFeeAppletPrefix(CDRApp.CDRProductFamily), feeAppletName);
        if (CDRApp.CDRProductFamilyApplicationKey > 1 && cdrAppletName.Length > 0) {
          res = CallChildApplet(cdrAppletName, new EventDelegate(UpdateFees), new object[] { CDRApp.CDRProductFamilyApplicationKey });
        }
      }
      return res;
    }

    /// <summary>
    /// Opens the refund applet only when TotalOverpayments is positive. Otherwise it shows the
    /// localized "NoOverpaymentBalance" message and returns success.
    /// </summary>
    public Result OnRefundOverpayment() {
      
      Result res = Result.Success;
      IApplication CDRApp;
      CDRApp = GetCDRApplicationObject();
      if (CDRApp != null) {
        string cdrAppletName = "";
        cdrAppletName = string.Format("{0}{1}", GetCDRProductFamilyFeeAppletPrefix(CDRApp.CDRProductFamily), "FeeRefundOverpaymentApplet");
        if (CDRApp.CDRProductFamilyApplicationKey > 1 && cdrAppletName.Length > 0) {
          if (CDRApp.TotalOverpayments > 0.0M) {
            res = CallChildApplet(cdrAppletName, new EventDelegate(UpdateFees), new object[] { CDRApp.CDRProductFamilyApplicationKey });
          } else {
            DisplayMessage("NoOverpaymentBalance");
          }
        }
      }
      return res;
    }
    
    /// <summary>
    /// Same flow as refunding an overpayment. Here, though, the message also shows when the built
    /// applet name is empty, because both tests share one condition.
    /// </summary>
    public Result OnTransferOverpayment() {
      Result result = Result.Success;
      IApplication pcdrApp = this.GetCDRApplicationObject();
      if (pcdrApp != null && pcdrApp.CDRProductFamilyApplicationKey > 1) {
        string appletName = "";
        appletName = string.Format("{0}{1}", 
            GetCDRProductFamilyFeeAppletPrefix(pcdrApp.CDRProductFamily), 
            "FeeTransferOverpaymentApplet");
        if (pcdrApp.TotalOverpayments > 0.0M && appletName.Length > 0) {
          result = CallChildApplet(appletName, new EventDelegate(UpdateFees), new object[] { pcdrApp.CDRProductFamilyApplicationKey });
        }
        else {
          this.DisplayMessage("NoOverpaymentBalance");
        }
      }
      return result;
    }

    public Result OnCreateFee() {
      return this.CallFeeChildApplet("FeeCreateApplet");
    }

    /// <summary>
    /// The fee key is taken from keys[0] only when it is a boxed int. Any other value leaves 0, so
    /// no applet opens. The child receives the fee key first, then the family application key.
    /// </summary>
    public Result OnAdjustFee(params object[] keys) {
      Result res = Result.Success;
      int iFeeKey = 0;
      IApplication CDRApp;
      CDRApp = GetCDRApplicationObject();

      if (keys[0] != null && keys[0] is Int32)
        iFeeKey = Converter.CastToInt(keys[0]);

      if (CDRApp != null && iFeeKey > 1) {
        string cdrAppletName = "";
        cdrAppletName = string.Format("{0}{1}", GetCDRProductFamilyFeeAppletPrefix(CDRApp.CDRProductFamily), "AdjustFeeApplet");
        if (CDRApp.CDRProductFamilyApplicationKey > 1 && cdrAppletName.Length > 0) {
          res = CallChildApplet(cdrAppletName, new EventDelegate(UpdateFees), new object[] { iFeeKey, CDRApp.CDRProductFamilyApplicationKey });
        }
      }
      return res;
    }
    
    public Result OnPayFees() {
      return this.CallFeeChildApplet("FeePayApplet");
    }

    public Result OnRefundFee() {
      return this.CallFeeChildApplet("FeeRefundApplet");
    }

    public Result OnRecalculateFee() {
      return this.CallFeeChildApplet("FeeRecalculateApplet");
    }

    public Result OnWaiveFee() {
      return this.CallFeeChildApplet("FeeWaiveApplet");
    }

    /// <summary>
    /// Refunding deposits requires a positive TotalDeposits. Otherwise the localized
    /// "NoDepositBalance" message is shown.
    /// </summary>
    public Result OnRefundDeposits() {
      Result res = Result.Success;
      IApplication CDRApp;
      CDRApp = GetCDRApplicationObject();
      if (CDRApp != null) {
        string cdrAppletName = string.Format("{0}{1}", GetCDRProductFamilyFeeAppletPrefix(CDRApp.CDRProductFamily), "FeeRefundDepositsApplet");
        if (CDRApp.CDRProductFamilyApplicationKey > 1 && cdrAppletName.Length > 0) {
          if (CDRApp.TotalDeposits > 0.0M) {
            res = CallChildApplet(cdrAppletName, new EventDelegate(UpdateFees), new object[] { CDRApp.CDRProductFamilyApplicationKey });
          } else {
            DisplayMessage("NoDepositBalance");
          }
        }
      }
      return res;
    }
    
    /// <summary>
    /// Clearing deposits follows the same rule as refunding them: a positive TotalDeposits is
    /// required, otherwise "NoDepositBalance" is shown.
    /// </summary>
    public Result OnClearDeposits() {
      Result res = Result.Success;
      IApplication CDRApp;
      CDRApp = GetCDRApplicationObject();
      if (CDRApp != null) {
        string cdrAppletName = string.Format("{0}{1}", GetCDRProductFamilyFeeAppletPrefix(CDRApp.CDRProductFamily), "FeeClearDepositsApplet");
        if (CDRApp.CDRProductFamilyApplicationKey > 1 && cdrAppletName.Length > 0) {
          if (CDRApp.TotalDeposits > 0.0M) {
            res = CallChildApplet(cdrAppletName, new EventDelegate(UpdateFees), new object[] { CDRApp.CDRProductFamilyApplicationKey });
          } else {
            DisplayMessage("NoDepositBalance");
          }
        }
      }
      return res;
    }

    public Result OnReversePayment() {
      return this.CallFeeChildApplet("FeeReverseApplet");
    }

    public Result OnVoidPayment() {
      return this.CallFeeChildApplet("FeeVoidApplet");
    }
    public Result OnConfirmPayment() {
      return this.CallFeeChildApplet("FeeConfirmApplet");
    }

    /// <summary>
    /// Accepts an int or long key and widens it to long. It opens the transaction viewer for a
    /// Deposit transaction. UpdateFees is not passed as a callback, so returning from the viewer
    /// does not reload the fees.
    /// </summary>
    public Result OnEscrowTransactionZoom(object[] args) {
      Result result = Result.Success;
      if (args != null && args.Length > 0
            && (args[0] is int || args[0] is long)) {
        long transactionKey = Convert.ToInt64(args[0]);
        result = this.CallChildApplet("Welririx.CDR.TransactionViewerApplet", null, 
            new object[] { 
            FeeTransactionType.Deposit,
            transactionKey});
      }
      return result;
    }
    /// <summary>
    /// Same as the escrow zoom, but opens the transaction viewer for a Payment transaction.
    /// </summary>
    public Result OnPaymentNumberZoom(object[] args) {

      Result result = Result.Success;
      if (args != null && args.Length > 0
            && (args[0] is int || args[0] is long)) {
        long transactionKey = Convert.ToInt64(args[0]);
        result = this.CallChildApplet("Welririx.CDR.TransactionViewerApplet", null, 
            new object[] { 
            FeeTransactionType.Payment,
            transactionKey});
      }
      return result;
    }

    /// <summary>
    /// Clearing the component first keeps values from a previously loaded account from surviving.
    /// The label is written even when LoadByKey reports a failure, and that failure is returned to
    /// the caller.
    /// </summary>
    protected Result SetAccountNumber(int iAccountKey) {
      Result res = Result.Success;
      IAccount pAcct = (IAccount)CompList.GetByID(m_COMPID_ACCOUNT);
      if (pAcct != null) {
        res = pAcct.Clear();
        pAcct.AccountKey = iAccountKey;
        res += pAcct.LoadByKey();
        SetControlValue("labelBillingAccountNumber", pAcct.Number);
      }
      return res;
    }

    /// <summary>
    /// Reads the customer from the shared account component without loading it. The value therefore
    /// reflects whatever SetAccountNumber last loaded, and is empty without the billing license.
    /// </summary>
    protected string GetResponsibleAccountHolderName() {
      string name = string.Empty;

		if (HasCDRBillingLicense) {
			var account = (IAccount)CompList.GetByID(m_COMPID_ACCOUNT);
			if (account != null)
				name = account.Customer;
		}
		return name;
    }

    /// <summary>
    /// With billing, fetches the distinct account keys on this application's fees. The column shows
    /// when there is more than one key, or when the single key differs from the application's own
    /// account. For example, fee accounts 40 and 40 with application account 40 give false, while
    /// 40 and 52 give true. Query failures go to Assert with an account-number message.
    /// </summary>
    private bool ShouldShowAccountNumberColumn() {
      Result res = Result.Success;
      bool showCol = false;
      if (UseCDRBilling) {
        DataSetPager setPager = null;
        DBOperativeCollection selectDBOperativecollection = new DBOperativeCollection();
        DBOperativeCollection whereParameters = new DBOperativeCollection();
        DBOperativeCollection distinctParameters = new DBOperativeCollection();
        CDBSchema schema = null;
        DataSource ds = new DataSource();
        SchemaLoader loader = new SchemaLoader(CurrentUser.GetProvider());
        IApplication application = GetCDRApplicationObject();

        if (application != null && application.Fees != null) {
          // Selection parameters - must include a key field and a count
          selectDBOperativecollection.Add(new IDOperativeByCommonID("CDR",
            "Fee.AccountKey"));

          // Where clause parameters
          whereParameters.Add<IFee>(x => x.Application.ApplicationKey == application.ApplicationKey);

          // Distinct Account Keys
          distinctParameters.Add(new IDOperativeByCommonID("CDR",
            "Fee.AccountKey"));

          // Make Schema                              
          if (res.IsSuccess) {
            res += loader.GenerateSchemaByCommonID("CDR", "Fee", ref schema);
          }

          if (res.IsSuccess) {
            res += loader.AddToSchemaByCommonID("CDR",
              "Fee.Application", ref schema);
          }

          if (res.IsSuccess) {
            res += ds.Init(schema, CurrentUser.GetProvider());
          }

          if (res.IsSuccess) {
            res += ds.Select_AsSingleTable(selectDBOperativecollection, whereParameters,
              null, distinctParameters, null, null, null, out setPager);
          }

          if (res.IsSuccess && setPager != null && setPager.Tables[0].Rows.Count > 0) {
            if (setPager.Tables[0].Rows.Count > 1) {
              showCol = true;
            } else if (Converter.CastToInt(setPager.Tables[0].Rows[0].ItemArray[0]) !=
              application.Account) {
              showCol = true;
            }
          }
        }
      }
      res.Assert("Error attempting to locate account number information");
      return showCol;
    }

    /// <summary>
    /// The application fills a DataTable with billing transactions, which is added to the live grid
    /// when present, or otherwise to the stored grid state.
    /// </summary>
    private Result LoadBillingTransactionsGrid() {
      Result res = Result.Success;
      IApplication app = GetCDRApplicationObject();
      if (app != null) {
        DataTable dt = new DataTable();
        // Add the billing based transactions to the grid
        res += app.LoadFeeTransactionsBilling(ref dt);
        if (dt != null) {
          Grid FeeTransGrid = FindControl<Grid>("gFeeTransactions");
          if (FeeTransGrid != null) {
            res += FeeTransGrid.AddData(dt);
          } else {
            GridState feeTransGridState = GetControlValueContaining<GridState>("gFeeTransactions");
            if (feeTransGridState != null) {
              res += feeTransGridState.AddData(dt);
            }
          }
        }
      }
      return res;
    }

    /// <summary>
    /// Without the billing license or an application type, nothing changes. A live checkbox gets
    /// its checked state only when it is visible. When only the stored control value exists, both
    /// visibility and checked state are written by id containing checkBoxCtrlId.
    /// </summary>
    protected virtual Result SetRespAccountHolderCheckBoxProperties(ICommonApplicationType applicationType, string checkBoxCtrlId) {
      Result res = Result.Success;
      bool visible = false;
      bool check = false;
      if (HasCDRBillingLicense && applicationType != null) {
        res = CDRUtils.GetRespAccountSettings(applicationType, out visible, out check);
        if (res.IsSuccess) {
          var respAcctHolderCheckBox = FindControl<CheckBox>(GetDecoratedName(checkBoxCtrlId));
          if (respAcctHolderCheckBox != null) {
            respAcctHolderCheckBox.IsVisible = visible;
            if (visible) {
              respAcctHolderCheckBox.Checked = check;
            }
          }
          else {
            SetControlAttributeContaining(checkBoxCtrlId, "IsVisible", visible);
            SetControlValueContaining(checkBoxCtrlId, check);
          }
        }
      }
      return res;
    }

    /// <summary>
    /// grid may be a live Grid or a stored GridState. For a stored state, a page command also
    /// changes the column's visibility on the client, because no control is rendered on this
    /// request. The state is refreshed after the column's HideAlways is set from the settings.
    /// </summary>
    protected virtual Result ShowHideRespAccountHolderGridColumn(object grid, 
      ICommonApplicationType applicationType, string primaryApplicantGridColumnId,
        string respAcctHoldGridColumnId) {
      Result res = Result.Success;
      bool visible = false;
      bool check = false;
      var isGrid = grid is Grid;
      // A null grid reaches the GridState cast and yields null. The null test below then keeps
      // gridState from being used.
      var gridState = isGrid ? ((Grid)grid).State : (GridState)grid;

      if (HasCDRBillingLicense && applicationType != null && grid != null) {
        res = CDRUtils.GetRespAccountSettings(applicationType, out visible, out check);
        if (res.IsSuccess) {
          GridColumn respAcctHolderCol =
            gridState.Columns[gridState.GetColumnIndex(respAcctHoldGridColumnId, false)];
          if (respAcctHolderCol != null) {
            respAcctHolderCol.HideAlways = !visible;
            if (!isGrid)
              Page.AddCommand(new CmdChangeGridColumnVisibility(GetDecoratedName(gridState.ID),
                respAcctHolderCol.ID, respAcctHolderCol.HideAlways));                
          }
          gridState.Refresh(true);
        }
      }
      return res;
    }
  }
}
