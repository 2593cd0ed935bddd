using System;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.UI.Web.Controls;

namespace Welririx.CDR.Building
{
    /// <summary>
    /// Changes the site of a building application: the property search popup picks the new
    /// property, Save moves the application there and closes. The base then checks whether its
    /// billing account changed and makes the site's account the active one; both, and the
    /// transfer choices that would follow, are behind the "CDR Billing" licence.
    /// </summary>
    public class BldgChangeSiteApplet : CDRChangeSiteAppletBase
    {
        private const string m_COMPID_PROPERTY = "Property";

        protected override string PageUrl
        {
            get { return PagePath + "/BldgChangeSite.aspx"; }
        }

        /// <summary>Opens on the building application with the key.</summary>
        public Result InitView(int buildingApplicationKey)
        {
            var application = (BuildingApplication)NewComponent("Welririx.CDR.Building.BuildingApplication");
            application.BuildingApplicationKey = buildingApplicationKey;
            Result result = application.LoadByKey();
            if (!result.IsSuccess || result.IsNoDataFound)
                return new Result(-1L, ResultSeverity.Error, LoadLocalString("ComponentIsNull"));
            MainComponent = "Application";
            CompList.Add(MainComponent, application);
            return OpenModalWindow(PageUrl, 640, 360, "Change Site");
        }

        /// <summary>The Find button: the property search, whose pick comes back to OnPropertyPicked.</summary>
        public Result OnFindProperty()
        {
            return CallChildApplet("Welririx.CDR.PropertySearchPopupApplet", OnPropertyPicked);
        }

        /// <summary>Shows the property picked in the search (its grid's state) as the new site.</summary>
        public Result OnPropertyPicked(params object[] values)
        {
            GridState picked = values.Length > 0 ? values[0] as GridState : null;
            if (picked == null || picked.SelectedKey == null)
                return Result.Success;
            IComponent property = NewComponent("Welririx.Property.PropertyInformation");
            property.SetProperty("PropertyKey", picked.SelectedKey);
            CompList.Add(m_COMPID_PROPERTY, property);
            return property.LoadByKey();
        }

        /// <summary>The Save button: moves the application to the picked property and closes.</summary>
        public Result OnSave()
        {
            var property = CompList.GetByID(m_COMPID_PROPERTY) as IComponent;
            if (property == null)
                return new Result(-1L, ResultSeverity.Error, LoadLocalString("PickNewSite"));
            var application = CompList.GetById<BuildingApplication>(MainComponent);
            Result result = application.ChangeSite(Convert.ToInt32(property.PrimaryKey));
            // No billing account type: accounts come with the "CDR Billing" licence.
            if (result.IsSuccess)
                result += HasAccountChanged(application, 0);
            if (result.IsSuccess)
                result += UpdateAccountKey(application);
            return result.IsSuccess ? CloseModalView(true) : result;
        }
    }
}
