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
    /// <summary>
    /// The class behind BusinessObjectMonikerPopupPage.aspx
    /// </summary>
    public partial class BusinessObjectMonikerPopupPage : Welririx.UI.Web.Controls.Page
    {
        #region Page Interactions
        /// <summary>
        /// Handles the load event of the page.
        /// </summary>
        /// <param name="sender">Sender object</param>
        /// <param name="e">Event parameters</param>
        protected void Page_Load(object sender, EventArgs e)
        {
            // Intentionally Blank
        }
        #endregion
    }
}
