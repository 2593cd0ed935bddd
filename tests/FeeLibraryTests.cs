/*
 * Drives the fee library applet of one product family through the same handler calls its pages
 * make. Each test then checks the result in the applet's tree state and component list, and in the
 * CDR tables through PlanTrackingTests.Scalar. Open builds and loads the applet. Click records the
 * tree node before a handler runs, because the handlers read the clicked node from
 * TreeSelectionState instead of taking it as an argument. AddVersion walks the version modal from
 * opening to save.
 */
using System;
using System.Data;
using System.Linq;
using Welririx.CDR;
using Welririx.Core;
using Welririx.Core.Data;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Xunit;

namespace Welririx.CDR.Tests
{
    /// <summary>
    /// The fee library of a family: its tree, fee types and their versions, run as the pages run them.
    /// </summary>
    public class FeeLibraryTests
    {
        /// <summary>
        /// Control id of the fee library tree, used by TreeSelectionState to find the tree's node
        /// list and clicked node.
        /// </summary>
        private const string Tree = "trFeeLibraryTree";

        /// <summary>
        /// The applet name is built from the family, so "Building" opens
        /// Welririx.CDR.FeeLibraryBuildingApplet. Opening and the initial load must both succeed
        /// before the cast.
        /// </summary>
        private static FeeLibraryApplet Open(string family)
        {
            VisualApplet applet;
            Assert.True(AppletManager.Open("Welririx.CDR.FeeLibrary" + family + "Applet", out applet).IsSuccess);
            Assert.True(applet.RunInitialLoad().IsSuccess);
            return (FeeLibraryApplet)applet;
        }

        private static void Click(FeeLibraryApplet applet, string nodeId, string handler)
        {
            // The handler acts on whatever node is stored as ActionNodeId, so it must be set
            // first. Class nodes use ids of the form "ROOT@@" plus the class name.
            TreeSelectionState.Of(applet, Tree).ActionNodeId = nodeId;
            Assert.True(applet.InvokeHandler(handler).IsSuccess);
        }

        /// <summary>Adds a version in the version modal, as its page does.</summary>
        private static void AddVersion(FeeLibraryApplet applet, DateTime effective, decimal amount)
        {
            // Opening the modal must set ModalUrl to the version edit page. The three type
            // drop-downs are set before RunInitialLoad, so the modal loads with them already
            // chosen.
            Assert.True(applet.OnCreateFeeTypeVersion().IsSuccess);
            Assert.EndsWith("/FeeLibraryFeeTypeVersionEditPage.aspx", applet.ModalUrl);
            applet.SetControlValue("ddbValueType", "Decimal");
            applet.SetControlValue("ddbQtyType", "Decimal");
            applet.SetControlValue("ddbMinBalanceType", "Decimal");
            Assert.True(applet.RunInitialLoad().IsSuccess);
            // The version being edited is taken from the component list after the load, and its
            // date and amount are set on it directly.
            var version = (IFeeTypeVersion)applet.CompList.GetByID("FeeTypeVersion");
            version.SetProperty("EffectiveDate", effective);
            version.SetProperty("Amount", amount);
            // The save result is not asserted, so a refused save leaves the modal open for the
            // caller to inspect, as the duplicate-date test does.
            applet.InvokeHandler("OnSaveFeeTypeVersion");
        }

