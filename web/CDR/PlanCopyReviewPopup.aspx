<%@ Page Language="C#" Inherits="Welririx.CDR.PlanCopyReviewPopup" %>
<!DOCTYPE html>
<html>
<head><title>Review Popup</title><link rel="stylesheet" href="../wx.css" /></head>
<body>
<form id="form1" runat="server">
<wx:Grid ID="gdSearch" runat="server" DataSource="ReviewCollection" KeyColumn="ReviewKey" SelectHandler="OnSelect">
<wx:GridColumn ID="gcReviewKey" runat="server" Bind="ReviewKey" Header="Review" />
<wx:GridColumn ID="gcReviewType" runat="server" Bind="ReviewType.Code" Header="Type" />
<wx:GridColumn ID="gcAssignedTo" runat="server" Bind="AssignedTo.Identity.FullName" Header="Assigned To" />
<wx:GridColumn ID="gcDueDate" runat="server" Bind="DueDate" Header="Due" />
</wx:Grid>
<wx:NavigationBar ID="nbReview" runat="server">
<wx:Button ID="btnSearch" runat="server" Text="Search" Handler="OnSearch" />
<wx:Button ID="btnSelect" runat="server" Text="Select" Handler="OnSelect" />
</wx:NavigationBar>
</form>
</body>
</html>
