/*
 * Sets up the shared fee library applet for code enforcement and keeps the matching access groups
 * current when a fee library type's code or description is edited. InitView assigns the product
 * family, product information and access control IDs before calling the base initialisation, so
 * the base sees them already set. UpdateAssociatedAccessControl loads the code enforcement fee
 * types that use the edited library type. For each of them it calls the inherited
 * UpdateFeeTypeAccessGroup with a path built from the case type. It stops at the first failure,
 * and exceptions are reported through an error box and the returned Result.
 */
using System;

using Welririx.Core;
using Welririx.CDR.CodeEnforcement;
using Welririx.Resources.RateTable;

namespace Welririx.CDR
{
    /// <summary>
    /// FeeLibraryApplet for Code Enforcement Products.
    /// </summary>
    [Serializable()]
    public class FeeLibraryCodeEnforcementApplet : FeeLibraryApplet
    {
        /// <summary>
        /// Empty constructor for serialisation and remoting.
        /// </summary>
        public FeeLibraryCodeEnforcementApplet() : base() {}

        /// <summary>
        /// Initialize the applet.
        /// </summary>
        /// <returns></returns>
        public override Result InitView()
        {
            // The base result is merged into this Success value with the Result + operator, so a
            // base failure is what the caller sees.
            Welririx.Core.Result returnResult = Result.Success;

            //Setup CodeEnforcement information
            SetupProductSpecificAppletInformation();

            // Called after the product setup, so the base initialisation runs with the code
            // enforcement values already assigned.
            returnResult += base.InitView();
            return returnResult;
        }

        /// <summary>
        /// Set Product specific information.
        /// </summary>
        protected void SetupProductSpecificAppletInformation()
        {
            //Setup code Enforcement information
            this.CdrProductFamily = CDRProductFamily.CodeEnforcement;

            //Setup Product specific items
            FeeLibraryProductInformation prodInfo = new FeeLibraryProductInformation();
            // The application moniker names a case type rather than an application; both strings
            // are unchecked at compile time.
            prodInfo.ApplicationBOMoniker = "Welririx.CDR.CodeEnforcement.Case";
            prodInfo.ApplicationDetailBOMoniker = "Welririx.CDR.CodeEnforcement.CaseDetail";
            // Inspection and review are on and job estimation is off, the same flags as the
            // license and planning applets in these files.
            prodInfo.HasInspection = true;
            prodInfo.HasReview = true;
            prodInfo.HasJobEstimation = false;
            // The rate code type is specific to code enforcement; the other applets here each use
            // a different member.
            prodInfo.RateCodeType = RateCodeType.CodeEnforcementFees;
            this.CdrProductInformation = prodInfo;

            // Nine blocks of four IDs, each a group followed by add, update and delete; here they
            // run consecutively from 35808 to 35843.
            FeeLibraryAccessControl AccessIDs = new FeeLibraryAccessControl();
            AccessIDs.FeeTypeGroup = 35808;
            AccessIDs.FeeTypeAdd = 35809;
            AccessIDs.FeeTypeUpdate = 35810;
            AccessIDs.FeeTypeDelete = 35811;

            AccessIDs.MinBalanceFormulaGroup = 35812;
            AccessIDs.MinBalanceFormulaAdd = 35813;
            AccessIDs.MinBalanceFormulaUpdate = 35814;
            AccessIDs.MinBalanceFormulaDelete = 35815;

            AccessIDs.QtyFormulaGroup = 35816;
            AccessIDs.QtyFormulaAdd = 35817;
            AccessIDs.QtyFormulaUpdate = 35818;
            AccessIDs.QtyFormulaDelete = 35819;

            AccessIDs.ValueFormulaGroup = 35820;
            AccessIDs.ValueFormulaAdd = 35821;
            AccessIDs.ValueFormulaUpdate = 35822;
            AccessIDs.ValueFormulaDelete = 35823;

            AccessIDs.ValueRateTableFormulaGroup = 35824;
            AccessIDs.ValueRateTableFormulaAdd = 35825;
            AccessIDs.ValueRateTableFormulaUpdate = 35826;
            AccessIDs.ValueRateTableFormulaDelete = 35827;

            AccessIDs.InspAtCostQtyFormulaGroup = 35828;
            AccessIDs.InspAtCostQtyFormulaAdd = 35829;
            AccessIDs.InspAtCostQtyFormulaUpdate = 35830;
            AccessIDs.InspAtCostQtyFormulaDelete = 35831;

            AccessIDs.InspAtCostValueFormulaGroup = 35832;
            AccessIDs.InspAtCostValueFormulaAdd = 35833;
            AccessIDs.InspAtCostValueFormulaUpdate = 35834;
            AccessIDs.InspAtCostValueFormulaDelete = 35835;

            AccessIDs.RevAtCostQtyFormulaGroup = 35836;
            AccessIDs.RevAtCostQtyFormulaAdd = 35837;
            AccessIDs.RevAtCostQtyFormulaUpdate = 35838;
            AccessIDs.RevAtCostQtyFormulaDelete = 35839;

            AccessIDs.RevAtCostValueFormulaGroup = 35840;
            AccessIDs.RevAtCostValueFormulaAdd = 35841;
            AccessIDs.RevAtCostValueFormulaUpdate = 35842;
            AccessIDs.RevAtCostValueFormulaDelete = 35843;

            // Assigned once, after every ID on the object has been set.
            this.AccessControlIDs = AccessIDs;

            // Each product applet in these files uses its own value for this key.
            this.FeeTypeSourceAccessGroupKey = 12353;
        }

