<%@ Page Language="C#" Inherits="Welririx.UI.Web.Controls.Page" %>
<!DOCTYPE html>
<html>
<head><title>Escrow Accounts</title><link rel="stylesheet" href="../../wx.css" /></head>
<body>
<form id="form1" runat="server">
<wx:Grid ID="gAccounts" runat="server" KeyColumn="EscrowAccount.EscrowAccountKey" SelectHandler="OnSelect">
<wx:GridColumn ID="gcAccountNo" runat="server" Bind="EscrowAccount.AccountNumber" Header="Account" />
<wx:GridColumn ID="gcDescription" runat="server" Bind="EscrowAccount.Description" Header="Description" />
</wx:Grid>
<wx:Button ID="btnClose" runat="server" Text="Close" Handler="OnClose" />
</form>
</body>
</html>
