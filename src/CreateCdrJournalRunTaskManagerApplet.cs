/*
 * Contained applet that lets the task framework show the CDR journal run task condition page as a
 * task configuration screen. Both PageUrl and TaskConfigPageName are built from one private
 * relative .ascx path, PageUrl adding the PagePath prefix. InitViewEx hands the configuration
 * string to TaskConfig, which keeps nothing, and then starts the view through the base class.
 * CleanUpStateSettings removes the condition state value after the base cleanup. Validation and
 * default values add nothing beyond the base class.
 */
using System;

using Welririx.Core;
using Welririx.Core.BatchProcessing;
using Welririx.Core.Business;
using Welririx.UI.Web;
using Welririx.CDR;

namespace Welririx.CDR
{
	public class CreateCdrJournalRunTaskManagerApplet : ContainedVisualApplet, ITaskApplet
	{
		#region Const

		/// <summary>
		/// State key removed by CleanUpStateSettings; no code in this class writes it.
		/// </summary>
		const string m_SVJOURNALRUNTASKCONDITION = "JournalRunTaskCondition";

        const string _JOURNALRUNTASKXMLNode = "CreateJournalRunInputs";
        const string _JOURNALRUN = "CdrJournalRun";

		private struct AppletResultCodes
		{	// Result codes for the Applet
			public const long NULLComponent		= 0;
			public const long NOTFOUNDControl	= 1;
			public const long FAILEDLoad		= 2;
			
		}	// End of AppletResultCodes

		#endregion

		#region Overrides

		//Overriden to point to the .ascx
		protected override string PageUrl
		{
			get
			{
				// Joins PagePath, a slash and the relative path in m_JOURNALRUNTASKCONDITIONAscx,
				// giving PagePath + "/JournalSetup/CreateCdrJournalRunTaskManager.ascx".
				return PagePath + "/" + m_JOURNALRUNTASKCONDITIONAscx; 
			}
		}

		#endregion

		#region ITasKApplet Members

		public string TaskConfig
		{
			get
			{
				// Always returns an empty string, whatever was assigned.
				return "";
			}
			// Discards the value, so the string InitViewEx passes in is not kept.
			set
			{
			}
		}

		public string TaskConfigPageName
		{
			get
			{
				// Same relative path that PageUrl uses, without the PagePath prefix.
				return m_JOURNALRUNTASKCONDITIONAscx; 
			}
		}
		#endregion
	

		#region Private variables

       /// <summary>
       /// Not readonly; PageUrl and TaskConfigPageName both read it each time they are called.
       /// </summary>
       private string m_JOURNALRUNTASKCONDITIONAscx = "JournalSetup/CreateCdrJournalRunTaskManager.ascx";
		#endregion

        #region Inits
        
		protected override void CleanUpStateSettings()
		{
			// Base cleanup runs first, then this applet's own state key is cleared.
			base.CleanUpStateSettings ();

			//Clear the CreateJournalRunTaskManagerCondition object
            this.ClearStateValue(m_SVJOURNALRUNTASKCONDITION);
		}
		#endregion

        public CreateCdrJournalRunTaskManagerApplet() {}

		protected override Result SetDefaultValues()
		{
			Result retval = Result.Success;
			// Adds the base result to Success, so the method returns whatever the base defaults
			// give.
			retval += base.SetDefaultValues();
			return retval;
		}

        #region ITaskApplet Members


        public Result InitViewEx(object p_Key, string p_Id, string p_sConfig)
        {
            Welririx.Core.Result retval = Result.Success;

            // retval is still Success at this point, so only a non-null p_sConfig decides whether
            // TaskConfig is set.
            if (retval.IsSuccess && p_sConfig != null)
            {
                //load the app config string
                this.TaskConfig = Converter.CastToString(p_sConfig);
            }

            // Always reached with a success result, so the base view is started whether or not a
            // configuration string was given.
            if (retval.IsSuccess)
                retval += base.InitViewEx(p_Key, p_Id);

            return retval;
        }


        #endregion
		#region Public methods

		public override Result OnValidate()
		{
			// Performs no checks and always reports success.
			Result retval = Result.Success;
			return retval;
		}

		#endregion

		#region Private methods

		/// <summary>
		/// Turns a message id into an error Result with the given code, using the localized text
		/// when it can be loaded.
		/// </summary>
		private Result ShowErrorMessage(int p_iErrorCode, string p_sMessageId)
		{
			Result retval = Result.Success;

			//Convert MessageId to string
			if (ServerApplication.Strings != null)
			{
				// The id is passed both as the lookup key and by ref, so on return p_sMessageId
				// holds whatever the lookup wrote into it. When Strings is null the raw id is
				// kept.
				retval += ServerApplication.Strings.LoadLocalString(ref p_sMessageId, this, p_sMessageId);
			}

			//Create result object based on the error code and message
			//Add this result to the applet custom data
			if (retval.IsSuccess)
			{
				// Replaces the success result with an error Result; if the lookup failed, that
				// failed result is returned instead.
				retval = new Result(p_iErrorCode, ResultSeverity.Error, p_sMessageId);
			}

			return retval;
		}

		#endregion
	}

}
