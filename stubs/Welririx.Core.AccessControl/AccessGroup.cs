// Part of the replacement of the platform, written from its callers.
using System;
using Welririx.Core.Business;
using Welririx.Core.Data;

namespace Welririx.Core.AccessControl
{
    /// <summary>
    /// A group of access rights (SECURITY.ACCESSGROUP), named within its parent group; the names
    /// from a root group down make the paths "A/B/C" that AccessUser looks up.
    /// </summary>
    public interface IAccessGroup : IComponent
    {
        int AccessGroupKey { get; set; }
        string AccessGroupName { get; set; }
        /// <summary>The group this one was copied from (informative).</summary>
        int SourceGroupKey { get; set; }
        bool Display { get; set; }
        /// <summary>The parent group, kept with this one; set its key to place a new group.</summary>
        IAccessGroup AccessGroupParent { get; }

        /// <summary>
        /// Adds this group under AccessGroupParent together with its own access item of the same
        /// name (so "…/Name/Name" is the group's right); gives the new group's key.
        /// </summary>
        Result addAccessGrp(ref int newGroupKey);

        /// <summary>Stores the group's name and settings.</summary>
        Result UpdateAccessGroup();
    }

    public class AccessGroup : Component, IAccessGroup
    {
        private AccessGroup m_Parent;

        public int AccessGroupKey
        {
            get { return Get<int>("AccessGroupKey"); }
            set { Set("AccessGroupKey", value); }
        }

        public string AccessGroupName
        {
            get { return Get<string>("AccessGroupName") ?? ""; }
            set { Set("AccessGroupName", value); }
        }

        public int SourceGroupKey
        {
            get { return Get<int>("SourceGroupKey"); }
            set { Set("SourceGroupKey", value); }
        }

        public bool Display
        {
            get { return Get<bool>("Display"); }
            set { Set("Display", value); }
        }

        public IAccessGroup AccessGroupParent
        {
            get
            {
                if (m_Parent == null)
                {
                    m_Parent = new AccessGroup { UserInfo = UserInfo };
                    int key = Get<int>("AccessGroupParent");
                    if (key > 0)
                        m_Parent.AccessGroupKey = key;
                }
                return m_Parent;
            }
        }

        public override Result LoadByKey()
        {
            m_Parent = null;
            return base.LoadByKey();
        }

        public override Result Clear()
        {
            m_Parent = null;
            return base.Clear();
        }

        public Result addAccessGrp(ref int newGroupKey)
        {
            Result result;
            using (DataTransaction transaction = new DataTransaction(Provider))
            {
                result = AddUnderParent();
                if (result.IsSuccess)
                {
                    AccessItem item = new AccessItem { UserInfo = UserInfo };
                    item.AccessName = AccessGroupName;
                    item.SetGroupKey(AccessGroupKey);
                    result += item.Add();
                }
                if (result.IsSuccess)
                    transaction.Commit();
            }
            if (result.IsSuccess)
                newGroupKey = AccessGroupKey;
            return result;
        }

        /// <summary>Adds the group alone under AccessGroupParent.</summary>
        internal Result AddUnderParent()
        {
            int parentKey = AccessGroupParent.AccessGroupKey;
            if (parentKey <= 0 || AccessGroupName.Length == 0)
                return Result.Fail("A new access group needs a parent and a name.");
            Set("AccessGroupParent", parentKey);
            Set("AccessGroupKey", null);
            return Add();
        }

        public Result UpdateAccessGroup()
        {
            return Update();
        }
    }

    /// <summary>
    /// Access groups (SECURITY.ACCESSGROUP).
    /// </summary>
    public interface IAccessGroupCollection : IComponentCollection
    {
        /// <summary>
        /// Copies the groups under the source group, with their items and the groups under them,
        /// into the target group; rowsAdded counts the groups and items added.
        /// </summary>
        Result CopyGroups(int sourceGroupKey, int targetGroupKey, ref int rowsAdded);
    }

    public class AccessGroupCollection : ComponentCollection<AccessGroup>, IAccessGroupCollection
    {
        public Result CopyGroups(int sourceGroupKey, int targetGroupKey, ref int rowsAdded)
        {
            int added = 0;
            Result result;
            try
            {
                using (DataTransaction transaction = new DataTransaction(UserInfo != null ? UserInfo.GetProvider() : null))
                {
                    result = CopyChildren(sourceGroupKey, targetGroupKey, ref added);
                    if (result.IsSuccess)
                        transaction.Commit();
                }
            }
            catch (Exception ex)
            {
                result = new Result(-1L, ResultSeverity.Error, ex.Message, ex);
            }
            if (result.IsSuccess)
                rowsAdded += added;
            return result;
        }

        private Result CopyChildren(int sourceKey, int targetKey, ref int added)
        {
            ComponentCollection<AccessGroup> groups = new ComponentCollection<AccessGroup>(UserInfo);
            groups.SetProperty("AccessGroupParent", sourceKey);
            Result result = groups.Load();
            if (result.HasFailed)
                return result;
            foreach (AccessGroup source in groups)
            {
                AccessGroup copy = new AccessGroup { UserInfo = UserInfo };
                copy.AccessGroupName = source.AccessGroupName;
                copy.Display = source.Display;
                copy.SourceGroupKey = source.AccessGroupKey;
                copy.AccessGroupParent.AccessGroupKey = targetKey;
                result = copy.AddUnderParent();
                if (result.HasFailed)
                    return result;
                int key = copy.AccessGroupKey;
                added++;
                result = AccessItem.CopyItems(UserInfo, source.AccessGroupKey, key, ref added);
                if (result.HasFailed)
                    return result;
                result = CopyChildren(source.AccessGroupKey, key, ref added);
                if (result.HasFailed)
                    return result;
            }
            return Result.Success;
        }
    }
}
