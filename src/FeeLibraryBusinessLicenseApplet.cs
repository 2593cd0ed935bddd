/*
 * Sets up the shared fee library applet for business licenses and keeps the related access groups
 * in step when a fee library type is renamed. InitView first fills in the product family, a
 * FeeLibraryProductInformation and a FeeLibraryAccessControl, then hands over to the base
 * initialisation, so the base runs with these values already in place. When a fee library type's
 * code or description changes, UpdateAssociatedAccessControl loads the business license fee types
 * linked to it. It then calls the inherited UpdateFeeTypeAccessGroup once for each of them, using
 * a path built from the license type. Failures are merged into the returned Result rather than
 * thrown.
 */
using System;

using Welririx.Core;
using Welririx.CDR.BusinessLicense;
using Welririx.Resources.RateTable;

namespace Welririx.CDR
{
    /// <summary>
    /// A FeeLibraryApplet with settings for Business License Products.
    /// </summary>
    [Serializable()]
    public class FeeLibraryBusinessLicenseApplet : FeeLibraryApplet
    {
		/// <summary>
		/// Empty constructor for serialisation and remoting.
		/// </summary>
		public FeeLibraryBusinessLicenseApplet() : base() {}

        /// <summary>
        /// Initialize the applet.
        /// </summary>
        /// <returns></returns>
        public override Result InitView()
        {
            // Starts from Result.Success, and the base result is merged in with the Result type's
            // + operator, so a failing base initialisation shows up in what is returned.
            Welririx.Core.Result returnResult = Result.Success;

            //Setup Business License information
            SetupProductSpecificAppletInformation();

            // Runs only after SetupProductSpecificAppletInformation, so the product family,
            // product information and access IDs are already assigned when the base initialisation
            // executes.
            returnResult += base.InitView();
            return returnResult;
        }

        /// <summary>
        /// Set Product specific information.
        /// </summary>
        protected void SetupProductSpecificAppletInformation()
        {
            //Setup Business License information
            this.CdrProductFamily = CDRProductFamily.BusinessLicense;

            //Setup Product specific items
            FeeLibraryProductInformation prodInfo = new FeeLibraryProductInformation();
            // Both monikers are plain strings, so nothing at compile time checks that the named
            // application and detail types exist.
            prodInfo.ApplicationBOMoniker = "Welririx.CDR.BusinessLicense.LicenseApplication";
            prodInfo.ApplicationDetailBOMoniker = "Welririx.CDR.BusinessLicense.LicenseDetail";
            // Inspection and review are turned on here and job estimation is off; among these
            // applets only Project and Use turn job estimation on.
            prodInfo.HasInspection = true;
            prodInfo.HasReview = true;
            prodInfo.HasJobEstimation = false;
            // Each applet in these files picks a different RateCodeType member here.
            prodInfo.RateCodeType = RateCodeType.OccupationalLicenseFees;
            this.CdrProductInformation = prodInfo;

            // Filled as nine blocks of four: a group ID, then add, update and delete. For business
            // licenses all 36 values run consecutively from 35765 to 35800.
            FeeLibraryAccessControl AccessIDs = new FeeLibraryAccessControl();
            AccessIDs.FeeTypeGroup = 35765;
            AccessIDs.FeeTypeAdd = 35766;
            AccessIDs.FeeTypeUpdate = 35767;
            AccessIDs.FeeTypeDelete = 35768;

            AccessIDs.MinBalanceFormulaGroup = 35769;
            AccessIDs.MinBalanceFormulaAdd = 35770;
            AccessIDs.MinBalanceFormulaUpdate = 35771;
            AccessIDs.MinBalanceFormulaDelete = 35772;

            AccessIDs.QtyFormulaGroup = 35773;
            AccessIDs.QtyFormulaAdd = 35774;
            AccessIDs.QtyFormulaUpdate = 35775;
            AccessIDs.QtyFormulaDelete = 35776;

            AccessIDs.ValueFormulaGroup = 35777;
            AccessIDs.ValueFormulaAdd = 35778;
            AccessIDs.ValueFormulaUpdate = 35779;
            AccessIDs.ValueFormulaDelete = 35780;

            AccessIDs.ValueRateTableFormulaGroup = 35781;
            AccessIDs.ValueRateTableFormulaAdd = 35782;
            AccessIDs.ValueRateTableFormulaUpdate = 35783;
            AccessIDs.ValueRateTableFormulaDelete = 35784;

            AccessIDs.InspAtCostQtyFormulaGroup = 35785;
            AccessIDs.InspAtCostQtyFormulaAdd = 35786;
            AccessIDs.InspAtCostQtyFormulaUpdate = 35787;
            AccessIDs.InspAtCostQtyFormulaDelete = 35788;

            AccessIDs.InspAtCostValueFormulaGroup = 35789;
            AccessIDs.InspAtCostValueFormulaAdd = 35790;
            AccessIDs.InspAtCostValueFormulaUpdate = 35791;
            AccessIDs.InspAtCostValueFormulaDelete = 35792;

            AccessIDs.RevAtCostQtyFormulaGroup = 35793;
            AccessIDs.RevAtCostQtyFormulaAdd = 35794;
            AccessIDs.RevAtCostQtyFormulaUpdate = 35795;
            AccessIDs.RevAtCostQtyFormulaDelete = 35796;

            AccessIDs.RevAtCostValueFormulaGroup = 35797;
            AccessIDs.RevAtCostValueFormulaAdd = 35798;
            AccessIDs.RevAtCostValueFormulaUpdate = 35799;
            AccessIDs.RevAtCostValueFormulaDelete = 35800;

            // The access control object is assigned to the applet only after every ID has been
            // set.
            this.AccessControlIDs = AccessIDs;

            // Each product applet in these files sets a different value for this key.
            this.FeeTypeSourceAccessGroupKey = 12351;
        }

