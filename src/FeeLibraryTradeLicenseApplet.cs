/*
 * Tailors the shared fee library applet to trade licenses and updates the access groups of
 * dependent trade license fee types when a fee library type's code or description changes.
 * InitView assigns the trade license product family, product information and access control IDs,
 * then calls the base initialisation, which therefore runs with them set.
 * UpdateAssociatedAccessControl loads the trade license fee types that use the edited library
 * type. It calls the inherited UpdateFeeTypeAccessGroup for each one with a path built from the
 * license type, and halts at the first failure. Exceptions are shown in an error box and merged
 * into the result.
 */
using System;

using Welririx.Core;
using Welririx.CDR.TradeLicense;
using Welririx.Resources.RateTable;

namespace Welririx.CDR
{
    /// <summary>
    /// A FeeLibraryApplet with settings for Trade License Products.
    /// </summary>
    [Serializable()]
    public class FeeLibraryTradeLicenseApplet : FeeLibraryApplet
    {
		/// <summary>
		/// Empty constructor for serialisation and remoting.
		/// </summary>
		public FeeLibraryTradeLicenseApplet() : base() {}

        /// <summary>
        /// Initialize the applet.
        /// </summary>
        /// <returns></returns>
        public override Result InitView()
        {
            // The base result is added to this Success value, so a failed base initialisation is
            // returned.
            Welririx.Core.Result returnResult = Result.Success;

            //Setup Trade License information
            SetupProductSpecificAppletInformation();

            // Runs after the product setup, so the trade license values are on the applet before
            // the base initialises.
            returnResult += base.InitView();
            return returnResult;
        }

        /// <summary>
        /// Set Product specific information.
        /// </summary>
        protected void SetupProductSpecificAppletInformation()
        {
            //Setup Trade License information
            this.CdrProductFamily = CDRProductFamily.TradeLicense;

            //Setup Product specific items
            FeeLibraryProductInformation prodInfo = new FeeLibraryProductInformation();
            // String monikers for the trade license and its detail type; the compiler does not
            // verify that these names exist.
            prodInfo.ApplicationBOMoniker = "Welririx.CDR.TradeLicense.TradeLicense";
            prodInfo.ApplicationDetailBOMoniker = "Welririx.CDR.TradeLicense.LicenseDetail";
            // Inspection and review are on and job estimation is off here.
            prodInfo.HasInspection = true;
            prodInfo.HasReview = true;
            prodInfo.HasJobEstimation = false;
            // Trade licenses use their own RateCodeType member, unlike any other applet in these
            // files.
            prodInfo.RateCodeType = RateCodeType.TradeLicenseFees;
            this.CdrProductInformation = prodInfo;

            // Nine blocks of four IDs, each a group then add, update and delete. The first seven
            // blocks run consecutively from 35908 to 35935.
            FeeLibraryAccessControl AccessIDs = new FeeLibraryAccessControl();
            AccessIDs.FeeTypeGroup = 35908;
            AccessIDs.FeeTypeAdd = 35909;
            AccessIDs.FeeTypeUpdate = 35910;
            AccessIDs.FeeTypeDelete = 35911;

            AccessIDs.MinBalanceFormulaGroup = 35912;
            AccessIDs.MinBalanceFormulaAdd = 35913;
            AccessIDs.MinBalanceFormulaUpdate = 35914;
            AccessIDs.MinBalanceFormulaDelete = 35915;

            AccessIDs.QtyFormulaGroup = 35916;
            AccessIDs.QtyFormulaAdd = 35917;
            AccessIDs.QtyFormulaUpdate = 35918;
            AccessIDs.QtyFormulaDelete = 35919;

            AccessIDs.ValueFormulaGroup = 35920;
            AccessIDs.ValueFormulaAdd = 35921;
            AccessIDs.ValueFormulaUpdate = 35922;
            AccessIDs.ValueFormulaDelete = 35923;

            AccessIDs.ValueRateTableFormulaGroup = 35924;
            AccessIDs.ValueRateTableFormulaAdd = 35925;
            AccessIDs.ValueRateTableFormulaUpdate = 35926;
            AccessIDs.ValueRateTableFormulaDelete = 35927;

            AccessIDs.RevAtCostQtyFormulaGroup = 35928;
            AccessIDs.RevAtCostQtyFormulaAdd = 35929;
            AccessIDs.RevAtCostQtyFormulaUpdate = 35930;
            AccessIDs.RevAtCostQtyFormulaDelete = 35931;

            AccessIDs.RevAtCostValueFormulaGroup = 35932;
            AccessIDs.RevAtCostValueFormulaAdd = 35933;
            AccessIDs.RevAtCostValueFormulaUpdate = 35934;
            AccessIDs.RevAtCostValueFormulaDelete = 35935;

            // Both inspection at-cost blocks are set last and run consecutively from 37396 to
            // 37403.
            AccessIDs.InspAtCostQtyFormulaGroup = 37396;
            AccessIDs.InspAtCostQtyFormulaAdd = 37397;
            AccessIDs.InspAtCostQtyFormulaUpdate = 37398;
            AccessIDs.InspAtCostQtyFormulaDelete = 37399;

            AccessIDs.InspAtCostValueFormulaGroup = 37400;
            AccessIDs.InspAtCostValueFormulaAdd = 37401;
            AccessIDs.InspAtCostValueFormulaUpdate = 37402;
            AccessIDs.InspAtCostValueFormulaDelete = 37403;

            // The access control object is attached once all 36 IDs are set.
            this.AccessControlIDs = AccessIDs;

            // Each product applet in these files sets a distinct value for this key.
            this.FeeTypeSourceAccessGroupKey = 12355;
        }

