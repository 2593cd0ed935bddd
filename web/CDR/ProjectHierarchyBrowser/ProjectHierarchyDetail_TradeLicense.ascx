<%@ Control Language="C#" Inherits="Welririx.CDR.ProjectHierarchyDetail_TradeLicense" %>
<wx:GroupBox ID="gbCDRInfo" runat="server" Text="TradeLicense">
<wx:EditBox ID="ebNumber" runat="server" Label="Number" Bind="TradeLicense.ApplicationNumber" Enabled="false" /><br />
<wx:EditBox ID="ebApplType" runat="server" Label="Type" Bind="TradeLicense.TypeCode" Enabled="false" /><br />
<wx:EditBox ID="ebDescirption" runat="server" Label="Description" Bind="TradeLicense.Description" Enabled="false" /><br />
<wx:EditBox ID="ebPriority" runat="server" Label="Priority" Bind="TradeLicense.Priority" Enabled="false" /><br />
<wx:EditBox ID="ebMilestone" runat="server" Label="Milestone" Bind="TradeLicense.CurrentMilestone" Enabled="false" /><br />
<wx:EditBox ID="ebTradeLicenseCategory" runat="server" Label="Category" Bind="TradeLicense.TradeLicenseCategory" Enabled="false" /><br />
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
