<%@ Page Language="C#" Inherits="Welririx.CDR.BillTypeInformation" %>
<!DOCTYPE html>
<html>
<head><title>Bill Type Setup</title><link rel="stylesheet" href="../wx.css" /></head>
<body>
<form id="form1" runat="server">
<wx:EditBox ID="ebBillType" runat="server" Label="Bill Type" Bind="BillType.BillType" />
<wx:DateBox ID="dbEffectiveDate" runat="server" Label="Effective Date" Bind="BillType.EffectiveDate" />
<wx:NavigationBar ID="NavTop" runat="server">
<wx:Button ID="btnCreate" runat="server" Text="Create" Handler="OnCreateBillType" />
<wx:Button ID="btnClose" runat="server" Text="Close" Handler="Close" />
</wx:NavigationBar>
</form>
</body>
</html>
