<%@ Control Language="C#" Inherits="Welririx.CDR.FeeLibraryFeeTypeValueRateTableSwapPage" %>
<wx:EditBox ID="ebValueRateCode" runat="server" Label="Rate Code" Bind="FeeTypeVersion.ValueRateCode.RateCode" PopupHandler="OnPopupFeeTypeVersionValueRateCode" />
<wx:EditBox ID="ebValueRateTableFormula" runat="server" Label="Rate Table Formula" Bind="FeeTypeVersion.ValueRateTableFormula.HandlerDisplayName" PopupHandler="OnPopupFeeTypeVersionValueRateTableFormula" />
