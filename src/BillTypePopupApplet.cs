/*
 * Runs a search popup over bill types and lets the user add or delete them. PerformSearch limits
 * each search to bill types whose billing family is at or below Utility and whose expire date is
 * either later than now or null, then hands the criteria to the base search. OnBillTypeAdd opens
 * BillTypeAddApplet as a child and registers BillTypeAddClosed, which reruns the search when the
 * child calls back. OnBillTypeDelete takes keys from the grid's deleted rows, refuses a bill type
 * that a licensed module's application type table still references, and otherwise deletes it
 * before refreshing. GetApplTypesQueryForBillType builds that reference check from the current
 * user's licenses.
 */
using System;
using System.Data;
using System.Text;
using System.Web;
using System.Web.UI;
using Welririx.Billing;
using Welririx.Common;
using Welririx.Core;
using Welririx.Core.AccessControl;
using Welririx.Core.Bulk;
using Welririx.Core.Business;
using Welririx.Core.Collections;
using Welririx.Core.Data;
using Welririx.Core.Reflection;
using Welririx.Core.Validation;
using Welririx.MetaData;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;
using Welririx.UI.Web.Sessions;
using Welririx.UI.Web.XMLFeedBacks;
using Welririx.ObjectAttributes;
using Welririx.Search;
using System.Web.UI.HtmlControls;
using Welririx.Components.Address;

namespace Welririx.CDR
{
    public class BillTypePopupApplet : SearchApplet
    {
        #region Properties

        /// <summary>
        /// The key is scoped by the view's instance id, so separate open instances of this popup
        /// get separate session slots; an instance id X gives "X_APPLTYPEKEY".
        /// </summary>
        protected string SessionApplTypeKey
        {
            get { return VContext.InstanceId + "_" + "APPLTYPEKEY"; }
        }

        #endregion

        #region Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        public BillTypePopupApplet()
            : base()
        {
        }

        #endregion

        #region "Search Methods"

        public override Result InitView()
        {
            return base.InitView(true, this.PagePath + "/BillTypesPopup.ascx");
        }

        /// <summary>
        /// Overload that forwards the caller's modal flag to the three-argument base InitView,
        /// using the same user control as the parameterless version.
        /// </summary>
        public Result InitView(bool modal)
        {
            return base.InitView(modal, true, this.PagePath + "/BillTypesPopup.ascx");
        }

        protected override Result InitialLoad()
        {
            Result result = Result.Success;

            result += base.InitialLoad();
            return result;
        }

        protected override Result PerformSearch(Welririx.Core.Data.DBOperativeCollection wheres, bool substitute)
        {
            Result result = Result.Success;
            DBOperativeCollection orWheres = new DBOperativeCollection();
            //Check if wheres is null
            if (wheres == null)
            {
                wheres = new DBOperativeCollection();
            }
            else if (wheres.Count > 0 && wheres[0].Value != null && wheres[0].Value.ToString().Length == 0)
            //If number is blank then remove it
            {
                // Only the first criterion is checked for a blank value; blank values at later
                // positions stay in the collection.
                wheres.RemoveAt(0);
            }

            //Specify the bill family, and either an
            //expiry date that has not yet expired or
            //no expiry date
            if (wheres != null)
            {
                // The family is compared with less-than-or-equal against Utility's integer value,
                // so any family whose number is at or below it matches, not just Utility itself.
                wheres.Add(new IDOperativeByCommonID("Billing", "BillType.BillingFamily"
                    , (Core.Data.ComparisonOperator.LessThanEqualTo), (int)Constants.BillingFamily.Utility));

                orWheres.Add(new IDOperativeByCommonID("Billing", "BillType.ExpireDate"
                    , (Core.Data.ComparisonOperator.GreaterThan), ServerApplication.GetDateNow()));
                orWheres.Add(new IDOperativeByCommonID("Billing", "BillType.ExpireDate"
                    , (Core.Data.ComparisonOperator.IsNull), System.DBNull.Value));

                // The two expiry conditions are joined by OR inside orWheres, and the group is
                // attached to the outer criteria with AND, giving: family condition AND (expire
                // date > now OR expire date IS NULL).
                wheres.Add(new IDOpNestCollection(orWheres, Concatinator.Or, Concatinator.And));

                // wheres cannot be null at this point because a null input was replaced above, so
                // the base search always runs and its result is returned.
                result = base.PerformSearch(wheres, substitute);
            }


            return result;
        }

