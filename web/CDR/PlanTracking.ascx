<%@ Control Language="C#" Inherits="Welririx.CDR.PlanTracking" %>
<wx:GroupBox ID="gPlanTracking" runat="server" Text="Plan Copies">
<wx:NavigationBar ID="nbPlanCopy" runat="server">
<wx:Button ID="lAddCopy" runat="server" Text="Add Copies" Handler="OnAddCopy" />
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
</wx:NavigationBar>
<wx:Grid ID="gPlanCopy" runat="server" DataSource="PlanCopyCollection" KeyColumn="PlanCopyKey" SelectHandler="OnSelectGrid" DeleteHandler="__delete">
<wx:GridColumn ID="gcPlanCopyKey" runat="server" Bind="PlanCopyKey" Header="Key" />
<wx:GridColumn ID="gcCopyNo" runat="server" Bind="CommonPlanCopy.CopyNumber" Header="Copy" />
<wx:GridColumn ID="gcStatus" runat="server" Bind="CommonPlanCopy.CopyStatus" Header="Status" />
<wx:GridColumn ID="gcLocation" runat="server" Bind="CommonPlanCopy.CurrentLocation.Code" Header="Location" />
<wx:GridColumn ID="gcCopyId" runat="server" Bind="CommonPlanCopy.CopyId" Header="Copy Id" />
<wx:GridColumn ID="gcVersion" runat="server" Bind="CommonPlanCopy.Version" Header="Version" />
<wx:GridColumn ID="gcCommonPlanCopyKey" runat="server" Bind="CommonPlanCopy.CommonPlanCopyKey" Header="Common Key" />
<wx:GridColumn ID="gcLogHistory" runat="server" Bind="CommonPlanCopy.CommonPlanCopyKey" Header="Log" />
</wx:Grid>
</wx:GroupBox>
<wx:GroupBox ID="gbAssignment" runat="server" Text="Assigned Reviews">
<wx:Grid ID="gAssignment" runat="server" DataSource="PlanCopyReviewCollection" KeyColumn="PlanCopyReviewKey">
<wx:GridColumn ID="gcPlanRev" runat="server" Bind="PlanCopyReviewKey" Header="Key" />
<wx:GridColumn ID="gcRevCopyNo" runat="server" Bind="PlanCopy.CommonPlanCopy.CopyNumber" Header="Copy" Editable="true" />
<wx:GridColumn ID="gcAssignReviewKey" runat="server" Bind="{0}.ReviewKey" Header="Review" Editable="true" ZoomRule="OnZoomReview" />
<wx:GridColumn ID="gcAssignReviewType" runat="server" Bind="{0}.ReviewType.Code" Header="Review Type" />
<wx:GridColumn ID="gcAssignReviewer" runat="server" Bind="{0}.AssignedTo.EmployeeID" Header="Reviewer" Editable="true" />
<wx:GridColumn ID="gcReviewerFullName" runat="server" Bind="{0}.AssignedTo.Identity.FullName" Header="Name" />
</wx:Grid>
</wx:GroupBox>
