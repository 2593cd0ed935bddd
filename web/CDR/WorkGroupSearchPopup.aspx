<%@ Page Language="C#" Inherits="Welririx.CDR.WorkGroupSearchPopup" %>
<!DOCTYPE html>
<html>
<head><title>Work Group Popup</title><link rel="stylesheet" href="../wx.css" /></head>
<body>
<form id="form1" runat="server">
<wx:EditBox ID="ebWorkGroupID" runat="server" Label="Work Group" />
<wx:NavigationBar ID="nbWorkGroup" runat="server">
<wx:Button ID="btnSearch" runat="server" Text="Search" Handler="OnSearch" />
<wx:Button ID="btnClear" runat="server" Text="Clear" Handler="OnClear" />
<wx:Button ID="btnSelect" runat="server" Text="Select" Handler="OnSelect" />
<wx:Button ID="btnCancel" runat="server" Text="Cancel" Handler="CloseModalView" />
</wx:NavigationBar>
<wx:Grid ID="grdSearch" runat="server" DataSource="FilterGroupCollection" KeyColumn="FilterGroupKey" SelectHandler="OnSelect">
<wx:GridColumn ID="gcName" runat="server" Bind="Name" Header="Work Group" />
<wx:GridColumn ID="gcDescription" runat="server" Bind="Description" Header="Description" />
</wx:Grid>
</form>
</body>
</html>
