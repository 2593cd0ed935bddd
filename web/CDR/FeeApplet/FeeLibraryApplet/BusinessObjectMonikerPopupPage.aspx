<%@ Page Language="C#" Inherits="Welririx.CDR.BusinessObjectMonikerPopupPage" %>
<!DOCTYPE html>
<html>
<head><title>Business Object Moniker Popup</title><link rel="stylesheet" href="../../../wx.css" />
<style>body { margin: .5em; } .wx-grid td, .wx-grid th { padding: 2px 4px; }</style></head>
<body>
<form id="form1" runat="server">
<wx:Grid ID="gBusObjectMonikers" runat="server" KeyColumn="GdColTableKey" SelectHandler="OnSelect">
<wx:GridColumn ID="GdColMoniker" runat="server" Bind="GdColMoniker" Header="Moniker" />
<wx:GridColumn ID="GdColAgency" runat="server" Bind="GdColAgency" Header="Agency" />
<wx:GridColumn ID="GdColCLink" runat="server" Bind="GdColCLink" Header="Link" />
<wx:GridColumn ID="GdColPLink" runat="server" Bind="GdColPLink" Header="Parent Link" />
<wx:GridColumn ID="GdColPAgency" runat="server" Bind="GdColPAgency" Header="Parent" />
<wx:GridColumn ID="GdColTableKey" runat="server" Bind="GdColTableKey" Header="Key" />
<wx:GridColumn ID="GdColFamilyKey" runat="server" Bind="GdColFamilyKey" Header="Family" />
</wx:Grid>
<wx:NavigationBar ID="NavBar" runat="server">
<wx:Button ID="btnSelect" runat="server" Text="Select" Handler="OnSelect" />
<wx:Button ID="btnClose" runat="server" Text="Close" Handler="DefaultCloseRule" />
</wx:NavigationBar>
</form>
</body>
</html>