        #region Cascading Updates

        /// <summary>
        /// Updates any Business License Fee Types with the same fee code and description.
        /// </summary>
        /// <param name="OldFeeLibraryType"></param>
        /// <param name="FeeLibraryType"></param>
        protected override Welririx.Core.Result UpdateAssociatedAccessControl(IFeeType OldFeeLibraryType, IFeeType FeeLibraryType)
        {
            // Stays Success when neither field changed, when NewComponent returns null or when no
            // fee types are found, because nothing else is merged in on those paths.
            Welririx.Core.Result returnResult = Result.Success;
            // The CompareTo calls and the cast sit inside the try, so a null FeeCode or
            // FeeDescription on the old type ends in the catch as a NullReferenceException.
            // CompareTo is case sensitive, so changing a code from abc to ABC counts as a change.
            try
            {
                // Only update associated Fee Types if the description or fee code has updated changed.
                if ((OldFeeLibraryType.FeeCode.CompareTo(FeeLibraryType.FeeCode) != 0)
                    || (OldFeeLibraryType.FeeDescription.CompareTo(FeeLibraryType.FeeDescription) != 0))
                {
                    // Find Business License fee types that the Fee Library Type is applied to.
                    Welririx.CDR.BusinessLicense.IFeeTypeCollection FeeTypes = (Welririx.CDR.BusinessLicense.IFeeTypeCollection)NewComponent("Welririx.CDR.BusinessLicense.FeeTypeCollection", CurrentUser);
                    // If the component is null, the update is skipped and Success is returned.
                    if (FeeTypes != null)
                    {
                        // The key is set before Load, so it is in effect when the collection
                        // loads.
                        FeeTypes.FeeLibraryType = FeeLibraryType.FeeTypeKey;
                        returnResult += FeeTypes.Load();
                        // Load's result is merged first; if Load failed, the loop is skipped and
                        // that failure is returned.
                        if (returnResult.IsSuccess && FeeTypes.Count > 0)
                        {
                            foreach (Welririx.CDR.BusinessLicense.IFeeType FeeType in FeeTypes)
                            {
                                // For a fee type whose license type is Retail, the name becomes
                                // CDR/Business License/Application Types/Retail.
                                string accessGroupDisplayName = string.Format("CDR/Business License/Application Types/{0}", FeeType.LicenseType.LicenseType);
                                // Passes the fee type's own FeeLibraryType together with the
                                // edited fee library type, and merges each result into the running
                                // total.
                                returnResult += this.UpdateFeeTypeAccessGroup(accessGroupDisplayName, FeeType.FeeLibraryType, FeeLibraryType);
                                // HasFailed reads the accumulated result, so the first failing
                                // update stops the loop. Fee types already handled keep their
                                // updates, and the remaining ones are not visited.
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
                // Updates completed before the exception are not rolled back here; the result
                // carries FAILEDOperation with Error severity and the exception message.
                returnResult += new Result(this, ResultCodesApplet.FAILEDOperation, ResultSeverity.Error, exc.Message, exc);
            }
            // The caller gets one merged Result covering Load and every update that was attempted.
            return returnResult;
        }
        #endregion
    }
}
