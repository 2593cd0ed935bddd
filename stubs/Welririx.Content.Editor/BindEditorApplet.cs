// Part of the replacement of the platform, written from its callers.
// A plain stand-in of the platform's bind editor, written from the fee library's call: it lists the
// properties of one business object (its METADATA columns) and binds the opener's control to the
// picked one, after the opener's callback has checked it.
using System;
using System.Data;
using System.Linq;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;

namespace Welririx.Content.Editor
{
    /// <summary>
    /// The properties of a moniker, by name, in a modal window (BindEditor.aspx, grid gProperties). Select
    /// calls the opener's callback, named by the last InitView argument, with (ctrlId, propId,
    /// bind, moniker, type, pkOfParent, pkOfSelected, columnType); a result of MinorError or worse
    /// is shown and the window stays open, else the property goes into the opener's control and
    /// the window closes.
    /// </summary>
    public class BindEditorApplet : ChildVisualApplet
    {
        private const string GRID = "gProperties";
        private static readonly string[] m_StateKeys = { "moniker", "instanceId", "ctrlId", "callback" };

        protected override string PageUrl
        {
            get { return PagePath + "/BindEditor.aspx"; }
        }

        /// <summary>
        /// Opens on the properties of the moniker for the applet instanceId (the opener when it is
        /// not found); the control is the one that opened the editor. The bind string, caption,
        /// content-management and by-* arguments are not used.
        /// </summary>
        public Result InitView(string popupTitle, string moniker, string bindString, string instanceId, string appletId,
            string byCCManaged, string pageCaption, bool setByCodeAllowed, string byPrimaryKey, string byDisplayName,
            string byTag, string callback)
        {
            SaveStateValue("moniker", moniker);
            SaveStateValue("instanceId", instanceId);
            SaveStateValue("ctrlId", ParentApplet == null ? null : ParentApplet.VContext.SourceID);
            SaveStateValue("callback", callback);
            return OpenModalWindow(PageUrl, 500, 300, string.IsNullOrEmpty(popupTitle) ? "Bind Editor" : popupTitle);
        }

        protected override Result InitialLoad()
        {
            Result result = base.InitialLoad();
            DataTable data = new DataTable();
            data.Columns.Add("Property", typeof(string));
            data.Columns.Add("Type", typeof(string));
            data.Columns.Add("ColumnType", typeof(string));
            MetaTable table = Metadata.FindTable((string)GetStateValue("moniker"));
            if (table != null)
                foreach (MetaColumn column in table.Columns.OrderBy(c => c.CommonId, StringComparer.OrdinalIgnoreCase))
                    data.Rows.Add(column.CommonId, TypeNameOf(column.DataType), column.DataType);
            result += Properties.AddData(data, false);
            return result;
        }

        protected override void CleanUpStateSettings()
        {
            foreach (string key in m_StateKeys)
                ClearStateValue(key);
            base.CleanUpStateSettings();
        }

        private GridState Properties
        {
            get
            {
                GridState state = GridStateOf(GRID);
                state.KeyColumn = "Property";
                return state;
            }
        }

        /// <summary>The .NET type of a METADATA column type.</summary>
        private static string TypeNameOf(string dataType)
        {
            switch (dataType)
            {
                case "int": return typeof(int).FullName;
                case "long": return typeof(long).FullName;
                case "decimal": return typeof(decimal).FullName;
                case "date":
                case "datetime": return typeof(DateTime).FullName;
                case "bool": return typeof(bool).FullName;
                default: return typeof(string).FullName;
            }
        }

        public Result OnSelect()
        {
            DataRow row = Properties.SelectedRows.Select(r => r.Row).FirstOrDefault();
            if (row == null)
                return OpenMessageBox("Select a property.");
            string moniker = (string)GetStateValue("moniker");
            string ctrlId = (string)GetStateValue("ctrlId") ?? "";
            string bind = (string)row["Property"];
            MetaTable table = Metadata.FindTable(moniker);
            MetaColumn column = table.FindColumn(bind);
            string pkOfParent = table.PrimaryKey == null ? "" : table.PrimaryKey.CommonId;
            string pkOfSelected = column.References == null ? "" : column.References.CommonId;

            VisualApplet opener = AppletManager.Get((string)GetStateValue("instanceId")) ?? ParentApplet;
            if (opener != null)
            {
                string callback = (string)GetStateValue("callback");
                Result check = string.IsNullOrEmpty(callback) ? Result.Success
                    : opener.InvokeHandler(callback, ctrlId, "Value", bind, moniker, (string)row["Type"], pkOfParent,
                        pkOfSelected, (string)row["ColumnType"]);
                if (check.Severity >= ResultSeverity.MinorError)
                    return OpenMessageBox(check.Description);
                if (ctrlId.Length > 0)
                    opener.SetControlValue(ctrlId, bind);
            }
            return CloseModalView();
        }

        public Result OnClose()
        {
            return CloseModalView();
        }
    }
}
