// Part of the replacement of the platform, written from its callers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;

namespace Welririx.UI.Web
{
    public enum PageValidationMode
    {
        None,
        Strict,
        Display
    }

    /// <summary>
    /// What an applet knows of a child applet it holds: its moniker and instance, and the
    /// component property the child shows, if any.
    /// </summary>
    public class VisualDelegate
    {
        public VisualDelegate(VisualApplet applet, string bind)
        {
            Applet = applet;
            Bind = bind;
        }

        public VisualApplet Applet { get; private set; }
        public string Bind { get; private set; }

        public string AppletID
        {
            get { return Applet.AppletMoniker + ":" + Applet.VContext.InstanceId; }
        }

        public string Moniker
        {
            get { return Applet.AppletMoniker; }
        }
    }

    /// <summary>
    /// An applet with a view: a page or user control whose controls it reads and writes, and the
    /// commands (modal windows, message boxes, …) it queues for the page to carry out.
    /// </summary>
    public abstract partial class VisualApplet : Applet
    {
        private readonly List<Command> m_Commands = new List<Command>();

        /// <summary>
        /// The url of the applet's main view.
        /// </summary>
        protected virtual string PageUrl
        {
            get { return null; }
        }

        /// <summary>The view the applet shows now.</summary>
        public string ViewUrl { get; private set; }
        public string ViewTitle { get; private set; }
        public bool IsModal { get; protected set; }
        public int ModalWidth { get; protected set; }
        public int ModalHeight { get; protected set; }
        public bool IsClosed { get; private set; }
        public bool IsLoaded { get; set; }

        /// <summary>The views (page urls) that have had their first showing.</summary>
        public HashSet<string> LoadedViews { get; } = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        /// <summary>The applet's own modal page while it is open over its main view.</summary>
        public string ModalUrl { get; private set; }

        /// <summary>Set when the applet's own modal page has just closed.</summary>
        public bool ModalJustClosed { get; set; }
        public bool IsClean { get; set; }
        public PageValidationMode PageValidationMode { get; set; }

        private Page m_Page;

        /// <summary>The page showing the applet now; a detached one when no request shows it.</summary>
        public Page Page
        {
            get { return m_Page ?? (m_Page = Page.Detached(this)); }
            set
            {
                m_Page = value;
                // A page showing a contained child stays its host's page.
                if (value != null && value.Applet == null) value.Applet = this;
            }
        }

        /// <summary>The user control each container shows, by container id.</summary>
        public Dictionary<string, string> ContainerViews { get; } = new Dictionary<string, string>();

        /// <summary>Controls whose value the applet set, which wins over their bound component.</summary>
        public HashSet<string> ExplicitValues { get; } = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        /// <summary>Contained child applets shown in this applet's containers, by container id.</summary>
        public Dictionary<string, VisualApplet> HostedApplets { get; } = new Dictionary<string, VisualApplet>();

        /// <summary>The applet whose page shows this one in a container.</summary>
        public VisualApplet HostApplet { get; private set; }

        /// <summary>
        /// Creates a contained child applet and shows it in a container of this applet's page,
        /// for the record whose key is at the bind path.
        /// </summary>
        public Result AddChildAppletEx(string parentId, string appletMoniker, string containerId, string keyBind)
        {
            return AddChildApplet(appletMoniker, containerId, keyBind, GetComponentProperty(keyBind), false);
        }

        /// <summary>Creates a contained child for the key, handing it the container's id or the container.</summary>
        internal Result AddChildApplet(string appletMoniker, string containerId, string keyBind, object key, bool byContainer)
        {
            // A container shows one applet: the one it showed gives way.
            VisualApplet shown;
            if (HostedApplets.TryGetValue(containerId, out shown)) RemoveChild(new VisualDelegate(shown, null).AppletID);
            VisualApplet child;
            Result result = AppletManager.Create(appletMoniker, out child);
            var contained = child as ContainedVisualApplet;
            if (!result.IsSuccess || contained == null) return result;
            child.ParentApplet = this;
            child.HostApplet = this;
            ChildDelegates.Add(new VisualDelegate(child, keyBind));
            HostedApplets[containerId] = child;
            result += byContainer ? contained.InitViewEx(key, new UserControlContainer { ID = containerId })
                                  : contained.InitViewEx(key, containerId);
            if (m_Page != null && m_Page.Form != null)
                m_Page.ShowHosted(containerId, child);
            return result;
        }

