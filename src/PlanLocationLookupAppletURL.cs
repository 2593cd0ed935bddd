/*
 * Declares a two-value enum, PlanLocationLookup and ChangeLocation, whose members take the
 * implicit values 0 and 1 in declaration order.
 */
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Data;
using Welririx.Core.ServerExtensions;
using Welririx.Interfaces;
using Welririx.UI.Web;
using Welririx.UI.Web.Attributes;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;
using Welririx.CDR;

namespace Welririx.CDR
{
	#region Constants

	public enum PlanLocationLookupAppletURL
	{
		PlanLocationLookup,
		ChangeLocation
	}
	#endregion
}
