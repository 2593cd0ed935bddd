/*
 * Maintains a library of fee types and their dated versions in a web applet that shows them in a
 * tree grouped by fee class, with at-cost fees split into inspection and review sub-nodes. Node
 * IDs carry the class and the fee type key as string prefixes, and helpers parse them back to pick
 * grids, edit pages and keys. The current fee type, the current version and a fee type collection
 * are shared through CompList, and session values are kept in applet state. A tree view mode and a
 * version edit mode decide how OnSave and OnSaveFeeTypeVersion store data. Popups report back
 * through callbacks that read a per-instance session entry.
 */
using System;
using System.Collections;
using System.Data;
using System.IO;

using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Data;
using Welririx.Resources.RateTable;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;

namespace Welririx.CDR
{
    /// <summary>
    /// Applet whose public handlers are reached by name: the command IDs built in
    /// AddRootNodeContextMenu and AddFeeTypeNodeContextMenu, and the name passed to CloseModalView,
    /// must match public method names here, so renaming a public handler breaks those links.
    /// </summary>
    public class FeeLibraryApplet : VisualApplet
    {
        #region Members

        //Nav Bar Button IDs
        private const string NAV_BAR_ID = "nbFeeLibrary";
        /// <summary>
        /// Save and Cancel are always switched together by EnableNavBarButtons, while Edit has its
        /// own flag that is also gated by the FeeTypeUpdate access ID.
        /// </summary>
        private const string EDIT_BUTTON_ID = "btnEdit";
        private const string SAVE_BUTTON_ID = "btnSave";
        private const string CANCEL_BUTTON_ID = "btnCancel";

        //Stored State Value Keys
        private const string STATE_VALUE_ID_CDR_PRODUCT_FAMILY = "CDRProductFamily";
        /// <summary>
        /// Keys for values kept in applet state between requests; every key here is cleared again
        /// in CleanUpStateSettings, so a new key needs a matching ClearStateValue call there.
        /// </summary>
        private const string STATE_VALUE_ID_PRODUCT_FAMILY_INFORMATION = "ProductFamilyInfo";
        private const string STATE_VALUE_ID_ACCESS_CONTROL = "AcessControlIDs";
        /// <summary>
        /// Holds "Add", "Update", "View" or "DeleteFeeType"; OnSave, OnCancelEdit and
        /// OnSaveFeeTypeVersion branch on it with CompareTo, so it must be set before those
        /// handlers run.
        /// </summary>
        private const string STATE_VALUE_ID_TREE_VIEW_MODE = "TreeViewMode";
        /// <summary>
        /// Holds "Add" or "Update" while the version edit dialog is open, and is set to an empty
        /// string once OnSaveFeeTypeVersion closes the dialog.
        /// </summary>
        private const string STATE_VALUE_ID_FEE_TYPE_VER_EDIT_MODE = "FeeTypeVersionEditMode";
        /// <summary>
        /// Name of the page currently shown; InitialLoad uses it to choose between building the
        /// tree and initialising the version edit controls.
        /// </summary>
        private const string STATE_VALUE_ID_CURRENT_PAGE = "CurrentPage";
        /// <summary>
        /// Counter for temporary version keys while a new fee type is unsaved; SwapFeeTypeEditPage
        /// resets it to 1 and OnSaveFeeTypeVersion pre-increments it.
        /// </summary>
        private const string STATE_VALUE_ID_TEMP_FEE_TYPE_VER_KEY = "TempFeeTypeVersionKey";
        /// <summary>
        /// DataTable of linked monikers, created empty in SetDefaultValues and refilled by
        /// LoadLinkedMonikerDataTable each time IsMonikerValid needs it.
        /// </summary>
        private const string STATE_VALUE_ID_MONIKER_DATATABLE = "MonikerDataTable";
        /// <summary>
        /// These two keys remember the class and at-cost usage of the grid last shown by
        /// SetFeeTypesGridSettings, so the grid's add action creates a fee type of the same kind.
        /// </summary>
        private const string STATE_VALUE_ID_FEETYPESGRID_FEECLASS = "FeeTypesGridFeeClass";
        private const string STATE_VALUE_ID_FEETYPESGRID_ATCOSTUSEDFOR = "FeeTypesGridAtCostUsedFor";
        /// <summary>
        /// Node ID remembered by OnSelectFeeTypeTreeNode; OnSave uses it to replace the tree node
        /// when a fee type's code or description changes.
        /// </summary>
        private const string STATE_VALUE_ID_SELECTED_NODE_ID = "SelectedTreeNodeID";
        /// <summary>
        /// Read as an int by FeeTypeSourceAccessGroupKey, whose getter unboxes and therefore throws
        /// if nothing was saved under this key.
        /// </summary>
        private const string STATE_VALUE_ID_FEE_TYPE_SOURCE_ACCESS_GROUP_KEY = "FeeTypeSourceAccessGroupKey";

        //Tree Control ID
        private const string TREE_CONTROL_ID = "trFeeLibraryTree";

        //Tree Detail Info UCC ID
        private const string TREE_NODE_DETAIL_UCC_ID = "uccDetailInfo";

        //Tree Node IDs
        private const string TREE_NODE_ID_PREFIX_ROOT = "ROOT@@";
        private const string TREE_NODE_ID_ADDL_DEPOSIT = "AdditionalDeposit";
        private const string TREE_NODE_ID_AT_COST = "AtCost";
        private const string TREE_NODE_ID_AT_COST_INSP = "AtCostInspection";
        private const string TREE_NODE_ID_AT_COST_REVIEW = "AtCostReview";
        private const string TREE_NODE_ID_INITIAL_DEPOSIT = "InitialDeposit";
        private const string TREE_NODE_ID_STANDARD = "Standard";

        private const string TREE_NODE_ID_PREFIX_FEE_TYPE_ADDL_DEPOSIT = "FTAD@@";
        private const string TREE_NODE_ID_PREFIX_FEE_TYPE_AT_COST = "FTAC@@";
        private const string TREE_NODE_ID_PREFIX_FEE_TYPE_AT_COST_INSP = "FTACI@@";
        private const string TREE_NODE_ID_PREFIX_FEE_TYPE_AT_COST_REVIEW = "FTACR@@";
        private const string TREE_NODE_ID_PREFIX_FEE_TYPE_INITIAL_DEPOSIT = "FTID@@";
        private const string TREE_NODE_ID_PREFIX_FEE_TYPE_STANDARD = "FTSTD@@";

        //Business Object Moniker
        private const string MONIKER_FEE_TYPE_COLLECTION = "Welririx.CDR.FeeTypeCollection";
        private const string MONIKER_FEE_TYPE = "Welririx.CDR.FeeType";
        private const string MONIKER_FEE_TYPE_VERSION = "Welririx.CDR.FeeTypeVersion";

        //Component List ID Constants
        private const string COMP_LIST_ID_FEE_TYPE_COLLECTION = "FeeTypes";
        private const string COMP_LIST_ID_FEE_TYPE = "FeeType";
        private const string COMP_LIST_ID_FEE_TYPE_VERSION = "FeeTypeVersion";

        //String Resource Constants
        private const string STRING_RES_ID_ADDL_DEPOSIT_TREE_NODE_TITLE = "AdditionalDepositTreeNodeTitle";
        private const string STRING_RES_ID_AT_COST_TREE_NODE_TITLE = "AtCostTreeNodeTitle";
        private const string STRING_RES_ID_INITIAL_DEPOSIT_TREE_NODE_TITLE = "InitialDepositTreeNodeTitle";
        private const string STRING_RES_ID_STANDARD_TREE_NODE_TITLE = "StandardTreeNodeTitle";
        private const string STRING_RES_ID_ADDL_DEPOSIT_FEE_TYPES_GRID_TITLE = "AdditionalDepositFeesGridTitle";
        private const string STRING_RES_ID_AT_COST_FEE_TYPES_GRID_TITLE = "AtCostFeesGridTitle";
        private const string STRING_RES_ID_INITIAL_DEPOSIT_FEE_TYPES_GRID_TITLE = "InitialDepositFeesGridTitle";
        private const string STRING_RES_ID_STANDARD_FEE_TYPES_GRID_TITLE = "StandardFeesGridTitle";
        private const string STRING_RES_ID_CREATE_FEE_TYPE_CONTEXT_MENU_TITLE = "CreateFeeTypeContextMenuTitle";
        private const string STRING_RES_ID_UPDATE_FEE_TYPE_CONTEXT_MENU_TITLE = "UpdateFeeTypeContextMenuTitle";
        private const string STRING_RES_ID_DELETE_FEE_TYPE_CONTEXT_MENU_TITLE = "DeleteFeeTypeContextMenuTitle";
        /// <summary>
        /// Text of the Yes/No prompt raised by OnSelectDeleteFeeType before anything is deleted.
        /// </summary>
        private const string STRING_RES_ID_DELETE_FEE_TYPE_CONFIRM_PROMPT_MSG = "DeleteFeeTypeConfirmPromptMsg";
        private const string STRING_RES_ID_VERSION_DATE_PROPERTY_POPUP_TITLE = "VersionDatePropertyPopupTitle";
        private const string STRING_RES_ID_VERSION_EDIT_DIALOG_TITLE = "VersionEditDialogTitle";
        private const string STRING_RES_ID_DUPLICATE_VERSION_MSG = "DuplicateVersionMsg";
        private const string STRING_RES_ID_AT_COST_INSP_TREE_NODE_TITLE = "AtCostInspectionTreeNodeTitle";
        private const string STRING_RES_ID_AT_COST_INSP_FEE_TYPES_GRID_TITLE = "AtCostInspectionFeesGridTitle";
        private const string STRING_RES_ID_AT_COST_REVIEW_TREE_NODE_TITLE = "AtCostReviewTreeNodeTitle";
        private const string STRING_RES_ID_AT_COST_REVIEW_FEE_TYPES_GRID_TITLE = "AtCostReviewFeesGridTitle";
        /// <summary>
        /// Shown by OnSave when another fee type in the same product family already has the same
        /// code and description.
        /// </summary>
        private const string STRING_RES_ID_DUPLICATE_FEE_TYPE_MSG = "DuplicateFeeTypeMsg";
        private const string STRING_RES_ID_NO_VALID_MONIKER_MSG = "NoValidMonikerMsg";
        private const string STRING_RES_ID_FORMULA_POPUP_DIALOG_TITLE = "FormulaPopupDialogTitle";
        /// <summary>
        /// Text of the Yes/No prompt raised in OnSelectTreeNode when another node is picked while a
        /// fee type is being added or edited.
        /// </summary>
        private const string STRING_CANCEL_ADD_EDIT_FEE_TYPE_MSG = "CancelAddOrEditFeeType";

        //Miscellaneous Declarations
        private const string CONTROL_ID_EDITBOX_PAYORDER = "ebPayOrder";

        public int _FeeTypeSourceGroupKey;

        #endregion

        #region Constructor/Destructor
        /// <summary>
        /// Does no setup itself; state and components are prepared by the InitView,
        /// SetDefaultValues and InitialLoad overrides.
        /// </summary>
        public FeeLibraryApplet() : base()
        {
        }
        #endregion

        #region Public Instance Property
        /// <summary>
        /// Controls whether changes are ignored and whether the tree node changes will be cancelled.
        /// Without this the OnSelectTreeNode, event Ignore_Changes will also be run if this propertyis not false
        /// </summary>
        public bool OnSaveEditMode
        {
            // A value never saved reads as false, so the flag can be tested before any handler has
            // set it.
            get
            {
                // The null test must come first because unboxing a null state value to bool
                // throws.
                if ((this.GetStateValue("OnSaveEditMode") != null) && (bool)this.GetStateValue("OnSaveEditMode") == true)
                {
                    return true;
                }
                return false;
            }
            set
            {
                // Stored in applet state under the literal key "OnSaveEditMode", which
                // CleanUpStateSettings clears under the same literal.
                this.SaveStateValue("OnSaveEditMode", value);
            }
        }
        #endregion

        #region Protected Instance Property
        /// <summary>
        /// Full URL of the tree page; InitView hands it to SetViewPage.
        /// </summary>
        protected override string PageUrl { get { return Path.Combine(PagePath, "FeeApplet/FeeLibraryApplet/FeeLibraryTreePage.aspx"); } }
        /// <summary>
        /// Session key for remembering which control opened a popup; it includes the instance ID,
        /// so two instances of this applet in one session use separate entries.
        /// </summary>
        protected string SessionPopupSource { get { return VContext.InstanceId + "_SOURCE"; } }
        /// <summary>
        /// Product family of the library, used by every collection load, duplicate check and event
        /// lookup; the cast assumes it was saved in state before these handlers run.
        /// </summary>
        protected CDRProductFamily CdrProductFamily
        {
            get { return (CDRProductFamily)GetStateValue(STATE_VALUE_ID_CDR_PRODUCT_FAMILY); }
            set { SaveStateValue(STATE_VALUE_ID_CDR_PRODUCT_FAMILY, value); }
        }
        /// <summary>
        /// Access IDs read from state as a struct copy, so changing one ID means assigning a whole
        /// new struct through the setter.
        /// </summary>
        protected FeeLibraryAccessControl AccessControlIDs
        {
            get { return (FeeLibraryAccessControl)this.GetStateValue(STATE_VALUE_ID_ACCESS_CONTROL); }
            set { SaveStateValue(STATE_VALUE_ID_ACCESS_CONTROL, value); }
        }
        /// <summary>
        /// Product settings; the shortcut properties below each read this same state entry again
        /// and throw if it was never saved.
        /// </summary>
        protected FeeLibraryProductInformation CdrProductInformation
        {
            get { return (FeeLibraryProductInformation)this.GetStateValue(STATE_VALUE_ID_PRODUCT_FAMILY_INFORMATION); }
            set { SaveStateValue(STATE_VALUE_ID_PRODUCT_FAMILY_INFORMATION, value); }
        }
        /// <summary>
        /// Moniker of the application business object; its last dotted segment becomes the business
        /// object name of new formula events in OnSaveFeeTypeVersion, and IsMonikerValid accepts it
        /// directly.
        /// </summary>
        protected string ApplicationBOMoniker
        {
            get { return ((FeeLibraryProductInformation)this.GetStateValue(STATE_VALUE_ID_PRODUCT_FAMILY_INFORMATION)).ApplicationBOMoniker; }
        }
        protected string ApplicationDetailBOMoniker
        {
            get { return ((FeeLibraryProductInformation)this.GetStateValue(STATE_VALUE_ID_PRODUCT_FAMILY_INFORMATION)).ApplicationDetailBOMoniker; }
        }
        /// <summary>
        /// Decides whether AddAtCostFeeTypeSubNodes adds the inspection sub-node; HasReview below
        /// does the same for the review sub-node.
        /// </summary>
        protected bool HasInspection
        {
            get { return ((FeeLibraryProductInformation)this.GetStateValue(STATE_VALUE_ID_PRODUCT_FAMILY_INFORMATION)).HasInspection; }
        }
        protected bool HasReview
        {
            get { return ((FeeLibraryProductInformation)this.GetStateValue(STATE_VALUE_ID_PRODUCT_FAMILY_INFORMATION)).HasReview; }
        }
        /// <summary>
        /// When false, OnSelectFeeTypeTreeNode clears UseInJobEstimation on the loaded fee type and
        /// SwapFeeTypeEditPage hides the job estimation check box.
        /// </summary>
        protected bool HasJobEstimation
        {
            get { return ((FeeLibraryProductInformation)this.GetStateValue(STATE_VALUE_ID_PRODUCT_FAMILY_INFORMATION)).HasJobEstimation; }
        }

        /// <summary>
        /// Source group key that UpdateFeeTypeAccessGroup passes on when it creates a new access
        /// group.
        /// </summary>
        protected int FeeTypeSourceAccessGroupKey
        {
            get { return (int)this.GetStateValue(STATE_VALUE_ID_FEE_TYPE_SOURCE_ACCESS_GROUP_KEY); }
            set { SaveStateValue(STATE_VALUE_ID_FEE_TYPE_SOURCE_ACCESS_GROUP_KEY, value); }
        }
        #endregion

        #region Protected Structure
        /// <summary>
        /// Access IDs for fee type actions and for each formula kind; they gate context menu
        /// entries, the Edit button and grid add, and are passed to the formula popup as add,
        /// update and delete rights.
        /// </summary>
        public struct FeeLibraryAccessControl
        {
            public int FeeTypeGroup;
            public int FeeTypeAdd;
            public int FeeTypeUpdate;
            public int FeeTypeDelete;
            public int QtyFormulaGroup;
            public int QtyFormulaAdd;
            public int QtyFormulaUpdate;
            public int QtyFormulaDelete;
            public int ValueFormulaGroup;
            public int ValueFormulaAdd;
            public int ValueFormulaUpdate;
            public int ValueFormulaDelete;
            public int ValueRateTableFormulaGroup;
            public int ValueRateTableFormulaAdd;
            public int ValueRateTableFormulaUpdate;
            public int ValueRateTableFormulaDelete;
            public int MinBalanceFormulaGroup;
            public int MinBalanceFormulaAdd;
            public int MinBalanceFormulaUpdate;
            public int MinBalanceFormulaDelete;
            public int InspAtCostQtyFormulaGroup;
            public int InspAtCostQtyFormulaAdd;
            public int InspAtCostQtyFormulaUpdate;
            public int InspAtCostQtyFormulaDelete;
            public int InspAtCostValueFormulaGroup;
            public int InspAtCostValueFormulaAdd;
            public int InspAtCostValueFormulaUpdate;
            public int InspAtCostValueFormulaDelete;
            public int RevAtCostQtyFormulaGroup;
            public int RevAtCostQtyFormulaAdd;
            public int RevAtCostQtyFormulaUpdate;
            public int RevAtCostQtyFormulaDelete;
            public int RevAtCostValueFormulaGroup;
            public int RevAtCostValueFormulaAdd;
            public int RevAtCostValueFormulaUpdate;
            public int RevAtCostValueFormulaDelete;
        }

        /// <summary>
        /// Per-product settings: the two monikers feed the moniker popup and the linked-moniker
        /// table, the flags shape the tree and edit pages, and RateCodeType is passed to the rate
        /// code popup.
        /// </summary>
        public struct FeeLibraryProductInformation
        {
            public string ApplicationBOMoniker;
            public string ApplicationDetailBOMoniker;
            public bool HasJobEstimation;
            public bool HasInspection;
            public bool HasReview;
            public RateCodeType RateCodeType;
        }

        /// <summary>
        /// Result codes this applet uses when it builds its own error results.
        /// </summary>
        public struct ResultCodesApplet
        {
            public const long NULLComponent = 0;
            public const long NOTreeState = 1;
            public const long FAILEDLoad = 2;
            public const long NOTFOUNDData = 3;
            public const long FAILEDOperation = 4;
            public const long NOTFOUNDControl = 5;
        }
        #endregion

        #region Protected Function for Sub Classes
        /// <summary>
        /// Hook run inside the update transaction of OnSave, after the stored copy of the fee type
        /// has been reloaded and before feeType.Update; a failing result makes OnSave skip the
        /// update and roll back. The base version does nothing and succeeds.
        /// </summary>
        protected virtual Result UpdateAssociatedAccessControl(IFeeType OldFeeLibraryType, IFeeType FeeLibraryType)
        {
            Result result = Result.Success;

            return result;
        }

