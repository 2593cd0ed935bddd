<%@ Page Language="C#" Inherits="Welririx.Core.BatchProcessing.TaskManagerPage" %>
<!DOCTYPE html>
<html>
<head><title>Task Manager</title><link rel="stylesheet" href="wx.css" /></head>
<body>
<form id="form1" runat="server">
<h2>Task Manager</h2>
<asp:PlaceHolder ID="phView" runat="server" />
<button type="submit" name="__task" value="validate">Validate</button>
</form>
</body>
</html>
