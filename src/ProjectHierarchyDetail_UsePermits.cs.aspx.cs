/*
 * Code-behind for a detail panel that declares the controls of a use permit record, including
 * occupancy, work type, location, a primary-site container and a status-log grid. ASP.NET assigns
 * each protected field to the markup control with the same ID; one without a match stays null.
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

namespace Welririx.CDR {
	/// <summary>
	///		Summary description for ProjectHierarchyDetail_UsePermits.
	/// </summary>
	public class ProjectHierarchyDetail_UsePermits : System.Web.UI.UserControl {

		protected Welririx.UI.Web.Controls.GroupBox gbCDRInfo;
		protected Welririx.UI.Web.Controls.EditBox ebNumber;
		protected Welririx.UI.Web.Controls.EditBox ebApplType;
		protected Welririx.UI.Web.Controls.EditBox ebDescirption;
		protected Welririx.UI.Web.Controls.EditBox ebOccupancyType;
		protected Welririx.UI.Web.Controls.EditBox ebPriority;
		protected Welririx.UI.Web.Controls.EditBox ebMilestone;
		protected Welririx.UI.Web.Controls.EditBox ebWorktype;
		protected Welririx.UI.Web.Controls.UserControlContainer uccPrimarySiteBrowser;
		protected Welririx.UI.Web.Controls.EditBox ebLocation;
		/// <summary>
		/// gStatus and the seven gcStatusLog columns after it give code a reference to the status
		/// grid and each of its columns.
		/// </summary>
		protected Welririx.UI.Web.Controls.Grid gStatus;
		protected Welririx.UI.Web.Controls.GridColumn gcStatusLogKey;
		protected Welririx.UI.Web.Controls.GridColumn gcStatusLogStatDateTime;
		protected Welririx.UI.Web.Controls.GridColumn gcStatusLogProcessStatus;
		protected Welririx.UI.Web.Controls.GridColumn gcStatusLogApplState;
		protected Welririx.UI.Web.Controls.GridColumn gcStatusLogStatBy;
		protected Welririx.UI.Web.Controls.GridColumn gcStatusLogComputerGen;
		protected Welririx.UI.Web.Controls.GridColumn gcStatusLogComments;

		/// <summary>
		/// Page_Load is empty, so this control sets no values on load by itself.
		/// </summary>
		protected void Page_Load(object sender, System.EventArgs e) {

		}
	}
}
