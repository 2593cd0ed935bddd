<%@ Control Language="C#" %>
<wx:UserControlContainer ID="uccPaymentSwap" runat="server" />
