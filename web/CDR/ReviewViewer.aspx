<%@ Page Language="C#" Inherits="Welririx.UI.Web.Controls.Page" %>
<!DOCTYPE html>
<html>
<head><title>Review</title><link rel="stylesheet" href="../wx.css" /></head>
<body>
<form id="form1" runat="server">
<wx:NavigationBar ID="nbViewer" runat="server">
<wx:Button ID="btnClose" runat="server" Text="Close" Handler="OnClose" />
</wx:NavigationBar>
<wx:EditBox ID="ebReviewType" runat="server" Label="Review type" Bind="Review.ReviewType.Code" Enabled="false" />
<wx:EditBox ID="ebAssignedTo" runat="server" Label="Assigned to" Bind="Review.AssignedTo.Identity.FullName" Enabled="false" />
<wx:DateBox ID="dbDueDate" runat="server" Label="Due" Bind="Review.DueDate" Enabled="false" /><br />
<wx:EditBox ID="ebApplicationNumber" runat="server" Label="Application" Bind="FamilyApplication.ApplicationNumber" Enabled="false" />
<wx:EditBox ID="ebStatus" runat="server" Label="Status" Bind="FamilyApplication.StatusCode" Enabled="false" />
<wx:UserControlContainer ID="uccAssignedPlanCopy" runat="server" />
</form>
</body>
</html>
