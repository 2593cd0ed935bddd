<%@ Control Language="C#" %>
<wx:Grid ID="gFeeTypes" runat="server" DataSource="FeeTypes" KeyColumn="FeeTypeKey" AddHandler="OnSelectCreateFeeTypeFromGrid">
<wx:GridColumn runat="server" Bind="FeeCode" Header="Code" />
<wx:GridColumn runat="server" Bind="FeeDescription" Header="Description" />
</wx:Grid>
