/*
 * Drives Journal Setup, its budget-number formula popup and the journal-run task settings through
 * the handlers their pages call. The setup tree lists each CDRFeeTransactionType under one of
 * three title nodes. "OnClickNodeModify" makes a node editable, and "DefaultSaveRule" writes that
 * type's row to CDR.JOURNALSETUP. Popups and the formula editor are reached as the child of the
 * last CmdOpenModalWindow command. Popups need a page from AttachPage before their load runs.
 */
using System;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Web.UI;
using Welririx.CDR;
using Welririx.Core;
using Welririx.Core.BatchProcessing;
using Welririx.Core.Data;
using Welririx.EventMaintenance;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Xunit;

namespace Welririx.CDR.Tests
{
    /// <summary>
    /// Journal Setup, its formula popup and the journal-run task settings, run as their pages run them.
    /// </summary>
    public class JournalSetupTests
    {
        /// <summary>
        /// Control id of the transaction-type tree, used by TreeSelectionState to find the tree's
        /// node list and clicked node.
        /// </summary>
        private const string Tree = "trTransGroupsTree";

        private static ManageJournalSetupApplet Open()
        {
            VisualApplet applet;
            Assert.True(AppletManager.Open("Welririx.CDR.ManageJournalSetupApplet", out applet).IsSuccess);
            Assert.True(applet.RunInitialLoad().IsSuccess);
            return (ManageJournalSetupApplet)applet;
        }

        /// <summary>Clicks a tree node (or its context menu entry) as the page does.</summary>
        private static Result Click(ManageJournalSetupApplet applet, CDRFeeTransactionType type, string handler)
        {
            // A transaction-type node's id is its enum value written as a decimal string. The
            // handler's result is returned unasserted, so callers can test refusals as well as
            // successes.
            TreeSelectionState.Of(applet, Tree).ActionNodeId = ((int)type).ToString();
            return applet.InvokeHandler(handler);
        }

        /// <summary>Gives an applet the page its markup declares, with the declared controls.</summary>
        internal static T AttachPage<T>(VisualApplet applet, params Control[] controls) where T : Welririx.UI.Web.Controls.Page, new()
        {
            // The given controls are added first. Then each non-public instance field typed as a
            // Control gets a fresh instance from its parameterless constructor, with its ID set to
            // the field name. That instance is added to the page and stored in the field, standing
            // in for the controls a page's markup declares.
            var page = new T();
            foreach (Control control in controls)
                page.Controls.Add(control);
            foreach (FieldInfo field in typeof(T).GetFields(BindingFlags.NonPublic | BindingFlags.Instance)
                .Where(f => typeof(Control).IsAssignableFrom(f.FieldType)))
            {
                var control = (Control)Activator.CreateInstance(field.FieldType);
                control.ID = field.Name;
                page.Controls.Add(control);
                field.SetValue(page, control);
            }
            // The page is attached only after it is fully populated, so the applet never sees a
            // partly built page.
            applet.Page = page;
            return page;
        }

        private static object Saved(CDRFeeTransactionType type, string column)
        {
            // Reads one column of the saved row for a transaction type. The refusal test expects
            // null when no row has been written.
            return PlanTrackingTests.Scalar("SELECT " + column + " FROM CDR.JOURNALSETUP WHERE FEETRANSACTIONTYPE = " + (int)type);
        }

        private static bool SaveEnabled(VisualApplet applet)
        {
            // The cast requires the "enabled" attribute of btnSave to be present and boolean.
            return (bool)applet.ControlAttributes["btnSave"]["enabled"];
        }

        private static string Shown(ManageJournalSetupApplet applet, string box)
        {
            var journalSetup = (IJournalSetup)applet.CompList.GetByID("JournalSetup");
            // A box set explicitly in the applet is read as it stands. Otherwise the formula's
            // HandlerDisplayName is read from the component, and any box other than
            // ebDebitBudgetNo maps to the Credit formula.
            return applet.ExplicitValues.Contains(box) ? (string)applet.GetControlValue(box)
                : journalSetup.GetProperty<string>((box == "ebDebitBudgetNo" ? "Debit" : "Credit") + "BudgetNumberFormula.HandlerDisplayName");
        }

