<%@ Control Language="C#" Inherits="Welririx.CDR.CDRProjectNoInfo" %>
<wx:GroupBox ID="noInfoGroup" runat="server" Text="No information">
<p>Choose a record in the tree.</p>
</wx:GroupBox>
