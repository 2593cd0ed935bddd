<%@ Page Language="C#" Inherits="Welririx.CDR.RelatedApplicationsEditor" %>
<!DOCTYPE html>
<html>
<head><title>Related Application</title><link rel="stylesheet" href="../wx.css" /></head>
<body>
<form id="form1" runat="server">
<wx:DropDownBox ID="ddProductFamily" runat="server" Label="Family" />
<wx:EditBox ID="ebAppNo" runat="server" Label="Number" PopupHandler="ApplicationsPopup" /><br />
<wx:EditBox ID="ebCapacity" runat="server" Label="Capacity" PopupHandler="CapacityPopup" /><br />
<wx:HTMLComments ID="HTMLComments1" runat="server" Label="Comments" />
<wx:NavigationBar ID="nbEditor" runat="server">
<wx:Button ID="btnSave" runat="server" Text="Save" Handler="OnLinksSave" />
<wx:Button ID="btnClose" runat="server" Text="Close" Handler="OnLinksClose" />
</wx:NavigationBar>
</form>
</body>
</html>
