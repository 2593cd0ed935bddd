<%@ Page Language="C#" Inherits="Welririx.UI.Web.Controls.Page" %>
<!DOCTYPE html>
<html>
<head><title>Record</title><link rel="stylesheet" href="wx.css" /></head>
<body>
<form id="form1" runat="server">
<wx:Grid ID="gRecord" runat="server" KeyColumn="Property">
<wx:GridColumn ID="gcProperty" runat="server" Bind="Property" Header="Field" />
<wx:GridColumn ID="gcValue" runat="server" Bind="Value" Header="Value" />
</wx:Grid>
<wx:Button ID="btnClose" runat="server" Text="Close" Handler="OnClose" />
</form>
</body>
</html>
