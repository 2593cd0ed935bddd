using System;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;

// ReSharper disable once CheckNamespace
namespace Welririx.CDR
{
	public partial class ManageJournalSetup : Page
	{
		/// <summary>
		///		Page Load event Handler
		/// </summary>
		private void Page_Load(object sender, EventArgs e)
		{
		}

		#region Web Form Designer generated code
		/// <summary>
		/// Wires Page_Load before base.OnInit raises Init, so the handler is in place when Load
		/// fires.
		/// </summary>
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			this.InitializeComponent();
			base.OnInit(e);
		}
		#endregion

		/// <summary>
		///		Required method for Designer support - do not modify
		///		the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.Load += new System.EventHandler(this.Page_Load);
		}
	}
}
