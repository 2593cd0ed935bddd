// Part of the replacement of the platform, written from its callers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Welririx.Core;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;

namespace Welririx.UI.Web
{
    public enum PageValidationMode
    {
        None,
        Strict
    }

    /// <summary>
    /// An applet with a view: a page or user control whose controls it reads and writes, and the
    /// commands (modal windows, message boxes, …) it queues for the page to carry out.
    /// </summary>
    public abstract class VisualApplet : Applet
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
                if (value != null) value.Applet = this;
            }
        }

        /// <summary>The user control each container shows, by container id.</summary>
        public Dictionary<string, string> ContainerViews { get; } = new Dictionary<string, string>();

        /// <summary>Controls whose value the applet set, which wins over their bound component.</summary>
        public HashSet<string> ExplicitValues { get; } = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        /// <summary>Validation messages to show beside controls on the next showing.</summary>
        public Dictionary<string, string> ValidationMessages { get; } = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public VisualApplet ParentApplet { get; internal set; }
        public EventDelegate ParentDelegate { get; internal set; }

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
            return SetViewPage(PageUrl);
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
            ViewUrl = url;
            ViewTitle = title;
            IsModal = true;
            ModalWidth = width;
            ModalHeight = height;
            if (ParentApplet != null)
                ParentApplet.AddCommand(new CmdOpenModalWindow(this));
            return Result.Success;
        }

        /// <summary>
        /// Closes the view: the applet is cleaned up and its page goes back to the parent.
        /// </summary>
        public Result CloseView()
        {
            if (IsClosed) return Result.Success;
            IsClosed = true;
            SaveStateSettings(true);
            CleanUpStateSettings();
            AppletManager.Remove(this);
            return Result.Success;
        }

        public virtual Result DefaultSaveRule()
        {
            return Result.Success;
        }

        public virtual Result DefaultCloseRule()
        {
            return CloseView();
        }

        #endregion

        #region Controls

        public object GetControlValue(string id)
        {
            return VContext.ControlValues[id];
        }

        public T GetControlValue<T>(string id)
        {
            return ConvertValue<T>(GetControlValue(id));
        }

        public Result SetControlValue(string id, object value)
        {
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

        public string GetDecoratedName(string id)
        {
            return id;
        }

        public Result SetControlAttribute(string id, string attribute, object value)
        {
            Dictionary<string, object> attributes;
            if (!ControlAttributes.TryGetValue(id, out attributes))
                ControlAttributes[id] = attributes = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            attributes[attribute] = value;
            return Result.Success;
        }

        public object FindControl(string id)
        {
            return Page == null ? null : Page.FindWxControl(id);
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
            child.ParentDelegate = callback;
            return child.CallInitView(initViewArgs);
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
            int score = 0;
            for (int i = 0; i < args.Length; i++)
                if (args[i] != null && parameters[i].ParameterType == args[i].GetType()) score++;
            return score;
        }

        /// <summary>
        /// Calls a public handler of this applet by name, as a control's markup names it.
        /// </summary>
        public Result InvokeHandler(string name, params object[] args)
        {
            MethodInfo method = GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance)
                .Where(m => m.Name == name)
                .OrderByDescending(m => m.GetParameters().Length)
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
