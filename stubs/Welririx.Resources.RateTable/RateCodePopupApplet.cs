// Part of the replacement of the platform, written from its callers.
// A plain stand-in of the platform's rate code popup, written from the fee library's call: it lists
// the rate codes of one type and hands back the grid state whose selected key is the picked one.
using System;
using System.Data;
using System.Linq;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;

namespace Welririx.Resources.RateTable
{
    /// <summary>
    /// The rate codes of a type in a modal window (RateCodePopup.aspx, grid gRateCodes, keyed by
    /// RateCodeKey). Select closes with the grid's GridState; Close closes with nothing.
    /// </summary>
    public class RateCodePopupApplet : ChildVisualApplet
    {
        private const string GRID = "gRateCodes";

        protected override string PageUrl
        {
            get { return PagePath + "/RateCodePopup.aspx"; }
        }

        /// <summary>The rate codes of the type; the one named code, if any, is selected at first.</summary>
        public Result InitView(string code, RateCodeType type)
        {
            SaveStateValue("code", code ?? "");
            SaveStateValue("type", type);
            return OpenModalWindow(PageUrl, 500, 300, "Rate Codes");
        }

        protected override Result InitialLoad()
        {
            Result result = base.InitialLoad();
            DataTable data = new DataTable();
            data.Columns.Add("RateCodeKey", typeof(int));
            data.Columns.Add("RateCode", typeof(string));
            data.Columns.Add("Description", typeof(string));
            ComponentCollection<RateCode> codes = new ComponentCollection<RateCode>(CurrentUser);
            codes.SetProperty("RateCodeType", (int)(RateCodeType)GetStateValue("type"));
            result += codes.Load();
            if (result.HasFailed)
                return result;
            foreach (IRateCode rateCode in codes)
                data.Rows.Add(rateCode.RateCodeKey, rateCode.RateCode, Converter.CastToString(rateCode.GetProperty("Description")));
            GridState state = RateCodes;
            result += state.AddData(data, false);
            DataRow current = data.Rows.Cast<DataRow>().FirstOrDefault(r =>
                string.Equals((string)r["RateCode"], (string)GetStateValue("code"), StringComparison.OrdinalIgnoreCase));
            if (current != null)
                state.SelectedKeys.Add(current["RateCodeKey"]);
            return result;
        }

        protected override void CleanUpStateSettings()
        {
            ClearStateValue("code");
            ClearStateValue("type");
            base.CleanUpStateSettings();
        }

        private GridState RateCodes
        {
            get
            {
                GridState state = GridStateOf(GRID);
                state.KeyColumn = "RateCodeKey";
                return state;
            }
        }

        public Result OnSelect()
        {
            GridState state = RateCodes;
            if (state.SelectedKey == null)
                return OpenMessageBox("Select a rate code.");
            return CloseModalView(state);
        }

        public Result OnClose()
        {
            return CloseModalView();
        }
    }
}
