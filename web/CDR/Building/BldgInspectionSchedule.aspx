<%@ Page Language="C#" Inherits="Welririx.UI.Web.Controls.Page" %>
<!DOCTYPE html>
<html>
<head><title>Schedule Inspections</title><link rel="stylesheet" href="../../wx.css" /></head>
<body>
<form id="form1" runat="server">
<wx:Grid ID="gInspections" runat="server" Title="Inspections (tick the ones to change)" DataSource="Inspections" KeyColumn="InspectionKey" CanAdd="false" CanEdit="false" CanDelete="false">
<wx:GridColumn ID="gcInspectionKey" runat="server" Bind="InspectionKey" Header="Key" />
<wx:GridColumn ID="gcInspectionType" runat="server" Bind="InspectionType" Header="Inspection" />
<wx:GridColumn ID="gcInspector" runat="server" Bind="AssignedTo.EmployeeID" Header="Inspector" />
<wx:GridColumn ID="gcCallDate" runat="server" Bind="CallDateTime" Header="Called" />
<wx:GridColumn ID="gcScheduledDate" runat="server" Bind="ScheduledDateTime" Header="Scheduled" />
<wx:GridColumn ID="gcScheduled" runat="server" Bind="IsScheduled" Header="Is scheduled" />
<wx:GridColumn ID="gcScheduledBy" runat="server" Bind="ScheduledBy.EmployeeID" Header="Scheduled by" />
</wx:Grid>
<wx:EditBox ID="ebInspector" runat="server" Label="Inspector (employee id)" Bind="Template.AssignedTo.EmployeeID" />
<wx:DateBox ID="dbCallDate" runat="server" Label="Call date" Bind="Template.CallDateTime" />
<wx:DateBox ID="dbScheduledDate" runat="server" Label="Scheduled date" Bind="Template.ScheduledDateTime" />
<wx:NavigationBar ID="nbSchedule" runat="server">
<wx:Button ID="btnUpdate" runat="server" Text="Update" Handler="OnUpdate" />
<wx:Button ID="btnClose" runat="server" Text="Close" Handler="CloseModalView" />
</wx:NavigationBar>
</form>
</body>
</html>
