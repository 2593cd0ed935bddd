using System;
using Welririx.UI.Web.Events;
using Welririx.Core;

namespace Welririx.CDR
{
	/// <summary>
	/// This user control attaches to Journal Setup applet
	/// </summary>
	public partial class JournalSetupTransTypeBdgtNumbers : System.Web.UI.UserControl
	{
	
		/// <summary>
		/// Empty handler kept only because InitializeComponent wires it to Load; remove both
		/// together or neither.
		/// </summary>
		private void Page_Load(object sender, EventArgs e)
		{
		}

		#region Web Form Designer generated code
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			// InitializeComponent runs before base.OnInit so the Load handler is attached before
			// any Init-time processing.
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
