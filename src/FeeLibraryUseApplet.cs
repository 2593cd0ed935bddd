/*
 * Configures the shared fee library applet for use applications and carries fee library type
 * renames through to the access groups of the use fee types that reference it. InitView sets the
 * use product family, product information and access control IDs, then runs the base
 * initialisation, so the base already has these values. UpdateAssociatedAccessControl acts only
 * when the code or description changed, and loads the use fee types linked to the edited library
 * type. For each of them it calls the inherited UpdateFeeTypeAccessGroup under a path built from
 * the application type. Errors stop the loop or surface as a failed Result after an error box.
 */
using System;

using Welririx.Core;
using Welririx.CDR.Use;
using Welririx.Resources.RateTable;

namespace Welririx.CDR
{
    /// <summary>
    /// A FeeLibraryApplet with settings for Use Products.
    /// </summary>
    [Serializable()]
    public class FeeLibraryUseApplet : FeeLibraryApplet
    {
		/// <summary>
		/// Empty constructor for serialisation and remoting.
		/// </summary>
		public FeeLibraryUseApplet() : base() {}

        /// <summary>
        /// Initialize the applet.
        /// </summary>
        /// <returns></returns>
        public override Result InitView()
        {
            // Combines the base initialisation result with this Success value and returns the
            // merged outcome.
            Welririx.Core.Result returnResult = Result.Success;

            //Setup using information
            SetupProductSpecificAppletInformation();

            // Called after the product setup, so the use settings are already assigned when the
            // base initialises.
            returnResult += base.InitView();
            return returnResult;
        }

        /// <summary>
        /// Set Product specific information.
        /// </summary>
        protected void SetupProductSpecificAppletInformation()
        {
            //Setup using information
            this.CdrProductFamily = CDRProductFamily.Use;

            //Setup Product specific items
            FeeLibraryProductInformation prodInfo = new FeeLibraryProductInformation();
            // Both monikers are string literals naming the use application and detail types, with
            // no compile-time check.
            prodInfo.ApplicationBOMoniker = "Welririx.CDR.Use.UseApplication";
            prodInfo.ApplicationDetailBOMoniker = "Welririx.CDR.Use.ApplicationDetail";
            // Use, like Project, enables job estimation along with inspection and review.
            prodInfo.HasInspection = true;
            prodInfo.HasReview = true;
            prodInfo.HasJobEstimation = true;
            // The use member of RateCodeType, different from the one every other applet here
            // picks.
            prodInfo.RateCodeType = RateCodeType.UseFees;
            this.CdrProductInformation = prodInfo;

            // Holds nine blocks of four IDs, each a group followed by add, update and delete; all
            // run consecutively from 35936 to 35971.
            FeeLibraryAccessControl AccessIDs = new FeeLibraryAccessControl();
            AccessIDs.FeeTypeGroup = 35936;
            AccessIDs.FeeTypeAdd = 35937;
            AccessIDs.FeeTypeUpdate = 35938;
            AccessIDs.FeeTypeDelete = 35939;

            AccessIDs.MinBalanceFormulaGroup = 35940;
            AccessIDs.MinBalanceFormulaAdd = 35941;
            AccessIDs.MinBalanceFormulaUpdate = 35942;
            AccessIDs.MinBalanceFormulaDelete = 35943;

            AccessIDs.QtyFormulaGroup = 35944;
            AccessIDs.QtyFormulaAdd = 35945;
            AccessIDs.QtyFormulaUpdate = 35946;
            AccessIDs.QtyFormulaDelete = 35947;

            AccessIDs.ValueFormulaGroup = 35948;
            AccessIDs.ValueFormulaAdd = 35949;
            AccessIDs.ValueFormulaUpdate = 35950;
            AccessIDs.ValueFormulaDelete = 35951;

            AccessIDs.ValueRateTableFormulaGroup = 35952;
            AccessIDs.ValueRateTableFormulaAdd = 35953;
            AccessIDs.ValueRateTableFormulaUpdate = 35954;
            AccessIDs.ValueRateTableFormulaDelete = 35955;

            AccessIDs.InspAtCostQtyFormulaGroup = 35956;
            AccessIDs.InspAtCostQtyFormulaAdd = 35957;
            AccessIDs.InspAtCostQtyFormulaUpdate = 35958;
            AccessIDs.InspAtCostQtyFormulaDelete = 35959;

            AccessIDs.InspAtCostValueFormulaGroup = 35960;
            AccessIDs.InspAtCostValueFormulaAdd = 35961;
            AccessIDs.InspAtCostValueFormulaUpdate = 35962;
            AccessIDs.InspAtCostValueFormulaDelete = 35963;

            AccessIDs.RevAtCostQtyFormulaGroup = 35964;
            AccessIDs.RevAtCostQtyFormulaAdd = 35965;
            AccessIDs.RevAtCostQtyFormulaUpdate = 35966;
            AccessIDs.RevAtCostQtyFormulaDelete = 35967;

            AccessIDs.RevAtCostValueFormulaGroup = 35968;
            AccessIDs.RevAtCostValueFormulaAdd = 35969;
            AccessIDs.RevAtCostValueFormulaUpdate = 35970;
            AccessIDs.RevAtCostValueFormulaDelete = 35971;

            // Attached to the applet after the last ID is set.
            this.AccessControlIDs = AccessIDs;

            // Each product applet in these files assigns its own value to this key.
            this.FeeTypeSourceAccessGroupKey = 12357;
        }

