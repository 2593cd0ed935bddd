using System;

namespace Welririx.CDR
{
	/// <summary>
	/// Summary description for FeeLibraryFeeTypeValueRateTableSwapPage.
	/// </summary>
	public class FeeLibraryFeeTypeValueRateTableSwapPage : System.Web.UI.UserControl
	{
		/// <summary>
		/// Nothing runs on load. The control only hosts its markup.
		/// </summary>
		private void Page_Load(object sender, System.EventArgs e)
		{
		}

		#region Web Form Designer generated code
		/// <summary>
		/// InitializeComponent runs before base.OnInit so the Load handler is attached before the
		/// Load event can fire.
		/// </summary>
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			// Keeps the base Init processing after the handler wiring.
			base.OnInit(e);
		}
		
		/// <summary>
		///		Required method for Designer support - do not modify
		///		the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion
	}
}
