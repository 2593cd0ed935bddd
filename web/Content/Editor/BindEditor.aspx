<%@ Page Language="C#" Inherits="Welririx.UI.Web.Controls.Page" %>
<!DOCTYPE html>
<html>
<head><title>Bind Editor</title><link rel="stylesheet" href="../../wx.css" /></head>
<body>
<form id="form1" runat="server">
<wx:Grid ID="gProperties" runat="server" KeyColumn="Property" SelectHandler="OnSelect">
<wx:GridColumn ID="Property" runat="server" Bind="Property" Header="Property" />
<wx:GridColumn ID="Type" runat="server" Bind="Type" Header="Type" />
</wx:Grid>
<wx:NavigationBar ID="NavBar" runat="server">
<wx:Button ID="btnSelect" runat="server" Text="Select" Handler="OnSelect" />
<wx:Button ID="btnClose" runat="server" Text="Close" Handler="OnClose" />
</wx:NavigationBar>
</form>
</body>
</html>
