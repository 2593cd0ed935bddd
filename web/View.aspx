<%@ Page Language="C#" Inherits="Welririx.UI.Web.Controls.Page" %>
<!DOCTYPE html>
<html>
<head><title>Welririx</title><link rel="stylesheet" href="wx.css" /></head>
<body>
<form id="form1" runat="server">
<asp:PlaceHolder ID="phView" runat="server" />
</form>
</body>
</html>
