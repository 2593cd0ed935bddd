using System;
using Welririx.Core;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Attributes;
using Welririx.Core.Data;
using Welririx.CDR;
using Welririx.UI.Web.Events;

namespace Welririx.CDR
{
	/// <summary>
	/// Summary description for RespAccountHolderCheck.
	/// </summary>
	public class RespAccountHolderCheck : Welririx.UI.Web.Controls.Page
	{
        #region Web Form Designer generated

		protected Welririx.UI.Web.Controls.Label				RespAccountHolderLabel;
        protected Welririx.UI.Web.Controls.GroupBox			GroupBox1;		
        protected Welririx.UI.Web.Controls.Button				button1;
		protected Welririx.UI.Web.Controls.NavigationBar		NavigationBar1;
        
		#endregion



        private void Page_Load(object sender, System.EventArgs e)
        {
			string appletTitle = "";
			// The title is loaded from the Welririx.CDR resources on every load, postbacks
			// included.
			Welririx.Core.ServerApplication.Strings.LoadStringFromResourceFile(ref appletTitle, "CDRStartApplicationAppletBase_ChangeAccountHolderTitle", "Welririx.CDR");
			HeaderTitle = appletTitle;
        }

		/// <summary>
		/// CODEGEN: This call is required by the ASP.NET Web Form Designer.
		/// Do not modify it using the code editor.
		/// </summary>
		override protected void OnInit(EventArgs e)
		{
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
        
	}
}
