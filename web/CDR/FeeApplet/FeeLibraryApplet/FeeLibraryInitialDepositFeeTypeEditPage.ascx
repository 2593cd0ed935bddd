<%@ Control Language="C#" %>
<wx:GroupBox ID="gbFeeType" runat="server" Text="Fee Type">
<wx:EditBox ID="ebFeeCode" runat="server" Label="Code" Bind="FeeType.FeeCode" Required="true" />
<wx:EditBox ID="ebFeeDescription" runat="server" Label="Description" Bind="FeeType.FeeDescription" Required="true" /><br />
<wx:EditBox ID="ebPayOrder" runat="server" Label="Payment Order" Bind="FeeType.PayOrder" />
<wx:CheckBox ID="cbUseInJobEstimation" runat="server" Label="Use in job estimation" Bind="FeeType.UseInJobEstimation" /><br />
<wx:EditBox ID="ebVersionDate" runat="server" Label="Version Date" Enabled="false" />
<wx:EditBox ID="ebVersionDateMoniker" runat="server" Label="Object" Bind="FeeType.VersionDateMoniker" PopupHandler="OnPopupVersionDateMoniker" />
<wx:EditBox ID="ebVersionDateProperty" runat="server" Label="Property" Bind="FeeType.VersionDateBind" PopupHandler="OnPopupVersionDateProperty" />
</wx:GroupBox>
<wx:Grid ID="gFeeTypeVersions" runat="server" DataSource="FeeType.FeeTypeVersions" KeyColumn="FeeTypeVersionKey"
    AddHandler="OnCreateFeeTypeVersion" EditHandler="OnUpdateFeeTypeVersion" DeleteHandler="OnDeleteFeeTypeVersion">
<wx:GridColumn runat="server" Bind="EffectiveDate" Header="Effective" />
<wx:GridColumn runat="server" Bind="Amount" Header="Amount" />
<wx:GridColumn runat="server" Bind="Quantity" Header="Quantity" />
</wx:Grid>