        protected override void CleanUpStateSettings()
        {
            // Clear any bizlogic created state settings
            ClearStateValue("caseTypeKey");

            // The applet's own state value is cleared before the base cleanup runs.
            base.CleanUpStateSettings();
        }

        #endregion

        #region InstanceConnectionPoints - used by Welririx.UI.Web.Events.fcfw

        /// <summary>
        /// Adds a Bill Type
        /// </summary>
        /// <returns></returns>
        public Result OnBillTypeAdd()
        {
            // BillTypeAddApplet calls back through CallParentDelegate("BillTypeAddClosed") after a
            // successful create, which reaches the delegate registered here.
            Result result = Result.Success;
            //Call child applet to Add CDR Bill Type
            result = CallChildApplet(
                            "Welririx.CDR.BillTypeAddApplet", new EventDelegate(BillTypeAddClosed), null);

            return result;
        }

        /// <summary>
        /// Callback delegate for Bill Type Add Child applet
        /// </summary>
        /// <param name="val"></param>
        /// <returns></returns>
        public Result BillTypeAddClosed(params Object[] val)
        {
            Result result = Welririx.Core.Result.Success;
            // Reruns the search so a newly created bill type shows up in the grid; any values the
            // child passes back are ignored.
            result = PerformSearch();
            return result;
        }

        /// <summary>
        /// Deletes a Bill type
        /// </summary>
        /// <returns></returns>
        public Result OnBillTypeDelete()
        {
            Result result = Welririx.Core.Result.Success;
            // When there is no grid name, or the control value is not a GridState, nothing is
            // deleted and Success is returned.
            string gridName = GetGridName();

            if (gridName != null && gridName.Length > 0)
            {
                Welririx.UI.Web.Controls.GridState oGridState = GetControlValue(gridName) as Welririx.UI.Web.Controls.GridState;
                if (oGridState != null)
                {
                    // One component instance is reused for every key; its BillTypeKey is
                    // overwritten and LoadByKey reloads it on each pass.
                    IBillType oSelBillType = (IBillType)NewComponent("Welririx.Billing.BillType");
                    if (oSelBillType != null)
                    {
                        // A key whose load fails is skipped and the loop moves on, but result
                        // keeps that failure if no later key loads.
                        foreach (Int32 iBillTypeKey in oGridState.DeletedKeys)
                        {
                            oSelBillType.BillTypeKey = iBillTypeKey;
                            result = oSelBillType.LoadByKey();

                            //Check whether bill type is tied to Applications or not if it is then alert user saying bill type
                            //cannot be deleted
                            if (result.IsSuccess)
                            {
                                String strBillTypeApplSQL = GetApplTypesQueryForBillType(oSelBillType.BillTypeKey);

                                //Execute the statements generated
                                DataSet ds = null;
                                // With none of the listed licenses the query is empty, no SQL
                                // runs, ds stays null and the delete proceeds without a reference
                                // check.
                                if (strBillTypeApplSQL.Length > 0)
                                    result += Welririx.Core.DataServices.ExecSQL(CurrentUser.GetProvider(), strBillTypeApplSQL, null, out ds);

                                //Check whether bill type is tied to Applications or not if it is then alert user saying bill type
                                //cannot be deleted
                                if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                                {
                                    //Message User saying bill type is tied to applications, will not be deleted and break
                                    result += OpenMessageBox("Cannot delete bill type because it is associated with an application type.", CmdShowMessageBox.MessageBoxType.OkOnly);
                                    // This break also skips DeleteBillTypeDetails, so the
                                    // referenced bill type stays in place.
                                    break;
                                }

                                // A failed usage query leaves the bill type undeleted.
                                if (result.IsSuccess)
                                    result += oSelBillType.DeleteBillTypeDetails();

                                // Processing stops after the first key that loads, whether it was
                                // deleted or not, so at most one bill type is deleted per call.
                                break;
                            }

                        }
                        // The grid is refreshed even when the delete was refused or failed, and
                        // the refresh's result is not added to result.
                        PerformSearch();
                    }

                }
            }

            return result;
        }

