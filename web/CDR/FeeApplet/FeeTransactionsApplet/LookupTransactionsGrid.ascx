<%@ Control Language="C#" %>
<wx:Grid ID="gdSearch" runat="server" KeyColumn="ROWNUMBER">
<wx:GridColumn ID="TRANDATE" runat="server" Bind="TRANDATE" Header="Date" SortProviderAs="TRANDATE" />
<wx:GridColumn ID="FAMILY" runat="server" Bind="FAMILYTEXT" Header="Family" DataType="DropDown" SortProviderAs="FAMILY" />
<wx:GridColumn ID="APKEY" runat="server" Bind="APKEYTEXT" Header="Application" DataType="DropDown" SortProviderAs="APKEY" />
<wx:GridColumn ID="NAME" runat="server" Bind="NAME" Header="Last Name" SortProviderAs="NAME" />
<wx:GridColumn ID="FNAME" runat="server" Bind="FNAME" Header="First Name" SortProviderAs="FNAME" />
<wx:GridColumn ID="PROID" runat="server" Bind="PROID" Header="Contractor" SortProviderAs="PROID" />
<wx:GridColumn ID="AMOUNT" runat="server" Bind="AMOUNT" Header="Amount" SortProviderAs="AMOUNT" />
<wx:GridColumn ID="ESCROWTYPE" runat="server" Bind="ESCROWTYPETEXT" Header="Escrow Type" DataType="DropDown" SortProviderAs="ESCROWTYPE" />
<wx:GridColumn ID="STATUS" runat="server" Bind="STATUSTEXT" Header="Status" DataType="DropDown" SortProviderAs="STATUS" />
<wx:GridColumn ID="EMPID" runat="server" Bind="EMPID" Header="Taken By" SortProviderAs="EMPID" />
<wx:GridColumn ID="ESCROWNO" runat="server" Bind="ESCROWNO" Header="Escrow No" SortProviderAs="ESCROWNO" />
<wx:GridColumn ID="ROWNUMBER" runat="server" Bind="ROWNUMBER" Header="Transaction" ZoomRule="OnTransactionInfoViewer" />
</wx:Grid>
