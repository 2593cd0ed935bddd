<%@ Control Language="C#" %>
<span class="wx-field">Date: <wx:Label ID="lbDate" runat="server" Bind="EscrowTransaction.TransactionDate" /></span><br />
<span class="wx-field">Type: <wx:Label ID="lbType" runat="server" Bind="EscrowTransaction.TransactionType" /></span><br />
<span class="wx-field">Amount: <wx:Label ID="lbAmount" runat="server" Bind="EscrowTransaction.Amount" /></span><br />
<span class="wx-field">By: <wx:Label ID="lbBy" runat="server" Bind="EscrowTransaction.TransactedBy" /></span><br />
