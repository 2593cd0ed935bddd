<%@ Page Language="C#" Inherits="Welririx.UI.Web.Controls.Page" %>
<!DOCTYPE html>
<html>
<head><title>Change Applicants</title><link rel="stylesheet" href="../../wx.css" /></head>
<body>
<form id="form1" runat="server">
<wx:NavigationBar ID="nbApplicants" runat="server">
<wx:Button ID="btnNew" runat="server" Text="New Applicant" Handler="OnEditApplicant" />
<wx:Button ID="btnClose" runat="server" Text="Close" Handler="CloseModalView" />
</wx:NavigationBar>
<wx:Grid ID="gApplicants" runat="server" DataSource="Application.ContactLinks" KeyColumn="ApplicantKey" EditHandler="OnEditApplicant" DeleteHandler="OnDeleteApplicant" CanEdit="true" CanDelete="true">
<wx:GridColumn ID="gcName" runat="server" Bind="Contact.Identity.FullName" Header="Name" />
<wx:GridColumn ID="gcPrimary" runat="server" Bind="IsPrimary" Header="Primary" />
</wx:Grid>
<wx:GroupBox ID="gbApplicant" runat="server" Text="Applicant">
<wx:UserControlContainer ID="uccContact" runat="server" />
<wx:CheckBox ID="cbPrimary" runat="server" Label="Primary applicant" Bind="Applicant.IsPrimary" />
<wx:Button ID="btnSave" runat="server" Text="Save Applicant" Handler="OnSaveApplicant" />
</wx:GroupBox>
</form>
</body>
</html>
