/*
 * Code-behind for a page that declares a navigation bar, a splitter, an information tree and
 * container, area and location edit boxes, an address search container, date ranges for completion
 * and costs, view check boxes and an asset-status drop-down. Beyond these declarations it only
 * exposes the splitter and tree through public properties and attaches an empty Load handler
 * during OnInit.
 */
using System;
using System.ComponentModel;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.Core;
using Welririx.Security;
using Welririx.Property;
using CDRCommon;
using Welririx.Common;
using Touchscape.Ajax;
using Welririx.TSAjax;
using Touchscape.CdrApplications;


namespace Welririx.CDR {
	/// <summary>
	///		Summary description for ProjectHierarchyMainBrowser.
	/// </summary>
	public class ProjectHierarchyMainBrowser : Welririx.UI.Web.Controls.Page {
		/// <summary>
		/// ASP.NET sets each of these fields from the markup control with the same ID; any field
		/// without a matching control stays null, and so do the properties that return it.
		/// </summary>
		protected Welririx.UI.Web.Controls.UserControlContainer informationContainer;
		protected Welririx.UI.Web.Controls.NavigationBar NavigationBar1;
		protected Welririx.UI.Web.Controls.DropDownItem emptyItem;
		protected Welririx.UI.Web.Controls.Splitter Splitter1;
		protected Welririx.UI.Web.Controls.GroupBox GroupBox2;
		protected Welririx.UI.Web.Controls.Tree InfoTree;
		protected Welririx.UI.Web.Controls.GroupBox GroupBox3;
		protected Welririx.UI.Web.Controls.AssetControl ACAssetParam;
		protected Welririx.UI.Web.Controls.EditBox ebArea;
		protected Welririx.UI.Web.Controls.EditBox ebDescription;
		protected Welririx.UI.Web.Controls.EditBox ebSubArea;
		protected Welririx.UI.Web.Controls.EditBox ebDistrict;
		protected Welririx.UI.Web.Controls.EditBox ebLocation;
		protected Welririx.UI.Web.Controls.Label lblAddress;
		protected Welririx.UI.Web.Controls.UserControlContainer AddressSearchControl;
		protected Welririx.UI.Web.Controls.GroupBox gbWorkOrderDates;
		protected Welririx.UI.Web.Controls.SearchRange SRCompDate;
		protected Welririx.UI.Web.Controls.Button button1;
		protected Welririx.UI.Web.Controls.CheckBox cbViewWO;
		protected Welririx.UI.Web.Controls.CheckBox cbViewCosts;
		protected Welririx.UI.Web.Controls.SearchRange SRCostDate;
		protected Welririx.UI.Web.Controls.GroupBox gbCosts;
		protected Welririx.UI.Web.Controls.GroupBox GroupBox1;
		protected Welririx.UI.Web.Controls.DropDownBox ddbAssetStatus;

		/// <summary>
		/// Gives code outside the page read access to Splitter1; it returns null until ASP.NET has
		/// assigned the field.
		/// </summary>
		public Welririx.UI.Web.Controls.Splitter theSplitter {
			get {
				return Splitter1;
			}
		}
		/// <summary>
		/// Hands out the InfoTree control itself, so a caller that changes the returned tree
		/// changes the tree on this page.
		/// </summary>
		public Welririx.UI.Web.Controls.Tree Items {
			get {
				return InfoTree;
			}
		}

		#region Event Handlers 
		/// <summary>
		/// Empty, so the Load event adds nothing beyond what the base page does.
		/// </summary>
		private void Page_Load(object sender, System.EventArgs e) {
		}
		#endregion

		#region Initialization 

		/// <summary>
		/// InitializeComponent runs before base.OnInit, so the Load subscription is in place before
		/// any Init handlers run and well before Load fires.
		/// </summary>
		protected override void OnInit(EventArgs e) {
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			base.OnInit(e);
		}

		/// <summary>
		///		Required method for Designer support - do not modify
		///		the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion
	}
}
