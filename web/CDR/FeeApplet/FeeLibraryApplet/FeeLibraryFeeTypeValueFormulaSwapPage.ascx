<%@ Control Language="C#" %>
<wx:EditBox ID="ebValueFormula" runat="server" Label="Value Formula" Bind="FeeTypeVersion.ValueFormula.HandlerDisplayName" PopupHandler="OnPopupFeeTypeVersionValueFormula" />
