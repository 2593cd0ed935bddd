<%@ Page Language="C#" Inherits="Welririx.CDR.FeeLibraryFeeTypeVersionEditPage" %>
<!DOCTYPE html>
<html>
<head><title>Fee Type Version</title><link rel="stylesheet" href="../../../wx.css" /></head>
<body>
<form id="form1" runat="server">
<wx:DateBox ID="dbEffectiveDate" runat="server" Label="Effective Date" Bind="FeeTypeVersion.EffectiveDate" Required="true" /><br />
<wx:DropDownBox ID="ddbValueType" runat="server" Label="Value" ChangeHandler="OnSelectFeeTypeVersionValueCalcType">
<wx:DropDownItem runat="server" Value="Decimal" Text="Amount" />
<wx:DropDownItem runat="server" Value="Formula" Text="Formula" />
</wx:DropDownBox>
<wx:UserControlContainer ID="uccValueSwap" runat="server" />
<wx:DropDownBox ID="ddbQtyType" runat="server" Label="Quantity" ChangeHandler="OnSelectFeeTypeVersionQtyCalcType">
<wx:DropDownItem runat="server" Value="Decimal" Text="Quantity" />
<wx:DropDownItem runat="server" Value="Formula" Text="Formula" />
</wx:DropDownBox>
<wx:UserControlContainer ID="uccQtySwap" runat="server" />
<wx:GroupBox ID="gbMinBalance" runat="server" Text="Minimum Balance">
<wx:DropDownBox ID="ddbMinBalanceType" runat="server" Label="Minimum Balance" ChangeHandler="OnSelectFeeTypeVersionMinBalanceCalcType">
<wx:DropDownItem runat="server" Value="Decimal" Text="Amount" />
<wx:DropDownItem runat="server" Value="Formula" Text="Formula" />
</wx:DropDownBox>
<wx:UserControlContainer ID="uccMinBalanceSwap" runat="server" />
</wx:GroupBox>
<wx:CheckBox ID="cbUseMinFeeAmt" runat="server" Label="Minimum fee" Bind="FeeTypeVersion.UseMinimumFeeAmount" ChangeHandler="OnSelectUseMinFeeAmtCheck" />
<wx:EditBox ID="ebMinFeeAmt" runat="server" Bind="FeeTypeVersion.MinimumFeeAmount" /><br />
<wx:CheckBox ID="cbUseMaxFeeAmt" runat="server" Label="Maximum fee" Bind="FeeTypeVersion.UseMaximumFeeAmount" ChangeHandler="OnSelectUseMaxFeeAmtCheck" />
<wx:EditBox ID="ebMaxFeeAmt" runat="server" Bind="FeeTypeVersion.MaximumFeeAmount" />
<wx:NavigationBar ID="nbVersion" runat="server">
<wx:Button ID="btnSaveVersion" runat="server" Text="Save" Handler="OnSaveFeeTypeVersion" />
<wx:Button ID="btnCancelVersion" runat="server" Text="Cancel" Handler="CloseModalView" />
</wx:NavigationBar>
</form>
</body>
</html>
