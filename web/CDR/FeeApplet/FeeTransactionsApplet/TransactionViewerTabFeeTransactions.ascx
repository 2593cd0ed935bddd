<%@ Control Language="C#" %>
<wx:UserControlContainer ID="uccFeeTransactionsSwap" runat="server" />
