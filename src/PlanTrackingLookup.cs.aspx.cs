using System;
using System.ComponentModel;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using Welririx.Core;
using Welririx.UI.Web;
using Welririx.Security;


namespace Welririx.CDR {
	/// <summary>
	///		Summary description for PlanTrackingLookup.
	/// </summary>
	public class PlanTrackingLookup : Welririx.UI.Web.Controls.Page {
		#region Event Handlers 
		private void Page_Load(object sender, System.EventArgs e) {
		}

		#endregion

		#region Initialization 

		/// <summary>
		/// InitializeComponent runs before base.OnInit so Page_Load is wired to Load before the
		/// base page starts its own initialisation.
		/// </summary>
		protected override void OnInit(EventArgs e) {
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
