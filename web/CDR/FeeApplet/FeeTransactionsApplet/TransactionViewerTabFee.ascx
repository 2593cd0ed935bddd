<%@ Control Language="C#" %>
<wx:UserControlContainer ID="uccFeeSwap" runat="server" />
