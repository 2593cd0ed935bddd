<%@ Control Language="C#" %>
<span class="wx-field">Date: <wx:Label ID="lbDate" runat="server" Bind="PaymentTransaction.PaymentDate" /></span><br />
<span class="wx-field">Amount: <wx:Label ID="lbAmount" runat="server" Bind="PaymentTransaction.PaymentAmount" /></span><br />
<span class="wx-field">Status: <wx:Label ID="lbStatus" runat="server" Bind="PaymentTransaction.PaymentStatus" /></span><br />
<span class="wx-field">Taken By: <wx:Label ID="lbTakenBy" runat="server" Bind="PaymentTransaction.TakenBy" /></span><br />
<span class="wx-field">Method: <wx:Label ID="lbMethod" runat="server" Bind="PaymentTransaction.PaymentMethod" /></span><br />
<span class="wx-field">Reference: <wx:Label ID="lbReference" runat="server" Bind="PaymentTransaction.ReferenceNumber" /></span><br />
