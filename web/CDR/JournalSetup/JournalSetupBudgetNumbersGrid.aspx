<%@ Page Language="C#" Inherits="Welririx.CDR.JournalSetupBudgetNumbersGrid" %>
<!DOCTYPE html>
<html>
<head><title>Formula Popup</title><link rel="stylesheet" href="../../wx.css" /></head>
<body>
<form id="form1" runat="server">
<wx:Grid ID="CalcGrid" runat="server" KeyColumn="intName" SelectHandler="OnNavSelect" NewHandler="CodeNewCalculation"
    EditHandler="EditCalculation" DeleteHandler="OnDeleteCalculation">
<wx:GridColumn ID="dispName" runat="server" Bind="dispName" Header="Formula" />
<wx:GridColumn ID="intName" runat="server" Bind="intName" Header="Key" />
</wx:Grid>
<wx:NavigationBar ID="PageNavBar" runat="server">
<wx:Button ID="button1" runat="server" Text="Select" Handler="OnNavSelect" />
<wx:Button ID="button2" runat="server" Text="New Formula" Handler="CodeNewCalculation" />
<wx:Button ID="button3" runat="server" Text="Close" Handler="OnCloseRule" />
</wx:NavigationBar>
</form>
</body>
</html>
