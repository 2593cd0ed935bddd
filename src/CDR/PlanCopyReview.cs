/*
 * Stores the assignment of a plan copy to one family's review. Add fills every unset review column
 * with 1. Add and Update then both go through Save, which syncs the kept references and runs
 * Check. Check needs a copy and a review, and refuses a pair already stored. Save then writes the
 * row, and when withAssignee is set, the assignment of each review with a key above 1, all in one
 * transaction that commits only if every step succeeded.
 */
using System;
using System.Collections.Generic;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Data;

namespace Welririx.CDR
{
    /// <summary>
    /// A plan copy assigned to a review (CDR.PLANCOPYREVIEW): the copy and the review of the
    /// application's family (the other three family reviews stay 1, none). Update, and Add with
    /// ProcessCollectionsRecursively, also store a changed assignee of the review
    /// (BuildingReview.AssignedTo.EmployeeID). The same copy and review twice is refused. Key 1 is
    /// "no assignment".
    /// </summary>
    public interface IPlanCopyReview : IComponent
    {
        int PlanCopyReviewKey { get; set; }
        bool ProcessCollectionsRecursively { get; set; }
        IPlanCopy PlanCopy { get; }
        Building.IReview BuildingReview { get; }
        Planning.IReview PlanningReview { get; }
        Project.IReview ProjectReview { get; }
        Use.IReview UseReview { get; }
    }

    /// <summary>Assignments, e.g. of an application ("PlanCopyReview.PlanCopy.Application.ApplicationKey").</summary>
    public interface IPlanCopyReviewCollection : IComponentCollection
    {
    }

    public class PlanCopyReview : LinkedComponent, IPlanCopyReview
    {
        /// <summary>
        /// The order matters: Check compares only the first column here with a key above 1, and
        /// Save saves assignments in this order.
        /// </summary>
        private static readonly string[] m_Reviews = { "BuildingReview", "PlanningReview", "ProjectReview", "UseReview" };

        private static readonly Dictionary<string, Type> m_Kept = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase)
        {
            { "PlanCopy", typeof(IPlanCopy) },
            { "BuildingReview", typeof(Building.IReview) },
            { "PlanningReview", typeof(Planning.IReview) },
            { "ProjectReview", typeof(Project.IReview) },
            { "UseReview", typeof(Use.IReview) }
        };

        protected override IDictionary<string, Type> KeptReferences
        {
            get { return m_Kept; }
        }

        /// <summary>
        /// For the four review columns the value standing for none is 1; every other column gets
        /// null.
        /// </summary>
        protected override object NoneValue(string column)
        {
            return Array.IndexOf(m_Reviews, column) >= 0 ? (object)1 : null;
        }

        public int PlanCopyReviewKey
        {
            get { return Get<int>("PlanCopyReviewKey"); }
            set { SetKey("PlanCopyReviewKey", value); }
        }

        /// <summary>
        /// Not a stored column: Add passes it to Save as withAssignee, while Update always saves
        /// the assignee.
        /// </summary>
        public bool ProcessCollectionsRecursively { get; set; }

        public IPlanCopy PlanCopy
        {
            get { return Kept<IPlanCopy>("PlanCopy"); }
        }

        public Building.IReview BuildingReview
        {
            get { return Kept<Building.IReview>("BuildingReview"); }
        }

        public Planning.IReview PlanningReview
        {
            get { return Kept<Planning.IReview>("PlanningReview"); }
        }

        public Project.IReview ProjectReview
        {
            get { return Kept<Project.IReview>("ProjectReview"); }
        }

        public Use.IReview UseReview
        {
            get { return Kept<Use.IReview>("UseReview"); }
        }

        public override Result Add()
        {
            // A key of 0 or 1 is cleared before the insert.
            if (PlanCopyReviewKey <= 1)
                Set("PlanCopyReviewKey", null);
            // Each review column left unset becomes 1, so only the family review actually set
            // keeps a key above 1.
            foreach (string review in m_Reviews)
                if (Get<object>(review) == null)
                    Set(review, 1);
            return Save(base.Add, ProcessCollectionsRecursively);
        }

        public override Result Update()
        {
            return Save(base.Update, true);
        }

        private Result Save(Func<Result> saveRow, bool withAssignee)
        {
            // Check reads the key columns of the kept references, so they are synced first.
            SyncKept();
            Result result = Check();
            if (result.HasFailed)
                return result;
            return Guard(() =>
            {
                using (DataTransaction transaction = new DataTransaction(Provider))
                {
                    Result saved = saveRow();
                    // Only reviews with a key above 1 save an assignment. For example, with
                    // BuildingReview 57 and the other three at 1, only the building review's
                    // SaveAssignment runs. After the first failure no further assignment is saved.
                    if (saved.IsSuccess && withAssignee)
                        foreach (string review in m_Reviews)
                            if (saved.IsSuccess && Get<int>(review) > 1)
                                saved = Kept<FamilyReview>(review).SaveAssignment();
                    // Without a commit, the row and any assignment written stay uncommitted when
                    // the transaction is disposed.
                    if (saved.IsSuccess)
                        transaction.Commit();
                    return saved;
                }
            });
        }

        /// <summary>A copy and one review are needed, and the pair may not be assigned already.</summary>
        private Result Check()
        {
            if (Get<int>("PlanCopy") <= 1)
                return Result.Fail("An assignment needs its plan copy.");
            // If more than one review key is above 1, the duplicate search uses only the first in
            // m_Reviews order.
            string review = Array.Find(m_Reviews, r => Get<int>(r) > 1);
            if (review == null)
                return Result.Fail("An assignment needs its review.");
            DBOperativeCollection where = new DBOperativeCollection();
            where.Add(new IDOperativeByCommonID("CDR", "PlanCopyReview.PlanCopy", ComparisonOperator.Equal, Get<int>("PlanCopy")));
            where.Add(new IDOperativeByCommonID("CDR", "PlanCopyReview." + review, ComparisonOperator.Equal, Get<int>(review)));
            // On an update the row's own key is excluded, so a stored row is not counted as its
            // own duplicate.
            if (PlanCopyReviewKey > 0)
                where.Add(new IDOperativeByCommonID("CDR", "PlanCopyReview.PlanCopyReviewKey", ComparisonOperator.IsNot, PlanCopyReviewKey));
            ComponentCollection<PlanCopyReview> same = new ComponentCollection<PlanCopyReview>(UserInfo);
            Result result = same.Load(where);
            if (result.HasFailed)
                return result;
            return same.Count == 0 ? Result.Success : Result.Fail("Assignment already exist");
        }
    }

    public class PlanCopyReviewCollection : ComponentCollection<PlanCopyReview>, IPlanCopyReviewCollection
    {
    }
}
