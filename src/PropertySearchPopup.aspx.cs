/*
 * Provides a property search popup as a user control with designer-declared fields and an applet
 * that loads that control and builds its database filters. PerformSearch gathers address
 * conditions from a child address search applet and adds status filters chosen by the
 * ddbPropertyStatus control. It then passes everything to the base search with a distinct-select
 * SqlBuilder. Exceptions raised while building the filters come back as an error Result.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web;
using Welririx.Core;
using Welririx.CommonApplets;
using Welririx.Search;
using Welririx.Core.Data;

namespace Welririx.CDR
{
    /// <summary>
    /// Markup controls bind to these protected fields by matching IDs; the class itself holds no
    /// search logic.
    /// </summary>
    public class PropertySearchPopup : System.Web.UI.UserControl
    {

        protected Welririx.UI.Web.Controls.GridColumn PropertyKey;
        protected Welririx.UI.Web.Controls.GridColumn PropertyID;
        protected Welririx.UI.Web.Controls.SearchGridLayout SearchGridLayout1;
        protected Welririx.UI.Web.Controls.UserControlContainer uccPopupAddr;
        protected Welririx.UI.Web.Controls.EditBox ebPropertyName;
        protected Welririx.UI.Web.Controls.Label Label1;
        protected Welririx.UI.Web.Controls.EditBox ebPropertyID;
        protected Welririx.UI.Web.Controls.GroupBox GroupBox1;
        protected Welririx.UI.Web.Controls.Grid grdSearch;
        protected Welririx.UI.Web.Controls.EditBox ebParcelName;
        protected Welririx.UI.Web.Controls.EditBox ebParcelID;
        protected Welririx.UI.Web.Controls.Label Label2;
        protected Welririx.UI.Web.Controls.Label Label3;
        protected Welririx.UI.Web.Controls.EditBox hebLastName;
        protected Welririx.UI.Web.Controls.EditBox hebFirstName;
        protected Welririx.UI.Web.Controls.GridColumn PropertyName;

        /// <summary>
        /// Attached to Load by InitializeComponent and empty, so all search behaviour lives in the
        /// applet.
        /// </summary>
        private void Page_Load(object sender, System.EventArgs e)
        {

        }

        #region Web Form Designer generated code
        override protected void OnInit(EventArgs e)
        {
            //
            // CODEGEN: This call is required by the ASP.NET Web Form Designer.
            //
            InitializeComponent();
            base.OnInit(e);
        }

        /// <summary>
        ///		Required method for Designer support - do not modify
        ///		the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.Load += new System.EventHandler(this.Page_Load);
        }
        #endregion
    }

    /// <summary>
    /// Applet that shows PropertySearchPopup.ascx from the applet's PagePath and supplies the
    /// property-specific filters.
    /// </summary>
    public class PropertySearchPopupApplet : SearchApplet
    {

        public PropertySearchPopupApplet()
            : base()
        {
        }

        public override Welririx.Core.Result InitView()
        {
            return base.InitView(true, base.PagePath + "/PropertySearchPopup.ascx");
        }

        public Result InitView(bool modal)
        {
            // Unlike the parameterless overload, the caller chooses whether the view is modal.
            return base.InitView(modal, true, base.PagePath + "/PropertySearchPopup.ascx");
        }

        public override Result QuitSearch()
        {
            // Quitting the search closes the modal view, passing false to CloseModalView.
            return CloseModalView(false);
        }

        /// <summary>
        /// Adds conditions to the caller's collection, or to a new one when null. The substitute
        /// argument is not forwarded: the base call always gets false.
        /// </summary>
        protected override Result PerformSearch(DBOperativeCollection wheres, bool substitute)
        {
            Result res = Result.Success;
            try
            {
                // Built from the current user's default provider; tables added to it, such as the
                // address link, become part of the query given to the base search.
                SqlBuilder sql = new SqlBuilder(Context.CurrentUser.UsersDefaultProvider);
                UseDistinctSelect = true;
                if (wheres == null)
                    wheres = new DBOperativeCollection();

                //ADDRESS
                VisualDelegate vd = FindChild("Welririx.Property.AddressSearchApplet");
                VisualApplet vapplet = null;
                DBOperativeCollection wheresAddress = new DBOperativeCollection();
                if (vd != null)
                {
                    res = VisualApplet.GetAppletInstance(out vapplet, new VisualContext(null, Page, null, vd.AppletID, vd.Moniker, VContext.Data));
                    if (vapplet != null && res.IsSuccess)
                        res = vapplet.GetSearchParams(VContext.ControlValues.GetEnumerator(), "Property", "PropertyInformation.PropertyAddressLinks.Addresskey", null, wheresAddress, null, false);
                    // The address link table joins the query only when the address applet produced
                    // at least one condition, so empty address fields add no join.
                    if (wheresAddress.Count > 0)
                        sql.AddTableToQuery("Property", "PropertyInformation.PropertyAddressLinks.Addresskey");
                    
                }
                if (wheresAddress.Count > 0)
                    wheres.Add(wheresAddress);
                //expire date
                string s = GetControlValContaining<string>("ddbPropertyStatus");
                bool addCurrentFilters = true;
                // Matching is exact. Active, an unmatched value or null keep the current filters.
                // Expired replaces them with ExpireDate on or before today. All adds no date or
                // current filter at all.
                switch (s)
                {
                    case "Active":
                        break;
                    case "Expired":
                        wheres.Add(new IDOperativeByCommonID("Property", "PropertyInformation.ExpireDate", ComparisonOperator.LessOrEqual, DateTime.Today));
                        addCurrentFilters = false;
                        break;
                    case "All":
                        addCurrentFilters = false;
                        break;

                }

                // Requires IsCurrent = 'Y' plus two groups: EffectiveDate set and on or before
                // today, and ExpireDate set and on or after today. A property expiring today
                // therefore matches both Active and Expired.
                if (addCurrentFilters)
                {
                    //Current/Not current
                    wheres.Add(new IDOperativeByCommonID("Property", "PropertyInformation.IsCurrent", ComparisonOperator.Equal, "Y"));

                    DBOperativeCollection wheresCollection = new DBOperativeCollection();
                    wheresCollection.Add(new IDOperativeByCommonID("Property", "PropertyInformation.EffectiveDate", ComparisonOperator.LessOrEqual, DateTime.Today));
                    wheresCollection.Add(new IDOperativeByCommonID("Property", "PropertyInformation.EffectiveDate", ComparisonOperator.IsNot, DBNull.Value));
                    wheres.Add(new IDOpNestCollection(wheresCollection, Concatinator.And, Concatinator.None));
                    wheresCollection.Clear();
                    wheresCollection.Add(new IDOperativeByCommonID("Property", "PropertyInformation.ExpireDate", ComparisonOperator.GreaterOrEqual, DateTime.Today));
                    wheresCollection.Add(new IDOperativeByCommonID("Property", "PropertyInformation.ExpireDate", ComparisonOperator.IsNot, DBNull.Value));
                    wheres.Add(new IDOpNestCollection(wheresCollection, Concatinator.And, Concatinator.None));
                }
                
                res = base.PerformSearch(wheres, false, sql);
            }
            catch (Exception ex)
            {
                // Any exception becomes a Result with code -1 and Error severity, so callers get a
                // failed Result rather than an exception.
                res = new Result(-1, ResultSeverity.Error, ex);
            }
            return res;
        }
    }
}
