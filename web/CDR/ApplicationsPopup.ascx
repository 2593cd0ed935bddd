<%@ Control Language="C#" %>
<h2>Applications</h2>
<wx:EditBox ID="ebNumber" runat="server" Label="Number" />
<wx:NavigationBar ID="nbApplications" runat="server">
<wx:Button ID="btnSearch" runat="server" Text="Search" Handler="OnSearch" />
<wx:Button ID="btnClear" runat="server" Text="Clear" Handler="OnClear" />
<wx:Button ID="btnClose" runat="server" Text="Close" Handler="QuitSearch" />
</wx:NavigationBar>
<wx:Grid ID="gdSearch" runat="server" KeyColumn="ApplicationNumber" SelectHandler="OnSelect">
<wx:GridColumn runat="server" Bind="ApplicationNumber" Header="Number" />
<wx:GridColumn runat="server" Bind="ApplicationType" Header="Type" />
<wx:GridColumn runat="server" Bind="Status" Header="Status" />
<wx:GridColumn runat="server" Bind="Description" Header="Description" />
</wx:Grid>
