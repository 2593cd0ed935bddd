<%@ Control Language="C#" Inherits="Welririx.CDR.PropertySearchPopup" %>
<wx:SearchGridLayout ID="SearchGridLayout1" runat="server" Text="Property Search">
<wx:EditBox ID="SearchEdit_Property_PropertyInformation_PropertyID" runat="server" Label="Property Id" />
<wx:EditBox ID="SearchEdit_Property_PropertyInformation_PropertyName" runat="server" Label="Name" />
<wx:UserControlContainer ID="uccPopupAddr" runat="server" Applet="Welririx.Property.AddressSearchApplet" />
<wx:DropDownBox ID="ddbPropertyStatus" runat="server" Label="Status">
<wx:DropDownItem runat="server" Value="Active" Text="Active" />
<wx:DropDownItem runat="server" Value="Expired" Text="Expired" />
<wx:DropDownItem runat="server" Value="All" Text="All" />
</wx:DropDownBox>
<wx:NavigationBar ID="nbProperty" runat="server">
<wx:Button ID="btnSearch" runat="server" Text="Search" Handler="OnSearch" />
<wx:Button ID="btnClear" runat="server" Text="Clear" Handler="OnClear" />
<wx:Button ID="btnClose" runat="server" Text="Close" Handler="QuitSearch" />
</wx:NavigationBar>
<wx:Grid ID="gdSearch" runat="server" KeyColumn="PropertyInformation.PropertyKey" SelectHandler="OnSelect">
<wx:GridColumn ID="PropertyKey" runat="server" Bind="PropertyInformation.PropertyKey" Header="Key" />
<wx:GridColumn ID="PropertyID" runat="server" Bind="PropertyInformation.PropertyID" Header="Property Id" />
<wx:GridColumn runat="server" Bind="PropertyInformation.PropertyName" Header="Name" />
</wx:Grid>
</wx:SearchGridLayout>
