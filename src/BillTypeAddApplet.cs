using System;
using System.Collections.Generic;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;
using Welririx.UI.Web.Sessions;
using Welririx.Core;
using Welririx.Core.Data;
using Welririx.Core.Business;
using Welririx.Core.AccessControl;
using Welririx.Core.Bulk;
using Welririx.Components.Address;
using Welririx.Billing;
using Welririx.Users.NET;
using Welririx.UI.Web.Controls;
using Welririx.Common;

namespace Welririx.CDR
{
    /// <summary>
    /// Applet containing all the business logic for Bill Type Setup page
    /// </summary>
    public class BillTypeAddApplet : ChildVisualApplet
    {
        private const string m_BILL_TYPE_SETUPMoniker = "Welririx.Billing.BillType";

        // Table IDs
        private const string m_BILL_TYPE_SETUP = "BillType";

        // File names
        private const string m_BILLTYPESETUP_INFORMATION_PAGEName = @"BillTypeInformation.aspx";

        /// <summary>
        /// Constructor for Bill Type Setup page class
        /// </summary>
        public BillTypeAddApplet()
            : base()
        {
            // Intentionally Blank
        }

        /// <summary>
        /// The url for the main information page for bill type setup.
        /// </summary>
        protected override string PageUrl
        {
            get { return base.PagePath + "/" + m_BILLTYPESETUP_INFORMATION_PAGEName; }
        }

        /// <summary>
        /// Initializes the Bill Type Setup applet
        /// </summary>
        /// <returns>A Result object indicating success, or the failure reasons.</returns>
        public override Result InitView()
        {
            Result result = Result.Success;

            // Open page in a modal window
            result += OpenModalWindow(this.PagePath + "/" + m_BILLTYPESETUP_INFORMATION_PAGEName, 724, 724, "Bill Type Setup");

            return result;
        }


        /// <summary>
        /// Sets the default values for this applet.
        /// </summary>
        protected override Result SetDefaultValues()
        {
            Result result = Result.Success;
            result = base.SetDefaultValues();
            if (result.IsSuccess)
            {

                //Billtype
                IBillType oBillType;
                // Returns null when the moniker does not resolve to an IBillType; then nothing is
                // added under the BillType table ID and OnCreateBillType finds no component to
                // save.
                oBillType = NewComponent(m_BILL_TYPE_SETUPMoniker, CurrentUser) as IBillType;
                if (oBillType != null)
                    CompList.Add(oBillType, m_BILL_TYPE_SETUP);

            }
            return result;
        }

        /// <summary>
        /// Click Event for Create and Edit button in Bill Type Add Applet
        /// </summary>
        public Result OnCreateBillType()
        {
            Result result = Result.Success;
            bool boolCheck = false;

            //Get BillType Component from Applet Comp List
            IBillType oBillType = (IBillType)CompList.GetByID(m_BILL_TYPE_SETUP);

            if (oBillType != null)
            {
                //Assign default values to BillType component before save
                oBillType.BillingFamily = Constants.BillingFamily.Utility;
                oBillType.PaymentApplicationRule = Constants.PaymentApplicationType.CurrentBalance;
                oBillType.ReadingsTracked = Constants.TrackReadingsBilledByIndicator.Individual;
                oBillType.PaymentOrder = 1;
                // The out flag is set when a bill type of this kind already exists; it selects the
                // "already exists" message below instead of creating line items.
                result = oBillType.SaveCDRBillType(false, false, out boolCheck);
            }
            else
                result = new Result(0, ResultSeverity.Error, "No bill type to create");

            // The duplicate flag is checked before the save result, so a duplicate always shows
            // the message box even if the save reported success.
            if (!boolCheck)
            {
                if (result.IsSuccess)
                {
                    //Load records for BillType to get BillType Key
                    oBillType.Load();

                    //Billing Line Item Setup 
                    ILineItemSetup oLineItemSetup = null;
                    // Each line item's code, print text and description are the bill type name
                    // plus a suffix, e.g. "WATER" gives "WATER CDR Payment".
                    string strDesc = oBillType.BillType + " " + "CDR Payment";
                    result += GetLineItemSetupForCDR(out oLineItemSetup, Constants.LineItemSetupTypeIndicator.LIPayment,
                        strDesc, oBillType.EffectiveDate);
                    // Because the result accumulates, one failed step stops every later line item
                    // from being linked, though later setups are still created and saved.
                    if (oLineItemSetup != null && result.IsSuccess)
                    {
                        result += AddBillTypeLineItemSetup(oLineItemSetup, oBillType);
                    }




                    //Billing Line Item Setup 
                    ILineItemSetup oAdjustLineItemSetup = null;
                    string strAdjustDesc = oBillType.BillType + " " + "CDR Adjustment";
                    result += GetLineItemSetupForCDR(out oAdjustLineItemSetup, Constants.LineItemSetupTypeIndicator.Adjustment,
                        strAdjustDesc, oBillType.EffectiveDate);
                    if (oAdjustLineItemSetup != null && result.IsSuccess)
                    {
                        result += AddBillTypeLineItemSetup(oAdjustLineItemSetup, oBillType);
                    }

                    //Billing Line Item Setup 
                    ILineItemSetup oRefundLineItemSetup = null;
                    string strRefundDesc = oBillType.BillType + " " + "CDR Refund";
                    result += GetLineItemSetupForCDR(out oRefundLineItemSetup, Constants.LineItemSetupTypeIndicator.Refund,
                        strRefundDesc, oBillType.EffectiveDate);
                    if (oRefundLineItemSetup != null && result.IsSuccess)
                    {
                        result += AddBillTypeLineItemSetup(oRefundLineItemSetup, oBillType);
                    }

                    //Billing Line Item Setup 
                    ILineItemSetup oPenaltyLineItemSetup = null;
                    string strPenaltyDesc = oBillType.BillType + " " + "CDR Penalty";
                    result += GetLineItemSetupForCDR(out oPenaltyLineItemSetup, Constants.LineItemSetupTypeIndicator.Penalty,
                        strPenaltyDesc, oBillType.EffectiveDate);
                    if (oPenaltyLineItemSetup != null && result.IsSuccess)
                    {
                        result += AddBillTypeLineItemSetup(oPenaltyLineItemSetup, oBillType);
                    }

                    //Billing Line Item Setup 
                    ILineItemSetup oPayReversalLineItemSetup = null;
                    string strPayReversalDesc = oBillType.BillType + " " + "CDR Pay Reversal";
                    result += GetLineItemSetupForCDR(out oPayReversalLineItemSetup, Constants.LineItemSetupTypeIndicator.PayReversal,
                        strPayReversalDesc, oBillType.EffectiveDate);
                    if (oPayReversalLineItemSetup != null && result.IsSuccess)
                    {
                        result += AddBillTypeLineItemSetup(oPayReversalLineItemSetup, oBillType);
                    }

                    // The parent popup is notified before closing so it can rerun its search and
                    // show the new bill type.
                    this.CallParentDelegate("BillTypeAddClosed");
                    //Close modal view
                    CloseModalView();
                }
            }
            else
            {
                result = OpenMessageBox("Bill Type already exists", CmdShowMessageBox.MessageBoxType.OkOnly);
            }
            return result;
        }

