<%@ Page Language="C#" Inherits="Welririx.CDR.PlanCopyReviewerCheckOut" %>
<!DOCTYPE html>
<html>
<head><title>Reviewer Check Out</title><link rel="stylesheet" href="../wx.css" /></head>
<body>
<form id="form1" runat="server">
<wx:Grid ID="gAssignment" runat="server" DataSource="PlanCopyReviewCollection" KeyColumn="PlanCopyReviewKey" SelectHandler="OnAssignedReviewerSelectGrid">
<wx:GridColumn ID="gcAssignReviewKey" runat="server" Bind="{0}.ReviewKey" Header="Review" />
<wx:GridColumn ID="gcAssignReviewType" runat="server" Bind="{0}.ReviewType.Code" Header="Type" />
<wx:GridColumn ID="gcAssignReviewer" runat="server" Bind="{0}.AssignedTo.EmployeeID" Header="Reviewer" />
<wx:GridColumn ID="gcReviewerFullName" runat="server" Bind="{0}.AssignedTo.Identity.FullName" Header="Name" />
</wx:Grid>
<wx:EditBox ID="ebReviewer" runat="server" Label="Reviewer" Bind="CommonPlanCopy.Reviewer" /><br />
<wx:EditBox ID="ebLocation" runat="server" Label="Location" Bind="CommonPlanCopy.CurrentLocation.Code" />
<wx:DateBox ID="dbLocationDttm" runat="server" Label="Date" Bind="CommonPlanCopy.CurrentLocationDateTime" /><br />
<wx:EditBox ID="ebComments" runat="server" Label="Comments" Bind="CommonPlanCopy.LogComments" /><br />
<wx:NavigationBar ID="nbSave" runat="server">
<wx:Button ID="btnSave" runat="server" Text="Save" Handler="OnReviewerCheckOutSave" />
<wx:Button ID="btnClose" runat="server" Text="Close" Handler="OnClosePlanCopy" />
</wx:NavigationBar>
</form>
</body>
</html>
