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
<li><a href="TaskManager.aspx?task=Welririx.CDR.CreateCdrJournalRunTaskManagerApplet">Create CDR Journal Run</a> (task settings)</li>
</ul>
</form>
</body>
</html>
