<%@ Control Language="C#" Inherits="Welririx.CDR.BillTypesPopup" %>
<h2>Bill Types</h2>
<wx:EditBox ID="SearchEdit_Billing_BillType_BillType" runat="server" Label="Bill Type" />
<wx:NavigationBar ID="NavTop" runat="server">
<wx:Button ID="btnSearch" runat="server" Text="Search" Handler="OnSearch" />
<wx:Button ID="btnClear" runat="server" Text="Clear" Handler="OnClear" />
<wx:Button ID="btnClose" runat="server" Text="Close" Handler="OnClose" />
</wx:NavigationBar>
<wx:Grid ID="gdSearch" runat="server" KeyColumn="BillType.BillTypeKey" AddHandler="OnBillTypeAdd" DeleteHandler="OnBillTypeDelete">
<wx:GridColumn runat="server" Bind="BillType.BillType" Header="Bill Type" />
<wx:GridColumn runat="server" Bind="BillType.EffectiveDate" Header="Effective Date" />
<wx:GridColumn runat="server" Bind="BillType.ExpireDate" Header="Expire Date" />
</wx:Grid>
