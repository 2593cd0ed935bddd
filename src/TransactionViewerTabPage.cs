/*
 * Declares six transaction viewer tab identifiers as an enum. With no explicit values, they number
 * from 0 (tpgAssociated) to 5 (tpgComments) in declaration order.
 */
using Welririx.Core.Business;
using Welririx.Interfaces;
using Welririx.UI.Web.Events;
using Welririx.UI.Web.Attributes;
using Welririx.UI.Web.Controls;
using Welririx.Core;
using Welririx.UI.Web;
using Welririx.Core.Data;
using Welririx.CDR.Common;
using Welririx.CDR.Accounting;

namespace Welririx.CDR
{
    #region Constants

    public enum TransactionViewerTabPage
    {
        tpgAssociated,
        tpgContactInfo,
        tpgPayment,
        tpgFee,
        tpgFeeTransactions,
        tpgComments
    }

    #endregion

}
