/*
 * Tests for the transaction lookup and the transaction viewer. Open ticks all three transaction
 * kinds before the grid is fetched, so each test starts from a full search. Rows are identified by
 * ROWNUMBER, a kind and a number joined by a dash, such as Payment-2. The viewer is reached from
 * the lookup's last modal. Stepping is checked against the lookup's own row order or against
 * explicit row numbers.
 */
using System;
using System.Data;
using System.Linq;
using Welririx.CDR;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Xunit;

namespace Welririx.CDR.Tests
{
    /// <summary>
    /// The transaction lookup and the transaction viewer.
    /// </summary>
    public class TransactionTests
    {
        private static LookupTransactionsApplet Open()
        {
            VisualApplet applet;
            Assert.True(AppletManager.Open("Welririx.CDR.LookupTransactionsApplet", out applet).IsSuccess);
            // Ticking Payment, Refund and Escrow makes a search list every kind; a test clears a
            // box to narrow it.
            foreach (string box in new[] { "cbPayment", "cbRefund", "cbEscrow" })
                applet.SetControlValue(box, true);
            Markup.Grid(applet, "~/CDR/FeeApplet/FeeTransactionsApplet/LookupTransactionsGrid.ascx", "gdSearch");
            return (LookupTransactionsApplet)applet;
        }

        private static string[] Rows(VisualApplet applet)
        {
            // ROWNUMBER values such as Payment-2 or Refund-2.
            return ((GridState)applet.GetControlValue("gdSearch")).Data.Rows.Cast<DataRow>().Select(r => r["ROWNUMBER"].ToString()).ToArray();
        }

        [Fact]
        public void The_search_lists_the_ticked_kinds_and_refuses_none()
        {
            var applet = Open();
            var searched = applet.OnSearch();
            Assert.True(searched.IsSuccess, searched.Description + searched.Exception);
            string[] all = Rows(applet);
            Assert.Contains(all, r => r.StartsWith("Payment-"));
            Assert.Contains(all, r => r.StartsWith("Refund-"));
            Assert.Contains(all, r => r.StartsWith("Escrow-"));

            applet.SetControlValue("cbEscrow", false);
            applet.SetControlValue("cbRefund", false);
            applet.OnSearch();
            // With only Payment ticked, every row is a payment.
            Assert.All(Rows(applet), r => Assert.StartsWith("Payment-", r));

            applet.SetControlValue("cbPayment", false);
            applet.OnSearch();
            // With no kind ticked, the search shows the SelectTranType message instead.
            Assert.Equal(applet.LoadLocalString("SelectTranType"), applet.Commands.OfType<CmdShowMessageBox>().Last().Message);
        }

        [Fact]
        public void The_viewer_shows_a_payment_with_its_fees_summed_per_fee_and_steps_to_the_next()
        {
            var lookup = Open();
            lookup.OnSearch();
            Assert.True(lookup.OnTransactionInfoViewer("Payment-2").IsSuccess);
            VisualApplet viewer = PlanTrackingTests.Child(lookup);
            // The viewer for Payment-2 shows transaction number 2. Its fee lines, summed per fee,
            // sort to 80 and 100.
            Assert.Equal("2", Convert.ToString(viewer.GetControlValue("ebTranNo")));
            var fees = (System.Collections.IEnumerable)viewer.CompList.GetByID("FeeTranFees");
            Assert.Equal(new[] { 80m, 100m }, fees.Cast<Welririx.Core.Business.IComponent>().Select(f => Convert.ToDecimal(f.GetProperty("Amount"))).OrderBy(a => a).ToArray());

            string[] rows = Rows(lookup);
            // The row after Payment-2 in the lookup's order. OnInfoNext must show it, compared by
            // the number after the dash.
            string next = rows[Array.IndexOf(rows, "Payment-2") + 1];
            Assert.True(((InfoViewerApplet)viewer).OnInfoNext().IsSuccess);
            Assert.Equal(next.Split('-')[1], Convert.ToString(viewer.GetControlValue("ebTranNo")));
        }

        [Fact]
        public void Stepping_to_a_payment_or_refund_without_fee_lines_shows_no_fees()
        {
            // Adds a payment of 25 copied from payment 5's application and date, with no fee
            // lines, and returns its new key. The refund of 20 below is copied from refund 2 in
            // the same way.
            object payment = PlanTrackingTests.Scalar("INSERT INTO CDR.APPAYMENT (APKEY, PAYDTTM, PAYAMT) SELECT APKEY, PAYDTTM, 25 FROM CDR.APPAYMENT WHERE APPAYKEY = 5 RETURNING APPAYKEY");
            object refund = PlanTrackingTests.Scalar("INSERT INTO CDR.APREFUNDTRN (APKEY, APPAYKEY, TRNDTTM, REFUNDAMT) SELECT APKEY, APPAYKEY, TRNDTTM, 20 FROM CDR.APREFUNDTRN WHERE APRFNDTRNNO = 2 RETURNING APRFNDTRNNO");
            var lookup = Open();
            lookup.OnSearch();
            Assert.True(lookup.OnTransactionInfoViewer("Payment-2").IsSuccess);
            var viewer = (TransactionViewerApplet)PlanTrackingTests.Child(lookup);
            // One reference to the fee collection is kept. Each step below is checked against that
            // same object, so the viewer refills it in place.
            var fees = (System.Collections.IEnumerable)viewer.CompList.GetByID("FeeTranFees");
            Assert.NotEmpty(fees.Cast<object>());

            // Stepping to the new payment empties the fees, refund 2 shows fees again, and the new
            // refund empties them.
            Assert.True(viewer.InfoNextButtonClicked("Payment-" + payment, false).IsSuccess);
            Assert.Empty(fees.Cast<object>());
            Assert.True(viewer.InfoNextButtonClicked("Refund-2", false).IsSuccess);
            Assert.NotEmpty(fees.Cast<object>());
            Assert.True(viewer.InfoNextButtonClicked("Refund-" + refund, false).IsSuccess);
            Assert.Empty(fees.Cast<object>());
        }
    }
}
