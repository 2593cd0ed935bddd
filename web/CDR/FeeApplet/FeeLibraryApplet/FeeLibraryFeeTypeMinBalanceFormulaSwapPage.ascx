<%@ Control Language="C#" %>
<wx:EditBox ID="ebMinBalanceFormula" runat="server" Label="Minimum Balance Formula" Bind="FeeTypeVersion.MinimumBalanceFormula.HandlerDisplayName" PopupHandler="OnPopupFeeTypeVersionMinBalanceFormula" />
