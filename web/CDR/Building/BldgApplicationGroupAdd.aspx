<%@ Page Language="C#" Inherits="Welririx.UI.Web.Controls.Page" %>
<!DOCTYPE html>
<html>
<head><title>Add Applications to a Group</title><link rel="stylesheet" href="../../wx.css" /></head>
<body>
<form id="form1" runat="server">
<wx:EditBox ID="ebApplicationNumber" runat="server" Label="From application" Bind="Source.ApplicationNumber" Enabled="false" />
<wx:EditBox ID="ebType" runat="server" Label="Type" Bind="Source.TypeCode" Enabled="false" />
<wx:Grid ID="gSourceDetails" runat="server" DataSource="SourceDetails" KeyColumn="ApplicationDetailKey" CanAdd="false" CanEdit="false" CanDelete="false">
<wx:GridColumn ID="gcDetailType" runat="server" Bind="ApplicationDetailType.Description" Header="Detail" />
<wx:GridColumn ID="gcDetailValue" runat="server" Bind="Value" Header="Value" />
<wx:GridColumn ID="gcDetailComments" runat="server" Bind="Comments" Header="Comments" />
</wx:Grid>
<wx:EditBox ID="ebPrimaryApplicant" runat="server" Label="Primary applicant" Bind="PrimaryApplicant.Identity.FullName" Enabled="false" />
<wx:Button ID="btnApplicant" runat="server" Text="Change" Handler="OnEditApplicant" />
<wx:EditBox ID="ebGroup" runat="server" Label="Group" Bind="Group.ApplicationGroupName" Enabled="false" />
<wx:Button ID="btnGroup" runat="server" Text="Pick" Handler="OnPickGroup" />
<wx:EditBox ID="ebCount" runat="server" Label="Applications to add" ValueType="int" />
<wx:NavigationBar ID="nbGroupAdd" runat="server">
<wx:Button ID="btnAdd" runat="server" Text="Add" Handler="OnCreateApplicationGroup" />
<wx:Button ID="btnClose" runat="server" Text="Close" Handler="CloseModalView" />
</wx:NavigationBar>
<wx:Grid ID="gApplications" runat="server" DataSource="GroupApplications" KeyColumn="BuildingApplicationKey" SelectHandler="OnOpenApplication" CanAdd="false" CanEdit="false" CanDelete="false">
<wx:GridColumn ID="gcNumber" runat="server" Bind="ApplicationNumber" Header="Number" />
<wx:GridColumn ID="gcApplType" runat="server" Bind="TypeCode" Header="Type" />
<wx:GridColumn ID="gcDate" runat="server" Bind="ApplicationDate" Header="Date" />
</wx:Grid>
</form>
</body>
</html>
