/*
 * Page class for the modal grid of budget number formulas. It exposes its CalcGrid through
 * SelectionGrid so the applet can fill the grid and set its access ids. OnInit wires the empty
 * load handler before base initialization.
 */
using System;
using System.Web;
using System.Web.UI.HtmlControls;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.WebControls;
using Welririx.UI.Web.ServerControls;

namespace Welririx.CDR
{
    public class JournalSetupBudgetNumbersGrid :  Page
    {
        protected GridColumn intName;
        protected NavigationBar PageNavBar;
        protected Button button1;
        protected Button button2;
        protected Button button3;
        protected Grid CalcGrid;

        /// <summary>
        /// Read by the grid applet's InitialLoad to add the rows, the key column and the access
        /// ids.
        /// </summary>
        public Grid SelectionGrid
        {
            get
            {
                return CalcGrid;
            }
        }
        private void Page_Load(object sender, EventArgs e)
        {}

        override protected void OnInit(EventArgs e)
        {
            // Attaches the Load handler before base.OnInit runs.
            this.InitializeComponent();
            base.OnInit(e);
        }

        private void InitializeComponent()
        {
            Load += new System.EventHandler(this.Page_Load);
        }
    }
}
