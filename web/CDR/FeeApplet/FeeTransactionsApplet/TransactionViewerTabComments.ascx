<%@ Control Language="C#" %>
<wx:UserControlContainer ID="uccCommentsSwap" runat="server" />
