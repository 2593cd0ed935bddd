using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Welririx.Core;
using Welririx.Core.AccessControl;
using Welririx.UI.Web.Controls;
using Welririx.Common;
using Welririx.UI.Web.Events;


namespace Welririx.CDR
{
    /// <summary>
    /// Class for BillTypesPopup.ascx
    /// </summary>
    public partial class BillTypesPopup : System.Web.UI.UserControl
    {
        #region Events

        /// <summary>
        /// Handles the load event of the control.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            // Intentionally Blank
        }

        #endregion
    }
}
