<%@ Page Language="C#" Inherits="Welririx.CDR.ManageJournalSetup" %>
<!DOCTYPE html>
<html>
<head><title>Journal Setup</title><link rel="stylesheet" href="../../wx.css" /></head>
<body>
<form id="form1" runat="server">
<h2>Journal Setup</h2>
<wx:NavigationBar ID="NavTop" runat="server">
<wx:Button ID="btnSave" runat="server" Text="Save" Handler="DefaultSaveRule" />
<wx:Button ID="btnSaveClose" runat="server" Text="Save &amp; Close" Handler="OnSaveClose" />
<wx:Button ID="btnClose" runat="server" Text="Close" Handler="OnCloseRule" />
</wx:NavigationBar>
<wx:Splitter ID="spMain" runat="server">
<wx:GroupBox ID="gbLeft" runat="server" Text="Transaction Types">
<wx:Tree ID="trTransGroupsTree" runat="server" SelectHandler="OnSelectNode" />
</wx:GroupBox>
<wx:GroupBox ID="gbRight" runat="server" Text="Budget Numbers">
<wx:UserControlContainer ID="uccDetailInfo" runat="server" />
</wx:GroupBox>
</wx:Splitter>
</form>
</body>
</html>
