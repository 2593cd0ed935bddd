<%@ Page Language="C#" Inherits="Welririx.CDR.FeeLibraryTreePage" %>
<!DOCTYPE html>
<html>
<head><title>Fee Library</title><link rel="stylesheet" href="../../../wx.css" /></head>
<body>
<form id="form1" runat="server">
<h2>Fee Library</h2>
<wx:NavigationBar ID="nbFeeLibrary" runat="server">
<wx:Button ID="btnEdit" runat="server" Text="Edit" AlternateText="Editing" Handler="InfoEditButtonClicked" />
<wx:Button ID="btnSave" runat="server" Text="Save" Handler="OnSave" />
<wx:Button ID="btnCancel" runat="server" Text="Cancel" Handler="OnCancelEdit" />
</wx:NavigationBar>
<wx:Splitter ID="spMain" runat="server">
<wx:GroupBox ID="gbLeft" runat="server" Text="Fee Classes">
<wx:Tree ID="trFeeLibraryTree" runat="server" SelectHandler="OnSelectTreeNode" ExpandHandler="OnExpandTreeNode" />
</wx:GroupBox>
<wx:UserControlContainer ID="uccDetailInfo" runat="server" />
</wx:Splitter>
</form>
</body>
</html>
