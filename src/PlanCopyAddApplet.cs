/*
 * Adds a batch of new plan copies to an applicant from a modal form. InitView stores the applicant
 * key and the first copy number in state and opens PlanCopyAdd.aspx. SetDefaultValues registers a
 * shared CommonPlanCopy component that the form fills in, and InitialLoad stamps its status time.
 * OnSavePlanCopy then creates one plan copy per requested number inside a single transaction,
 * copying the form's values onto each. It commits and closes the window only if every add
 * succeeds; any failure rolls back the whole batch.
 */
using System;
using System.Web;
using System.Web.UI;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.Core.Data;
using Welririx.Core.Business;
using Welririx.Core;
using Welririx.CDR;

namespace Welririx.CDR
{
	/// <summary>
	/// PlanCopyAddApplet class
	/// </summary>
	public class PlanCopyAddApplet : ChildVisualApplet
	{
		/// <summary>
		/// Component-list ID under which SetDefaultValues registers the shared form component, and
		/// under which InitialLoad and OnSavePlanCopy look it up.
		/// </summary>
		private const String m_CommonPlanCopy = "CommonPlanCopy";
		/// <summary>
		/// Result code that OnSavePlanCopy turns into a location validation message instead of
		/// returning it as an error.
		/// </summary>
		private const long m_DuplicateCurrentLocation = 4783996;
		
		// ************************************
        #region Constructor
		/// <summary>
        /// Creates a new instance of this applet class.
        /// </summary>
		// ************************************
		public PlanCopyAddApplet() :
			base()
		{
		} // public PlanCopyAddApplet( ...

		#endregion Constructor

		// ************************************
		#region Protected Properties

		// ************************************
		#region NextCopyNumber

		/// <summary>
		/// Gets the next copy number
		/// </summary>
		protected int NextCopyNumber
		{
			get
			{
				// Defaults to 1 when nothing, or a non-int value, is stored, so numbering starts
				// at 1 if InitView has not set it.
				int nValue = 1;
				if (GetStateValue("NextCopyNumber") != null && GetStateValue("NextCopyNumber") is int)
					nValue = Converter.CastToInt(GetStateValue("NextCopyNumber"));
				return nValue;
			}
			set
			{
				SaveStateValue("NextCopyNumber", value);
			}
		}
		// ************************************
		#endregion NextCopyNumber

		#region ApKey

