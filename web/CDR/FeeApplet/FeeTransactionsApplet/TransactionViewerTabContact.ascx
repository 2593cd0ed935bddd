<%@ Control Language="C#" %>
<wx:UserControlContainer ID="uccContactInfoSwap" runat="server" />
