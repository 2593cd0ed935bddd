/*
 * Runs the Journal Setup page as a tree of fee transaction types grouped under three title nodes,
 * with a detail area that shows the journal setup record of the chosen type. Selecting a node
 * loads or creates that record in a shared IJournalSetup component, swaps in the detail control
 * and fills its type label. Modify enables the budget number boxes and the save buttons, and a
 * popup grid can pick a formula for either box. Save checks the typed formula names against the
 * handlers of one event, then adds or updates the record. IsDirty and SaveClose live in applet
 * state, and the popup's source control id passes through the session between the popup's open and
 * close handlers.
 */
using System;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Data;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;

namespace Welririx.CDR
{
	/// <summary>
	/// This is the applets class for ManageJournalSetupApplet
	/// </summary>
	public class ManageJournalSetupApplet : VisualApplet
	{
		/// <summary>
		/// Id of the tree control, used both to read the selection and as the target of the
		/// node-adding commands; it has to match the trTransGroupsTree field on the page.
		/// </summary>
		private const string m_TreeId = "trTransGroupsTree";
		private const string m_DEFAULT_NAVIGATION_BAR = "NavTop";
		/// <summary>
		/// Key of the IJournalSetup component in CompList; every handler fetches this same
		/// instance, so loads, popup choices and formula checks all land on it until it is saved.
		/// </summary>
		private const string m_Component = "JournalSetup";
		private const string m_JournalSetupCollection = "JournalSetupCollection";
		/// <summary>
		/// Title node ids start with this prefix, so they never look like a type node id;
		/// Enum.Parse rejects them and selecting a title gives None and the blank view.
		/// </summary>
		private const string _titlePrefix = "title_";

        protected override string PageUrl => PagePath + "/JournalSetup/ManageJournalSetup.aspx";

        /// <summary>
        /// The key includes the instance id, so two open instances of this applet keep separate
        /// popup source entries in the session.
        /// </summary>
        protected string SessionPopupSource => VContext.InstanceId+"_SOURCE";
        
#region States  
		/// <summary>
		/// A missing state value reads as false. OnClickNodeModify sets it, and a successful save
		/// or a confirmed node change clears it; while it is true, OnSelectNode asks before
		/// switching.
		/// </summary>
		protected bool IsDirty
		{
			get
			{
				if (GetStateValue("IsDirty") == null) return false;
				return (bool) GetStateValue("IsDirty");
			}
			set { SaveStateValue("IsDirty", value); }
		}

		/// <summary>
		/// True only while OnSaveClose runs DefaultSaveRule, telling it to close the applet instead
		/// of redisplaying the record.
		/// </summary>
		protected bool SaveClose
		{
			get
			{
				if (GetStateValue("SaveClose") == null) return false;
				return (bool) GetStateValue("SaveClose");
			}
			set { SaveStateValue("SaveClose", value); }
		}
#endregion
		
		///<summary>
		///	Default Constructor
		///</summary>
		public ManageJournalSetupApplet()
		{
			PageValidationMode = PageValidationMode.Strict;
		}

		///<summary>
		///	Setups the defaults for the Manage Journal Setup Applet
		///</summary>
		protected override Result SetDefaultValues()
		{
			// The applet's components are created only if the base defaults succeeded.
			var result = base.SetDefaultValues();

			// Creates the objects needed by this applet
			if (result.IsSuccess)
			{
				var jornal_Setup = ServerApplication.NewComponent<IJournalSetup>();
				CompList.Add(jornal_Setup, m_Component);
				if (result.IsSuccess)
				{
					var journalSetupCollection = ServerApplication.NewComponent<IJournalSetupCollection>();
					CompList.Add(journalSetupCollection, m_JournalSetupCollection);
				}
			}

			return result;
		}

		///<summary>
		///	Cleaning Up the State Settings
		///</summary>
		protected override void CleanUpStateSettings()
		{
			// Clears this applet's own state and session entries before the base cleanup runs.
			ClearStateValue("IsDirty");
			ClearStateValue("SaveClose");
			ClearStateValue(SessionPopupSource);
			base.CleanUpStateSettings();
		}