        /// <summary>The child applet of the given moniker; null when there is none.</summary>
        public VisualDelegate FindChild(string appletMoniker)
        {
            return ChildDelegates.FirstOrDefault(d => d.Moniker == appletMoniker);
        }

        /// <summary>Closes and forgets a child applet.</summary>
        public Result RemoveChild(string appletId)
        {
            VisualDelegate child = ChildDelegates.FirstOrDefault(d => d.AppletID == appletId);
            if (child == null) return Result.Success;
            foreach (string container in HostedApplets.Where(h => h.Value == child.Applet).Select(h => h.Key).ToList())
                HostedApplets.Remove(container);
            return child.Applet.CloseView();
        }

        /// <summary>The child applets this applet holds.</summary>
        public List<VisualDelegate> ChildDelegates { get; } = new List<VisualDelegate>();

        private readonly Dictionary<string, List<string[]>> m_AddedItems = new Dictionary<string, List<string[]>>();
        private readonly Dictionary<string, HashSet<string>> m_RemovedItems = new Dictionary<string, HashSet<string>>();

        /// <summary>Items (id, value, text) the applet added to a drop-down box.</summary>
        public List<string[]> AddedItems(string controlId)
        {
            List<string[]> items;
            if (!m_AddedItems.TryGetValue(controlId, out items)) m_AddedItems[controlId] = items = new List<string[]>();
            return items;
        }

        /// <summary>Values the applet removed from a drop-down box.</summary>
        public HashSet<string> RemovedItems(string controlId)
        {
            HashSet<string> items;
            if (!m_RemovedItems.TryGetValue(controlId, out items)) m_RemovedItems[controlId] = items = new HashSet<string>();
            return items;
        }

        /// <summary>The ids of the controls each view (page url) showed, to start them anew.</summary>
        public Dictionary<string, List<string>> ViewControls { get; } = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);

        /// <summary>Forgets what the applet set on the controls of a view: values, attributes, items and containers.</summary>
        private void ResetControls(string url)
        {
            List<string> ids;
            if (!ViewControls.TryGetValue(url, out ids)) return;
            foreach (string id in ids)
            {
                VContext.ControlValues.Remove(id);
                ControlAttributes.Remove(id);
                ExplicitValues.Remove(id);
                m_AddedItems.Remove(id);
                m_RemovedItems.Remove(id);
                ContainerViews.Remove(id);
            }
        }

        /// <summary>Validation messages to show beside controls on the next showing.</summary>
        public Dictionary<string, string> ValidationMessages { get; } = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public VisualApplet ParentApplet { get; internal set; }
        /// <summary>The callback the parent handed over when it opened this applet.</summary>
        public EventDelegate ParentCallback { get; internal set; }

        /// <summary>The parent applet as a delegate: its id and properties.</summary>
        public VisualDelegate ParentDelegate
        {
            get { return ParentApplet == null ? null : new VisualDelegate(ParentApplet, null); }
        }

        /// <summary>A public property of the applet behind a delegate; a viewer's record value.</summary>
        public object GetDelegateProperty(VisualDelegate applet, string name)
        {
            if (applet == null) return null;
            PropertyInfo property = applet.Applet.GetType().GetProperty(name, BindingFlags.Public | BindingFlags.Instance);
            return property == null ? null : property.GetValue(applet.Applet, null);
        }

        /// <summary>The commands queued for the page since it last rendered.</summary>
        public List<Command> Commands
        {
            get { return m_Commands; }
        }

        /// <summary>Callbacks of open message boxes, by reply id.</summary>
        public Dictionary<string, EventDelegate> Replies { get; } = new Dictionary<string, EventDelegate>();

        /// <summary>Attributes set on controls, by control id.</summary>
        public Dictionary<string, Dictionary<string, object>> ControlAttributes { get; } =
            new Dictionary<string, Dictionary<string, object>>(StringComparer.OrdinalIgnoreCase);

        #region Lifecycle, called by the platform

        protected virtual Result SetDefaultValues()
        {
            return Result.Success;
        }

        protected virtual Result InitialLoad()
        {
            return Result.Success;
        }

        /// <summary>The first showing of a view inside the page (a tab's) with the id of the control that shows it.</summary>
        protected virtual Result InitialLoad(string id)
        {
            return Result.Success;
        }

