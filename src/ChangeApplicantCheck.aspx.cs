using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Data;
using System;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace Welririx.CDR
{
    /// <summary>
    /// Modal page with a label, a group box and a button; the page does nothing when it loads.
    /// </summary>
    public class ChangeApplicantCheck : Welririx.UI.Web.Controls.Page
    {
        protected System.Web.UI.WebControls.Label RespAccountHolderLabel;
        protected Welririx.UI.Web.Controls.GroupBox GroupBox1;
        
        protected Welririx.UI.Web.Controls.Button button1;
        protected Welririx.UI.Web.Controls.NavigationBar NavigationBar1;


        private void Page_Load(object sender, EventArgs e)
        {
        }


        protected override void OnInit(EventArgs e)
        {
            //
            // CODEGEN: This call is required by the ASP.NET Web Form Designer.
            //
            InitializeComponent();
            // InitializeComponent runs before base.OnInit so the Load handler is attached before
            // the page loads.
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
