<%@ Page Language="C#" Inherits="Welririx.UI.Web.Controls.Page" %>
<!DOCTYPE html>
<html>
<head><title>Lookup Transactions</title><link rel="stylesheet" href="../../../wx.css" /></head>
<body>
<form id="form1" runat="server">
<h2>Lookup Transactions</h2>
<wx:TabPane ID="tpLookupTransactions" runat="server">
<wx:TabPage ID="tpgCriteria" runat="server" Text="Criteria" Moniker="Welririx.CDR.LookupTransactionsApplet" Method="Rule_swpCriteria" />
<wx:TabPage ID="tpgList" runat="server" Text="List" Moniker="Welririx.CDR.LookupTransactionsApplet" Method="Rule_swpList" />
</wx:TabPane>
</form>
</body>
</html>
