using System;

using Welririx.Core;
using Welririx.Core.Data;
using Welririx.Search;

namespace Welririx.CDR
{
    /// <summary>
    /// This is the applet that holds the popup search for searching for
    /// Parcels
    /// </summary>
    public class ParcelSearchPopupApplet : SearchApplet
    {
        /// <summary>
        /// Class constructor.
        /// </summary>
        public ParcelSearchPopupApplet()
            : base()
        {
        }

        /// <summary>
        /// Method performs final operations on the form just before it
        /// is rendered on the screen.
        /// </summary>
        /// <returns></returns>
        public override Result InitView()
        {
            return InitView(true, true, PagePath + "/ParcelSearchPopup.ascx");
        }

        /// <summary>
        /// Method within this class which is responsible for adding 
        /// operatives to the where clause of the sql to be executed.  
        /// This method is overridden so that if the search should 
        /// include or exclude expired records.
        /// </summary>
        /// <param name="builder">
        /// SqlBuilder instance initialized with the proper provider from
        /// the logged-in user's default Data Provider.
        /// </param>
        /// <param name="componentCollection">
        /// SearchResultComponentCollection's FilterList is to be populated.
        /// </param>
        /// <returns>
        /// Result instance including success/fail status of the execution and
        /// any warnings issued.
        /// </returns>
        protected override Result AddWhereCriteria(SqlBuilder builder, ref System.Collections.ArrayList componentCollection)
        {
            Result retVal = Result.Success;
            try
            {
                DBOperativeCollection oper = new DBOperativeCollection();

                string sParcelStatus = GetControlValContaining<string>("ddbParcelStatus");
                if (sParcelStatus != null)
                {
                    // A null status applies no status filter. Any value other than "All" or
                    // "Expired" is treated as "Active".
                    switch (sParcelStatus)
                    {
                        case "All":
                            // do not need to filter parcel status
                            break;
                        case "Active":
                        default:
                            // Active means the current flag is set and today lies in the validity
                            // window. A null effective date or expire date leaves that side of the
                            // window open.
                            builder.AddWhereIDOperativeByCommonID(new IDOperativeByCommonID(
                                "Property",
                                "Parcel.IsCurrent",
                                ComparisonOperator.Equal,
                                "Y"
                            ));
                            oper = new DBOperativeCollection();
                            oper.Add(new IDOperativeByCommonID(
                                "Property",
                                "Parcel.EffectiveDate",
                                ComparisonOperator.LessThanOrEqual,
                                DateTime.Today
                            ));
                            oper.Add(new IDOperativeByCommonID(
                                "Property",
                                "Parcel.EffectiveDate",
                                ComparisonOperator.IsNull,
                                DBNull.Value
                            ));
                            builder.AddWhereNestOperative(new IDOpNestCollection(oper, Concatinator.Or, Concatinator.And));
                            // Clear is safe here only if the nest added above holds its own copy
                            // of oper. Otherwise the effective date conditions would be lost, so
                            // use a new collection if this is unsure.
                            oper.Clear();
                            oper.Add(new IDOperativeByCommonID(
                                "Property",
                                "Parcel.ExpireDate",
                                ComparisonOperator.GreaterThan,
                                DateTime.Today
                            ));
                            oper.Add(new IDOperativeByCommonID(
                                "Property",
                                "Parcel.ExpireDate",
                                ComparisonOperator.IsNull,
                                DBNull.Value
                            ));
                            builder.AddWhereNestOperative(new IDOpNestCollection(oper, Concatinator.Or, Concatinator.And));
                            break;
                        case "Expired":
                            // Expired matches an expire date of today or earlier. It is the exact
                            // complement of the active window's ExpireDate > today, so a parcel
                            // expiring today counts as expired.
                            builder.AddWhereIDOperativeByCommonID(new IDOperativeByCommonID(
                                "Property",
                                "Parcel.ExpireDate",
                                ComparisonOperator.LessThanOrEqual,
                                DateTime.Today
                            ));
                            break;
                    }
                }

                retVal = base.AddWhereCriteria(builder, ref componentCollection);
            }
            catch (Exception ex)
            {
                // Any exception becomes a critical result instead of being thrown, so the search
                // reports a failure.
                retVal = new Result(-1L, ResultSeverity.Critical, ex);
            }
            return retVal;
        }

        /// <summary>
        /// Initializes the view of the applet, optionally shown modally.
        /// </summary>
        /// <param name="modal">
        /// Defines whether the form that is about to be show should be shown
        /// modally (disables control events on parent forms).
        /// </param>
        /// <returns>
        /// Result instance containing success/fail status and any warnings 
        /// issued.
        /// </returns>
        public Result InitView(bool modal)
        {
            return base.InitView(modal, true, this.PagePath + "/ParcelSearchPopup.ascx");
        }

        public override Result QuitSearch()
        {
            // Closing the popup passes false, so no selection is returned to the caller.
            return CloseModalView(false);
        }
    }
}
