<%@ Control Language="C#" %>
<span class="wx-field">Name: <wx:Label ID="lbName" runat="server" Bind="PaymentTransaction.Contact.Identity.FullName" /></span><br />
