<%@ Page Language="C#" Inherits="Welririx.CDR.PlanCopyApplicantPopup" %>
<!DOCTYPE html>
<html>
<head><title>Applicant Popup</title><link rel="stylesheet" href="../wx.css" /></head>
<body>
<form id="form1" runat="server">
<wx:EditBox ID="ebfirstName" runat="server" Label="First Name" />
<wx:EditBox ID="ebmiddleName" runat="server" Label="Middle Name" />
<wx:EditBox ID="eblastName" runat="server" Label="Last Name" />
<wx:NavigationBar ID="nbApplicant" runat="server">
<wx:Button ID="btnSearch" runat="server" Text="Search" Handler="OnSearch" />
<wx:Button ID="btnClear" runat="server" Text="Clear" Handler="OnClear" />
<wx:Button ID="btnSelect" runat="server" Text="Select" Handler="OnSelect" />
</wx:NavigationBar>
<wx:Grid ID="gdSearch" runat="server" DataSource="ContactCollection" KeyColumn="ContactKey" SelectHandler="OnSelect">
<wx:GridColumn ID="gcContactKey" runat="server" Bind="ContactKey" Header="Key" />
<wx:GridColumn ID="gcFullName" runat="server" Bind="Identity.FullName" Header="Name" />
</wx:Grid>
</form>
</body>
</html>