        #region Cascading Updates

        /// <summary>
        /// Updates any Use Fee Types with the same fee code and description.
        /// </summary>
        /// <param name="OldFeeLibraryType"></param>
        /// <param name="FeeLibraryType"></param>
        protected override Welririx.Core.Result UpdateAssociatedAccessControl(IFeeType OldFeeLibraryType, IFeeType FeeLibraryType)
        {
            // Stays Success when the code and description are unchanged, no collection is created
            // or nothing is loaded.
            Welririx.Core.Result returnResult = Result.Success;
            // The comparisons and the cast run inside the try, so a null code or description on
            // the old type is caught rather than thrown. CompareTo is case sensitive, so a change
            // in letter case counts.
            try
            {
                // Only update associated Fee Types if the description or fee code has updated changed.
                if ((OldFeeLibraryType.FeeCode.CompareTo(FeeLibraryType.FeeCode) != 0)
                    || (OldFeeLibraryType.FeeDescription.CompareTo(FeeLibraryType.FeeDescription) != 0))
                {
                    // Find Use fee types that the Fee Library Type is applied to.
                    Welririx.CDR.Use.IFeeTypeCollection FeeTypes = (Welririx.CDR.Use.IFeeTypeCollection)NewComponent("Welririx.CDR.Use.FeeTypeCollection", CurrentUser);
                    // If no collection is created, nothing is updated and Success is returned.
                    if (FeeTypes != null)
                    {
                        // Set before Load so the library type key is in effect while the
                        // collection loads.
                        FeeTypes.FeeLibraryType = FeeLibraryType.FeeTypeKey;
                        // Load's outcome is merged first, so a failed load skips the loop and is
                        // reported.
                        returnResult += FeeTypes.Load();
                        if (returnResult.IsSuccess && FeeTypes.Count > 0)
                        {
                            foreach (Welririx.CDR.Use.IFeeType FeeType in FeeTypes)
                            {
                                // For the application type Vendor, the name becomes
                                // CDR/Use/Application Types/Vendor.
                                string accessGroupDisplayName = string.Format("CDR/Use/Application Types/{0}", FeeType.ApplicationType.ApplicationType);
                                // Gives the inherited UpdateFeeTypeAccessGroup the fee type's own
                                // FeeLibraryType and the edited library type, and merges each
                                // result.
                                returnResult += this.UpdateFeeTypeAccessGroup(accessGroupDisplayName, FeeType.FeeLibraryType, FeeLibraryType);
                                // The accumulated result is tested, so the first failure stops the
                                // loop; fee types already handled keep their updates and the rest
                                // are skipped.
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
                // Nothing done before the exception is undone; the added result has
                // FAILEDOperation, Error severity and the message.
                returnResult += new Result(this, ResultCodesApplet.FAILEDOperation, ResultSeverity.Error, exc.Message, exc);
            }
            // Returns one merged Result for the load and each update that was attempted.
            return returnResult;
        }
        #endregion
    }
}
