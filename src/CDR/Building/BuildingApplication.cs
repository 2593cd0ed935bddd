using System;
using System.Data;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Data;

namespace Welririx.CDR.Building
{
    /// <summary>The key and number of a BuildingApplication (CDR_BUILDING.BUILDINGAPPLICATION).</summary>
    public interface IBuildingApplicationBase : IFamilyApplication
    {
        int BuildingApplicationKey { get; set; }
    }

    /// <summary>
    /// A BuildingApplication (CDR_BUILDING.BUILDINGAPPLICATION): key, number, type, status and the detail fields of IFamilyApplication;
    /// its common application (Application) is what related links and plan copies hang on.
    /// </summary>
    public interface IBuildingApplication : IBuildingApplicationBase
    {
        IApplicationType ApplicationType { get; }
        ICodeDescription BuildingApplicationStatus { get; }
    }

    public partial class BuildingApplication : FamilyApplication, IBuildingApplication
    {
        protected override CDRProductFamily Family
        {
            get { return CDRProductFamily.Building; }
        }

        protected override string StatusColumn
        {
            get { return "BuildingApplicationStatus"; }
        }

        protected override Type ApplicationTypeInterface
        {
            get { return typeof(IApplicationType); }
        }

        public int BuildingApplicationKey
        {
            get { return Key; }
            set { Key = value; }
        }

        public IApplicationType ApplicationType
        {
            get { return Kept<IApplicationType>("ApplicationType"); }
        }

        public ICodeDescription BuildingApplicationStatus
        {
            get { return Status; }
        }

        /// <summary>
        /// Moves the application to the property with the key: its property, parcel and address,
        /// and its location as the address reads ("22 Oak Avenue"); saved. NoDataFound when no
        /// property has the key.
        /// </summary>
        public Result ChangeSite(int propertyKey)
        {
            var property = new Component("Welririx.Property.PropertyInformation", UserInfo);
            property.SetProperty("PropertyKey", propertyKey);
            Result result = property.LoadByKey();
            if (!result.IsSuccess || result.IsNoDataFound)
                return result;
            Set("PropertyKey", propertyKey);
            Set("ParcelKey", property.GetProperty("Parcel"));
            Set("AddressKey", property.GetProperty("PropertyAddressLinks.Addresskey"));
            Set("Location", (property.GetProperty("PropertyAddressLinks.Addresskey.HouseNumber") + " " +
                property.GetProperty("PropertyAddressLinks.Addresskey.StreetName")).Trim());
            return Update();
        }

        /// <summary>
        /// Stores a copy of the application under the next number of its series (the highest
        /// BLD-24-… plus one; none when it has none), with a common application and its applicants,
        /// in one transaction.
        /// </summary>
        public Result Clone(out BuildingApplication copy)
        {
            copy = new BuildingApplication { UserInfo = UserInfo };
            Result result = copy.CopyFrom(this, false, false, false, false);
            copy.ApplicationNumber = string.IsNullOrEmpty(ApplicationNumber) ? null : NextNumber();
            foreach (Applicant applicant in ContactLinks)
            {
                var added = new Applicant { UserInfo = UserInfo };
                result += added.CopyFrom(applicant, false, false, false, false);
                result += copy.AddContactLink(added, false);
            }
            return result.IsSuccess ? copy.Add() : result;
        }

        /// <summary>The number after the highest of the series this one's belongs to (its text up to the last "-").</summary>
        private string NextNumber()
        {
            string series = ApplicationNumber.Substring(0, ApplicationNumber.LastIndexOf('-') + 1);
            DataSet ds;
            DataServices.ExecSQL(Provider, "SELECT MAX(APPLICATIONNUMBER) FROM CDR_BUILDING.BUILDINGAPPLICATION WHERE APPLICATIONNUMBER LIKE @series",
                new[] { new DBParameter("series", series + "%") }, out ds).Assert("Unable to number the copy of " + ApplicationNumber);
            string highest = Convert.ToString(ds.Tables[0].Rows[0][0]).Substring(series.Length);
            int next;
            return series + (int.TryParse(highest, out next) ? (next + 1).ToString().PadLeft(highest.Length, '0') : highest + "1");
        }
    }

    /// <summary>A review of a building application (CDR_BUILDING.REVIEW); PlanCopyReview.BuildingReview.</summary>
    public interface IReview : IFamilyReview
    {
    }

    public class Review : FamilyReview, IReview
    {
    }

    public class ReviewCollection : ComponentCollection<Review>
    {
    }
}
