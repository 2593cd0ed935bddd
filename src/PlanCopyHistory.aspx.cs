using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Welririx.UI.Web.Controls;
using Welririx.Core.Data;
using Welririx.Core.Business;

namespace Welririx.CDR
{
	/// <summary>
	/// Page showing the history of a plan copy
	/// </summary>
	public class PlanCopyHistory : Welririx.UI.Web.Controls.Page
	{
		// ------------------------ event handling code ------------------------

		// ************************************
		#region event handlers

		/* ---------------------------------- */
		private void Page_Load(object sender, System.EventArgs e)
		{
		} // Page_Load
		/* ---------------------------------- */

		#endregion event handlers

		// ************************************
		#region Web Form Designer generated code

		/* ---------------------------------- */
		/// <summary>
		/// Raises the Init event.
		/// </summary>
		/// <param name="e">An System.EventArgs that contains the event data.</param>
		override protected void OnInit(EventArgs e)
		{
			// InitializeComponent runs before base.OnInit so the Page_Load handler is attached
			// before the Load event fires. Page_Load does nothing, so the applet behind the page
			// drives everything this page does.
			this.InitializeComponent();
			base.OnInit(e);
		}

		/* ---------------------------------- */
		/// <summary>
		/// Component Initializer.
		/// </summary>
		private void InitializeComponent()
		{
			this.Load += new System.EventHandler(Page_Load);
		}
		/* ---------------------------------- */

		#endregion Web Form Designer generated code
	} // class PlanCopyHistory
} // namespace Welririx.CDR
