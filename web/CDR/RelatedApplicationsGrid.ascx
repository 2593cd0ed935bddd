<%@ Control Language="C#" Inherits="Welririx.CDR.RelatedApplicationsGrid" %>
<wx:Grid ID="gLinkedApplications" runat="server" DataSource="LinkedApplications" KeyColumn="ApRelatedLinkKey"
    AddHandler="OnAddLink" EditHandler="OnUpdateLink" DeleteHandler="OnDeleteLink">
<wx:GridColumn ID="gcLinkKey" runat="server" Bind="ApRelatedLinkKey" Header="Key" ZoomRule="OnShowApplication" />
<wx:GridColumn ID="gcApNo" runat="server" Bind="ApNo" Header="Number" />
<wx:GridColumn ID="gcApType" runat="server" Bind="ApType" Header="Type" />
<wx:GridColumn ID="gcApDesc" runat="server" Bind="ApDesc" Header="Description" />
<wx:GridColumn ID="gcStatus" runat="server" Bind="Status" Header="Status" />
<wx:GridColumn ID="gcCapacity" runat="server" Bind="Capacity.Code" Header="Capacity" />
<wx:GridColumn ID="gcComments" runat="server" Bind="Comments" Header="Comments" />
</wx:Grid>
