/*
 * Code-behind for a user control, with only an empty load handler. The task manager applet in this
 * namespace points to its .ascx page.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.UI.Web.Controls;

namespace Welririx.CDR
{
	/// <summary>
	/// Declares no controls of its own, so whatever the matching .ascx holds is not reached from
	/// this class.
	/// </summary>
	public class CreateCdrJournalRunTaskManager : System.Web.UI.UserControl
	{
		protected void Page_Load(object sender, System.EventArgs e)
		{
		
		}
	}
}
