<%@ Control Language="C#" %>
<wx:Grid ID="gFees" runat="server" DataSource="FeeTranFees" KeyColumn="FeeTransactionKey">
<wx:GridColumn ID="gcFee" runat="server" Bind="Fee.FeeTypeVersion.FeeType.FeeDescription" Header="Fee" />
<wx:GridColumn ID="gcFeeAmount" runat="server" Bind="Amount" Header="Amount" />
</wx:Grid>
