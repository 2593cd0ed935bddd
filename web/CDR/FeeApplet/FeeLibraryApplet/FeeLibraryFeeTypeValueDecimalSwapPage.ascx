<%@ Control Language="C#" %>
<wx:EditBox ID="ebAmount" runat="server" Label="Amount" Bind="FeeTypeVersion.Amount" />
