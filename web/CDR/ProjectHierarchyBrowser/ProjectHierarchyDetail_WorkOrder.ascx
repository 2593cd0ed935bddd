<%@ Control Language="C#" Inherits="Welririx.CDR.ProjectHierarchyDetail_WorkOrder" %>
<wx:GroupBox ID="gbCDRInfo" runat="server" Text="Work Order">
<wx:EditBox ID="ebNumber" runat="server" Label="Number" Bind="WorkOrder.WorkOrderNumber" Enabled="false" /><br />
<wx:EditBox ID="ebApplType" runat="server" Label="Activity" Bind="WorkOrder.ActivityCode" Enabled="false" /><br />
<wx:EditBox ID="ebMilestone" runat="server" Label="Milestone" Bind="WorkOrder.CurrentMilestone" Enabled="false" /><br />
<wx:EditBox ID="ebStatus" runat="server" Label="Status" Bind="WorkOrder.Status" Enabled="false" /><br />
<wx:EditBox ID="ebResult" runat="server" Label="Result" Bind="WorkOrder.WorkResult" Enabled="false" /><br />
<wx:EditBox ID="ebLocation" runat="server" Label="Location" Bind="WorkOrder.Location" Enabled="false" /><br />
</wx:GroupBox>
