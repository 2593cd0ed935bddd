#pragma warning disable 1591

namespace Welririx.CDR {
    
    
    public abstract partial class CDRProjectNoInfo {
        
        /// <summary>
        /// noInfoGroup control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::Welririx.UI.Web.Controls.GroupBox noInfoGroup;
    }
}
