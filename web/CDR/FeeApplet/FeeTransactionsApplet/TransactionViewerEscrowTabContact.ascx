<%@ Control Language="C#" %>
<span class="wx-field">Escrow Account: <wx:Label ID="lbAccount" runat="server" Bind="EscrowTransaction.EscrowAccount.AccountNumber" /></span><br />
