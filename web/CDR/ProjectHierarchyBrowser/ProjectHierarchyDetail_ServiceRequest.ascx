<%@ Control Language="C#" Inherits="Welririx.CDR.ProjectHierarchyDetail_ServiceRequest" %>
<wx:GroupBox ID="gbCDRInfo" runat="server" Text="Service Request">
<wx:EditBox ID="ebNumber" runat="server" Label="Number" Bind="ServiceRequest.ServiceRequestNumber" Enabled="false" /><br />
<wx:EditBox ID="ebApplType" runat="server" Label="Type" Bind="ServiceRequest.RequestType" Enabled="false" /><br />
<wx:EditBox ID="ebResult" runat="server" Label="Result" Bind="ServiceRequest.RequestResult" Enabled="false" /><br />
<wx:EditBox ID="ebLocation" runat="server" Label="Location" Bind="ServiceRequest.Location" Enabled="false" /><br />
</wx:GroupBox>
