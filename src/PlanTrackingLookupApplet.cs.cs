/*
 * Drives a lookup screen that finds an application by record number and shows plan tracking for it
 * in a child applet. InitView registers the plan-copy components and binds the
 * PlanTrackingLookup.aspx view, and InitialLoad fills the product-family drop-down from the
 * current user's licenses. The family chosen there decides which application popup
 * OnApplicationPopup opens and which component type LoadPlanTracking loads. A session entry keyed
 * per instance carries the requesting control's ID from OnApplicationPopup to PopupClosed, and
 * CleanUpStateSettings removes it. LoadPlanTracking copies the found application key into the
 * PlanCopy component before it adds the tracking applet bound to that key.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using Welririx.Core;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;
using Welririx.Security;

using CDRCommon;

namespace Welririx.CDR
{
    public class PlanTrackingLookupApplet : VisualApplet
    {

        #region Constants
        /// <summary>
        /// IDs under which the three components are registered in CompList; InitView adds each only
        /// when GetByID finds no entry, and LoadPlanTracking reads m_PlanCopy back through the same
        /// ID.
        /// </summary>
        private const string m_PlanCopyCollection = "PlanCopyCollection";
        private const string m_PlanCopy = "PlanCopy";
        private const string m_CommonPlanCopy = "CommonPlanCopy";
        #endregion

        #region Constructors

        public PlanTrackingLookupApplet() : base() {}

        #endregion

        #region Private Properties ************************************************
        /// <summary>
        /// Session key built from this applet's InstanceId, e.g. an InstanceId of A1 gives
        /// A1_SOURCE, so applets with different InstanceIds keep separate popup-source entries.
        /// </summary>
        protected string SessionPopupSource
        {
            get { return VContext.InstanceId + "_SOURCE"; }
        }
        #endregion

        #region Setup View *******************************************************

        //-------------------------------------------------------------------
        public override Result InitView()
        {
            Result result = Result.Success;

            // Each registration is guarded by a lookup, so a repeat call to InitView adds nothing
            // for IDs already present.
            if (CompList.GetByID(m_PlanCopyCollection) == null)
            {
                CompList.Add("Welririx.CDR.PlanCopyCollection", m_PlanCopyCollection);
            }
            if (CompList.GetByID(m_PlanCopy) == null)
            {
                CompList.Add("Welririx.CDR.PlanCopy", m_PlanCopy);
            }
            if (CompList.GetByID(m_CommonPlanCopy) == null)
            {
                CompList.Add("Welririx.CDR.CommonPlanCopy", m_CommonPlanCopy);
            }

            // The view path is relative to PagePath; the result of SetViewPage replaces the
            // initial Success and is what InitView returns.
            result = SetViewPage(PagePath + "/PlanTrackingLookup.aspx");
            return result;
        }

        //-------------------------------------------------------------------
        protected override void CleanUpStateSettings()
        {
            // Base cleanup runs first, then this applet's own state: the two state values and the
            // popup-source session entry, which PopupClosed leaves behind whenever the popup
            // closes without a GridState.
            base.CleanUpStateSettings();

            ClearStateValue("DeletedKey");
            ClearStateValue("SelectedKeys");
            VContext.Session.Remove(SessionPopupSource);
        }

        //-------------------------------------------------------------------
        protected override Result InitialLoad()
        {
            Result result = Result.Success;
            try
            {
                // The drop-down is filled only when the base load succeeds and the control is
                // found; otherwise the base result is returned as is.
                result = base.InitialLoad();
                if (result.IsSuccess)
                {
                    DropDownBox ddbProductFamilyRule = (DropDownBox)FindControl(GetDecoratedName("ddbProductFamily"));
                    if (ddbProductFamilyRule != null)
                    {
                        DropDownItem item;

                        // Items are added in a fixed order and the first licensed one becomes the
                        // default: this branch selects its item outright, and each later branch
                        // selects only while SelectedValue is still empty. With only the Planning
                        // and Use licenses and nothing selected beforehand, the list is Planning,
                        // Use Permits and Planning is selected; with none of the four licenses no
                        // item is added.
                        if (CurrentUser.HasLicense("CDR Building Permits"))
                        {
                            item = new DropDownItem();
                            item.ID = "ddiBuilding";
                            item.Value = "BuildingPermits";
                            item.Text = "Building Permits";
                            ddbProductFamilyRule.Items.Add(item);
                            ddbProductFamilyRule.SelectedValue = item.Value;
                        }
                        if (CurrentUser.HasLicense("CDR Planning"))
                        {
                            item = new DropDownItem();
                            item.ID = "ddiPlanning";
                            item.Value = "Planning";
                            item.Text = "Planning";
                            ddbProductFamilyRule.Items.Add(item);
                            if (string.IsNullOrEmpty(ddbProductFamilyRule.SelectedValue))
                            {
                                ddbProductFamilyRule.SelectedValue = item.Value;
                            }
                        }
                        if (CurrentUser.HasLicense("CDR Project"))
                        {
                            item = new DropDownItem();
                            item.ID = "ddiProject";
                            item.Value = "Project";
                            item.Text = "Project";
                            ddbProductFamilyRule.Items.Add(item);
                            if (string.IsNullOrEmpty(ddbProductFamilyRule.SelectedValue))
                            {
                                ddbProductFamilyRule.SelectedValue = item.Value;
                            }
                        }
                        if (CurrentUser.HasLicense("CDR Use"))
                        {
                            item = new DropDownItem();
                            item.ID = "ddiUse";
                            item.Value = "UsePermits";
                            item.Text = "Use Permits";
                            ddbProductFamilyRule.Items.Add(item);
                            if (string.IsNullOrEmpty(ddbProductFamilyRule.SelectedValue))
                            {
                                ddbProductFamilyRule.SelectedValue = item.Value;
                            }
                        }
                    }
                }
            }
            catch (Exception err)
            {
                // The exception is shown in an error box and not rethrown; result keeps the value
                // it last held and is returned below.
                OpenErrorBox(err);
            }

            return result;
        }

        #endregion

        #region Event Handlers

        #region Buttons
        //-------------------------------------------------------------------
        public Result OnApplicationPopup()
        {
            Result result = Result.Success;
            object[] popupArgs = new object[] { true, false };

            string appletPopupID = "";
            // The drop-down value picks the popup applet; the four cases match the item values
            // added in InitialLoad. A null value opens nothing and returns Success.
            string popupSourceID = (string)GetControlValue("ddbProductFamily");
            if (popupSourceID != null)
            {
                switch (popupSourceID)
                {
                    case "BuildingPermits": appletPopupID = "Welririx.CDR.Building.BldgApplicationsPopupApplet"; break;
                    case "Planning": appletPopupID = "Welririx.CDR.Planning.PlanApplicationsPopupApplet"; break;
                    case "Project": appletPopupID = "Welririx.CDR.Project.ProjApplicationsPopupApplet"; break;
                    case "UsePermits": appletPopupID = "Welririx.CDR.Use.UseApplicationsPopupApplet"; break;
                }

                // The ID of the control that raised this event is kept in the session so
                // PopupClosed, called later through the EventDelegate, knows which control
                // receives the chosen key.
                VContext.Session[SessionPopupSource] = VContext.SourceID;
                result = CallChildApplet(appletPopupID, new EventDelegate(PopupClosed), popupArgs);
            }
            return result;
        }
        //-------------------------------------------------------------------
        public Result PopupClosed(params object[] info)
        {
            Result result = Result.Success;

            // Only a GridState as the first argument counts as a selection; any other close leaves
            // the session entry for CleanUpStateSettings to remove.
            if (info != null && info.Length > 0 && info[0] is GridState)
            {

                string source = (string)VContext.Session[SessionPopupSource];
                // The entry is removed before the value is set, so each stored source is used at
                // most once. A popup opened from a control named ebRecordNo writes the grid's
                // SelectedKey, as a string, back into ebRecordNo.
                VContext.Session.Remove(SessionPopupSource);

                GridState gridState = info[0] as GridState;
                if (gridState != null)
                {
                    result = SetControlValue(source, Converter.CastToString(gridState.SelectedKey));
                }

            }
            return result;
        }
        //-------------------------------------------------------------------
        public Result OnSelectProdFamRule()
        {
            Result result = Result.Success;

            // Changing product family blanks the record number, so the next search does not pair
            // the old number with the new family's component type.
            result = SetControlValueContaining("ebRecordNo", "");

            return result;
        }
        //-------------------------------------------------------------------
        public Result OnSearch()
        {
            Result result = Result.Success;

            // Search does no work of its own; validation and loading all happen in
            // LoadPlanTracking.
            result = LoadPlanTracking();

            return result;
        }
        //-------------------------------------------------------------------
        public Result OnClear()
        {
            Result result = Result.Success;

            // Keys are gathered here and values changed in a second loop, so no SetControlValue
            // call runs while this enumerator is active. Only entries whose value is exactly of
            // type string are kept.
            System.Collections.IDictionaryEnumerator i = VContext.ControlValues.GetEnumerator();
            System.Collections.ArrayList controlNames = new System.Collections.ArrayList();
            while (i.MoveNext())
            {
                if (i.Value.GetType() == typeof(string))
                {
                    controlNames.Add(i.Key.ToString());
                }
            }
            foreach (string controlName in controlNames)
            {
                // The prefix test is case-sensitive: ebRecordNo is reset to an empty string while
                // ddbProductFamily keeps its value. result holds only the outcome of the last
                // reset.
                if (controlName.StartsWith("eb"))
                {
                    result = SetControlValue(controlName, "");
                }
            }

            return result;
        }
        #endregion

        /// <summary>
        /// Validates the record number, loads the application component for the selected family,
        /// and on a hit puts a PlanTrackingApplet bound to the found key into
        /// uccPlanTrackingLookup. A blank number or a miss is reported through SetValidationMessage
        /// on ebRecordNo rather than as a failed result.
        /// </summary>
        private Result LoadPlanTracking()
        {
            Result result = Result.Success;

            string CompName = "";

            // Nothing happens unless a value exists for a control whose name contains ebRecordNo.
            if (GetControlValContaining("ebRecordNo") != null)
            {
                string selection = (string)GetControlValue("ddbProductFamily");
                if (selection != null)
                {
                    // The family value chooses the component type; an unmatched or null value
                    // leaves CompName empty.
                    switch (selection)
                    {
                        case "BuildingPermits": CompName = "Welririx.CDR.Building.BuildingApplication"; break;
                        case "Planning": CompName = "Welririx.CDR.Planning.PlanningApplication"; break;
                        case "Project": CompName = "Welririx.CDR.Project.ProjectApplication"; break;
                        case "UsePermits": CompName = "Welririx.CDR.Use.UseApplication"; break;
                    }
                }

                // A null or whitespace-only number stops at the check below with a validation
                // message and an unchanged Success result, before any component is created.
                string recordno = Converter.CastToString(GetControlValContaining("ebRecordNo"));
                //if no value entered in record no, show error and return
                if ((recordno == null) || (recordno.Trim() == ""))
                {
                    SetValidationMessage("ebRecordNo", "Invalid Record No");
                    return result;
                }
                // If NewComponent returns null, the else branch further down shows a message box
                // and the method returns Success.
                Welririx.Core.Business.IComponent TheComponent = NewComponent(CompName);
                if (TheComponent != null)
                {
                    result = TheComponent.SetProperty("ApplicationNumber", recordno);

                    // LoadByID's result is added to the property-set result with +=, and IsSuccess
                    // and IsNoDataFound are then read from the combined value.
                    result += TheComponent.LoadByID();

                    if (result.IsSuccess)
                    {
                        // A successful load can still report no data; that case gives the Invalid
                        // Record No message instead of opening tracking.
                        if (!result.IsNoDataFound)
                        {
                            IPlanCopy pc = CompList.GetById<IPlanCopy>(m_PlanCopy);
                            if (pc != null)
                            {
                                // The key is copied into the PlanCopy component first, because the
                                // child applet is added with a CompositeID naming that same
                                // PlanCopy.Application.ApplicationKey property.
                                pc.Application.ApplicationKey = Converter.CastToInt(TheComponent.GetProperty("Application.ApplicationKey"));

                                string AppletID = "Welririx.CDR.PlanTrackingApplet";

                                string CompositeID = "PlanCopy.Application.ApplicationKey";
                                string DestDiv = "uccPlanTrackingLookup";
                                // Any existing tracking child is removed before the new one is
                                // added, so the child shown reflects the latest search.
                                VisualDelegate vd = FindChild(AppletID);
                                if (vd != null)
                                {
                                    RemoveChild(vd.AppletID);
                                }

                                result = AddChildAppletEx(null, AppletID, DestDiv, CompositeID);
                            }
                            else
                            {
                                OpenMessageBox("Cannot find PlanCopy Component");
                            }
                        }
                        else
                        {
                            SetValidationMessage("ebRecordNo", "Invalid Record No");
                        }
                    }

                }
                else
                {
                    OpenMessageBox("Cannot create Application Component");
                }
            }


            // A failed load reaches this point with its failing result and no message of its own.
            return result;
        }



        #endregion
    }
}
