<%@ Page Language="C#" Inherits="Welririx.CDR.TransactionViewer" %>
<!DOCTYPE html>
<html>
<head><title>Transaction Viewer</title><link rel="stylesheet" href="../../../wx.css" /></head>
<body>
<form id="form1" runat="server">
<wx:NavigationBar ID="nbViewer" runat="server">
<wx:Button ID="btnPrevious" runat="server" Text="Previous" Handler="OnInfoPrevious" />
<wx:Button ID="btnNext" runat="server" Text="Next" Handler="OnInfoNext" />
<wx:Button ID="btnApplication" runat="server" Text="Application" Handler="OnCDRNumberInfoViewer" />
<wx:Button ID="btnEscrow" runat="server" Text="Escrow Account" Handler="OnEscrowInfoViewer" />
<wx:Button ID="btnRegister" runat="server" Text="Register Transaction" Handler="OnRegisterTranInfoViewer" />
<wx:Button ID="btnClose" runat="server" Text="Close" Handler="CloseModalView" />
</wx:NavigationBar>
<wx:EditBox ID="ebTranNo" runat="server" Label="Transaction" Enabled="false" />
<wx:EditBox ID="ebTranType" runat="server" Label="Type" Enabled="false" />
<wx:TabPane ID="tpTransactionInfo" runat="server">
<wx:TabPage ID="tpgAssociated" runat="server" Text="Associated" Method="Rule_swpAssociated" SelectHandler="OnSelectAssociated" />
<wx:TabPage ID="tpgContactInfo" runat="server" Text="Contact" Method="Rule_swpContactInfo" SelectHandler="OnSelectContactInfo" />
<wx:TabPage ID="tpgPayment" runat="server" Text="Payment" Method="Rule_swpPayment" SelectHandler="OnSelectPayment" />
<wx:TabPage ID="tpgFee" runat="server" Text="Fees" Method="Rule_swpFee" SelectHandler="OnSelectFee" />
<wx:TabPage ID="tpgFeeTransactions" runat="server" Text="Fee Transactions" Method="Rule_swpFeeTransactions" SelectHandler="OnSelectFeeTransactions" />
<wx:TabPage ID="tpgComments" runat="server" Text="Comments" Method="Rule_swpComments" SelectHandler="OnSelectComments" />
</wx:TabPane>
</form>
</body>
</html>