		/// <summary>
		/// Gets the APKEY of the current applicant
		/// </summary>
		protected int ApKey
		{
			get
			{
				// Returns 0 when no int is stored under ApKey.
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

		#region PageUrl

		/// <summary>
        /// Gets a string representing the page URL
        /// </summary>
        protected string PageUrl
        {
            get
            {
                return PagePath + "/PlanCopyAdd.aspx";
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
            // Both keys written by InitView are removed, so their getters fall back to 1 and 0 on
            // the next use.
            ClearStateValue("ApKey");
			ClearStateValue("NextCopyNumber");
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
					// Registers the component only once, so repeated calls keep the values already
					// entered on the form. A failure here is shown in an error box, but the base
					// result is still returned.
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

			if (result.IsSuccess)
			{
				// The time stamped here is later copied to every new copy's status time, and to
				// its location time when a location code is set. All copies from one save
				// therefore share the same time.
				ICommonPlanCopy objectPlanCopy = CompList.GetById<ICommonPlanCopy>(m_CommonPlanCopy);
				if (objectPlanCopy != null)
				{
					objectPlanCopy.CopyStatusDateTime = DateTime.Now;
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
        /// <param name="apKey"></param>
        /// <param name="nextNumber"></param>
        /// <returns></returns>
		public Result InitView(int apKey, int nextNumber)
		{
			Result result = Result.Success;
			// Both values go to state before the window opens, because OnSavePlanCopy runs on a
			// later request and reads them back from there.
			ApKey = apKey;
			NextCopyNumber = nextNumber;

            result = OpenModalWindow(PageUrl, 490, 300, "Add Plan Copy");

			return result;
		}
        /* ------------------------------------ */
        /// <summary>
		///	Method used to save the added Plan Copies to the Applicant
        /// </summary>
        /// <returns></returns>
		public Result OnSavePlanCopy()
		{
			Result result = Result.Success;

			ICommonPlanCopy objectPlanCopy = (ICommonPlanCopy)CompList.GetByID(m_CommonPlanCopy);
			// Number of copies requested on the form.
			int nNumCreated = (int)GetControlValue("ebNumCopies");

			if (ValidatePageControls())
			{
				if (objectPlanCopy != null)
				{
					//Check if the location holds a single plan only
					bool bSave = true;
					// A single-plan location cannot take more than one copy, so a request for two
					// or more is refused with a message and nothing is saved.
					if (objectPlanCopy.CurrentLocation.IsSinglePlan && nNumCreated > 1)
					{
						bSave = false;
						SetValidationMessage(GetDecoratedName("ebLocation"), "Location is in use");
					}

					if (bSave)
					{
						result = objectPlanCopy.BeginTransaction("AddNewPlanCopies");
						if (result.IsSuccess)
						{
							try
							{
								// Turns the count into an exclusive end number. Example: a
								// NextCopyNumber of 5 with 3 copies requested gives 8, so the loop
								// creates copies 5, 6 and 7.
								nNumCreated += NextCopyNumber;

								for (int ndx = NextCopyNumber; ndx < nNumCreated; ndx++)
								{
									// Stops at the first failed Add, so the rollback below covers
									// the whole batch.
									if (result.IsSuccess == false)
									{
										break;
									}

									IPlanCopy objectNewPlanCopy = NewComponent<IPlanCopy>();
									if (objectNewPlanCopy != null)
									{
										objectNewPlanCopy.Application.ApplicationKey = ApKey;
										objectNewPlanCopy.CommonPlanCopy.CopyNumber = ndx;
										objectNewPlanCopy.CommonPlanCopy.CopyStatus = CopyStatus.Available;
										objectNewPlanCopy.CommonPlanCopy.CopyStatusDateTime = objectPlanCopy.CopyStatusDateTime;
										objectNewPlanCopy.CommonPlanCopy.CurrentLocation = objectPlanCopy.CurrentLocation;

										// A blank or whitespace location code leaves the location
										// time at the null default rather than the status time.
										if (!String.IsNullOrEmpty(objectPlanCopy.CurrentLocation.Code.Trim()))
											objectNewPlanCopy.CommonPlanCopy.CurrentLocationDateTime = objectPlanCopy.CopyStatusDateTime;
										else
											objectNewPlanCopy.CommonPlanCopy.CurrentLocationDateTime = NullDefault.DateTimeDefault;

										objectNewPlanCopy.CommonPlanCopy.CopyId = objectPlanCopy.CopyId;
										objectNewPlanCopy.CommonPlanCopy.Version = objectPlanCopy.Version;
										objectNewPlanCopy.CommonPlanCopy.PlanCopyType = objectPlanCopy.PlanCopyType;
										result = objectNewPlanCopy.Add();
									}
									else
									{
										result = new Result(3002, ResultSeverity.Error | ResultSeverity.Critical, "Could not create an instance of PlanCopy");
										break;
									}
								}
							
								if (result.IsSuccess == true)
								{
									result = objectPlanCopy.CommitTransaction("AddNewPlanCopies");
									if (result.IsSuccess == true)
									{
										CloseModalView();
									}
								}
								else
								{
									// Any failure undoes every copy added so far. If the outcome
									// carries the duplicate-location code, the user sees the
									// location message and success is returned, so the window
									// stays open for correction.
									result += objectPlanCopy.RollBackTransaction("AddNewPlanCopies");
									if (result.Code == m_DuplicateCurrentLocation)
									{
										SetValidationMessage(GetDecoratedName("ebLocation"), "Location is in use");
										result = Result.Success;
									}
								}
							}
							catch (Exception ex)
							{
								// An exception also rolls back, and its details are added to the
								// result as code 2031.
								result += objectPlanCopy.RollBackTransaction("AddNewPlanCopies");

                                result += new Result(2031, ResultSeverity.Error | ResultSeverity.Critical, ex);
							}
						}
					}
				}
			}

			return result;
		} // public Result OnSavePlanCopy()

		/* ------------------------------------ */
        /// <summary>
		///	Method used to close the PlanCopyAdd.aspx modal window
        /// </summary>
        /// <returns></returns>
		public Result OnClosePlanCopy()
		{
			Result result = Result.Success;

			result = CloseModalView();

			return result;
		}
		
		#endregion Public Methods
	} // class PlanCopyAddApplet : ChildVisualApplet
}