        [Fact]
        public void The_tree_lists_the_fee_classes_and_a_class_shows_its_fee_types()
        {
            var applet = Open("Building");
            var nodes = TreeSelectionState.Of(applet, Tree).Nodes;
            // Class nodes exist right after opening. AtCostInspection hangs under AtCost, so
            // classes can nest more than one level.
            Assert.Contains(nodes, n => n.NodeId == "ROOT@@Standard");
            Assert.Contains(nodes, n => n.NodeId == "ROOT@@AtCostInspection" && n.ParentId == "ROOT@@AtCost");

            // Fee type nodes appear only after their class is expanded. The fee node is found by
            // its text prefix, which is the code followed by " - ".
            Click(applet, "ROOT@@Standard", "OnExpandTreeNode");
            TreeNodeWeb feeNode = nodes.Single(n => n.ParentId == "ROOT@@Standard" && n.Text.StartsWith("STD01 - "));

            // Selecting a class node swaps the detail container to the fee types grid and loads
            // that class's fee types under "FeeTypes".
            Click(applet, "ROOT@@Standard", "OnSelectTreeNode");
            Assert.EndsWith("/FeeLibraryFeeTypesGridPage.ascx", applet.ContainerViews["uccDetailInfo"]);
            var feeTypes = (IFeeTypeCollection)applet.CompList.GetByID("FeeTypes");
            Assert.Contains(feeTypes.Cast<IFeeType>(), f => f.FeeCode == "STD01");

            // Selecting a fee type node shows the standard fee type edit page, with the fee type
            // and its versions loaded under "FeeType".
            Click(applet, feeNode.NodeId, "OnSelectTreeNode");
            Assert.EndsWith("/FeeLibraryStandardFeeTypeEditPage.ascx", applet.ContainerViews["uccDetailInfo"]);
            var feeType = (IFeeType)applet.CompList.GetByID("FeeType");
            Assert.Equal("STD01", feeType.FeeCode);
            Assert.True(feeType.FeeTypeVersions.Count > 0);
        }

        [Fact]
        public void A_fee_type_is_added_with_its_first_version_edited_and_deleted_after_the_confirmation()
        {
            var applet = Open("Planning");
            // The create handler on the Standard class puts a new fee type into the component
            // list. The same object is edited again later in the update step.
            Click(applet, "ROOT@@Standard", "OnSelectCreateFeeTypeStandard");
            var feeType = (IFeeType)applet.CompList.GetByID("FeeType");
            feeType.SetProperty("FeeCode", "T01");
            feeType.SetProperty("FeeDescription", "Test Fee");
            // A version is added before the first save. A successful version save clears ModalUrl,
            // which the next line checks.
            AddVersion(applet, new DateTime(2026, 1, 1), 75m);
            Assert.Null(applet.ModalUrl);
            Assert.True(applet.InvokeHandler("OnSave").IsSuccess);

            // The key is looked up by code together with the family's integer value, so the query
            // is limited to the Planning family.
            object key = PlanTrackingTests.Scalar("SELECT FEETYPEKEY FROM CDR.FEETYPE WHERE FEECODE = 'T01' AND CDRPRODUCTFAMILY = " + (int)CDRProductFamily.Planning);
            Assert.NotNull(key);
            Assert.Equal(75m, Convert.ToDecimal(PlanTrackingTests.Scalar("SELECT AMOUNT FROM CDR.FEETYPEVERSION WHERE FEETYPEKEY = " + key)));
            // After the save, the tree holds a node whose text is the code and description joined
            // by " - ".
            string nodeId = TreeSelectionState.Of(applet, Tree).Nodes.Single(n => n.Text == "T01 - Test Fee").NodeId;

            // The rename is applied through the fee type object obtained at creation, and the
            // saved description is read back by key.
            Click(applet, nodeId, "OnSelectUpdateFeeType");
            feeType.SetProperty("FeeDescription", "Renamed Fee");
            Assert.True(applet.InvokeHandler("OnSave").IsSuccess);
            Assert.Equal("Renamed Fee", PlanTrackingTests.Scalar("SELECT FEEDESCRIPTION FROM CDR.FEETYPE WHERE FEETYPEKEY = " + key));

            // The delete handler only raises a confirmation box; nothing is removed until its
            // callback is answered.
            Click(applet, nodeId, "OnSelectDeleteFeeType");
            var box = applet.Commands.OfType<CmdShowMessageBox>().Last();
            // The same box is answered twice: "No" leaves the row in place, then "Yes" deletes it
            // and removes its node from the tree.
            box.Callback("No");
            Assert.NotNull(PlanTrackingTests.Scalar("SELECT FEETYPEKEY FROM CDR.FEETYPE WHERE FEETYPEKEY = " + key));
            box.Callback("Yes");
            Assert.Null(PlanTrackingTests.Scalar("SELECT FEETYPEKEY FROM CDR.FEETYPE WHERE FEETYPEKEY = " + key));
            Assert.DoesNotContain(TreeSelectionState.Of(applet, Tree).Nodes, n => n.NodeId == nodeId);
        }

