<%@ Page Language="C#" Inherits="Welririx.CDR.PlanTrackingLookup" %>
<!DOCTYPE html>
<html>
<head><title>Plan Tracking Lookup</title><link rel="stylesheet" href="../wx.css" /></head>
<body>
<form id="form1" runat="server">
<h2>Plan Tracking Lookup</h2>
<wx:DropDownBox ID="ddbProductFamily" runat="server" Label="Family" ChangeHandler="OnSelectProdFamRule" />
<wx:EditBox ID="ebRecordNo" runat="server" Label="Record No" PopupHandler="OnApplicationPopup" />
<wx:NavigationBar ID="nbLookup" runat="server">
<wx:Button ID="btnSearch" runat="server" Text="Search" Handler="OnSearch" />
<wx:Button ID="btnClear" runat="server" Text="Clear" Handler="OnClear" />
</wx:NavigationBar>
<wx:UserControlContainer ID="uccPlanTrackingLookup" runat="server" />
</form>
</body>
</html>
