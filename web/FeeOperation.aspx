<%@ Page Language="C#" Inherits="Welririx.UI.Web.Controls.Page" %>
<!DOCTYPE html>
<html>
<head><title>Fee Operation</title><link rel="stylesheet" href="wx.css" /></head>
<body>
<form id="form1" runat="server">
<wx:Label ID="lbOperation" runat="server" />
<wx:Label ID="lbFee" runat="server" />
<wx:EditBox ID="ebApplicationNumber" runat="server" Label="Application" Bind="FamilyApplication.ApplicationNumber" Enabled="false" />
<wx:Grid ID="gFees" runat="server" DataSource="Application.Fees" KeyColumn="ApplicationFeeKey" CanAdd="false" CanEdit="false" CanDelete="false">
<wx:GridColumn ID="gcFeeDescription" runat="server" Bind="FeeTypeVersion.FeeType.FeeDescription" Header="Fee" />
<wx:GridColumn ID="gcFeeAmount" runat="server" Bind="FeeAmount" Header="Amount" />
<wx:GridColumn ID="gcFeeBalance" runat="server" Bind="Balance" Header="Balance" />
</wx:Grid>
<wx:NavigationBar ID="nbOperation" runat="server">
<wx:Button ID="btnOk" runat="server" Text="OK" Handler="OnOk" />
<wx:Button ID="btnCancel" runat="server" Text="Cancel" Handler="OnCancel" />
</wx:NavigationBar>
</form>
</body>
</html>