        /// <summary>Leaves the screen for the start page.</summary>
        public Result ReturnToHomePage()
        {
            return CloseView();
        }

        protected virtual Result RetrieveStateSettings()
        {
            return Result.Success;
        }

        protected virtual void SaveStateSettings(bool final)
        {
        }

        protected virtual void CleanUpStateSettings()
        {
        }

        public virtual Result InitView()
        {
            // A view the applet opened itself, such as its modal window, stays.
            return PageUrl == null ? Result.Success : SetViewPage(PageUrl);
        }

        internal Result RunSetDefaultValues()
        {
            return SetDefaultValues();
        }

        /// <summary>Runs InitialLoad on the view's first showing.</summary>
        public Result RunInitialLoad()
        {
            IsLoaded = true;
            return InitialLoad();
        }

        internal Result RunRetrieveStateSettings()
        {
            return RetrieveStateSettings();
        }

        internal void RunSaveStateSettings(bool final)
        {
            SaveStateSettings(final);
        }

        #endregion

        #region Views

        public Result SetViewPage(string url)
        {
            ViewUrl = url;
            return Result.Success;
        }

        /// <summary>Shows the user control at the url in the container.</summary>
        public Result SwapView(string containerId, string controlUrl)
        {
            ContainerViews[containerId] = controlUrl;
            if (m_Page != null && m_Page.Form != null)
                m_Page.SwapContainer(containerId, controlUrl);
            return Result.Success;
        }

        public Result SwapView(string containerId, string controlUrl, out CmdSwapView command)
        {
            command = new CmdSwapView(containerId, controlUrl);
            return SwapView(containerId, controlUrl);
        }

        /// <summary>The agency's extensions of the page; this installation has none.</summary>
        protected virtual Result GetAgencyPageExtension(CmdSwapContentBase command, out AgencyPageExtensionColl coll, out string linkedControlName)
        {
            coll = null;
            linkedControlName = command == null ? null : command.Url;
            return Result.Success;
        }

        protected Result GetAgencyPageExtension(CmdSwapContentBase command, string product, string applet,
            out AgencyPageExtensionColl coll, out string linkedControlName)
        {
            coll = null;
            linkedControlName = command == null ? null : command.Url;
            return ServerApplication.GetPageExtensionCollection(product, applet, linkedControlName, ref coll);
        }

        protected virtual Result GetAgencyPageExtension(out AgencyPageExtensionColl coll, out string linkedPageName)
        {
            coll = null;
            linkedPageName = ViewUrl;
            return Result.Success;
        }

        public Result SetViewTabTitle(string title)
        {
            ViewTitle = title;
            return Result.Success;
        }

        /// <summary>
        /// Shows the view as a modal window over the parent's page.
        /// </summary>
        public Result OpenModalWindow(string url, int width, int height, string title)
        {
            ViewTitle = title;
            ModalWidth = width;
            ModalHeight = height;
            if (ViewUrl != null && !(IsModal && url == ViewUrl))
            {
                // A second view of an applet that shows already, itself a window or not: a modal
                // page over its main view, whose controls start from their markup each time.
                ModalUrl = url;
                LoadedViews.Remove(url);
                ResetControls(url);
                return AddCommand(new CmdOpenModalWindow(this) { OwnPage = true });
            }
            ViewUrl = url;
            IsModal = true;
            if (ParentApplet != null)
                ParentApplet.AddCommand(new CmdOpenModalWindow(this));
            return Result.Success;
        }

        /// <summary>
        /// Hands the values to the parent's callback, or, when the first value names a public
        /// method of the parent, calls that method with the rest; then closes the view. When the
        /// applet's own modal page is open, only that page closes, and the method named is the
        /// applet's own.
        /// </summary>
        /// <summary>Closes the view, handing the parent whether it ended with OK, then the values.</summary>
        public Result CloseModalView(bool ok, params object[] returnValues)
        {
            return CloseModalView(new object[] { ok }.Concat(returnValues ?? new object[0]).ToArray());
        }

