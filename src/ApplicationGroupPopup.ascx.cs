namespace Welririx.CDR
{
    using Welririx.UI.Web.Controls;
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;


    /// <summary>
    /// Code-behind for the group popup markup; the search, add, rename and delete logic sits in
    /// ApplicationGroupPopupApplet.
    /// </summary>
    public class ApplicationGroupPopup : System.Web.UI.UserControl
    {
        protected Welririx.UI.Web.Controls.EditBox ebApGroupName;
        protected Welririx.UI.Web.Controls.Grid gdSearch;
        protected Welririx.UI.Web.Controls.SearchGridLayout cvDiv;

        private void Page_Load(object sender, System.EventArgs e)
        {
        }

        protected override void OnInit(EventArgs e)
        {
            //
            // CODEGEN: This call is required by the ASP.NET Web Form Designer.
            //
            InitializeComponent();
            // InitializeComponent runs before base.OnInit, so the Load handler is attached before
            // the base initialization completes.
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
    }
}
