using System;
using System.ComponentModel;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Cache;
using Welririx.Security;
using Welririx.Touchscape;

namespace Welririx.CDR {
	/// <summary>
	///		Summary description for PlanTrackingNoAccess.
	/// </summary>
	public class PlanTrackingNoAccess : System.Web.UI.UserControl {

		#region Event Handlers 
		/// <summary>
		/// This user control has no server logic. Its handlers are empty, so the markup alone
		/// decides what it shows.
		/// </summary>
		private void Page_Load(object sender, System.EventArgs e) {
		}

		/// <summary>
		/// The handler must remain because markup may reference it by name. Removing it would break
		/// page compilation.
		/// </summary>
		protected void ebLocation_TextChanged(object sender, EventArgs e) {
			
		}

		#endregion

		#region Initialization 

		/// <summary>
		/// InitializeComponent must run before base.OnInit so the Load handler is attached in time.
		/// </summary>
		override protected void OnInit(EventArgs e) {
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		///		Required method for Designer support - do not modify
		///		the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion
	}
}
