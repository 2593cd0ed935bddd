using System;
using Welririx.UI.Web.Events;
using Welririx.Core;

namespace Welririx.CDR
{
	public abstract partial class CDRProjectNoInfo : System.Web.UI.UserControl
	{
	
		/// <summary>
		/// Empty handler exists only for the Load wiring in InitializeComponent.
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
			// Base OnInit runs after InitializeComponent so Load is already subscribed.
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