        /// <summary>Opens the formula popup from a budget number box and lists the event's formulas.</summary>
        private static JournalSetupBudgetNumbersGridApplet OpenPopup(ManageJournalSetupApplet applet, string box)
        {
            // SourceID tells the popup handler which box opened it, so a pick is written back into
            // that box.
            applet.VContext.SourceID = box;
            Assert.True(applet.OnBudgetNumberPopup().IsSuccess);
            var popup = (JournalSetupBudgetNumbersGridApplet)applet.Commands.OfType<CmdOpenModalWindow>().Last().Child;
            // The page is attached before RunInitialLoad, because the popup's grid control lives
            // on that page.
            AttachPage<JournalSetupBudgetNumbersGrid>(popup);
            Assert.True(popup.RunInitialLoad().IsSuccess);
            return popup;
        }

        private static GridState Formulas(VisualApplet popup)
        {
            // The formula grid's state, holding the rows the popup listed.
            return (GridState)popup.GetControlValue("CalcGrid");
        }

        private static object KeyOf(GridState grid, string name)
        {
            // Rows carry the display name in dispName and the key in intName. Single throws on a
            // missing or repeated name, so formula names must be unique in the list.
            return grid.Data.Rows.Cast<DataRow>().Single(r => r["dispName"].ToString() == name)["intName"];
        }

        /// <summary>Writes a new formula through the formula editor of the popup.</summary>
        private static void NewFormula(JournalSetupBudgetNumbersGridApplet popup, string name)
        {
            // The editor is the child of the last modal command. Saving must succeed and close it
            // before the popup is used again.
            Assert.True(popup.CodeNewCalculation().IsSuccess);
            var editor = (CodeEventApplet)popup.Commands.OfType<CmdOpenModalWindow>().Last().Child;
            editor.SetControlValue("ebFormulaName", name);
            editor.SetControlValue("ebFormula", "\"100-\" + 1");
            Assert.True(editor.OnSave().IsSuccess);
            Assert.True(editor.IsClosed);
        }

        [Fact]
        public void Opening_shows_the_title_nodes_and_one_node_per_transaction_type_with_save_disabled()
        {
            var applet = Open();
            var nodes = TreeSelectionState.Of(applet, Tree).Nodes;

            // Only the three title nodes are roots, and they must come in this order.
            Assert.Equal(new[] { "title_tnFeeTrans", "title_tnOverTrans", "title_tnDepTrans" },
                nodes.Where(n => n.ParentId == null).Select(n => n.NodeId).ToArray());
            // Each enum value except None must give exactly one child node. InitialFee sits under
            // the fee title and CdrRefund under the deposit title.
            var types = Enum.GetValues(typeof(CDRFeeTransactionType)).Cast<CDRFeeTransactionType>().Where(t => t != CDRFeeTransactionType.None).ToList();
            Assert.Equal(types.Count, nodes.Count(n => n.ParentId != null));
            Assert.Equal("title_tnFeeTrans", nodes.Single(n => n.NodeId == ((int)CDRFeeTransactionType.InitialFee).ToString()).ParentId);
            Assert.Equal("title_tnDepTrans", nodes.Single(n => n.NodeId == ((int)CDRFeeTransactionType.CdrRefund).ToString()).ParentId);
            // Node text begins with the enum name followed by " - ".
            Assert.StartsWith("InitialFee - ", nodes.Single(n => n.NodeId == ((int)CDRFeeTransactionType.InitialFee).ToString()).Text);
            // Save stays disabled until a node is put into modify mode.
            Assert.False(SaveEnabled(applet));
        }

