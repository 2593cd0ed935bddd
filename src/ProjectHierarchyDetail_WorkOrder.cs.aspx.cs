/*
 * Code-behind for a detail panel that declares the controls of a work order: address, location,
 * status, result and asset fields, with no status grid. ASP.NET assigns each protected field to
 * the markup control with the same ID.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.Core;
using Welririx.Security;
using Welririx.Touchscape;
using Welririx.Property;

namespace Welririx.CDR {
	/// <summary>
	///		Summary description for ProjectHierarchyDetail_WorkOrder.
	/// </summary>
	public class ProjectHierarchyDetail_WorkOrder : System.Web.UI.UserControl {

		protected Welririx.UI.Web.Controls.GroupBox gbCDRInfo;
		protected Welririx.UI.Web.Controls.EditBox ebNumber;
		protected Welririx.UI.Web.Controls.EditBox ebApplType;
		protected Welririx.UI.Web.Controls.EditBox ebDescirption;
		protected Welririx.UI.Web.Controls.EditBox ebPriority;
		protected Welririx.UI.Web.Controls.EditBox ebMilestone;
		/// <summary>
		/// AddressControl1 and ACAssetParam are composite controls rather than edit boxes; each
		/// stays null when the markup has no matching ID.
		/// </summary>
		protected Welririx.Property.AddressControl AddressControl1;
		protected Welririx.UI.Web.Controls.EditBox ebLocation;
		protected Welririx.UI.Web.Controls.EditBox ebStatus;
		protected Welririx.UI.Web.Controls.EditBox ebResult;
		protected Welririx.UI.Web.Controls.AssetControl ACAssetParam;

		/// <summary>
		/// Page_Load is empty, so nothing is loaded here.
		/// </summary>
		protected void Page_Load(object sender, System.EventArgs e) {

		}
	}
}
