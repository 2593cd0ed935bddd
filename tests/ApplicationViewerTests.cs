/*
 * Opens application viewers by moniker and key through Open, which casts to the shared viewer base
 * so the same checks run on building, license and planning viewers. The first test reads the
 * number, the hosted applets and the fee tabs, running each tab's rule handler before reading it.
 * The second test opens the pay screen from a planning viewer, checks that a pay with no amount is
 * refused, and checks that a paid amount is recorded.
 */
using System;
using System.Linq;
using Welririx.Core;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Xunit;

namespace Welririx.CDR.Tests
{
    /// <summary>
    /// The family application viewers with their fees area, and the pay screen they open.
    /// </summary>
    public class ApplicationViewerTests
    {
        private static ApplicationViewerBaseApplet Open(string moniker, int key)
        {
            VisualApplet viewer;
            Result opened = AppletManager.Open(moniker, out viewer, key, false);
            Assert.True(opened.IsSuccess, opened.Description);
            return (ApplicationViewerBaseApplet)viewer;
        }

        private static string Number(VisualApplet viewer)
        {
            return ((IFamilyApplication)viewer.CompList.GetByID("FamilyApplication")).ApplicationNumber;
        }

        [Fact]
        public void A_viewer_opens_by_key_with_its_fields_tabs_and_fees()
        {
            var viewer = Open("Welririx.CDR.Building.BldgApplicationViewerApplet", 3);
            Assert.True(viewer.RunInitialLoad().IsSuccess);
            Assert.Equal("BLD-24-0002", Number(viewer));
            Assert.Contains("uccPlanTracking", viewer.HostedApplets.Keys);
            // The fees grid is only read after Rule_swpFees has run for the tpgFees tab.
            Assert.True(viewer.InvokeHandler("Rule_swpFees", "tpgFees").IsSuccess);
            GridState fees = Markup.Grid(viewer, "~/CDR/ApplViewerTabAllFees.inc", "gAllFees");
            // Balances are sorted before comparing, so row order does not matter.
            Assert.Equal(new[] { 50m, 95m, 500m }, fees.Data.Rows.Cast<System.Data.DataRow>().Select(r => Convert.ToDecimal(r["Balance"])).OrderBy(b => b).ToArray());
            Assert.True(viewer.InvokeHandler("Rule_SwapFeeTransactions", "tpgFeeTransactions").IsSuccess);
            // The expected label is the localized string with {0} replaced by the payment count,
            // here 1.
            Assert.Equal(viewer.LoadLocalString("TTTotalPaymentNum").Replace("{0}", "1"), viewer.GetControlValue("labelTotalNumOfPaymentsTxt"));

            // The same key 3 opens a license application with its own number and no plan tracking
            // applet.
            var license = Open("Welririx.CDR.BusinessLicense.LicApplicationViewerApplet", 3);
            Assert.Equal("LIC-24-0002", Number(license));
            Assert.DoesNotContain("uccPlanTracking", license.HostedApplets.Keys);
        }

        [Fact]
        public void Paying_records_the_payment_and_an_empty_amount_is_refused()
        {
            var viewer = Open("Welririx.CDR.Planning.PlanApplicationViewerApplet", 3);
            Assert.True(viewer.OnPayFees().IsSuccess);
            VisualApplet pay = PlanTrackingTests.Child(viewer);
            // OnPay with no amount returns result code 1111 and leaves the pay screen open.
            Assert.Equal(1111L, pay.InvokeHandler("OnPay").Code);
            Assert.False(pay.IsClosed);

            pay.SetControlValue("ebAmount", 40m);
            Assert.True(pay.InvokeHandler("OnPay").IsSuccess);
            Assert.True(pay.IsClosed);
            viewer.InvokeHandler("Rule_SwapFeeTransactions", "tpgFeeTransactions");
            // Only the localized text before its first '{' is compared, since the rest is filled
            // in, and the paid 40 shows as '40.00' at the end.
            Assert.StartsWith(viewer.LoadLocalString("TTLastPayment").Split('{')[0], (string)viewer.GetControlValue("labelLastPaymentTxt"));
            Assert.EndsWith("40.00", (string)viewer.GetControlValue("labelLastPaymentTxt"));
        }
    }
}
