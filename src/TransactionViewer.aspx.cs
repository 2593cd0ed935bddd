/*
 * Declares a page type derived from InfoViewerPage that adds only an empty load handler.
 */
using System;

using Welririx.Data;
using Welririx.Security;
using Welririx.Common;
using Welririx.Common.Data;
using Welririx.Common.DataAccessLib;
using Welririx.Common.Search;
using Welririx.Search;
using Welririx.UI.Controls;
using Welririx.UI.Web.Controls;
using Welririx.CDR.DataAccessLib;

namespace Welririx.CDR
{
	public class TransactionViewer : InfoViewerPage
	{
		/// <summary>
		/// Runs no code when the page loads; any load-time work would have to be added here.
		/// </summary>
		protected void Page_Load(object sender, System.EventArgs e)
    {

		}

	}
}
