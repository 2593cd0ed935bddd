<%@ Control Language="C#" Inherits="Welririx.CDR.ApplicationGroupPopup" %>
<wx:SearchGridLayout ID="cvDiv" runat="server" Text="Application Groups">
<wx:EditBox ID="SearchEdit_CDR_ApplicationGroup_ApplicationGroupName" runat="server" Label="Group" />
<wx:NavigationBar ID="nbGroups" runat="server">
<wx:Button ID="btnSearch" runat="server" Text="Search" Handler="OnSearch" />
<wx:Button ID="btnClear" runat="server" Text="Clear" Handler="OnClear" />
<wx:Button ID="btnClose" runat="server" Text="Close" Handler="OnClose" />
</wx:NavigationBar>
<wx:Grid ID="gdSearch" runat="server" KeyColumn="ApplicationGroup.ApplicationGroupKey" AddHandler="OnApplicationGroupAdd"
    UpdateHandler="OnApplicationGroupChange" DeleteHandler="OnApplicationGroupDelete" SelectHandler="OnSelect">
<wx:GridColumn ColumnName="ApplicationGroup.ApplicationGroupKey" runat="server" Bind="ApplicationGroup.ApplicationGroupKey" Header="Key" />
<wx:GridColumn ColumnName="ApplicationGroup.ApplicationGroupName" runat="server" Bind="ApplicationGroup.ApplicationGroupName" Header="Group" Editable="true" />
</wx:Grid>
</wx:SearchGridLayout>
