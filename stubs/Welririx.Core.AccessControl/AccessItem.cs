// Part of the replacement of the platform, written from its callers.
using Welririx.Core.Business;

namespace Welririx.Core.AccessControl
{
    /// <summary>
    /// One access right (SECURITY.ACCESSITEM): its id, its name and the group it is in. Its path
    /// is the group's path followed by its name.
    /// </summary>
    public interface IAccessItem : IComponent
    {
        int AccessId { get; set; }
        string AccessName { get; set; }
        /// <summary>The item's group, kept with it (its key set from the item; load it to read it).</summary>
        IAccessGroup AccessGroup { get; }
    }

    public class AccessItem : Component, IAccessItem
    {
        private AccessGroup m_Group;

        public int AccessId
        {
            get { return Get<int>("AccessId"); }
            set { Set("AccessId", value); }
        }

        public string AccessName
        {
            get { return Get<string>("AccessName") ?? ""; }
            set { Set("AccessName", value); }
        }

        public IAccessGroup AccessGroup
        {
            get
            {
                if (m_Group == null)
                {
                    m_Group = new AccessGroup { UserInfo = UserInfo };
                    int key = Get<int>("AccessGroup");
                    if (key > 0)
                        m_Group.AccessGroupKey = key;
                }
                return m_Group;
            }
        }

        public override Result LoadByKey()
        {
            m_Group = null;
            return base.LoadByKey();
        }

        public override Result Clear()
        {
            m_Group = null;
            return base.Clear();
        }

        internal void SetGroupKey(int groupKey)
        {
            m_Group = null;
            Set("AccessGroup", groupKey);
        }

        /// <summary>
        /// Adds a copy of each item of the source group to the target group (new ids).
        /// </summary>
        internal static Result CopyItems(IAccessUser user, int sourceGroupKey, int targetGroupKey, ref int added)
        {
            ComponentCollection<AccessItem> items = new ComponentCollection<AccessItem>(user);
            items.SetProperty("AccessGroup", sourceGroupKey);
            Result result = items.Load();
            if (result.HasFailed)
                return result;
            foreach (AccessItem source in items)
            {
                AccessItem copy = new AccessItem { UserInfo = user };
                copy.AccessName = source.AccessName;
                copy.SetGroupKey(targetGroupKey);
                result = copy.Add();
                if (result.HasFailed)
                    return result;
                added++;
            }
            return Result.Success;
        }
    }
}