        public Result CloseModalView(params object[] returnValues)
        {
            Result result = Result.Success;
            if (returnValues == null) returnValues = new object[0];
            string method = returnValues.Length > 0 ? returnValues[0] as string : null;
            VisualApplet target = ModalUrl != null ? this : ParentApplet;
            if (target != null && method != null && target.HasPublicMethod(method))
                result += target.InvokeHandler(method, returnValues.Skip(1).ToArray());
            else if (ModalUrl == null && ParentCallback != null)
                result += ParentCallback(returnValues);
            if (ModalUrl != null)
            {
                ModalUrl = null;
                ModalJustClosed = true;
                return result;
            }
            result += CloseView();
            return result;
        }

        /// <summary>
        /// Calls a public method of the parent applet by name.
        /// </summary>
        public Result CallParentDelegate(string methodName, params object[] args)
        {
            if (ParentApplet == null) return Result.Success;
            return ParentApplet.InvokeHandler(methodName, args);
        }

        internal bool HasPublicMethod(string name)
        {
            return GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance).Any(m => m.Name == name);
        }

        /// <summary>
        /// Closes the view: the applet is cleaned up and its page goes back to the parent.
        /// </summary>
        public Result CloseView()
        {
            if (IsClosed) return Result.Success;
            IsClosed = true;
            if (ParentApplet != null)
                ParentApplet.ChildDelegates.RemoveAll(d => d.Applet == this);
            SaveStateSettings(true);
            CleanUpStateSettings();
            AppletManager.Remove(this);
            return Result.Success;
        }

        /// <summary>Closes the window shown now (the applet's own modal page, else its view), handing nothing back.</summary>
        public Result CloseWindow()
        {
            return ModalUrl != null ? CloseModalView() : CloseView();
        }

        public virtual Result DefaultSaveRule()
        {
            return Result.Success;
        }

        public virtual Result DefaultCloseRule()
        {
            return CloseView();
        }

        /// <summary>Empties the values of the page's controls.</summary>
        public virtual Result DefaultClearRule()
        {
            foreach (string id in VContext.ControlValues.Keys.Cast<object>().Select(k => k.ToString()).ToList())
                if (VContext.ControlValues[id] is string) VContext.ControlValues[id] = "";
            return Result.Success;
        }

        /// <summary>Whether posted values are copied into the components as well as the controls.</summary>
        public bool GetCopyFlag(bool copyToComponents)
        {
            return copyToComponents;
        }

        /// <summary>The enumeration behind a drop-down search box: its table qualifier and type name.</summary>
        public Result GetCommonValue(string controlId, out string tableQualifier, out string valueTypeName)
        {
            var box = FindControl(controlId) as DropDownBox;
            tableQualifier = box == null ? "" : box.TableQualifier ?? "";
            valueTypeName = box == null ? "" : box.EnumType ?? "";
            return box == null ? Result.NoDataFound : Result.Success;
        }

        #endregion

        #region Controls

        public T GetStateValue<T>(string key)
        {
            return ConvertValue<T>(GetStateValue(key));
        }

        /// <summary>The value at a bind path: a CompList id, then a property path.</summary>
        public object GetComponentProperty(string bind)
        {
            int dot = bind.IndexOf('.');
            var component = CompList.GetByID(dot < 0 ? bind : bind.Substring(0, dot)) as IComponent;
            return component == null || dot < 0 ? component : component.GetProperty(bind.Substring(dot + 1));
        }

        /// <summary>Writes the value at a bind path: a CompList id, then a property path.</summary>
        public Result SetComponentProperty(string bind, object value)
        {
            int dot = bind.IndexOf('.');
            var component = CompList.GetByID(bind.Substring(0, dot)) as IComponent;
            return component == null ? Result.NoDataFound : component.SetProperty(bind.Substring(dot + 1), value);
        }

        /// <summary>Calls a public method of the live applet of the id ("moniker:instance").</summary>
        public static Result CallEventProc(string appletId, string moniker, string procName, object data, string arg,
            Page page, EventDelegate callback)
        {
            VisualApplet applet = AppletManager.Get(appletId.Substring(appletId.LastIndexOf(':') + 1));
            return applet == null ? Result.NoDataFound : applet.InvokeHandler(procName);
        }

        public Result EnableControl(string id, bool enabled)
        {
            return SetControlAttribute(id, "enabled", enabled);
        }

        public Result SetValidationMessage(string id, string message)
        {
            ValidationMessages[id] = message;
            return Result.Success;
        }

        /// <summary>True when no control has a validation message pending; a required box left empty gets one.</summary>
        public bool ValidatePageControls()
        {
            if (m_Page != null)
                foreach (WxControl control in Page.WxControls(m_Page).Where(c => c.Applet == this && c.LacksRequiredValue))
                    SetValidationMessage(control.ID, "A value is required.");
            return ValidationMessages.Count == 0;
        }

        /// <summary>Asks every contained child applet to validate.</summary>
        public Result ValidateChildApplets()
        {
            Result result = Result.Success;
            foreach (VisualDelegate child in ChildDelegates)
                if (child.Applet is ContainedVisualApplet)
                    result += ((ContainedVisualApplet)child.Applet).OnValidate();
            return result;
        }

        /// <summary>The value of the first control whose id contains the part; "" when none.</summary>
        public object GetControlValContaining(string idPart)
        {
            return GetControlValueContaining(idPart) ?? "";
        }

        public object GetControlValue(string id)
        {
            return id == null ? null : VContext.ControlValues[KnownId(id)];
        }

        /// <summary>The id as the control values know it: a search control's with its prefix.</summary>
        private string KnownId(string id)
        {
            if (id == null || VContext.ControlValues.ContainsKey(id)) return id;
            return VContext.ControlValues.Keys.Cast<object>().Select(k => k.ToString())
                .FirstOrDefault(k => k.EndsWith("_" + id)) ?? id;
        }

        /// <summary>The state of the grid of the id in the control values; a new one when there is none yet.</summary>
        internal GridState GridStateOf(string id)
        {
            var state = VContext.ControlValues[id] as GridState;
            if (state == null)
                VContext.ControlValues[id] = state = new GridState(id);
            return state;
        }

        public T GetControlValue<T>(string id)
        {
            return ConvertValue<T>(GetControlValue(id));
        }

        public Result SetControlValue(string id, object value)
        {
            id = KnownId(id);
            VContext.ControlValues[id] = value;
            ExplicitValues.Add(id);
            return Result.Success;
        }

        /// <summary>The value of the first control whose id contains the given part.</summary>
        public object GetControlValueContaining(string idPart)
        {
            string key = FindControlId(idPart);
            return key == null ? null : VContext.ControlValues[key];
        }

        public T GetControlValueContaining<T>(string idPart)
        {
            return ConvertValue<T>(GetControlValueContaining(idPart));
        }

        public T GetControlValContaining<T>(string idPart)
        {
            return GetControlValueContaining<T>(idPart);
        }

        public Result SetControlValueContaining(string idPart, object value)
        {
            return SetControlValue(FindControlId(idPart) ?? idPart, value);
        }

        /// <summary>
        /// The id of a control of the page, with its search prefix if it has one; null when the
        /// page shown has no such control. An applet run without a page gets the id back.
        /// </summary>
        public string GetDecoratedName(string id)
        {
            if (m_Page == null || m_Page.Form == null) return id;
            if (m_Page.FindById(id) != null || VContext.ControlValues.ContainsKey(id)) return id;
            // A search control's id carries its prefix ("SearchCombo_ddb_FAMILY").
            WxControl prefixed = m_Page.FindWxControlEndingIn(id);
            return prefixed == null ? null : prefixed.ID;
        }

        public Result SetControlAttribute(string id, string attribute, object value)
        {
            Dictionary<string, object> attributes;
            if (!ControlAttributes.TryGetValue(id, out attributes))
                ControlAttributes[id] = attributes = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            attributes[attribute] = value;
            return Result.Success;
        }

        public System.Web.UI.Control FindControl(string id)
        {
            return m_Page == null || id == null ? null : m_Page.FindById(id);
        }

        public T FindControl<T>(string id) where T : class
        {
            return FindControl(id) as T;
        }

        private string FindControlId(string idPart)
        {
            if (VContext.ControlValues.ContainsKey(idPart)) return idPart;
            return VContext.ControlValues.Keys.Cast<object>().Select(k => k.ToString())
                .FirstOrDefault(k => k.Contains(idPart));
        }

        private static T ConvertValue<T>(object value)
        {
            if (value == null || value is DBNull) return default(T);
            if (value is T) return (T)value;
            Type target = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            if (value is string && ((string)value).Length == 0 && target != typeof(string)) return default(T);
            return (T)System.Convert.ChangeType(value, target);
        }

        #endregion

        #region Commands and message boxes

        public Result AddCommand(Command command)
        {
            m_Commands.Add(command);
            command.Apply(this);
            return Result.Success;
        }

        public Result OpenMessageBox(string message)
        {
            return OpenMessageBox(message, CmdShowMessageBox.MessageBoxType.OkOnly);
        }

        public Result OpenMessageBox(string message, CmdShowMessageBox.MessageBoxType type)
        {
            return AddCommand(new CmdShowMessageBox(message, type, null, CmdShowMessageBox.MessageBoxButton.Ok));
        }

        /// <summary>
        /// Shows a message box; the text of the button pressed goes to the callback.
        /// </summary>
        public Result OpenMessageBox(string message, CmdShowMessageBox.MessageBoxType type,
            EventDelegate callback, CmdShowMessageBox.MessageBoxButton defaultButton)
        {
            return AddCommand(new CmdShowMessageBox(message, type, callback, defaultButton));
        }

        public Result OpenErrorBox(Exception ex)
        {
            return OpenMessageBox(ex.Message);
        }

        #endregion

        #region Child applets and handlers

        /// <summary>
        /// Creates the child applet, remembers this applet and the callback as its parent, and
        /// calls the child's InitView overload that fits the arguments.
        /// </summary>
        public Result CallChildApplet(string appletMoniker, EventDelegate callback, params object[] initViewArgs)
        {
            VisualApplet child;
            Result result = AppletManager.Create(appletMoniker, out child);
            if (!result.IsSuccess) return result;
            child.ParentApplet = this;
            child.ParentCallback = callback;
            ChildDelegates.Add(new VisualDelegate(child, null));
            return child.CallInitView(initViewArgs);
        }

        /// <summary>Calls a public method of a child applet by name.</summary>
        public Result CallChildApplet(VisualDelegate child, string methodName, params object[] args)
        {
            return child.Applet.InvokeHandler(methodName, args);
        }

        /// <summary>The live applet a context names.</summary>
        public static Result GetAppletInstance(out VisualApplet applet, VisualContext context)
        {
            applet = AppletManager.Get(context.InstanceId);
            return applet == null ? Result.NoDataFound : Result.Success;
        }

        /// <summary>Adds the criteria of the applet's search controls for a path of the family; none here.</summary>
        public virtual Result GetSearchParams(IDictionaryEnumerator controlValues, string family, string path, object table,
            Welririx.Core.Data.DBOperativeCollection wheres, object extra, bool substitute)
        {
            return Result.Success;
        }

        /// <summary>Saves a grid's deleted, added and changed rows.</summary>
        internal Result SaveGridChanges(GridState state)
        {
            Result result = Result.Success;
            if (state.DeletedKeys.Count > 0) result += DeleteGridRows(state);
            if (state.AddedRows.Count > 0) result += AddGridRows(state);
            if (state.UpdatedRows.Count > 0) result += UpdateGridRows(state);
            return result;
        }

        /// <summary>Deletes the components of a data-source grid's deleted rows.</summary>
        protected virtual Result DeleteGridRows(GridState state)
        {
            Result result = Result.Success;
            foreach (object key in state.DeletedKeys)
            {
                IComponent component;
                if (!state.RowComponents.TryGetValue(Convert.ToString(key), out component)) continue;
                Result deleted = component.Delete();
                var collection = GetComponentProperty(state.SourceBind ?? "") as ComponentCollection;
                if (deleted.IsSuccess && collection != null) collection.Forget(component);
                result += deleted;
            }
            if (result.IsSuccess) state.DropDeletedRows();
            return result;
        }

        /// <summary>Adds a component of the data source's kind for each added row.</summary>
        protected virtual Result AddGridRows(GridState state)
        {
            Result result = Result.Success;
            var collection = GetComponentProperty(state.SourceBind ?? "") as IComponentCollection;
            if (collection == null) return result;
            string moniker = collection.MonikerName.EndsWith("Collection")
                ? collection.MonikerName.Substring(0, collection.MonikerName.Length - "Collection".Length) : collection.MonikerName;
            foreach (GridState.GridRow row in state.AddedRows)
            {
                IComponent component = NewComponent(moniker);
                foreach (GridState.GridCell cell in row.Cells)
                    if (cell.Column.Editable) component.SetProperty(cell.Column.Bind, cell.Value);
                result += component.Add();
            }
            if (result.IsSuccess) state.AcceptEdits();
            return result;
        }

        /// <summary>Updates the components of the changed rows.</summary>
        protected virtual Result UpdateGridRows(GridState state)
        {
            Result result = Result.Success;
            foreach (GridState.GridRow row in state.UpdatedRows)
            {
                IComponent component;
                if (!state.RowComponents.TryGetValue(Convert.ToString(row.Key), out component)) continue;
                foreach (GridState.GridCell cell in row.Cells)
                    if (cell.Column.Editable) component.SetProperty(cell.Column.Bind, cell.Value);
                result += component.Update();
            }
            if (result.IsSuccess) state.AcceptEdits();
            return result;
        }

        /// <summary>
        /// Calls the InitView overload whose parameters take texts given in an address ("false",
        /// "Building"), converting each to its parameter's type.
        /// </summary>
        internal Result CallInitViewWithTexts(string[] texts)
        {
            foreach (MethodInfo method in GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance)
                .Where(m => m.Name == "InitView" && m.GetParameters().Length == texts.Length))
            {
                try
                {
                    object[] args = method.GetParameters().Select((p, i) => p.ParameterType.IsEnum
                        ? Enum.Parse(p.ParameterType, texts[i]) : System.Convert.ChangeType(texts[i], p.ParameterType)).ToArray();
                    return method.Invoke(this, args) as Result ?? Result.Success;
                }
                catch (Exception ex) when (ex is FormatException || ex is ArgumentException || ex is InvalidCastException)
                {
                }
            }
            return new Result(-1L, ResultSeverity.Error, "No InitView of " + AppletMoniker + " takes these arguments");
        }

        internal Result CallInitView(object[] args)
        {
            if (args == null) args = new object[0];
            MethodInfo method = GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance)
                .Where(m => m.Name == "InitView" && Fits(m.GetParameters(), args))
                .OrderByDescending(m => Score(m.GetParameters(), args))
                .FirstOrDefault();
            if (method == null)
                return new Result(-1L, ResultSeverity.Error, "No InitView of " + AppletMoniker + " takes these arguments");
            return method.Invoke(this, args) as Result ?? Result.Success;
        }

        private static bool Fits(ParameterInfo[] parameters, object[] args)
        {
            if (parameters.Length != args.Length) return false;
            for (int i = 0; i < args.Length; i++)
            {
                Type type = parameters[i].ParameterType;
                if (args[i] == null ? type.IsValueType && Nullable.GetUnderlyingType(type) == null
                                    : !type.IsInstanceOfType(args[i]))
                    return false;
            }
            return true;
        }

        private static int Score(ParameterInfo[] parameters, object[] args)
        {
            // An exact type beats a base type or interface, which beats object.
            int score = 0;
            for (int i = 0; i < args.Length; i++)
                if (args[i] != null)
                    score += parameters[i].ParameterType == args[i].GetType() ? 3 : parameters[i].ParameterType == typeof(object) ? 1 : 2;
            return score;
        }

        /// <summary>
        /// Calls a public handler of this applet by name, as a control's markup names it.
        /// </summary>
        public Result InvokeHandler(string name, params object[] args)
        {
            // The overload that takes as many arguments as are given, else the one with the most.
            MethodInfo method = GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance)
                .Where(m => m.Name == name)
                .OrderByDescending(m => m.GetParameters().Length == (args == null ? 0 : args.Length))
                .ThenByDescending(m => m.GetParameters().Length)
                .FirstOrDefault();
            if (method == null)
                return new Result(-1L, ResultSeverity.Error, "No handler " + name + " on " + AppletMoniker);
            ParameterInfo[] parameters = method.GetParameters();
            object[] callArgs;
            if (parameters.Length == 1 && parameters[0].ParameterType == typeof(object[]))
                callArgs = new object[] { args ?? new object[0] };
            else
            {
                callArgs = new object[parameters.Length];
                for (int i = 0; i < parameters.Length; i++)
                    callArgs[i] = args != null && i < args.Length ? args[i] : null;
            }
            try
            {
                return method.Invoke(this, callArgs) as Result ?? Result.Success;
            }
            catch (TargetInvocationException ex)
            {
                return new Result(-1L, ResultSeverity.Exception, ex.InnerException.Message, ex.InnerException);
            }
        }

        #endregion
    }
}
