<%@ Control Language="C#" Inherits="Welririx.CDR.ProjectHierarchyDetail_Building" %>
<wx:GroupBox ID="gbCDRInfo" runat="server" Text="BuildingApplication">
<wx:EditBox ID="ebNumber" runat="server" Label="Number" Bind="BuildingApplication.ApplicationNumber" Enabled="false" /><br />
<wx:EditBox ID="ebApplType" runat="server" Label="Type" Bind="BuildingApplication.TypeCode" Enabled="false" /><br />
<wx:EditBox ID="ebDescirption" runat="server" Label="Description" Bind="BuildingApplication.Description" Enabled="false" /><br />
<wx:EditBox ID="ebPriority" runat="server" Label="Priority" Bind="BuildingApplication.Priority" Enabled="false" /><br />
<wx:EditBox ID="ebOccupancyType" runat="server" Label="Occupancy" Bind="BuildingApplication.OccupancyType" Enabled="false" /><br />
<wx:EditBox ID="ebMilestone" runat="server" Label="Milestone" Bind="BuildingApplication.CurrentMilestone" Enabled="false" /><br />
<wx:EditBox ID="ebWorktype" runat="server" Label="Work Type" Bind="BuildingApplication.WorkType" Enabled="false" /><br />
<wx:EditBox ID="ebLocation" runat="server" Label="Location" Bind="BuildingApplication.Location" Enabled="false" /><br />
<wx:UserControlContainer ID="uccPrimarySiteBrowser" runat="server" />
</wx:GroupBox>
<wx:Grid ID="gStatus" runat="server" KeyColumn="gcStatusLogKey">
<wx:GridColumn ID="gcStatusLogKey" runat="server" Bind="StatusLogKey" Header="Key" />
<wx:GridColumn ID="gcStatusLogStatDateTime" runat="server" Bind="StatDateTime" Header="Date" />
<wx:GridColumn ID="gcStatusLogProcessStatus" runat="server" Bind="ProcessStatus" Header="Process" />
<wx:GridColumn ID="gcStatusLogApplState" runat="server" Bind="ApplState" Header="State" />
<wx:GridColumn ID="gcStatusLogStatBy" runat="server" Bind="StatBy" Header="By" />
<wx:GridColumn ID="gcStatusLogComputerGen" runat="server" Bind="ComputerGen" Header="Generated" />
<wx:GridColumn ID="gcStatusLogComments" runat="server" Bind="Comments" Header="Comments" />
</wx:Grid>