        #region Cascading Updates

        /// <summary>
        /// Updates any Trade License Fee Types with the same fee code and description.
        /// </summary>
        /// <param name="OldFeeLibraryType"></param>
        /// <param name="FeeLibraryType"></param>
        protected override Welririx.Core.Result UpdateAssociatedAccessControl(IFeeType OldFeeLibraryType, IFeeType FeeLibraryType)
        {
            // Remains Success if nothing relevant changed, no collection is created or the load
            // finds no fee types.
            Welririx.Core.Result returnResult = Result.Success;
            // The comparisons and the cast are inside the try, so a null code or description on
            // the old type ends in the catch. CompareTo is case sensitive, so a case-only rename
            // still cascades.
            try
            {
                // Only update associated Fee Types if the description or fee code has updated changed.
                if ((OldFeeLibraryType.FeeCode.CompareTo(FeeLibraryType.FeeCode) != 0)
                    || (OldFeeLibraryType.FeeDescription.CompareTo(FeeLibraryType.FeeDescription) != 0))
                {
                    // Find Trade License fee types that the Fee Library Type is applied to.
                    Welririx.CDR.TradeLicense.IFeeTypeCollection FeeTypes = (Welririx.CDR.TradeLicense.IFeeTypeCollection)NewComponent("Welririx.CDR.TradeLicense.FeeTypeCollection", CurrentUser);
                    // With no collection, no access group is touched and Success is returned.
                    if (FeeTypes != null)
                    {
                        // The key is assigned before Load, so it applies when the collection
                        // loads.
                        FeeTypes.FeeLibraryType = FeeLibraryType.FeeTypeKey;
                        // Merging Load's result first means a load failure skips the loop and is
                        // returned.
                        returnResult += FeeTypes.Load();
                        if (returnResult.IsSuccess && FeeTypes.Count > 0)
                        {
                            foreach (Welririx.CDR.TradeLicense.IFeeType FeeType in FeeTypes)
                            {
                                // With a license type of Electrician, the path becomes CDR/Trade
                                // License/License Types/Electrician.
                                string accessGroupDisplayName = string.Format("CDR/Trade License/License Types/{0}", FeeType.LicenseType.LicenseType);
                                // Passes the fee type's own FeeLibraryType and the edited library
                                // type on, and adds each result to the total.
                                returnResult += this.UpdateFeeTypeAccessGroup(accessGroupDisplayName, FeeType.FeeLibraryType, FeeLibraryType);
                                // Because the running result is checked, the first failure ends
                                // the loop; prior updates remain and the rest are skipped.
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
                // Prior updates are not reverted here; the result gains FAILEDOperation with Error
                // severity and the message.
                returnResult += new Result(this, ResultCodesApplet.FAILEDOperation, ResultSeverity.Error, exc.Message, exc);
            }
            // The caller gets one merged Result for the load and every update that was attempted.
            return returnResult;
        }
        #endregion
    }
}
