<%@ Page Language="C#" Inherits="Welririx.CDR.PlanCopyHistory" %>
<!DOCTYPE html>
<html>
<head><title>Plan Copy History</title><link rel="stylesheet" href="../wx.css" /></head>
<body>
<form id="form1" runat="server">
<wx:Grid ID="gPlanCopyHistory" runat="server" DataSource="CommonPlanCopy.PlanCopyLogs" KeyColumn="PlanCopyLogKey" EditHandler="OnEditHistory">
<wx:GridColumn ID="gcStatus" runat="server" Bind="Status" Header="Status" Editable="true" />
<wx:GridColumn ID="gcCheckOutType" runat="server" Bind="CheckedInOutToType" Header="Checked Out To" Editable="true" />
<wx:GridColumn ID="gcCheckOutDate" runat="server" Bind="LogDateTime" Header="Date" Editable="true" />
<wx:GridColumn ID="gcReviewer" runat="server" Bind="Reviewer" Header="Reviewer" Editable="true" />
<wx:GridColumn ID="gcLocation" runat="server" Bind="Location.Code" Header="Location" Editable="true" />
<wx:GridColumn ID="gcComments" runat="server" Bind="Comments" Header="Comments" Editable="true" />
</wx:Grid>
<wx:NavigationBar ID="nbHistory" runat="server">
<wx:Button ID="btnClose" runat="server" Text="Close" Handler="OnClosePlanCopyHistory" />
</wx:NavigationBar>
</form>
</body>
</html>
