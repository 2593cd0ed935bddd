/*
 * Shows one payment, refund or escrow transaction in a pop-up tabbed viewer, lets the user step to
 * the next or previous transaction, and opens related viewers from it. The selected transaction is
 * kept in applet state as a row number of the form "<localized source>-<number>". Source and
 * TranNo split that row number, and every load, tab and zoom handler branches on Source and on
 * whether the user holds the CDR Billing license. InitView stores and checks the row number, then
 * opens the window. InitialLoad then loads the transaction, writes the header and shows or hides
 * tabs, and next/previous repeats that chain for the new key.
 */
using System;
using System.Text;
using System.Collections.Generic;
using Welririx.Core.Business;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;
using Welririx.Core;
using Welririx.Cashiering;
using Welririx.Core.Data;
using Welririx.Resources;

namespace Welririx.CDR
{
    /// <summary>
    /// Keeps nothing between requests in fields except three cached localized strings; everything
    /// else lives in applet state under the m_ string keys, so CleanUpStateSettings must clear each
    /// key that a property saves.
    /// </summary>
    public class TransactionViewerApplet : InfoViewerApplet
    {
        /// <summary>
        /// Pop-up size passed to OpenWindow by InitView: 1050 wide by 590 high.
        /// </summary>
        private const int m_HEIGHT = 590;
        private const int m_WIDTH = 1050;

        /// <summary>
        /// State keys for the row number, the selected tab, the tab availability map and the
        /// saved-source mode used when the viewer is opened by type and number.
        /// </summary>
        private const string m_rowNumber = "RowNumber";
        private const string m_currentTabPage = "CurrentTabPage";
        private const string m_TabPageAvailability = "TabPageAvailability";
        private const string m_UseSavedSource = "UseSavedSource";
        private const string m_SavedSource = "SavedSource";

        /// <summary>
        /// Component ids registered in CompList by SetDefaultValues and looked up by GetById in the
        /// load and zoom handlers; which of them exist depends on the billing license branch taken
        /// there.
        /// </summary>
        private const string m_PaymentTransaction = "PaymentTransaction";
        private const string m_BillingPaymentTransaction = "BillingPaymentTransaction";
        private const string m_RefundTransaction = "RefundTransaction";
        private const string m_BillingRefundTransaction = "BillingRefundTransaction";
        private const string m_EscrowTransaction = "EscrowTransaction";
        private const string m_FeeTransactions = "FeeTransactions";
        private const string m_AccTranFees = "AccTranFees";
        private const string m_DepTranFees = "DepTranFees";
        private const string m_FeeTranFees = "FeeTranFees";
        private const string m_TransactionViewer = "TransactionViewerCriteria";

        /// <summary>
        /// State keys for the cached client-ID prefixes of each tab's swap container, filled the
        /// first time that tab is selected.
        /// </summary>
        private const string m_ContactInfoTabDecorator = "ContactInfoTabDecorator";
        private const string m_AssociatedTabDecorator = "AssociatedTabDecorator";
        private const string m_PaymentTabDecorator = "PaymentTabDecorator";
        private const string m_FeeTabDecorator = "FeeTabDecorator";
        private const string m_FeeTransactionsTabDecorator = "FeeTransactionsTabDecorator";
        private const string m_CommentsTabDecorator = "CommentsTabDecorator";

        /// <summary>
        /// Id of the tab control whose pages the Rule_swp methods fill and SetTabPageAvailablility
        /// shows or hides.
        /// </summary>
        private const string m_tpTransactionInfo = "tpTransactionInfo";

        /// <summary>
        /// Lazily loaded localized labels behind Payment, Refund and Escrow; they double as the
        /// source part of the row number and as keys of TabPageAvailability.
        /// </summary>
        private string _payment;
        private string _refund;
        private string _Escrow;

        #region Applet URL

        protected override string PageUrl
        {
            get
            {
                // Combines with the PagePath below, so the page lives under the
                // FeeTransactionsApplet folder rather than directly under the base path.
                return (PagePath + "/TransactionViewer.aspx");
            }
        }

        protected string PagePath
        {
            get
            {
                // Declared without override, so it hides the base member; code in this class sees
                // the longer path, while code typed as the base class still gets base.PagePath.
                return base.PagePath + @"/FeeApplet/FeeTransactionsApplet";
            }
        }

        #endregion

        #region Transcation Type

        public string Payment
        {
            get
            {
                // An empty string is treated like null, so an empty localized value is looked up
                // again on every read instead of being cached.
                if (String.IsNullOrEmpty(_payment))
                {
                    _payment = LoadLocalString("Payment");
                }
                return _payment;
            }
        }

        public string Refund
        {
            get
            {
                if (String.IsNullOrEmpty(_refund))
                {
                    _refund = LoadLocalString("Refund");
                }
                return _refund;
            }
        }

        public string Escrow
        {
            get
            {
                if (String.IsNullOrEmpty(_Escrow))
                {
                    _Escrow = LoadLocalString("Escrow");
                }
                return _Escrow;
            }
        }

        #endregion

        #region State Properties

        /// <summary>
        /// Holds the full "&lt;source&gt;-&lt;number&gt;" text; TranNo and Source below derive from
        /// it on every read, so setting this property changes both.
        /// </summary>
        public string RowNumber
        {
            get
            {
                if (GetStateValue(m_rowNumber) != null)
                {
                    return GetStateValue<string>(m_rowNumber);
                }
                return null;
            }
            set
            {
                SaveStateValue(m_rowNumber, value);
            }
        }

        public string TranNo
        {
            get
            {
                // Split('-')[1] is the text between the first and second hyphen. For a stored
                // "P-42" this yields "42". A value with no hyphen throws IndexOutOfRangeException,
                // so callers run ValidateTransactionNumber only after RowNumber has been set from
                // a built or passed key.
                if (GetStateValue(m_rowNumber) != null)
                {
                    return GetStateValue<string>(m_rowNumber).Split('-')[1];
                }
                return null;
            }
        }

        public string Source
        {
            get
            {
                if (GetStateValue(m_rowNumber) != null)
                {
                    // Split('-')[0] yields the localized source label, so it compares equal to
                    // Payment, Refund or Escrow only when the label itself contains no hyphen.
                    return GetStateValue<string>(m_rowNumber).Split('-')[0];
                }
                return null;
            }
        }

        public bool UseSavedSource
        {
            get
            {
                // Reads false when nothing is stored, so saved-source mode is off until
                // InitView(FeeTransactionType, long) turns it on.
                return GetStateValue(m_UseSavedSource) != null && GetStateValue<bool>(m_UseSavedSource);
            }
            set
            {
                SaveStateValue(m_UseSavedSource, value);
            }
        }

        public FeeTransactionType SavedSource
        {
            get
            {
                // Defaults to Payment when unset; this value matters only while UseSavedSource is
                // true.
                if (GetStateValue(m_SavedSource) != null)
                {
                    return GetStateValue<FeeTransactionType>(m_SavedSource);
                }
                return FeeTransactionType.Payment;
            }
            set
            {
                SaveStateValue(m_SavedSource, value);
            }
        }

        public bool HasCdrBilling
        {
            get
            {
                // Queried on every read rather than cached, so the license answer can differ
                // between calls. TabPageAvailability, however, keeps the answer from the moment it
                // was built.
                return CurrentUser.HasPurchasedServerLicense("CDR Billing");
            }
        }

