<%@ Page Language="C#" Inherits="Welririx.UI.Web.Controls.Page" %>
<!DOCTYPE html>
<html>
<head><title>Pay Fees</title><link rel="stylesheet" href="../wx.css" /></head>
<body>
<form id="form1" runat="server">
<wx:EditBox ID="ebApplicationNumber" runat="server" Label="Application" Bind="FamilyApplication.ApplicationNumber" Enabled="false" />
<wx:Grid ID="gUnpaidFees" runat="server" Title="Unpaid fees (tick the fees to pay; none ticked: all, in this order)" DataSource="UnpaidFees" KeyColumn="ApplicationFeeKey" CanAdd="false" CanEdit="false" CanDelete="false">
<wx:GridColumn ID="gcFeeDescription" runat="server" Bind="FeeTypeVersion.FeeType.FeeDescription" Header="Fee" />
<wx:GridColumn ID="gcFeeAmount" runat="server" Bind="FeeAmount" Header="Amount" />
<wx:GridColumn ID="gcFeeBalance" runat="server" Bind="Balance" Header="Balance" />
</wx:Grid>
<wx:EditBox ID="ebAmount" runat="server" Label="Amount paid" ValueType="decimal" />
<wx:NavigationBar ID="nbPay" runat="server">
<wx:Button ID="btnPay" runat="server" Text="Pay" Handler="OnPay" />
<wx:Button ID="btnCancel" runat="server" Text="Cancel" Handler="CloseModalView" />
</wx:NavigationBar>
</form>
</body>
</html>
