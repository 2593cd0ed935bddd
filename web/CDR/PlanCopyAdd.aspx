<%@ Page Language="C#" Inherits="Welririx.UI.Web.Controls.Page" %>
<!DOCTYPE html>
<html>
<head><title>Add Plan Copy</title><link rel="stylesheet" href="../wx.css" /></head>
<body>
<form id="form1" runat="server">
<wx:EditBox ID="ebNumCopies" runat="server" Label="Number of copies" ValueType="int" /><br />
<wx:EditBox ID="ebLocation" runat="server" Label="Location" Bind="CommonPlanCopy.CurrentLocation.Code" /><br />
<wx:EditBox ID="ebCopyId" runat="server" Label="Copy Id" Bind="CommonPlanCopy.CopyId" />
<wx:EditBox ID="ebVersion" runat="server" Label="Version" Bind="CommonPlanCopy.Version" />
<wx:EditBox ID="ebType" runat="server" Label="Type" Bind="CommonPlanCopy.PlanCopyType" ValueType="int" />
<wx:NavigationBar ID="nbAdd" runat="server">
<wx:Button ID="btnSave" runat="server" Text="Save" Handler="OnSavePlanCopy" />
<wx:Button ID="btnClose" runat="server" Text="Close" Handler="OnClosePlanCopy" />
</wx:NavigationBar>
</form>
</body>
</html>
