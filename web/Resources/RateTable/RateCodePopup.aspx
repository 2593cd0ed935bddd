<%@ Page Language="C#" Inherits="Welririx.UI.Web.Controls.Page" %>
<!DOCTYPE html>
<html>
<head><title>Rate Codes</title><link rel="stylesheet" href="../../wx.css" /></head>
<body>
<form id="form1" runat="server">
<wx:Grid ID="gRateCodes" runat="server" KeyColumn="RateCodeKey" SelectHandler="OnSelect">
<wx:GridColumn ID="RateCode" runat="server" Bind="RateCode" Header="Rate Code" />
<wx:GridColumn ID="Description" runat="server" Bind="Description" Header="Description" />
</wx:Grid>
<wx:NavigationBar ID="NavBar" runat="server">
<wx:Button ID="btnSelect" runat="server" Text="Select" Handler="OnSelect" />
<wx:Button ID="btnClose" runat="server" Text="Close" Handler="OnClose" />
</wx:NavigationBar>
</form>
</body>
</html>
