<%@ Control Language="C#" %>
<wx:CheckBox ID="cbPayment" runat="server" Label="Payments" Checked="true" ChangeHandler="OnTransactionTypeChanged" />
<wx:CheckBox ID="cbRefund" runat="server" Label="Refunds" Checked="true" ChangeHandler="OnTransactionTypeChanged" />
<wx:CheckBox ID="cbEscrow" runat="server" Label="Escrow" Checked="true" ChangeHandler="OnTransactionTypeChanged" /><br />
<wx:DropDownBox ID="SearchCombo_ddb_FAMILY" runat="server" Label="Family">
<wx:DropDownItem runat="server" Value="None" Text="" />
</wx:DropDownBox>
<wx:DropDownBox ID="SearchCombo_ddb_STATUS" runat="server" Label="Status" EnumType="PaymentStatus" TableQualifier="CDR">
<wx:DropDownItem runat="server" Value="None" Text="" />
<wx:DropDownItem runat="server" Value="Pending" Text="Pending" />
<wx:DropDownItem runat="server" Value="Confirmed" Text="Confirmed" />
<wx:DropDownItem runat="server" Value="Voided" Text="Voided" />
</wx:DropDownBox>
<wx:DropDownBox ID="SearchCombo_ddb_ESCROWTYPE" runat="server" Label="Escrow Type" EnumType="EscrowTransactionType" TableQualifier="Resources">
<wx:DropDownItem runat="server" Value="None" Text="" />
<wx:DropDownItem runat="server" Value="Deposit" Text="Deposit" />
<wx:DropDownItem runat="server" Value="Payment" Text="Payment" />
<wx:DropDownItem runat="server" Value="Refund" Text="Refund" />
<wx:DropDownItem runat="server" Value="Adjustment" Text="Adjustment" />
</wx:DropDownBox><br />
<wx:EditBox ID="SearchEdit_eb_APNO" runat="server" Label="Application No" PopupHandler="OnAPNumberPopup" />
<wx:EditBox ID="SearchEdit_eb_ESCROWNO" runat="server" Label="Escrow Account" PopupHandler="OnEscrowAccountPopup" /><br />
<wx:EditBox ID="SearchEdit_eb_NAME" runat="server" Label="Last Name" />
<wx:EditBox ID="SearchEdit_eb_FNAME" runat="server" Label="First Name" />
<wx:EditBox ID="SearchEdit_eb_PROID" runat="server" Label="Contractor Id" /><br />
<wx:SearchRange ID="SearchRange_sr_TRANDATE" runat="server" Label="Date" FromControlOperation=">=" ToControlOperation="<=">
<wx:EditBox ID="eb_From_TRANDATE" runat="server" FormatType="Date" />
<wx:EditBox ID="eb_To_TRANDATE" runat="server" FormatType="Date" />
</wx:SearchRange>
<wx:NavigationBar ID="nbCriteria" runat="server">
<wx:Button ID="btnSearch" runat="server" Text="Search" Handler="OnSearch" />
<wx:Button ID="btnClear" runat="server" Text="Clear" Handler="DefaultClearRule" />
</wx:NavigationBar>
