<%@ Page Language="C#" Inherits="Welririx.CDR.ChangeApplicantCheck" %>
<!DOCTYPE html>
<html>
<head><title>Change Applicant</title><link rel="stylesheet" href="../wx.css" /></head>
<body>
<form id="form1" runat="server">
<wx:GroupBox ID="GroupBox1" runat="server" Text="">
<asp:Label ID="RespAccountHolderLabel" runat="server" Text="Another applicant is the primary applicant. Make this applicant primary instead?" />
</wx:GroupBox>
<wx:NavigationBar ID="NavigationBar1" runat="server">
<wx:Button ID="button1" runat="server" Text="Yes" Handler="OnCheckApplicantOk" />
<wx:Button ID="btnNo" runat="server" Text="No" Handler="OnCheckApplicantCancel" />
</wx:NavigationBar>
</form>
</body>
</html>
