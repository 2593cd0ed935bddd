<%@ Page Language="C#" Inherits="Welririx.CDR.PlanCopyHistoryEdit" %>
<!DOCTYPE html>
<html>
<head><title>Edit Log</title><link rel="stylesheet" href="../wx.css" /></head>
<body>
<form id="form1" runat="server">
<wx:DateBox ID="dbLogDateTime" runat="server" Label="Date" Bind="PlanCopyLog.LogDateTime" /><br />
<wx:EditBox ID="ebApplicant" runat="server" Label="Applicant" Bind="PlanCopyLog.Contact.Identity.FullName" Enabled="false" ShowPopupWhenDisabled="true" PopupHandler="OnApplicantPopup" />
<wx:EditBox ID="ebContactKey" runat="server" Bind="PlanCopyLog.Contact.ContactKey" ValueType="int" Hidden="true" />
<wx:Button ID="btClearApp" runat="server" Text="Clear" Handler="ClearApplicant" /><br />
<wx:EditBox ID="ebOutsource" runat="server" Label="Outsource" Bind="PlanCopyLog.Outsource" /><br />
<wx:EditBox ID="ebReviewer" runat="server" Label="Reviewer" Bind="PlanCopyLog.Reviewer" /><br />
<wx:EditBox ID="ebLocation" runat="server" Label="Location" Bind="PlanCopyLog.Location.Code" /><br />
<wx:EditBox ID="ebComments" runat="server" Label="Comments" Bind="PlanCopyLog.Comments" />
<wx:NavigationBar ID="nbEdit" runat="server">
<wx:Button ID="btnSave" runat="server" Text="Save" Handler="OnSaveEditPlanCopyLog" />
<wx:Button ID="btnClose" runat="server" Text="Close" Handler="OnClosePlanCopyLogEdit" />
</wx:NavigationBar>
</form>
</body>
</html>
