using System;

using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Data;
using Welririx.Core.Usertype;
using Welririx.UI.Web.Factory;

using Welririx.CDR.Building;

namespace Welririx.CDR
{
    /// <summary>
    /// Building version of the fee library screen: it only supplies the product family, the
    /// business object monikers, the feature flags and the access control keys, and the base applet
    /// does the rest.
    /// </summary>
    public class FeeLibraryBuildingApplet : FeeLibraryApplet
    {
        public FeeLibraryBuildingApplet()
            : base()
        {
        }

        public override Welririx.Core.Result InitView()
        {
            Result retVal = Result.Success;

            // The product settings are filled in before base.InitView runs, so they are in place
            // whenever the base view setup reads them.
            SetupProductSpecificAppletInformation();

            retVal += base.InitView();

            return retVal;
        }

        protected void SetupProductSpecificAppletInformation()
        {
            //
            // PRODUCT SPECIFIC INFORMATION REQUIRED TO FUNCTION
            //
            // Set the current product family
            CdrProductFamily = CDRProductFamily.Building;

            // Product specific moniker and information
            FeeLibraryApplet.FeeLibraryProductInformation pdtInformation = new FeeLibraryApplet.FeeLibraryProductInformation();

            // BOMoniker of the Application object
            pdtInformation.ApplicationBOMoniker = "Welririx.CDR.Building.BuildingApplication";
            // BOMoniker of the Application Detail object
            pdtInformation.ApplicationDetailBOMoniker = "Welririx.CDR.Building.ApplicationDetail";

            // Some products do not have certain features, if this is so, set the following flags to false
            pdtInformation.HasInspection = true;
            // Each flag turns on a feature of the shared fee library screen; set it to false for a
            // product that lacks the feature.
            pdtInformation.HasReview = true;
            pdtInformation.HasJobEstimation = true;

            // The product specific rate code type
            pdtInformation.RateCodeType = Welririx.Resources.RateTable.RateCodeType.AppsCode;
            
            // Set the product specific information
            CdrProductInformation = pdtInformation;

            //
            // ACCESS CONTROL VALUES
            //

            // The access control moniker and information
            FeeLibraryApplet.FeeLibraryAccessControl accessControlIDs = new FeeLibraryApplet.FeeLibraryAccessControl();

            // Fee Library Type
            accessControlIDs.FeeTypeGroup = 35718;
            // Each formula kind has a group key and then Add, Update and Delete keys, each one
            // above the last; this block runs from 35718 to 35754, with 35719 left out.
            accessControlIDs.FeeTypeAdd = 35720;
            accessControlIDs.FeeTypeUpdate = 35721;
            accessControlIDs.FeeTypeDelete = 35722;

            // MinBalanceFormula
            accessControlIDs.MinBalanceFormulaGroup = 35723;
            accessControlIDs.MinBalanceFormulaAdd = 35724;
            accessControlIDs.MinBalanceFormulaUpdate = 35725;
            accessControlIDs.MinBalanceFormulaDelete = 35726;
    
            // Qty Formula
            accessControlIDs.QtyFormulaGroup = 35727;
            accessControlIDs.QtyFormulaAdd = 35728;
            accessControlIDs.QtyFormulaUpdate = 35729;
            accessControlIDs.QtyFormulaDelete = 35730;
    
            //Value Formula
            accessControlIDs.ValueFormulaGroup = 35731;
            accessControlIDs.ValueFormulaAdd = 35732;
            accessControlIDs.ValueFormulaUpdate = 35733;
            accessControlIDs.ValueFormulaDelete = 35734;
    
            //  At Cost Qty Formula
            accessControlIDs.InspAtCostQtyFormulaGroup = 35735;
            accessControlIDs.InspAtCostQtyFormulaAdd = 35736;
            accessControlIDs.InspAtCostQtyFormulaUpdate = 35737;
            accessControlIDs.InspAtCostQtyFormulaDelete = 35738;
    
            //  At Cost  Value Formula
            accessControlIDs.InspAtCostValueFormulaGroup = 35739;
            accessControlIDs.InspAtCostValueFormulaAdd = 35740;
            accessControlIDs.InspAtCostValueFormulaUpdate = 35741;
            accessControlIDs.InspAtCostValueFormulaDelete = 35742;
    
            // Rev At Cost Qty Formula
            accessControlIDs.RevAtCostQtyFormulaGroup = 35743;
            accessControlIDs.RevAtCostQtyFormulaAdd = 35744;
            accessControlIDs.RevAtCostQtyFormulaUpdate = 35745;
            accessControlIDs.RevAtCostQtyFormulaDelete = 35746;
    
            // Rev At Cost Value Formula
            accessControlIDs.RevAtCostValueFormulaGroup = 35747;
            accessControlIDs.RevAtCostValueFormulaAdd = 35748;
            accessControlIDs.RevAtCostValueFormulaUpdate = 35749;
            accessControlIDs.RevAtCostValueFormulaDelete = 35750;
    
            // ValueRateTableFormula 
            accessControlIDs.ValueRateTableFormulaGroup = 35751;
            accessControlIDs.ValueRateTableFormulaAdd = 35752;
            accessControlIDs.ValueRateTableFormulaUpdate = 35753;    
            accessControlIDs.ValueRateTableFormulaDelete = 35754;

            // Set the product specific information
            AccessControlIDs = accessControlIDs;

            //
            // SECURITY GROUP
            //
            // The key of the security group where the source will exist
            FeeTypeSourceAccessGroupKey = 6150; // APPS_CODE GROUP
        }

        protected override Result UpdateAssociatedAccessControl(IFeeType OldFeeLibraryType, IFeeType FeeLibraryType)
        {
            Result retVal = Result.Success;
            
            try
            {
                // Access groups only need renaming when the code or description changes; any other
                // edit leaves them as they are. CompareTo throws if the old code or description is
                // null, and the catch below reports that.
                if ((OldFeeLibraryType.FeeCode.CompareTo(FeeLibraryType.FeeCode) != 0) || (OldFeeLibraryType.FeeDescription.CompareTo(FeeLibraryType.FeeDescription) != 0))
                {
                    // fee types have changed
                    Welririx.CDR.Building.IFeeTypeCollection feetypes = (Welririx.CDR.Building.IFeeTypeCollection)NewComponent("Welririx.CDR.Building.FeeTypeCollection", base.CurrentUser);
                    if (feetypes != null)
                    {
                        feetypes.FeeLibraryType = FeeLibraryType.FeeTypeKey;

                        // load the fee types of this fee library type
                        retVal += feetypes.Load();

                        // if fee types were loaded, update the access groups
                        if (retVal.IsSuccess && feetypes.Count > 0)
                        {
                            foreach (Welririx.CDR.Building.IFeeType feetype in feetypes)
                            {
                                // Each application type has its own access group path, for example
                                // "CDR/Building/Application Types/NEW".
                                string accessGrpName = String.Format("CDR/Building/Application Types/{0}", feetype.ApplicationType.ApplicationType);
                                retVal += UpdateFeeTypeAccessGroup(accessGrpName, feetype.FeeLibraryType, FeeLibraryType);

                                // Stops at the first failure. Groups already updated remain
                                // changed, because nothing here rolls them back.
                                if (retVal.HasFailed)
                                {
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception goes to an error box and is added to retVal, so the caller sees
                // the failure.
                base.OpenErrorBox(ex);
                retVal += new Result(this, ResultCodesApplet.FAILEDOperation, ResultSeverity.Error, ex.Message, ex);
            }

            return retVal;
        }
    }
}
