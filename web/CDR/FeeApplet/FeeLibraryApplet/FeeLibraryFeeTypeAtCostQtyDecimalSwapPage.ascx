<%@ Control Language="C#" Inherits="Welririx.CDR.FeeLibraryFeeTypeAtCostQtyDecimalSwapPage" %>
<wx:EditBox ID="ebQuantity" runat="server" Label="Quantity (hours)" Bind="FeeTypeVersion.Quantity" />
