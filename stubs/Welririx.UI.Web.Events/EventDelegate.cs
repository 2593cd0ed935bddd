// Part of the replacement of the platform, written from its callers.
using Welririx.Core;

namespace Welririx.UI.Web.Events
{
    /// <summary>
    /// A callback that an applet hands to a child applet or a message box.
    /// </summary>
    public delegate Result EventDelegate(params object[] args);
}
