using Welririx.Core;
using Welririx.UI.Web;
using Welririx.UI.Web.Attributes;
using Welririx.UI.Web.Controls; 

namespace Welririx.CDR
{
	/// <summary>
	/// Summary description for WorkGroupSearchPopup.
	/// </summary>
	public class WorkGroupSearchPopup : Welririx.UI.Web.Controls.Page
	{
		private void Page_Load(object sender, System.EventArgs e)
		{
			// Put user code to initialize the page here
		}

		#region Web Form Designer generated code
		/// <summary>
		/// InitializeComponent hooks Page_Load, so it must run before base.OnInit raises the page's
		/// init events.
		/// </summary>
		override protected void OnInit(System.EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion
	}
}
