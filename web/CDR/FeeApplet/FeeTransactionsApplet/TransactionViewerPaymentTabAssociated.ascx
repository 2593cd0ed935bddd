<%@ Control Language="C#" %>
<span class="wx-field">Application: <wx:Label ID="lbApNo" runat="server" Bind="PaymentTransaction.Application.ApplicationNumber" /></span><br />
<span class="wx-field">Escrow Account: <wx:Label ID="lbEscrow" runat="server" Bind="PaymentTransaction.EscrowAccount.AccountNumber" /></span><br />
<span class="wx-field">Register Transaction: <wx:Label ID="lbRegister" runat="server" Bind="PaymentTransaction.RegisterTransaction.RegisterTransactionNumber" /></span><br />
