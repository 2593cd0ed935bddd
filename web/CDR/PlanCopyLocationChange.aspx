<%@ Page Language="C#" Inherits="Welririx.CDR.PlanCopyLocationChange" %>
<!DOCTYPE html>
<html>
<head><title>Change Location</title><link rel="stylesheet" href="../wx.css" /></head>
<body>
<form id="form1" runat="server">
<wx:EditBox ID="ebLocation" runat="server" Label="Location" Bind="CommonPlanCopy.CurrentLocation.Code" />
<wx:DateBox ID="dbLocationDttm" runat="server" Label="Date" Bind="CommonPlanCopy.CurrentLocationDateTime" /><br />
<wx:EditBox ID="ebComments" runat="server" Label="Comments" Bind="CommonPlanCopy.LogComments" /><br />
<wx:NavigationBar ID="nbSave" runat="server">
<wx:Button ID="btnSave" runat="server" Text="Save" Handler="OnLocationChangeSave" />
<wx:Button ID="btnClose" runat="server" Text="Close" Handler="OnCloseChangeLocation" />
</wx:NavigationBar>
</form>
</body>
</html>
