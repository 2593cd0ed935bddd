/*
 * Adapts the shared fee library applet to projects and propagates fee library type renames to the
 * access groups of project fee types. InitView sets the project product family, product
 * information and access IDs before the base initialisation, so the base already has them. When
 * the code or description of a fee library type differs from its old version,
 * UpdateAssociatedAccessControl loads the project fee types tied to it. It calls the inherited
 * UpdateFeeTypeAccessGroup for each one, using a path built from the application type, and stops
 * at the first failure. Exceptions are shown to the user and returned as a failed Result.
 */
using System;

using Welririx.Core;
using Welririx.CDR.Project;
using Welririx.Resources.RateTable;

namespace Welririx.CDR
{
    /// <summary>
    /// A FeeLibraryApplet with settings for Project Products.
    /// </summary>
    [Serializable()]
    public class FeeLibraryProjectApplet : FeeLibraryApplet
    {
		/// <summary>
		/// Empty constructor for serialisation and remoting.
		/// </summary>
		public FeeLibraryProjectApplet() : base() {}

        /// <summary>
        /// Initialize the applet.
        /// </summary>
        /// <returns></returns>
        public override Result InitView()
        {
            // The base initialisation result is combined with this Success value through the
            // Result + operator.
            Welririx.Core.Result returnResult = Result.Success;

            //Setup Project information
            SetupProductSpecificAppletInformation();

            // Called after the product setup, so the project settings are in place before the base
            // initialises.
            returnResult += base.InitView();
            return returnResult;
        }

        /// <summary>
        /// Set Product specific information.
        /// </summary>
        protected void SetupProductSpecificAppletInformation()
        {
            //Setup Project information
            this.CdrProductFamily = CDRProductFamily.Project;

            //Setup Product specific items
            FeeLibraryProductInformation prodInfo = new FeeLibraryProductInformation();
            // Plain strings naming the project application and detail types, with no compile-time
            // check that the types exist.
            prodInfo.ApplicationBOMoniker = "Welririx.CDR.Project.ProjectApplication";
            prodInfo.ApplicationDetailBOMoniker = "Welririx.CDR.Project.ApplicationDetail";
            // Project is one of the two applets in these files, with Use, that enable job
            // estimation alongside inspection and review.
            prodInfo.HasInspection = true;
            prodInfo.HasReview = true;
            prodInfo.HasJobEstimation = true;
            // Project gets its own RateCodeType member, distinct from the other applets here.
            prodInfo.RateCodeType = RateCodeType.ProjectFees;
            this.CdrProductInformation = prodInfo;

            // Holds nine blocks of four IDs, each a group, add, update and delete; the project
            // values run consecutively from 35872 to 35907.
            FeeLibraryAccessControl AccessIDs = new FeeLibraryAccessControl();
            AccessIDs.FeeTypeGroup = 35872;
            AccessIDs.FeeTypeAdd = 35873;
            AccessIDs.FeeTypeUpdate = 35874;
            AccessIDs.FeeTypeDelete = 35875;

            AccessIDs.MinBalanceFormulaGroup = 35876;
            AccessIDs.MinBalanceFormulaAdd = 35877;
            AccessIDs.MinBalanceFormulaUpdate = 35878;
            AccessIDs.MinBalanceFormulaDelete = 35879;

            AccessIDs.QtyFormulaGroup = 35880;
            AccessIDs.QtyFormulaAdd = 35881;
            AccessIDs.QtyFormulaUpdate = 35882;
            AccessIDs.QtyFormulaDelete = 35883;

            AccessIDs.ValueFormulaGroup = 35884;
            AccessIDs.ValueFormulaAdd = 35885;
            AccessIDs.ValueFormulaUpdate = 35886;
            AccessIDs.ValueFormulaDelete = 35887;

            AccessIDs.ValueRateTableFormulaGroup = 35888;
            AccessIDs.ValueRateTableFormulaAdd = 35889;
            AccessIDs.ValueRateTableFormulaUpdate = 35890;
            AccessIDs.ValueRateTableFormulaDelete = 35891;

            AccessIDs.InspAtCostQtyFormulaGroup = 35892;
            AccessIDs.InspAtCostQtyFormulaAdd = 35893;
            AccessIDs.InspAtCostQtyFormulaUpdate = 35894;
            AccessIDs.InspAtCostQtyFormulaDelete = 35895;

            AccessIDs.InspAtCostValueFormulaGroup = 35896;
            AccessIDs.InspAtCostValueFormulaAdd = 35897;
            AccessIDs.InspAtCostValueFormulaUpdate = 35898;
            AccessIDs.InspAtCostValueFormulaDelete = 35899;

            AccessIDs.RevAtCostQtyFormulaGroup = 35900;
            AccessIDs.RevAtCostQtyFormulaAdd = 35901;
            AccessIDs.RevAtCostQtyFormulaUpdate = 35902;
            AccessIDs.RevAtCostQtyFormulaDelete = 35903;

            AccessIDs.RevAtCostValueFormulaGroup = 35904;
            AccessIDs.RevAtCostValueFormulaAdd = 35905;
            AccessIDs.RevAtCostValueFormulaUpdate = 35906;
            AccessIDs.RevAtCostValueFormulaDelete = 35907;

            // Assigned to the applet only when every ID has been filled in.
            this.AccessControlIDs = AccessIDs;

            // Each product applet in these files uses a different value for this key.
            this.FeeTypeSourceAccessGroupKey = 6152;
        }

