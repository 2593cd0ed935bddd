<%@ Page Language="C#" Inherits="Welririx.UI.Web.Controls.Page" %>
<!DOCTYPE html>
<html>
<head><title>Formula</title><link rel="stylesheet" href="../wx.css" /></head>
<body>
<form id="form1" runat="server">
<wx:EditBox ID="ebFormulaName" runat="server" Label="Formula Name" /><br />
<wx:EditBox ID="ebFormula" runat="server" Label="Formula" />
<wx:NavigationBar ID="NavTop" runat="server">
<wx:Button ID="btnSave" runat="server" Text="Save" Handler="OnSave" />
<wx:Button ID="btnClose" runat="server" Text="Close" Handler="OnClose" />
</wx:NavigationBar>
</form>
</body>
</html>
