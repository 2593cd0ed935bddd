// Part of the replacement of the platform, written from its callers.
using System;
using System.Linq;
using Welririx.Core;
using Welririx.Core.Business;

namespace Welririx.Resources
{
    /// <summary>A person's names (RESOURCES.IDENTITY); FullName is kept as "First Middle Last".</summary>
    public interface IIdentity : IComponent
    {
        string FirstName { get; set; }
        string MiddleName { get; set; }
        string LastName { get; set; }
        string FullName { get; }
    }

    public class Identity : Component, IIdentity
    {
        public string FirstName { get { return Get<string>("FirstName") ?? ""; } set { Set("FirstName", value); } }
        public string MiddleName { get { return Get<string>("MiddleName") ?? ""; } set { Set("MiddleName", value); } }
        public string LastName { get { return Get<string>("LastName") ?? ""; } set { Set("LastName", value); } }
        public string FullName { get { return Get<string>("FullName") ?? ""; } }

        public override Result Add()
        {
            SetFullName();
            return base.Add();
        }

        public override Result Update()
        {
            SetFullName();
            return base.Update();
        }

        private void SetFullName()
        {
            Set("FullName", string.Join(" ", new[] { FirstName, MiddleName, LastName }.Where(n => n.Trim().Length > 0)));
        }
    }

    public interface IContactBase
    {
        /// <summary>Keys above 1 are contacts; 1 and less stand for none.</summary>
        int ContactKey { get; set; }
    }

    /// <summary>A contact (RESOURCES.CONTACT), e.g. an applicant; never null Identity.</summary>
    public interface IContact : IContactBase, IComponent
    {
        IIdentity Identity { get; }
    }

    public class Contact : Component, IContact
    {
        public int ContactKey
        {
            get { return Get<int>("ContactKey"); }
            set
            {
                if (Get<int>("ContactKey") != value)
                    Clear();
                Set("ContactKey", value > 0 ? (object)value : null);
            }
        }

        public IIdentity Identity
        {
            get { return GetRef<IIdentity>("Identity") ?? new Identity { UserInfo = UserInfo }; }
        }
    }

    public interface IContactCollection : IComponentCollection
    {
    }

    public class ContactCollection : ComponentCollection<Contact>, IContactCollection
    {
    }

    /// <summary>
    /// An employee (RESOURCES.EMPLOYEE), referred to by its EmployeeID (e.g. a review's AssignedTo,
    /// a plan copy's reviewer). Setting EmployeeID loads that employee (an unknown id stays set
    /// with no key).
    /// </summary>
    public interface IEmployee : IComponent
    {
        int EmployeeKey { get; }
        string EmployeeID { get; set; }
        bool IsInspector { get; }
        IIdentity Identity { get; }
    }

    public class Employee : Component, IEmployee
    {
        public int EmployeeKey
        {
            get { return Get<int>("EmployeeKey"); }
        }

        public string EmployeeID
        {
            get { return Get<string>("EmployeeID") ?? ""; }
            set
            {
                if (EmployeeID == (value ?? ""))
                    return;
                Clear();
                Set("EmployeeID", value);
                if (EmployeeID.Length > 0)
                    LoadByID();
            }
        }

        public bool IsInspector
        {
            get { return Get<bool>("IsInspector"); }
        }

        /// <summary>EmployeeID set by name (through a bind path such as "AssignedTo.EmployeeID") loads that employee too.</summary>
        public override Result SetProperty(string name, object value)
        {
            if (!string.Equals(name, "EmployeeID", StringComparison.OrdinalIgnoreCase))
                return base.SetProperty(name, value);
            EmployeeID = Convert.ToString(value);
            return Result.Success;
        }

        public IIdentity Identity
        {
            get { return GetRef<IIdentity>("Identity") ?? new Identity { UserInfo = UserInfo }; }
        }
    }
}
