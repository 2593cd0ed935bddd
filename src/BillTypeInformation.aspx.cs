/*
 * Code-behind for the page that the bill type add applet opens in its modal window; the page adds
 * no load behavior of its own.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using Welririx.UI.Web.Events;
using Welririx.UI.Web.Controls;

namespace Welririx.CDR
{
    public partial class BillTypeInformation : Welririx.UI.Web.Controls.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            // Intentionally Blank
        }
    }
}
