<%@ Control Language="C#" Inherits="Welririx.CDR.PlanTrackingNoAccess" %>
<p>You have no access to the plan copies of this application.</p>
