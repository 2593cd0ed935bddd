/*
 * Provides an abstract applet base with helpers used when applications are started or added:
 * copying detail records between detail collections, creating start-time details from detail
 * types, copying comments, turning certain result codes into message boxes, checking for a primary
 * applicant, and copying agency-defined components between two applications. Several helpers pick
 * property names from the destination collection's moniker through the same three-way switch: a
 * case detail collection uses the Case names, a license detail collection the License names, and
 * every other collection the Application names. The CDR Billing license changes the applicant
 * window title and decides whether the primary-applicant and account-holder settings are looked up
 * at all.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web;

namespace Welririx.CDR
{
    /// <summary>
    /// Applet for adding a CDR Application Group with application type setup.
    /// </summary>
    public abstract partial class BaseApplicationGroupAddApplet : Welririx.UI.Web.ChildVisualApplet
    {
        #region Constants

        // Setup Application Group constant
        private const string m_ApGroup = "ApplicationGroup";
        #endregion

        #region Private properties

        /// <summary>
        /// The PageUrl to refresh this applet 
        /// </summary>
        protected override string PageUrl
        {
            get
            {
                return PagePath + "/.aspx";
            }
        }

        /// <summary>
        /// Test the CDR Billing license
        /// </summary>
        protected bool HasCDRBillingLicense
        {
            get
            {
                // Asked of the current user on each read; the answer is not cached.
                return CurrentUser.HasPurchasedServerLicense("CDR Billing");
            }
        }
        #endregion
        #region Public methods

        public override Welririx.Core.Result InitView()
        {
            Welririx.Core.Result lnResult = Welririx.Core.Result.Success;

            lnResult = base.InitView();

            return lnResult;
        }

        protected override Welririx.Core.Result SetDefaultValues()
        {
            Welririx.Core.Result lnResult = Welririx.Core.Result.Success;

            lnResult = base.SetDefaultValues();

            return lnResult;
        }

        /// <summary>
        /// Each concrete applet supplies its own create handler.
        /// </summary>
        public abstract Welririx.Core.Result OnCreateApplicationGroup();

        public Welririx.Core.Result OnApplicationGroupSave()
        {
            Welririx.Core.Result lnResult = Welririx.Core.Result.Success;


            return lnResult;
        }
        #endregion

        #region Protected methods

        /// <summary>
        /// Copy the values of the source details into the destination details,
        /// using the detail type properties that match the destination collection.
        /// </summary>
        /// <returns></returns>
        protected virtual Welririx.Core.Result CopyDetails(IComponentCollection destDetails, IComponentCollection sourceDetails)
        {
            // Chooses the detail type and shown-at-start property names from the destination
            // moniker, e.g. "Welririx.CDR.CodeEnforcement.CaseDetailCollection" gives
            // "CaseDetailType" and "IsShownInStartCase"; an unlisted moniker falls back to the
            // Application names.
            string detailType = "";
            string showInStartApp = "";
            switch (destDetails.MonikerName)
            {
                case "Welririx.CDR.CodeEnforcement.CaseDetailCollection":
                    detailType = "CaseDetailType";
                    showInStartApp = "IsShownInStartCase";
                    break;
                case "Welririx.CDR.BusinessLicense.LicenseDetailCollection":
                    detailType = "LicenseDetailType";
                    showInStartApp = "IsShownInStartApplication";
                    break;
                default:
                    detailType = "ApplicationDetailType";
                    showInStartApp = "IsShownInStartApplication";
                    break;
            }
            return CopyDetails(destDetails, sourceDetails, detailType, showInStartApp);
        }

        /// <summary>
        /// Copy the Collection of the Source collection into a newly instantiated collection.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="destDetails"></param>
        /// <param name="sourceDetails"></param>
        /// <param name="copyData"></param>
        /// <returns></returns>
        protected virtual Welririx.Core.Result CopyStartDetails<T>(IComponentCollection destDetails, IComponentCollection sourceDetails, bool copyData) where T : IComponentCollection
        {
            // Loads the detail types of the destination parent's type and creates a new
            // destination detail for each one that qualifies at start, optionally copying data
            // from the source. T must be the detail type collection class for the destination,
            // since it is filtered by the type property chosen below.
            Welririx.Core.Result lnResult = Welririx.Core.Result.Success;


            T detailTypes = NewComponent<T>();

            string detailType = "";
            string showInStartApp = "";
            string type = "";
            switch (destDetails.MonikerName)
            {
                case "Welririx.CDR.CodeEnforcement.CaseDetailCollection":
                    detailType = "CaseDetailType";
                    showInStartApp = "IsShownInStartCase";
                    type = "CaseType";
                    break;
                case "Welririx.CDR.BusinessLicense.LicenseDetailCollection":
                    detailType = "LicenseDetailType";
                    showInStartApp = "IsShownInStartApplication";
                    type = "LicenseType";
                    break;
                default:
                    detailType = "ApplicationDetailType";
                    showInStartApp = "IsShownInStartApplication";
                    type = "ApplicationType";
                    break;
            }

            // Filters the detail types by the primary key of the parent's type, e.g. for a license
            // detail collection the parent's "LicenseType" key; destDetails.Parent must be a
            // component whose type property is set, or this line throws.
            detailTypes.SetProperty(type, ((IComponent)((IComponent)destDetails.Parent).GetProperty(type)).PrimaryKey);

            lnResult = detailTypes.Load();

            // When no detail types are found, nothing is created and the load result is returned
            // as is.
            if (lnResult.IsSuccess && !lnResult.IsNoDataFound)
            {
                lnResult = CopyStartDetails(destDetails, sourceDetails, detailTypes, detailType, showInStartApp, copyData);
            }

            return lnResult;
        }

        /// <summary>
        /// Returns a localized string for the Primary Applicant's Edit Window
        /// based on the license type
        /// </summary>
        /// <returns></returns>
        protected virtual string GetEditApplicantWindowTitle()
        {
            // Without the CDR Billing license the title names the primary applicant, with it the
            // responsible account holder; both strings are looked up against the direct base type
            // of the running class.
            if (!this.HasCDRBillingLicense)
            {
                // retrun a windows title for the Primary Applicant
                return this.LoadLocalString("PrimaryApplicantWindowTitle", this.GetType().BaseType);
            }

            // return a windows title for the the Responsible Account Holder
            return this.LoadLocalString("RespAccountHolderWindowTitle", this.GetType().BaseType);
        }

        #endregion

        #region private methods

        /// <summary>
        /// Copy the information from the source details to the new destination details
        /// </summary>
        /// <param name="destDetails"></param>
        /// <param name="sourceDetails"></param>
        /// <param name="detailType"></param>
        /// <param name="showInStartApp"></param>
        /// <returns></returns>
        private Welririx.Core.Result CopyDetails(IComponentCollection destDetails, IComponentCollection sourceDetails, string detailType, string showInStartApp)
        {
            // For each destination detail, the first source detail with the same detail type key
            // is copied into it and the destination is updated, provided the type is effective and
            // did not qualify for creation at start. The first failing copy or update stops both
            // loops and is returned.
            Welririx.Core.Result lnResult = Welririx.Core.Result.Success;

            // for each detail type
            foreach (IComponent dtlType in destDetails)
            {
                // for each historical detail
                foreach (IComponent origDtl in sourceDetails)
                {
                    // if there is a matching effective detail type
                    if ((int)((IComponent)dtlType.GetProperty(detailType)).PrimaryKey == (int)((IComponent)origDtl.GetProperty(detailType)).PrimaryKey
                        && ((IComponent)dtlType.GetProperty(detailType)).GetProperty<bool>("IsEffective") == true)
                    {
                        // If the show in start case / license flag is not checked or the process state is neither initial nor blank then copy the values
                        if (((IComponent)dtlType.GetProperty(detailType)).GetProperty<bool>(showInStartApp) == false
                            || (((IComponent)dtlType.GetProperty(detailType)).GetProperty<bool>("AddOnProcessState.IsInitialProcessState") == false
                                && ((IComponent)dtlType.GetProperty(detailType)).GetProperty<string>("AddOnProcessState.Code").Trim() != ""))
                        {
                            lnResult = CopyDetailData(dtlType, origDtl, ((IComponent)dtlType.GetProperty(detailType)).GetProperty<string>("ClassName"));

                            // if unsuccessful
                            if (!lnResult.IsSuccess)
                            {
                                // end
                                break;
                            }

                            // update
                            lnResult = dtlType.Update();
                            // Only the first matching source detail is copied into each
                            // destination detail.
                            break;
                        }
                    }
                }

                // if unsuccessful
                if (!lnResult.IsSuccess)
                {
                    // end
                    break;
                }
            }

            return lnResult;
        }

        /// <summary>
        /// Copy the information from the source details to the new destination details
        /// </summary>
        /// <param name="destDetails"></param>
        /// <param name="sourceDetails"></param>
        /// <param name="detailType"></param>
        /// <param name="showInStartApp"></param>
        /// <returns></returns>
        private Welririx.Core.Result CopyStartDetails(IComponentCollection destDetails, IComponentCollection sourceDetails, IComponentCollection detailTypes, string detailType, string showInStartApp, bool copyData)
        {
            // Walks the loaded detail types and, for each one shown at start, effective and in an
            // initial or blank process state, creates a detail under the destination parent, sets
            // its type, copies comments and, when asked, data, and adds it to the destination
            // collection. A failed result stops the loop and is returned.
            Welririx.Core.Result lnResult = Welririx.Core.Result.Success;

            // for each detail type
            foreach (IComponent dtlType in detailTypes)
            {
                if (dtlType.GetProperty<bool>(showInStartApp) == true)
                {
                    // If this is an effective record and show in start case / license flag is checked and (Initial process state is true or  blank) then copy the values
                    if (dtlType.GetProperty<bool>("IsEffective") == true)
                    {
                        if (dtlType.GetProperty<bool>("AddOnProcessState.IsInitialProcessState") == true
                            || dtlType.GetProperty<string>("AddOnProcessState.Code").Trim() == "")
                        {
                            bool invokeBool = true;
                            // A HandlerKey above 1 runs the type's condition formula event against
                            // the destination parent; only a bool result can veto the detail,
                            // while a null or non-bool result leaves it allowed. With a key of 0
                            // or 1 no event runs and the detail is created.
                            int handlerKey = ((IComponent)dtlType.GetProperty("AddOnConditionFormula")).GetProperty<int>("HandlerKey");
                            if (handlerKey > 1)
                            {
                                object toReturn = null;
                                lnResult = ServerApplication.InvokeSpecificEvent(handlerKey, ((IComponent)this.CurrentUser).UserInfo, ref toReturn, destDetails.Parent);
                                // A failed event call leaves invokeBool true, but its result then
                                // skips the data copy and the Add below.
                                if (lnResult.IsSuccess)
                                {
                                    if (toReturn != null && toReturn.GetType() == typeof(bool))
                                    {
                                        invokeBool = (bool)toReturn;
                                    }
                                }
                            }
                            if (invokeBool)
                            {
                                // The detail class name is the collection moniker without its
                                // "Collection" suffix, e.g.
                                // "Welririx.CDR.BusinessLicense.LicenseDetailCollection" gives
                                // "Welririx.CDR.BusinessLicense.LicenseDetail".
                                string className = destDetails.MonikerName.Substring(0, destDetails.MonikerName.IndexOf("Collection"));
                                // A null component skips this type without changing the result.
                                IComponent detail = ServerApplication.NewComponent(className, (IComponent)destDetails.Parent, ((IComponent)this.CurrentUser).UserInfo);
                                if (null != detail)
                                {
                                    detail.SetProperty(detailType, dtlType);

                                    // copy comments from original collections
                                    CopyDetailComments(destDetails, sourceDetails, dtlType, detail);

                                    // if the destination details are the same as the source details i.e. start application
                                    if (lnResult.IsSuccess && destDetails.MonikerName == sourceDetails.MonikerName)
                                    {
                                        // if we are copying data
                                        if (copyData)
                                        {
                                            // for each detail
                                            foreach (IComponent dtl in sourceDetails)
                                            {
                                                // if there is a matching detail type
                                                if ((int)dtlType.PrimaryKey == (int)((IComponent)dtl.GetProperty(detailType)).PrimaryKey)
                                                {
                                                    // set data in the destination collection from the source
                                                    lnResult = CopyDetailData(detail, dtl, dtlType.GetProperty<string>("ClassName"));
                                                    break;
                                                }
                                            }
                                        }
                                    }

                                    // if the copy operations was successful
                                    if (lnResult.IsSuccess)
                                    {
                                        // add the detail
                                        lnResult = destDetails.Add(detail);
                                    }

                                    // if there was a failure
                                    if (lnResult.HasFailed)
                                    {
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return lnResult;
        }

        /// <summary>
        /// Copies Comments from the first source detail whose type key equals the detail type's own
        /// key; the type's key is read as, e.g., "ApplicationDetailTypeKey" and the source's as
        /// "ApplicationDetailType.ApplicationDetailTypeKey". With no match the new detail keeps its
        /// own comments.
        /// </summary>
        private static void CopyDetailComments(IComponentCollection destDetails, IComponentCollection sourceDetails, IComponent dtlType, IComponent NewDetail)
        {
            string DetailTypeKeyCode = String.Empty;
            string DetailTypeTableCode = String.Empty;

            string dtlComments = "Comments";

            switch (destDetails.MonikerName)
            {
                case "Welririx.CDR.CodeEnforcement.CaseDetailCollection":
                    DetailTypeTableCode = "CaseDetailType";
                    DetailTypeKeyCode = "CaseDetailTypeKey";
                    break;

                case "Welririx.CDR.BusinessLicense.LicenseDetailCollection":
                    DetailTypeTableCode = "LicenseDetailType";
                    DetailTypeKeyCode = "LicenseDetailTypeKey";
                    break;

                default:
                    DetailTypeTableCode = "ApplicationDetailType";
                    DetailTypeKeyCode = "ApplicationDetailTypeKey";
                    break;
            }

            // for each detail
            foreach (IComponent origDtl in sourceDetails)
            {
                //   if there is a matching detail type
                if (dtlType.GetProperty<int>(DetailTypeKeyCode) == origDtl.GetProperty<int>(DetailTypeTableCode + "." + DetailTypeKeyCode))
                {
                    NewDetail.SetProperty(dtlComments, origDtl.GetProperty(dtlComments));
                    break;
                }
            }

        }

        /// <summary>
        /// Returns, in childComps, the enhancement components that page extensions for the detail's
        /// class name attach to it. childComps is always a new list, and it stays empty when the
        /// class name is blank or a single space or no extensions are found.
        /// </summary>
        private Welririx.Core.Result GetEnhancedCompFromDetail(out ArrayList childComps, IComponent oDtl, string dtlClassName)
        {
            Welririx.Core.Result lnResult = Welririx.Core.Result.Success;

            childComps = new ArrayList();

            if (dtlClassName.Length > 0 && dtlClassName.CompareTo(" ") != 0)
            {
                AgencyPageExtensionColl oPageExtensionColl = null;
                IComponent oComp;
                lnResult = ServerApplication.GetPageExtensionCollection(new ArrayList(new string[] { dtlClassName }), ref oPageExtensionColl);
                if (null != oPageExtensionColl)
                {
                    foreach (AgencyPageExtension oPageExtension in oPageExtensionColl)
                    {
                        oComp = null;
                        // Each extension is pointed at this detail before its enhancement
                        // component is fetched; a failure stops the loop, and only results that
                        // are EnhancedComponent instances are kept.
                        oPageExtension.ParentComponent = oDtl;
                        lnResult = oPageExtension.ParentComponent.GetEnhancementComponent(
                            oPageExtension.ParentProperty, oPageExtension.ChildProperty
                            , oPageExtension.ChildMoniker, ref oComp, oPageExtension.ParentComponent.UserInfo);
                        if (lnResult.HasFailed)
                        {
                            break;
                        }
                        if (lnResult.IsSuccess && oComp is EnhancedComponent)
                        {
                            childComps.Add(oComp);
                        }
                    }
                }
            }

            return lnResult;
        }

        /// <summary>
        /// Replaces certain result codes with a localized message box: one code maps to the
        /// account-holder-required message, and the listed group maps to the duplicate-applicant
        /// message. The returned result is then the message box's, not the original; any other code
        /// comes back unchanged.
        /// </summary>
        protected Welririx.Core.Result HandleUserErrors(Welririx.Core.Result res)
        {
            string msg = "";
            switch (res.Code)
            {
                case 2290979L:
                    msg = res.LocalizeDescription("Welririx.CDR", "CDRStartApplicationAppletBase_AccountHolderRequired").Description;
                    break;

                case 2290976L:
                case 3461995L:
                case 3491995L:
                case 3510995L:
                case 3590995L:
                case 4116995L:
                case 4164995L:
                    msg = res.LocalizeDescription("Welririx.CDR", "CDRChangeApplicantsAppletBase_MsgDuplicateApplicant").Description;
                    break;

            }
            if (msg.Length > 0)
            {
                res = this.OpenMessageBox(msg);
            }
            return res;
        }


        /// <summary>
        /// Requires a primary applicant only when the type's responsible account holder setting is
        /// App; for any other setting Success is returned without a lookup.
        /// </summary>
        protected Welririx.Core.Result NeedPrimaryApplicant(ICommonApplication application, ICommonApplicationType applicationType)
        {
            Welririx.Core.Result lnResult = Welririx.Core.Result.Success;
            if (applicationType.RespAccountHolder == CDRRespAccountHolder.App)
            {
                ICommonApplicant oPrimaryApplicant = null;

                lnResult = application.GetPrimaryApplicant(ref oPrimaryApplicant);

                // A failed lookup and a missing applicant both become the same error result, so
                // the lookup's own error is not passed on.
                if (!lnResult.IsSuccess || oPrimaryApplicant == null)
                {
                    lnResult = new Result(2290980L, ResultSeverity.Error, "No primary applicant");
                }
            }
            return lnResult;
        }

        protected virtual Welririx.Core.Result GetSetPrimaryApplicantCheckBoxProperties(CDRRespAccountHolder respAccountHolder, string primaryApplicantCBCtrlId, ref bool isVisible, ref bool isChecked)
        {
            Welririx.Core.Result lnResult = Welririx.Core.Result.Success;

            // Both outputs are reset to false first, so without the CDR Billing license the caller
            // gets false and false and the checkbox is left untouched.
            isVisible = false;
            isChecked = false;

            if (HasCDRBillingLicense)
            {
                lnResult = CDRUtils.GetBulkAddPrimaryApplicantSettings(respAccountHolder, ref isVisible, ref isChecked);

                if (lnResult.IsSuccess)
                {
                    // When the checkbox control is found it is set directly; otherwise visibility
                    // and value go through control attributes and values by decorated name, and
                    // the value is set only when the box is visible.
                    CheckBox chkPrimaryApplicant = this.FindControl<CheckBox>(GetDecoratedName(primaryApplicantCBCtrlId));

                    if (null != chkPrimaryApplicant)
                    {
                        chkPrimaryApplicant.IsVisible = isVisible;
                        chkPrimaryApplicant.Checked = isChecked;
                    }
                    else
                    {
                        lnResult += SetControlAttribute(GetDecoratedName(primaryApplicantCBCtrlId), "IsVisible", isVisible);

                        if (isVisible)
                        {
                            lnResult += SetControlValue(GetDecoratedName(primaryApplicantCBCtrlId), isChecked);
                        }
                    }
                }

            }

            return lnResult;
        }

        /// <summary>
        /// Unlike the checkbox helper, this leaves both ref values as the caller passed them when
        /// the CDR Billing license is absent.
        /// </summary>
        protected virtual Welririx.Core.Result GetPrimaryAndResponsibleAccountHolderProperties(ICommonApplicationType applicationType, bool isPrimaryApplicantCbChecked, ref bool isPrimaryApplicant, ref bool isResponsibleAccountHolder)
        {
            Welririx.Core.Result lnResult = Welririx.Core.Result.Success;

            if (HasCDRBillingLicense)
            {
                lnResult += CDRUtils.GetPrimaryAndResponsibleAccountHolderSettings(applicationType, isPrimaryApplicantCbChecked, ref isPrimaryApplicant, ref isResponsibleAccountHolder);
            }

            return lnResult;
        }

        /// <summary>
        /// Loads the agency defined components of the source and destination applications
        /// and, when requested, copies the source data into the destination.
        /// </summary>
        protected Welririx.Core.Result CreateAgencyApplicationData(Welririx.Core.Business.IComponent destinationApplication, Welririx.Core.Business.IComponent sourceApplication, bool copyAgencyApplicationData)
        {
            // Does nothing and returns Success unless both applications are Component instances.
            // For each agency moniker of the source, a collection moniker, matched by a
            // case-insensitive "COLLECTION" suffix, is loaded only when copying and copied only
            // when the source has rows; any other moniker is always loaded on the destination and
            // copied only when copyAgencyApplicationData is set and the source component exists.
            Welririx.Core.Result lnResult = Welririx.Core.Result.Success;

            Welririx.Core.Business.Component oSourceApplication = sourceApplication as Welririx.Core.Business.Component;
            Welririx.Core.Business.Component oDestinationApplication = destinationApplication as Welririx.Core.Business.Component;
            if (null != oSourceApplication && null != oDestinationApplication)
            {
                List<string> lstAgencyMonikers = Welririx.Core.ServerApplication.GetAgencyMonikers(oSourceApplication.MonikerName, this.CurrentUser, true);

                if (lstAgencyMonikers != null)
                {
                    foreach (String moniker in lstAgencyMonikers)
                    {
                        if (moniker.ToUpper().EndsWith("COLLECTION"))
                        {
                            // Load the collection, This collection can be either a Gridview or Multirow Entity.
                            Welririx.Core.Business.IEnhancedComponent sourceAppCompObj = null;
                            Welririx.Core.Business.IEnhancedComponent destAppCompObj = null;
                            Welririx.Core.Business.IEnhancedComponentCollection sourceAppColl = null;
                            Welririx.Core.Business.IEnhancedComponentCollection destAppColl = null;
                            if (copyAgencyApplicationData)
                            {
                                lnResult += sourceApplication.LoadPersonalizedComponent(moniker, ref sourceAppCompObj);
                                if (lnResult.IsSuccess && sourceAppCompObj != null && sourceAppCompObj is Welririx.Core.Business.IEnhancedComponentCollection)
                                {
                                    sourceAppColl = (Welririx.Core.Business.IEnhancedComponentCollection)sourceAppCompObj;
                                    if (sourceAppColl.Count > 0)
                                    {
                                        lnResult += destinationApplication.LoadPersonalizedComponent(moniker, ref destAppCompObj);
                                        if (lnResult.IsSuccess && destAppCompObj != null && destAppCompObj is Welririx.Core.Business.IEnhancedComponentCollection)
                                        {
                                            destAppColl = (Welririx.Core.Business.IEnhancedComponentCollection)destAppCompObj;
                                            // Copying the record.
                                            if (copyAgencyApplicationData)
                                            {
                                                destAppColl.CopyFrom(sourceAppColl);
                                            }
                                        }
                                    }
                                }
                            }

                        }
                        else
                        {
                            Welririx.Core.Business.IEnhancedComponent sourceAppCompObj = null;
                            Welririx.Core.Business.IEnhancedComponent destAppCompObj = null;

                            // The destination component is loaded even when nothing is copied; the
                            // source is loaded only when the destination component exists.
                            lnResult += destinationApplication.LoadPersonalizedComponent(moniker, ref destAppCompObj);
                            if (lnResult.IsSuccess && destAppCompObj != null)
                            {
                                lnResult += sourceApplication.LoadPersonalizedComponent(moniker, ref sourceAppCompObj);
                                if (lnResult.IsSuccess)
                                {
                                    if (copyAgencyApplicationData && null != sourceAppCompObj)
                                    {
                                        destAppCompObj.CopyFrom(sourceAppCompObj);
                                    }
                                }
                            }

                        }
                    }
                }
            }

            return lnResult;
        }

        #endregion
    }
}
