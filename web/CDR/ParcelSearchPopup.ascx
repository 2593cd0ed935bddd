<%@ Control Language="C#" %>
<h2>Parcel Search</h2>
<wx:EditBox ID="SearchEdit_Property_Parcel_ParcelID" runat="server" Label="Parcel Id" />
<wx:EditBox ID="SearchEdit_Property_Parcel_ParcelName" runat="server" Label="Name" />
<wx:DropDownBox ID="ddbParcelStatus" runat="server" Label="Status">
<wx:DropDownItem runat="server" Value="Active" Text="Active" />
<wx:DropDownItem runat="server" Value="Expired" Text="Expired" />
<wx:DropDownItem runat="server" Value="All" Text="All" />
</wx:DropDownBox>
<wx:NavigationBar ID="nbParcel" runat="server">
<wx:Button ID="btnSearch" runat="server" Text="Search" Handler="OnSearch" />
<wx:Button ID="btnClear" runat="server" Text="Clear" Handler="OnClear" />
<wx:Button ID="btnClose" runat="server" Text="Close" Handler="QuitSearch" />
</wx:NavigationBar>
<wx:Grid ID="gdSearch" runat="server" KeyColumn="Parcel.ParcelKey" SelectHandler="OnSelect">
<wx:GridColumn runat="server" Bind="Parcel.ParcelID" Header="Parcel Id" />
<wx:GridColumn runat="server" Bind="Parcel.ParcelName" Header="Name" />
<wx:GridColumn runat="server" Bind="Parcel.EffectiveDate" Header="Effective" />
<wx:GridColumn runat="server" Bind="Parcel.ExpireDate" Header="Expires" />
</wx:Grid>
