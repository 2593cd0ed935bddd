// Part of the replacement of the platform, written from its callers.
// Plain stand-in of the family viewers that host a contained applet for one record: it shows
// the contained applet in its container and answers its record values (e.g. ReviewKey).
using System.Collections.Generic;
using Welririx.Core;

namespace Welririx.UI.Web
{
    public class ViewerHostApplet : VisualApplet
    {
        public Dictionary<string, object> Values { get; } = new Dictionary<string, object>();

        /// <summary>
        /// The viewer's settings of its related applications grid: links to every family may be
        /// added, changed and deleted.
        /// </summary>
        public Welririx.CDR.RelatedApplications RelatedGridSettings
        {
            get { return Welririx.CDR.RelatedApplications.AllFamilies; }
        }

        protected override string PageUrl
        {
            get { return "~/ViewerHost.aspx"; }
        }

        /// <summary>Shows the contained applet for the record with the key.</summary>
        public Result Host(string appletMoniker, int key)
        {
            Result result = SetViewPage(PageUrl);
            return result + AddChildApplet(appletMoniker, "uccHost", null, key, true);
        }
    }
}
