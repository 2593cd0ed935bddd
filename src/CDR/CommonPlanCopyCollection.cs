using System;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Data;

namespace Welririx.CDR
{
    /// <summary>
    /// Plan copies' own data, e.g. the copies selected for a check in, check out or change. Each
    /// operation applies the edited copy (the form) to every copy in one transaction: status,
    /// holder (the others cleared), location, status time (the edited one, else now) and location
    /// time, then writes one log row per copy. All or none: a failure rolls back and reloads the
    /// copies; a single-plan location already in use fails with code 4783996.
    /// </summary>
    public interface ICommonPlanCopyCollection : IComponentCollection
    {
        /// <summary>Puts a stored copy in the list (a copy without key is added to the database).</summary>
        Result Add(ICommonPlanCopy copy);

        int GetTotalCount();

        /// <summary>Checks in copies that are checked out, at the edited location.</summary>
        Result CheckInCopy(int apKey, ICommonPlanCopy edited);

        /// <summary>Checks out checked-in copies to the edited applicant contact.</summary>
        Result CheckOutToApplicant(int apKey, ICommonPlanCopy edited);

        /// <summary>Gives copies checked out to an applicant to the edited applicant.</summary>
        Result ChangeApplicant(int apKey, ICommonPlanCopy edited);

        Result CheckOutToOutsource(int apKey, ICommonPlanCopy edited);
        Result ChangeOutsource(int apKey, ICommonPlanCopy edited);
        Result CheckOutToReviewer(int apKey, ICommonPlanCopy edited);
        Result ChangeReviewer(int apKey, ICommonPlanCopy edited);
    }

    public class CommonPlanCopyCollection : ComponentCollection<CommonPlanCopy>, ICommonPlanCopyCollection
    {
        public Result Add(ICommonPlanCopy copy)
        {
            if (copy == null)
                return Result.Fail("No plan copy to add.");
            if (copy.CommonPlanCopyKey <= 0)
                return base.Add(copy);
            foreach (CommonPlanCopy held in this)
                if (held.CommonPlanCopyKey == copy.CommonPlanCopyKey)
                {
                    RemoveFromList(held);
                    break;
                }
            AddToList(copy);
            return Result.Success;
        }

        public int GetTotalCount()
        {
            return Count;
        }

        public Result CheckInCopy(int apKey, ICommonPlanCopy edited)
        {
            return Apply(apKey, edited, CopyStatus.CheckedIn, PlanCopyLogStatusType.In);
        }

        public Result CheckOutToApplicant(int apKey, ICommonPlanCopy edited)
        {
            return Apply(apKey, edited, CopyStatus.Applicant, PlanCopyLogStatusType.Out);
        }

        public Result ChangeApplicant(int apKey, ICommonPlanCopy edited)
        {
            return Apply(apKey, edited, CopyStatus.Applicant, PlanCopyLogStatusType.Change);
        }

        public Result CheckOutToOutsource(int apKey, ICommonPlanCopy edited)
        {
            return Apply(apKey, edited, CopyStatus.Outsource, PlanCopyLogStatusType.Out);
        }

        public Result ChangeOutsource(int apKey, ICommonPlanCopy edited)
        {
            return Apply(apKey, edited, CopyStatus.Outsource, PlanCopyLogStatusType.Change);
        }

        public Result CheckOutToReviewer(int apKey, ICommonPlanCopy edited)
        {
            return Apply(apKey, edited, CopyStatus.Reviewer, PlanCopyLogStatusType.Out);
        }

        public Result ChangeReviewer(int apKey, ICommonPlanCopy edited)
        {
            return Apply(apKey, edited, CopyStatus.Reviewer, PlanCopyLogStatusType.Change);
        }

        private Result Apply(int apKey, ICommonPlanCopy edited, CopyStatus status, PlanCopyLogStatusType change)
        {
            if (edited == null)
                return Result.Fail("No plan copy values to apply.");
            Result result = CheckHolder(edited, status);
            foreach (CommonPlanCopy copy in this)
                if (result.IsSuccess)
                    result = CheckState(copy, status, change);
            if (result.HasFailed)
                return result;

            DateTime when = edited.CopyStatusDateTime != NullDefault.DateTimeDefault ? edited.CopyStatusDateTime : DateTime.Now;
            try
            {
                using (DataTransaction transaction = new DataTransaction(UserInfo != null ? UserInfo.GetProvider() : null))
                {
                    foreach (CommonPlanCopy copy in this)
                    {
                        copy.TakeChange(status, edited, when);
                        result = copy.UpdateWithLog(apKey, change, when);
                        if (result.HasFailed)
                            break;
                    }
                    if (result.IsSuccess)
                        transaction.Commit();
                }
            }
            catch (Exception ex)
            {
                result = new Result(-1L, ResultSeverity.Error, ex.Message, ex);
            }
            if (result.HasFailed)
                foreach (CommonPlanCopy copy in this)
                    copy.LoadByKey();
            return result;
        }

        /// <summary>A check out or change needs its holder: an applicant contact, an outsource or a reviewer.</summary>
        private static Result CheckHolder(ICommonPlanCopy edited, CopyStatus status)
        {
            switch (status)
            {
                case CopyStatus.Applicant:
                    return edited.Contact.ContactKey > 1 ? Result.Success : Result.Fail("An applicant is required.");
                case CopyStatus.Outsource:
                    return edited.Outsource.Trim().Length > 0 ? Result.Success : Result.Fail("An outsource is required.");
                case CopyStatus.Reviewer:
                    if (edited.Reviewer.EmployeeID.Trim().Length == 0)
                        return Result.Fail("A reviewer is required.");
                    return edited.Reviewer.EmployeeKey > 0 ? Result.Success
                        : Result.Fail("Reviewer " + edited.Reviewer.EmployeeID + " does not exist.");
                default:
                    return Result.Success;
            }
        }

        /// <summary>Check in takes checked-out copies, check out checked-in ones, a change those out to that kind of holder.</summary>
        private static Result CheckState(ICommonPlanCopy copy, CopyStatus status, PlanCopyLogStatusType change)
        {
            bool fits;
            switch (change)
            {
                case PlanCopyLogStatusType.In: fits = copy.CopyStatus != CopyStatus.CheckedIn; break;
                case PlanCopyLogStatusType.Out: fits = copy.CopyStatus == CopyStatus.CheckedIn; break;
                default: fits = copy.CopyStatus == status; break;
            }
            return fits ? Result.Success
                : Result.Fail("Plan copy " + copy.CopyNumber + " is " + PlanCopyText.Name(copy.CopyStatus) + ".");
        }
    }
}
