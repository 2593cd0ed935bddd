<%@ Page Language="C#" Inherits="Welririx.UI.Web.Controls.Page" %>
<!DOCTYPE html>
<html>
<head><title>Start Building Application</title><link rel="stylesheet" href="../../wx.css" /></head>
<body>
<form id="form1" runat="server">
<wx:NavigationBar ID="nbStart" runat="server">
<wx:Button ID="btnCreate" runat="server" Text="Create" Handler="OnCreate" />
<wx:Button ID="btnMap" runat="server" Text="Map" Handler="OpenMapWindow" />
<wx:Button ID="btnClose" runat="server" Text="Close" Handler="ReturnToHomePage" />
</wx:NavigationBar>
<wx:DropDownBox ID="ddbApplicationType" runat="server" Label="Type" Bind="Application.ApplicationType" />
<wx:EditBox ID="ebDescription" runat="server" Label="Description" Bind="Application.Description" />
<wx:GroupBox ID="gbApplicants" runat="server" Text="Applicants">
<wx:Grid ID="gApplicants" runat="server" DataSource="Application.ContactLinks" KeyColumn="ApplicantKey" DeleteHandler="OnDeleteApplicant" CanDelete="true">
<wx:GridColumn ID="gcName" runat="server" Bind="Contact.Identity.FullName" Header="Name" />
<wx:GridColumn ID="gcPrimary" runat="server" Bind="IsPrimary" Header="Primary" />
</wx:Grid>
<wx:UserControlContainer ID="uccContact" runat="server" />
<wx:CheckBox ID="cbPrimary" runat="server" Label="Primary applicant" Bind="Applicant.IsPrimary" />
<wx:Button ID="btnAddApplicant" runat="server" Text="Add Applicant" Handler="OnAddApplicant" />
</wx:GroupBox>
</form>
</body>
</html>