        /// <summary>
        /// Keeps the access item of a fee type in step with its code and description. Paths take
        /// the form "{path}/Fee/{code - desc}/{code - desc}", so code "BLD" and description
        /// "Building" under "App" give "App/Fee/BLD - Building/BLD - Building". If only the old
        /// path exists the item is renamed; if neither exists a new group is created under
        /// "App/Fee"; if the new path already exists nothing changes.
        /// </summary>
        protected Result UpdateFeeTypeAccessGroup(string ApplicationAccessPath, IFeeType OldFeeType, IFeeType NewFeeType)
        {
            Result result = Result.Success;
            // Collects the results of the access lookups; only the returned IDs steer the branches
            // below, and tempResult is not added to the returned result.
            Result tempResult = Result.Success;

            try
            {
                //update access control
                if (null != OldFeeType && null != NewFeeType)
                {
                    int oldAccessID = 0;
                    int newAccessID = 0;

                    string oldStrAccessPath = string.Format("{0} - {1}", OldFeeType.FeeCode, OldFeeType.FeeDescription);
                    string newStrAccessPath = string.Format("{0} - {1}", NewFeeType.FeeCode, NewFeeType.FeeDescription);

                    string oldPath = string.Format("{0}/Fee/{1}/{2}", ApplicationAccessPath, oldStrAccessPath, oldStrAccessPath);
                    oldAccessID = base.CurrentUser.GetAccessId(oldPath, ref tempResult);

                    string newPath = string.Format("{0}/Fee/{1}/{2}", ApplicationAccessPath, newStrAccessPath, newStrAccessPath);
                    newAccessID = base.CurrentUser.GetAccessId(newPath, ref tempResult);

                    if (oldAccessID > 0 && newAccessID == 0)
                    {
                        result += UpdateTypeAccessGroup(oldAccessID, newStrAccessPath);
                    }
                    else if (oldAccessID == 0 && newAccessID == 0)
                    {
                        // Parent group of all fee access groups; a key of 0 means it was not
                        // found, and then no group is created.
                        string feeGroupPath = string.Format("{0}/Fee", ApplicationAccessPath);
                        int feeAccessGroupKey = base.CurrentUser.GetGroupId(feeGroupPath, ref tempResult);

                        if (feeAccessGroupKey > 0)
                        {
                            // The new group is linked to the source group key kept in state; if
                            // that value was never saved, the unboxing throws and is caught below.
                            result += AddTypeAccessGroup(feeAccessGroupKey, this.FeeTypeSourceAccessGroupKey, newStrAccessPath);
                        }
                    }
                }
            }
            catch (Exception err)
            {
                // Exceptions are shown to the user rather than returned, so callers get whatever
                // result was accumulated before the failure.
                OpenErrorBox(err);
            }
            return result;
        }
        #endregion

        #region Public Function

        /// <summary>
        /// The current page is reset to the tree page before the view is set, so the following
        /// InitialLoad builds the tree.
        /// </summary>
        public override Result InitView()
        {
            Result result = Result.Success;

            //Set View Page
            SaveStateValue(STATE_VALUE_ID_CURRENT_PAGE, "FeeLibraryTreePage.aspx");
            result += SetViewPage(PageUrl);

            return result;
        }
        #endregion

        #region Protected Function
        /// <summary>
        /// Runs only after the base load succeeds and branches on the page saved in state: the tree
        /// page gets its root nodes, and the version edit page, opened as a modal by
        /// OnCreateFeeTypeVersion or OnUpdateFeeTypeVersion, gets its controls initialised. Any
        /// other page name does nothing here.
        /// </summary>
        protected override Result InitialLoad()
        {
            Result result = Result.Success;

            //Run the inherited InitialLoad()
            result += base.InitialLoad();
            if (result.IsSuccess)
            {
                string currentPage = (string)GetStateValue(STATE_VALUE_ID_CURRENT_PAGE);
                if (currentPage.CompareTo("FeeLibraryTreePage.aspx") == 0)
                {
                    //Add ROOT(s)
                    result += AddRootNodes();
                }
                else if (currentPage.CompareTo("FeeLibraryFeeTypeVersionEditPage.aspx") == 0)
                {
                    result += InitializeFeeTypeVersionEditPage();
                }
            }
            return result;
        }

        /// <summary>
        /// Creates the three shared business components and the empty linked-moniker table that
        /// later handlers expect; a component that cannot be created is simply left out of
        /// CompList.
        /// </summary>
        protected override Result SetDefaultValues()
        {
            Result result = Result.Success;

            //Run the inherited SetDefaultValues()
            result += base.SetDefaultValues();
            if (result.IsSuccess)
            {
                //Set Page Validation Mode
                base.PageValidationMode = PageValidationMode.Display;

                //Add FeeTypes Component for Moniker Welririx.CDR.FeeTypeCollection to CompList
                IFeeTypeCollection feeTypes = (IFeeTypeCollection)(NewComponent(MONIKER_FEE_TYPE_COLLECTION, CurrentUser));
                if (feeTypes != null)
                    CompList.Add((Welririx.Core.Business.IComponent)feeTypes, COMP_LIST_ID_FEE_TYPE_COLLECTION);

                //Add FeeType Component for Moniker Welririx.CDR.FeeType to CompList
                IFeeType feeType = (IFeeType)(NewComponent(MONIKER_FEE_TYPE, CurrentUser));
                if (feeType != null)
                    CompList.Add(feeType, COMP_LIST_ID_FEE_TYPE);

                //Add FeeTypeVersion Component for Moniker Welririx.CDR.FeeTypeVersion to CompList
                IFeeTypeVersion feeTypeVersion = (IFeeTypeVersion)(NewComponent(MONIKER_FEE_TYPE_VERSION, CurrentUser));
                if (feeType != null)
                    CompList.Add(feeTypeVersion, COMP_LIST_ID_FEE_TYPE_VERSION);

                //Add the Moniker DataTable to sate
                DataTable monikerDT = new DataTable();
                monikerDT.Columns.Add("GdColTableKey");
                monikerDT.Columns.Add("GdColFamilyKey");
                monikerDT.Columns.Add("GdColMoniker");
                monikerDT.Columns.Add("GdColPAgency");
                monikerDT.Columns.Add("GdColAgency");
                monikerDT.Columns.Add("GdColPLink");
                monikerDT.Columns.Add("GdColCLink");

                SaveStateValue(STATE_VALUE_ID_MONIKER_DATATABLE, monikerDT);
            }
            return result;
        }

        /// <summary>
        /// Forwards to the base overload with fixed module and applet names.
        /// </summary>
        protected override Result GetAgencyPageExtension(CmdSwapContentBase cmd, out AgencyPageExtensionColl coll, out string linkedControlName)
        {
            return GetAgencyPageExtension(cmd, "CDR", "FeeLibraryApplet", out coll, out linkedControlName);
        }

        /// <summary>
        /// Looks up page extensions for the page saved in state; with no page saved, the collection
        /// stays null and a success result is returned.
        /// </summary>
        protected override Result GetAgencyPageExtension(out AgencyPageExtensionColl coll, out string linkedPageName)
        {
            Result result = Result.Success;

            coll = null;
            linkedPageName = GetStateValue<string>(STATE_VALUE_ID_CURRENT_PAGE);
            if (linkedPageName != null)
            {
                result = ServerApplication.GetPageExtensionCollection(
                    "CDR", "FeeLibraryApplet", linkedPageName, ref coll);
            }
            return result;
        }

        /// <summary>
        /// Removes every state value this applet saves, including the literal "OnSaveEditMode" key,
        /// before the base clean-up runs.
        /// </summary>
        protected override void CleanUpStateSettings()
        {
            this.ClearStateValue(STATE_VALUE_ID_CDR_PRODUCT_FAMILY);
            this.ClearStateValue(STATE_VALUE_ID_ACCESS_CONTROL);
            this.ClearStateValue(STATE_VALUE_ID_PRODUCT_FAMILY_INFORMATION);
            this.ClearStateValue(STATE_VALUE_ID_TREE_VIEW_MODE);
            this.ClearStateValue(STATE_VALUE_ID_FEE_TYPE_VER_EDIT_MODE);
            this.ClearStateValue(STATE_VALUE_ID_CURRENT_PAGE);
            this.ClearStateValue(STATE_VALUE_ID_TEMP_FEE_TYPE_VER_KEY);
            this.ClearStateValue(STATE_VALUE_ID_MONIKER_DATATABLE);
            this.ClearStateValue(STATE_VALUE_ID_FEETYPESGRID_ATCOSTUSEDFOR);
            this.ClearStateValue(STATE_VALUE_ID_FEETYPESGRID_FEECLASS);
            this.ClearStateValue(STATE_VALUE_ID_SELECTED_NODE_ID);
            this.ClearStateValue(STATE_VALUE_ID_FEE_TYPE_SOURCE_ACCESS_GROUP_KEY);
            this.ClearStateValue("OnSaveEditMode");

            base.CleanUpStateSettings();
        }

        /// <summary>
        /// Starts adding a fee type of the given class: Add mode is set, the shared fee type
        /// component is reset, the editable page for the class is swapped in, and edit mode is
        /// turned on so tree clicks prompt before leaving. SwapFeeTypeEditPage resets the version
        /// key counter to 1, so versions added next get temporary keys 2, 3 and so on.
        /// </summary>
        public void OnSelectCreateFeeType(ApplicationFeeType feeClass, FeeTypeUsedFor atCostUsedFor)
        {
            Result result = Result.Success;

            this.SaveStateValue(STATE_VALUE_ID_TREE_VIEW_MODE, "Add");
            IFeeType feeType = (IFeeType)CompList.GetByID(COMP_LIST_ID_FEE_TYPE);
            if (feeType != null)
            {
                // Clearing first drops every value of the fee type viewed before, since the same
                // component instance is reused for each fee type.
                feeType.Clear();
                feeType.FeeClass = feeClass;
                feeType.PaymentMethodFlag = 63;
                feeType.CDRProductFamily = this.CdrProductFamily;
                // Only at-cost fee types get a usage; for other classes the cleared value stays.
                if (feeClass == ApplicationFeeType.AtCost)
                {
                    feeType.AtCostUsedFor = atCostUsedFor;
                }
            }

            result += SwapFeeTypeEditPage(feeClass, true);

            EnableNavBarButtons(false, true);

            this.OnSaveEditMode = true;
        }

        public void OnSelectCreateFeeTypeAdditionalDeposit()
        {
            OnSelectCreateFeeType(ApplicationFeeType.AdditionalDeposit, FeeTypeUsedFor.None);
        }

        public void OnSelectCreateFeeTypeAtCostInspection()
        {
            OnSelectCreateFeeType(ApplicationFeeType.AtCost, FeeTypeUsedFor.Inspection);
        }

        public void OnSelectCreateFeeTypeAtCostReview()
        {
            OnSelectCreateFeeType(ApplicationFeeType.AtCost, FeeTypeUsedFor.Review);
        }

        public void OnSelectCreateFeeTypeInitialDeposit()
        {
            OnSelectCreateFeeType(ApplicationFeeType.InitialDeposit, FeeTypeUsedFor.None);
        }

        public void OnSelectCreateFeeTypeStandard()
        {
            OnSelectCreateFeeType(ApplicationFeeType.Standard, FeeTypeUsedFor.None);
        }

        /// <summary>
        /// Used from the fee types grid; class and usage come from the state saved by
        /// SetFeeTypesGridSettings when a root node was last selected, and the unboxing throws if
        /// none was saved.
        /// </summary>
        public void OnSelectCreateFeeTypeFromGrid()
        {
            OnSelectCreateFeeType((ApplicationFeeType)GetStateValue(STATE_VALUE_ID_FEETYPESGRID_FEECLASS),
                (FeeTypeUsedFor)GetStateValue(STATE_VALUE_ID_FEETYPESGRID_ATCOSTUSEDFOR));
        }

        /// <summary>
        /// Switches the detail page into editing: fields on, Edit off, Save and Cancel on. The
        /// result is never set to failure here, so both steps always run.
        /// </summary>
        public Result InfoEditButtonClicked()
        {
            Result result = Result.Success;

            if (result.IsSuccess)
            {
                EnableFeeTypeEditFields(true);
            }
            if (result.IsSuccess)
            {
                EnableNavBarButtons(false, true);
            }
            this.OnSaveEditMode = true; // used in Ignore_Changes (in .aspx) so that <enter> keys pressed in the edit boxes wont trigger events
            return result;
        }

        /// <summary>
        /// Undoes an add or edit. In Add mode the mode is dropped and the detail area blanked; in
        /// Update mode the fee type is reloaded from storage by its key, which discards unsaved
        /// edits, and the fields are locked again. Any other mode, such as "View", only clears the
        /// edit flag.
        /// </summary>
        public void OnCancelEdit()
        {
            string treeMode = (string)GetStateValue(STATE_VALUE_ID_TREE_VIEW_MODE);
            if (treeMode.CompareTo("Add") == 0)
            {
                this.ClearStateValue(STATE_VALUE_ID_TREE_VIEW_MODE);

                EnableNavBarButtons(false, false);
                CmdSwapView swapView;
                SwapView(TREE_NODE_DETAIL_UCC_ID,
                    Path.Combine(PagePath, "FeeApplet/FeeLibraryApplet/FeeLibraryBlankPage.ascx"), out swapView);
            }
            else if (treeMode.CompareTo("Update") == 0)
            {
                IFeeType feeType = (IFeeType)CompList.GetByID(COMP_LIST_ID_FEE_TYPE);
                if (feeType != null)
                {
                    // The key is kept aside because Clear wipes it and LoadByKey needs it.
                    int feeTypeKey = feeType.FeeTypeKey;
                    feeType.Clear();
                    feeType.FeeTypeKey = feeTypeKey;
                    feeType.LoadByKey();
                }

                EnableFeeTypeEditFields(false);

                EnableNavBarButtons(true, false);

                // Budget number child applets that have a bind are told to reload their budget
                // from the bound property of the reloaded fee type, so they show the stored value.
                foreach (VisualDelegate childApplet in ChildDelegates)
                {
                    if (childApplet.AppletID.IndexOf("Welririx.Resources.BudgetNumberControlApplet") > -1
                        && childApplet.Bind != null && childApplet.Bind.Length > 0)
                    {
                        CallChildApplet(childApplet, "LoadBudget",
                            Converter.CastToInt(GetComponentProperty(childApplet.Bind)));
                    }
                }
            }
            this.OnSaveEditMode = false; // used in Ignore_Changes (in .aspx) so that <enter> keys pressed in the edit boxes wont trigger events
        }

