<%@ Page Language="C#" Inherits="Welririx.UI.Web.Controls.InfoViewerPage" %>
<!DOCTYPE html>
<html>
<head><title>Application Viewer</title><link rel="stylesheet" href="../wx.css" /></head>
<body>
<form id="form1" runat="server">
<wx:NavigationBar ID="nbViewer" runat="server">
<wx:Button ID="btnClose" runat="server" Text="Close" Handler="CloseModalView" />
<wx:Button ID="btnChangeApplicants" runat="server" Text="Change Applicants" Handler="OnChangeApplicants" />
<wx:Button ID="btnChangeSite" runat="server" Text="Change Site" Handler="OnChangeSite" />
<wx:Button ID="btnCloneApplication" runat="server" Text="Clone" Handler="OnCloneApplication" />
<wx:Button ID="btnInspections" runat="server" Text="Inspections" Handler="OnScheduleInspections" />
<wx:Button ID="btnAddGroup" runat="server" Text="Add to Group" Handler="OnAddApplicationGroup" />
</wx:NavigationBar>
<wx:EditBox ID="ebApplicationNumber" runat="server" Label="Number" Bind="FamilyApplication.ApplicationNumber" Enabled="false" />
<wx:EditBox ID="ebStatus" runat="server" Label="Status" Bind="FamilyApplication.StatusCode" Enabled="false" />
<wx:TabPane ID="tpApplInfo" runat="server">
<wx:TabPage ID="tpgInformation" runat="server" Text="Information">
<wx:EditBox ID="ebType" runat="server" Label="Type" Bind="FamilyApplication.TypeCode" Enabled="false" />
<wx:DateBox ID="dbApplicationDate" runat="server" Label="Application date" Bind="FamilyApplication.ApplicationDate" Enabled="false" />
<wx:EditBox ID="ebApplicationName" runat="server" Label="Name" Bind="FamilyApplication.ApplicationName" Enabled="false" />
<wx:EditBox ID="ebDescription" runat="server" Label="Description" Bind="FamilyApplication.Description" Enabled="false" />
<wx:EditBox ID="ebPriority" runat="server" Label="Priority" Bind="FamilyApplication.Priority" Enabled="false" />
<wx:EditBox ID="ebMilestone" runat="server" Label="Milestone" Bind="FamilyApplication.CurrentMilestone" Enabled="false" />
<wx:EditBox ID="ebLocation" runat="server" Label="Location" Bind="FamilyApplication.Location" Enabled="false" />
<wx:EditBox ID="ebOccupancyType" runat="server" Label="Occupancy type" Bind="FamilyApplication.OccupancyType" Enabled="false" />
<wx:EditBox ID="ebWorkType" runat="server" Label="Work type" Bind="FamilyApplication.WorkType" Enabled="false" />
<wx:Grid ID="gApplicants" runat="server" DataSource="FamilyApplication.ContactLinks" KeyColumn="ApplicantKey" Title="Applicants">
<wx:GridColumn ID="gcApplicantName" runat="server" Bind="Contact.Identity.FullName" Header="Applicant" />
<wx:GridColumn ID="gcApplicantPrimary" runat="server" Bind="IsPrimary" Header="Primary" />
</wx:Grid>
</wx:TabPage>
<wx:TabPage ID="tpgFees" runat="server" Text="Fees" Method="Rule_swpFees" />
<wx:TabPage ID="tpgPlanTracking" runat="server" Text="Plan Tracking">
<wx:UserControlContainer ID="uccPlanTracking" runat="server" />
</wx:TabPage>
<wx:TabPage ID="tpgRelatedApplications" runat="server" Text="Related Applications">
<wx:UserControlContainer ID="uccRelatedApplications" runat="server" />
</wx:TabPage>
</wx:TabPane>
</form>
</body>
</html>