        public TransactionViewerTabPage CurrentTabPage
        {
            get
            {
                // With no stored selection the Associated tab counts as current, which decides the
                // view that InfoNextPrevButtonClicked re-swaps.
                if (GetStateValue(m_currentTabPage) != null)
                {
                    return GetStateValue<TransactionViewerTabPage>(m_currentTabPage);
                }
                return TransactionViewerTabPage.tpgAssociated;
            }
            set
            {
                SaveStateValue(m_currentTabPage, value);
            }
        }

        protected string ContactInfoTabDecorator
        {
            get
            {
                // Null until the matching OnSelect handler finds its container; these hold the
                // ClientID prefix, not the full id.
                return (string)GetStateValue(m_ContactInfoTabDecorator);
            }
            set
            {
                SaveStateValue(m_ContactInfoTabDecorator, value);
            }
        }

        protected string AssociatedTabDecorator
        {
            get
            {
                return (string)GetStateValue(m_AssociatedTabDecorator);
            }
            set
            {
                SaveStateValue(m_AssociatedTabDecorator, value);
            }
        }

        protected string PaymentTabDecorator
        {
            get
            {
                return (string)GetStateValue(m_PaymentTabDecorator);
            }
            set
            {
                SaveStateValue(m_PaymentTabDecorator, value);
            }
        }

        protected string FeeTabDecorator
        {
            get
            {
                return (string)GetStateValue(m_FeeTabDecorator);
            }
            set
            {
                SaveStateValue(m_FeeTabDecorator, value);
            }
        }

        protected string FeeTransactionsTabDecorator
        {
            get
            {
                return (string)GetStateValue(m_FeeTransactionsTabDecorator);
            }
            set
            {
                SaveStateValue(m_FeeTransactionsTabDecorator, value);
            }
        }

        protected string CommentsTabDecorator
        {
            get
            {
                return (string)GetStateValue(m_CommentsTabDecorator);
            }
            set
            {
                SaveStateValue(m_CommentsTabDecorator, value);
            }
        }

        protected IDictionary<string, IList<TransactionViewerTabPage>> TabPageAvailability
        {
            get
            {
                // The map is built once and stored in state; later reads return the stored copy
                // until CleanUpStateSettings clears it. Refund tabs depend on HasCdrBilling at
                // build time.
                if (GetStateValue(m_TabPageAvailability) == null)
                {
                    IDictionary<string, IList<TransactionViewerTabPage>> tabPageAvailability = new Dictionary<string, IList<TransactionViewerTabPage>>();

                    IList<TransactionViewerTabPage> paymentTabPageAvailability = new List<TransactionViewerTabPage>();
                    paymentTabPageAvailability.Add(TransactionViewerTabPage.tpgAssociated);
                    paymentTabPageAvailability.Add(TransactionViewerTabPage.tpgContactInfo);
                    paymentTabPageAvailability.Add(TransactionViewerTabPage.tpgPayment);
                    paymentTabPageAvailability.Add(TransactionViewerTabPage.tpgFee);
                    paymentTabPageAvailability.Add(TransactionViewerTabPage.tpgFeeTransactions);
                    paymentTabPageAvailability.Add(TransactionViewerTabPage.tpgComments);
                    // Keys are the localized labels, so a lookup by Source works only while those
                    // labels match what was stored in the row number.
                    tabPageAvailability.Add(Payment, paymentTabPageAvailability);

                    IList<TransactionViewerTabPage> refundTabPageAvailability = new List<TransactionViewerTabPage>();
                    refundTabPageAvailability.Add(TransactionViewerTabPage.tpgAssociated);
                    // With CDR Billing a refund shows only Associated, Fee Transactions and
                    // Comments; without it, Contact Info, Payment and Fee are added in between.
                    if (HasCdrBilling == false)
                    {
                        refundTabPageAvailability.Add(TransactionViewerTabPage.tpgContactInfo);
                        refundTabPageAvailability.Add(TransactionViewerTabPage.tpgPayment);
                        refundTabPageAvailability.Add(TransactionViewerTabPage.tpgFee);
                    }
                    refundTabPageAvailability.Add(TransactionViewerTabPage.tpgFeeTransactions);
                    refundTabPageAvailability.Add(TransactionViewerTabPage.tpgComments);
                    tabPageAvailability.Add(Refund, refundTabPageAvailability);

                    // Escrow transactions never get the Fee or Fee Transactions tabs, whatever the
                    // license.
                    IList<TransactionViewerTabPage> escrowTabPageAvailability = new List<TransactionViewerTabPage>();
                    escrowTabPageAvailability.Add(TransactionViewerTabPage.tpgAssociated);
                    escrowTabPageAvailability.Add(TransactionViewerTabPage.tpgContactInfo);
                    escrowTabPageAvailability.Add(TransactionViewerTabPage.tpgPayment);
                    escrowTabPageAvailability.Add(TransactionViewerTabPage.tpgComments);
                    tabPageAvailability.Add(Escrow, escrowTabPageAvailability);
                    SaveStateValue(m_TabPageAvailability, tabPageAvailability);
                }
                return GetStateValue<IDictionary<string, IList<TransactionViewerTabPage>>>(m_TabPageAvailability);
            }
        }

        #endregion

        #region Overrides

        /// <summary>
        /// Registers the business components the viewer loads into. Without CDR Billing these are
        /// the fee payment, CDR refund and two fee transaction collections: one for raw rows and
        /// one for the aggregated fee tab. With billing they are the billing payment, billing
        /// refund and the account and deposit fee collections. The escrow transaction and the
        /// criteria object are registered in both cases. The base defaults are added first and
        /// their result is accumulated.
        /// </summary>
        protected override Result SetDefaultValues()
        {
            Result result = Result.Success;
            result += base.SetDefaultValues();
            if (HasCdrBilling == false)
            {
                // Two collections of the same type under different ids: m_FeeTransactions receives
                // the loaded rows and m_FeeTranFees receives the per-fee totals built by
                // LoadFeesInFeeTab.
                CompList.Add("Welririx.CDR.FeeTransactionCollection", m_FeeTransactions);
                CompList.Add("Welririx.CDR.FeeTransactionCollection", m_FeeTranFees);
                CompList.Add("Welririx.CDR.FeePayment", m_PaymentTransaction);
                CompList.Add("Welririx.CDR.RefundTransaction", m_RefundTransaction);
            }
            else
            {
                CompList.Add("Welririx.Billing.Payment", m_BillingPaymentTransaction);
                CompList.Add("Welririx.Billing.Refund", m_BillingRefundTransaction);
                CompList.Add("Welririx.Billing.AccountTransactionCollection", m_AccTranFees);
                CompList.Add("Welririx.Billing.DepositTransactionCollection", m_DepTranFees);
            }
            CompList.Add("Welririx.Resources.EscrowTransaction", m_EscrowTransaction);
            CompList.Add("Welririx.CDR.TransactionViewerCriteria", m_TransactionViewer);

            return result;
        }

