<%@ Control Language="C#" Inherits="Welririx.CDR.ProjectHierarchyDetail_BusinessLicense" %>
<wx:GroupBox ID="gbCDRInfo" runat="server" Text="LicenseApplication">
<wx:EditBox ID="ebNumber" runat="server" Label="Number" Bind="LicenseApplication.ApplicationNumber" Enabled="false" /><br />
<wx:EditBox ID="ebApplType" runat="server" Label="Type" Bind="LicenseApplication.TypeCode" Enabled="false" /><br />
<wx:EditBox ID="ebDescirption" runat="server" Label="Description" Bind="LicenseApplication.Description" Enabled="false" /><br />
<wx:EditBox ID="ebPriority" runat="server" Label="Priority" Bind="LicenseApplication.Priority" Enabled="false" /><br />
<wx:EditBox ID="ebMilestone" runat="server" Label="Milestone" Bind="LicenseApplication.CurrentMilestone" Enabled="false" /><br />
<wx:EditBox ID="ebBusinessLicenseCategory" runat="server" Label="Category" Bind="LicenseApplication.BusinessLicenseCategory" Enabled="false" /><br />
<wx:EditBox ID="ebLocation" runat="server" Label="Location" Bind="LicenseApplication.Location" Enabled="false" /><br />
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
