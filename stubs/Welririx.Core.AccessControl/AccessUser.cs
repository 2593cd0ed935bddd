// Part of the replacement of the platform, written from its callers.
// Sign-in stand-in: the user and the rights it holds come from Web.config settings.
using System;
using System.Configuration;
using System.Linq;
using Welririx.Core.Business;
using Welririx.Core.Data;

namespace Welririx.Core.AccessControl
{
    public interface IAccessUser
    {
        string UserName { get; }
        DataProvider GetProvider();
        DataProvider UsersDefaultProvider { get; }
        bool HasLicense(string license);
        bool HasPurchasedServerLicense(string license);
        bool HaveAccRight(string right);

        /// <summary>Whether the user holds the right at a path given in parts.</summary>
        bool HasAccess(params string[] path);

        bool HasAccess(System.Collections.Generic.IList<string> path);

        /// <summary>The id of the access item a path "Group/…/Item" names; 0 when unknown.</summary>
        int GetAccessId(string accessPath, ref Result result);

        /// <summary>The key of the access group a path "Group/…/Group" names; 0 when unknown.</summary>
        int GetGroupId(string groupPath, ref Result result);

        /// <summary>Whether the user holds the right of this access id.</summary>
        bool HasAccess(int accessId);
    }

    /// <summary>
    /// The signed-in user. Its name is the "UserName" setting; "AccessRights" lists the rights it
    /// has, separated by ";", where "*" grants every right. It is also a component whose user is
    /// itself, as callers read ((IComponent)CurrentUser).UserInfo.
    /// </summary>
    public class AccessUser : Component, IAccessUser
    {
        private static AccessUser m_Current;

        public AccessUser()
        {
            UserInfo = this;
        }

        public static AccessUser Current
        {
            get { return m_Current ?? (m_Current = new AccessUser()); }
        }

        public string UserName
        {
            get { return ConfigurationManager.AppSettings["UserName"] ?? "admin"; }
        }

        public DataProvider GetProvider()
        {
            return DataProvider.Default;
        }

        public DataProvider UsersDefaultProvider
        {
            get { return DataProvider.Default; }
        }

        /// <summary>
        /// Licence stand-in: no licence is ever held.
        /// </summary>
        public bool HasLicense(string license)
        {
            return false;
        }

        /// <summary>
        /// Licence stand-in: no server licence is ever purchased.
        /// </summary>
        public bool HasPurchasedServerLicense(string license)
        {
            return false;
        }

        public bool HaveAccRight(string right)
        {
            string rights = ConfigurationManager.AppSettings["AccessRights"] ?? "*";
            return rights.Split(';').Select(r => r.Trim())
                .Any(r => r == "*" || string.Equals(r, right, StringComparison.OrdinalIgnoreCase));
        }

        public int GetAccessId(string accessPath, ref Result result)
        {
            return AccessPath.FindItem(this, accessPath, ref result);
        }

        public int GetGroupId(string groupPath, ref Result result)
        {
            return AccessPath.FindGroup(this, groupPath, ref result);
        }

        /// <summary>
        /// True when "AccessRights" lists "*", the id, the item's path, or the path of a group
        /// the item is in ("CDR/Building" holds every right under it).
        /// </summary>
        /// <summary>The right at the path of the parts, or one of its enclosing groups.</summary>
        public bool HasAccess(params string[] path)
        {
            for (int count = path.Length; count > 0; count--)
                if (HaveAccRight(string.Join("/", path, 0, count)))
                    return true;
            return false;
        }

        public bool HasAccess(System.Collections.Generic.IList<string> path)
        {
            return HasAccess(path.ToArray());
        }

        public bool HasAccess(int accessId)
        {
            if (HaveAccRight(accessId.ToString()))
                return true;
            string path = AccessPath.OfItem(this, accessId);
            for (int end = path == null ? -1 : path.Length; end > 0; end = path.LastIndexOf('/', end - 1))
                if (HaveAccRight(path.Substring(0, end)))
                    return true;
            return false;
        }
    }
}
