using System;
using System.Linq;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Data;

namespace Welririx.CDR
{
    /// <summary>
    /// A group of applications of one product family (CDR.APPLICATIONGROUP); key 1 is "no group".
    /// Names are unique within a family.
    /// </summary>
    public interface IApplicationGroup : IComponent
    {
        int ApplicationGroupKey { get; set; }
        string ApplicationGroupName { get; set; }
        CDRProductFamily CDRProductFamily { get; set; }
        ComponentBatchFlags BatchFlags { get; set; }

        /// <summary>Adds a new group with the name and family set (any key held is dropped).</summary>
        Result AddApplicationGroup();

        /// <summary>Renames the group of the key held.</summary>
        Result UpdateApplicationGroup();

        /// <summary>Deletes the group of the key held; the none group (key 1 or less) stays.</summary>
        Result DeleteApplicationGroup();
    }

    public class ApplicationGroup : Component, IApplicationGroup
    {
        public int ApplicationGroupKey
        {
            get { return Get<int>("ApplicationGroupKey"); }
            set { Set("ApplicationGroupKey", value > 0 ? (object)value : null); }
        }

        public string ApplicationGroupName
        {
            get { return Get<string>("ApplicationGroupName") ?? ""; }
            set { Set("ApplicationGroupName", value); }
        }

        public CDRProductFamily CDRProductFamily
        {
            get { return Get<CDRProductFamily>("CDRProductFamily"); }
            set { Set("CDRProductFamily", value); }
        }

        public ComponentBatchFlags BatchFlags { get; set; }

        public Result AddApplicationGroup()
        {
            string name = (ApplicationGroupName ?? "").Trim();
            CDRProductFamily family = CDRProductFamily;
            Clear();
            ApplicationGroupName = name;
            CDRProductFamily = family;
            Result result = CheckName(0);
            return result.IsSuccess ? Add() : result;
        }

        public Result UpdateApplicationGroup()
        {
            int key = ApplicationGroupKey;
            if (key <= 1)
                return Result.Fail("No application group to update.");
            ApplicationGroupName = (ApplicationGroupName ?? "").Trim();
            Result result = CheckName(key);
            return result.IsSuccess ? Update() : result;
        }

        public Result DeleteApplicationGroup()
        {
            if (ApplicationGroupKey <= 1)
                return Result.Fail("No application group to delete.");
            return Delete();
        }

        /// <summary>A name is required and no other group of the family may have it (case ignored).</summary>
        private Result CheckName(int ownKey)
        {
            string name = ApplicationGroupName;
            if (name.Length == 0)
                return Result.Fail("An application group needs a name.");
            ComponentCollection<ApplicationGroup> same = new ComponentCollection<ApplicationGroup>(UserInfo);
            DBOperativeCollection wheres = new DBOperativeCollection();
            wheres.Add(new IDOperativeByCommonID("CDR", "ApplicationGroup.CDRProductFamily", ComparisonOperator.Equal, CDRProductFamily));
            Result result = same.Load(wheres);
            if (!result.IsSuccess && !result.IsNoDataFound)
                return result;
            if (same.Cast<ApplicationGroup>().Any(g => g.ApplicationGroupKey != ownKey
                    && string.Equals(g.ApplicationGroupName.Trim(), name, StringComparison.OrdinalIgnoreCase)))
                return Result.Fail("An application group named \"" + name + "\" already exists.");
            return Result.Success;
        }
    }

    public class ApplicationGroupCollection : ComponentCollection<ApplicationGroup>
    {
    }
}
