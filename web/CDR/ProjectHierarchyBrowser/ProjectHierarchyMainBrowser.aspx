<%@ Page Language="C#" Inherits="Welririx.CDR.ProjectHierarchyMainBrowser" %>
<!DOCTYPE html>
<html>
<head><title>Project Hierarchy</title><link rel="stylesheet" href="../../wx.css" /></head>
<body>
<form id="form1" runat="server">
<h2>Project Hierarchy</h2>
<wx:DropDownBox ID="ddbProductFamily" runat="server" Label="Family" ChangeHandler="OnSelectProdFamRule">
<wx:DropDownItem ID="emptyItem" runat="server" Value="" Text="" />
</wx:DropDownBox>
<wx:EditBox ID="ebApplicationNo" runat="server" Label="Number" PopupHandler="OnApplicationPopup" />
<wx:EditBox ID="ebApplicationName" runat="server" Label="Name" Enabled="false" />
<wx:NavigationBar ID="NavigationBar1" runat="server">
<wx:Button ID="btnSearch" runat="server" Text="Load Tree" Handler="LoadTree" />
<wx:Button ID="btnClear" runat="server" Text="Clear" Handler="ClearRule" />
<wx:Button ID="btnHome" runat="server" Text="Close" Handler="ReturnToHomePage" />
</wx:NavigationBar>
<wx:Splitter ID="Splitter1" runat="server">
<wx:GroupBox ID="GroupBox2" runat="server" Text="Hierarchy">
<wx:Tree ID="InfoTree" runat="server" SelectHandler="GetDetailInfo" ExpandHandler="LoadChildrenRule" />
</wx:GroupBox>
<wx:GroupBox ID="GroupBox3" runat="server" Text="Detail">
<wx:UserControlContainer ID="informationContainer" runat="server" />
</wx:GroupBox>
</wx:Splitter>
</form>
</body>
</html>
