<%@ Control Language="C#" Inherits="Welririx.CDR.FeeLibraryPopupPage" %>
<h2>Fee Library</h2>
<wx:EditBox ID="SearchEdit_CDR_FeeType_FeeCode" runat="server" Label="Code" />
<wx:EditBox ID="SearchEdit_CDR_FeeType_FeeDescription" runat="server" Label="Description" />
<wx:CheckBox ID="cbEffectiveOnly_Search" runat="server" Label="Effective only" />
<wx:NavigationBar ID="NavTop" runat="server">
<wx:Button ID="btnSearch" runat="server" Text="Search" Handler="OnSearch" />
<wx:Button ID="btnClear" runat="server" Text="Clear" Handler="OnClickClear" />
<wx:Button ID="btnClose" runat="server" Text="Close" Handler="OnClose" />
</wx:NavigationBar>
<wx:Grid ID="gdSearch" runat="server" KeyColumn="FeeType.FeeTypeKey" SelectHandler="OnSelect">
<wx:GridColumn runat="server" Bind="FeeType.FeeCode" Header="Code" />
<wx:GridColumn runat="server" Bind="FeeType.FeeDescription" Header="Description" />
<wx:GridColumn runat="server" Bind="FeeType.EffectiveDate" Header="Effective" />
<wx:GridColumn runat="server" Bind="FeeType.ExpireDate" Header="Expires" />
</wx:Grid>