        [Fact]
        public void Picking_a_formula_from_the_popup_and_saving_stores_it_and_reselecting_shows_it()
        {
            var applet = Open();
            // Modify mode enables both the save button and the debit budget number box.
            Assert.True(Click(applet, CDRFeeTransactionType.Adjustment, "OnClickNodeModify").IsSuccess);
            Assert.True(SaveEnabled(applet));
            Assert.Equal(true, applet.ControlAttributes["ebDebitBudgetNo"]["enabled"]);

            var popup = OpenPopup(applet, "ebDebitBudgetNo");
            var grid = Formulas(popup);
            Assert.True(grid.Data.Rows.Count > 0);
            // The first listed formula is picked, and its key is looked up by display name.
            string name = grid.Data.Rows[0]["dispName"].ToString();
            grid.SelectedKeys.Add(KeyOf(grid, name));
            // OnNavSelect closes the popup and writes the chosen display name into the box that
            // opened it.
            Assert.True(popup.OnNavSelect().IsSuccess);
            Assert.True(popup.IsClosed);
            Assert.Equal(name, applet.GetControlValue("ebDebitBudgetNo"));

            // The credit box is emptied, and the later assertion expects an empty box to be stored
            // as formula key 1.
            applet.SetControlValue("ebCreditBudgetNo", "");
            Assert.True(applet.InvokeHandler("DefaultSaveRule").IsSuccess);
            // The debit column holds the key of the formula picked in the popup.
            Assert.Equal(Convert.ToInt32(KeyOf(grid, name)), Convert.ToInt32(Saved(CDRFeeTransactionType.Adjustment, "DEBITBUDGETNUMBERFORMULA")));
            Assert.Equal(1, Convert.ToInt32(Saved(CDRFeeTransactionType.Adjustment, "CREDITBUDGETNUMBERFORMULA")));
            // A successful save turns the save button off again.
            Assert.False(SaveEnabled(applet));

            // Moving to another node and back reloads Adjustment. Shown accepts either an explicit
            // box value or the formula's display name from the component.
            Assert.True(Click(applet, CDRFeeTransactionType.CdrPayment, "OnSelectNode").IsSuccess);
            Assert.True(Click(applet, CDRFeeTransactionType.Adjustment, "OnSelectNode").IsSuccess);
            Assert.EndsWith("/JournalSetup/JournalSetupTransTypeBdgtNumbers.ascx", applet.ContainerViews["uccDetailInfo"]);
            Assert.Equal(name, Shown(applet, "ebDebitBudgetNo"));
            Assert.StartsWith("Adjustment - ", (string)applet.GetControlValue("ebTranGroupType"));

            // Selecting a title node shows the blank detail view instead of the budget number
            // view.
            TreeSelectionState.Of(applet, Tree).ActionNodeId = "title_tnFeeTrans";
            Assert.True(applet.OnSelectNode().IsSuccess);
            Assert.EndsWith("/JournalSetup/JournalSetupBlank.ascx", applet.ContainerViews["uccDetailInfo"]);
        }

        [Fact]
        public void A_typed_name_that_is_no_formula_of_the_event_is_refused_and_nothing_is_saved()
        {
            var applet = Open();
            // AssignedPayment gets a debit name that matches no formula of the event.
            Click(applet, CDRFeeTransactionType.AssignedPayment, "OnClickNodeModify");
            applet.SetControlValue("ebDebitBudgetNo", "No such formula");
            applet.SetControlValue("ebCreditBudgetNo", "");

            // The save is expected to fail, so its result is not asserted. The refusal shows as
            // the localized InvalidDebit message on the debit box, and no row is written.
            applet.InvokeHandler("DefaultSaveRule");

            Assert.Equal(ServerApplication.Strings.LoadLocalString("InvalidDebit"), applet.ValidationMessages["ebDebitBudgetNo"]);
            Assert.Null(Saved(CDRFeeTransactionType.AssignedPayment, "JOURNALSETUPKEY"));
        }

        [Fact]
        public void Changing_node_with_unsaved_edits_asks_first_and_only_yes_changes_it()
        {
            var applet = Open();
            // PlanCopy is left with unsaved edits, so selecting CdrRefund does not switch yet but
            // raises a Yes/No box.
            Click(applet, CDRFeeTransactionType.PlanCopy, "OnClickNodeModify");
            Click(applet, CDRFeeTransactionType.CdrRefund, "OnSelectNode");
            Assert.StartsWith("PlanCopy", (string)applet.GetControlValue("ebTranGroupType"));

            var box = applet.Commands.OfType<CmdShowMessageBox>().Last();
            Assert.Equal(CmdShowMessageBox.MessageBoxType.YesNo, box.Type);
            // The same box is answered twice: "No" keeps PlanCopy shown, then "Yes" moves to
            // CdrRefund.
            box.Callback("No");
            Assert.StartsWith("PlanCopy", (string)applet.GetControlValue("ebTranGroupType"));
            box.Callback("Yes");
            Assert.StartsWith("CdrRefund", (string)applet.GetControlValue("ebTranGroupType"));
        }

