/*
 * Configures the shared fee library applet for planning and cascades code or description changes
 * of a fee library type to the access groups of the planning fee types that use it. InitView
 * applies the planning product family, product information and access control IDs before the base
 * initialisation runs, so the base starts with them in place. UpdateAssociatedAccessControl
 * creates and loads a planning fee type collection for the edited library type. It then calls the
 * inherited UpdateFeeTypeAccessGroup for each entry, under a path built from its application type.
 * Any failure ends the loop, and exceptions become a failed Result after an error box is shown.
 */
using System;

using Welririx.Core;
using Welririx.CDR.Planning;
using Welririx.Resources.RateTable;

namespace Welririx.CDR
{
    /// <summary>
    /// A FeeLibraryApplet with settings for Planning Products.
    /// </summary>
    [Serializable()]
    public class FeeLibraryPlanningApplet : FeeLibraryApplet
    {
        /// <summary>
        /// Empty constructor for serialisation and remoting.
        /// </summary>
        public FeeLibraryPlanningApplet() : base() {}

        /// <summary>
        /// Initialize the applet.
        /// </summary>
        /// <returns></returns>
        public override Result InitView()
        {
            // The base initialisation's result is merged into this Success value and returned.
            Welririx.Core.Result returnResult = Result.Success;

            //Setup Planning information
            SetupProductSpecificAppletInformation();

            // Runs after the product setup, so the planning settings are already on the applet
            // while the base initialises.
            returnResult += base.InitView();
            return returnResult;
        }

        /// <summary>
        /// Set Product specific information.
        /// </summary>
        protected void SetupProductSpecificAppletInformation()
        {
            //Setup Planning information
            this.CdrProductFamily = CDRProductFamily.Planning;

            //Setup Product specific items
            FeeLibraryProductInformation prodInfo = new FeeLibraryProductInformation();
            // The monikers are string literals naming the planning application and detail types;
            // typos here are not caught by the compiler.
            prodInfo.ApplicationBOMoniker = "Welririx.CDR.Planning.PlanningApplication";
            prodInfo.ApplicationDetailBOMoniker = "Welririx.CDR.Planning.ApplicationDetail";
            // Inspection and review are enabled and job estimation is not; among these applets
            // only Project and Use enable it.
            prodInfo.HasInspection = true;
            prodInfo.HasReview = true;
            prodInfo.HasJobEstimation = false;
            // Uses the planning member of RateCodeType, which differs from every other applet
            // here.
            prodInfo.RateCodeType = RateCodeType.PlanningFees;
            this.CdrProductInformation = prodInfo;

            // Nine blocks of four IDs, each a group then add, update and delete. The first seven
            // blocks run consecutively from 35844 to 35871.
            FeeLibraryAccessControl AccessIDs = new FeeLibraryAccessControl();
            AccessIDs.FeeTypeGroup = 35844;
            AccessIDs.FeeTypeAdd = 35845;
            AccessIDs.FeeTypeUpdate = 35846;
            AccessIDs.FeeTypeDelete = 35847;

            AccessIDs.MinBalanceFormulaGroup = 35848;
            AccessIDs.MinBalanceFormulaAdd = 35849;
            AccessIDs.MinBalanceFormulaUpdate = 35850;
            AccessIDs.MinBalanceFormulaDelete = 35851;

            AccessIDs.QtyFormulaGroup = 35852;
            AccessIDs.QtyFormulaAdd = 35853;
            AccessIDs.QtyFormulaUpdate = 35854;
            AccessIDs.QtyFormulaDelete = 35855;

            AccessIDs.ValueFormulaGroup = 35856;
            AccessIDs.ValueFormulaAdd = 35857;
            AccessIDs.ValueFormulaUpdate = 35858;
            AccessIDs.ValueFormulaDelete = 35859;

            AccessIDs.ValueRateTableFormulaGroup = 35860;
            AccessIDs.ValueRateTableFormulaAdd = 35861;
            AccessIDs.ValueRateTableFormulaUpdate = 35862;
            AccessIDs.ValueRateTableFormulaDelete = 35863;

            AccessIDs.RevAtCostQtyFormulaGroup = 35864;
            AccessIDs.RevAtCostQtyFormulaAdd = 35865;
            AccessIDs.RevAtCostQtyFormulaUpdate = 35866;
            AccessIDs.RevAtCostQtyFormulaDelete = 35867;

            AccessIDs.RevAtCostValueFormulaGroup = 35868;
            AccessIDs.RevAtCostValueFormulaAdd = 35869;
            AccessIDs.RevAtCostValueFormulaUpdate = 35870;
            AccessIDs.RevAtCostValueFormulaDelete = 35871;

            // The two inspection at-cost blocks are set last and take values between 37388 and
            // 37395.
            AccessIDs.InspAtCostQtyFormulaGroup = 37388;
            AccessIDs.InspAtCostQtyFormulaAdd = 37389;
            AccessIDs.InspAtCostQtyFormulaUpdate = 37391;
            AccessIDs.InspAtCostQtyFormulaDelete = 37390;

            AccessIDs.InspAtCostValueFormulaGroup = 37392;
            AccessIDs.InspAtCostValueFormulaAdd = 37393;
            AccessIDs.InspAtCostValueFormulaUpdate = 37395;
            AccessIDs.InspAtCostValueFormulaDelete = 37394;

            // The object is handed to the applet only after all 36 IDs are set.
            this.AccessControlIDs = AccessIDs;

            // Each product applet in these files assigns a distinct value to this key.
            this.FeeTypeSourceAccessGroupKey = 6151;
        }

