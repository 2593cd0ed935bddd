/*
 * Edits one or more existing plan copies of an applicant from a modal form. InitView stores the
 * applicant key and the selected copy keys in state and opens PlanCopyEdit.aspx. SetDefaultValues
 * registers a shared CommonPlanCopy component that holds the form's values, and InitialLoad fills
 * it from the stored copy when exactly one is selected. OnSaveEditPlanCopy loads each selected
 * copy, applies only the fields whose checkbox is ticked, and updates it with a log entry. All
 * updates run in one transaction, which is committed only if every update succeeds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Data;
using Welririx.UI.Web;

namespace Welririx.CDR
{
	/// <summary>
	/// PlanCopyEditApplet class
	/// </summary>
	public class PlanCopyEditApplet : ChildVisualApplet
	{
		/// <summary>
		/// Component-list ID of the shared form component.
		/// </summary>
		private const String m_CommonPlanCopy = "CommonPlanCopy";
		/// <summary>
		/// Result code that the save turns into a location validation message.
		/// </summary>
		private const long m_DuplicateCurrentLocation = 4783996;
		
		// ************************************
        #region Constructor
		/// <summary>
        /// Creates a new instance of this applet class.
        /// </summary>
		// ************************************
		public PlanCopyEditApplet() :
			base()
		{
		} // public PlanCopyEditApplet( ...

		#endregion Constructor


		// ========================== Methods/Properties ==========================


		// ************************************
		#region Protected Properties

		// ************************************
		#region ApKey

		/// <summary>
		/// Gets the APKEY of the current applicant
		/// </summary>
		protected int ApKey
		{
			get
			{
				int nKey = 0;
				if (GetStateValue("ApKey") != null && GetStateValue("ApKey") is int)
					nKey = Converter.CastToInt(GetStateValue("ApKey"));
				return nKey;
			}
			set
			{
				SaveStateValue("ApKey", value);
			}
		} // protected int ApKey

		#endregion ApKey

		#region SelectedKeys

		/// <summary>
		/// Gets the SelectedKeys that are selected by the user
		/// </summary>
		protected IList<int> SelectedKeys
		{
			get
			{
				// An empty list is returned when nothing is stored under SelectedKeys.
				IList<int> nKeys = new List<int>();
				if (GetStateValue("SelectedKeys") != null)
					nKeys = GetStateValue<IList<int>>("SelectedKeys");
				return nKeys;
			}
			set
			{
				SaveStateValue("SelectedKeys", value);
			}
		} // protected IList<int> SelectedKeys

		#endregion SelectedKeys

		#region PageUrl

		/// <summary>
        /// Gets a string representing the page URL
        /// </summary>
        protected string PageUrl
        {
            get
            {
                return PagePath + "/PlanCopyEdit.aspx";
            }
        } // PageUrl

        #endregion PageUrl

		#endregion Protected Properties


		// ************************************
		#region Protected Methods

		/* ------------------------------------ */
		/// <summary>
        /// Removes values stored in state space
        /// </summary>
        protected override void CleanUpStateSettings()
        {
            base.CleanUpStateSettings();
            ClearStateValue("ApKey");
			ClearStateValue("SelectedKeys");
        } // protected override void CleanUpStateSettings()
		/* ------------------------------------ */
		/// <summary>
		/// Sets default values
		/// </summary>
		/// <returns></returns>
		protected override Result SetDefaultValues()
		{
			Result result = Result.Success;

			try
			{
				result = base.SetDefaultValues();

				try
				{
					// Registered only once, so values entered on the form survive later calls; a
					// failure is shown in an error box.
					if (CompList.GetByID(m_CommonPlanCopy) == null)
						CompList.Add("Welririx.CDR.CommonPlanCopy", m_CommonPlanCopy);
				}
				catch (Exception ex)
				{
                    OpenErrorBox(ex);
				}
			}
			catch (Exception ex)
			{
				this.OpenErrorBox(ex);
			}

			return result;
		}

		protected override Result InitialLoad()
		{
			Result result = Result.Success;

			result = base.InitialLoad();
			// With exactly one key, that copy is loaded into the form component so the form shows
			// its current values. With several keys, the component is not loaded from any copy.
			if (SelectedKeys.Count == 1)
			{
                ICommonPlanCopy copyObject;
				// Only the first key is used, since each pass ends in a break.
				foreach (int key in SelectedKeys)
				{
                    copyObject = CompList.GetById<ICommonPlanCopy>(m_CommonPlanCopy);
                    if (copyObject == null)
                    {
                        break;
                    }

                    copyObject.CommonPlanCopyKey = key;
					result = copyObject.LoadByKey();
					break;
				}
			}
			return result;
		}
		#endregion Protected Methods

		#region Public Methods

		/* ------------------------------------ */
        /// <summary>
        /// Method used to set up the applicant's PlanCopy functions
        /// </summary>
        /// <param name="apkey"></param>
        /// <param name="commonPlayCopyKeys"></param>
        /// <returns></returns>
		public Result InitView(int apkey, IList<int> commonPlayCopyKeys)
		{
			Result result = Result.Success;
			ApKey = apkey;
			// Saved to state because InitialLoad and the save run on later requests.
			SelectedKeys = commonPlayCopyKeys;

			result = OpenModalWindow(PageUrl, 490, 300, "Edit Plan Copy");

			return result;
		}
		/* ------------------------------------ */
        /// <summary>
		///	Method used to save the edited Plan Copies of the Applicant
        /// </summary>
        /// <returns></returns>
		public Result OnSaveEditPlanCopy()
		{
			Result result = Result.Success;

			ICommonPlanCopy objectPlanCopy = (ICommonPlanCopy)CompList.GetByID(m_CommonPlanCopy);

			if (ValidatePageControls())
			{
				if (objectPlanCopy != null)
				{
					//Check if the location holds a single plan only
					bool bSave = true;
					// A single-plan location cannot receive several copies, so with more than one
					// key selected the save is refused with a message.
					if (objectPlanCopy.CurrentLocation.IsSinglePlan && SelectedKeys.Count > 1)
					{
						bSave = false;
						SetValidationMessage(GetDecoratedName("ebLocation"), "Location is in use");
					}

					if (bSave)
					{
						result = objectPlanCopy.BeginTransaction("EditPlanCopies");
						if (result.IsSuccess)
						{
							try
							{
								if (SelectedKeys.Count > 0)
								{
                                    ICommonPlanCopy planCopy;
									foreach (int i in SelectedKeys)
									{
                                        // Each copy is loaded fresh by key, so fields whose
                                        // checkbox is clear keep their stored values.
                                        planCopy = NewComponent<ICommonPlanCopy>();
										if (planCopy != null)
										{
											planCopy.CommonPlanCopyKey = i;
											result = planCopy.LoadByKey();
											// A key with no stored copy is skipped without failing
											// the save.
											if (result.IsSuccess && result.IsNoDataFound == false)
											{
												if ((bool)GetControlValue("cbCopyId"))
													planCopy.CopyId = objectPlanCopy.CopyId;
												if ((bool)GetControlValue("cbLocation"))
												{
													planCopy.CurrentLocation = objectPlanCopy.CurrentLocation;
													// The status time is reset to now only when the
													// location value changed. The location time is
													// always taken from the form.
													if (planCopy.IsDirty("CURRENTLOC"))
													{
														planCopy.CopyStatusDateTime = DateTime.Now;
													}
													planCopy.CurrentLocationDateTime = objectPlanCopy.CurrentLocationDateTime;
												}
												if ((bool)GetControlValue("cbVersion"))
												{
													planCopy.Version = objectPlanCopy.Version;
													// Likewise, a changed version resets the status
													// time.
													if (planCopy.IsDirty("VERSION"))
													{
														planCopy.CopyStatusDateTime = DateTime.Now;
													}
												}
												if ((bool)GetControlValue("cbType"))
													planCopy.PlanCopyType = objectPlanCopy.PlanCopyType;

												// The update is logged against the applicant key.
												result += planCopy.UpdateWithLog(ApKey);
											}
											// A failure ends the loop, so a later copy cannot overwrite it.
											if (result.IsSuccess == false)
												break;
										}
										else
										{
											result = new Result(3002, ResultSeverity.Error | ResultSeverity.Critical, "Could not create an instance of Welririx.CDR.Building.PlanCopy");
											break;
										}
									}
								}

								if (result.IsSuccess)
								{
									result = objectPlanCopy.CommitTransaction("EditPlanCopies");
									if (result.IsSuccess == true)
									{
										CloseModalView();
									}
								}
								else
								{
									// A failure undoes every update made so far. The
									// duplicate-location code is shown as a location message and
									// success is returned, leaving the window open.
									result += objectPlanCopy.RollBackTransaction("EditPlanCopies");
									if (result.Code == m_DuplicateCurrentLocation)
									{
										SetValidationMessage(GetDecoratedName("ebLocation"), "Location is in use");
										result = Result.Success;
									}
								}
							}
							catch (Exception ex)
							{
								result += objectPlanCopy.RollBackTransaction("EditPlanCopies");

                                // An exception rolls back and is added to the result as code 2032.
                                result += new Result(2032, ResultSeverity.Error | ResultSeverity.Critical, ex);
							}
						}
					}
				}
			}
			return result;
		} // public Result OnSaveEditPlanCopy()

		/* ------------------------------------ */
        /// <summary>
		///	Method used to close the PlanCopyEdit.aspx modal window
        /// </summary>
        /// <returns></returns>
		public Result OnClosePlanCopy()
		{
			Result result = Result.Success;

			result = CloseModalView();

			return result;
		}

		/* ------------------------------------ */
        /// <summary>
		///	Validates the page controls and requires a location date when the location is changed
        /// </summary>
        /// <returns></returns>
		protected bool ValidatePageControls()
		{
			// Base validation runs first, so its messages are set even when the location check
			// also fails.
			bool bIsValid = base.ValidatePageControls();

            bool bSave = true;
			// When cbLocation is ticked, a location date equal to the null default is reported as
			// a required field. Example: with location ticked, base checks valid and no date
			// entered, the method returns false with one message on ebLocationDttm.
			if (GetControlValContaining("cbLocation") != null && (bool)GetControlValue("cbLocation"))
			{
				ICommonPlanCopy objectPlanCopy = (ICommonPlanCopy)CompList.GetByID(m_CommonPlanCopy);
				if (objectPlanCopy != null)
				{
					if (objectPlanCopy.CurrentLocationDateTime == NullDefault.DateTimeDefault)
					{
						SetValidationMessage(GetDecoratedName("ebLocationDttm"), "Required Field");
						bSave = false;
					}
				}
				else
				{
					OpenMessageBox("Cannot retrieve PlanCopy Object");
				}
			}

			// The page is valid only when both the base checks and the location-date check pass.
			if (bIsValid == false)
				return false;
			else
				return bSave;
		}
		/* ------------------------------------ */
		#endregion Public Methods
	} // class PlanCopyEditApplet : ChildVisualApplet
}
