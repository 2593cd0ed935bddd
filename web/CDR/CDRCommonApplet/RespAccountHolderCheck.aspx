<%@ Page Language="C#" Inherits="Welririx.CDR.RespAccountHolderCheck" %>
<!DOCTYPE html>
<html>
<head><title>Change Account Holder</title><link rel="stylesheet" href="../../wx.css" /></head>
<body>
<form id="form1" runat="server">
<wx:GroupBox ID="GroupBox1" runat="server" Text="">
<wx:Label ID="RespAccountHolderLabel" runat="server" Text="Another applicant holds the account. Make the primary applicant the account holder instead?" />
</wx:GroupBox>
<wx:NavigationBar ID="NavigationBar1" runat="server">
<wx:Button ID="button1" runat="server" Text="Yes" Handler="OnRespAccountCheckYesClick" />
<wx:Button ID="btnNo" runat="server" Text="No" Handler="OnRespAccountCheckNoClick" />
</wx:NavigationBar>
</form>
</body>
</html>
