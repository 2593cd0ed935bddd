/*
 * Declares page identifiers for plan tracking screens and an interface whose single method,
 * FillLinkedLocation, returns a Result.
 */
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Data;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.CDR;
using Welririx.CDR.Common;

namespace Welririx.CDR
{
    public enum CurrentPageURL { PlanTracking, AddPlanCopy, EditPlanCopy, NoAccess }

    public interface ILocationBasedStartProcess
    {
        Result FillLinkedLocation();
    }
}
