<%@ Control Language="C#" %>
<wx:EditBox ID="ebQuantity" runat="server" Label="Quantity" Bind="FeeTypeVersion.Quantity" />
