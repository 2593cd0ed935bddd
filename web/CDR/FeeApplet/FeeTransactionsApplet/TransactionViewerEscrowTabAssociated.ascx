<%@ Control Language="C#" %>
<span class="wx-field">Account: <wx:Label ID="lbAccountDesc" runat="server" Bind="EscrowTransaction.EscrowAccount.Description" /></span><br />