		///<summary>
		///	Setting the landing page for this applet
		///</summary>
		public override Result InitView()
		{
			//
			// Loads and display ManageJournalSetup.aspx
			//
			var result = SetViewPage(PageUrl);
			return result;
		}

		///<summary>
		/// Initial loading for this applet
		///</summary>
		protected override Result InitialLoad()
		{
			var result = base.InitialLoad();
			// The tree is filled only if the base load and the tab title succeeded; the save
			// buttons start disabled because no record is being edited yet.
			result += SetViewTabTitle("Journal Setup");
			if (result.IsSuccess)
			{
				result += LoadJournalSetupNodes();
				result += DisableSaveButton(true);
			}

			return result;
		}

		/// <summary>
		/// With no tree selection it returns success and does nothing. When there are unsaved
		/// edits, it opens a Yes/No box with No as the default and leaves OnConfirmChangeNode to
		/// finish the switch.
		/// </summary>
		public Result OnSelectNode()
		{
			var result = Result.Success;
			var treeSelectionState = GetControlValue(m_TreeId) as TreeSelectionState;
			if (treeSelectionState != null)
			{
				if (!IsDirty)
				{
					var nodeId = string.Empty;
					// For a type node the id is the enum's numeric value, such as the text written
					// by ToString("d"), which the parse accepts.
					nodeId = treeSelectionState.ActionNodeId.ToString().Trim();
					var tranType = getFeeTransactionEnumType(nodeId);
					result = ShowJournalInformationSwap(tranType);
				}
				else
				{
					result += OpenMessageBox(LoadLocalString("Warning"),
						CmdShowMessageBox.MessageBoxType.YesNo, OnConfirmChangeNode,
						CmdShowMessageBox.MessageBoxButton.No);
				}
			}

			return result;
		}

		public Result OnConfirmChangeNode(params object[] p_parameters)
		{
			var result = Result.Success;

			// Only an answer of exactly "Yes" drops the edits; any other answer, or no parameters,
			// keeps the current view. Since IsDirty is cleared first, the repeated OnSelectNode
			// call takes the clean branch and does not ask again.
			if (p_parameters != null && p_parameters.Length > 0 &&
			    Converter.CastToString(p_parameters[0]).Equals("Yes"))
			{
				IsDirty = false;
				IsClean = true;
				result = OnSelectNode();
			}

			return result;
		}

		private CDRFeeTransactionType getFeeTransactionEnumType(string id)
		{
			// Unparsable ids, such as the title node ids, map to None, which callers treat as "no
			// transaction type" and show the blank view.
			var tranType = CDRFeeTransactionType.None;
			try
			{
				// The case-insensitive parse accepts both enum names, as passed by
				// LoadJournalSetupNodes, and numeric ids from type nodes.
				tranType = (CDRFeeTransactionType)Enum.Parse(typeof(CDRFeeTransactionType), id, true);
			}
			catch (ArgumentException)
			{
			}

			return tranType;
		}

		/// <summary>
		/// This is the same logic as the dll function ShowJournalInformation. As you need to set the view to clear the 
		/// problem of setting control value to non existing controls. So that is the reason for the rewrite of the function
		/// into here.
		/// </summary>
		public Result ShowJournalInformationSwap(CDRFeeTransactionType tranType)
		{
			var result = Result.Success;
			var journalSetup = (IJournalSetup)CompList.GetByID(m_Component);

			//
			// Loads the tranType JournalSetup record. If journal setup record doesn't exist creates one
			//
			if (tranType != CDRFeeTransactionType.None)
			{
				// The record is loaded into the shared component before the view is swapped; the
				// type label is set after SwapView because the box only exists once the new
				// control is in place. The label reads, for example, "PlanCopy - " followed by the
				// localized text for PlanCopy.
				result = GetJournalSetup(journalSetup, tranType);
				//
				// Loads the ascx based on the Applet PagePath
				result += SwapView("uccDetailInfo",
					PagePath + "/JournalSetup/JournalSetupTransTypeBdgtNumbers.ascx");
				//
				// Sets the control values
				result += SetControlValueContaining(GetDecoratedName("ebTranGroupType"),
					tranType.ToString("F") + " - " + LoadLocalString(tranType.ToString("F")));
			}
			else
			{
				// None clears the shared component and shows the blank control.
				result = journalSetup.Clear();
				result += SwapView("uccDetailInfo",
					PagePath + "/JournalSetup/JournalSetupBlank.ascx");
			}

			if (result.IsSuccess)
			{
				// Save is disabled after every successful display, so a caller that wants editing,
				// like OnClickNodeModify, must enable it again afterwards.
				DisableSaveButton(true);
			}

			return result;
		}

