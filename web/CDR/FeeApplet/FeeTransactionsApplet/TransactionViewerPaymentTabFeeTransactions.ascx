<%@ Control Language="C#" %>
<wx:Grid ID="gFeeTrans" runat="server" DataSource="FeeTransactions" KeyColumn="FeeTransactionKey">
<wx:GridColumn ID="gcFeeTranKey" runat="server" Bind="FeeTransactionKey" Header="Journal" ZoomRule="OnZoomOnFeeTranJournal" />
<wx:GridColumn ID="gcFeeTranType" runat="server" Bind="TransactionType" Header="Type" />
<wx:GridColumn ID="gcFeeTranFee" runat="server" Bind="Fee.FeeTypeVersion.FeeType.FeeDescription" Header="Fee" />
<wx:GridColumn ID="gcFeeTranAmount" runat="server" Bind="Amount" Header="Amount" />
<wx:GridColumn ID="gcFeeTranDate" runat="server" Bind="TransactionDate" Header="Date" />
</wx:Grid>
