// Part of the replacement of the platform, written from its callers.
// Plain stand-in of the map window (a GIS, a host of its own): it shows the map's name and closes.
using Welririx.Core;

namespace Welririx.UI.Web
{
    public abstract partial class VisualApplet
    {
        /// <summary>Opens the map window over the applet's page.</summary>
        public virtual Result OpenMapWindow(string p_sMapID)
        {
            return CallChildApplet("Welririx.UI.Web.MapWindowApplet", null, p_sMapID ?? "");
        }
    }

    public class MapWindowApplet : ChildVisualApplet
    {
        public Result InitView(string mapId)
        {
            SetControlValue("lbMap", mapId);
            return OpenModalWindow("~/MapWindow.aspx", 600, 300, "Map");
        }

        public Result OnClose()
        {
            return CloseModalView(false);
        }
    }
}