        /// <summary>
        /// This method will return the query for selecting application types associated
        /// with to a bill type.
        /// </summary>
        /// <param name="iBillTypeKey">bill type key</param>
        private string GetApplTypesQueryForBillType(int iBillTypeKey)
        {
            // Starts as an empty string rather than null, so the caller's Length check works when
            // no license matches.
            string strQuery = "";

            StringBuilder strQueryBuilder = new StringBuilder();

            if (CurrentUser.HasLicense("CDR Building Permits"))
            {
                // The UNION ALL separator is written only before the second and later selects;
                // with the Building Permits and Licensing licenses the query becomes the
                // BLDGAPPLTYPE select, then UNION ALL, then the LICTYPE select.
                if (strQueryBuilder.Length > 0)
                {
                    strQueryBuilder.Append(" UNION ALL ");
                }
                // iBillTypeKey is an int, so concatenating it puts only digits, and possibly a
                // minus sign, into the SQL text.
                strQueryBuilder.Append(" SELECT BILLTYPEKEY FROM CDR_BUILDING.BLDGAPPLTYPE WHERE BILLTYPEKEY = " + iBillTypeKey);
            }
            if (CurrentUser.HasLicense("CDR Code Enforcement"))
            {
                if (strQueryBuilder.Length > 0)
                {
                    strQueryBuilder.Append(" UNION ALL ");
                }
                strQueryBuilder.Append(" SELECT BILLTYPEKEY FROM CDR_CODEENFORCEMENT.CASETYPE WHERE BILLTYPEKEY = " + iBillTypeKey);
            }
            if (CurrentUser.HasLicense("CDR Licensing"))
            {
                if (strQueryBuilder.Length > 0)
                {
                    strQueryBuilder.Append(" UNION ALL ");
                }
                strQueryBuilder.Append(" SELECT BILLTYPEKEY FROM CDR_BUSINESSLICENSE.LICTYPE WHERE BILLTYPEKEY = " + iBillTypeKey);
            }
            if (CurrentUser.HasLicense("CDR Planning"))
            {
                if (strQueryBuilder.Length > 0)
                {
                    strQueryBuilder.Append(" UNION ALL ");
                }
                strQueryBuilder.Append(" SELECT BILLTYPEKEY FROM CDR_PLANNING.PLANAPPLTYPE WHERE BILLTYPEKEY = " + iBillTypeKey);
            }
            if (CurrentUser.HasLicense("CDR Project"))
            {
                if (strQueryBuilder.Length > 0)
                {
                    strQueryBuilder.Append(" UNION ALL ");
                }
                strQueryBuilder.Append(" SELECT BILLTYPEKEY FROM CDR_PROJECT.PROJAPPLTYPE WHERE BILLTYPEKEY = " + iBillTypeKey);
            }
            if (CurrentUser.HasLicense("CDR Trade Licensing"))
            {
                if (strQueryBuilder.Length > 0)
                {
                    strQueryBuilder.Append(" UNION ALL ");
                }
                strQueryBuilder.Append(" SELECT BILLTYPEKEY FROM CDR_TRADELICENSE.TRADELICTYPE WHERE BILLTYPEKEY = " + iBillTypeKey);
            }
            if (CurrentUser.HasLicense("CDR Use"))
            {
                if (strQueryBuilder.Length > 0)
                {
                    strQueryBuilder.Append(" UNION ALL ");
                }
                strQueryBuilder.Append(" SELECT BILLTYPEKEY FROM CDR_USE.USEAPPLTYPE WHERE BILLTYPEKEY = " + iBillTypeKey);
            }

            // UNION ALL keeps duplicate rows, which does not matter because the caller only checks
            // whether at least one row came back.
            if (strQueryBuilder.Length > 0)
            {
                strQuery = strQueryBuilder.ToString();
            }

            // Returns an empty string when the user holds none of the checked licenses.
            return strQuery;
        }


        #endregion
    }
}
