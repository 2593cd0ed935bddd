// Part of the replacement of the platform, written from its callers.
using System;
using System.Collections.Generic;
using Welririx.Core.Business;

namespace Welririx.Core.AccessControl
{
    /// <summary>
    /// Access paths "A/B/C": group names walked from a root group (one without a parent), then,
    /// for an access item, the item's name in the last group. Names compare exactly.
    /// </summary>
    internal static class AccessPath
    {
        /// <summary>The key of the group the path names; 0 when there is none.</summary>
        public static int FindGroup(IAccessUser user, string path, ref Result result)
        {
            string[] names = Split(path);
            return names.Length == 0 ? 0 : Walk(user, names, names.Length, ref result);
        }

        /// <summary>The id of the item the path names; 0 when there is none.</summary>
        public static int FindItem(IAccessUser user, string path, ref Result result)
        {
            string[] names = Split(path);
            if (names.Length < 2)
                return 0;
            int groupKey = Walk(user, names, names.Length - 1, ref result);
            if (groupKey <= 0)
                return 0;
            ComponentCollection<AccessItem> items = new ComponentCollection<AccessItem>(user);
            items.SetProperty("AccessGroup", groupKey);
            items.SetProperty("AccessName", names[names.Length - 1]);
            Result loaded = items.Load();
            if (loaded.HasFailed)
                result += loaded;
            return loaded.HasFailed || items.Count == 0 ? 0 : items[0].AccessId;
        }

        /// <summary>The path of the item with this id, or null when there is none.</summary>
        public static string OfItem(IAccessUser user, int accessId)
        {
            AccessItem item = new AccessItem { UserInfo = user };
            item.AccessId = accessId;
            Result result = item.LoadByKey();
            if (result.HasFailed || result.IsNoDataFound)
                return null;
            List<string> names = new List<string> { item.AccessName };
            IAccessGroup group = item.AccessGroup;
            for (int depth = 0; group.AccessGroupKey > 0 && depth < 100; depth++)
            {
                result = group.LoadByKey();
                if (result.HasFailed || result.IsNoDataFound)
                    return null;
                names.Insert(0, group.AccessGroupName);
                group = group.AccessGroupParent;
            }
            return string.Join("/", names);
        }

        private static int Walk(IAccessUser user, string[] names, int count, ref Result result)
        {
            int key = 0;
            for (int i = 0; i < count; i++)
            {
                ComponentCollection<AccessGroup> groups = new ComponentCollection<AccessGroup>(user);
                groups.SetProperty("AccessGroupParent", i == 0 ? null : (object)key);
                groups.SetProperty("AccessGroupName", names[i]);
                Result loaded = groups.Load();
                if (loaded.HasFailed)
                    result += loaded;
                if (loaded.HasFailed || groups.Count == 0)
                    return 0;
                key = groups[0].AccessGroupKey;
            }
            return key;
        }

        private static string[] Split(string path)
        {
            return (path ?? "").Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
        }
    }
}
