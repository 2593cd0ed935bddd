// Part of the replacement of the platform, written from its callers.
// A plain stand-in of the platform's formula editor: it names a formula of an event and keeps its
// text as a handler of the event; it neither checks nor runs the formula.
using System.Linq;
using System.Text;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.UI.Web;

namespace Welririx.EventMaintenance
{
    /// <summary>
    /// Writes a new formula of an event, or edits one, in a modal window (CodeEvent.aspx: the name
    /// in ebFormulaName, the text in ebFormula). Saving stores it as a handler of the event (adding
    /// the event's row when it has none yet) and closes the window, so the caller's callback refreshes.
    /// </summary>
    public class CodeEventApplet : ChildVisualApplet
    {
        protected override string PageUrl
        {
            get { return PagePath + "/CodeEvent.aspx"; }
        }

        /// <summary>
        /// A new formula of the event eventName of the business object the owner moniker names.
        /// The context ("component") is not used.
        /// </summary>
        public Result InitView(string owner, string eventName, string context)
        {
            return InitView(owner, eventName, context, "", "");
        }

        /// <summary>
        /// Edits the handler of the event that methodName names: its key when numeric (the formula
        /// grid hands its row key), else its method name. A blank methodName writes a new formula
        /// that starts with the text code.
        /// </summary>
        public Result InitView(string owner, string eventName, string context, string code, string methodName)
        {
            SaveStateValue("owner", owner);
            SaveStateValue("event", eventName);
            SaveStateValue("handlerKey", 0);
            SaveStateValue("name", "");
            SaveStateValue("formula", code ?? "");
            if (!string.IsNullOrWhiteSpace(methodName))
            {
                IWelririxEvent welririxEvent;
                Result result = LoadEvent(out welririxEvent);
                if (result.HasFailed)
                    return result;
                string wanted = methodName.Trim();
                IEventHandler handler = welririxEvent.AssociatedEvents.Cast<IEventHandler>().FirstOrDefault(h =>
                    h.HandlerKey.ToString() == wanted || h.MethodName == wanted);
                if (handler == null)
                    return Result.Fail("No formula " + wanted + " of the event " + eventName + ".");
                SaveStateValue("handlerKey", handler.HandlerKey);
                SaveStateValue("name", handler.HandlerDisplayName ?? "");
                SaveStateValue("formula", handler.Formula ?? "");
            }
            return OpenModalWindow(PageUrl, 500, 220, "Formula");
        }

        protected override Result InitialLoad()
        {
            Result result = base.InitialLoad();
            result += SetControlValue("ebFormulaName", GetStateValue("name"));
            result += SetControlValue("ebFormula", GetStateValue("formula"));
            return result;
        }

        protected override void CleanUpStateSettings()
        {
            foreach (string key in new[] { "owner", "event", "handlerKey", "name", "formula" })
                ClearStateValue(key);
            base.CleanUpStateSettings();
        }

        /// <summary>
        /// Adds the formula to the event, or updates the one being edited, then closes. The name is
        /// required and must differ from the event's other formulas.
        /// </summary>
        public Result OnSave()
        {
            string name = Converter.CastToString(GetControlValue("ebFormulaName")).Trim();
            string formula = Converter.CastToString(GetControlValue("ebFormula"));
            if (name.Length == 0)
                return OpenMessageBox("Type a name for the formula.");

            IWelririxEvent welririxEvent;
            Result result = LoadEvent(out welririxEvent);
            if (result.HasFailed)
                return result;
            if (result.IsNoDataFound)
            {
                // The event has no row yet: its first formula creates it.
                IWelririxEvent created = (IWelririxEvent)NewComponent("Welririx.Core.WelririxEvent");
                created.ProductFamilyName = welririxEvent.ProductFamilyName;
                created.BusinessObjectName = welririxEvent.BusinessObjectName;
                created.Name = welririxEvent.Name;
                result = created.Add();
                if (result.HasFailed)
                    return result;
                welririxEvent = created;
            }
            int key = (int)GetStateValue("handlerKey");
            if (welririxEvent.AssociatedEvents.Cast<IEventHandler>().Any(h => h.HandlerKey != key && h.HandlerDisplayName == name))
                return OpenMessageBox("The event already has a formula named " + name + ".");

            IEventHandler handler = (IEventHandler)NewComponent("Welririx.Core.EventHandler");
            if (key > 1)
            {
                handler.HandlerKey = key;
                result = handler.LoadByKey();
                if (result.HasFailed || result.IsNoDataFound)
                    return Result.Fail("The formula " + name + " no longer exists.");
            }
            handler.EventKey = welririxEvent.EventKey;
            handler.HandlerDisplayName = name;
            handler.Formula = formula;
            if (string.IsNullOrEmpty(handler.MethodName))
                handler.MethodName = MethodNameOf(name);
            result = key > 1 ? handler.Update() : handler.Add();
            return result.IsSuccess ? CloseModalView() : result;
        }

        public Result OnClose()
        {
            return CloseModalView();
        }

        /// <summary>
        /// The event of the saved owner moniker and event name, with its handlers.
        /// </summary>
        private Result LoadEvent(out IWelririxEvent welririxEvent)
        {
            string owner = (string)GetStateValue("owner");
            welririxEvent = (IWelririxEvent)NewComponent("Welririx.Core.WelririxEvent");
            welririxEvent.ProductFamilyName = FormulaPopupApplet.EventFamilyOf(owner);
            welririxEvent.BusinessObjectName = Moniker.GetCompName(owner);
            welririxEvent.Name = (string)GetStateValue("event");
            return welririxEvent.Load();
        }

        /// <summary>
        /// An identifier from the name's letters and digits: "Fund 100 Budget Number" gives
        /// "Fund100BudgetNumber".
        /// </summary>
        private static string MethodNameOf(string name)
        {
            StringBuilder method = new StringBuilder();
            foreach (char c in name)
                if (char.IsLetterOrDigit(c) || c == '_')
                    method.Append(c);
            if (method.Length == 0 || char.IsDigit(method[0]))
                method.Insert(0, "Formula");
            return method.ToString();
        }
    }
}