        #region Cascading Updates

        /// <summary>
        /// Updates any Code Enforcement Fee Types with the same fee code and description.
        /// </summary>
        /// <param name="OldFeeLibraryType"></param>
        /// <param name="FeeLibraryType"></param>
        protected override Welririx.Core.Result UpdateAssociatedAccessControl(IFeeType OldFeeLibraryType, IFeeType FeeLibraryType)
        {
            // Remains Success if the code and description are unchanged, if no collection is
            // created or if it loads empty.
            Welririx.Core.Result returnResult = Result.Success;
            // The CompareTo calls and the cast are inside the try, so a null code or description
            // on the old type, or a wrong component type, lands in the catch. Since CompareTo is
            // case sensitive, a case-only edit still triggers the update.
            try
            {
                // Only update associated Fee Types if the description or fee code has updated changed.
                if ((OldFeeLibraryType.FeeCode.CompareTo(FeeLibraryType.FeeCode) != 0)
                    || (OldFeeLibraryType.FeeDescription.CompareTo(FeeLibraryType.FeeDescription) != 0))
                {
                    // Find Code Enforcement fee types that the Fee Library Type is applied to.
                    Welririx.CDR.CodeEnforcement.IFeeTypeCollection FeeTypes = (Welririx.CDR.CodeEnforcement.IFeeTypeCollection)NewComponent("Welririx.CDR.CodeEnforcement.FeeTypeCollection", CurrentUser);
                    // A null component means nothing is updated and Success is returned.
                    if (FeeTypes != null)
                    {
                        // Set before Load so that the fee library type key is in effect during the
                        // load.
                        FeeTypes.FeeLibraryType = FeeLibraryType.FeeTypeKey;
                        returnResult += FeeTypes.Load();
                        // If Load failed, its failure is already merged in and the loop is
                        // skipped.
                        if (returnResult.IsSuccess && FeeTypes.Count > 0)
                        {
                            foreach (Welririx.CDR.CodeEnforcement.IFeeType FeeType in FeeTypes)
                            {
                                // For a case type named Noise, this builds CDR/Code
                                // Enforcement/Case Types/Noise.
                                string accessGroupDisplayName = string.Format("CDR/Code Enforcement/Case Types/{0}", FeeType.CaseType.CaseType);
                                // Hands the fee type's own FeeLibraryType and the edited library
                                // type to the inherited UpdateFeeTypeAccessGroup, and merges each
                                // result into the total.
                                returnResult += this.UpdateFeeTypeAccessGroup(accessGroupDisplayName, FeeType.FeeLibraryType, FeeLibraryType);
                                // Checks the running result, so the loop ends at the first failure
                                // and leaves the remaining fee types unprocessed while earlier
                                // ones keep their updates.
                                if (returnResult.HasFailed)
                                    break;
                            }
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                // The error is shown to the user instead of being rethrown, and is added to the
                // result so the caller sees the failure.
                OpenErrorBox(exc);
                // Earlier updates are not undone here; the added result has FAILEDOperation, Error
                // severity and the exception message.
                returnResult += new Result(this, ResultCodesApplet.FAILEDOperation, ResultSeverity.Error, exc.Message, exc);
            }
            // Returns the combined outcome of Load and every update that was attempted.
            return returnResult;
        }
        #endregion
    }
}
