<%@ Control Language="C#" Inherits="Welririx.CDR.AssignedPlanCopy" %>
<wx:GroupBox ID="gbAssigned" runat="server" Text="Assigned Plan Copies">
<wx:NavigationBar ID="nbPlanCopy" runat="server">
<wx:Button ID="lEditCopies" runat="server" Enabled="false" Text="Edit Copies" Handler="OnEditCopies" />
<wx:Button ID="lApplicantIn" runat="server" Enabled="false" Text="Applicant Check In" Handler="OnApplicantCheckIn" />
<wx:Button ID="lApplicantOut" runat="server" Enabled="false" Text="Applicant Check Out" Handler="OnApplicantCheckOut" />
<wx:Button ID="lApplicantChange" runat="server" Enabled="false" Text="Applicant Change" Handler="OnApplicantChange" />
<wx:Button ID="lOutsourceCheckIn" runat="server" Enabled="false" Text="Outsource Check In" Handler="OnOutsourceCheckIn" />
<wx:Button ID="lOutsourceCheckOut" runat="server" Enabled="false" Text="Outsource Check Out" Handler="OnOutsourceCheckOut" />
<wx:Button ID="lOutsourceChange" runat="server" Enabled="false" Text="Outsource Change" Handler="OnOutsourceChange" />
<wx:Button ID="lReviewerCheckIn" runat="server" Enabled="false" Text="Reviewer Check In" Handler="OnReviewerCheckIn" />
<wx:Button ID="lReviewerCheckOut" runat="server" Enabled="false" Text="Reviewer Check Out" Handler="OnReviewerCheckOut" />
<wx:Button ID="lReviewerChange" runat="server" Enabled="false" Text="Reviewer Change" Handler="OnReviewerChange" />
<wx:Button ID="lClear" runat="server" Text="Clear Selection" Handler="OnPlanCopyClearClicked" />
<wx:Button ID="lClose" runat="server" Text="Close" Handler="OnClosePlanCopy" />
</wx:NavigationBar>
<wx:EditBox ID="ebReview" runat="server" Label="Review" PopupHandler="OnReviewPopup" />
<wx:Grid ID="gAssignment" runat="server" DataSource="PlanCopyReviewCollection" KeyColumn="PlanCopyReviewKey" SelectHandler="OnSelectGrid">
<wx:GridColumn ID="gcPlanRev" runat="server" Bind="PlanCopyReviewKey" Header="Key" />
<wx:GridColumn ID="gcRevCopyNo" runat="server" Bind="PlanCopy.CommonPlanCopy.CopyNumber" Header="Copy" Editable="true" />
<wx:GridColumn ID="gcStatus" runat="server" Bind="PlanCopy.CommonPlanCopy.CopyStatus" Header="Status" />
<wx:GridColumn ID="gcLocation" runat="server" Bind="PlanCopy.CommonPlanCopy.CurrentLocation.Code" Header="Location" />
<wx:GridColumn ID="gcAssignReviewKey" runat="server" Bind="{0}.ReviewKey" Header="Review" />
<wx:GridColumn ID="gcPlanCopyKey" runat="server" Bind="PlanCopy.PlanCopyKey" Header="Copy Key" />
<wx:GridColumn ID="gcCommonPlanCopyKey" runat="server" Bind="PlanCopy.CommonPlanCopy.CommonPlanCopyKey" Header="Common Key" />
<wx:GridColumn ID="gcLogHistory" runat="server" Bind="PlanCopy.CommonPlanCopy.CommonPlanCopyKey" Header="Log" />
</wx:Grid>
</wx:GroupBox>