        [Fact]
        public void A_second_version_with_the_same_date_is_refused()
        {
            var applet = Open("Use");
            Click(applet, "ROOT@@Standard", "OnSelectCreateFeeTypeStandard");
            // Both versions go onto one unsaved fee type with the same effective date; only the
            // second save is expected to be refused.
            AddVersion(applet, new DateTime(2026, 2, 1), 10m);
            AddVersion(applet, new DateTime(2026, 2, 1), 20m);

            // After the refusal the modal stays open and shows the localized DuplicateVersionMsg,
            // and the fee type keeps just one version.
            Assert.NotNull(applet.ModalUrl);
            Assert.Equal(applet.LoadLocalString("DuplicateVersionMsg", typeof(FeeLibraryApplet)),
                applet.Commands.OfType<CmdShowMessageBox>().Last().Message);
            Assert.Equal(1, ((IFeeType)applet.CompList.GetByID("FeeType")).FeeTypeVersions.Count);
        }

        [Fact]
        public void Renaming_a_fee_type_renames_its_access_groups()
        {
            // Access group names follow the same "code - description" form as the tree text.
            const string Groups = "SELECT COUNT(*) FROM SECURITY.ACCESSGROUP WHERE NAME = ";
            // The old name is counted first because several groups may share it. The rename must
            // move exactly one of them: the new name then counts 1 and the old count drops by one.
            long before = Convert.ToInt64(PlanTrackingTests.Scalar(Groups + "'STD01 - Permit Fee'"));
            var applet = Open("Building");
            Click(applet, "ROOT@@Standard", "OnExpandTreeNode");
            string nodeId = TreeSelectionState.Of(applet, Tree).Nodes.Single(n => n.Text == "STD01 - Permit Fee").NodeId;
            Click(applet, nodeId, "OnSelectUpdateFeeType");
            ((IFeeType)applet.CompList.GetByID("FeeType")).SetProperty("FeeDescription", "Building Permit Fee");

            Assert.True(applet.InvokeHandler("OnSave").IsSuccess);
            Assert.Equal(1L, Convert.ToInt64(PlanTrackingTests.Scalar(Groups + "'STD01 - Building Permit Fee'")));
            Assert.Equal(before - 1, Convert.ToInt64(PlanTrackingTests.Scalar(Groups + "'STD01 - Permit Fee'")));
        }

        [Fact]
        public void The_fee_search_popup_finds_initial_deposit_fees_by_code_and_hands_the_pick_back()
        {
            var applet = Open("Project");
            // Creating a fee type under the AdditionalDeposit class shows the boxes for the
            // initial deposit fee code and description.
            Click(applet, "ROOT@@AdditionalDeposit", "OnSelectCreateFeeTypeAdditionalDeposit");
            // Both boxes are filled on the parent before the search popup is opened from it.
            applet.SetControlValue("ebInitDepFeeTypeCode", "ID");
            applet.SetControlValue("ebInitDepFeeTypeDesc", "");
            Assert.True(applet.OnPopupInitialDepositFeeType().IsSuccess);
            // The popup is the child of the last modal-window command. Its effective-only box is
            // set before its load runs the search.
            var popup = (FeeLibraryPopupApplet)applet.Commands.OfType<CmdOpenModalWindow>().Last().Child;
            popup.SetControlValue("cbEffectiveOnly_Search", true);
            Assert.True(popup.RunInitialLoad().IsSuccess);

            var grid = (GridState)popup.GetControlValue("gdSearch");
            // Exactly one row must have code ID01. Its FeeTypeKey goes into SelectedKeys, as
            // checking the row in the grid would do.
            DataRow row = grid.Data.Rows.Cast<DataRow>().Single(r => r["FeeType.FeeCode"].ToString() == "ID01");
            grid.SelectedKeys.Add(row["FeeType.FeeTypeKey"]);
            // OnSelect hands the pick back twice: the code goes into the parent's code box, and
            // the fee type goes into the edited fee type's InitialDepositFee.
            Assert.True(popup.OnSelect().IsSuccess);

            Assert.Equal("ID01", applet.GetControlValue("ebInitDepFeeTypeCode"));
            Assert.Equal("ID01", ((IFeeType)applet.CompList.GetByID("FeeType")).InitialDepositFee.FeeCode);
        }
    }
}
