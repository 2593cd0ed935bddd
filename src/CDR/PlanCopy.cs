using System;
using System.Collections.Generic;
using System.Data;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Data;

namespace Welririx.CDR
{
    /// <summary>
    /// A plan copy of an application (CDR.PLANCOPY): the application and the copy's own data
    /// (CommonPlanCopy), both kept with it. Keys start at 2 (1 and less stand for none).
    /// </summary>
    public interface IPlanCopy : IComponent
    {
        int PlanCopyKey { get; set; }
        IApplication Application { get; }
        ICommonPlanCopy CommonPlanCopy { get; }
    }

    /// <summary>Plan copies (e.g. those of an application: "PlanCopy.Application.ApplicationKey").</summary>
    public interface IPlanCopyCollection : IComponentCollection
    {
        /// <summary>The number after the highest copy number of the application's copies (1 for none).</summary>
        int GetNextCopyNumber(int applicationKey);
    }

    public class PlanCopy : LinkedComponent, IPlanCopy
    {
        private static readonly Dictionary<string, Type> m_Kept = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase)
        {
            { "Application", typeof(IApplication) },
            { "CommonPlanCopy", typeof(ICommonPlanCopy) }
        };

        protected override IDictionary<string, Type> KeptReferences
        {
            get { return m_Kept; }
        }

        public int PlanCopyKey
        {
            get { return Get<int>("PlanCopyKey"); }
            set { SetKey("PlanCopyKey", value); }
        }

        public IApplication Application
        {
            get { return Kept<IApplication>("Application"); }
        }

        public ICommonPlanCopy CommonPlanCopy
        {
            get { return Kept<ICommonPlanCopy>("CommonPlanCopy"); }
        }

        /// <summary>
        /// Adds the copy's data, then the copy, in one transaction. A copy number of 0 or less, or
        /// one the application's copies already have, becomes the next free number; a new copy is
        /// checked in unless a status is set. Refuses a single-plan location in use (4783996).
        /// </summary>
        public override Result Add()
        {
            int applicationKey = Application.ApplicationKey;
            if (applicationKey <= Welririx.CDR.Application.None)
                return Result.Fail("A plan copy needs its application.");
            ICommonPlanCopy common = CommonPlanCopy;
            bool newCommon = common.CommonPlanCopyKey <= 0;
            Result result = Guard(() =>
            {
                using (DataTransaction transaction = new DataTransaction(Provider))
                {
                    if (newCommon && (common.CopyNumber <= 0 || NumberTaken(applicationKey, common.CopyNumber)))
                        common.CopyNumber = PlanCopyCollection.NextCopyNumber(applicationKey, UserInfo);
                    Result saved = newCommon ? common.Add() : common.Update();
                    if (saved.IsSuccess)
                    {
                        if (PlanCopyKey <= 1)
                            Set("PlanCopyKey", null);
                        saved = base.Add();
                    }
                    if (saved.IsSuccess)
                        transaction.Commit();
                    return saved;
                }
            });
            if (result.HasFailed && newCommon)
                ((CommonPlanCopy)common).ForgetKey();
            return result;
        }

        /// <summary>
        /// Deletes the copy with its data and log rows, in one transaction; refused with "Plan Copy
        /// is Assigned" while a review uses it.
        /// </summary>
        public override Result Delete()
        {
            if (PlanCopyKey <= 1)
                return Result.Fail("No plan copy to delete.");
            ComponentCollection<PlanCopyReview> reviews = new ComponentCollection<PlanCopyReview>(UserInfo);
            reviews.SetProperty("PlanCopy", PlanCopyKey);
            Result result = reviews.Load();
            if (result.HasFailed)
                return result;
            if (reviews.Count > 0)
                return Result.Fail("Plan Copy is Assigned");
            ICommonPlanCopy common = CommonPlanCopy;
            return Guard(() =>
            {
                using (DataTransaction transaction = new DataTransaction(Provider))
                {
                    Result deleted = base.Delete();
                    if (deleted.IsSuccess && common.CommonPlanCopyKey > 0)
                        deleted += common.Delete();
                    if (deleted.IsSuccess)
                        transaction.Commit();
                    return deleted;
                }
            });
        }

        private bool NumberTaken(int applicationKey, int copyNumber)
        {
            DBOperativeCollection where = new DBOperativeCollection();
            where.Add(new IDOperativeByCommonID("CDR", "PlanCopy.Application.ApplicationKey", ComparisonOperator.Equal, applicationKey));
            where.Add(new IDOperativeByCommonID("CDR", "PlanCopy.CommonPlanCopy.CopyNumber", ComparisonOperator.Equal, copyNumber));
            return ComponentSearch.Search("CDR", "PlanCopy", new[] { "PlanCopy.PlanCopyKey" }, where, null, UserInfo).Rows.Count > 0;
        }
    }

    public class PlanCopyCollection : ComponentCollection<PlanCopy>, IPlanCopyCollection
    {
        public int GetNextCopyNumber(int applicationKey)
        {
            return NextCopyNumber(applicationKey, UserInfo);
        }

        internal static int NextCopyNumber(int applicationKey, Welririx.Core.AccessControl.IAccessUser user)
        {
            DBOperativeCollection where = new DBOperativeCollection();
            where.Add(new IDOperativeByCommonID("CDR", "PlanCopy.Application.ApplicationKey", ComparisonOperator.Equal, applicationKey));
            DataTable found = ComponentSearch.Search("CDR", "PlanCopy", new[] { "PlanCopy.CommonPlanCopy.CopyNumber" },
                where, "PlanCopy.CommonPlanCopy.CopyNumber DESC", user);
            return found.Rows.Count == 0 ? 1 : Converter.CastToInt(found.Rows[0][0]) + 1;
        }
    }
}
