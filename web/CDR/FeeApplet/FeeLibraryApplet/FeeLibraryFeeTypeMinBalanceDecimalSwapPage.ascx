<%@ Control Language="C#" %>
<wx:EditBox ID="ebMinimumBalance" runat="server" Label="Amount" Bind="FeeTypeVersion.MinimumBalance" />