        /// <summary>
        /// This method is used for creating the CDR Line Item Setup objects
        /// </summary>
        private Result GetLineItemSetupForCDR(out ILineItemSetup oLineItemSetup,
                                                Constants.LineItemSetupTypeIndicator eTypeIndicator,
                                                String desc, DateTime dtEffectiveDate)
        {
            Result result = Result.Success;
            oLineItemSetup = null;

            //Get the LineItemSetup component for Adding
            oLineItemSetup = (ILineItemSetup)NewComponent("Welririx.Billing.LineItemSetup", CurrentUser);
            if (oLineItemSetup != null)
            {
                oLineItemSetup.Code = desc;
                oLineItemSetup.EffectiveDate = dtEffectiveDate;
                oLineItemSetup.PrintText = desc;
                oLineItemSetup.Description = desc;
                oLineItemSetup.BillingFamily = Constants.BillingFamily.Utility;
                oLineItemSetup.TypeIndicator = eTypeIndicator;
                oLineItemSetup.IsDelinquencyExempt = false;
                // Line items whose effective date is in the future are saved with the second flag
                // set to true; items effective today or earlier are saved with false.
                if (dtEffectiveDate > ServerApplication.GetDateToday())
                {
                    result += oLineItemSetup.SaveLineItemSetupType(false, true);
                }
                else
                {
                    result += oLineItemSetup.SaveLineItemSetupType(false, false);
                }
                if (result.IsSuccess)
                {
                    // Reload after saving so the line item carries its stored key before it is
                    // linked to the bill type.
                    result += oLineItemSetup.Load();
                }
            }
            return result;
        }

        /// <summary>
        /// This method links the ILineItemSetup component object to the bill type
        /// </summary>
        private Result AddBillTypeLineItemSetup(ILineItemSetup oLineItemSetup, IBillType oBillType)
        {
            Result result = Result.Success;

            //Map the Billtype and LineItemSetup objects to BillTypeLineItemSetup object
            IBillTypeLineItemSetup oBillTypeLineItemSetup = (IBillTypeLineItemSetup)NewComponent("Welririx.Billing.BillTypeLineItemSetup", CurrentUser);
            if (oBillTypeLineItemSetup != null)
            {
                oBillTypeLineItemSetup.LineItemSetup = oLineItemSetup;
                oBillTypeLineItemSetup.BillType = oBillType;

                // One link row is added for each line item, so a fully successful create adds five
                // links to the bill type.
                result += oBillTypeLineItemSetup.Add();
            }
            return result;
        }

        /// <summary>
        /// Delegate called from UI to close the view
        /// </summary>
        public void Close()
        {
            CloseView();
        }

    }
}