		/// <summary>
		///	Gets the Jornal Setup for this particular transaction type. If not crate a new component.
		/// </summary>
		private Result GetJournalSetup(IJournalSetup journalSetup, CDRFeeTransactionType tranType)
		{
			var result = Result.Success;

			// A new collection is loaded with one condition, FeeTransactionType equal to the
			// requested type.
			var list = NewComponent<IJournalSetupCollection>();

			var conds = new DBOperativeCollection();
			conds.Add<IJournalSetup>(x => x.FeeTransactionType == tranType);
			result = list.Load(conds);

			// Exactly one match copies its key into the shared component and loads it by key. Any
			// other count with data is a terminating error. No data clears the component and
			// stamps the type, so the record is new when saved. A failed load is returned as it
			// is.
			if (result.IsSuccess && !result.IsNoDataFound)
			{
				if (list.Count == 1)
				{
					journalSetup.JournalSetupKey = ((list[0] as IJournalSetup)).JournalSetupKey;
					result = journalSetup.LoadByKey();
				}
				else
				{
					result = new Result(-1L, ResultSeverity.Terminating,
						"Invalid Journal Setup count found in the database");
				}
			}
			else if (result.IsSuccess)
			{
				result = journalSetup.Clear();
				journalSetup.FeeTransactionType = tranType;
			}

			return result;
		}

		/// <summary>
		/// Convert Type To String
		/// </summary>
		public string ConvertTypeToString(CDRFeeTransactionType tranType)
		{
			return tranType.ToString("F");
		}

		public Result OnCloseRule()
		{
			return DefaultCloseRule();
		}

		private Result LoadJournalSetupNodes()
		{
			var result = Result.Success;

			//
			// To avoid duplicate node names because of the enum CDRFeeTransactionType
			//
			var tnFeeTrans = _titlePrefix + "tnFeeTrans";
			// The three title roots are added first because type nodes attach to their ids; the
			// type nodes are added only if all three title results succeeded.
			result = CreateTitleNode(tnFeeTrans, LoadLocalString("FeeTransactions"));

			var tnOverTrans = _titlePrefix + "tnOverTrans";
			result += CreateTitleNode(tnOverTrans, LoadLocalString("OverTransactions"));

			var tnDepTrans = _titlePrefix + "tnDepTrans";
			result += CreateTitleNode(tnDepTrans, LoadLocalString("DepositTransactions"));

			//
			// Fill tree with all types except CDRFeeTranType.None
            // Fee transactions are those with values of 6 to 9
            // Over transactions are 10, 11, 12 and 14
            // Deposit transactions are those between 1 and 5.
			//
			if (result.IsSuccess)
			{

				// Each enum name is parsed back to its value to pick a parent. A member not listed
				// in the switch keeps an empty parent id and is still added unless it is None.
				foreach (var name in Enum.GetNames(typeof(CDRFeeTransactionType)))
				{
					var parentNodeId = "";
					var enumValue = getFeeTransactionEnumType(name);
					switch (enumValue)
					{
						case CDRFeeTransactionType.InitialFee:
						case CDRFeeTransactionType.Adjustment:
						case CDRFeeTransactionType.AssignedPayment:
						case CDRFeeTransactionType.PlanCopy:
							parentNodeId = tnFeeTrans;
							break;
						case CDRFeeTransactionType.OverpaymentReapplyIn:
						case CDRFeeTransactionType.OverpaymentTransferIn:
						case CDRFeeTransactionType.OverpaymentInvoice:
						case CDRFeeTransactionType.OverpaymentRefund:
							parentNodeId = tnOverTrans;
							break;
						case CDRFeeTransactionType.CdrPayment:
						case CDRFeeTransactionType.CdrAdjustment:
						case CDRFeeTransactionType.CdrTransferOut:
						case CDRFeeTransactionType.CdrRefund:
						case CDRFeeTransactionType.CdrTransferIn:
							parentNodeId = tnDepTrans;
							break;
					}

					if (enumValue != CDRFeeTransactionType.None)
					{
						result += CreateTypeNode(enumValue, name, parentNodeId);
					}

				}
			}

			return result;
		}

