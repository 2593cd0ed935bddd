// Part of the replacement of the platform, written from its callers.
// A plain stand-in of the platform's formula popup, written from the fee library's calls: it lists
// the formulas (handlers) of one event of a business object, hands the picked one back, and writes
// a new one with the formula editor stand-in (CodeEventApplet).
using System;
using System.Data;
using System.Linq;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;

namespace Welririx.EventMaintenance
{
    /// <summary>
    /// The formulas of an event in a modal window (FormulaPopup.aspx, grid gFormulas). Select
    /// closes with (int handlerKey, string formula name); New writes a formula.
    /// </summary>
    public class FormulaPopupApplet : ChildVisualApplet
    {
        private const string GRID = "gFormulas";

        protected override string PageUrl
        {
            get { return PagePath + "/FormulaPopup.aspx"; }
        }

        /// <summary>
        /// The formulas of the event eventName of the business object the owner moniker names;
        /// the handler selIdent, if listed, is selected at first. The access ids are not used.
        /// </summary>
        public Result InitView(bool useTitle, string ownerMoniker, string eventName, int selIdent, string title,
            int addId, int updId, int delId)
        {
            SaveStateValue("owner", ownerMoniker);
            SaveStateValue("event", eventName);
            SaveStateValue("selIdent", selIdent);
            return OpenModalWindow(PageUrl, 600, 300, useTitle && !string.IsNullOrEmpty(title) ? title : "Formula Popup");
        }

        /// <summary>
        /// The product family under which events of the owner moniker are kept: the parts between
        /// the agency and the component ("Welririx.CDR.JournalSetup" gives "CDR",
        /// "Welririx.CDR.Building.BuildingApplication" gives "CDR.Building", as the fee library
        /// names its formula events).
        /// </summary>
        internal static string EventFamilyOf(string owner)
        {
            string[] parts = (owner ?? "").Split('.');
            return parts.Length >= 3 ? string.Join(".", parts, 1, parts.Length - 2) : Moniker.GetFamilyName(owner);
        }

        protected override Result InitialLoad()
        {
            Result result = base.InitialLoad();
            result += RefreshGrid();
            object selected = Formulas.FindKey(GetStateValue("selIdent").ToString());
            if (selected != null)
                Formulas.SelectedKeys.Add(selected);
            return result;
        }

        protected override void CleanUpStateSettings()
        {
            foreach (string key in new[] { "owner", "event", "selIdent" })
                ClearStateValue(key);
            base.CleanUpStateSettings();
        }

        private GridState Formulas
        {
            get
            {
                GridState state = GridStateOf(GRID);
                state.KeyColumn = "intName";
                return state;
            }
        }

        /// <summary>
        /// Lists the event's formulas (none when the event has no row yet); also the callback of
        /// the formula editor.
        /// </summary>
        public Result RefreshGrid(params object[] values)
        {
            DataTable data = new DataTable();
            data.Columns.Add("dispName", typeof(string));
            data.Columns.Add("intName", typeof(int));
            IWelririxEvent welririxEvent = (IWelririxEvent)NewComponent("Welririx.Core.WelririxEvent");
            welririxEvent.ProductFamilyName = EventFamilyOf((string)GetStateValue("owner"));
            welririxEvent.BusinessObjectName = Moniker.GetCompName((string)GetStateValue("owner"));
            welririxEvent.Name = (string)GetStateValue("event");
            Result result = welririxEvent.Load();
            if (result.HasFailed)
                return result;
            foreach (IEventHandler handler in welririxEvent.AssociatedEvents.Cast<IEventHandler>())
                data.Rows.Add(handler.HandlerDisplayName, handler.HandlerKey);
            return Formulas.AddData(data, false);
        }

        /// <summary>Closes with the key and name of the selected formula.</summary>
        public Result OnSelect()
        {
            GridState state = Formulas;
            DataRow row = state.SelectedRows.Select(r => r.Row).FirstOrDefault();
            if (row == null)
                return OpenMessageBox("Select a formula.");
            return CloseModalView(Convert.ToInt32(row["intName"]), Convert.ToString(row["dispName"]));
        }

        /// <summary>Writes a new formula of the event with the formula editor.</summary>
        public Result OnNew()
        {
            return CallChildApplet("Welririx.EventMaintenance.CodeEventApplet", new EventDelegate(RefreshGrid),
                (string)GetStateValue("owner"), (string)GetStateValue("event"), "component");
        }

        public Result OnClose()
        {
            return CloseModalView();
        }
    }
}
