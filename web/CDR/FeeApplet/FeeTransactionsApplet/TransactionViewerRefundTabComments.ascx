<%@ Control Language="C#" %>
<span class="wx-field">Comments: <wx:Label ID="lbComments" runat="server" Bind="RefundTransaction.Comments" /></span><br />
