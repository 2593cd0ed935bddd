<%@ Page Language="C#" Inherits="Welririx.UI.Web.Controls.Page" %>
<!DOCTYPE html>
<html>
<head><title>Viewer</title><link rel="stylesheet" href="wx.css" /></head>
<body>
<form id="form1" runat="server">
<wx:UserControlContainer ID="uccHost" runat="server" />
</form>
</body>
</html>