        #region Cascading Updates

        /// <summary>
        /// Updates any Planning Fee Types with the same fee code and description.
        /// </summary>
        /// <param name="OldFeeLibraryType"></param>
        /// <param name="FeeLibraryType"></param>
        protected override Welririx.Core.Result UpdateAssociatedAccessControl(IFeeType OldFeeLibraryType, IFeeType FeeLibraryType)
        {
            // Left as Success when nothing relevant changed, no component is created or no fee
            // types are loaded.
            Welririx.Core.Result returnResult = Result.Success;
            // The comparisons and the cast run inside the try, so a null code or description on
            // the old type ends in the catch. CompareTo is case sensitive, so a change in letter
            // case alone counts as a change.
            try
            {
                // Only update associated Fee Types if the description or fee code has updated changed.
                if ((OldFeeLibraryType.FeeCode.CompareTo(FeeLibraryType.FeeCode) != 0)
                    || (OldFeeLibraryType.FeeDescription.CompareTo(FeeLibraryType.FeeDescription) != 0))
                {
                    // Find Planning fee types that the Fee Library Type is applied to.
                    Welririx.CDR.Planning.IFeeTypeCollection FeeTypes = (Welririx.CDR.Planning.IFeeTypeCollection)NewComponent("Welririx.CDR.Planning.FeeTypeCollection", CurrentUser);
                    // If no collection is created, nothing is updated and Success is returned.
                    if (FeeTypes != null)
                    {
                        // The library type key is set before Load so that it applies when the
                        // collection loads.
                        FeeTypes.FeeLibraryType = FeeLibraryType.FeeTypeKey;
                        // The load outcome is merged before the check below, so a failed load is
                        // reported and skips the loop.
                        returnResult += FeeTypes.Load();
                        if (returnResult.IsSuccess && FeeTypes.Count > 0)
                        {
                            foreach (Welririx.CDR.Planning.IFeeType FeeType in FeeTypes)
                            {
                                // With an application type of Rezoning, the display name is
                                // CDR/Planning/Application Types/Rezoning.
                                string accessGroupDisplayName = string.Format("CDR/Planning/Application Types/{0}", FeeType.ApplicationType.ApplicationType);
                                // Each call gets the fee type's own FeeLibraryType and the edited
                                // library type, and its result is merged into the total.
                                returnResult += this.UpdateFeeTypeAccessGroup(accessGroupDisplayName, FeeType.FeeLibraryType, FeeLibraryType);
                                // Since the accumulated result is tested, the first failure ends
                                // the loop; earlier fee types stay updated and later ones are
                                // skipped.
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
                // Nothing done before the exception is reversed; the added result holds
                // FAILEDOperation, Error severity and the message.
                returnResult += new Result(this, ResultCodesApplet.FAILEDOperation, ResultSeverity.Error, exc.Message, exc);
            }
            // The caller receives one merged Result for the load and each update that was
            // attempted.
            return returnResult;
        }
        #endregion
    }
}
