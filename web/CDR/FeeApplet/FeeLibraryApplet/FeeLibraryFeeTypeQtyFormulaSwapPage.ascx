<%@ Control Language="C#" %>
<wx:EditBox ID="ebQtyFormula" runat="server" Label="Quantity Formula" Bind="FeeTypeVersion.QuantityFormula.HandlerDisplayName" PopupHandler="OnPopupFeeTypeVersionQtyFormula" />
