<%@ Page Language="C#" Inherits="Welririx.UI.Web.Controls.Page" %>
<!DOCTYPE html>
<html>
<head><title>Formula Popup</title><link rel="stylesheet" href="../wx.css" /></head>
<body>
<form id="form1" runat="server">
<wx:Grid ID="gFormulas" runat="server" KeyColumn="intName" SelectHandler="OnSelect">
<wx:GridColumn ID="dispName" runat="server" Bind="dispName" Header="Formula" />
</wx:Grid>
<wx:NavigationBar ID="NavBar" runat="server">
<wx:Button ID="btnSelect" runat="server" Text="Select" Handler="OnSelect" />
<wx:Button ID="btnNew" runat="server" Text="New Formula" Handler="OnNew" />
<wx:Button ID="btnClose" runat="server" Text="Close" Handler="OnClose" />
</wx:NavigationBar>
</form>
</body>
</html>
