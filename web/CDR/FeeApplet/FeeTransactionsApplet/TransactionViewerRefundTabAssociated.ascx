<%@ Control Language="C#" %>
<span class="wx-field">Application: <wx:Label ID="lbApNo" runat="server" Bind="RefundTransaction.Application.ApplicationNumber" /></span><br />
<span class="wx-field">Payment: <wx:Label ID="lbPayment" runat="server" Bind="RefundTransaction.Payment.PaymentKey" /></span><br />
<span class="wx-field">Escrow Account: <wx:Label ID="lbEscrow" runat="server" Bind="RefundTransaction.EscrowAccount.AccountNumber" /></span><br />