        /// <summary>
        /// Saves the current fee type after child applet validation, where a warning also blocks
        /// the save. In Add mode the fee type is inserted together with its in-memory versions and
        /// the class root node is refreshed; in Update mode it is updated in a transaction with the
        /// access control hook, and its tree node is replaced if the code or description changed.
        /// </summary>
        public Result OnSave()
        {
            Result result = Result.Success;

            //Validate
            result = ValidateChildApplets();
            if (result.IsSuccess && result.Severity != ResultSeverity.Warning)
            {
                IFeeType feeType = (IFeeType)CompList.GetByID(COMP_LIST_ID_FEE_TYPE);
                try
                {
                    if (feeType != null)
                    {
                        //Set Up Initial Deposit Fee Type
                        if (feeType.FeeClass == ApplicationFeeType.AdditionalDeposit
                            || feeType.FeeClass == ApplicationFeeType.AtCost)
                        {
                            // At-cost and additional deposit fee types point to an initial deposit
                            // fee type entered by code and description; when both boxes are empty
                            // the link falls back to key 1.
                            feeType.InitialDepositFee.Clear();
                            feeType.InitialDepositFee.FeeTypeKey = 1;
                            feeType.InitialDepositFee.FeeCode = (string)GetControlValContaining("ebInitDepFeeTypeCode");
                            feeType.InitialDepositFee.FeeDescription = (string)GetControlValContaining("ebInitDepFeeTypeDesc");
                            // Either a code or a description is enough to look the initial deposit
                            // fee type up within the current product family.
                            if (feeType.InitialDepositFee.FeeCode.Length > 0
                                || feeType.InitialDepositFee.FeeDescription.Length > 0)
                            {
                                feeType.InitialDepositFee.CDRProductFamily = this.CdrProductFamily;
                                feeType.InitialDepositFee.LoadByID();
                            }
                            else
                            {
                                feeType.InitialDepositFee.FeeTypeKey = 1; //NULL KEY
                                feeType.InitialDepositFee.LoadByKey(); //null fee type
                            }
                        }

                        // The initial deposit link above is refreshed before this branch, so it
                        // applies in both Add and Update mode.
                        string mode = (string)GetStateValue(STATE_VALUE_ID_TREE_VIEW_MODE);
                        if (mode.CompareTo("Add") == 0)
                        {
                            //Process Version Child Components
                            foreach (IFeeTypeVersion feeTypeVersion in feeType.FeeTypeVersions)
                            {
                                // Keys below 1000 are the temporary keys handed out by
                                // OnSaveFeeTypeVersion while the fee type was unsaved, e.g. 2, 3
                                // and 4 for three versions; they are reset to 0 before the
                                // recursive Add. Keys of 1000 and above are left as they are.
                                if (feeTypeVersion.FeeTypeVersionKey < 1000)
                                {
                                    feeTypeVersion.FeeTypeVersionKey = 0;
                                }
                            }

                            //Validate Moniker/PropertyCombo
                            bool isMonikerValid = AreMonikerPropertyValid(feeType.VersionDateMoniker, feeType.VersionDateBind);
                            // AreMonikerPropertyValid sets its own validation messages, and
                            // short-circuit evaluation means ValidatePageControls runs only when
                            // the moniker check passes.
                            if (isMonikerValid && ValidatePageControls())
                            {
                                Result tempResult = Result.Success;
                                //Check for duplicate Key
                                IFeeType tempFeeType = (IFeeType)NewComponent(MONIKER_FEE_TYPE, CurrentUser);
                                if (tempFeeType != null)
                                {
                                    tempFeeType.CDRProductFamily = this.CdrProductFamily;
                                    tempFeeType.FeeCode = feeType.FeeCode;
                                    tempFeeType.FeeDescription = feeType.FeeDescription;
                                    tempResult = tempFeeType.LoadByID();
                                    // A match is a success without the no-data flag; a lookup that
                                    // returns an error also falls through to the add branch.
                                    if (tempResult.IsSuccess && !tempResult.IsNoDataFound)
                                    {
                                        string message = LoadLocalString(STRING_RES_ID_DUPLICATE_FEE_TYPE_MSG, typeof(FeeLibraryApplet));
                                        OpenMessageBox(message, CmdShowMessageBox.MessageBoxType.Error);
                                    }
                                    else
                                    {
                                        // Turned on before Add because in Add mode the versions
                                        // exist only in the fee type's in-memory collection.
                                        feeType.ProcessCollectionsRecursively = true;
                                        result += feeType.Add();
                                        if (result.IsSuccess)
                                        {
                                            string parentNodeID = "";
                                            // Chooses which root node to refresh; an at-cost fee
                                            // type with no usage leaves the ID empty, which
                                            // AddFeeTypeNodes maps to an invalid class and
                                            // ignores.
                                            switch (feeType.FeeClass)
                                            {
                                                case ApplicationFeeType.AdditionalDeposit:
                                                    parentNodeID = string.Format("{0}{1}", TREE_NODE_ID_PREFIX_ROOT, TREE_NODE_ID_ADDL_DEPOSIT);
                                                    break;
                                                case ApplicationFeeType.AtCost:
                                                    if (feeType.AtCostUsedFor == FeeTypeUsedFor.Inspection)
                                                    {
                                                        parentNodeID = string.Format("{0}{1}", TREE_NODE_ID_PREFIX_ROOT, TREE_NODE_ID_AT_COST_INSP);
                                                    }
                                                    else if (feeType.AtCostUsedFor == FeeTypeUsedFor.Review)
                                                    {
                                                        parentNodeID = string.Format("{0}{1}", TREE_NODE_ID_PREFIX_ROOT, TREE_NODE_ID_AT_COST_REVIEW);
                                                    }
                                                    break;
                                                case ApplicationFeeType.InitialDeposit:
                                                    parentNodeID = string.Format("{0}{1}", TREE_NODE_ID_PREFIX_ROOT, TREE_NODE_ID_INITIAL_DEPOSIT);
                                                    break;
                                                case ApplicationFeeType.Standard:
                                                    parentNodeID = string.Format("{0}{1}", TREE_NODE_ID_PREFIX_ROOT, TREE_NODE_ID_STANDARD);
                                                    break;
                                                default:
                                                    break;
                                            }

                                            // Reloads all children of the parent node so the new
                                            // fee type appears there with its context menu.
                                            result += AddFeeTypeNodes(parentNodeID);

                                            // After a successful add the fee type exists in
                                            // storage, so a later Save must take the update path.
                                            this.SaveStateValue(STATE_VALUE_ID_TREE_VIEW_MODE, "Update");

                                            EnableNavBarButtons(true, false);

                                            EnableFeeTypeEditFields(false);
                                        }
                                    }
                                }
                                else
                                {
                                    result += new Result(this, ResultCodesApplet.FAILEDOperation, ResultSeverity.Error, "Unable to create a new FeeType business object in OnSave().");
                                }
                            }
                        }
                        else if (mode.CompareTo("Update") == 0)
                        {
                            // Set when the code or description changed, because the tree node text
                            // is "code - description" and must then be replaced.
                            bool updatedVersionInfo = false;
                            //Validate Moniker/PropertyCombo
                            bool isMonikerValid = AreMonikerPropertyValid(feeType.VersionDateMoniker, feeType.VersionDateBind);
                            if (isMonikerValid && ValidatePageControls())
                            {
                                //Check for duplicate Key
                                IFeeType tempFeeType = (IFeeType)NewComponent(MONIKER_FEE_TYPE, CurrentUser);
                                if (tempFeeType != null)
                                {
                                    tempFeeType.CDRProductFamily = this.CdrProductFamily;
                                    tempFeeType.FeeCode = feeType.FeeCode;
                                    tempFeeType.FeeDescription = feeType.FeeDescription;
                                    Result tempResult = tempFeeType.LoadByID();
                                    // In Update mode a match is only a duplicate when it is a
                                    // different fee type; finding the record being edited is
                                    // allowed.
                                    if (tempResult.IsSuccess && !tempResult.IsNoDataFound
                                        && tempFeeType.FeeTypeKey != feeType.FeeTypeKey)
                                    {
                                        string message = LoadLocalString(STRING_RES_ID_DUPLICATE_FEE_TYPE_MSG, typeof(FeeLibraryApplet));
                                        OpenMessageBox(message, CmdShowMessageBox.MessageBoxType.Error);
                                    }
                                    else
                                    {
                                        // The lookup component is reused to load the stored copy
                                        // by key, giving the values before this edit for the
                                        // comparison and for the access control hook.
                                        IFeeType oldFeeType = tempFeeType;
                                        oldFeeType.Clear();
                                        oldFeeType.FeeTypeKey = feeType.FeeTypeKey;
                                        oldFeeType.LoadByKey();

                                        if (oldFeeType.FeeCode.CompareTo(feeType.FeeCode) != 0
                                            || oldFeeType.FeeDescription.CompareTo(feeType.FeeDescription) != 0)
                                        {
                                            updatedVersionInfo = true;
                                        }

                                        // Access control changes and the fee type update share one
                                        // named transaction, committed only when both succeed and
                                        // rolled back otherwise. If the transaction cannot be
                                        // started, neither step runs.
                                        result += feeType.BeginTransaction("FeeLibraryAppletUpdate");
                                        if (result.IsSuccess)
                                        {
                                            if (result.IsSuccess)
                                            {
                                                result += UpdateAssociatedAccessControl(oldFeeType, feeType);
                                            }
                                            if (result.IsSuccess)
                                            {
                                                result += feeType.Update();
                                            }
                                            if (result.IsSuccess)
                                            {
                                                result += feeType.CommitTransaction("FeeLibraryAppletUpdate");
                                            }
                                            else
                                            {
                                                result += feeType.RollBackTransaction("FeeLibraryAppletUpdate");
                                            }
                                        }

                                        if (result.IsSuccess)
                                        {
                                            if (updatedVersionInfo)
                                            {
                                                // An empty parent ID is enough because the replace
                                                // command targets the selected node ID; the new node
                                                // gets the same ID as before, since it is built from
                                                // the same class prefix and key.
                                                string parentNodeID = "";
                                                string selectedNodeID = (string)GetStateValue(STATE_VALUE_ID_SELECTED_NODE_ID);
                                                if (null != selectedNodeID)
                                                {
                                                    TreeNodeWeb newNode;
                                                    SetupFeeTypeNode(feeType, parentNodeID, out newNode);

                                                    // The context menu is attached again to the node ID
                                                    // after the replace command, so Update and Delete
                                                    // stay available.
                                                    Page.AddCommand(new CmdTreeReplaceNode(TREE_CONTROL_ID, selectedNodeID, newNode));
                                                    AddFeeTypeNodeContextMenu(newNode.NodeId);
                                                }
                                            }
                                        }
                                        if (result.IsSuccess)
                                        {
                                            EnableNavBarButtons(true, false);
                                            EnableFeeTypeEditFields(false);
                                        }
                                    }
                                }
                                else
                                {
                                    result += new Result(this, ResultCodesApplet.FAILEDOperation, ResultSeverity.Error, "Unable to create a new FeeType business object in OnSave().");
                                }
                            }
                        }
                    }
                }
                catch (Exception err)
                {
                    // Any exception is shown in an error box and also returned as a failed result,
                    // which keeps the applet from being marked clean.
                    OpenErrorBox(err);
                    result += new Result(this, ResultCodesApplet.FAILEDOperation, ResultSeverity.Error, err.Message, err);
                }

                // A successful result marks the applet clean and ends edit mode, so tree clicks no
                // longer prompt.
                if (result.IsSuccess)
                {
                    this.IsClean = true;
                    this.OnSaveEditMode = false;
                }
            }
            return result;
        }

        /// <summary>
        /// Context menu handler for Update: it sets Update mode, loads the fee type of the tree's
        /// action node, and then enables editing as the Edit button would.
        /// </summary>
        public void OnSelectUpdateFeeType()
        {
            Result result = Result.Success; ;
            string nodeID = NullDefault.StringDefault;
            this.SaveStateValue(STATE_VALUE_ID_TREE_VIEW_MODE, "Update");
            result += GetSelectedNode(out nodeID);
            if (result.IsSuccess)
            {
                OnSelectFeeTypeTreeNode(nodeID);
            }
            if (result.IsSuccess)
            {
                result += InfoEditButtonClicked();
            }
        }

        /// <summary>
        /// Only records the mode and asks for confirmation with No as the default button; the
        /// delete itself runs in the callback.
        /// </summary>
        public void OnSelectDeleteFeeType()
        {
            this.SaveStateValue(STATE_VALUE_ID_TREE_VIEW_MODE, "DeleteFeeType");
            string deletePromptMsg = LoadLocalString(STRING_RES_ID_DELETE_FEE_TYPE_CONFIRM_PROMPT_MSG, typeof(FeeLibraryApplet));
            OpenMessageBox(deletePromptMsg, CmdShowMessageBox.MessageBoxType.YesNo,
               new EventDelegate(OnDeleteFeeTypeConfirmPrompt), CmdShowMessageBox.MessageBoxButton.No);
        }

        /// <summary>
        /// Callback of the prompt from OnSelectDeleteFeeType; DeleteFeeType reads the node to
        /// delete from the tree state again instead of taking it as an argument.
        /// </summary>
        public Result OnDeleteFeeTypeConfirmPrompt(params object[] obj)
        {
            Result result = Result.Success; ;
            // The reply must be exactly "Yes" to delete; any other value leaves the fee type
            // untouched.
            if (obj.Length > 0 && obj[0].ToString().Equals("Yes"))
            {
                result += DeleteFeeType();
            }
            return result;
        }

        /// <summary>
        /// Opens the version edit page as an 800 by 515 modal for a new version. A new version
        /// component is registered under the version ID, and the current page and version edit mode
        /// are saved first so the modal page's InitialLoad sets it up in Add mode.
        /// </summary>
        public Result OnCreateFeeTypeVersion()
        {
            Result result = Result.Success; ;

            try
            {
                IFeeTypeVersion feeTypeVersion = (IFeeTypeVersion)ServerApplication.NewComponent(MONIKER_FEE_TYPE_VERSION, null, CurrentUser);
                if (feeTypeVersion != null)
                {
                    CompList.Add(feeTypeVersion, COMP_LIST_ID_FEE_TYPE_VERSION);
                    this.SaveStateValue(STATE_VALUE_ID_CURRENT_PAGE, "FeeLibraryFeeTypeVersionEditPage.aspx");
                    this.SaveStateValue(STATE_VALUE_ID_FEE_TYPE_VER_EDIT_MODE, "Add");
                    string title = LoadLocalString(STRING_RES_ID_VERSION_EDIT_DIALOG_TITLE, typeof(FeeLibraryApplet));
                    // The modal's result overwrites the running result rather than being added to
                    // it.
                    result = OpenModalWindow(PagePath + "/FeeApplet/FeeLibraryApplet/FeeLibraryFeeTypeVersionEditPage.aspx", 800, 515, title);
                }
                else
                {
                    result += new Result(this, ResultCodesApplet.FAILEDOperation, ResultSeverity.Error, "Unable to create a new FeeTypeVersion business object in OnSaveFeeTypeVersion().");
                }
            }
            catch (Exception err)
            {
                OpenErrorBox(err);
            }
            return result;
        }

        /// <summary>
        /// Opens the version edit dialog for an existing version. The matching version's data is
        /// put into a new component with CopyFrom, which is then registered as the current version.
        /// The argument must be a boxed int; if no version matches, no component is registered and
        /// the dialog still opens.
        /// </summary>
        public Result OnUpdateFeeTypeVersion(object FeeTypeVersionKey)
        {
            Result result = Result.Success; ;
            try
            {
                IFeeType feeType = (IFeeType)CompList.GetByID(COMP_LIST_ID_FEE_TYPE);
                if (feeType != null)
                {
                    IFeeTypeVersion tempFeeTypeVersion = (IFeeTypeVersion)NewComponent(MONIKER_FEE_TYPE_VERSION, CurrentUser);
                    if (tempFeeTypeVersion != null)
                    {
                        foreach (IFeeTypeVersion feeTypeVersion in feeType.FeeTypeVersions)
                        {
                            if (feeTypeVersion.FeeTypeVersionKey == (int)FeeTypeVersionKey)
                            {
                                tempFeeTypeVersion.CopyFrom(feeTypeVersion, true, false, false, false);
                                CompList.Add(tempFeeTypeVersion, COMP_LIST_ID_FEE_TYPE_VERSION);
                            }
                        }
                        this.SaveStateValue(STATE_VALUE_ID_CURRENT_PAGE, "FeeLibraryFeeTypeVersionEditPage.aspx");
                        this.SaveStateValue(STATE_VALUE_ID_FEE_TYPE_VER_EDIT_MODE, "Update");
                        string title = LoadLocalString(STRING_RES_ID_VERSION_EDIT_DIALOG_TITLE, typeof(FeeLibraryApplet));
                        result += OpenModalWindow(PagePath + "/FeeApplet/FeeLibraryApplet/FeeLibraryFeeTypeVersionEditPage.aspx", 800, 515, title);
                    }
                    else
                    {
                        result += new Result(this, ResultCodesApplet.FAILEDOperation, ResultSeverity.Error,
                            "Unable to create a new FeeTypeVersion component in OnUpdateFeeTypeVersion.");
                    }
                }
                else
                {
                    result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error,
                        "Unable to retrieve the FeeType business object in OnUpdateFeeTypeVersion().");
                }
            }
            catch (Exception err)
            {
                OpenErrorBox(err);
            }
            return result;
        }

        /// <summary>
        /// Deletes the version whose key the versions grid reports as deleted; only the first
        /// deleted key is used. Keys of 1000 and above are deleted in storage, while lower
        /// temporary keys exist only in memory and are just removed from the collection.
        /// </summary>
        public Result OnDeleteFeeTypeVersion()
        {
            Result result = Result.Success; ;

            IFeeType feeType = (IFeeType)CompList.GetByID(COMP_LIST_ID_FEE_TYPE);
            if (feeType != null)
            {
                GridState feeTypeVersionsGridState = (GridState)GetControlValueContaining("gFeeTypeVersions");
                if (feeTypeVersionsGridState != null && feeTypeVersionsGridState.DeletedKeys != null)
                {
                    int feeTypeVerKey = 0;
                    feeTypeVerKey = (int)feeTypeVersionsGridState.DeletedKeys[0];

                    foreach (IFeeTypeVersion feeTypeVersion in feeType.FeeTypeVersions)
                    {
                        if (feeTypeVersion.FeeTypeVersionKey == feeTypeVerKey)
                        {
                            if (feeTypeVerKey >= 1000)
                            {
                                result += feeTypeVersion.Delete();
                            }

                            // The version leaves the collection only after a successful delete; a
                            // minor error is shown to the user and then reset to success.
                            if (result.IsSuccess)
                            {
                                feeType.FeeTypeVersions.Remove(feeTypeVersion);
                            }
                            else if (result.Severity == ResultSeverity.MinorError)
                            {
                                OpenMessageBox(result.Description, CmdShowMessageBox.MessageBoxType.Error);
                                result = Result.Success;
                            }
                            RefreshFeeTypeVersionsGrid();
                            // The loop stops right after the collection was changed, so
                            // enumeration does not continue over a modified collection.
                            break;
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Handler for the value type drop-down: the selected text is compared with the enum names,
        /// the type is recorded on the version, and the matching sub-page is swapped into
        /// uccValueSwap.
        /// </summary>
        public Result OnSelectFeeTypeVersionValueCalcType()
        {
            Result result = Result.Success; ;
            string uccPageName = "";
            IFeeTypeVersion feeTypeVersion = (IFeeTypeVersion)CompList.GetByID(COMP_LIST_ID_FEE_TYPE_VERSION);
            if (feeTypeVersion != null)
            {
                string resultSelected = (string)GetControlValue("ddbValueType");
                uccPageName = "";
                if (resultSelected == CDRFeeValueCalcType.Decimal.ToString())
                {
                    uccPageName = "FeeApplet/FeeLibraryApplet/FeeLibraryFeeTypeValueDecimalSwapPage.ascx";
                    feeTypeVersion.ValueCalculationType = CDRFeeValueCalcType.Decimal;
                }
                else if (resultSelected == CDRFeeValueCalcType.Formula.ToString())
                {
                    uccPageName = "FeeApplet/FeeLibraryApplet/FeeLibraryFeeTypeValueFormulaSwapPage.ascx";
                    feeTypeVersion.ValueCalculationType = CDRFeeValueCalcType.Formula;

                }
                else if (resultSelected == CDRFeeValueCalcType.RateTable.ToString())
                {
                    uccPageName = "FeeApplet/FeeLibraryApplet/FeeLibraryFeeTypeValueRateTableSwapPage.ascx";
                    feeTypeVersion.ValueCalculationType = CDRFeeValueCalcType.RateTable;
                }
                CmdSwapView swapView;
                result += SwapView("uccValueSwap", Path.Combine(PagePath, uccPageName), out swapView);
            }
            else
            {
                result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error,
                    "Unable to retrieve the FeeTypeVersion business object in OnSelectFeeTypeVersionValueCalcType().");
            }
            return result;
        }

        /// <summary>
        /// Handler for the quantity type drop-down; at-cost fee types get their own decimal page.
        /// Switching to Decimal on a non-at-cost fee with a quantity of 0 sets it to 1, so a new
        /// standard version starts at 1.0 while an at-cost one stays at 0.
        /// </summary>
        public Result OnSelectFeeTypeVersionQtyCalcType()
        {
            Result result = Result.Success;
            string uccPageName = "";
            IFeeTypeVersion feeTypeVersion = (IFeeTypeVersion)CompList.GetByID(COMP_LIST_ID_FEE_TYPE_VERSION);
            IFeeType feeType = (IFeeType)CompList.GetByID(COMP_LIST_ID_FEE_TYPE);
            if (feeType != null && feeTypeVersion != null)
            {
                string resultSelected = (string)GetControlValue("ddbQtyType");
                uccPageName = "";
                if (resultSelected == CDRFeeQuantityCalcType.Decimal.ToString())
                {
                    if (feeType.FeeClass == ApplicationFeeType.AtCost)
                    {
                        uccPageName = "FeeApplet/FeeLibraryApplet/FeeLibraryFeeTypeAtCostQtyDecimalSwapPage.ascx";
                    }
                    else
                    {
                        uccPageName = "FeeApplet/FeeLibraryApplet/FeeLibraryFeeTypeQtyDecimalSwapPage.ascx";
                    }
                    feeTypeVersion.QuantityCalculationType = CDRFeeQuantityCalcType.Decimal;
                    if (feeTypeVersion.Quantity == 0.0 && feeType.FeeClass != ApplicationFeeType.AtCost)
                    {
                        feeTypeVersion.Quantity = 1.0;
                    }
                }
                else if (resultSelected == CDRFeeQuantityCalcType.Formula.ToString())
                {
                    uccPageName = "FeeApplet/FeeLibraryApplet/FeeLibraryFeeTypeQtyFormulaSwapPage.ascx";
                    feeTypeVersion.QuantityCalculationType = CDRFeeQuantityCalcType.Formula;
                }
                CmdSwapView swapView;
                result += SwapView("uccQtySwap", Path.Combine(PagePath, uccPageName), out swapView);
            }
            else
            {
                result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error,
                    "Unable to retrieve the FeeType and/or FeeTypeVersion business object in OnSelectFeeTypeVersionQtyCalcType().");
            }
            return result;
        }

        /// <summary>
        /// Handler for the minimum balance type drop-down; each choice clears the other choice's
        /// data: Decimal resets the formula to handler key 1 and reloads it, and Formula sets the
        /// fixed balance to 0.
        /// </summary>
        public Result OnSelectFeeTypeVersionMinBalanceCalcType()
        {
            Result result = Result.Success; ;
            string uccPageName = "";
            IFeeTypeVersion feeTypeVersion = (IFeeTypeVersion)CompList.GetByID(COMP_LIST_ID_FEE_TYPE_VERSION);
            if (feeTypeVersion != null)
            {
                string resultSelected = (string)GetControlValue("ddbMinBalanceType");
                if (resultSelected == CDRFeeMinBalanceCalcType.Decimal.ToString())
                {
                    uccPageName = "FeeApplet/FeeLibraryApplet/FeeLibraryFeeTypeMinBalanceDecimalSwapPage.ascx";
                    feeTypeVersion.MinimumBalanceCalculationType = CDRFeeMinBalanceCalcType.Decimal;
                    feeTypeVersion.MinimumBalanceFormula.Clear();
                    feeTypeVersion.MinimumBalanceFormula.HandlerKey = 1;
                    feeTypeVersion.MinimumBalanceFormula.LoadByKey();
                }
                else if (resultSelected == CDRFeeMinBalanceCalcType.Formula.ToString())
                {
                    uccPageName = "FeeApplet/FeeLibraryApplet/FeeLibraryFeeTypeMinBalanceFormulaSwapPage.ascx";
                    feeTypeVersion.MinimumBalanceCalculationType = CDRFeeMinBalanceCalcType.Formula;
                    feeTypeVersion.MinimumBalance = 0.0M;
                }
                CmdSwapView swapView;
                result += SwapView("uccMinBalanceSwap", Path.Combine(PagePath, uccPageName), out swapView);
            }
            else
            {
                result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error,
                    "Unable to retrieve the FeeTypeVersion business object in OnSelectFeeTypeVersionMinBalanceCalcType().");
            }
            return result;
        }

        /// <summary>
        /// Turning the check box off resets the minimum amount to 0 and disables its box, so a
        /// stale amount is not kept.
        /// </summary>
        public Result OnSelectUseMinFeeAmtCheck()
        {
            Result result = Result.Success; ;
            IFeeTypeVersion feeTypeVersion = (IFeeTypeVersion)CompList.GetByID(COMP_LIST_ID_FEE_TYPE_VERSION);
            if (feeTypeVersion != null)
            {
                bool useMin = (bool)GetControlValue("cbUseMinFeeAmt");
                if (useMin)
                {
                    EnableControl("ebMinFeeAmt", true);
                }
                else
                {
                    feeTypeVersion.MinimumFeeAmount = 0.0M;
                    EnableControl("ebMinFeeAmt", false);
                }
            }
            else
            {
                result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error,
                    "Unable to retrieve the FeeTypeVersion business object in OnSelectUseMinFeeAmtCheck().");
            }
            return result;
        }

        /// <summary>
        /// Same as the minimum check box handler, for the maximum fee amount.
        /// </summary>
        public Result OnSelectUseMaxFeeAmtCheck()
        {
            Result result = Result.Success; ;
            IFeeTypeVersion feeTypeVersion = (IFeeTypeVersion)CompList.GetByID(COMP_LIST_ID_FEE_TYPE_VERSION);
            if (feeTypeVersion != null)
            {
                bool useMax = (bool)GetControlValue("cbUseMaxFeeAmt");
                if (useMax)
                {
                    EnableControl("ebMaxFeeAmt", true);
                }
                else
                {
                    feeTypeVersion.MaximumFeeAmount = 0.0M;
                    EnableControl("ebMaxFeeAmt", false);
                }
            }
            else
            {
                result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error,
                    "Unable to retrieve the FeeTypeVersion business object in OnSelectUseMinFeeAmtCheck().");
            }
            return result;
        }