        /// <summary>
        /// Clears every state key this class saves, including the tab availability map, so a later
        /// open rebuilds it with the license answer at that time and starts again on the default
        /// Associated tab.
        /// </summary>
        protected override void CleanUpStateSettings()
        {
            base.CleanUpStateSettings();

            ClearStateValue(m_rowNumber);
            ClearStateValue(m_currentTabPage);

            ClearStateValue(m_ContactInfoTabDecorator);
            ClearStateValue(m_AssociatedTabDecorator);
            ClearStateValue(m_PaymentTabDecorator);
            ClearStateValue(m_FeeTabDecorator);
            ClearStateValue(m_FeeTransactionsTabDecorator);
            ClearStateValue(m_CommentsTabDecorator);
            ClearStateValue(m_TabPageAvailability);

            ClearStateValue(m_UseSavedSource);
            ClearStateValue(m_SavedSource);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Produces "&lt;label&gt;-&lt;number&gt;" from a type and number; a type other than
        /// Payment, Refund or Escrow appends no label, giving for example "-42".
        /// ValidateTransactionNumber then rejects that because Source is empty.
        /// </summary>
        private StringBuilder BuildRowNumber(FeeTransactionType feeTranType, long tranNo)
        {
            StringBuilder rowNumber = new StringBuilder();
            switch (feeTranType)
            {
                case (FeeTransactionType.Payment):
                    rowNumber.Append(Payment);
                    break;
                case FeeTransactionType.Refund:
                    rowNumber.Append(Refund);
                    break;
                case FeeTransactionType.Escrow:
                    rowNumber.Append(Escrow);
                    break;
            }
            rowNumber.Append("-").Append(tranNo.ToString());
            return rowNumber;
        }

        #endregion

        #region Event Handling

        /// <summary>
        /// Entry point for callers that know the transaction type. It turns on saved-source mode,
        /// so InitView(object) passes the bare number as the viewer key and next/previous keys are
        /// read as bare numbers of the same type.
        /// </summary>
        public Result InitView(FeeTransactionType feeTranType, long tranNo)
        {
            StringBuilder rowNumber = BuildRowNumber(feeTranType, tranNo);
            UseSavedSource = true;
            SavedSource = feeTranType;
            // Example: Refund with number 57 builds "<Refund label>-57", stores Refund as
            // SavedSource and continues through the general overload.
            return InitView(rowNumber.ToString());
        }

        /// <summary>
        /// A null row number does nothing and returns Success. Otherwise the row number is stored
        /// before validation, because validation reads Source and TranNo from state. The window is
        /// opened only after InitInfoViewer succeeds.
        /// </summary>
        public override Result InitView(object rowNumber)
        {
            Result result = Result.Success;
            if (rowNumber != null)
            {
                RowNumber = rowNumber.ToString();
                result = ValidateTransactionNumber();
                if (result.IsSuccess)
                {
                    // In saved-source mode the info viewer is keyed by the numeric transaction
                    // number; otherwise the full row number string is the key.
                    object key = rowNumber;
                    if (UseSavedSource)
                    {
                        key = Converter.CastToLong(TranNo);
                    }
                    result += InitInfoViewer(key, "Welririx.CDR.FeeTransaction");
                    if (result.IsSuccess)
                    {
                        result += OpenWindow(PageUrl, m_WIDTH, m_HEIGHT);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Runs after the window loads. Each step replaces the result and runs only if the previous
        /// one succeeded, so a failed load leaves the header and tab visibility untouched.
        /// </summary>
        protected override Result InitialLoad()
        {
            Result result = Result.Success;
            result += base.InitialLoad();
            if (result.IsSuccess)
            {
                result = LoadTransaction();
                if (result.IsSuccess)
                {
                    result = SetHeaderInfo();
                    if (result.IsSuccess)
                    {
                        result = SetTabPageAvailablility();
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// An empty key means there is no next row; the user gets a message and the method still
        /// returns Success. Any other key is handed to InfoNextPrevButtonClicked, which reads it as
        /// a bare number in saved-source mode and as a full row number otherwise.
        /// </summary>
        public override Result InfoNextButtonClicked(object key, bool p_bWindowClosed)
        {
            Result result = Result.Success;
            if (!String.IsNullOrEmpty(key.ToString()))
            {
                result = InfoNextPrevButtonClicked(key.ToString());
            }
            else
            {
                OpenMessageBox(LoadLocalString("NoNext"));
            }
            return result;
        }

        /// <summary>
        /// Mirrors InfoNextButtonClicked, with the "NoPrev" message for an empty key.
        /// </summary>
        public override Result InfoPreviousButtonClicked(object key, bool p_bWindowClosed)
        {
            Result result = Result.Success;
            if (!String.IsNullOrEmpty(key.ToString()))
            {
                result = InfoNextPrevButtonClicked(key.ToString());
            }
            else
            {
                OpenMessageBox(LoadLocalString("NoPrev"));
            }
            return result;
        }

        /// <summary>
        /// Zoom handler whose first argument is a journal entry number; missing arguments or a
        /// number of 1 or less do nothing and return Success. This handler converts the number to
        /// long; the deposit and fee handlers below convert to int.
        /// </summary>
        public Result OnZoomOnAccTranJournal(params object[] obj)
        {
            Result result = Result.Success;
            if (obj != null && obj.Length >= 1)
            {
                long journalEntryNumber = Converter.CastToLong(obj[0]);
                if (journalEntryNumber > 1)
                {
                    result = OpenJournalViewer(JournalOrigin.AccTxFee, journalEntryNumber);
                }
            }
            return result;
        }

        /// <summary>
        /// Same pattern as OnZoomOnAccTranJournal but opens the journal for deposit transaction
        /// fees.
        /// </summary>
        public Result OnZoomOnDepTranJournal(params object[] obj)
        {
            Result result = Result.Success;
            if (obj != null && obj.Length >= 1)
            {
                int journalEntryNumber = Converter.CastToInt(obj[0]);
                if (journalEntryNumber > 1)
                {
                    result = OpenJournalViewer(JournalOrigin.DepTxFee, journalEntryNumber);
                }
            }
            return result;
        }

        /// <summary>
        /// Same pattern, opening the journal for fee transactions.
        /// </summary>
        public Result OnZoomOnFeeTranJournal(params object[] obj)
        {
            Result result = Result.Success;
            if (obj != null && obj.Length >= 1)
            {
                int journalEntryNumber = Converter.CastToInt(obj[0]);
                if (journalEntryNumber > 1)
                {
                    result = OpenJournalViewer(JournalOrigin.FeeTx, journalEntryNumber);
                }
            }
            return result;
        }

        /// <summary>
        /// Takes an application key, loads that application, and opens the viewer for its product
        /// family with the family-specific key. The viewer opens only when the load succeeded and
        /// found a row.
        /// </summary>
        public Result OnZoomCDRNumber(params object[] obj)
        {
            Result result = Result.Success;
            if (obj != null && obj.Length >= 1)
            {
                int appKey = Converter.CastToInt(obj[0]);
                if (appKey > 1)
                {
                    IApplication app = NewComponent<IApplication>();
                    app.ApplicationKey = appKey;
                    result = app.LoadByKey();
                    if (result.IsSuccess && result.IsNoDataFound == false)
                    {
                        result = OpenCDRInfoViewer(app.CDRProductFamily, app.CDRProductFamilyApplicationKey);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// appKey 1 and Unknown act as "nothing found". Only a non-billing payment or refund whose
        /// component is present replaces them, so in every other case the check below skips opening
        /// a viewer and Success is returned.
        /// </summary>
        public Result OnCDRNumberInfoViewer()
        {
            Result result = Result.Success;
            int appKey = 1;
            CDRProductFamily productFamily = CDRProductFamily.Unknown;
            if (Source == Payment)
            {
                if (HasCdrBilling == false)
                {
                    IFeePayment paymentTransaction = CompList.GetById<IFeePayment>(m_PaymentTransaction);
                    if (paymentTransaction != null)
                    {
                        appKey = paymentTransaction.Application.CDRProductFamilyApplicationKey;
                        productFamily = paymentTransaction.Application.CDRProductFamily;
                    }
                }
            }
            else if (Source == Refund)
            {
                if (HasCdrBilling == false)
                {
                    IRefundTransaction refundTransaction = CompList.GetById<IRefundTransaction>(m_RefundTransaction);
                    if (refundTransaction != null)
                    {
                        appKey = refundTransaction.Application.CDRProductFamilyApplicationKey;
                        productFamily = refundTransaction.Application.CDRProductFamily;
                    }
                }
            }
            else if (Source == Escrow)
            {
            }

            // All three conditions must hold; a known family with key 1, or a key with an Unknown
            // family, opens nothing.
            if (result.IsSuccess && appKey > 1 && productFamily != CDRProductFamily.Unknown)
            {
                result = OpenCDRInfoViewer(productFamily, appKey);
            }
            return result;
        }

        /// <summary>
        /// Finds the escrow account linked to the current transaction and opens the escrow
        /// information viewer for it. Payment reads from the fee or billing payment by license,
        /// refund only from the non-billing refund, and escrow from the escrow transaction. Key 1
        /// is the "not found" value, and any key of 1 or less opens nothing.
        /// </summary>
        public Result OnEscrowInfoViewer()
        {
            Result result = Result.Success;
            int escAcctKey = 1;
            if (Source == Payment)
            {
                if (HasCdrBilling == false)
                {
                    IFeePayment paymentTransaction = CompList.GetById<IFeePayment>(m_PaymentTransaction);
                    if (paymentTransaction != null)
                    {
                        escAcctKey = paymentTransaction.EscrowAccount.EscrowAccountKey;
                    }
                }
                else
                {
                    Billing.IPayment paymentTransaction = CompList.GetById<Billing.IPayment>(m_BillingPaymentTransaction);
                    if (paymentTransaction != null)
                    {
                        escAcctKey = paymentTransaction.EscrowAccount.EscrowAccountKey;
                    }
                }
            }
            else if (Source == Refund)
            {
                if (HasCdrBilling == false)
                {
                    IRefundTransaction refundTransaction = CompList.GetById<IRefundTransaction>(m_RefundTransaction);
                    if (refundTransaction != null)
                    {
                        escAcctKey = refundTransaction.EscrowAccount.EscrowAccountKey;
                    }
                }
            }
            else if (Source == Escrow)
            {
                IEscrowTransaction escrowTransaction = CompList.GetById<IEscrowTransaction>(m_EscrowTransaction);
                if (escrowTransaction != null)
                {
                    escAcctKey = escrowTransaction.EscrowAccount.EscrowAccountKey;
                }
            }

            if (result.IsSuccess && escAcctKey > 1)
            {
                result = CallChildApplet("Welririx.Resources.Escrow.EscrowInformationViewerApplet", null, new object[] { escAcctKey });
            }
            return result;
        }

        /// <summary>
        /// Finds the cash register transaction linked to the current payment or refund and opens
        /// the register transaction viewer. The billing payment exposes it through
        /// CashRegisterTransNumber rather than RegisterTransaction. Number 1 is the "not found"
        /// value, and any number of 1 or less opens nothing.
        /// </summary>
        public Result OnRegisterTranInfoViewer()
        {
            Result result = Result.Success;
            int registerTranNo = 1;
            if (Source == Payment)
            {
                if (HasCdrBilling == false)
                {
                    IFeePayment paymentTransaction = CompList.GetById<IFeePayment>(m_PaymentTransaction);
                    if (paymentTransaction != null)
                    {
                        registerTranNo = paymentTransaction.RegisterTransaction.RegisterTransactionNumber;
                    }
                }
                else
                {
                    Billing.IPayment paymentTransaction = CompList.GetById<Billing.IPayment>(m_BillingPaymentTransaction);
                    if (paymentTransaction != null)
                    {
                        registerTranNo = paymentTransaction.CashRegisterTransNumber.RegisterTransactionNumber;
                    }
                }
            }
            else if (Source == Refund)
            {
                if (HasCdrBilling == false)
                {
                    IRefundTransaction refundTransaction = CompList.GetById<IRefundTransaction>(m_RefundTransaction);
                    if (refundTransaction != null)
                    {
                        registerTranNo = refundTransaction.RegisterTransaction.RegisterTransactionNumber;
                    }
                }
            }
            else if (Source == Escrow)
            {
            }

            if (result.IsSuccess && registerTranNo > 1)
            {
                result = CallChildApplet("Welririx.Cashiering.RegTransactionViewerApplet", null, new object[] { registerTranNo });
            }
            return result;
        }

        #endregion

        #region Rules

        /// <summary>
        /// Tab-fill rule: keys[0] is cast to string and names the tab page within the tp control to
        /// fill with the contact user control. A non-string first key throws InvalidCastException.
        /// </summary>
        public Result Rule_swpContactInfo(params object[] keys)
        {
            Result result = Result.Success;
            result += FillTab(GetDecoratedName(m_tpTransactionInfo), (string)keys[0], PagePath + @"/TransactionViewerTabContact.ascx");
            return result;
        }

        /// <summary>
        /// Same rule shape as Rule_swpContactInfo, filling the given page with the Associated
        /// control.
        /// </summary>
        public Result Rule_swpAssociated(params object[] keys)
        {
            Result result = Result.Success;
            result += FillTab(GetDecoratedName(m_tpTransactionInfo), (string)keys[0], PagePath + @"/TransactionViewerTabAssociated.ascx");
            return result;
        }

        /// <summary>
        /// Same rule shape, loading the Payment control.
        /// </summary>
        public Result Rule_swpPayment(params object[] keys)
        {
            Result result = Result.Success;
            result += FillTab(GetDecoratedName(m_tpTransactionInfo), (string)keys[0], PagePath + @"/TransactionViewerTabPayment.ascx");
            return result;
        }

        /// <summary>
        /// Same rule shape, loading the Fee control.
        /// </summary>
        public Result Rule_swpFee(params object[] keys)
        {
            Result result = Result.Success;
            result += FillTab(GetDecoratedName(m_tpTransactionInfo), (string)keys[0], PagePath + @"/TransactionViewerTabFee.ascx");
            return result;
        }

        /// <summary>
        /// Same rule shape, loading the Fee Transactions control.
        /// </summary>
        public Result Rule_swpFeeTransactions(params object[] keys)
        {
            Result result = Result.Success;
            result += FillTab(GetDecoratedName(m_tpTransactionInfo), (string)keys[0], PagePath + @"/TransactionViewerTabFeeTransactions.ascx");
            return result;
        }

        /// <summary>
        /// Same rule shape, loading the Comments control.
        /// </summary>
        public Result Rule_swpComments(params object[] keys)
        {
            Result result = Result.Success;
            result += FillTab(GetDecoratedName(m_tpTransactionInfo), (string)keys[0], PagePath + @"/TransactionViewerTabComments.ascx");
            return result;
        }

        #endregion

        #region Tab Page Selections

        /// <summary>
        /// Records the tab as current so next/previous can re-swap it. It then swaps the tab's
        /// container to the contact control for the current source, using the billing variant when
        /// CDR Billing is held. A source that matches none of the labels swaps nothing and returns
        /// Success.
        /// </summary>
        public Result OnSelectContactInfo()
        {
            Result result = Result.Success;
            CurrentTabPage = TransactionViewerTabPage.tpgContactInfo;
            if (ContactInfoTabDecorator == null)
            {
                UserControlContainer ucc = (UserControlContainer)FindControl(GetDecoratedName("uccContactInfoSwap"));
                if (ucc != null)
                {
                    // The prefix is the part of ClientID before the control id. For example,
                    // ClientID "a_b_uccContactInfoSwap" stores "a_b_", and later calls rebuild the
                    // full id by appending the id again. If the container is not found the prefix
                    // stays null, and the concatenation below yields just the bare id.
                    ContactInfoTabDecorator = ucc.ClientID.Substring(0, ucc.ClientID.IndexOf("uccContactInfoSwap"));
                }
            }
            if (Source == Payment)
            {
                if (HasCdrBilling)
                {
                    result = SwapView(ContactInfoTabDecorator + "uccContactInfoSwap", PagePath + @"/TransactionViewerPaymentTabContactBilling.ascx");
                }
                else
                {
                    result = SwapView(ContactInfoTabDecorator + "uccContactInfoSwap", PagePath + @"/TransactionViewerPaymentTabContact.ascx");
                }
            }
            else if (Source == Refund)
            {
                if (HasCdrBilling)
                {
                    result = SwapView(ContactInfoTabDecorator + "uccContactInfoSwap", PagePath + @"/TransactionViewerRefundTabContactBilling.ascx");
                }
                else
                {
                    result = SwapView(ContactInfoTabDecorator + "uccContactInfoSwap", PagePath + @"/TransactionViewerRefundTabContact.ascx");
                }
            }
            else if (Source == Escrow)
            {
                result = SwapView(ContactInfoTabDecorator + "uccContactInfoSwap", PagePath + @"/TransactionViewerEscrowTabContact.ascx");
            }

            return result;
        }

        /// <summary>
        /// Same flow as OnSelectContactInfo for the Associated tab: store the current tab, cache
        /// the container prefix once, then swap in the source- and license-specific control.
        /// </summary>
        public Result OnSelectAssociated()
        {
            Result result = Result.Success;
            CurrentTabPage = TransactionViewerTabPage.tpgAssociated;
            if (AssociatedTabDecorator == null)
            {
                UserControlContainer ucc = (UserControlContainer)FindControl(GetDecoratedName("uccAssociatedSwap"));
                if (ucc != null)
                {
                    AssociatedTabDecorator = ucc.ClientID.Substring(0, ucc.ClientID.IndexOf("uccAssociatedSwap"));
                }
            }
            if (Source == Payment)
            {
                if (HasCdrBilling)
                {
                    result = SwapView(AssociatedTabDecorator + "uccAssociatedSwap", PagePath + @"/TransactionViewerPaymentTabAssociatedBilling.ascx");
                }
                else
                {
                    result = SwapView(AssociatedTabDecorator + "uccAssociatedSwap", PagePath + @"/TransactionViewerPaymentTabAssociated.ascx");
                }
            }
            else if (Source == Refund)
            {
                if (HasCdrBilling)
                {
                    result = SwapView(AssociatedTabDecorator + "uccAssociatedSwap", PagePath + @"/TransactionViewerRefundTabAssociatedBilling.ascx");
                }
                else
                {
                    result = SwapView(AssociatedTabDecorator + "uccAssociatedSwap", PagePath + @"/TransactionViewerRefundTabAssociated.ascx");
                }
            }
            else if (Source == Escrow)
            {
                result = SwapView(AssociatedTabDecorator + "uccAssociatedSwap", PagePath + @"/TransactionViewerEscrowTabAssociated.ascx");
            }

            return result;
        }

        /// <summary>
        /// Same flow for the Payment tab. An escrow source uses its own payment control with no
        /// billing variant.
        /// </summary>
        public Result OnSelectPayment()
        {
            Result result = Result.Success;
            CurrentTabPage = TransactionViewerTabPage.tpgPayment;
            if (PaymentTabDecorator == null)
            {
                UserControlContainer ucc = (UserControlContainer)FindControl(GetDecoratedName("uccPaymentSwap"));
                if (ucc != null)
                {
                    PaymentTabDecorator = ucc.ClientID.Substring(0, ucc.ClientID.IndexOf("uccPaymentSwap"));
                }
            }
            if (Source == Payment)
            {
                if (HasCdrBilling)
                {
                    result = SwapView(PaymentTabDecorator + "uccPaymentSwap", PagePath + @"/TransactionViewerPaymentTabPaymentBilling.ascx");
                }
                else
                {
                    result = SwapView(PaymentTabDecorator + "uccPaymentSwap", PagePath + @"/TransactionViewerPaymentTabPayment.ascx");
                }
            }
            else if (Source == Refund)
            {
                if (HasCdrBilling)
                {
                    result = SwapView(PaymentTabDecorator + "uccPaymentSwap", PagePath + @"/TransactionViewerRefundTabPaymentBilling.ascx");
                }
                else
                {
                    result = SwapView(PaymentTabDecorator + "uccPaymentSwap", PagePath + @"/TransactionViewerRefundTabPayment.ascx");
                }
            }
            else if (Source == Escrow)
            {
                result = SwapView(PaymentTabDecorator + "uccPaymentSwap", PagePath + @"/TransactionViewerEscrowTabPayment.ascx");
            }

            return result;
        }

        /// <summary>
        /// Same flow for the Fee tab. With CDR Billing the deposit grid inside the swapped control
        /// is then shown only if the billing transaction has deposit transactions. Its result is
        /// added to the swap result.
        /// </summary>
        public Result OnSelectFee()
        {
            Result result = Result.Success;
            CurrentTabPage = TransactionViewerTabPage.tpgFee;
            if (FeeTabDecorator == null)
            {
                UserControlContainer ucc = (UserControlContainer)FindControl(GetDecoratedName("uccFeeSwap"));
                if (ucc != null)
                {
                    FeeTabDecorator = ucc.ClientID.Substring(0, ucc.ClientID.IndexOf("uccFeeSwap"));
                }
            }
            if (Source == Payment)
            {
                if (HasCdrBilling)
                {
                    result = SwapView(FeeTabDecorator + "uccFeeSwap", PagePath + @"/TransactionViewerPaymentTabFeeBilling.ascx");
                    result += ShowHideDepositGrid(Payment, "gDTPaymentFee");
                }
                else
                {
                    result = SwapView(FeeTabDecorator + "uccFeeSwap", PagePath + @"/TransactionViewerPaymentTabFee.ascx");
                }
            }
            else if (Source == Refund)
            {
                if (HasCdrBilling)
                {
                    result = SwapView(FeeTabDecorator + "uccFeeSwap", PagePath + @"/TransactionViewerRefundTabFeeBilling.ascx");
                    result += ShowHideDepositGrid(Refund, "gDTRefundFee");
                }
                else
                {
                    result = SwapView(FeeTabDecorator + "uccFeeSwap", PagePath + @"/TransactionViewerRefundTabFee.ascx");
                }
            }
            else if (Source == Escrow)
            {
                result = SwapView(FeeTabDecorator + "uccFeeSwap", PagePath + @"/TransactionViewerEscrowTabFee.ascx");
            }

            return result;
        }

        /// <summary>
        /// Same flow for the Fee Transactions tab, with the same deposit grid step for billing
        /// payments and refunds.
        /// </summary>
        public Result OnSelectFeeTransactions()
        {
            Result result = Result.Success;
            CurrentTabPage = TransactionViewerTabPage.tpgFeeTransactions;
            if (FeeTransactionsTabDecorator == null)
            {
                UserControlContainer ucc = (UserControlContainer)FindControl(GetDecoratedName("uccFeeTransactionsSwap"));
                if (ucc != null)
                {
                    FeeTransactionsTabDecorator = ucc.ClientID.Substring(0, ucc.ClientID.IndexOf("uccFeeTransactionsSwap"));
                }
            }
            if (Source == Payment)
            {
                if (HasCdrBilling)
                {
                    result = SwapView(FeeTransactionsTabDecorator + "uccFeeTransactionsSwap", PagePath + @"/TransactionViewerPaymentTabFeeTransactionsBilling.ascx");
                    result += ShowHideDepositGrid(Payment, "gDTPaymentFeeTrans");
                }
                else
                {
                    result = SwapView(FeeTransactionsTabDecorator + "uccFeeTransactionsSwap", PagePath + @"/TransactionViewerPaymentTabFeeTransactions.ascx");
                }
            }
            else if (Source == Refund)
            {
                if (HasCdrBilling)
                {
                    result = SwapView(FeeTransactionsTabDecorator + "uccFeeTransactionsSwap", PagePath + @"/TransactionViewerRefundTabFeeTransactionsBilling.ascx");
                    result += ShowHideDepositGrid(Refund, "gDTRefundFeeTrans");
                }
                else
                {
                    result = SwapView(FeeTransactionsTabDecorator + "uccFeeTransactionsSwap", PagePath + @"/TransactionViewerRefundTabFeeTransactions.ascx");
                }
            }
            else if (Source == Escrow)
            {
                result = SwapView(FeeTransactionsTabDecorator + "uccFeeTransactionsSwap", PagePath + @"/TransactionViewerEscrowTabFeeTransactions.ascx");
            }

            return result;
        }

        /// <summary>
        /// Same flow for the Comments tab.
        /// </summary>
        public Result OnSelectComments()
        {
            Result result = Result.Success;
            CurrentTabPage = TransactionViewerTabPage.tpgComments;
            if (CommentsTabDecorator == null)
            {
                UserControlContainer ucc = (UserControlContainer)FindControl(GetDecoratedName("uccCommentsSwap"));
                if (ucc != null)
                {
                    CommentsTabDecorator = ucc.ClientID.Substring(0, ucc.ClientID.IndexOf("uccCommentsSwap"));
                }
            }
            if (Source == Payment)
            {
                if (HasCdrBilling)
                {
                    result = SwapView(CommentsTabDecorator + "uccCommentsSwap", PagePath + @"/TransactionViewerPaymentTabCommentsBilling.ascx");
                }
                else
                {
                    result = SwapView(CommentsTabDecorator + "uccCommentsSwap", PagePath + @"/TransactionViewerPaymentTabComments.ascx");
                }
            }
            else if (Source == Refund)
            {
                if (HasCdrBilling)
                {
                    result = SwapView(CommentsTabDecorator + "uccCommentsSwap", PagePath + @"/TransactionViewerRefundTabCommentsBilling.ascx");
                }
                else
                {
                    result = SwapView(CommentsTabDecorator + "uccCommentsSwap", PagePath + @"/TransactionViewerRefundTabComments.ascx");
                }
            }
            else if (Source == Escrow)
            {
                result = SwapView(CommentsTabDecorator + "uccCommentsSwap", PagePath + @"/TransactionViewerEscrowTabComments.ascx");
            }

            return result;
        }

        #endregion

        /// <summary>
        /// Toggles the outer wrapper of the deposit grid, the decorated grid id plus "_Outer",
        /// visible when the loaded billing payment or refund has at least one deposit transaction.
        /// It hides the wrapper when there are none. Without CDR Billing it does nothing, and a
        /// source other than Payment or Refund hides the grid.
        /// </summary>
        private Result ShowHideDepositGrid(string source, string gridId)
        {
            Result result = Result.Success;
            if (HasCdrBilling)
            {
                bool showDeposits = false;
                if (source == Payment)
                {
                    Billing.IPayment paymentTransaction = CompList.GetById<Billing.IPayment>(m_BillingPaymentTransaction);
                    showDeposits = paymentTransaction.DepositTransactions.Count > 0 ? true : false;
                }
                else if (source == Refund)
                {
                    Billing.IRefund refundTransaction = CompList.GetById<Billing.IRefund>(m_BillingRefundTransaction);
                    showDeposits = refundTransaction.DepositTransactions.Count > 0 ? true : false;
                }
                result += ShowControl(GetDecoratedName(gridId) + "_Outer", showDeposits);
            }
            return result;
        }

        /// <summary>
        /// Opens the journal viewer child applet with the journal origin and entry number as its
        /// arguments.
        /// </summary>
        private Result OpenJournalViewer(JournalOrigin origin, long tranNo)
        {
            Result result = Result.Success;
            result = CallChildApplet("Welririx.Resources.JournalViewerApplet", null, new object[] { origin, tranNo });
            return result;
        }

        /// <summary>
        /// Maps the product family to its viewer applet and passes the key with false as a second
        /// argument. Any family not listed falls to the default branch and returns Success without
        /// opening anything.
        /// </summary>
        private Result OpenCDRInfoViewer(CDRProductFamily productFamily, int key)
        {
            Result result = Result.Success;
            switch (productFamily)
            {
                case CDRProductFamily.Building:
                    result = CallChildApplet("Welririx.CDR.Building.BldgApplicationViewerApplet", null, new object[] { key, false });
                    break;
                case CDRProductFamily.BusLicense:
                    result = CallChildApplet("Welririx.CDR.BusinessLicense.LicApplicationViewerApplet", null, new object[] { key, false });
                    break;
                case CDRProductFamily.CodeEnforcement:
                    result = CallChildApplet("Welririx.CDR.CodeEnforcement.CaseViewerApplet", null, new object[] { key, false });
                    break;
                case CDRProductFamily.Planning:
                    result = CallChildApplet("Welririx.CDR.Planning.PlanApplicationViewerApplet", null, new object[] { key, false });
                    break;
                case CDRProductFamily.Project:
                    result = CallChildApplet("Welririx.CDR.Project.ProjApplicationViewerApplet", null, new object[] { key, false });
                    break;
                case CDRProductFamily.TradeLicense:
                    result = CallChildApplet("Welririx.CDR.TradeLicense.TradeLicenseViewerApplet", null, new object[] { key, false });
                    break;
                case CDRProductFamily.Use:
                    result = CallChildApplet("Welririx.CDR.Use.UseApplicationViewerApplet", null, new object[] { key, false });
                    break;
                default:
                    break;
            }
            return result;
        }

        /// <summary>
        /// Succeeds only when the stored row number splits into a non-empty source and number. It
        /// does not check that the number is numeric or that the source is one of the three labels.
        /// </summary>
        private Result ValidateTransactionNumber()
        {
            Result result = Result.Success;
            if (String.IsNullOrEmpty(TranNo) || String.IsNullOrEmpty(Source))
            {
                result = new Result(1437006L, ResultSeverity.Failure, "Can't find fee transaction key or source from the key.");
            }
            return result;
        }

        /// <summary>
        /// Shared by next and previous. In saved-source mode the key is a bare number and the row
        /// number is rebuilt with the stored type: with SavedSource Payment and key "58" the row
        /// becomes "&lt;Payment label&gt;-58". Otherwise the key is already a full row number. It
        /// then runs the same load, header and tab steps as InitialLoad, each only after the
        /// previous one succeeds.
        /// </summary>
        private Result InfoNextPrevButtonClicked(string nextKey)
        {
            Result result = Result.Success;
            if (UseSavedSource)
            {
                RowNumber = BuildRowNumber(SavedSource, Converter.CastToLong(nextKey)).ToString();
            }
            else
            {
                RowNumber = nextKey;
            }
            result = ValidateTransactionNumber();

            if (result.IsSuccess)
            {
                result = LoadTransaction();
                if (result.IsSuccess)
                {
                    result = SetHeaderInfo();
                    if (result.IsSuccess)
                    {
                        result = SetTabPageAvailablility();
                        if (result.IsSuccess)
                        {
                            // The page does not reload on paging, so the currently selected tab's
                            // control is swapped again to show data for the new transaction and
                            // source. The tab may now be hidden for a new source, since tab
                            // visibility was just reset, but it is still swapped.
                            switch (CurrentTabPage)
                            {
                                case TransactionViewerTabPage.tpgContactInfo:
                                    result = OnSelectContactInfo();
                                    break;
                                case TransactionViewerTabPage.tpgAssociated:
                                    result = OnSelectAssociated();
                                    break;
                                case TransactionViewerTabPage.tpgPayment:
                                    result = OnSelectPayment();
                                    break;
                                case TransactionViewerTabPage.tpgFee:
                                    result = OnSelectFee();
                                    break;
                                case TransactionViewerTabPage.tpgFeeTransactions:
                                    result = OnSelectFeeTransactions();
                                    break;
                                case TransactionViewerTabPage.tpgComments:
                                    result = OnSelectComments();
                                    break;
                                default:
                                    break;
                            }
                            if (result.IsSuccess)
                            {
                                // Set only after every step succeeded, so the window is refreshed
                                // only for a fully loaded transaction.
                                PerformToWindow = true;
                            }
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Sends one show or hide command per enum value, showing a tab only if it is in the list
        /// for the current Source. Source must be one of the three labels used as map keys, or the
        /// indexer throws KeyNotFoundException.
        /// </summary>
        private Result SetTabPageAvailablility()
        {
            Result result = Result.Success;
            foreach (TransactionViewerTabPage tabPage in Enum.GetValues(typeof(TransactionViewerTabPage)))
            {
                result += Page.AddCommand(new CmdShowTab(m_tpTransactionInfo, tabPage.ToString(), TabPageAvailability[Source].Contains(tabPage)));
            }
            return result;
        }

        /// <summary>
        /// The criteria object always receives the current source and number, whatever the source.
        /// The branches then load the matching business object by key, and for non-billing payments
        /// and refunds, and for billing payments, also build the aggregated fee list. A billing
        /// refund and an escrow transaction are only loaded by key. A source matching no label
        /// leaves the result at Success.
        /// </summary>
        private Result LoadTransaction()
        {
            Result result = Result.Success;
            TransactionViewerCriteria criteria = CompList.GetById<TransactionViewerCriteria>(m_TransactionViewer);
            criteria.Source = Source;
            criteria.TransactionNumber = Converter.CastToLong(TranNo);
            if (Source == Payment)
            {
                if (HasCdrBilling == false)
                {
                    IFeePayment paymentTransaction = CompList.GetById<IFeePayment>(m_PaymentTransaction);
                    if (paymentTransaction != null)
                    {
                        // Non-billing keys are converted to int, while the criteria above holds
                        // the number as long.
                        paymentTransaction.PaymentKey = Converter.CastToInt(TranNo);
                        result = paymentTransaction.LoadByKey();
                        if (result.IsSuccess)
                        {
                            IFeeTransactionCollection feeTransCollection = CompList.GetById<IFeeTransactionCollection>(m_FeeTransactions);
                            if (feeTransCollection != null)
                            {
                                DBOperativeCollection dBOp = new DBOperativeCollection();
                                // Filters fee transactions whose associated payment key equals
                                // this transaction number; the lambda reads TranNo from state
                                // again rather than using a captured local.
                                dBOp.Add<IFeeTransaction>(x => x.AssociatedPayment.PaymentKey == Converter.CastToInt(this.TranNo));
                                result = feeTransCollection.Load(dBOp);
                            }
                            // No matching fee transactions still clears the fee tab collection.
                            if (result.IsSuccess)
                            {
                                result = LoadFeesInFeeTab(Source, feeTransCollection);
                            }
                        }
                    }
                }
                else
                {
                    Billing.IPayment paymentTransaction = CompList.GetById<Billing.IPayment>(m_BillingPaymentTransaction);
                    if (paymentTransaction != null)
                    {
                        paymentTransaction.PaymentKey = Converter.CastToInt(TranNo);
                        result = paymentTransaction.LoadByKey();
                        if (result.IsSuccess)
                        {
                            // Billing payments bring their own account and deposit transaction
                            // lists, so no separate collection load is needed before aggregation.
                            result = LoadFeesInFeeTabBilling(paymentTransaction.AccountTransactions, paymentTransaction.DepositTransactions);
                        }
                    }
                }
            }
            else if (Source == Refund)
            {
                if (HasCdrBilling == false)
                {
                    IRefundTransaction refundTransaction = CompList.GetById<IRefundTransaction>(m_RefundTransaction);
                    if (refundTransaction != null)
                    {
                        refundTransaction.RefundTransactionNumber = Converter.CastToInt(TranNo);
                        result = refundTransaction.LoadByKey();
                        if (result.IsSuccess)
                        {
                            IFeeTransactionCollection feeTransCollection = CompList.GetById<IFeeTransactionCollection>(m_FeeTransactions);
                            if (feeTransCollection != null)
                            {
                                // Refund fee transactions are selected through the
                                // AssociatedRefund property and a parameterless Load, unlike the
                                // payment branch which builds a query.
                                feeTransCollection.AssociatedRefund = Converter.CastToInt(TranNo);
                                result = feeTransCollection.Load();
                            }
                            if (result.IsSuccess)
                            {
                                result = LoadFeesInFeeTab(Source, feeTransCollection);
                            }
                        }
                    }
                }
                else
                {
                    Billing.IRefund refundTransaction = CompList.GetById<Billing.IRefund>(m_BillingRefundTransaction);
                    if (refundTransaction != null)
                    {
                        refundTransaction.RefundKey = Converter.CastToInt(TranNo);
                        result = refundTransaction.LoadByKey();
                    }
                }
            }
            else if (Source == Escrow)
            {
                IEscrowTransaction escrowTransaction = CompList.GetById<IEscrowTransaction>(m_EscrowTransaction);
                if (escrowTransaction != null)
                {
                    escrowTransaction.TransactionNumber = Converter.CastToInt(TranNo);
                    result = escrowTransaction.LoadByKey();
                }
            }
            return result;
        }

        /// <summary>
        /// Rebuilds the fee tab list from scratch, keeping one entry per application fee key with
        /// the summed absolute amount. For a payment only FPAY rows with a negative amount count.
        /// For a refund FPAY, FREF and OREF rows with a positive amount count. Type codes are
        /// compared upper-cased. Example: payment FPAY rows of -10 and -15 for fee key 7 plus a +5
        /// row become one entry of 25 for key 7. The loop stops at the first failed step and
        /// returns that result.
        /// </summary>
        private Result LoadFeesInFeeTab(string source, IFeeTransactionCollection feeTrans)
        {
            Result result = Result.Success;
            IFeeTransactionCollection feeTranFees = CompList.GetById<IFeeTransactionCollection>(m_FeeTranFees);
            if (feeTranFees != null)
            {
                result += feeTranFees.Clear();
                foreach (IFeeTransaction feeTransaction in feeTrans)
                {
                    if (result.IsSuccess == false)
                    {
                        break;
                    }
                    if ((source == Payment && feeTransaction.TransactionType.ToUpper() == "FPAY" && feeTransaction.Amount < 0.0m) ||
                       (source == Refund && (feeTransaction.TransactionType.ToUpper() == "FPAY" || feeTransaction.TransactionType.ToUpper() == "FREF" || feeTransaction.TransactionType.ToUpper() == "OREF") && feeTransaction.Amount > 0.0m))
                    {
                        bool existInList = false;
                        // A new component is created for every matching row; it is kept only when
                        // the fee key is not in the list yet, otherwise it is replaced by the
                        // existing entry.
                        IFeeTransaction saveTrans = NewComponent<IFeeTransaction>();
                        foreach (IFeeTransaction trans in feeTranFees)
                        {
                            if (trans.Fee.ApplicationFeeKey == feeTransaction.Fee.ApplicationFeeKey)
                            {
                                existInList = true;
                                saveTrans = trans;
                                break;
                            }
                        }
                        if (existInList == false)
                        {
                            result += saveTrans.CopyFrom(feeTransaction);
                            // The first row copied for a fee sets the amount to its absolute
                            // value, and later rows for the same fee add their absolute value, so
                            // every stored total is non-negative.
                            saveTrans.Amount = Math.Abs(saveTrans.Amount);
                            result += feeTranFees.Add(saveTrans);
                        }
                        else
                        {
                            saveTrans.Amount += Math.Abs(feeTransaction.Amount);
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Billing version of the fee tab build. It writes account fee totals to m_AccTranFees and
        /// deposit fee totals to m_DepTranFees, one entry per application fee key with summed
        /// absolute amounts. Only AccountFee rows with a negative amount and a fee key above 1
        /// count. Deposits are processed only if the account pass succeeded. Deposit rows are
        /// summed on TransactionAmount, account rows on Amount.
        /// </summary>
        private Result LoadFeesInFeeTabBilling(Billing.IAccountTransactionCollection accTrans, Billing.IDepositTransactionCollection depTrans)
        {
            Result result = Result.Success;
            Billing.IAccountTransactionCollection accTranFees = CompList.GetById<Billing.IAccountTransactionCollection>(m_AccTranFees);
            if (accTranFees != null)
            {
                result += accTranFees.Clear();
                foreach (Billing.IAccountTransaction accTransaction in accTrans)
                {
                    if (result.IsSuccess == false)
                    {
                        break;
                    }
                    if (accTransaction.TransactionType == Billing.TransactionType.AccountFee && accTransaction.Amount < 0.0m && accTransaction.ApplicationFee.ApplicationFeeKey > 1)
                    {
                        bool existInList = false;
                        Billing.IAccountTransaction saveTrans = NewComponent<Billing.IAccountTransaction>();
                        foreach (Billing.IAccountTransaction trans in accTranFees)
                        {
                            if (trans.ApplicationFee.ApplicationFeeKey == accTransaction.ApplicationFee.ApplicationFeeKey)
                            {
                                existInList = true;
                                saveTrans = trans;
                                break;
                            }
                        }
                        if (existInList == false)
                        {
                            result += saveTrans.CopyFrom(accTransaction);
                            saveTrans.Amount = Math.Abs(saveTrans.Amount);
                            result += accTranFees.Add(saveTrans);
                        }
                        else
                        {
                            // Accumulates into the entry already in accTranFees, since saveTrans
                            // now refers to that stored item. Example: -20 then -5 for fee key 9
                            // leaves 25.
                            saveTrans.Amount += Math.Abs(accTransaction.Amount);
                        }
                    }
                }
            }
            if (result.IsSuccess)
            {
                Billing.IDepositTransactionCollection depTranFees = CompList.GetById<Billing.IDepositTransactionCollection>(m_DepTranFees);
                if (depTranFees != null)
                {
                    // Cleared even when depTrans is empty, so a transaction without deposits shows
                    // an empty deposit fee list instead of the previous transaction's rows.
                    result += depTranFees.Clear();
                    foreach (Billing.IDepositTransaction depTransaction in depTrans)
                    {
                        if (result.IsSuccess == false)
                        {
                            break;
                        }
                        if (depTransaction.TransactionType == Billing.TransactionType.AccountFee && depTransaction.TransactionAmount < 0.0m && depTransaction.ApplicationFee.ApplicationFeeKey > 1)
                        {
                            bool existInList = false;
                            Billing.IDepositTransaction saveTrans = NewComponent<Billing.IDepositTransaction>();
                            foreach (Billing.IDepositTransaction trans in depTranFees)
                            {
                                if (trans.ApplicationFee.ApplicationFeeKey == depTransaction.ApplicationFee.ApplicationFeeKey)
                                {
                                    existInList = true;
                                    saveTrans = trans;
                                    break;
                                }
                            }
                            if (existInList == false)
                            {
                                result += saveTrans.CopyFrom(depTransaction);
                                saveTrans.TransactionAmount = Math.Abs(saveTrans.TransactionAmount);
                                result += depTranFees.Add(saveTrans);
                            }
                            else
                            {
                                // Same accumulation as the account pass, applied to the deposit
                                // amount field.
                                saveTrans.TransactionAmount += Math.Abs(depTransaction.TransactionAmount);
                            }
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Writes the number and the localized source label from the current row number into the
        /// header controls; both results are accumulated.
        /// </summary>
        private Result SetHeaderInfo()
        {
            Result result = Result.Success;
            result += SetControlValue("ebTranNo", TranNo);
            result += SetControlValue("ebTranType", Source);
            return result;
        }
    }
}
