<%@ Control Language="C#" %>
<wx:UserControlContainer ID="uccAssociatedSwap" runat="server" />