        /// <summary>
        /// Opens the fee type picker for initial deposit fee types of this family, passing the code
        /// and description currently in the edit boxes.
        /// </summary>
        public Result OnPopupInitialDepositFeeType()
        {
            Result result = Result.Success;
            string feeTypeCode = "";
            string feeTypeDesc = "";
            ApplicationFeeType fClass = ApplicationFeeType.InitialDeposit;

            feeTypeCode = (string)GetControlValContaining("ebInitDepFeeTypeCode");
            feeTypeDesc = (string)GetControlValContaining("ebInitDepFeeTypeDesc");

            result = CallChildApplet("Welririx.CDR.FeeLibraryPopupApplet",
                new EventDelegate(InitialDepositFeeTypePopupClosed), this.CdrProductFamily, fClass, feeTypeCode, feeTypeDesc);

            return result;
        }

        /// <summary>
        /// Callback of the initial deposit picker: a GridState with a selected key loads that fee
        /// type into the link and writes its code and description back into the edit boxes. The
        /// session popup entry is removed, though its value is not needed here.
        /// </summary>
        public Result InitialDepositFeeTypePopupClosed(params object[] val)
        {
            Result result = Result.Success;
            IFeeType feeType = (IFeeType)CompList.GetByID(COMP_LIST_ID_FEE_TYPE);
            if (VContext.Session[this.SessionPopupSource] != null)
            {
                string source = (string)VContext.Session[this.SessionPopupSource];
                VContext.Session.Remove(this.SessionPopupSource);
            }
            if (val != null && val.Length > 0 && val[0] is GridState)
            {
                GridState state = val[0] as GridState;
                if (state != null && state.SelectedKey != null)
                {
                    // The selected key is parsed from its string form, so it must be an integer.
                    feeType.InitialDepositFee.FeeTypeKey = int.Parse(state.SelectedKey.ToString());
                    feeType.InitialDepositFee.LoadByKey();
                    result += SetControlValue("ebInitDepFeeTypeCode", feeType.InitialDepositFee.FeeCode);
                    if (result.IsSuccess)
                    {
                        result += SetControlValue("ebInitDepFeeTypeDesc", feeType.InitialDepositFee.FeeDescription);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Stores the version edited in the modal dialog. Each formula reference is first rebuilt
        /// from the edit boxes, then page validation decides whether it is stored: with an unsaved
        /// fee type the version goes only into the in-memory collection, otherwise it is added or
        /// updated in storage. The dialog closes only after a successful store.
        /// </summary>
        public Result OnSaveFeeTypeVersion()
        {
            Result result = Result.Success;
            IFeeType feeType = (IFeeType)CompList.GetByID(COMP_LIST_ID_FEE_TYPE);
            IFeeTypeVersion feeTypeVersion = (IFeeTypeVersion)CompList.GetByID(COMP_LIST_ID_FEE_TYPE_VERSION);
            string treeMode = (string)GetStateValue(STATE_VALUE_ID_TREE_VIEW_MODE);
            string verMode = (string)GetStateValue(STATE_VALUE_ID_FEE_TYPE_VER_EDIT_MODE);
            // Stays false on validation failure or a duplicate, so the dialog remains open for
            // correction.
            bool closeModalDialog = false;

            if (feeType != null && feeTypeVersion != null)
            {
                int origEventKey;

                //Load/Set Versioning Value Event
                origEventKey = feeTypeVersion.ValueFormula.Event.EventKey;
                // The event key is read before Clear because Clear wipes it; a key above 1 means
                // the formula already had a real event, which is then reloaded by key instead of
                // being looked up again.
                feeTypeVersion.ValueFormula.Clear();
                feeTypeVersion.ValueFormula.HandlerKey = 1; //NULL FORMULA KEY
                feeTypeVersion.ValueFormula.Event.EventKey = 1; //NULL EVENT KEY

                // Only the formula type keeps a value formula; every other type ends with the
                // formula loaded by key 1.
                if (feeTypeVersion.ValueCalculationType == CDRFeeValueCalcType.Formula)
                {
                    feeTypeVersion.ValueFormula.HandlerDisplayName = (string)GetControlValContaining("ebValueFormula");
                    // If it is set to 'No Formula', then apply the NULL EVENT KEY and leave the version forumla blank.
                    if (feeTypeVersion.ValueFormula.HandlerDisplayName.Length > 0)
                    {
                        if (origEventKey > 1)
                        {
                            feeTypeVersion.ValueFormula.Event.EventKey = origEventKey;
                            feeTypeVersion.ValueFormula.Event.LoadByKey();
                        }
                        else
                        {
                            // A new event is found by method name, family and business object:
                            // with family X and moniker "Abc.Def.Permit", the family name is
                            // "CDR.X" and the object name is "Permit", the part after the last
                            // dot.
                            feeTypeVersion.ValueFormula.Event.Name = this.GetValueFormulaMethodName();
                            feeTypeVersion.ValueFormula.Event.ProductFamilyName = string.Format("CDR.{0}", this.CdrProductFamily.ToString());
                            int point = this.ApplicationBOMoniker.LastIndexOf(".");
                            feeTypeVersion.ValueFormula.Event.BusinessObjectName = this.ApplicationBOMoniker.Substring(point + 1);
                            feeTypeVersion.ValueFormula.Event.LoadByID();
                        }
                        // The formula is then resolved from the display name and the event set
                        // above.
                        feeTypeVersion.ValueFormula.LoadByID();
                    }
                    else
                    {
                        feeTypeVersion.ValueFormula.LoadByKey();
                    }
                }
                else
                {
                    feeTypeVersion.ValueFormula.LoadByKey();
                }
                // Unlike the value formula, the quantity formula is reset only in the formula
                // branch; other types reload it by its current handler key.
                if (feeTypeVersion.QuantityCalculationType == CDRFeeQuantityCalcType.Formula)
                {
                    origEventKey = feeTypeVersion.QuantityFormula.Event.EventKey;
                    feeTypeVersion.QuantityFormula.Clear();
                    feeTypeVersion.QuantityFormula.HandlerKey = 1; //NULL FORMULA KEY
                    feeTypeVersion.QuantityFormula.Event.EventKey = 1; //NULL EVENT KEY
                    feeTypeVersion.QuantityFormula.HandlerDisplayName = (string)GetControlValContaining("ebQtyFormula");
                    // If it is set to 'No Formula', then apply the NULL EVENT KEY and leave the version forumla blank.
                    if (feeTypeVersion.QuantityFormula.HandlerDisplayName.Length > 0)
                    {
                        if (origEventKey > 1)
                        {
                            feeTypeVersion.QuantityFormula.Event.EventKey = origEventKey;
                            feeTypeVersion.QuantityFormula.Event.LoadByKey();
                        }
                        else
                        {
                            feeTypeVersion.QuantityFormula.Event.Name = this.GetQuantityFormulaMethodName();
                            feeTypeVersion.QuantityFormula.Event.ProductFamilyName = string.Format("CDR.{0}", this.CdrProductFamily.ToString());
                            int point = this.ApplicationBOMoniker.LastIndexOf(".");
                            feeTypeVersion.QuantityFormula.Event.BusinessObjectName = this.ApplicationBOMoniker.Substring(point + 1);
                            feeTypeVersion.QuantityFormula.Event.LoadByID();
                        }
                        feeTypeVersion.QuantityFormula.LoadByID();
                    }
                    else
                    {
                        feeTypeVersion.QuantityFormula.LoadByKey();
                    }
                }
                else
                {
                    feeTypeVersion.QuantityFormula.LoadByKey();
                }
                //Load MinBalance Event
                if (feeType.FeeClass == ApplicationFeeType.InitialDeposit
                    && feeTypeVersion.MinimumBalanceCalculationType == CDRFeeMinBalanceCalcType.Formula)
                {
                    // The minimum balance formula applies only to initial deposit fee types; its
                    // event name "MinimumBalance" matches the signature
                    // OnPopupFeeTypeVersionMinBalanceFormula opens.
                    origEventKey = feeTypeVersion.MinimumBalanceFormula.Event.EventKey;
                    feeTypeVersion.MinimumBalanceFormula.Clear();
                    feeTypeVersion.MinimumBalanceFormula.HandlerKey = 1; //NULL FORMULA KEY
                    feeTypeVersion.MinimumBalanceFormula.Event.EventKey = 1; //NULL EVENT KEY
                    feeTypeVersion.MinimumBalanceFormula.HandlerDisplayName = (string)GetControlValContaining("ebMinBalanceFormula");
                    // If it is set to 'No Formula', then apply the NULL EVENT KEY and leave the version forumla blank.
                    if (feeTypeVersion.MinimumBalanceFormula.HandlerDisplayName.Length > 0)
                    {
                        if (origEventKey > 1)
                        {
                            feeTypeVersion.MinimumBalanceFormula.Event.EventKey = origEventKey;
                            feeTypeVersion.MinimumBalanceFormula.Event.LoadByKey();
                        }
                        else
                        {
                            feeTypeVersion.MinimumBalanceFormula.Event.Name = "MinimumBalance";
                            feeTypeVersion.MinimumBalanceFormula.Event.ProductFamilyName = string.Format("CDR.{0}", this.CdrProductFamily.ToString());
                            int point = this.ApplicationBOMoniker.LastIndexOf(".");
                            feeTypeVersion.MinimumBalanceFormula.Event.BusinessObjectName = this.ApplicationBOMoniker.Substring(point + 1);
                            feeTypeVersion.MinimumBalanceFormula.Event.LoadByID();
                        }
                        feeTypeVersion.MinimumBalanceFormula.LoadByID();
                    }
                    else
                    {
                        feeTypeVersion.MinimumBalanceFormula.LoadByKey();
                    }
                }
                else
                {
                    feeTypeVersion.MinimumBalanceFormula.LoadByKey();
                }
                //Load Value Event
                if (feeType.FeeClass == ApplicationFeeType.Standard
                    && feeTypeVersion.ValueCalculationType == CDRFeeValueCalcType.RateTable)
                {
                    // For standard fee types with rate table values, the rate-table formula event
                    // is named "FeeValueCalcRateTable", the same signature
                    // OnPopupFeeTypeVersionValueRateTableFormula opens.
                    origEventKey = feeTypeVersion.ValueRateTableFormula.Event.EventKey;
                    feeTypeVersion.ValueRateTableFormula.Clear();
                    feeTypeVersion.ValueRateTableFormula.HandlerKey = 1; //NULL FORMULA KEY
                    feeTypeVersion.ValueRateTableFormula.Event.EventKey = 1; //NULL EVENT KEY
                    feeTypeVersion.ValueRateTableFormula.HandlerDisplayName = (string)GetControlValContaining("ebValueRateTableFormula");
                    // If it is set to 'No Formula', then apply the NULL EVENT KEY and leave the version forumla blank.
                    if (feeTypeVersion.ValueRateTableFormula.HandlerDisplayName.Length > 0)
                    {
                        if (origEventKey > 1)
                        {
                            feeTypeVersion.ValueRateTableFormula.Event.EventKey = origEventKey;
                            feeTypeVersion.ValueRateTableFormula.Event.LoadByKey();
                        }
                        else
                        {
                            feeTypeVersion.ValueRateTableFormula.Event.Name = "FeeValueCalcRateTable";
                            feeTypeVersion.ValueRateTableFormula.Event.ProductFamilyName = string.Format("CDR.{0}", this.CdrProductFamily.ToString());
                            int point = this.ApplicationBOMoniker.LastIndexOf(".");
                            feeTypeVersion.ValueRateTableFormula.Event.BusinessObjectName = this.ApplicationBOMoniker.Substring(point + 1);
                            feeTypeVersion.ValueRateTableFormula.Event.LoadByID();
                        }
                        feeTypeVersion.ValueRateTableFormula.LoadByID();
                    }
                    else
                    {
                        feeTypeVersion.ValueRateTableFormula.LoadByKey();
                    }
                }
                else
                {
                    feeTypeVersion.ValueRateTableFormula.LoadByKey();
                }

                //If the RateTable Value Calculation Type is selected, then process the RateCode and RateTableFormula.
                if (feeTypeVersion.ValueCalculationType == CDRFeeValueCalcType.RateTable)
                {
                    // For any class using rate table values, the rate code is resolved by its
                    // text, or set to key 1 when the box is empty; the rate-table formula is then
                    // rebuilt again from its box, starting from the event key the block above
                    // left.
                    feeTypeVersion.ValueRateCode.Clear();
                    feeTypeVersion.ValueRateCode.RateCodeKey = 1; //NULL RATE CODE KEY
                    feeTypeVersion.ValueRateCode.RateCode = (string)GetControlValContaining("ebValueRateCode");
                    if (feeTypeVersion.ValueRateCode.RateCode.Length > 0)
                    {
                        feeTypeVersion.ValueRateCode.LoadByID();
                    }
                    else
                    {
                        feeTypeVersion.ValueRateCode.LoadByKey();
                    }

                    //Load/Set Value Event
                    origEventKey = feeTypeVersion.ValueRateTableFormula.Event.EventKey;
                    feeTypeVersion.ValueRateTableFormula.Clear();
                    feeTypeVersion.ValueRateTableFormula.HandlerKey = 1; //NULL FORMULA KEY
                    feeTypeVersion.ValueRateTableFormula.Event.EventKey = 1; //NULL EVENT KEY
                    feeTypeVersion.ValueRateTableFormula.HandlerDisplayName = (string)GetControlValContaining("ebValueRateTableFormula");
                    //Apply event only when not null event (No Formula Selected)
                    if (feeTypeVersion.ValueRateTableFormula.HandlerDisplayName.Length > 0)
                    {
                        if (origEventKey > 1)
                        {
                            feeTypeVersion.ValueRateTableFormula.Event.EventKey = origEventKey;
                            feeTypeVersion.ValueRateTableFormula.Event.LoadByKey();
                        }
                        else
                        {
                            feeTypeVersion.ValueRateTableFormula.Event.Name = "FeeValueCalcRateTable";
                            feeTypeVersion.ValueRateTableFormula.Event.ProductFamilyName = string.Format("CDR.{0}", this.CdrProductFamily.ToString());
                            int point = this.ApplicationBOMoniker.LastIndexOf(".");
                            feeTypeVersion.ValueRateTableFormula.Event.BusinessObjectName = this.ApplicationBOMoniker.Substring(point + 1);
                            feeTypeVersion.ValueRateTableFormula.Event.LoadByID();
                        }
                        feeTypeVersion.ValueRateTableFormula.LoadByID();
                    }
                    else
                    {
                        feeTypeVersion.ValueRateTableFormula.LoadByKey();
                    }
                }
                else
                {
                    feeTypeVersion.ValueRateTableFormula.LoadByKey();
                }
                // The formula references above are rebuilt even when validation fails; only the
                // store below is skipped.
                if (ValidatePageControls())
                {
                    // The fee type is not in storage yet, so versions are added to its in-memory
                    // collection only.
                    if (treeMode.CompareTo("Add") == 0)
                    {
                        if (verMode.CompareTo("Add") == 0)
                        {
                            // The counter starts at 1, so the first new version gets key 2 and 2
                            // is stored back. The key is assigned before the duplicate check, so a
                            // rejected version still uses up a number.
                            int tempVerKey = (int)GetStateValue(STATE_VALUE_ID_TEMP_FEE_TYPE_VER_KEY);
                            feeTypeVersion.FeeTypeVersionKey = ++tempVerKey;
                            this.SaveStateValue(STATE_VALUE_ID_TEMP_FEE_TYPE_VER_KEY, tempVerKey);

                            Result tempResult = Result.Success;
                            IFeeTypeVersion existingFeeTypeVersion = null;
                            // No data found means no other version clashes; any other outcome
                            // shows the duplicate message.
                            tempResult = feeType.FeeTypeVersions.GetDuplicateVersion(feeTypeVersion, ref existingFeeTypeVersion);
                            if (tempResult.IsNoDataFound)
                            {
                                result += feeType.FeeTypeVersions.Add(feeTypeVersion);
                                if (result.IsSuccess)
                                {
                                    closeModalDialog = true;
                                }
                            }
                            else
                            {
                                string message = LoadLocalString(STRING_RES_ID_DUPLICATE_VERSION_MSG, typeof(FeeLibraryApplet));
                                OpenMessageBox(message, CmdShowMessageBox.MessageBoxType.Error);
                                closeModalDialog = false;
                            }
                        }
                        else if (verMode.CompareTo("Update") == 0)
                        {
                            Result tempResult = Result.Success;
                            IFeeTypeVersion existingFeeTypeVersion = null;
                            tempResult = feeType.FeeTypeVersions.GetDuplicateVersion(feeTypeVersion, ref existingFeeTypeVersion);
                            if (tempResult.IsNoDataFound)
                            {
                                //Remove the old version from the version collection
                                foreach (IFeeTypeVersion tempFeeTypeVersion in feeType.FeeTypeVersions)
                                {
                                    // The old entry with the same key is removed and the edited
                                    // component is added in its place; the loop breaks right after
                                    // Remove so the modified collection is not enumerated further.
                                    if (tempFeeTypeVersion.FeeTypeVersionKey == feeTypeVersion.FeeTypeVersionKey)
                                    {
                                        feeType.FeeTypeVersions.Remove(tempFeeTypeVersion);
                                        break;
                                    }
                                }

                                result += feeType.FeeTypeVersions.Add(feeTypeVersion);
                                if (result.IsSuccess)
                                {
                                    closeModalDialog = true;
                                }
                            }
                            else
                            {
                                string message = LoadLocalString(STRING_RES_ID_DUPLICATE_VERSION_MSG, typeof(FeeLibraryApplet));
                                OpenMessageBox(message, CmdShowMessageBox.MessageBoxType.Error);
                                closeModalDialog = false;
                            }
                        }
                    }
                    else if (treeMode.CompareTo("Update") == 0)
                    {
                        // The version is linked to the stored fee type before the duplicate check
                        // and the store.
                        feeTypeVersion.FeeType.FeeTypeKey = feeType.FeeTypeKey;
                        feeTypeVersion.FeeType.LoadByKey();
                        Result tempResult = Result.Success;
                        IFeeTypeVersion existingFeeTypeVersion = null;
                        tempResult = feeType.FeeTypeVersions.GetDuplicateVersion(feeTypeVersion, ref existingFeeTypeVersion);
                        if (tempResult.IsNoDataFound == false)
                        {
                            string message = LoadLocalString(STRING_RES_ID_DUPLICATE_VERSION_MSG, typeof(FeeLibraryApplet));
                            OpenMessageBox(message, CmdShowMessageBox.MessageBoxType.Error);
                        }
                        else
                        {
                            if (verMode.CompareTo("Add") == 0)
                            {
                                result += feeTypeVersion.Add();
                            }
                            else if (verMode.CompareTo("Update") == 0)
                            {
                                result += feeTypeVersion.Update();
                            }

                            if (result.IsSuccess)
                            {
                                // The collection is reloaded from storage so the grid refresh
                                // after closing shows the stored versions.
                                feeType.FeeTypeVersions.Load();
                                closeModalDialog = true;
                            }
                        }
                    }
                }
                if (result.IsSuccess)
                {
                    if (closeModalDialog)
                    {
                        this.SaveStateValue(STATE_VALUE_ID_FEE_TYPE_VER_EDIT_MODE, "");
                        // The name matches the public RefreshFeeTypeVersionsGrid method, which
                        // refreshes the versions grid when the modal closes.
                        result += CloseModalView("RefreshFeeTypeVersionsGrid");
                    }
                }
            }
            else
            {
                result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error,
                    "Unable to retrieve the FeeType or FeeTypeVersion business object in OnSaveFeeTypeVersion().");
            }
            return result;
        }

        /// <summary>
        /// Opens the formula picker for the value formula. The signature and access rights depend
        /// on class and at-cost usage; an at-cost fee type with no usage yields an empty signature
        /// and an error result instead of a popup.
        /// </summary>
        public Result OnPopupFeeTypeVersionValueFormula()
        {
            Result result = Result.Success;
            string methodSignature;
            int addAccessID;
            int updateAccessID;
            int deleteAccessID;
            // The out parameter and the return value carry the same name, so the assignment only
            // repeats it.
            methodSignature = GetValueFormulaMethodInfo(out methodSignature, out addAccessID, out updateAccessID, out deleteAccessID);
            if (methodSignature.Length > 0)
            {
                // The launching control's ID is saved under the per-instance key so
                // FormulaPopupClosed knows which box and formula to update.
                VContext.Session[this.SessionPopupSource] = VContext.SourceID;
                result = CallChildApplet("Welririx.EventMaintenance.FormulaPopupApplet", new EventDelegate(FormulaPopupClosed),
                    true, this.ApplicationBOMoniker, methodSignature, -1,
                    LoadLocalString(STRING_RES_ID_FORMULA_POPUP_DIALOG_TITLE, typeof(FeeLibraryApplet)),
                    addAccessID, updateAccessID, deleteAccessID);
            }
            else
            {
                result += new Result(this, ResultCodesApplet.FAILEDOperation, ResultSeverity.Error,
                    "Unable to determine the formula method signature to use for the Formula Popup in OnPopupFeeTypeVersionValueFormula.");
            }
            return result;
        }

        /// <summary>
        /// Rate-table formulas always use the "FeeValueCalcRateTable" signature, with rights taken
        /// from the rate-table access IDs.
        /// </summary>
        public Result OnPopupFeeTypeVersionValueRateTableFormula()
        {
            Result result = Result.Success;
            VContext.Session[this.SessionPopupSource] = VContext.SourceID;
            result = CallChildApplet("Welririx.EventMaintenance.FormulaPopupApplet",
                new EventDelegate(FormulaPopupClosed), true, this.ApplicationBOMoniker, "FeeValueCalcRateTable", -1,
                LoadLocalString(STRING_RES_ID_FORMULA_POPUP_DIALOG_TITLE, typeof(FeeLibraryApplet)),
                   this.AccessControlIDs.ValueRateTableFormulaAdd, this.AccessControlIDs.ValueRateTableFormulaUpdate,
                   this.AccessControlIDs.ValueRateTableFormulaDelete);
            return result;
        }

        /// <summary>
        /// Same as the value formula popup, using the quantity signatures and access IDs.
        /// </summary>
        public Result OnPopupFeeTypeVersionQtyFormula()
        {
            Result result = Result.Success;
            string methodSignature;
            int addAccessID;
            int updateAccessID;
            int deleteAccessID;
            methodSignature = GetQuantityFormulaMethodInfo(out methodSignature, out addAccessID, out updateAccessID, out deleteAccessID);
            if (methodSignature.Length > 0)
            {
                VContext.Session[this.SessionPopupSource] = VContext.SourceID;
                result = CallChildApplet("Welririx.EventMaintenance.FormulaPopupApplet", new EventDelegate(FormulaPopupClosed),
                    true, this.ApplicationBOMoniker, methodSignature, -1,
                    LoadLocalString(STRING_RES_ID_FORMULA_POPUP_DIALOG_TITLE, typeof(FeeLibraryApplet)),
                    addAccessID, updateAccessID, deleteAccessID);
            }
            else
            {
                result += new Result(this, ResultCodesApplet.FAILEDOperation, ResultSeverity.Error,
                    "Unable to determine the formula method signature to use for the Formula Popup in OnPopupFeeTypeVersionQtyFormula.");
            }
            return result;
        }

        /// <summary>
        /// Minimum balance formulas always use the "MinimumBalance" signature, with the minimum
        /// balance access IDs.
        /// </summary>
        public Result OnPopupFeeTypeVersionMinBalanceFormula()
        {
            Result result = Result.Success;
            VContext.Session[this.SessionPopupSource] = VContext.SourceID;
            result = CallChildApplet("Welririx.EventMaintenance.FormulaPopupApplet",
                new EventDelegate(FormulaPopupClosed), true, this.ApplicationBOMoniker, "MinimumBalance", -1,
                LoadLocalString(STRING_RES_ID_FORMULA_POPUP_DIALOG_TITLE, typeof(FeeLibraryApplet)),
                this.AccessControlIDs.MinBalanceFormulaAdd, this.AccessControlIDs.MinBalanceFormulaUpdate,
                this.AccessControlIDs.MinBalanceFormulaDelete);
            return result;
        }

        /// <summary>
        /// Callback of every formula popup. The stored control ID picks which formula gets the
        /// returned handler key by substring, e.g. an ID containing "QtyFormula" sets the quantity
        /// formula; the method signature is then written into that control.
        /// </summary>
        public Result FormulaPopupClosed(params object[] val)
        {
            Result result = Result.Success;
            IFeeTypeVersion tempFeeTypeVersion = (IFeeTypeVersion)CompList.GetByID(COMP_LIST_ID_FEE_TYPE_VERSION);
            if (tempFeeTypeVersion != null)
            {
                string source = (string)VContext.Session[this.SessionPopupSource];
                VContext.Session.Remove(this.SessionPopupSource);
                // The popup reports a selection as two values, a handler key and a signature; any
                // other count leaves the version unchanged, though the session entry is already
                // removed.
                if (val.Length == 2)
                {
                    int EventHandlerKey = (int)val[0];
                    string MethodSignature = (string)val[1];
                    if (source.Contains("QtyFormula"))
                    {
                        tempFeeTypeVersion.QuantityFormula.HandlerKey = EventHandlerKey;
                    }
                    else if (source.Contains("ValueFormula"))
                    {
                        tempFeeTypeVersion.ValueFormula.HandlerKey = EventHandlerKey;
                    }
                    else if (source.Contains("MinBalanceFormula"))
                    {
                        tempFeeTypeVersion.MinimumBalanceFormula.HandlerKey = EventHandlerKey;
                    }
                    else if (source.Contains("ValueRateTableFormula"))
                    {
                        tempFeeTypeVersion.ValueRateTableFormula.HandlerKey = EventHandlerKey;
                    }
                    SetControlValue(source, MethodSignature);
                }
            }
            else
            {
                result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error,
                    "Unable to retrieve the FeeTypeVersion business object in FormulaPopupClosed().");
            }
            return result;
        }

        /// <summary>
        /// Opens the moniker picker with the application moniker, allowed as a bind, and the detail
        /// moniker, not allowed as one.
        /// </summary>
        public Result OnPopupVersionDateMoniker()
        {
            Result result = Result.Success;

            ArrayList linkedMonikers = new ArrayList();
            linkedMonikers.Add(this.ApplicationBOMoniker);
            linkedMonikers.Add(this.ApplicationDetailBOMoniker);
            bool[] allowAsBind = { true, false };
            if (linkedMonikers != null && allowAsBind != null)
            {
                VContext.Session[this.SessionPopupSource] = VContext.SourceID;
                result = CallChildApplet("Welririx.CDR.BusinessObjectMonikerPopupApplet",
                    new EventDelegate(VersionDateMonikerPopupClosed), linkedMonikers, allowAsBind);
            }
            return result;
        }

        /// <summary>
        /// Writes the chosen moniker property into the control that opened the popup; the popup
        /// must return exactly two values for anything to change.
        /// </summary>
        public Result VersionDateMonikerPopupClosed(params object[] val)
        {
            Result result = Result.Success;

            string source = (string)VContext.Session[this.SessionPopupSource];
            VContext.Session.Remove(this.SessionPopupSource);

            if (val.Length == 2)
            {
                int rowKey = (int)val[0];
                string monikerProperty = (string)val[1];

                SetControlValue(source, monikerProperty);
            }
            return result;
        }

        /// <summary>
        /// Opens the bind editor for the version date property, but only once the moniker box holds
        /// a moniker IsMonikerValid accepts; otherwise an error message is shown. The last argument
        /// names CheckReturnedBindEditorType as the check for the chosen property.
        /// </summary>
        public Result OnPopupVersionDateProperty()
        {
            Result result = Result.Success;
            if (IsMonikerValid())
            {
                string popupTitle = LoadLocalString(STRING_RES_ID_VERSION_DATE_PROPERTY_POPUP_TITLE, typeof(FeeLibraryApplet));
                string moniker = (string)GetControlValueContaining("ebVersionDateMoniker");
                string bindString = "";
                string instanceId = VContext.InstanceId;
                string appletId = "Welririx.CDR.FeeLibraryApplet";
                string pageCaption = "Fee Library";
                bool setByCodeAllowed = true;
                string byPrimaryKey = "Tamsin";
                string byDisplayName = "";
                string byTag = "Fee Library";
                string byCCManaged = "P";
                result = CallChildApplet("Welririx.Content.Editor.BindEditorApplet", null, popupTitle,
                    moniker, bindString, instanceId, appletId, byCCManaged, pageCaption, setByCodeAllowed,
                    byPrimaryKey, byDisplayName, byTag, "CheckReturnedBindEditorType");
            }
            else
            {
                string message = LoadLocalString(STRING_RES_ID_NO_VALID_MONIKER_MSG, typeof(FeeLibraryApplet));
                OpenMessageBox(message, CmdShowMessageBox.MessageBoxType.Error);
            }
            return result;
        }

        /// <summary>
        /// Rejects any property whose type is not System.DateTime with a minor error.
        /// </summary>
        public Result CheckReturnedBindEditorType(string ctrlId, string propId, string bind, string moniker, string type, string pkOfParent, string pkOfSelected, string columnType)
        {
            Result result = Result.Success;
            if (type.CompareTo("System.DateTime") != 0)
            {
                result += new Result(this, ResultCodesApplet.FAILEDOperation, ResultSeverity.MinorError,
                    "The property selected must be a date.");
            }
            return result;
        }

        /// <summary>
        /// Writes a bind string into the given control; UpdateBindAndType calls it only for date
        /// properties.
        /// </summary>
        public Result UpdateBind(string ctrlId, string propId, string bind)
        {
            return SetControlValue(ctrlId, bind);
        }

        /// <summary>
        /// Applies a bind only for System.DateTime properties; otherwise it shows a message and
        /// reopens the bind editor so another property can be chosen.
        /// </summary>
        public Result UpdateBindAndType(string ctrlId, string propId, string bind, string moniker, string type, string pkOfParent, string pkOfSelected, string columnType)
        {
            Result result = Result.Success;
            if (type.CompareTo("System.DateTime") == 0)
            {
                result += UpdateBind(ctrlId, propId, bind);
            }
            else
            {
                result += OpenMessageBox("Target object of the bind must be a date.");
                OnPopupVersionDateProperty();
            }
            return result;
        }

        /// <summary>
        /// Opens the rate code picker with the current code and the product's rate code type.
        /// </summary>
        public Result OnPopupFeeTypeVersionValueRateCode()
        {
            Result result = Result.Success;
            VContext.Session[this.SessionPopupSource] = VContext.SourceID;
            // The control ID is decorated here, and the callback writes back through the same
            // decorated name.
            string rateCode = (string)GetControlValue(GetDecoratedName("ebValueRateCode"));

            result = CallChildApplet("Welririx.Resources.RateTable.RateCodePopupApplet",
                new EventDelegate(this.ValueRateCodePopupClosed), rateCode, this.CdrProductInformation.RateCodeType);

            return result;
        }

        /// <summary>
        /// Callback of the rate code picker: a selected key is parsed as an int, the rate code is
        /// loaded and its text written back into the box.
        /// </summary>
        public Result ValueRateCodePopupClosed(params object[] val)
        {
            Result result = Result.Success;
            IFeeTypeVersion feeTypeVersion = (IFeeTypeVersion)CompList.GetByID(COMP_LIST_ID_FEE_TYPE_VERSION);
            if (VContext.Session[this.SessionPopupSource] != null)
            {
                string source = (string)VContext.Session[this.SessionPopupSource];
                VContext.Session.Remove(this.SessionPopupSource);
            }
            if (val != null && val.Length > 0 && val[0] is GridState)
            {
                GridState state = val[0] as GridState;
                if (state != null && state.SelectedKey != null)
                {
                    feeTypeVersion.ValueRateCode.RateCodeKey = int.Parse(state.SelectedKey.ToString());
                    feeTypeVersion.ValueRateCode.LoadByKey();
                    result += SetControlValue(GetDecoratedName("ebValueRateCode"), feeTypeVersion.ValueRateCode.RateCode);
                }
            }
            return result;
        }

        #endregion

        #region Tree
        //Adding of Tree Root Nodes
        private Result AddRootNodes()
        {
            // Adds the roots in a fixed order and stops at the first failure: additional deposit,
            // at cost without a create menu plus its sub-nodes, initial deposit, then standard.
            Result result = Result.Success;
            string name = LoadLocalString(STRING_RES_ID_ADDL_DEPOSIT_TREE_NODE_TITLE, typeof(FeeLibraryApplet));

            result += AddRootNode(string.Format("{0}{1}", TREE_NODE_ID_PREFIX_ROOT, TREE_NODE_ID_ADDL_DEPOSIT), name, "none", true);
            if (result.IsSuccess)
            {
                name = LoadLocalString(STRING_RES_ID_AT_COST_TREE_NODE_TITLE, typeof(FeeLibraryApplet));
                result += AddRootNode(string.Format("{0}{1}", TREE_NODE_ID_PREFIX_ROOT, TREE_NODE_ID_AT_COST), name, "none", false);
            }

            if (result.IsSuccess)
            {
                result += AddAtCostFeeTypeSubNodes();
            }

            if (result.IsSuccess)
            {
                name = LoadLocalString(STRING_RES_ID_INITIAL_DEPOSIT_TREE_NODE_TITLE, typeof(FeeLibraryApplet));
                result += AddRootNode(string.Format("{0}{1}", TREE_NODE_ID_PREFIX_ROOT, TREE_NODE_ID_INITIAL_DEPOSIT),
                    name, "none", true);
            }
            if (result.IsSuccess)
            {
                name = LoadLocalString(STRING_RES_ID_STANDARD_TREE_NODE_TITLE, typeof(FeeLibraryApplet));
                result += AddRootNode(string.Format("{0}{1}", TREE_NODE_ID_PREFIX_ROOT, TREE_NODE_ID_STANDARD),
                    name, "none", true);
            }
            return result;
        }

        /// <summary>
        /// Each node's expand arrow comes from CheckForFeeClassChildren, which loads the shared fee
        /// type collection, so every root and sub-node added reloads that collection.
        /// </summary>
        private Result AddRootNode(string nodeID, string nodeName, string imageFileName, bool addContextMenu)
        {
            Result result = Result.Success;

            TreeNodeWeb newNode = new TreeNodeWeb(nodeID, nodeName);

            if (newNode != null)
            {
                bool mightHaveChildren = CheckForFeeClassChildren(nodeID);
                if (result.IsSuccess)
                {
                    newNode.MightHaveChildren = mightHaveChildren;
                    newNode.IconUrl = "none";
                    result += Page.AddCommand(new CmdAddTreeNode(TREE_CONTROL_ID, "Root", newNode));
                }
                if (result.IsSuccess)
                {
                    if (addContextMenu)
                    {
                        result += AddRootNodeContextMenu(nodeID);
                    }
                }
            }
            else
            {
                result += new Result(this, ResultCodesApplet.FAILEDOperation, ResultSeverity.Error,
                    "Unable to create tree node in CreateRootNode().");
            }
            return result;
        }

        private Result AddRootNodeContextMenu(string nodeID)
        {
            Result result = Result.Success;

            MenuCommandCollection rootNodeCmds = new MenuCommandCollection();
            string cmdID = string.Format("{0}{1}", "OnSelectCreateFeeType", nodeID.Substring(TREE_NODE_ID_PREFIX_ROOT.Length));
            string cmdName = LoadLocalString(STRING_RES_ID_CREATE_FEE_TYPE_CONTEXT_MENU_TITLE, typeof(FeeLibraryApplet));
            MenuCommand cmdCreate = new MenuCommand(cmdName, cmdID);
            if (cmdCreate != null)
            {
                // The entry is tied to the FeeTypeAdd access ID, so only users with that access
                // see it.
                cmdCreate.ViewAccessId = this.AccessControlIDs.FeeTypeAdd;
            }

            rootNodeCmds.Add(cmdCreate);

            result += Page.AddCommand(new CmdAddTreeContextMenuCommands(TREE_CONTROL_ID, nodeID, true, rootNodeCmds));

            return result;
        }

        /// <summary>
        /// Rebuilds a root's children: the node is reset, the collection is loaded for its class
        /// and usage, and one node is added per fee type. IDs with an invalid class do nothing.
        /// </summary>
        private Result AddFeeTypeNodes(string parentNodeID)
        {
            Result result = Result.Success;
            ApplicationFeeType feeClass = GetFeeClassFromTreeNodeID(parentNodeID);
            FeeTypeUsedFor atCostUsedFor = FeeTypeUsedFor.None;
            if (feeClass != ApplicationFeeType.Invalid)
            {
                Page.AddCommand(new CmdResetNode(TREE_CONTROL_ID, parentNodeID));

                if (feeClass == ApplicationFeeType.AtCost)
                {
                    atCostUsedFor = GetAtCostUsedForFromTreeNodeID(parentNodeID);
                }
                LoadFeeTypesCollection(feeClass, atCostUsedFor);
                IFeeTypeCollection feeTypes = (IFeeTypeCollection)CompList.GetByID(COMP_LIST_ID_FEE_TYPE_COLLECTION);
                if (feeTypes != null)
                {
                    foreach (IFeeType feeType in feeTypes)
                    {
                        result += AddFeeTypeNode(feeType, parentNodeID);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Builds the node, adds it under the parent, and then attaches its Update and Delete menu.
        /// </summary>
        private Result AddFeeTypeNode(IFeeType feeType, string parentNodeID)
        {
            Result result = Result.Success;

            TreeNodeWeb treeNode;

            result += SetupFeeTypeNode(feeType, parentNodeID, out treeNode);

            if (result.IsSuccess && treeNode != null)
            {
                result += Page.AddCommand(new CmdAddTreeNode(TREE_CONTROL_ID, parentNodeID, treeNode));
                if (result.IsSuccess)
                {
                    result += AddFeeTypeNodeContextMenu(treeNode.NodeId);
                }
            }
            return result;
        }

        private Result SetupFeeTypeNode(IFeeType feeType, string parentNodeID, out TreeNodeWeb newNode)
        {
            Result result = Result.Success;

            string nodeID = "";
            string nodeDescPrefix = "";
            string nodeName = "";

            newNode = null;

            if (parentNodeID.Length == 0)
            {
                switch (feeType.FeeClass)
                {
                    case ApplicationFeeType.AdditionalDeposit:
                        parentNodeID = string.Format("{0}{1}", TREE_NODE_ID_PREFIX_ROOT, TREE_NODE_ID_ADDL_DEPOSIT);
                        break;
                    case ApplicationFeeType.AtCost:
                        parentNodeID = string.Format("{0}{1}", TREE_NODE_ID_PREFIX_ROOT, TREE_NODE_ID_AT_COST);
                        break;
                    case ApplicationFeeType.InitialDeposit:
                        parentNodeID = string.Format("{0}{1}", TREE_NODE_ID_PREFIX_ROOT, TREE_NODE_ID_INITIAL_DEPOSIT);
                        break;
                    case ApplicationFeeType.Standard:
                        parentNodeID = string.Format("{0}{1}", TREE_NODE_ID_PREFIX_ROOT, TREE_NODE_ID_STANDARD);
                        break;
                }
            }

            switch (feeType.FeeClass)
            {
                case ApplicationFeeType.AdditionalDeposit:
                    nodeDescPrefix = TREE_NODE_ID_PREFIX_FEE_TYPE_ADDL_DEPOSIT;
                    break;
                case ApplicationFeeType.AtCost:
                    nodeDescPrefix = TREE_NODE_ID_PREFIX_FEE_TYPE_AT_COST;
                    break;
                case ApplicationFeeType.InitialDeposit:
                    nodeDescPrefix = TREE_NODE_ID_PREFIX_FEE_TYPE_INITIAL_DEPOSIT;
                    break;
                case ApplicationFeeType.Standard:
                    nodeDescPrefix = TREE_NODE_ID_PREFIX_FEE_TYPE_STANDARD;
                    break;
            }

            nodeID = string.Format("{0}{1}", nodeDescPrefix, feeType.FeeTypeKey.ToString());
            nodeName = string.Format("{0} - {1}", feeType.FeeCode, feeType.FeeDescription);
            if (nodeID.Length > 0 && nodeName.Length > 0)
            {
                newNode = new TreeNodeWeb(nodeID, nodeName);
                if (newNode != null)
                {
                    if (result.IsSuccess)
                    {
                        newNode.MightHaveChildren = false;
                        newNode.IconUrl = "page";
                    }
                }
                else
                {
                    result += new Result(this, ResultCodesApplet.FAILEDOperation, ResultSeverity.Error,
                        "Unable to create tree node in SetupFeeTypeNode().");
                }
            }
            else
            {
                result += new Result(this, ResultCodesApplet.FAILEDOperation, ResultSeverity.Error,
                    "Unable to create tree node in SetupFeeTypeNode().");
            }
            return result;
        }

        /// <summary>
        /// Update and Delete entries for a fee type node; their command IDs are the handler names
        /// OnSelectUpdateFeeType and OnSelectDeleteFeeType, and each is tied to its own access ID.
        /// </summary>
        private Result AddFeeTypeNodeContextMenu(string nodeID)
        {
            Result result = Result.Success;

            MenuCommandCollection nodeCmds = new MenuCommandCollection();
            string cmdName = LoadLocalString(STRING_RES_ID_UPDATE_FEE_TYPE_CONTEXT_MENU_TITLE, typeof(FeeLibraryApplet));
            MenuCommand cmdUpdate = new MenuCommand(cmdName, "OnSelectUpdateFeeType");
            if (cmdUpdate != null)
            {
                cmdUpdate.ViewAccessId = this.AccessControlIDs.FeeTypeUpdate;
            }

            nodeCmds.Add(cmdUpdate);

            cmdName = LoadLocalString(STRING_RES_ID_DELETE_FEE_TYPE_CONTEXT_MENU_TITLE, typeof(FeeLibraryApplet));
            MenuCommand cmdDelete = new MenuCommand(cmdName, "OnSelectDeleteFeeType");
            if (cmdDelete != null)
            {
                cmdDelete.ViewAccessId = this.AccessControlIDs.FeeTypeDelete;
            }

            nodeCmds.Add(cmdDelete);

            result += Page.AddCommand(new CmdAddTreeContextMenuCommands(TREE_CONTROL_ID, nodeID, true, nodeCmds));

            return result;
        }

        /// <summary>
        /// Adds the inspection and review sub-nodes under the at-cost root when the product
        /// supports them; each gets the create menu and an expand arrow based on whether fee types
        /// exist for it.
        /// </summary>
        private Result AddAtCostFeeTypeSubNodes()
        {
            Result result = Result.Success;
            string atCostNodeID = "";
            string atCostSubNodeID = "";
            string nodeName = "";

            atCostNodeID = string.Format("{0}{1}", TREE_NODE_ID_PREFIX_ROOT, TREE_NODE_ID_AT_COST);

            if (this.HasInspection)
            {
                atCostSubNodeID = string.Format("{0}{1}", TREE_NODE_ID_PREFIX_ROOT, TREE_NODE_ID_AT_COST_INSP);
                nodeName = LoadLocalString(STRING_RES_ID_AT_COST_INSP_TREE_NODE_TITLE, typeof(FeeLibraryApplet));

                if (atCostSubNodeID.Length > 0 && nodeName.Length > 0)
                {
                    TreeNodeWeb subNode = new TreeNodeWeb(atCostSubNodeID, nodeName);
                    if (subNode != null)
                    {
                        bool mightHaveChildren = CheckForFeeClassChildren(atCostSubNodeID);
                        if (result.IsSuccess)
                        {
                            subNode.MightHaveChildren = mightHaveChildren;
                            subNode.IconUrl = "none";
                            result += Page.AddCommand(new CmdAddTreeNode(TREE_CONTROL_ID, atCostNodeID, subNode));
                        }
                        if (result.IsSuccess)
                        {
                            result += AddRootNodeContextMenu(atCostSubNodeID);
                        }
                    }
                    else
                    {
                        result += new Result(this, ResultCodesApplet.FAILEDOperation, ResultSeverity.Error,
                            "Unable to create tree node in AddAtCostFeeTypeSubNodes().");
                    }
                }
                else
                {
                    result += new Result(this, ResultCodesApplet.FAILEDOperation, ResultSeverity.Error,
                        "Unable to create tree node in AddAtCostFeeTypeSubNodes().");
                }
            }
            if (this.HasReview)
            {
                atCostSubNodeID = string.Format("{0}{1}", TREE_NODE_ID_PREFIX_ROOT, TREE_NODE_ID_AT_COST_REVIEW);
                nodeName = LoadLocalString(STRING_RES_ID_AT_COST_REVIEW_TREE_NODE_TITLE, typeof(FeeLibraryApplet));

                if (atCostSubNodeID.Length > 0 && nodeName.Length > 0)
                {
                    TreeNodeWeb subNode = new TreeNodeWeb(atCostSubNodeID, nodeName);
                    if (subNode != null)
                    {
                        bool mightHaveChildren = CheckForFeeClassChildren(atCostSubNodeID);
                        if (result.IsSuccess)
                        {
                            subNode.MightHaveChildren = mightHaveChildren;
                            subNode.IconUrl = "none";
                            result += Page.AddCommand(new CmdAddTreeNode(TREE_CONTROL_ID, atCostNodeID, subNode));
                        }
                        if (result.IsSuccess)
                        {
                            result += AddRootNodeContextMenu(atCostSubNodeID);
                        }
                    }
                    else
                    {
                        result += new Result(this, ResultCodesApplet.FAILEDOperation, ResultSeverity.Error,
                            "Unable to create tree node in AddAtCostFeeTypeSubNodes().");
                    }
                }
                else
                {
                    result += new Result(this, ResultCodesApplet.FAILEDOperation, ResultSeverity.Error,
                        "Unable to create tree node in AddAtCostFeeTypeSubNodes().");
                }
            }
            return result;
        }

        /// <summary>
        /// Tree selection handler; it returns silently when the tree state is missing.
        /// </summary>
        public void OnSelectTreeNode()
        {
            try
            {
                TreeSelectionState treeState = GetControlValue(TREE_CONTROL_ID) as TreeSelectionState;
                if (treeState == null)
                {
                    return;
                }
                /*
                 * if OnSaveEditMode is set then cancel the tree selection and
                 * pop up the cancel edit dialog box.  Upon 'YES' remove the
                 * OnSaveEditMode = true and continue with the selection of tree node.
                 */
                if (this.OnSaveEditMode)
                {
                    // The selection is not processed now; OnCancelAddEditFeeTypeConfirmed runs
                    // this handler again after a Yes.
                    string message = LoadLocalString(STRING_CANCEL_ADD_EDIT_FEE_TYPE_MSG, typeof(FeeLibraryApplet));
                    OpenMessageBox(message, CmdShowMessageBox.MessageBoxType.YesNo,
                        new EventDelegate(OnCancelAddEditFeeTypeConfirmed), CmdShowMessageBox.MessageBoxButton.No);
                    return;
                }
                //Determine Node Type and Call Handler
                string nodeID = treeState.ActionNodeId;
                if (nodeID != null)
                {
                    // Roots and at-cost sub-nodes both start with "ROOT@@" and show the fee types
                    // grid; every other node is treated as a fee type node.
                    if (nodeID.StartsWith(TREE_NODE_ID_PREFIX_ROOT))
                    {
                        OnSelectRootTreeNode(nodeID);
                    }
                    else
                    {
                        OnSelectFeeTypeTreeNode(nodeID);
                    }
                }
            }
            catch (Exception err)
            {
                OpenErrorBox(err);
            }
        }

        /// <summary>
        /// Callback of the leave-edit prompt; the answer is compared case-insensitively with "YES",
        /// and on yes the edit flag is cleared before OnSelectTreeNode runs again, so the prompt
        /// does not reappear.
        /// </summary>
        public Result OnCancelAddEditFeeTypeConfirmed(params object[] obj)
        {
            Result result = Result.Success; ;
            if (obj.Length > 0 && obj[0].ToString().ToUpper().Equals("YES"))
            {
                this.OnSaveEditMode = false;
                OnSelectTreeNode();
            }
            return result;
        }

        /// <summary>
        /// Shows the fee types grid for a root or at-cost sub-node. The grid page is swapped in
        /// first because setting the title, loading rows and applying settings all look up the grid
        /// control.
        /// </summary>
        public void OnSelectRootTreeNode(string selectedNodeID)
        {
            Result result = Result.Success;
            ApplicationFeeType feeClass = ApplicationFeeType.Invalid;
            FeeTypeUsedFor atCostUsedFor = FeeTypeUsedFor.None;
            try
            {
                // In "View" mode OnCancelEdit matches neither of its branches and only clears the
                // edit flag.
                this.SaveStateValue(STATE_VALUE_ID_TREE_VIEW_MODE, "View");
                EnableNavBarButtons(false, false);

                //Set the Applet User Control for To Display the FeeType Grid
                CmdSwapView swapView;
                SwapView(TREE_NODE_DETAIL_UCC_ID,
                    Path.Combine(PagePath, "FeeApplet/FeeLibraryApplet/FeeLibraryFeeTypesGridPage.ascx"), out swapView);

                feeClass = GetFeeClassFromTreeNodeID(selectedNodeID);
                if (feeClass == ApplicationFeeType.AtCost)
                {
                    atCostUsedFor = GetAtCostUsedForFromTreeNodeID(selectedNodeID);
                }

                //Set the Grid Title to the FeeClass Type
                if (result.IsSuccess)
                {
                    SetFeeTypesGridTitle(feeClass, atCostUsedFor);
                    LoadFeeTypesGrid(feeClass, atCostUsedFor);
                    SetFeeTypesGridSettings(feeClass, atCostUsedFor);
                }
            }
            catch (Exception err)
            {
                OpenErrorBox(err);
            }
        }

        /// <summary>
        /// Shows a fee type read-only: Update mode is set, the node ID is saved for a later
        /// replace, the fee type and its versions are loaded by the key in the node ID, and the
        /// class edit page is swapped in with fields locked.
        /// </summary>
        public void OnSelectFeeTypeTreeNode(string selectedNodeID)
        {
            Result result = Result.Success;
            ApplicationFeeType feeClass = ApplicationFeeType.Invalid;
            IFeeType feeType = (IFeeType)CompList.GetByID(COMP_LIST_ID_FEE_TYPE);
            string mode = (string)GetStateValue(STATE_VALUE_ID_TREE_VIEW_MODE);

            try
            {
                feeClass = GetFeeClassFromTreeNodeID(selectedNodeID);

                this.SaveStateValue(STATE_VALUE_ID_TREE_VIEW_MODE, "Update");
                this.SaveStateValue(STATE_VALUE_ID_SELECTED_NODE_ID, selectedNodeID);

                EnableNavBarButtons(true, false);

                if (feeType != null)
                {
                    feeType.Clear();
                    // GetFeeTypeKeyFromNodeID throws for IDs that are not fee type nodes; the
                    // exception is caught below and shown.
                    feeType.FeeTypeKey = GetFeeTypeKeyFromNodeID(selectedNodeID);
                    feeType.LoadByKey();
                    feeType.FeeTypeVersions.Load();

                    // Without job estimation support the flag is forced off on the loaded
                    // component only.
                    if (this.HasJobEstimation == false)
                    {
                        feeType.UseInJobEstimation = false;
                    }

                    result += SwapFeeTypeEditPage(feeClass, false);
                }
            }
            catch (Exception err)
            {
                OpenErrorBox(err);
            }
        }

        /// <summary>
        /// Children are loaded on expand, and only root-prefixed nodes have children to load.
        /// </summary>
        public void OnExpandTreeNode()
        {
            try
            {
                TreeSelectionState treeState = GetControlValue(TREE_CONTROL_ID) as TreeSelectionState;
                if (treeState == null)
                {
                    return;
                }
                string nodeID = treeState.ActionNodeId;
                if (nodeID != null && nodeID.StartsWith(TREE_NODE_ID_PREFIX_ROOT))
                {
                    AddFeeTypeNodes(nodeID);
                }
            }
            catch (Exception err)
            {
                OpenErrorBox(err);
            }
        }

        /// <summary>
        /// Sets the grid title through client script; the English text chosen per class is replaced
        /// by the resource lookup, so the resource ID is what decides the title.
        /// </summary>
        private Result SetFeeTypesGridTitle(ApplicationFeeType FeeClass, FeeTypeUsedFor AtCostUsedFor)
        {
            Result result = Result.Success;
            string gridTitle = "";
            string gridTitleResID = "";
            switch (FeeClass)
            {
                case ApplicationFeeType.AdditionalDeposit:
                    gridTitle = "Additional Deposit Fees";
                    gridTitleResID = STRING_RES_ID_ADDL_DEPOSIT_FEE_TYPES_GRID_TITLE;
                    break;
                case ApplicationFeeType.AtCost:
                    switch (AtCostUsedFor)
                    {
                        case FeeTypeUsedFor.Inspection:
                            gridTitle = "At Cost Fees - Inspection";
                            gridTitleResID = STRING_RES_ID_AT_COST_INSP_FEE_TYPES_GRID_TITLE;
                            break;
                        case FeeTypeUsedFor.Review:
                            gridTitle = "At Cost Fees - Review";
                            gridTitleResID = STRING_RES_ID_AT_COST_REVIEW_FEE_TYPES_GRID_TITLE;
                            break;
                        default:
                            gridTitle = "At Cost Fees";
                            gridTitleResID = STRING_RES_ID_AT_COST_FEE_TYPES_GRID_TITLE;
                            break;
                    }
                    break;
                case ApplicationFeeType.InitialDeposit:
                    gridTitle = "Initial Deposit Fees";
                    gridTitleResID = STRING_RES_ID_INITIAL_DEPOSIT_FEE_TYPES_GRID_TITLE;
                    break;
                case ApplicationFeeType.Standard:
                    gridTitle = "Standard Fees";
                    gridTitleResID = STRING_RES_ID_STANDARD_FEE_TYPES_GRID_TITLE;
                    break;
            }

            gridTitle = LoadLocalString(gridTitleResID, typeof(FeeLibraryApplet));

            string decoratedFeeTypeGrid = GetDecoratedName("gFeeTypes");
            if (decoratedFeeTypeGrid != null)
            {
                string findControlScript = ControlUtils.GetFindControlScript("feeTypesGrid", decoratedFeeTypeGrid);
                // The title is placed inside double quotes in the generated script.
                string setTitleScript = string.Format("feeTypesGrid.setTitle(\"{0}\");", gridTitle);
                Page.AddCommand(new CmdRenderScript(string.Format("{0}{1}", findControlScript, setTitleScript)));
            }
            return result;
        }

        /// <summary>
        /// Decides a node's expand arrow; it starts as true, so an invalid class or a missing
        /// collection still shows the node as expandable. Otherwise any fee type for the class
        /// makes it true.
        /// </summary>
        private bool CheckForFeeClassChildren(string nodeID)
        {
            bool has = true;

            ApplicationFeeType feeClass = ApplicationFeeType.Invalid;
            FeeTypeUsedFor atCostUsedFor = FeeTypeUsedFor.None;

            feeClass = GetFeeClassFromTreeNodeID(nodeID);
            if (feeClass != ApplicationFeeType.Invalid)
            {
                if (feeClass == ApplicationFeeType.AtCost)
                {
                    atCostUsedFor = GetAtCostUsedForFromTreeNodeID(nodeID);
                }
                LoadFeeTypesCollection(feeClass, atCostUsedFor);
                IFeeTypeCollection feeTypes = (IFeeTypeCollection)CompList.GetByID(COMP_LIST_ID_FEE_TYPE_COLLECTION);
                if (feeTypes != null)
                {
                    if (feeTypes.Count > 0)
                    {
                        has = true;
                    }
                    else
                    {
                        has = false;
                    }
                }
            }
            return has;
        }

        /// <summary>
        /// Loads the shared collection for one family, class and usage; each call overwrites what
        /// the previous caller loaded, so grid and node builders read it right after their own
        /// load.
        /// </summary>
        private Result LoadFeeTypesCollection(ApplicationFeeType feeClass, FeeTypeUsedFor atCostUsedFor)
        {
            Result result = Result.Success;

            IFeeTypeCollection feeTypes = (IFeeTypeCollection)CompList.GetByID(COMP_LIST_ID_FEE_TYPE_COLLECTION);
            if (feeTypes != null)
            {
                feeTypes.Load(this.CdrProductFamily, feeClass, atCostUsedFor);
            }
            else
            {
                result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error,
                    "Unable to retrieve the FeeTypes business object in LoadFeeTypesGrid().");
            }

            return result;
        }

        private Result LoadFeeTypesGrid(ApplicationFeeType feeClass, FeeTypeUsedFor atCostUsedFor)
        {
            Result result = Result.Success;

            result += LoadFeeTypesCollection(feeClass, atCostUsedFor);
            if (result.IsSuccess)
            {
                GridState state = (GridState)GetControlValueContaining("gFeeTypes");
                if (state != null)
                {
                    state.Refresh(true);
                }
            }
            return result;
        }

        /// <summary>
        /// Enables grid add by FeeTypeAdd access except for the at-cost root with no usage, where
        /// CanAdd is left unchanged; then saves class and usage for the grid's add handler.
        /// </summary>
        private Result SetFeeTypesGridSettings(ApplicationFeeType feeClass, FeeTypeUsedFor atCostUsedFor)
        {
            Result result = Result.Success;
            if (result.IsSuccess)
            {
                Grid feeGrid = (Grid)FindControl(GetDecoratedName("gFeeTypes"));
                if (feeGrid != null)
                {
                    if (feeClass != ApplicationFeeType.AtCost || atCostUsedFor != FeeTypeUsedFor.None)
                    {
                        feeGrid.CanAdd = CurrentUser.HasAccess(this.AccessControlIDs.FeeTypeAdd);
                    }
                }
            }

            this.SaveStateValue(STATE_VALUE_ID_FEETYPESGRID_FEECLASS, feeClass);
            this.SaveStateValue(STATE_VALUE_ID_FEETYPESGRID_ATCOSTUSEDFOR, atCostUsedFor);

            return result;
        }

        private ApplicationFeeType GetFeeClassFromTreeNodeID(string nodeID)
        {
            ApplicationFeeType result = ApplicationFeeType.Invalid;

            if (nodeID.StartsWith(TREE_NODE_ID_PREFIX_ROOT) && nodeID.EndsWith(TREE_NODE_ID_ADDL_DEPOSIT)
                || nodeID.StartsWith(TREE_NODE_ID_PREFIX_FEE_TYPE_ADDL_DEPOSIT))
            {
                result = ApplicationFeeType.AdditionalDeposit;
            }
            else if (nodeID.StartsWith(TREE_NODE_ID_PREFIX_ROOT) && nodeID.Contains(TREE_NODE_ID_AT_COST)
                || nodeID.StartsWith(TREE_NODE_ID_PREFIX_FEE_TYPE_AT_COST))
            {
                result = ApplicationFeeType.AtCost;
            }
            else if (nodeID.StartsWith(TREE_NODE_ID_PREFIX_ROOT) && nodeID.EndsWith(TREE_NODE_ID_INITIAL_DEPOSIT)
                || nodeID.StartsWith(TREE_NODE_ID_PREFIX_FEE_TYPE_INITIAL_DEPOSIT))
            {
                result = ApplicationFeeType.InitialDeposit;
            }
            else if (nodeID.StartsWith(TREE_NODE_ID_PREFIX_ROOT) && nodeID.EndsWith(TREE_NODE_ID_STANDARD)
                || nodeID.StartsWith(TREE_NODE_ID_PREFIX_FEE_TYPE_STANDARD))
            {
                result = ApplicationFeeType.Standard;
            }
            return result;
        }

        private FeeTypeUsedFor GetAtCostUsedForFromTreeNodeID(string nodeID)
        {
            FeeTypeUsedFor result = FeeTypeUsedFor.None;

            if (nodeID.StartsWith(TREE_NODE_ID_PREFIX_ROOT) && nodeID.EndsWith(TREE_NODE_ID_AT_COST_INSP)
                || nodeID.StartsWith(TREE_NODE_ID_PREFIX_FEE_TYPE_AT_COST))
            {
                result = FeeTypeUsedFor.Inspection;
            }
            else if (nodeID.StartsWith(TREE_NODE_ID_PREFIX_ROOT) && nodeID.Contains(TREE_NODE_ID_AT_COST_REVIEW)
                || nodeID.StartsWith(TREE_NODE_ID_PREFIX_FEE_TYPE_AT_COST))
            {
                result = FeeTypeUsedFor.Review;
            }
            return result;
        }

        /// <summary>
        /// Edit is forced off without the FeeTypeUpdate access ID; the commands take a disabled
        /// flag, hence the negations.
        /// </summary>
        private void EnableNavBarButtons(bool editEnabled, bool saveCancelEnabled)
        {
            if (!CurrentUser.HasAccess(this.AccessControlIDs.FeeTypeUpdate))
            {
                editEnabled = false;
            }
            this.Page.AddCommand(new CmdSetInternalButtonDisabled(EDIT_BUTTON_ID, !editEnabled));
            this.Page.AddCommand(new CmdSetInternalButtonDisabled(SAVE_BUTTON_ID, !saveCancelEnabled));
            this.Page.AddCommand(new CmdSetInternalButtonDisabled(CANCEL_BUTTON_ID, !saveCancelEnabled));
        }

        /// <summary>
        /// Sets the Edit button's alternate state to the requested mode. The version date box stays
        /// disabled in every mode, with its popup turned off.
        /// </summary>
        private void EnableFeeTypeEditFields(bool enable)
        {
            Page.AddCommand(new CmdSetInternalButtonAlternateState(VContext.ViewID, EDIT_BUTTON_ID, enable));
            EnableControl("ebVersionDate", false);
            Page.AddCommand(new CmdSetControlAttribute("ebVersionDate", "ShowPopupWhenDisabled", false));
        }

        private int GetFeeTypeKeyFromNodeID(string nodeID)
        {
            int feeTypeKey = 1; //NULL KEY

            ApplicationFeeType feeClass = ApplicationFeeType.Invalid;
            string nodeIDPrefix = "";
            string strFeeTypeKey = "";

            feeClass = GetFeeClassFromTreeNodeID(nodeID);
            switch (feeClass)
            {
                case ApplicationFeeType.AdditionalDeposit:
                    nodeIDPrefix = TREE_NODE_ID_PREFIX_FEE_TYPE_ADDL_DEPOSIT;
                    break;
                case ApplicationFeeType.AtCost:
                    nodeIDPrefix = TREE_NODE_ID_PREFIX_FEE_TYPE_AT_COST;
                    break;
                case ApplicationFeeType.InitialDeposit:
                    nodeIDPrefix = TREE_NODE_ID_PREFIX_FEE_TYPE_INITIAL_DEPOSIT;
                    break;
                case ApplicationFeeType.Standard:
                    nodeIDPrefix = TREE_NODE_ID_PREFIX_FEE_TYPE_STANDARD;
                    break;
            }
            strFeeTypeKey = nodeID.Substring(nodeIDPrefix.Length);
            feeTypeKey = int.Parse(strFeeTypeKey);

            return feeTypeKey;
        }

        /// <summary>
        /// These helpers show or hide a control only when it is found and of the expected type;
        /// otherwise they do nothing.
        /// </summary>
        private void ShowEditBox(string editBoxID, bool show)
        {
            EditBox editBox = FindControl(editBoxID) as EditBox;
            if (editBox != null)
            {
                editBox.Visible = show;
            }
        }

        private void ShowCheckBox(string checkBoxID, bool show)
        {
            CheckBox checkBox = FindControl(checkBoxID) as CheckBox;
            if (checkBox != null)
            {
                checkBox.Visible = show;
            }
        }

        private void ShowGroupBox(string groupBoxID, bool show)
        {
            GroupBox groupBox = FindControl(groupBoxID) as GroupBox;
            if (groupBox != null)
            {
                groupBox.Visible = show;
            }
        }

        /// <summary>
        /// Swaps in the edit page for the class and, if that worked, sets the job estimation check
        /// box, the field state and the licence-based layout. The temporary version key counter is
        /// reset to 1 in every case.
        /// </summary>
        private Result SwapFeeTypeEditPage(ApplicationFeeType feeclass, bool enableFields)
        {
            Result result = Result.Success;
            string uccPageName = "";
            switch (feeclass)
            {
                case ApplicationFeeType.AdditionalDeposit:
                    uccPageName = "FeeApplet/FeeLibraryApplet/FeeLibraryAddlDepositFeeTypeEditPage.ascx";
                    break;
                case ApplicationFeeType.AtCost:
                    uccPageName = "FeeApplet/FeeLibraryApplet/FeeLibraryAtCostFeeTypeEditPage.ascx";
                    break;
                case ApplicationFeeType.InitialDeposit:
                    uccPageName = "FeeApplet/FeeLibraryApplet/FeeLibraryInitialDepositFeeTypeEditPage.ascx";
                    break;
                case ApplicationFeeType.Standard:
                    uccPageName = "FeeApplet/FeeLibraryApplet/FeeLibraryStandardFeeTypeEditPage.ascx";
                    break;
            }
            CmdSwapView swapView;
            result += SwapView(TREE_NODE_DETAIL_UCC_ID, Path.Combine(PagePath, uccPageName), out swapView);
            if (result.IsSuccess)
            {
                ShowCheckBox("cbUseInJobEstimation", this.HasJobEstimation);

                EnableFeeTypeEditFields(enableFields);

                result += SetViewBasedOnCDRBillingLicense(feeclass);
            }
            this.SaveStateValue(STATE_VALUE_ID_TEMP_FEE_TYPE_VER_KEY, 1); //Temp key starting point;
            return result;
        }

        /// <summary>
        /// Returns the tree's action node ID, or the default string with an error result when no
        /// tree state is available. The direct cast throws if the control value is of another type.
        /// </summary>
        private Result GetSelectedNode(out string SelectedNodeID)
        {
            Result result = Result.Success;
            SelectedNodeID = NullDefault.StringDefault;
            string selectedNodeID = NullDefault.StringDefault;
            TreeSelectionState treeState = (TreeSelectionState)GetControlValue(TREE_CONTROL_ID);
            if (treeState != null)
            {
                selectedNodeID = treeState.ActionNodeId;
            }
            else
            {
                result += new Result(this, ResultCodesApplet.NOTreeState, ResultSeverity.Error,
                    "Tree State couldnot be get in GetNodeIDForSelectedNode().");
            }
            SelectedNodeID = selectedNodeID;
            return result;
        }

        /// <summary>
        /// Deletes the fee type of the tree's action node after reloading it by key; on success its
        /// node is removed, the detail area blanked and the nav buttons turned off.
        /// </summary>
        private Result DeleteFeeType()
        {
            Result result = Result.Success;
            string selectedNodeID = NullDefault.StringDefault;
            IFeeType feeType = (IFeeType)CompList.GetByID(COMP_LIST_ID_FEE_TYPE);

            try
            {
                if (feeType != null)
                {
                    result += GetSelectedNode(out selectedNodeID);
                    if (result.IsSuccess)
                    {
                        feeType.Clear();
                        feeType.FeeTypeKey = GetFeeTypeKeyFromNodeID(selectedNodeID);
                        feeType.LoadByKey();

                        // The delete result replaces the running result.
                        result = feeType.Delete();
                    }
                    if (result.IsSuccess)
                    {
                        result += Page.AddCommand(new CmdTreeDeleteNode(TREE_CONTROL_ID, selectedNodeID));

                        CmdSwapView swapView;
                        SwapView(TREE_NODE_DETAIL_UCC_ID,
                            Path.Combine(PagePath, "FeeApplet/FeeLibraryApplet/FeeLibraryBlankPage.ascx"), out swapView);

                        EnableNavBarButtons(false, false);
                    }
                }
                else
                {
                    result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error,
                        "Unable to retrieve the FeeType business object in OnSelectDeleteFeeType().");
                }
            }
            catch (Exception err)
            {
                OpenErrorBox(err);
            }
            return result;
        }

        /// <summary>
        /// Sets up the version dialog when its page loads. In Update mode the drop-downs are preset
        /// from the version before the type handlers run, so the right sub-pages appear; in Add
        /// mode the handlers read whatever the drop-downs currently hold.
        /// </summary>
        private Result InitializeFeeTypeVersionEditPage()
        {
            Result result = Result.Success;

            IFeeType feeType = (IFeeType)CompList.GetByID(COMP_LIST_ID_FEE_TYPE);
            IFeeTypeVersion feeTypeVer = (IFeeTypeVersion)CompList.GetByID(COMP_LIST_ID_FEE_TYPE_VERSION);
            string mode = (string)GetStateValue(STATE_VALUE_ID_FEE_TYPE_VER_EDIT_MODE);

            if (feeType != null && feeTypeVer != null)
            {
                // The minimum and maximum boxes follow the version's flags, matching what the
                // check box handlers do when toggled.
                EnableControl("ebMinFeeAmt", feeTypeVer.UseMinimumFeeAmount);

                EnableControl("ebMaxFeeAmt", feeTypeVer.UseMaximumFeeAmount);
                if (mode.CompareTo("Update") == 0)
                {
                    SetControlValue(GetDecoratedName("ddbValueType"), feeTypeVer.ValueCalculationType.ToString());
                }
                OnSelectFeeTypeVersionValueCalcType();
                if (mode.CompareTo("Update") == 0)
                {
                    SetControlValue(GetDecoratedName("ddbQtyType"), feeTypeVer.QuantityCalculationType.ToString());
                }
                OnSelectFeeTypeVersionQtyCalcType();
                // Standard fee types not used in job estimation get a "Rate Code" option whose
                // value "RateTable" matches the enum name the value type handler compares against;
                // the option is added after that handler has already run here.
                if (feeType.FeeClass == ApplicationFeeType.Standard && feeType.UseInJobEstimation == false)
                {
                    DropDownBox ddbValueType = (DropDownBox)FindControl(GetDecoratedName("ddbValueType"));
                    DropDownItem ddiValueType = new DropDownItem();
                    if (ddbValueType != null && ddiValueType != null)
                    {
                        ddiValueType.ID = "ddiValueRateTable";
                        ddiValueType.Value = "RateTable";
                        ddiValueType.Text = "Rate Code";
                        ddbValueType.Items.Add(ddiValueType);
                    }
                    // The minimum balance group appears only for initial deposit fee types, whose
                    // type handler then runs.
                    this.ShowGroupBox("gbMinBalance", false);
                }
                else if (feeType.FeeClass == ApplicationFeeType.InitialDeposit)
                {
                    this.ShowGroupBox("gbMinBalance", true);
                    if (mode.CompareTo("Update") == 0)
                    {
                        SetControlValue(GetDecoratedName("ddbMinBalanceType"),
                            feeTypeVer.MinimumBalanceCalculationType.ToString());
                    }
                    OnSelectFeeTypeVersionMinBalanceCalcType();
                }
                else
                {
                    this.ShowGroupBox("gbMinBalance", false);
                }
            }
            else
            {
                result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error,
                    "Unable to retrieve the FeeType or FeeTypeVersion business object in InitializeFeeTypeVersionEditPage().");
            }
            return result;
        }

        /// <summary>
        /// Public because CloseModalView names it as the callback after a version save;
        /// OnDeleteFeeTypeVersion also calls it.
        /// </summary>
        public Result RefreshFeeTypeVersionsGrid()
        {
            Result result = Result.Success;
            GridState feeTypeVersionsGridState = (GridState)GetControlValueContaining("gFeeTypeVersions");
            if (feeTypeVersionsGridState != null)
            {
                result += feeTypeVersionsGridState.Refresh(true);
            }
            return result;
        }

        /// <summary>
        /// Accepts the moniker box text if it resolves as a moniker and is either the application
        /// moniker or a linked child moniker. Linked rows are rebuilt on every call and compared as
        /// "owner.moniker": owner "XYZ" with stored moniker "     Fam.Table" gives "XYZ.Fam.Table"
        /// after trimming.
        /// </summary>
        public bool IsMonikerValid()
        {
            bool isValid = false;
            string clist = "";
            Result result = Result.Success;
            string monikerControlID = "ebVersionDateMoniker";
            clist = (string)GetControlValueContaining(monikerControlID);
            if (clist.Length > 0)
            {
                Moniker moniker = null;
                result = ServerApplication.GetMoniker(clist, ref moniker);
                if (result.IsSuccess && result.IsNoDataFound == false)
                {
                    if (clist.CompareTo(this.ApplicationBOMoniker) == 0)
                    {
                        isValid = true;
                    }
                    else
                    {
                        result = this.LoadLinkedMonikerDataTable();
                        if (result.IsSuccess)
                        {
                            DataTable dataTable = (DataTable)GetStateValue(STATE_VALUE_ID_MONIKER_DATATABLE);
                            if (dataTable != null)
                            {
                                foreach (DataRow row in dataTable.Rows)
                                {
                                    string agency = row["GdColMoniker"].ToString().Trim();
                                    string monikerName = string.Format("{0}.{1}", row["GdColAgency"], agency);
                                    if (monikerName.CompareTo(clist) == 0)
                                    {
                                        isValid = true;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return isValid;
        }

        /// <summary>
        /// Checks the moniker and property pair for the version date: both empty is valid; a
        /// property without a moniker, an unaccepted moniker or a missing property is not.
        /// Otherwise the property is tested by setting today's date on a new component of that
        /// moniker. The moniker check reads the edit box, not objectMoniker.
        /// </summary>
        public bool AreMonikerPropertyValid(string objectMoniker, string objectProperty)
        {
            bool result = false;
            string errorMsg = "";
            if (objectMoniker.Length > 0)
            {
                if (IsMonikerValid())
                {
                    if (objectProperty.Length > 0)
                    {
                        IComponent tempComponent = NewComponent(objectMoniker, CurrentUser);
                        if (tempComponent != null)
                        {
                            DateTime assumePropertyType = ServerApplication.GetDateToday();
                            Result tempResult = tempComponent.SetProperty(objectProperty, assumePropertyType);
                            if (tempResult.IsSuccess)
                            {
                                result = true;
                            }
                            else
                            {
                                long resultCode = tempResult.Code;
                                // Codes 11016 and 11017 get fixed texts, property not valid and
                                // not a date; any other failure shows the result's own
                                // description.
                                if (resultCode <= 11017L && resultCode >= 11016L)
                                {
                                    switch (resultCode - 11016L)
                                    {
                                        case 0:
                                            errorMsg = "The property is not valid for the moniker";
                                            break;
                                        case 1:
                                            errorMsg = "The property must be a date field";
                                            break;
                                    }
                                }
                                else
                                {
                                    errorMsg = tempResult.Description;
                                }
                                SetValidationMessage(GetDecoratedName("ebVersionDateProperty"), errorMsg);
                            }
                        }
                    }
                    else
                    {
                        errorMsg = "A property must be specified if a moniker is specified";
                        SetValidationMessage(GetDecoratedName("ebVersionDateProperty"), errorMsg);
                    }
                }
                else
                {
                    errorMsg = LoadLocalString(STRING_RES_ID_NO_VALID_MONIKER_MSG, typeof(FeeLibraryApplet));
                    SetValidationMessage(GetDecoratedName("ebVersionDateMoniker"), errorMsg);
                }
            }
            else if (objectMoniker.Length == 0 && objectProperty.Length > 0)
            {
                errorMsg = LoadLocalString(STRING_RES_ID_NO_VALID_MONIKER_MSG, typeof(FeeLibraryApplet));
                SetValidationMessage(GetDecoratedName("ebVersionDateMoniker"), errorMsg);
            }
            else if (objectProperty.Length == 0 && objectMoniker.Length == 0)
            {
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Normalises a moniker before finding linked objects: an "I" right after the last dot and
        /// a trailing "collection" are removed, so "A.B.IFeeTypeCollection" becomes "A.B.FeeType".
        /// </summary>
        private ArrayList GetLinkedAgencyMonikers(string welririxMoniker)
        {
            Result result = Result.Success;

            ArrayList agencyMonikers = new ArrayList(0);
            ArrayList columns = new ArrayList(0);
            int pos = welririxMoniker.LastIndexOf('.');
            if (welririxMoniker[pos + 1] == 'I')
            {
                welririxMoniker = welririxMoniker.Substring(0, pos + 1) + welririxMoniker.Substring(pos + 2);
            }
            if (welririxMoniker.ToLower().EndsWith("collection"))
            {
                welririxMoniker = welririxMoniker.Substring(0, welririxMoniker.Length - 10);
            }
            MDStaticHelp.FindLinkedObjects(this.CurrentUser.GetProvider(), Moniker.GetFamilyName(welririxMoniker), Moniker.GetCompName(welririxMoniker), true, ref agencyMonikers);

            if (agencyMonikers != null)
            {
                foreach (string agencyMoniker in agencyMonikers)
                {
                    string agencyMonikerTarget = agencyMoniker;
                }
            }
            return agencyMonikers;
        }

        /// <summary>
        /// Picks the value formula signature and access IDs: "CalcValue" for every class but at
        /// cost, and "InspectionAtCostFeeValue" or "ReviewAtCostFeeValue" for at cost by usage. At
        /// cost with no usage leaves the name empty and the IDs 0.
        /// </summary>
        private string GetValueFormulaMethodInfo(out string FormulaName, out int AddAccessID, out int UpdateAccessID, out int DeleteAccessID)
        {
            IFeeType feeType = (IFeeType)CompList.GetByID(COMP_LIST_ID_FEE_TYPE);
            FormulaName = "";
            AddAccessID = 0;
            UpdateAccessID = 0;
            DeleteAccessID = 0;
            if (feeType != null)
            {
                if (feeType.FeeClass == ApplicationFeeType.AtCost)
                {
                    switch (feeType.AtCostUsedFor)
                    {
                        case FeeTypeUsedFor.Inspection:
                            FormulaName = "InspectionAtCostFeeValue";
                            AddAccessID = AccessControlIDs.InspAtCostValueFormulaAdd;
                            UpdateAccessID = AccessControlIDs.InspAtCostValueFormulaUpdate;
                            DeleteAccessID = AccessControlIDs.InspAtCostValueFormulaDelete;
                            break;
                        case FeeTypeUsedFor.Review:
                            FormulaName = "ReviewAtCostFeeValue";
                            AddAccessID = AccessControlIDs.RevAtCostValueFormulaAdd;
                            UpdateAccessID = AccessControlIDs.RevAtCostValueFormulaUpdate;
                            DeleteAccessID = AccessControlIDs.RevAtCostValueFormulaDelete;
                            break;
                    }
                }
                else
                {
                    FormulaName = "CalcValue";
                    AddAccessID = AccessControlIDs.ValueFormulaAdd;
                    UpdateAccessID = AccessControlIDs.ValueFormulaUpdate;
                    DeleteAccessID = AccessControlIDs.ValueFormulaDelete;
                }
            }
            return FormulaName;
        }

        /// <summary>
        /// Gives the same names as GetValueFormulaMethodInfo without access IDs;
        /// OnSaveFeeTypeVersion uses it to name a newly looked-up value formula event, so both must
        /// stay in step.
        /// </summary>
        private string GetValueFormulaMethodName()
        {
            string formulaName = "";
            IFeeType feeType = (IFeeType)CompList.GetByID(COMP_LIST_ID_FEE_TYPE);
            if (feeType != null)
            {
                if (feeType.FeeClass == ApplicationFeeType.AtCost)
                {
                    switch (feeType.AtCostUsedFor)
                    {
                        case FeeTypeUsedFor.Inspection:
                            formulaName = "InspectionAtCostFeeValue";
                            break;
                        case FeeTypeUsedFor.Review:
                            formulaName = "ReviewAtCostFeeValue";
                            break;
                    }
                }
                else
                {
                    formulaName = "CalcValue";
                }
            }
            return formulaName;
        }

        /// <summary>
        /// Quantity counterpart of GetValueFormulaMethodInfo, with "CalcQuantity",
        /// "InspectionAtCostFeeQty" and "ReviewAtCostFeeQty".
        /// </summary>
        private string GetQuantityFormulaMethodInfo(out string FormulaName, out int AddAccessID, out int UpdateAccessID, out int DeleteAccessID)
        {
            IFeeType feeType = (IFeeType)CompList.GetByID(COMP_LIST_ID_FEE_TYPE);
            FormulaName = "";
            AddAccessID = 0;
            UpdateAccessID = 0;
            DeleteAccessID = 0;
            if (feeType != null)
            {
                if (feeType.FeeClass == ApplicationFeeType.AtCost)
                {
                    switch (feeType.AtCostUsedFor)
                    {
                        case FeeTypeUsedFor.Inspection:
                            FormulaName = "InspectionAtCostFeeQty";
                            AddAccessID = AccessControlIDs.InspAtCostQtyFormulaAdd;
                            UpdateAccessID = AccessControlIDs.InspAtCostQtyFormulaUpdate;
                            DeleteAccessID = AccessControlIDs.InspAtCostQtyFormulaDelete;
                            break;
                        case FeeTypeUsedFor.Review:
                            FormulaName = "ReviewAtCostFeeQty";
                            AddAccessID = AccessControlIDs.RevAtCostQtyFormulaAdd;
                            UpdateAccessID = AccessControlIDs.RevAtCostQtyFormulaUpdate;
                            DeleteAccessID = AccessControlIDs.RevAtCostQtyFormulaDelete;
                            break;
                    }
                }
                else
                {
                    FormulaName = "CalcQuantity";
                    AddAccessID = AccessControlIDs.QtyFormulaAdd;
                    UpdateAccessID = AccessControlIDs.QtyFormulaUpdate;
                    DeleteAccessID = AccessControlIDs.QtyFormulaDelete;
                }
            }
            return FormulaName;
        }

        /// <summary>
        /// Names only, used for new quantity formula events; must stay in step with
        /// GetQuantityFormulaMethodInfo.
        /// </summary>
        private string GetQuantityFormulaMethodName()
        {
            string formulaName = "";
            IFeeType feeType = (IFeeType)CompList.GetByID(COMP_LIST_ID_FEE_TYPE);
            if (feeType != null)
            {
                if (feeType.FeeClass == ApplicationFeeType.AtCost)
                {
                    switch (feeType.AtCostUsedFor)
                    {
                        case FeeTypeUsedFor.Inspection:
                            formulaName = "InspectionAtCostFeeQty";
                            break;
                        case FeeTypeUsedFor.Review:
                            formulaName = "ReviewAtCostFeeQty";
                            break;
                    }
                }
                else
                {
                    formulaName = "CalcQuantity";
                }
            }
            return formulaName;
        }

        /// <summary>
        /// Rebuilds the linked-moniker table from the application moniker and then the detail
        /// moniker; the second pass runs only if the first succeeded, and the table is saved back
        /// either way. With no table in state nothing happens.
        /// </summary>
        public Result LoadLinkedMonikerDataTable()
        {
            Result result = Result.Success;
            DataTable dataTable = (DataTable)GetStateValue(STATE_VALUE_ID_MONIKER_DATATABLE);
            if (dataTable != null)
            {
                dataTable.Clear();
                result += PopulateLinkedMonikerDataTable(this.ApplicationBOMoniker, ref dataTable);
                if (result.IsSuccess)
                {
                    result += PopulateLinkedMonikerDataTable(this.ApplicationDetailBOMoniker, ref dataTable);
                }
                this.SaveStateValue(STATE_VALUE_ID_MONIKER_DATATABLE, dataTable);
            }
            return result;
        }

        /// <summary>
        /// Adds to the table every child table that has a single-column foreign key to the given
        /// moniker's table, limited to one-to-one and many-to-one links and excluding families
        /// owned by WELRIRIX. Oracle uses "||" for string concatenation, other providers "+".
        /// </summary>
        public Result PopulateLinkedMonikerDataTable(string moniker, ref DataTable dataTable)
        {
            // ParseMoniker splits the moniker; piece 1 is matched against the parent family name
            // and piece 2 against the parent table ID, both upper-cased with single quotes
            // doubled. LINK.COLORDER = 1 takes only the first column of each foreign key.
            Result result = Result.Success;
            DataSet dataSet = null;
            string addOperator = "+";
            if (CurrentUser.GetProvider().PlatformVendor == PlatformVendor.Oracle)
            {
                addOperator = "||";
            }
            string[] piecesOfMoniker = AgencyCompLinkManager.ParseMoniker(moniker);
            //Get list of Parent Tables based on CDR Product Family
            string sql = "SELECT ";
            sql += "PF.OWNER ChildsProductFamilyOwner, ";
            sql += "PF.NAME " + addOperator + " '.' " + addOperator + " TBL.COMMONID ChildTableMoniker, ";
            sql += "TBL.TABLEKEY ChildTableKey, ";
            sql += "PF.PRODFAMILYKEY ChildFamilyKey, ";
            sql += "COL.COMMONID ChildLinkProperty, ";
            sql += "REFPF.OWNER ParentsProductFamilyOwner, ";
            sql += "REFPF.NAME " + addOperator + " '.' " + addOperator + " REFTBL.COMMONID ParentTableMoniker, ";
            sql += "REFCOL.COMMONID ParentLinkProperty ";
            sql += "FROM ";
            sql += "METADATA.PRODUCTFAMILY PF, ";
            sql += "METADATA.DBTABLE TBL, ";
            sql += "METADATA.DBCOLUMN COL, ";
            sql += "METADATA.DBCONSTRAINT CST, ";
            sql += "METADATA.DBCOLUMNCONSTRAINTLINK LINK, ";
            sql += "METADATA.DBCOLUMN REFCOL, ";
            sql += "METADATA.DBTABLE REFTBL, ";
            sql += "METADATA.PRODUCTFAMILY REFPF ";
            sql += "WHERE CST.TYPE LIKE 'F' ";
            sql += "AND CST.CONSTRAINTKEY = LINK.CONSTRAINTKEY ";
            sql += "AND LINK.COLORDER = 1 ";
            sql += "AND COL.COLUMNKEY = LINK.COLUMNKEY ";
            sql += "AND TBL.TABLEKEY = COL.TABLEKEY ";
            sql += "AND PF.PRODFAMILYKEY = TBL.PRODFAMILYKEY ";
            sql += "AND REFCOL.COLUMNKEY = LINK.REFCOLUMNKEY ";
            sql += "AND REFTBL.TABLEKEY = REFCOL.TABLEKEY ";
            sql += "AND REFPF.PRODFAMILYKEY = REFTBL.PRODFAMILYKEY ";
            sql += "AND UPPER(REFTBL.COMMONID) LIKE '" + piecesOfMoniker[2].ToUpper().Replace("'", "''") + "' ";
            sql += "AND UPPER(REFPF.NAME) LIKE '" + piecesOfMoniker[1].ToUpper().Replace("'", "''") + "'";
            sql += " AND UPPER(PF.OWNER) <> 'WELRIRIX'";
            //For 1 to 1 and many to one, single instance result
            sql += " AND (CST.CARDINALITYCHILD = 0 OR CST.CARDINALITYCHILD = 1)";
            sql += " ORDER BY PF.NAME, TBL.COMMONID";
            try
            {
                // Runs on the user's default provider; the concatenation operator above was chosen
                // from the provider returned by GetProvider.
                result = Welririx.Core.DataServices.ExecSQL(base.CurrentUser.UsersDefaultProvider, sql, null, out dataSet);
                if (result.IsSuccess)
                {
                    // A null table is created with the same columns, in the same order, as in
                    // SetDefaultValues.
                    if (dataTable == null)
                    {
                        dataTable = new DataTable();
                        dataTable.Columns.Add("GdColTableKey");
                        dataTable.Columns.Add("GdColFamilyKey");
                        dataTable.Columns.Add("GdColMoniker");
                        dataTable.Columns.Add("GdColPAgency");
                        dataTable.Columns.Add("GdColAgency");
                        dataTable.Columns.Add("GdColPLink");
                        dataTable.Columns.Add("GdColCLink");
                    }
                    foreach (DataRow child in dataSet.Tables[0].Rows)
                    {
                        string childProductFamilyOwner = child["ChildsProductFamilyOwner"].ToString();
                        string childTableKey = child["ChildTableKey"].ToString();
                        string childTableMoniker = child["ChildTableMoniker"].ToString();
                        string childFamilyKey = child["ChildFamilyKey"].ToString();
                        string parentProductFamilyOwner = child["ParentsProductFamilyOwner"].ToString();
                        string parentLinkProperty = child["ParentLinkProperty"].ToString();
                        string childLinkProperty = child["ChildLinkProperty"].ToString();
                        // Rows with a blank child moniker are skipped; stored monikers get five
                        // leading spaces, which IsMonikerValid trims off.
                        if (childTableMoniker.Trim() != "")
                        {
                            dataTable.Rows.Add(new object[] {childTableKey, childFamilyKey, "     " + childTableMoniker,
                            parentProductFamilyOwner, childProductFamilyOwner, parentLinkProperty, childLinkProperty});
                        }
                    }
                }
            }
            catch (Exception err)
            {
                string errMsg = "";
                ServerApplication.Strings.LoadLocalString(ref errMsg, "AgencyWizardUtils_LinkedComponentsGrid");
                // Any exception becomes an error result with code 52001 and a localised message;
                // rows already added stay in the table.
                result = new Result(52001L, ResultSeverity.Error, errMsg, err);
            }
            return result;

        }

        /// <summary>
        /// Hides the pay order box for every class but at cost when the named server licence has
        /// been purchased.
        /// </summary>
        private Result SetViewBasedOnCDRBillingLicense(ApplicationFeeType feeClass)
        {
            Result result = Result.Success;
            if (CurrentUser.HasPurchasedServerLicense("CDR Billing") && feeClass != ApplicationFeeType.AtCost)
            {
                object control = FindControl(CONTROL_ID_EDITBOX_PAYORDER);
                if (control != null)
                {
                    ((EditBox)control).Visible = false;
                }
            }
            return result;
        }


        #region Access Control

        /// <summary>
        /// Creates an access group under the parent key with the given name, linked to the source
        /// group, and then copies the source group's entries into it. Nothing is created when the
        /// parent cannot be loaded; exceptions are shown, not returned.
        /// </summary>
        protected Result AddTypeAccessGroup(int nParentGroupKey, int nSourceGroupKey, string sGroupName)
        {
            Result result = Result.Success;
            try
            {
                Welririx.Core.AccessControl.IAccessGroup accessGroup = (Welririx.Core.AccessControl.IAccessGroup)NewComponent("Welririx.Core.AccessControl.AccessGroup");
                if (accessGroup != null)
                {
                    int nAccessGroupKey = 0;
                    accessGroup.AccessGroupParent.AccessGroupKey = nParentGroupKey;
                    result += accessGroup.AccessGroupParent.LoadByKey();
                    if (result.IsSuccess && !result.IsNoDataFound)
                    {
                        accessGroup.AccessGroupName = sGroupName;
                        accessGroup.SourceGroupKey = nSourceGroupKey;
                        accessGroup.Display = true;

                        result += accessGroup.addAccessGrp(ref nAccessGroupKey);
                        if (result.IsSuccess)
                        {
                            Welririx.Core.AccessControl.IAccessGroupCollection accessGroups = (Welririx.Core.AccessControl.IAccessGroupCollection)NewComponent("Welririx.Core.AccessControl.AccessGroupCollection");
                            if (accessGroups != null)
                            {
                                int rowsAdded = 0;
                                result += accessGroups.CopyGroups(nSourceGroupKey, accessGroup.AccessGroupKey, ref rowsAdded);
                            }

                        }
                    }
                }
            }
            catch (Exception err)
            {
                OpenErrorBox(err);
            }
            return result;
        }

        /// <summary>
        /// Renames an access item and its group to the new name inside one transaction, committed
        /// only when both updates succeed and rolled back otherwise.
        /// </summary>
        protected Result UpdateTypeAccessGroup(int nAccessId, string sNewName)
        {
            Result result = Result.Success;


            try
            {
                Welririx.Core.AccessControl.IAccessItem accessItem = (Welririx.Core.AccessControl.IAccessItem)NewComponent("Welririx.Core.AccessControl.AccessItem");
                if (accessItem != null)
                {
                    accessItem.AccessId = nAccessId;
                    accessItem.LoadByKey();
                    accessItem.AccessGroup.LoadByKey();

                    accessItem.BeginTransaction("UpdateTypeAccessItem");

                    accessItem.AccessName = sNewName;
                    result += accessItem.Update();
                    if (result.IsSuccess)
                    {
                        accessItem.AccessGroup.AccessGroupName = sNewName;
                        result += accessItem.AccessGroup.UpdateAccessGroup();
                    }
                    if (result.IsSuccess)
                    {
                        accessItem.CommitTransaction("UpdateTypeAccessItem");
                    }
                    else
                    {
                        accessItem.RollBackTransaction("UpdateTypeAccessItem");
                    }
                }
            }
            catch (Exception err)
            {
                OpenErrorBox(err);
            }
            return result;
        }
        #endregion

        #endregion

    }
}