		private Result CreateTitleNode(string id, string displayName)
		{
			var result = Result.Success;
			// Nodes are not built directly; each one is queued on the page as a command against
			// the tree id.
			var treeNode = new TreeNodeWeb(id, displayName);
			treeNode.IconUrl = "none";

			result += Page.AddCommand(new CmdAddRootTreeNode(m_TreeId, treeNode));

			return result;
		}

		private Result CreateTypeNode(CDRFeeTransactionType tranType, string displayName, string parentID)
		{
			var result = Result.Success;

			// The node id is the numeric enum value and the text is the name plus its localized
			// string. The "Modify" context item calls OnClickNodeModify by name, and nameof keeps
			// that link in step if the method is renamed.
			var treeNode = new TreeNodeWeb(tranType.ToString("d"),
				displayName + " - " + LoadLocalString(displayName));
			treeNode.IconUrl = "none";
			treeNode.MightHaveChildren = false;
			treeNode.ContextMenu.Add(new MenuCommand("Modify", nameof(OnClickNodeModify)));

			result += Page.AddCommand(new CmdAddTreeNode(m_TreeId, parentID, treeNode, false));

			return result;
		}

		/// <summary>
		/// Unlike OnSelectNode, it does not ask for confirmation when edits are pending. IsDirty is
		/// set first, and after the view is shown the save buttons and both budget number boxes are
		/// enabled again.
		/// </summary>
		public Result OnClickNodeModify()
		{
			var result = Result.Success;
			var treeSelectionState = GetControlValue(m_TreeId) as TreeSelectionState;
			var nodeId = NullDefault.StringDefault;
			if (treeSelectionState != null)
			{
				IsDirty = true;
				nodeId = treeSelectionState.ActionNodeId.ToString().Trim();
				var tranType = getFeeTransactionEnumType(nodeId);
				result += ShowJournalInformationSwap(tranType);
				result += DisableSaveButton(false);
				result += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("ebDebitBudgetNo"), "enabled", true));
				result += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("ebCreditBudgetNo"), "enabled", true));
			}

			return result;
		}

		# region Save Button Events
		public Result OnSaveClose()
		{
			SaveClose = true;
			// The flag is reset after the save whatever the outcome.
			var result = DefaultSaveRule();
			// A failed save stays open; a later plain Save must not close.
			SaveClose = false;
			return result;
		}

		/// <summary>
		/// This is the default save rule it will ask the current component being displayed if save should proceed  
		/// </summary>
		public override Result DefaultSaveRule()
		{
			var result = Result.Success;

			var validFormula = false;
			var validFormula2 = false;
			// Both flags must come back true, and the result must succeed, before anything is
			// written.
			result += ValidateFormulasForSave(out validFormula, out validFormula2);

			if (result.IsSuccess && validFormula != false && validFormula2 != false)
			{
				var journalSetup = (IJournalSetup)CompList.GetByID(m_Component);
				// A key above 1 is taken as a stored record and updated; anything else is added.
				if (journalSetup.JournalSetupKey > 1)
				{
					result = journalSetup.Update();
				}
				else
				{	
					result = journalSetup.Add();
				}

				if (result.IsSuccess)
				{
					// On a plain save, the same type is shown again to refresh the view, save is
					// disabled and the page is marked clean.
					if (SaveClose)
					{
						result = DefaultCloseRule();
					}
					else
					{
						result = ShowJournalInformationSwap(journalSetup.FeeTransactionType);
						result += DisableSaveButton(true);
						IsDirty = false;
						IsClean = true;
					}
				}
			}
			else if (!validFormula)
			{
				result += Page.AddCommand(new CmdSetValidationMsg(GetDecoratedName("ebDebitBudgetNo"), LoadLocalString("InvalidDebit")));
			}
			else if (!validFormula2)
			{
				result += Page.AddCommand(new CmdSetValidationMsg(GetDecoratedName("ebCreditBudgetNo"), LoadLocalString("InvalidCredit")));
			}
			else
			{
				result += OpenMessageBox(LoadLocalString("FailToValidate"));
			}
			return result;
		}

		/// <summary>
		/// Validates the Debit and Credit Formulas of this JournalSetup, if valid sets the new properties
		/// </summary>
		public Result ValidateFormulasForSave(out bool isDebitFormulaValid, out bool isCreditFormulaValid)
		{
			var result = Result.Success;
			var journalSetup = (IJournalSetup)CompList.GetByID(m_Component);
			isDebitFormulaValid = false;
			isCreditFormulaValid = false;
			// If either box gives null, both flags stay false and the component is left as it was.
			var debitFormulaName = GetControlValue(GetDecoratedName("ebDebitBudgetNo"));
			var creditFormulaName = GetControlValue(GetDecoratedName("ebCreditBudgetNo"));
			var p_sHandlerIDDebit = "";
			var p_sHandlerIDCredit = "";
			if (debitFormulaName != null)
			{
				p_sHandlerIDDebit = debitFormulaName.ToString();
			}

			if (creditFormulaName != null)
			{
				p_sHandlerIDCredit = creditFormulaName.ToString();
			}
			var iHandlerKeyDebit = 1;
			var iHandlerKeyCredit = 1;
            
			if (debitFormulaName != null && creditFormulaName != null)
			{
				// A blank name is valid and means no formula: the formula is cleared and its
				// handler key reset to 1. Otherwise the name is looked up, and on a match the key
				// is set and the formula loaded; a name with no match leaves the formula as it
				// was.
				if (p_sHandlerIDDebit.Trim().Equals(""))
				{
					isDebitFormulaValid = true;
					journalSetup.DebitBudgetNumberFormula.Clear();
					journalSetup.DebitBudgetNumberFormula.HandlerKey = iHandlerKeyDebit;
				}
				else
				{
					isDebitFormulaValid = ValidateFormulaID(p_sHandlerIDDebit,out iHandlerKeyDebit);
					if (isDebitFormulaValid)
					{
						journalSetup.DebitBudgetNumberFormula.HandlerKey = iHandlerKeyDebit;
						journalSetup.DebitBudgetNumberFormula.Load();
					}
				}
				// The credit side follows the same rules as the debit side.
				if (p_sHandlerIDCredit.Trim().Equals(""))
				{
					isCreditFormulaValid = true;
					journalSetup.CreditBudgetNumberFormula.Clear();
					journalSetup.CreditBudgetNumberFormula.HandlerKey = 1;
				}
				else
				{
					isCreditFormulaValid = ValidateFormulaID(p_sHandlerIDCredit,out iHandlerKeyCredit);
					if (isCreditFormulaValid)
					{
						journalSetup.CreditBudgetNumberFormula.HandlerKey = iHandlerKeyCredit;
						journalSetup.CreditBudgetNumberFormula.Load();
					}
				}
				
			}
			return result;
		}
		/// <summary>
		/// This Method checks if the given HandlerID exists in the database and returns the HandlerKey for that ID
		/// </summary>
		private bool ValidateFormulaID(string p_sHandlerID, out int iHandlerKey)
		{
            // Returns false with a key of 1 when no handler matches. The handlers come from the
            // "CdrBudgetNumberFormula" event of the JournalSetup business object; names are
            // compared by exact, case-sensitive equality and the first match wins.
            iHandlerKey = 1;
			var returnState = false;
			var journalSetup = (IJournalSetup)CompList.GetByID(m_Component);
			var eventName = "CdrBudgetNumberFormula";
			IWelririxEvent formulaEvent = (IWelririxEvent)ServerApplication.NewComponent("Welririx.Core.WelririxEvent", null, CurrentUser);
			formulaEvent.ProductFamilyName = Moniker.GetFamilyName("Welririx.CDR.JournalSetup");
			formulaEvent.BusinessObjectName = Moniker.GetCompName("Welririx.CDR.JournalSetup");
			formulaEvent.Name = eventName;
			formulaEvent.Load();

        foreach (IEventHandler ihandler in formulaEvent.AssociatedEvents)
        {
            if(ihandler.HandlerDisplayName.Equals(p_sHandlerID))
            {
                returnState = true;
                iHandlerKey = ihandler.HandlerKey;
                break;
            }
         }

			return returnState;
		}
		# endregion
		

		/// <summary>
		/// This  is called when the formula popup button is pressed.
		/// </summary>
		public Result OnBudgetNumberPopup()
		{
			var result = Result.Success;
			var fieldName = "";
			// Saves the id of the control that opened the popup, so the close handler knows which
			// box to fill; that handler reads it and removes it.
			VContext.Session[SessionPopupSource] = VContext.SourceID;
			var jornalSetup = (IJournalSetup)CompList.GetByID(m_Component);
			{
				fieldName = "CdrBudgetNumberFormula";
			}

			// Opens the grid applet for the event name with OnBudgetNumberPopupClosed as its
			// callback.
			result += CallChildApplet("Welririx.CDR.JournalSetupBudgetNumbersGridApplet", OnBudgetNumberPopupClosed,
				"Welririx.CDR.JournalSetup", fieldName, "Formula Popup", 0, 0, 0);

			return result;
		}

		/// <summary>
		/// This is called when the popup form closes
		/// </summary>
		public Result OnBudgetNumberPopupClosed(params object[] p_GridState)
		{
			var result = Result.Success;
			var sourceID = "";
			var jornalSetup = (IJournalSetup)CompList.GetByID(m_Component);
			// The session entry is removed even if no row is chosen.
			if (VContext.Session[SessionPopupSource] != null)
			{
				sourceID = (string)VContext.Session[SessionPopupSource];
				VContext.Session.Remove(SessionPopupSource);
			}

			if (p_GridState != null && p_GridState.Length > 0)
			{
				var gridState = p_GridState[0] as GridState;
				if (gridState != null && gridState.SelectedKey != null)
				{
					double i;
					var key = 0;
					// The key is parsed as an integer-style number in invariant culture, so "42"
					// gives 42; text that fails to parse adds a terminating error and nothing is
					// changed.
					if (double.TryParse(gridState.SelectedKey.ToString(),
						System.Globalization.NumberStyles.Integer, 
						System.Globalization.NumberFormatInfo.InvariantInfo, out i))
					{
						key = Convert.ToInt32(i);
					}
					else
					{
						result += new Result(this, 345891620224975, ResultSeverity.Terminating,
							ServerApplication.Strings.LoadLocalString("ManageJournalSetupApplet_KeyRequired"));
					}
					if (result.IsSuccess)
					{
						// Keys of 1 or less are ignored, since 1 is the no-formula key. The source
						// id decides debit or credit. Only a changed key enables save, stores the
						// key and writes the chosen row's "dispName" cell into the box.
						if (key > 1)
						{

							if ((sourceID != null) && sourceID.Contains("ebDebitBudgetNo"))
							{
								var prevKey = jornalSetup.DebitBudgetNumberFormula.HandlerKey;
								if (!prevKey.Equals(key))
								{
                                    result += DisableSaveButton(false);
                                    jornalSetup.DebitBudgetNumberFormula.HandlerKey = key;
                                    result += SetControlValue(sourceID, gridState.SelectedRows[0].Cells["dispName"].Value.ToString());
								}
							}
							else
								if ((sourceID != null) && sourceID.Contains("ebCreditBudgetNo"))
								{	
									if (!jornalSetup.CreditBudgetNumberFormula.HandlerKey.Equals(key))
									{
                                        result += DisableSaveButton(false);
                                        jornalSetup.CreditBudgetNumberFormula.HandlerKey = key;
                                        result += SetControlValue(sourceID, gridState.SelectedRows[0].Cells["dispName"].Value.ToString());
									}
								}
						}
					}
				}
			}

			return result;
		}
        /// <summary>
        /// Save and Save &amp; Close are always enabled or disabled together.
        /// </summary>
        private Result DisableSaveButton(bool disable)
        {
            var result = Result.Success;
            result += Page.AddCommand(new CmdSetInternalButtonDisabled("btnSave", disable));
            result += Page.AddCommand(new CmdSetInternalButtonDisabled("btnSaveClose", disable));
            return result;
        }
	}
}
