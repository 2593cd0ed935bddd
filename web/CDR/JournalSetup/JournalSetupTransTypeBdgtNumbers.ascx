<%@ Control Language="C#" Inherits="Welririx.CDR.JournalSetupTransTypeBdgtNumbers" %>
<wx:GroupArea ID="gaMain" runat="server" Text="Journal Setup">
<wx:EditBox ID="ebTranGroupType" runat="server" Label="Transaction Type" Enabled="false" /><br />
<wx:EditBox ID="ebDebitBudgetNo" runat="server" Label="Debit Budget Number" Enabled="false"
    Bind="JournalSetup.DebitBudgetNumberFormula.HandlerDisplayName" PopupHandler="OnBudgetNumberPopup" /><br />
<wx:EditBox ID="ebCreditBudgetNo" runat="server" Label="Credit Budget Number" Enabled="false"
    Bind="JournalSetup.CreditBudgetNumberFormula.HandlerDisplayName" PopupHandler="OnBudgetNumberPopup" />
</wx:GroupArea>
