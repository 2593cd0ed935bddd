<%@ Page Language="C#" Inherits="Welririx.UI.Web.Controls.Page" %>
<!DOCTYPE html>
<html>
<head><title>Map</title><link rel="stylesheet" href="wx.css" /></head>
<body>
<form id="form1" runat="server">
<p>Map (stand-in of the GIS map window)</p>
<wx:Label ID="lbMap" runat="server" />
<wx:NavigationBar ID="nbMap" runat="server">
<wx:Button ID="btnClose" runat="server" Text="Close" Handler="OnClose" />
</wx:NavigationBar>
</form>
</body>
</html>
