<%@ Page Language="C#" Inherits="Welririx.CDR.PlanCopyEdit" %>
<!DOCTYPE html>
<html>
<head><title>Edit Plan Copy</title><link rel="stylesheet" href="../wx.css" /></head>
<body>
<form id="form1" runat="server">
<wx:CheckBox ID="cbCopyId" runat="server" Label="Copy Id" />
<wx:EditBox ID="ebCopyId" runat="server" Bind="CommonPlanCopy.CopyId" /><br />
<wx:CheckBox ID="cbLocation" runat="server" Label="Location" />
<wx:EditBox ID="ebLocation" runat="server" Bind="CommonPlanCopy.CurrentLocation.Code" />
<wx:DateBox ID="ebLocationDttm" runat="server" Label="since" Bind="CommonPlanCopy.CurrentLocationDateTime" /><br />
<wx:CheckBox ID="cbVersion" runat="server" Label="Version" />
<wx:EditBox ID="ebVersion" runat="server" Bind="CommonPlanCopy.Version" /><br />
<wx:CheckBox ID="cbType" runat="server" Label="Type" />
<wx:EditBox ID="ebType" runat="server" Bind="CommonPlanCopy.PlanCopyType" ValueType="int" />
<wx:NavigationBar ID="nbEdit" runat="server">
<wx:Button ID="btnSave" runat="server" Text="Save" Handler="OnSaveEditPlanCopy" />
<wx:Button ID="btnClose" runat="server" Text="Close" Handler="OnClosePlanCopy" />
</wx:NavigationBar>
</form>
</body>
</html>
