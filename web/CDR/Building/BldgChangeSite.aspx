<%@ Page Language="C#" Inherits="Welririx.UI.Web.Controls.Page" %>
<!DOCTYPE html>
<html>
<head><title>Change Site</title><link rel="stylesheet" href="../../wx.css" /></head>
<body>
<form id="form1" runat="server">
<wx:EditBox ID="ebApplicationNumber" runat="server" Label="Application" Bind="Application.ApplicationNumber" Enabled="false" />
<wx:EditBox ID="ebLocation" runat="server" Label="Site" Bind="Application.Location" Enabled="false" />
<wx:EditBox ID="ebPropertyID" runat="server" Label="New site: property" Bind="Property.PropertyID" Enabled="false" />
<wx:EditBox ID="ebPropertyName" runat="server" Label="Name" Bind="Property.PropertyName" Enabled="false" />
<wx:NavigationBar ID="nbChangeSite" runat="server">
<wx:Button ID="btnFind" runat="server" Text="Find property" Handler="OnFindProperty" />
<wx:Button ID="btnSave" runat="server" Text="Save" Handler="OnSave" />
<wx:Button ID="btnCancel" runat="server" Text="Cancel" Handler="CloseModalView" />
</wx:NavigationBar>
</form>
</body>
</html>
