<%@ Control Language="C#" %>
<span class="wx-field">Date: <wx:Label ID="lbDate" runat="server" Bind="RefundTransaction.TransactionDate" /></span><br />
<span class="wx-field">Amount: <wx:Label ID="lbAmount" runat="server" Bind="RefundTransaction.RefundAmount" /></span><br />
<span class="wx-field">Status: <wx:Label ID="lbStatus" runat="server" Bind="RefundTransaction.RefundStatus" /></span><br />
<span class="wx-field">Employee: <wx:Label ID="lbEmployee" runat="server" Bind="RefundTransaction.TransactionEmployee" /></span><br />
