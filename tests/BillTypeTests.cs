/*
 * Runs the bill type search popup and its setup modal the way their pages do, through initial
 * load, handler calls and the gdSearch grid state. Create opens the modal from the popup, fills in
 * the name and effective date, and saves. The tests then check the popup list and the BILLING
 * tables for search filtering, the five line items a new type gets, the refusal of a duplicate
 * name, and deletion with its linked rows. The assembly attribute turns off parallel test runs in
 * the whole test assembly, so these database writes do not interleave with those of other classes.
 */
using System;
using System.Data;
using System.Linq;
using Welririx.Billing;
using Welririx.CDR;
using Welririx.Core;
using Welririx.Core.Data;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Welririx.CDR.Tests
{
    /// <summary>
    /// The Bill Types popup and the Bill Type Setup modal, run as their pages run them.
    /// </summary>
    public class BillTypeTests
    {
        private static BillTypePopupApplet OpenPopup()
        {
            VisualApplet applet;
            Assert.True(AppletManager.Open("Welririx.CDR.BillTypePopupApplet", out applet).IsSuccess);
            Assert.True(applet.RunInitialLoad().IsSuccess);
            return (BillTypePopupApplet)applet;
        }

        private static string[] Names(VisualApplet popup)
        {
            // Names come from the current grid state, so they reflect the last load, search,
            // create or delete.
            var state = (GridState)popup.GetControlValue("gdSearch");
            return state.Data.Rows.Cast<DataRow>().Select(r => r["BillType.BillType"].ToString()).ToArray();
        }

        /// <summary>Opens the setup modal from the popup and saves a bill type named as given.</summary>
        private static BillTypeAddApplet Create(BillTypePopupApplet popup, string name)
        {
            Assert.True(popup.OnBillTypeAdd().IsSuccess);
            // The modal is the child of the last open-modal command the popup issued.
            var child = (BillTypeAddApplet)popup.Commands.OfType<CmdOpenModalWindow>().Last().Child;
            Assert.True(child.IsModal);
            child.RunInitialLoad();
            var billType = (IBillType)child.CompList.GetByID("BillType");
            billType.SetProperty("BillType", name);
            billType.SetProperty("EffectiveDate", DateTime.Today);
            // The save result is left to the callers, which check IsClosed or the message box.
            child.OnCreateBillType();
            return child;
        }

        [Fact]
        public void Search_lists_current_utility_bill_types_and_a_name_narrows_it()
        {
            // Four rows test the filter: a current one, one that expires in 30 days, one that
            // expired yesterday, and one in the next billing family value; RETURNING 1 gives the
            // insert a value for Scalar to read.
            PlanTrackingTests.Scalar("INSERT INTO BILLING.BILLTYPE (BILLTYPE, EFFECTIVEDATE, EXPIREDATE, BILLINGFAMILY) VALUES "
                + "('SRCH CURRENT', CURRENT_DATE, NULL, " + (int)Constants.BillingFamily.Utility + "), "
                + "('SRCH LATER', CURRENT_DATE, CURRENT_DATE + 30, " + (int)Constants.BillingFamily.Utility + "), "
                + "('SRCH EXPIRED', CURRENT_DATE - 30, CURRENT_DATE - 1, " + (int)Constants.BillingFamily.Utility + "), "
                + "('SRCH OTHER', CURRENT_DATE, NULL, " + ((int)Constants.BillingFamily.Utility + 1) + ") RETURNING 1");

            var popup = OpenPopup();
            string[] names = Names(popup);
            // A type that expires later still lists, while the expired row and the other-family
            // row do not.
            Assert.Contains("SRCH CURRENT", names);
            Assert.Contains("SRCH LATER", names);
            Assert.DoesNotContain("SRCH EXPIRED", names);
            Assert.DoesNotContain("SRCH OTHER", names);

            // 'SRCH C' matches only SRCH CURRENT among the inserted names.
            popup.SetControlValue("SearchEdit_Billing_BillType_BillType", "SRCH C");
            Assert.True(popup.OnSearch().IsSuccess);
            Assert.Equal(new[] { "SRCH CURRENT" }, Names(popup));
        }

        [Fact]
        public void Add_creates_the_bill_type_with_five_linked_line_items_and_closes()
        {
            var popup = OpenPopup();
            var child = Create(popup, "WATER");

            Assert.True(child.IsClosed);
            Assert.Contains("WATER", Names(popup));
            DataSet ds;
            DataServices.ExecSQL(DataProvider.Default,
                "SELECT L.CODE, L.PRINTTEXT, L.DESCRIPTION FROM BILLING.BILLTYPELINEITEMSETUP BL "
                + "JOIN BILLING.BILLTYPE B ON B.BILLTYPEKEY = BL.BILLTYPEKEY "
                + "JOIN BILLING.LINEITEMSETUP L ON L.LINEITEMSETUPKEY = BL.LINEITEMSETUPKEY "
                + "WHERE B.BILLTYPE = 'WATER' ORDER BY L.LINEITEMSETUPKEY", null, out ds);
            // The five codes are the bill type name plus a fixed suffix, read in line item key
            // order, and each description equals its code.
            Assert.Equal(new[] { "WATER CDR Payment", "WATER CDR Adjustment", "WATER CDR Refund", "WATER CDR Penalty", "WATER CDR Pay Reversal" },
                ds.Tables[0].Rows.Cast<DataRow>().Select(r => r["code"].ToString()).ToArray());
            Assert.All(ds.Tables[0].Rows.Cast<DataRow>(), r => Assert.Equal(r["code"], r["description"]));
        }

        [Fact]
        public void Saving_an_existing_bill_type_again_shows_the_message_and_creates_nothing()
        {
            var popup = OpenPopup();
            Create(popup, "SEWER");
            var again = Create(popup, "SEWER");

            // The second save of the same name is refused, and the modal stays open with exactly
            // one message box.
            Assert.False(again.IsClosed);
            var box = again.Commands.OfType<CmdShowMessageBox>().Single();
            Assert.Equal("Bill Type already exists", box.Message);
            Assert.Equal(1L, Convert.ToInt64(PlanTrackingTests.Scalar("SELECT COUNT(*) FROM BILLING.BILLTYPE WHERE BILLTYPE = 'SEWER'")));
            // Five line items, not ten, shows that the refused save created none.
            Assert.Equal(5L, Convert.ToInt64(PlanTrackingTests.Scalar("SELECT COUNT(*) FROM BILLING.LINEITEMSETUP WHERE CODE LIKE 'SEWER %'")));
        }

        [Fact]
        public void Delete_removes_the_bill_type_and_its_details()
        {
            var popup = OpenPopup();
            Create(popup, "TRASH");
            var state = (GridState)popup.GetControlValue("gdSearch");
            // Single throws if TRASH appears in more than one row or in none.
            object key = state.Data.Rows.Cast<DataRow>().Single(r => r["BillType.BillType"].ToString() == "TRASH")["BillType.BillTypeKey"];
            state.DeletedKeys.Add(key);

            Assert.True(popup.OnBillTypeDelete().IsSuccess);
            Assert.DoesNotContain("TRASH", Names(popup));
            Assert.Equal(0L, Convert.ToInt64(PlanTrackingTests.Scalar("SELECT COUNT(*) FROM BILLING.BILLTYPE WHERE BILLTYPE = 'TRASH'")));
            Assert.Equal(0L, Convert.ToInt64(PlanTrackingTests.Scalar("SELECT COUNT(*) FROM BILLING.LINEITEMSETUP WHERE CODE LIKE 'TRASH %'")));
            // Deletion removes the bill type, its five line items and the link rows that joined
            // them.
            Assert.Equal(0L, Convert.ToInt64(PlanTrackingTests.Scalar("SELECT COUNT(*) FROM BILLING.BILLTYPELINEITEMSETUP WHERE BILLTYPEKEY = " + key)));
        }
    }
}