        [Fact]
        public void The_popup_writes_new_formulas_and_refuses_to_delete_one_a_journal_setup_uses()
        {
            var applet = Open();
            Click(applet, CDRFeeTransactionType.OverpaymentInvoice, "OnClickNodeModify");
            var popup = OpenPopup(applet, "ebCreditBudgetNo");
            // Two formulas are written. "Used Formula" is then picked for the credit box and
            // saved, so a journal setup row refers to it.
            NewFormula(popup, "Used Formula");
            NewFormula(popup, "Spare Formula");
            var grid = Formulas(popup);
            Assert.Contains("Spare Formula", grid.Data.Rows.Cast<DataRow>().Select(r => r["dispName"].ToString()));

            grid.SelectedKeys.Add(KeyOf(grid, "Used Formula"));
            popup.OnNavSelect();
            // The debit box is emptied, so only the credit formula is set when saving.
            applet.SetControlValue("ebDebitBudgetNo", "");
            Assert.True(applet.InvokeHandler("DefaultSaveRule").IsSuccess);

            // The popup is reopened so its grid lists the formulas as they are now.
            popup = OpenPopup(applet, "ebCreditBudgetNo");
            grid = Formulas(popup);
            // A deletion is requested by putting the row key into DeletedKeys before calling
            // OnDeleteCalculation.
            grid.DeletedKeys.Add(KeyOf(grid, "Used Formula"));
            popup.OnDeleteCalculation();
            // The formula in use is refused with the localized CannotDeleteRecord message and
            // stays in the list.
            Assert.Equal(ServerApplication.Strings.LoadLocalString("JournalSetupBudgetNumbersGridApplet_CannotDeleteRecord"),
                popup.Commands.OfType<CmdShowMessageBox>().Last().Message);
            Assert.Contains("Used Formula", Formulas(popup).Data.Rows.Cast<DataRow>().Select(r => r["dispName"].ToString()));

            // The grid is read again so the spare formula's key comes from its current rows.
            grid = Formulas(popup);
            grid.DeletedKeys.Add(KeyOf(grid, "Spare Formula"));
            Assert.True(popup.OnDeleteCalculation().IsSuccess);
            // The grid is refreshed before the check, so the removed formula's absence is read
            // from fresh data.
            popup.RefreshGrid();
            Assert.DoesNotContain("Spare Formula", Formulas(popup).Data.Rows.Cast<DataRow>().Select(r => r["dispName"].ToString()));
        }

        [Fact]
        public void The_formula_popup_opened_with_only_owner_and_event_lists_the_formulas()
        {
            VisualApplet popup;
            // The popup is opened on its own, with no parent applet, given only the owner and
            // event names, and must still list formulas.
            Assert.True(AppletManager.Open("Welririx.CDR.JournalSetupBudgetNumbersGridApplet", out popup,
                "Welririx.CDR.JournalSetup", "CdrBudgetNumberFormula").IsSuccess);
            AttachPage<JournalSetupBudgetNumbersGrid>(popup);
            Assert.True(popup.RunInitialLoad().IsSuccess);
            Assert.True(Formulas(popup).Data.Rows.Count > 0);
        }

        [Fact]
        public void The_journal_run_task_settings_open_in_the_task_host_and_validate()
        {
            VisualApplet applet;
            // The task applet is made with Create and started through InitViewEx with a bare
            // config. Its view url must be the task config page under ~/CDR/, and OnValidate must
            // pass on that config.
            Assert.True(AppletManager.Create("Welririx.CDR.CreateCdrJournalRunTaskManagerApplet", out applet).IsSuccess);
            var task = (ITaskApplet)applet;
            Assert.True(task.InitViewEx(null, "task", "<config/>").IsSuccess);
            Assert.Equal("~/CDR/" + task.TaskConfigPageName, applet.ViewUrl);
            Assert.True(task.OnValidate().IsSuccess);
        }
    }
}
