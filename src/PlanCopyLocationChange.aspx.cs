/*
 * Code-behind for the location change page; during OnInit it only attaches an empty Page_Load
 * handler to Load, before base initialisation runs.
 */
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Data;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using System;

namespace Welririx.CDR
{
    public class PlanCopyLocationChange : Page
    {
        #region Events and Methods
        private void Page_Load(object sender, System.EventArgs e)
        {
        }

        protected override void OnInit(EventArgs e)
        {
            this.InitializeComponent();
            base.OnInit(e);
        }
        
		private void InitializeComponent()
		{
            this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion
	}
}
