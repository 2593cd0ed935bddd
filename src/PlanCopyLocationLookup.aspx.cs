/*
 * Code-behind for the location lookup page; OnInit only attaches an empty Page_Load handler, then
 * runs base initialisation.
 */
using Welririx.Core.Data;
using Welririx.UI.Web.Controls;
using System;
namespace Welririx.CDR
{
	public class PlanCopyLocationLookup : Page
	{
        #region Methods and Events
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
