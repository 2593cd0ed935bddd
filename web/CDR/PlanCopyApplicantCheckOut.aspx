<%@ Page Language="C#" Inherits="Welririx.CDR.PlanCopyApplicantCheckOut" %>
<!DOCTYPE html>
<html>
<head><title>Applicant Check Out</title><link rel="stylesheet" href="../wx.css" /></head>
<body>
<form id="form1" runat="server">
<wx:EditBox ID="ebApplicant" runat="server" Label="Applicant" Bind="CommonPlanCopy.Contact.Identity.FullName" Enabled="false" ShowPopupWhenDisabled="true" PopupHandler="OnApplicantPopup" />
<wx:EditBox ID="ebContactKey" runat="server" Bind="CommonPlanCopy.Contact.ContactKey" ValueType="int" Hidden="true" />
<wx:Button ID="btClearApp" runat="server" Text="Clear" Handler="ClearApplicant" /><br />
<wx:EditBox ID="ebLocation" runat="server" Label="Location" Bind="CommonPlanCopy.CurrentLocation.Code" />
<wx:DateBox ID="dbLocationDttm" runat="server" Label="Date" Bind="CommonPlanCopy.CurrentLocationDateTime" /><br />
<wx:EditBox ID="ebComments" runat="server" Label="Comments" Bind="CommonPlanCopy.LogComments" /><br />
<wx:NavigationBar ID="nbSave" runat="server">
<wx:Button ID="btnSave" runat="server" Text="Save" Handler="OnApplicantCheckOutSave" />
<wx:Button ID="btnClose" runat="server" Text="Close" Handler="OnClosePlanCopy" />
</wx:NavigationBar>
</form>
</body>
</html>