        #region Cascading Updates

        /// <summary>
        /// Updates any Project Fee Types with the same fee code and description.
        /// </summary>
        /// <param name="OldFeeLibraryType"></param>
        /// <param name="FeeLibraryType"></param>
        protected override Welririx.Core.Result UpdateAssociatedAccessControl(IFeeType OldFeeLibraryType, IFeeType FeeLibraryType)
        {
            // Returned unchanged as Success when the code and description match, no collection is
            // created or none are found.
            Welririx.Core.Result returnResult = Result.Success;
            // The comparisons and the cast sit in the try, so a null code or description on the
            // old type is caught. CompareTo is case sensitive, so renaming fee to Fee triggers the
            // update.
            try
            {
                // Only update associated Fee Types if the description or fee code has updated changed.
                if ((OldFeeLibraryType.FeeCode.CompareTo(FeeLibraryType.FeeCode) != 0)
                    || (OldFeeLibraryType.FeeDescription.CompareTo(FeeLibraryType.FeeDescription) != 0))
                {
                    // Find Project Fee types that the Fee Library Type is applied to.
                    Welririx.CDR.Project.IFeeTypeCollection FeeTypes = (Welririx.CDR.Project.IFeeTypeCollection)NewComponent("Welririx.CDR.Project.FeeTypeCollection", CurrentUser);
                    // A null collection skips all updates and returns Success.
                    if (FeeTypes != null)
                    {
                        // The library type key is set first, so that it is in effect when Load
                        // runs.
                        FeeTypes.FeeLibraryType = FeeLibraryType.FeeTypeKey;
                        // Load's result is merged before the check, so a load failure both skips
                        // the loop and is returned.
                        returnResult += FeeTypes.Load();
                        if (returnResult.IsSuccess && FeeTypes.Count > 0)
                        {
                            foreach (Welririx.CDR.Project.IFeeType FeeType in FeeTypes)
                            {
                                // For the application type Commercial, the name produced is
                                // CDR/Project/Application Types/Commercial.
                                string accessGroupDisplayName = string.Format("CDR/Project/Application Types/{0}", FeeType.ApplicationType.ApplicationType);
                                // Sends the fee type's own FeeLibraryType and the edited library
                                // type to the inherited UpdateFeeTypeAccessGroup, and merges each
                                // result.
                                returnResult += this.UpdateFeeTypeAccessGroup(accessGroupDisplayName, FeeType.FeeLibraryType, FeeLibraryType);
                                // Tests the accumulated result, so the loop stops at the first
                                // failure; earlier fee types keep their changes and later ones are
                                // never reached.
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
                // Updates made before the exception stay in place; the added result carries
                // FAILEDOperation, Error severity and the exception message.
                returnResult += new Result(this, ResultCodesApplet.FAILEDOperation, ResultSeverity.Error, exc.Message, exc);
            }
            // Returns one merged Result for the load and every update that was attempted.
            return returnResult;
        }
        #endregion
    }
}
