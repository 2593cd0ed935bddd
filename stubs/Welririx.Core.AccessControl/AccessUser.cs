// Part of the replacement of the platform, written from its callers.
// Sign-in stand-in: the user and the rights it holds come from Web.config settings.
using System;
using System.Configuration;
using System.Linq;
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
    }

    /// <summary>
    /// The signed-in user. Its name is the "UserName" setting; "AccessRights" lists the rights it
    /// has, separated by ";", where "*" grants every right.
    /// </summary>
    public class AccessUser : IAccessUser
    {
        private static AccessUser m_Current;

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
    }
}
