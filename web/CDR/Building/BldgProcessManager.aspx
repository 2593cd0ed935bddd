<%@ Page Language="C#" Inherits="Welririx.UI.Web.Controls.Page" %>
<!DOCTYPE html>
<html>
<head><title>Process Application</title><link rel="stylesheet" href="../../wx.css" /></head>
<body>
<form id="form1" runat="server">
<wx:EditBox ID="ebApplicationNumber" runat="server" Label="Application" Bind="Application.ApplicationNumber" Enabled="false" />
<wx:EditBox ID="ebType" runat="server" Label="Type" Bind="Application.TypeCode" Enabled="false" />
<wx:Grid ID="gApplicants" runat="server" Title="Applicants" DataSource="Applicants" KeyColumn="ApplicantKey" CanAdd="false" CanEdit="false" CanDelete="false">
<wx:GridColumn ID="gcApplicantName" runat="server" Bind="Contact.Identity.FullName" Header="Name" />
<wx:GridColumn ID="gcApplicantEmail" runat="server" Bind="Contact.Email" Header="Email" />
</wx:Grid>
<wx:NavigationBar ID="nbProcess" runat="server">
<wx:Button ID="btnClone" runat="server" Text="Clone" Handler="OnClone" />
<wx:Button ID="btnClose" runat="server" Text="Close" Handler="CloseModalView" />
</wx:NavigationBar>
</form>
</body>
</html>
