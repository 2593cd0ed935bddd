<%@ Page Language="C#" Inherits="Welririx.CDR.PlanCopyLocationLookup" %>
<!DOCTYPE html>
<html>
<head><title>Plan Copy Location Lookup</title><link rel="stylesheet" href="../wx.css" /></head>
<body>
<form id="form1" runat="server">
<h2>Plan Copy Location Lookup</h2>
<wx:EditBox ID="ebSearchLocation" runat="server" Label="Location" Bind="PlanCopy.CommonPlanCopy.CurrentLocation.Code" />
<wx:EditBox ID="ebCopyNumber" runat="server" Label="Copy No" ValueType="int" />
<wx:EditBox ID="ebCopyID" runat="server" Label="Copy Id" />
<wx:CheckBox ID="cbEmpty" runat="server" Label="No location" />
<wx:CheckBox ID="cbSingle" runat="server" Label="Single-plan locations" />
<wx:NavigationBar ID="nbLookup" runat="server">
<wx:Button ID="btnSearch" runat="server" Text="Search" Handler="OnSearch" />
<wx:Button ID="btnChange" runat="server" Text="Change Location" Handler="OnChangeLocation" />
</wx:NavigationBar>
<wx:Grid ID="gdSearch" runat="server" DataSource="PlanCopyCollection" KeyColumn="PlanCopyKey">
<wx:GridColumn ID="gcCommonPlanCopyKey" runat="server" Bind="CommonPlanCopy.CommonPlanCopyKey" Header="Key" />
<wx:GridColumn ID="gcApplication" runat="server" Bind="Application.ApplicationKey" Header="Application" />
<wx:GridColumn ID="gcCopyNo" runat="server" Bind="CommonPlanCopy.CopyNumber" Header="Copy" />
<wx:GridColumn ID="gcCopyId" runat="server" Bind="CommonPlanCopy.CopyId" Header="Copy Id" />
<wx:GridColumn ID="gcLocation" runat="server" Bind="CommonPlanCopy.CurrentLocation.Code" Header="Location" />
<wx:GridColumn ID="gcStatus" runat="server" Bind="CommonPlanCopy.CopyStatus" Header="Status" />
<wx:GridColumn ID="gcViewer" runat="server" Bind="PlanCopyKey" Header="View" ZoomRule="OnCDRApplicationViewer" />
</wx:Grid>
</form>
</body>
</html>
