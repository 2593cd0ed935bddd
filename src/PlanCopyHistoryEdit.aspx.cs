/*
 * Code-behind for the edit page: OnInit hooks an empty Page_Load to Load before base
 * initialization, so this class adds no page logic of its own.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Welririx.UI.Web.Controls;

namespace Welririx.CDR 
{
    public class PlanCopyHistoryEdit : Welririx.UI.Web.Controls.Page
    {
        private void Page_Load(object sender, System.EventArgs e)
        {
        }

        protected override void OnInit(EventArgs e)
        {
            InitializeComponent();
            base.OnInit(e);
        }

        private void InitializeComponent()
        {
            this.Load += new System.EventHandler(this.Page_Load);
        }
      
    }
}
