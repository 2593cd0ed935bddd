<%@ Page Language="C#" Inherits="Welririx.UI.Web.Controls.Page" %>
<!DOCTYPE html>
<html>
<head><title>Community Development</title><link rel="stylesheet" href="wx.css" /></head>
<body>
<form id="form1" runat="server">
<h1>Community Development</h1>
<ul>
<li><a href="Default.aspx?open=Welririx.CDR.BillTypePopupApplet">Bill Types</a></li>
<li><a href="Default.aspx?open=Welririx.CDR.ManageJournalSetupApplet">Journal Setup</a></li>
<li><a href="Default.aspx?open=Welririx.CDR.FeeLibraryBuildingApplet">Fee Library: Building</a></li>
<li><a href="Default.aspx?open=Welririx.CDR.FeeLibraryBusinessLicenseApplet">Fee Library: Business License</a></li>
<li><a href="Default.aspx?open=Welririx.CDR.FeeLibraryCodeEnforcementApplet">Fee Library: Code Enforcement</a></li>
<li><a href="Default.aspx?open=Welririx.CDR.FeeLibraryPlanningApplet">Fee Library: Planning</a></li>
<li><a href="Default.aspx?open=Welririx.CDR.FeeLibraryProjectApplet">Fee Library: Project</a></li>
<li><a href="Default.aspx?open=Welririx.CDR.FeeLibraryTradeLicenseApplet">Fee Library: Trade License</a></li>
<li><a href="Default.aspx?open=Welririx.CDR.FeeLibraryUseApplet">Fee Library: Use</a></li>
<li><a href="Default.aspx?open=Welririx.CDR.Building.BldgStartApplicationApplet">Start Building Application</a></li>
<li><a href="Default.aspx?open=Welririx.CDR.PlanTrackingLookupApplet">Plan Tracking Lookup</a></li>
<li><a href="Default.aspx?open=Welririx.CDR.PlanCopyLocationLookupApplet">Plan Copy Location Lookup</a></li>
<li><a href="Default.aspx?open=Welririx.CDR.LookupTransactionsApplet">Lookup Transactions</a></li>
<li><a href="Default.aspx?open=Welririx.CDR.ProjectHierarchyMainBrowserApplet">Project Hierarchy</a></li>
<li><a href="Default.aspx?open=Welririx.CDR.ApplicationGroupPopupApplet&amp;args=false,Building">Application Groups: Building</a></li>
<li><a href="Default.aspx?open=Welririx.CDR.ApplicationGroupPopupApplet&amp;args=false,BusinessLicense">Application Groups: Business License</a></li>
<li><a href="Default.aspx?open=Welririx.CDR.ApplicationGroupPopupApplet&amp;args=false,CodeEnforcement">Application Groups: Code Enforcement</a></li>
<li><a href="Default.aspx?open=Welririx.CDR.ApplicationGroupPopupApplet&amp;args=false,Planning">Application Groups: Planning</a></li>
<li><a href="Default.aspx?open=Welririx.CDR.ApplicationGroupPopupApplet&amp;args=false,Project">Application Groups: Project</a></li>
<li><a href="Default.aspx?open=Welririx.CDR.ApplicationGroupPopupApplet&amp;args=false,TradeLicense">Application Groups: Trade License</a></li>
<li><a href="Default.aspx?open=Welririx.CDR.ApplicationGroupPopupApplet&amp;args=false,Use">Application Groups: Use</a></li>
<li><a href="Default.aspx?open=Welririx.CDR.ParcelSearchPopupApplet&amp;args=false">Parcel Search</a></li>
<li><a href="Default.aspx?open=Welririx.CDR.PropertySearchPopupApplet&amp;args=false">Property Search</a></li>
<li><a href="Default.aspx?open=Welririx.CDR.WorkGroupSearchPopupApplet&amp;args=CDR.Building">Work Group Search</a></li>
<li><a href="TaskManager.aspx?task=Welririx.CDR.CreateCdrJournalRunTaskManagerApplet">Create CDR Journal Run</a> (task settings)</li>
</ul>
</form>
<h3>Application viewers</h3>
<form method="get" action="Default.aspx">
<select name="open">
<option value="Welririx.CDR.Building.BldgApplicationViewerApplet">Building</option>
<option value="Welririx.CDR.BusinessLicense.LicApplicationViewerApplet">Business License</option>
<option value="Welririx.CDR.CodeEnforcement.CaseViewerApplet">Code Enforcement</option>
<option value="Welririx.CDR.Planning.PlanApplicationViewerApplet">Planning</option>
<option value="Welririx.CDR.Project.ProjApplicationViewerApplet">Project</option>
<option value="Welririx.CDR.TradeLicense.TradeLicenseViewerApplet">Trade License</option>
<option value="Welririx.CDR.Use.UseApplicationViewerApplet">Use</option>
</select>
family application key, on parent tab <input name="args" value="3,false" size="8" />
<button type="submit">Open</button>
</form>
<h3>Screens shown for one record (as a family viewer would host them)</h3>
<form method="get" action="Default.aspx">
<select name="open">
<option value="Welririx.CDR.PlanTrackingApplet">Plan Tracking (application key)</option>
<option value="Welririx.CDR.RelatedApplicationsGridApplet">Related Applications (application key)</option>
</select>
<input name="key" value="2" size="6" />
<button type="submit">Open</button>
</form>
<h3>Review viewers</h3>
<form method="get" action="Default.aspx">
<select name="open">
<option value="Welririx.CDR.Building.BldgReviewViewerApplet">Building</option>
<option value="Welririx.CDR.Planning.PlanReviewViewerApplet">Planning</option>
<option value="Welririx.CDR.Project.ProjReviewViewerApplet">Project</option>
<option value="Welririx.CDR.Use.UseReviewViewerApplet">Use</option>
</select>
review key <input name="args" value="2" size="6" />
<button type="submit">Open</button>
</form>
</body>
</html>
