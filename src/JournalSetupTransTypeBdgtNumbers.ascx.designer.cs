#pragma warning disable 1591

namespace Welririx.CDR {
    
    
    public partial class JournalSetupTransTypeBdgtNumbers {
        
        /// <summary>
        /// ebDebitBudgetNo control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::Welririx.UI.Web.Controls.EditBox ebDebitBudgetNo;
        
        /// <summary>
        /// ebCreditBudgetNo control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::Welririx.UI.Web.Controls.EditBox ebCreditBudgetNo;
        
        /// <summary>
        /// ebTranGroupType control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::Welririx.UI.Web.Controls.EditBox ebTranGroupType;
        
        /// <summary>
        /// gaMain control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::Welririx.UI.Web.Controls.GroupArea gaMain;
    }
}
