<%@ Control Language="C#" %>
<span class="wx-field">Name: <wx:Label ID="lbName" runat="server" Bind="RefundTransaction.Contact.Identity.FullName" /></span><br />
