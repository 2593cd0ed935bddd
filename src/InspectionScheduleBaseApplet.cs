/*
 * Bulk-updates a list of inspections from one template inspection inside a single transaction
 * named "OnInspectionScheduleSave". It first rejects a chosen employee who is not an inspector. It
 * then lets the base bulk update apply the bound fields, and for each item calls the domain
 * methods that match the changed binds. Items that fail their schedule condition are unscheduled
 * rather than failed, and their keys are listed in the success message. The transaction commits
 * only when no step failed and no error was recorded, and rolls back otherwise.
 */
using System;
using System.Collections.Generic;

using
Welririx.Core;
using
Welririx.CDR.Inspection;
using
Welririx.Core.Business;
using
Welririx.UI.Web.Navigation;
using Welririx.UI.Web.Exceptions;

using System.Collections;

namespace Welririx.CDR
{
    public abstract class InspectionScheduleBaseApplet : BulkUpdateApplet 
    {
        public override Result Update(IComponent original, IList<IComponent> list, IList<string> applicableBinds, IList<BulkUpdateError> errors, ref int itemsUpdated)
        {
            Result result = Result.Success;

            bool scheduleCleared = false;
            string warningIDs = "";
            string warningMessage = "";
            
            // The original component is the template: it carries the edited values and opens,
            // commits and rolls back the transaction.
            ICDRInspection template = original as ICDRInspection;
            bool bAssignedTo = applicableBinds.Contains("AssignedTo.EmployeeID");                     
            // An EmployeeID that is blank after trimming means no employee was chosen, so the
            // inspector check below is skipped.
            bool AssignedToEmplIDIsValid = template.AssignedTo.EmployeeID.Trim().Length > 0;

            if (bAssignedTo)
            { 
                //Validate only if inspector field is set.
                if (AssignedToEmplIDIsValid && !template.AssignedTo.IsInspector)
                {
                    // Stops the whole batch before any transaction starts, so nothing is updated;
                    // result still reads success and the problem reaches the caller only through
                    // errors.
                    warningMessage = base.LoadLocalString("NotInspector", typeof(InspectionScheduleBaseApplet));
                    errors.Add(new BulkUpdateError(new Result(-1L, ResultSeverity.Warning, warningMessage), original));
                    return result;
                }
            }
                        
            // The transaction wraps both the base update and the per-item calls below, so they
            // commit or roll back together.
            result += template.BeginTransaction("OnInspectionScheduleSave");
            
            result += base.Update(original, list, applicableBinds, errors, ref itemsUpdated);

            // Per-item steps run only when the base update left no errors, in this order: assign
            // inspector, set call date, then schedule.
            if (result.IsSuccess && errors.Count == 0)
            {
                foreach (IComponent comp in list)
                {
                    ICDRInspection iComp = comp as ICDRInspection;

                    if (bAssignedTo)
                    {
                        result += iComp.AssignInspector(iComp.AssignedTo);
                    }


                    if (applicableBinds.Contains("CallDateTime"))
                    {
                        result += iComp.SetCallDate(iComp.CallDateTime);
                    }

                    if (applicableBinds.Contains("ScheduledDateTime"))
                    {
                        Result r = Result.Success;
                        r = iComp.CheckScheduleCondition();
                        // A failed schedule condition is not an error: the item is unscheduled and
                        // saved, and its key is noted, so keys 12 and 15 give "12, 15".
                        if (r.Code == InspectionResultCodes.ScheduleConditionFailed)
                        {
                            scheduleCleared = true;
                            if (warningIDs.Length > 0)
                            {
                                
                                warningIDs += ", "; 
                            }
                            warningIDs += iComp.PrimaryKey.ToString();
                            iComp.ScheduledDateTime = DateTime.MinValue;                            
                            iComp.IsScheduled = false;
                            iComp.ScheduledBy.Clear();
                            result += iComp.Update();
                        }
                        else if (r.IsSuccess)
                        {
                            result += iComp.ScheduleInspection(iComp.ScheduledDateTime);
                           
                        }
                        else
                        {
                            // Any other failure from the condition check is merged into result,
                            // which ends the loop below.
                            result += r;
                        }
                        
                    }
                    
                    // result accumulates over all items, so the first failure is charged to the
                    // current item and the remaining items are skipped.
                    if (result.HasFailed)
                    {
                        errors.Add(new BulkUpdateError(result, comp));
                        break;
                    }
                }
            }

            if (result.IsSuccess && errors.Count == 0)
            {
                result += template.CommitTransaction("OnInspectionScheduleSave");
                
                
                if (result.IsSuccess)
                { 
                  
                    if (!scheduleCleared)
                    {
                        warningMessage = base.LoadLocalString("UpdateSuccess", typeof(InspectionScheduleBaseApplet));
                    }
                    else 
                    {
                        // The message names the items whose schedule was cleared.
                        warningMessage = base.LoadLocalString("UpdateSuccessExcept", typeof(InspectionScheduleBaseApplet), new string[] { warningIDs });
                    }
                    OpenMessageBox(warningMessage);
                }
            }
            else
            {
                // Runs when any step failed or any error was recorded, including errors added by
                // the base update.
                result += template.RollBackTransaction("OnInspectionScheduleSave");
            }
            
            return result;
        }
    }
}
