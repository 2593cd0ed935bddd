// Part of the replacement of the platform, written from its callers.
// Plain stand-in of the platform's contact control: the first and last name of one contact, which
// it stores when asked to validate; its key (PrimaryKey) is the contact's.
using Welririx.Core;
using Welririx.UI.Web;

namespace Welririx.Resources
{
    public class ContactControlApplet : ContainedVisualApplet
    {
        protected override string PageUrl
        {
            get { return "~/Resources/ContactControl.ascx"; }
        }

        /// <summary>The contact shown: of the key (above 1), else a new one.</summary>
        public override Result InitViewEx(object key, string id)
        {
            var contact = NewComponent<IContact>();
            Result result = Result.Success;
            if (System.Convert.ToInt32(key ?? 0) > 1)
            {
                contact.ContactKey = System.Convert.ToInt32(key);
                result = contact.LoadByKey();
            }
            CompList.Add("Contact", contact);
            CompList.Add("Identity", contact.Identity);
            return result + base.InitViewEx(key, id);
        }

        public int PrimaryKey
        {
            get { return CompList.GetById<IContact>("Contact").ContactKey; }
        }

        /// <summary>Stores the contact with its names; a last name is required.</summary>
        public override Result OnValidate()
        {
            var contact = CompList.GetById<IContact>("Contact");
            var identity = CompList.GetById<IIdentity>("Identity");
            if (identity.LastName.Trim().Length == 0)
                return new Result(-1L, ResultSeverity.Error, "Enter the contact's last name.");
            Result result = identity.PrimaryKey == null ? identity.Add() : identity.Update();
            result += contact.SetProperty("Identity", identity.PrimaryKey);
            return result + (contact.ContactKey > 1 ? contact.Update() : contact.Add());
        }
    }
}
