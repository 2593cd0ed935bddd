/*
 * Tests for the project hierarchy browser and for the related applications grid with its editor.
 * Browser tests set controls, invoke handlers by name and read the tree through
 * TreeSelectionState, with the node to act on given as ActionNodeId. Grid tests open the grid for
 * an application key and reach the editor from the grid's last modal command. Shown attaches a
 * page with the editor's four controls before its load, and Save fills those same control ids.
 * Results are checked through the grid's ApNo column and through direct queries with
 * PlanTrackingTests.Scalar.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Welririx.CDR;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Xunit;

namespace Welririx.CDR.Tests
{
    /// <summary>
    /// The project hierarchy browser, and the related applications grid with its editor.
    /// </summary>
    public class ProjectHierarchyTests
    {
        [Fact]
        public void The_browser_opens_clears_and_refuses_a_tree_search_without_a_family()
        {
            VisualApplet browser;
            Assert.True(AppletManager.Open("Welririx.CDR.ProjectHierarchyMainBrowserApplet", out browser).IsSuccess);
            Assert.True(browser.RunInitialLoad().IsSuccess);
            // Choosing an empty family through OnSelectProdFamRule clears the application number
            // typed before it.
            browser.SetControlValue("ddbProductFamily", "");
            browser.SetControlValue("ebApplicationNo", "PRJ-24-0001");
            browser.InvokeHandler("OnSelectProdFamRule");
            Assert.Equal("", browser.GetControlValue("ebApplicationNo"));

            browser.SetControlValue("ebApplicationNo", "PRJ-24-0001");
            // LoadTree with no family shows a message box. The expected text is read with
            // LoadLocalString for the browser type, so the test follows the resource rather than a
            // literal.
            browser.InvokeHandler("LoadTree");
            Assert.Equal(browser.LoadLocalString("NotValidCDRFamily", typeof(ProjectHierarchyMainBrowserApplet)),
                browser.Commands.OfType<CmdShowMessageBox>().Last().Message);
            browser.InvokeHandler("ClearRule");
            Assert.Equal("", browser.GetControlValue("ebApplicationNo"));
        }

        [Fact]
        public void A_node_offers_to_expand_and_expanding_loads_its_children_and_childless_work_orders()
        {
            VisualApplet browser;
            Assert.True(AppletManager.Open("Welririx.CDR.ProjectHierarchyMainBrowserApplet", out browser).IsSuccess);
            // The browser's page is set on its context before the tree state is read and tree
            // handlers run.
            browser.VContext.Page = browser.Page;
            TreeSelectionState tree = TreeSelectionState.Of(browser, "InfoTree");
            // The node id is a prefix and an application number joined by the browser's seperator
            // constant. LoadChildrenRule expands the node named by ActionNodeId.
            tree.ActionNodeId = "5" + ProjectHierarchyMainBrowserApplet.seperator + "PRJ-24-0001";
            Assert.True(browser.InvokeHandler("LoadChildrenRule").IsSuccess);
            // Single requires exactly one node whose text mentions BLD-24-0001 after the project
            // node is expanded.
            TreeNodeWeb building = tree.Nodes.Single(n => n.Text.Contains("BLD-24-0001"));
            Assert.True(building.MightHaveChildren);

            tree.ActionNodeId = building.NodeId;
            Assert.True(browser.InvokeHandler("LoadChildrenRule").IsSuccess);
            // Children are matched by ParentId, so nodes with the same text elsewhere in the tree
            // are not picked. Work order 1001 is offered no expansion, while the Use application
            // under the same building is also listed.
            TreeNodeWeb workOrder = tree.Nodes.Single(n => n.ParentId == building.NodeId && n.Text.Contains("1001"));
            Assert.False(workOrder.MightHaveChildren);
            Assert.Contains(tree.Nodes, n => n.ParentId == building.NodeId && n.Text.Contains("USE-24-0001"));

            tree.ActionNodeId = workOrder.NodeId;
            // Opening a work order node delegates to the work order viewer; the last child
            // delegate names its moniker.
            Assert.True(browser.InvokeHandler("OpenInfoViewerRule").IsSuccess);
            Assert.Equal("Welririx.WorkManagement.WorkOrderViewerApplet", browser.ChildDelegates.Last().Moniker);
        }

        private static RelatedApplicationsGridApplet OpenGrid(int applicationKey)
        {
            VisualApplet grid;
            // The application key is the grid's context; the load result is not checked.
            Assert.True(AppletManager.OpenContained("Welririx.CDR.RelatedApplicationsGridApplet", applicationKey, out grid).IsSuccess);
            grid.RunInitialLoad();
            return (RelatedApplicationsGridApplet)grid;
        }

        private static string[] Linked(VisualApplet grid)
        {
            // ApNo values of the linked applications, in grid order.
            return Markup.Grid(grid, "~/CDR/RelatedApplicationsGrid.ascx", "gLinkedApplications").Data.Rows.Cast<DataRow>()
                .Select(r => r["ApNo"].ToString()).ToArray();
        }

        /// <summary>Shows the editor the grid opened on its page, with the controls its markup has.</summary>
        private static VisualApplet Editor(VisualApplet grid)
        {
            return Shown(grid.Commands.OfType<CmdOpenModalWindow>().Last().Child);
        }

        private static VisualApplet Shown(VisualApplet editor)
        {
            // The control ids here must match the ones Save writes; the page is attached before
            // RunInitialLoad.
            JournalSetupTests.AttachPage<RelatedApplicationsEditor>(editor, new DropDownBox { ID = "ddProductFamily" },
                new EditBox { ID = "ebAppNo" }, new EditBox { ID = "ebCapacity" }, new HTMLComments { ID = "HTMLComments1" });
            Assert.True(editor.RunInitialLoad().IsSuccess);
            return editor;
        }

        private static VisualApplet Save(VisualApplet editor, string family, string number, string capacity, string comments)
        {
            editor.SetControlValue("ddProductFamily", family);
            editor.SetControlValue("ebAppNo", number);
            editor.SetControlValue("ebCapacity", capacity);
            editor.SetControlValue("HTMLComments1", comments);
            // Old messages are cleared so that whatever the caller checks comes only from this
            // save. The handler's result is not checked; callers look at IsClosed or the data
            // instead.
            editor.ValidationMessages.Clear();
            editor.InvokeHandler("OnLinksSave");
            return editor;
        }

        [Fact]
        public void Links_of_an_application_are_listed_edited_and_deleted_and_an_unknown_number_is_refused()
        {
            var grid = OpenGrid(2);
            Assert.Contains("PRJ-24-0001", Linked(grid));

            Assert.True(grid.OnAddLink().IsSuccess);
            VisualApplet editor = Editor(grid);
            // An unknown number with no family is refused. The editor stays open and NOPE-1 is not
            // linked.
            Save(editor, "", "NOPE-1", "RELATED", "");
            Assert.False(editor.IsClosed);
            Assert.DoesNotContain("NOPE-1", Linked(grid));

            GridState state = Markup.Grid(grid, "~/CDR/RelatedApplicationsGrid.ascx", "gLinkedApplications");
            // OnUpdateLink takes the ApRelatedLinkKey of the PRJ-24-0001 link. Saving a new
            // comment closes the editor, and the COMMENTS column holds the new text.
            object edited = state.Data.Rows.Cast<DataRow>().First(r => r["ApNo"].ToString() == "PRJ-24-0001")["ApRelatedLinkKey"];
            Assert.True(grid.OnUpdateLink(edited).IsSuccess);
            editor = Save(Editor(grid), "Project", "PRJ-24-0001", "RELATED", "Edited comment");
            Assert.True(editor.IsClosed);
            Assert.Equal("Edited comment", PlanTrackingTests.Scalar("SELECT COMMENTS FROM CDR.APPLICATIONRELATEDLINK WHERE APRELATEDLINKKEY = " + edited));

            state = Markup.Grid(grid, "~/CDR/RelatedApplicationsGrid.ascx", "gLinkedApplications");
            object key = state.Data.Rows.Cast<DataRow>().First(r => r["ApNo"].ToString() == "USE-24-0001")["ApRelatedLinkKey"];
            state = Markup.Grid(grid, "~/CDR/RelatedApplicationsGrid.ascx", "gLinkedApplications");
            // The key is put in the grid's DeletedKeys and is also passed to OnDeleteLink, after
            // which USE-24-0001 is no longer listed.
            state.DeletedKeys.Add(key);
            Assert.True(grid.OnDeleteLink(key).IsSuccess);
            Assert.DoesNotContain("USE-24-0001", Linked(grid));
        }

        [Fact]
        public void A_batch_link_whose_sources_are_all_linked_already_closes_the_editor()
        {
            // Key of the project PRJ-24-0001, looked up by its number rather than hard coded.
            int project = Convert.ToInt32(PlanTrackingTests.Scalar("SELECT PROJECTAPPLICATIONKEY FROM CDR_PROJECT.PROJECTAPPLICATION WHERE APPLICATIONNUMBER = 'PRJ-24-0001'"));
            long links = Convert.ToInt64(PlanTrackingTests.Scalar("SELECT COUNT(*) FROM CDR.APPLICATIONRELATEDLINK"));
            VisualApplet editor;
            // The editor is opened on its own with two families and a list holding only the
            // project's key.
            Assert.True(AppletManager.Open("Welririx.CDR.RelatedApplicationsEditorApplet", out editor,
                CDRProductFamily.Project, CDRProductFamily.Building, new ArrayList { project }).IsSuccess);
            Save(Shown(editor), "Building", "BLD-24-0001", "", "");
            Assert.True(editor.IsClosed);
            // The project is already linked to BLD-24-0001. The editor closes and the link count
            // is the same as before the save.
            Assert.Equal(links, Convert.ToInt64(PlanTrackingTests.Scalar("SELECT COUNT(*) FROM CDR.APPLICATIONRELATEDLINK")));
        }
    }
}
