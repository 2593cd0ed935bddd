/*
 * Builds a transaction search screen that lists payments, refunds and escrow transactions together
 * in one grid. Lazily built lookup tables (CdrSelectMatrix, CdrFromMatrix, CdrWhereMatrix,
 * APNOWhereList) hold the column expressions and joins for one of two database schemas, chosen by
 * whether the CDR Billing license is present, and are keyed by the localized Payment, Refund and
 * Escrow names. OnSearch calls RefreshGrid, which calls LoadTransactions. BuildUnionStatement then
 * writes one SELECT per checked source, filtered by the posted control values, joins them with
 * UNION ALL and passes the text and the shared _paramList parameters to a FreeFormPager. AfterLoad
 * then fills the display-text columns and a SOURCE-TRANNO row key, which the viewer and the paging
 * handlers rely on. Checkbox changes decide which search fields are enabled, through
 * SearchFieldAvailability and CheckAvailability.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Web.UI;
using Welririx.Core.Configuration;
using Welririx.Core.Data;
using Welririx.Core.Data.Paging;
using Welririx.CDR.Fee;
using Welririx.Billing;
using Welririx.Core;
using Welririx.Resources;
using Welririx.UI.Web;
using Welririx.UI.Web.Adapter;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;
using System.Data;
using Welririx.Core.Business;

namespace Welririx.CDR
{
    /// <summary>
    /// Holds per-instance caches of SQL fragments and search rules. Each cache is built the first
    /// time it is read, from the license flags current at that moment, and is only assigned inside
    /// its getter. One instance therefore keeps a single schema choice for as long as it lives.
    /// </summary>
    public class LookupTransactionsApplet : VisualApplet
    {
        #region Constants
        /// <summary>
        /// Id fragment passed to GetControlValContaining to find the state of the result grid.
        /// </summary>
        private const String _GridId = "gdSearch";
        /// <summary>
        /// Name of the column LoadTransactions adds to the result table. AfterLoad fills it with
        /// SOURCE-TRANNO, and OnTransactionInfoViewer finds rows by it.
        /// </summary>
        private const String _GridKeyColumnId = "ROWNUMBER";
        /// <summary>
        /// Component-list id under which SetDefaultValues registers the criteria object and
        /// RetrieveStateSettings reads it back.
        /// </summary>
        private const String _LookupTransactionsCriteria = "LookupTransactionsCriteria";
        private const String _OrderBy = " ORDER BY TRANDATE desc ";
        /// <summary>
        /// Select list for the non-billing schema. {0} becomes a quoted literal naming the source
        /// and {1} to {13} are column expressions from CdrSelectMatrix. Every part of the union
        /// uses this same template, so the UNION ALL parts line up column for column. DISTINCT
        /// merges identical rows that the LEFT JOINs repeat.
        /// </summary>
        private const String _Select = "Select DISTINCT '{0}' AS SOURCE ," +
                                            "{1} AS TRANNO, {2} as TRANDATE, \r\n" +
                                            "{3} as ESCROWTYPE, {4} as PROID, {5} as NAME, {6} as FNAME, {7} as AMOUNT, {8} as STATUS, \r\n" +
                                            "{9} as EMPID, {10} as ESCROWNO, {11} as FAMILY, {12} as APKEY, \r\n" +
                                            "{13} as AMTCONF ";
        /// <summary>
        /// Select list for the billing schema. It stops at ESCROWNO, with placeholders {0} to {10},
        /// because the billing matrix has no FAMILY, APKEY or AMTCONF entries.
        /// </summary>
        private const String _BillingSelect = "Select DISTINCT '{0}' AS SOURCE ," +
                                            "{1} AS TRANNO, {2} as TRANDATE, \r\n" +
                                            "{3} as ESCROWTYPE, {4} as PROID, {5} as NAME, {6} as FNAME, {7} as AMOUNT, {8} as STATUS, \r\n" +
                                            "{9} as EMPID, {10} as ESCROWNO ";
        /// <summary>
        /// Wraps a CdrFromMatrix entry; the table names and joins come entirely from that entry.
        /// </summary>
        private const String _From = "FROM {0} ";
        /// <summary>
        /// Wraps the base predicate from CdrWhereMatrix. Every filter added later starts with AND
        /// and is appended directly after it.
        /// </summary>
        private const String _Where = "WHERE {0} ";
        #endregion

        #region Variables
        /// <summary>
        /// Localized source names, loaded on first use by the Payment, Refund and Escrow
        /// properties.
        /// </summary>
        private String _payment;
        private String _refund;
        private String _Escrow;
        /// <summary>
        /// Query parameters for the whole union, keyed by parameter id with underscores removed.
        /// AddToParamList keeps the first value stored for an id, so a control that filters several
        /// sources feeds one shared parameter.
        /// </summary>
        private IDictionary<String, DBParameter> _paramList = new Dictionary<String, DBParameter>();
        /// <summary>
        /// Lazily built lookup tables; each is filled by the property of the matching name below.
        /// </summary>
        private IDictionary<String, IDictionary<String, String>> _cdrSelectMatrix;
        private IDictionary<String, String> _cdrFromMatrix;
        private IDictionary<String, String> _cdrWhereMatrix;
        private IList<String> _apnoWhereList;
        private IDictionary<String, IDictionary<String, String>> _billingStatus;
        #endregion

        /// <summary>
        /// For each source, which of the eight search controls can filter it. Filled on first read.
        /// </summary>
        private IDictionary<String, IDictionary<String, bool>> _searchFieldAvailability;
        /// <summary>
        /// Maps each localized source name to its control id → enabled flags. The three inner
        /// dictionaries carry the same eight keys. DisableSearchFields and DefaultClearRule iterate
        /// the Payment set, and CheckAvailability indexes all three sets with its keys.
        /// </summary>
        public IDictionary<String, IDictionary<String, bool>> SearchFieldAvailability
        {
            get
            {
                // Built once per instance, so the refund flags below keep the value HasCdrBilling
                // had at that moment.
                if (_searchFieldAvailability == null)
                {
                    _searchFieldAvailability = new Dictionary<String, IDictionary<String, bool>>();
                    IDictionary<String, bool> billingAvailability = new Dictionary<String, bool>();
                    IDictionary<String, bool> refundAvailability = new Dictionary<String, bool>();
                    IDictionary<String, bool> escrowAvailability = new Dictionary<String, bool>();

                    billingAvailability.Add("eb_ESCROWNO", true);
                    billingAvailability.Add("ddb_STATUS", true);
                    billingAvailability.Add("eb_NAME", true);
                    billingAvailability.Add("eb_FNAME", true);
                    billingAvailability.Add("eb_PROID", true);
                    billingAvailability.Add("ddb_ESCROWTYPE", false);
                    billingAvailability.Add("ddb_FAMILY", true);
                    billingAvailability.Add("eb_APNO", true);

                    // With CDR Billing, the refund query has no contact, escrow account or
                    // application joins (see CdrFromMatrix). These filters therefore apply to
                    // refunds only in the non-billing schema.
                    refundAvailability.Add("eb_ESCROWNO", !HasCdrBilling);
                    refundAvailability.Add("ddb_STATUS", true);
                    refundAvailability.Add("eb_NAME", !HasCdrBilling);
                    refundAvailability.Add("eb_FNAME", !HasCdrBilling);
                    refundAvailability.Add("eb_PROID", !HasCdrBilling);
                    refundAvailability.Add("ddb_ESCROWTYPE", false);
                    refundAvailability.Add("ddb_FAMILY", !HasCdrBilling);
                    refundAvailability.Add("eb_APNO", !HasCdrBilling);

                    // Escrow rows have no status, family or application number. This matches the
                    // NULL entries in CdrSelectMatrix and the skip rules in BuildFamilyWhere and
                    // BuildAPNOWhere.
                    escrowAvailability.Add("eb_ESCROWNO", true);
                    escrowAvailability.Add("ddb_STATUS", false);
                    escrowAvailability.Add("eb_NAME", true);
                    escrowAvailability.Add("eb_FNAME", true);
                    escrowAvailability.Add("eb_PROID", true);
                    escrowAvailability.Add("ddb_ESCROWTYPE", true);
                    escrowAvailability.Add("ddb_FAMILY", false);
                    escrowAvailability.Add("eb_APNO", false);

                    // The keys are the localized names, so every lookup must use the same strings
                    // that the Payment, Refund and Escrow properties return.
                    _searchFieldAvailability.Add(Payment, billingAvailability);
                    _searchFieldAvailability.Add(Refund, refundAvailability);
                    _searchFieldAvailability.Add(Escrow, escrowAvailability);
                }
                return _searchFieldAvailability;
            }
        }

        /// <summary>
        /// Status codes offered in the status dropdown when CDR Billing is present, grouped by
        /// source. Each key is the stored code and each value is the display text, prefixed with
        /// the localized source name: Payment with code APPL gives "&lt;Payment&gt; - APPL".
        /// OnTransactionTypeChanged removes items by text, and the prefix keeps one source's texts
        /// from matching the other's.
        /// </summary>
        public IDictionary<String, IDictionary<String, String>> BillingStatus
        {
            get
            {
                if (_billingStatus == null)
                {
                    _billingStatus = new Dictionary<String, IDictionary<String, String>>();
                    IDictionary<String, String> billingStatus = new Dictionary<String, String>();
                    IDictionary<String, String> refundStatus = new Dictionary<String, String>();

                    billingStatus.Add("ALERT", Payment + " - ALERT");
                    billingStatus.Add("APPL", Payment + " - APPL");
                    billingStatus.Add("OVER", Payment + " - OVER");
                    billingStatus.Add("OAPL", Payment + " - OAPL");
                    billingStatus.Add("RESOLV", Payment + " - RESOLV");
                    billingStatus.Add("REVERS", Payment + " - REVERS");
                    billingStatus.Add("UNMATC", Payment + " - UNMATC");
                    billingStatus.Add("XFER", Payment + " - XFER");

                    // Refund codes are single characters, unlike payment codes. ModifyGridRow
                    // reads only the first character of a billing refund status.
                    refundStatus.Add("A", Refund + " - Approved");
                    refundStatus.Add("C", Refund + " - Canceled");
                    refundStatus.Add("P", Refund + " - Processed");
                    refundStatus.Add("R", Refund + " - Rejected");
                    refundStatus.Add("S", Refund + " - Submitted");

                    _billingStatus.Add(Payment, billingStatus);
                    _billingStatus.Add(Refund, refundStatus);
                }
                return _billingStatus;
            }
        }

        /// <summary>
        /// Columns an application-number filter is matched against, one set per licensed module.
        /// With CDR Billing each module adds two aliases (AT and DT), matching the two join paths
        /// in CdrFromMatrix; without it, each module adds one alias. An entry whose alias is not
        /// joined in CdrFromMatrix would name a table missing from the FROM clause.
        /// </summary>
        public IList<String> APNOWhereList
        {
            get
            {
                if (_apnoWhereList == null)
                {
                    _apnoWhereList = new List<String>();

                    if (HasCdrBilling)
                    {
                        if (HasCdrBuilding)
                        {
                            _apnoWhereList.Add("ATBldgAppl.APNO");
                            _apnoWhereList.Add("DTBldgAppl.APNO");
                        }
                        if (HasCdrLicensing)
                        {
                            _apnoWhereList.Add("ATLicAppl.LICENSENO");
                            _apnoWhereList.Add("DTLicAppl.LICENSENO");
                        }
                        if (HasCdrCodeEnforcement)
                        {
                            _apnoWhereList.Add("ATCaseInfo.APNO");
                            _apnoWhereList.Add("DTCaseInfo.APNO");
                        }
                        if (HasCdrPlanning)
                        {
                            _apnoWhereList.Add("ATPlanAppl.APNO");
                            _apnoWhereList.Add("DTPlanAppl.APNO");
                        }
                        if (HasCdrProject)
                        {
                            _apnoWhereList.Add("ATProjAppl.APNO");
                            _apnoWhereList.Add("DTProjAppl.APNO");
                        }
                        if (HasCdrTradeLicensing)
                        {
                            _apnoWhereList.Add("ATTradeLicense.LICENSENO");
                            _apnoWhereList.Add("DTTradeLicense.LICENSENO");
                        }
                        if (HasCdrUse)
                        {
                            _apnoWhereList.Add("ATUseAppl.APNO");
                            _apnoWhereList.Add("DTUseAppl.APNO");
                        }
                    }
                    else
                    {
                        if (HasCdrBuilding)
                        {
                            _apnoWhereList.Add("BldgAppl.APNO");
                        }
                        if (HasCdrLicensing)
                        {
                            _apnoWhereList.Add("LicAppl.LICENSENO");
                        }
                        if (HasCdrCodeEnforcement)
                        {
                            _apnoWhereList.Add("CaseInfo.APNO");
                        }
                        if (HasCdrPlanning)
                        {
                            _apnoWhereList.Add("PlanAppl.APNO");
                        }
                        if (HasCdrProject)
                        {
                            _apnoWhereList.Add("ProjAppl.APNO");
                        }
                        if (HasCdrTradeLicensing)
                        {
                            _apnoWhereList.Add("TradeLicense.LICENSENO");
                        }
                        if (HasCdrUse)
                        {
                            _apnoWhereList.Add("UseAppl.APNO");
                        }
                    }
                }
                return _apnoWhereList;
            }
        }

        /// <summary>
        /// Base WHERE predicate per source: a key compared against 1. It gives each query a first
        /// condition, so every filter from BuildWhereStatement can begin with AND. The column names
        /// follow the schema chosen by HasCdrBilling.
        /// </summary>
        public IDictionary<String, String> CdrWhereMatrix
        {
            get
            {
                if (_cdrWhereMatrix == null)
                {
                    _cdrWhereMatrix = new Dictionary<String, String>();
                    String paymentWhere;
                    String refundWhere;
                    if (HasCdrBilling)
                    {
                        paymentWhere = " PAYMENT.PAYKEY>1 ";
                        refundWhere = " REFUND.REFUNDKEY>1 ";
                    }
                    else
                    {
                        paymentWhere = " PAYMENT.APPAYKEY>1 ";
                        refundWhere = " REFUND.APRFNDTRNNO>1 ";
                    }
                    String escrowWhere = " ESCROW.TRNNO>1 ";

                    _cdrWhereMatrix.Add(Payment, paymentWhere);
                    _cdrWhereMatrix.Add(Refund, refundWhere);
                    _cdrWhereMatrix.Add(Escrow, escrowWhere);
                }
                return _cdrWhereMatrix;
            }
        }

        /// <summary>
        /// FROM text per source. Module joins are added only for licensed modules. An unlicensed
        /// module leaves an empty string, so its slot in the format becomes a blank line and the
        /// rest of the join text is unchanged.
        /// </summary>
        public IDictionary<String, String> CdrFromMatrix
        {
            get
            {
                if (_cdrFromMatrix == null)
                {
                    _cdrFromMatrix = new Dictionary<String, String>();
                    String paymentFrom;
                    String refundFrom;
                    String escrowFrom;

                    if (HasCdrBilling)
                    {
                        // The AT aliases reach applications through ACCTTRAN and its fee row, and
                        // the DT aliases through DEPTRAN and its fee row. A payment may match
                        // through either path, so BuildFamilyWhere and BuildAPNOWhere test both
                        // aliases with OR.
                        String atBuilding = HasCdrBuilding ? "LEFT JOIN CDR_BUILDING.BLDGAPPL ATBldgAppl ON ATAP.APKEY=ATBldgAppl.APKEY" : "";
                        String atLicensing = HasCdrLicensing ? "LEFT JOIN CDR_BUSINESSLICENSE.LICAPPL ATLicAppl ON ATAP.APKEY=ATLicAppl.APKEY" : "";
                        String atCodeEnforcement = HasCdrCodeEnforcement ? "LEFT JOIN CDR_CODEENFORCEMENT.CASEINFO ATCaseInfo ON ATAP.APKEY=ATCaseInfo.APKEY" : "";
                        String atPlanning = HasCdrPlanning ? "LEFT JOIN CDR_PLANNING.PLANAPPL ATPlanAppl ON ATAP.APKEY=ATPlanAppl.APKEY" : "";
                        String atProject = HasCdrProject ? "LEFT JOIN CDR_PROJECT.PROJAPPL ATProjAppl ON ATAP.APKEY=ATProjAppl.APKEY" : "";
                        String atTradeLicensing = HasCdrTradeLicensing ? "LEFT JOIN CDR_TRADELICENSE.TRADELICENSE ATTradeLicense ON ATAP.APKEY=ATTradeLicense.APKEY" : "";
                        String atUse = HasCdrUse ? "LEFT JOIN CDR_USE.USEAPPL ATUseAppl ON ATAP.APKEY=ATUseAppl.APKEY" : "";

                        String dtBuilding = HasCdrBuilding ? "LEFT JOIN CDR_BUILDING.BLDGAPPL DTBldgAppl ON DTAP.APKEY=DTBldgAppl.APKEY" : "";
                        String dtLicensing = HasCdrLicensing ? "LEFT JOIN CDR_BUSINESSLICENSE.LICAPPL DTLicAppl ON DTAP.APKEY=DTLicAppl.APKEY" : "";
                        String dtCodeEnforcement = HasCdrCodeEnforcement ? "LEFT JOIN CDR_CODEENFORCEMENT.CASEINFO DTCaseInfo ON DTAP.APKEY=DTCaseInfo.APKEY" : "";
                        String dtPlanning = HasCdrPlanning ? "LEFT JOIN CDR_PLANNING.PLANAPPL DTPlanAppl ON DTAP.APKEY=DTPlanAppl.APKEY" : "";
                        String dtProject = HasCdrProject ? "LEFT JOIN CDR_PROJECT.PROJAPPL DTProjAppl ON DTAP.APKEY=DTProjAppl.APKEY" : "";
                        String dtTradeLicensing = HasCdrTradeLicensing ? "LEFT JOIN CDR_TRADELICENSE.TRADELICENSE DTTradeLicense ON DTAP.APKEY=DTTradeLicense.APKEY" : "";
                        String dtUse = HasCdrUse ? "LEFT JOIN CDR_USE.USEAPPL DTUseAppl ON DTAP.APKEY=DTUseAppl.APKEY" : "";

                        // Format arguments 0 to 6 are the AT module joins and 7 to 13 the DT
                        // module joins, in the order listed below. They are placed after the ATAP
                        // and DTAP joins they refer to.
                        paymentFrom = String.Format("BILLING.PAYMENT PAYMENT \r\nLEFT JOIN RESOURCES.CONTACT CONTACT ON PAYMENT.CNTCTKEY=CONTACT.CNTCTKEY \r\nLEFT JOIN RESOURCES.CNTCTID CONTACTID ON CONTACT.IDKEY=CONTACTID.IDKEY \r\nLEFT JOIN BILLING.ACCTTRAN AT ON PAYMENT.PAYKEY = AT.PAYKEY \r\nLEFT JOIN BILLING.DEPTRAN DT ON PAYMENT.PAYKEY = DT.PAYKEY \r\nLEFT JOIN CDR.APFEE ATFEE ON AT.APPFEEKEY=ATFEE.APFEEKEY \r\nLEFT JOIN CDR.APFEE DTFEE ON DT.APPFEEKEY=DTFEE.APFEEKEY\r\nLEFT JOIN CDR.AP ATAP ON ATFEE.APKEY = ATAP.APKEY \r\nLEFT JOIN CDR.AP DTAP ON DTFEE.APKEY = DTAP.APKEY \r\n{0}\r\n{1}\r\n{2}\r\n{3}\r\n{4}\r\n{5}\r\n{6} \r\n{7}\r\n{8}\r\n{9}\r\n{10}\r\n{11}\r\n{12}\r\n{13} \r\nLEFT JOIN RESOURCES.ESCROWACCT ESCROWACCT ON PAYMENT.ESCROWACCOUNTKEY=ESCROWACCT.ESCROWACCTKEY",
                            atBuilding, atLicensing, atCodeEnforcement, atPlanning, atProject, atTradeLicensing, atUse, dtBuilding, dtLicensing, dtCodeEnforcement, dtPlanning, dtProject, dtTradeLicensing, dtUse);
                        // The billing refund query reaches payments through REFUNDITEM and has no
                        // CONTACT or ESCROWACCT join. This is why the billing refund select maps
                        // PROID, NAME, FNAME and ESCROWNO to NULL.
                        refundFrom = String.Format("BILLING.REFUND REFUND \r\nLEFT JOIN BILLING.REFUNDITEM REFUNDITEM ON REFUND.REFUNDKEY=REFUNDITEM.REFUNDKEY\r\nLEFT JOIN BILLING.PAYMENT PAYMENT ON REFUNDITEM.PAYKEY = PAYMENT.PAYKEY\r\nLEFT JOIN BILLING.ACCTTRAN AT ON PAYMENT.PAYKEY = AT.PAYKEY \r\nLEFT JOIN BILLING.DEPTRAN DT ON PAYMENT.PAYKEY = DT.PAYKEY \r\nLEFT JOIN CDR.APFEE ATFEE ON AT.APPFEEKEY=ATFEE.APFEEKEY \r\nLEFT JOIN CDR.APFEE DTFEE ON DT.APPFEEKEY=DTFEE.APFEEKEY\r\nLEFT JOIN CDR.AP ATAP ON ATFEE.APKEY = ATAP.APKEY \r\nLEFT JOIN CDR.AP DTAP ON DTFEE.APKEY = DTAP.APKEY \r\n{0}\r\n{1}\r\n{2}\r\n{3}\r\n{4}\r\n{5}\r\n{6} \r\n{7}\r\n{8}\r\n{9}\r\n{10}\r\n{11}\r\n{12}\r\n{13} ",
                            atBuilding, atLicensing, atCodeEnforcement, atPlanning, atProject, atTradeLicensing, atUse, dtBuilding, dtLicensing, dtCodeEnforcement, dtPlanning, dtProject, dtTradeLicensing, dtUse);
                    }
                    else
                    {
                        // Without CDR Billing, payment and refund rows carry APKEY themselves, so
                        // one AP join and one alias per module are enough.
                        String building = HasCdrBuilding ? "LEFT JOIN CDR_BUILDING.BLDGAPPL BldgAppl ON AP.APKEY=BldgAppl.APKEY" : "";
                        String licensing = HasCdrLicensing ? "LEFT JOIN CDR_BUSINESSLICENSE.LICAPPL LicAppl ON AP.APKEY=LicAppl.APKEY" : "";
                        String codeEnforcement = HasCdrCodeEnforcement ? "LEFT JOIN CDR_CODEENFORCEMENT.CASEINFO CaseInfo ON AP.APKEY=CaseInfo.APKEY" : "";
                        String planning = HasCdrPlanning ? "LEFT JOIN CDR_PLANNING.PLANAPPL PlanAppl ON AP.APKEY=PlanAppl.APKEY" : "";
                        String project = HasCdrProject ? "LEFT JOIN CDR_PROJECT.PROJAPPL ProjAppl ON AP.APKEY=ProjAppl.APKEY" : "";
                        String tradeLicensing = HasCdrTradeLicensing ? "LEFT JOIN CDR_TRADELICENSE.TRADELICENSE TradeLicense ON AP.APKEY=TradeLicense.APKEY" : "";
                        String use = HasCdrUse ? "LEFT JOIN CDR_USE.USEAPPL UseAppl ON AP.APKEY=UseAppl.APKEY " : "";

                        paymentFrom = String.Format("CDR.APPAYMENT PAYMENT\r\nLEFT JOIN RESOURCES.CONTACT CONTACT ON PAYMENT.CNTCTKEY=CONTACT.CNTCTKEY \r\nLEFT JOIN RESOURCES.CNTCTID CONTACTID ON CONTACT.IDKEY=CONTACTID.IDKEY \r\nLEFT JOIN CDR.AP ON PAYMENT.APKEY=AP.APKEY\r\n{0}\r\n{1}\r\n{2}\r\n{3}\r\n{4}\r\n{5}\r\n{6} \r\nLEFT JOIN RESOURCES.ESCROWACCT ESCROWACCT ON PAYMENT.ESCROWACCTKEY=ESCROWACCT.ESCROWACCTKEY",
                            building, licensing, codeEnforcement, planning, project, tradeLicensing, use);
                        refundFrom = String.Format("CDR.APREFUNDTRN REFUND \r\nLEFT JOIN RESOURCES.CONTACT CONTACT ON REFUND.CNTCTKEY=CONTACT.CNTCTKEY \r\nLEFT JOIN RESOURCES.CNTCTID CONTACTID ON CONTACT.IDKEY=CONTACTID.IDKEY \r\nLEFT JOIN CDR.AP ON REFUND.APKEY=AP.APKEY\r\n{0}\r\n{1}\r\n{2}\r\n{3}\r\n{4}\r\n{5}\r\n{6} \r\nLEFT JOIN RESOURCES.ESCROWACCT ESCROWACCT ON REFUND.ESCROWACCTKEY=ESCROWACCT.ESCROWACCTKEY",
                            building, licensing, codeEnforcement, planning, project, tradeLicensing, use);
                    }
                    // In both schemas, escrow rows come from the escrow transaction table, with
                    // the contact reached through the escrow account.
                    escrowFrom = "RESOURCES.ESCROWTRN ESCROW \r\nLEFT JOIN RESOURCES.ESCROWACCT ESCROWACCT ON ESCROW.ESCROWACCTKEY=ESCROWACCT.ESCROWACCTKEY\r\nLEFT JOIN RESOURCES.CONTACT CONTACT ON ESCROWACCT.CNTCTKEY=CONTACT.CNTCTKEY \r\nLEFT JOIN RESOURCES.CNTCTID CONTACTID ON CONTACT.IDKEY=CONTACTID.IDKEY \r\n";

                    _cdrFromMatrix.Add(Payment, paymentFrom);
                    _cdrFromMatrix.Add(Refund, refundFrom);
                    _cdrFromMatrix.Add(Escrow, escrowFrom);
                }
                return _cdrFromMatrix;
            }
        }

        /// <summary>
        /// Maps each source's logical column name (TRANNO, STATUS and so on) to its SQL expression.
        /// The value "NULL" marks a column the source lacks; the Build*Where methods detect it
        /// because it has no dot, and then skip the whole source. The keys also turn a control id
        /// into a column: the text after the control id's last underscore must be one of these
        /// keys.
        /// </summary>
        public IDictionary<String, IDictionary<String, String>> CdrSelectMatrix
        {
            get
            {
                if (_cdrSelectMatrix == null)
                {
                    _cdrSelectMatrix = new Dictionary<String, IDictionary<String, String>>();
                    IDictionary<String, String> payment = new Dictionary<String, String>();
                    IDictionary<String, String> refund = new Dictionary<String, String>();
                    IDictionary<String, String> escrow = new Dictionary<String, String>();

                    if (HasCdrBilling)
                    {
                        // Billing schema. It has no FAMILY, APKEY or AMTCONF entries, so
                        // BuildSelectStatement uses _BillingSelect here; indexing one of those
                        // keys would throw KeyNotFoundException.
                        payment.Add("TRANNO", "PAYMENT.PAYKEY");
                        payment.Add("TRANDATE", "PAYMENT.RECDDTTM");
                        payment.Add("ESCROWTYPE", "NULL");
                        payment.Add("PROID", "CONTACTID.CONTRACTORID");
                        payment.Add("NAME", "CONTACTID.NAMELAST");
                        payment.Add("FNAME", "CONTACTID.NAMEFIRST");
                        payment.Add("AMOUNT", "PAYMENT.AMOUNT");
                        payment.Add("STATUS", "PAYMENT.STATUS");
                        payment.Add("EMPID", "PAYMENT.RECDBY");
                        payment.Add("ESCROWNO", "ESCROWACCT.ESCROWACCTNO");

                        refund.Add("TRANNO", "REFUND.REFUNDKEY");
                        refund.Add("TRANDATE", "REFUND.REFUNDEDDTTM");
                        refund.Add("ESCROWTYPE", "NULL");
                        refund.Add("PROID", "NULL");    //No contractor id on PP controls
                        refund.Add("NAME", "NULL");     //No contractor lastname on PP controls
                        refund.Add("FNAME", "NULL");    //No contractor firstname on PP controls
                        refund.Add("AMOUNT", "REFUND.REFUNDAMOUNT");
                        refund.Add("STATUS", "REFUND.REFUNDSTATUS");
                        refund.Add("EMPID", "REFUND.REFUNDEDBY");
                        refund.Add("ESCROWNO", "NULL");
                    }
                    else
                    {
                        // The non-billing schema adds FAMILY, APKEY and AMTCONF. ModifyGridRow
                        // reads APKEY to load the application and FAMILY to set the family text.
                        payment.Add("TRANNO", "PAYMENT.APPAYKEY");
                        payment.Add("TRANDATE", "PAYMENT.PAYDTTM");
                        payment.Add("ESCROWTYPE", "NULL");
                        payment.Add("PROID", "CONTACTID.CONTRACTORID");
                        payment.Add("NAME", "CONTACTID.NAMELAST");
                        payment.Add("FNAME", "CONTACTID.NAMEFIRST");
                        payment.Add("AMOUNT", "PAYMENT.PAYAMT");
                        payment.Add("STATUS", "PAYMENT.STAT");
                        payment.Add("EMPID", "PAYMENT.TAKENBY");
                        payment.Add("ESCROWNO", "ESCROWACCT.ESCROWACCTNO");
                        payment.Add("FAMILY", "AP.CDRPRODFAMILY");
                        payment.Add("APKEY", "AP.APKEY");
                        payment.Add("AMTCONF", "PAYMENT.AMTCONF");

                        refund.Add("TRANNO", "REFUND.APRFNDTRNNO");
                        refund.Add("TRANDATE", "REFUND.TRNDTTM");
                        refund.Add("ESCROWTYPE", "NULL");
                        refund.Add("PROID", "CONTACTID.CONTRACTORID");
                        refund.Add("NAME", "CONTACTID.NAMELAST");
                        refund.Add("FNAME", "CONTACTID.NAMEFIRST");
                        refund.Add("AMOUNT", "REFUND.REFUNDAMT");
                        refund.Add("STATUS", "REFUND.STAT");
                        refund.Add("EMPID", "REFUND.TRNEMP");
                        refund.Add("ESCROWNO", "ESCROWACCT.ESCROWACCTNO");
                        refund.Add("FAMILY", "AP.CDRPRODFAMILY");
                        refund.Add("APKEY", "AP.APKEY");
                        refund.Add("AMTCONF", "REFUND.AMTCONF");
                    }
                    // Escrow defines all thirteen keys, so it fits either template. Under billing
                    // only the ten columns after SOURCE are used.
                    escrow.Add("TRANNO", "ESCROW.TRNNO");
                    escrow.Add("TRANDATE", "ESCROW.TRNDTTM");
                    escrow.Add("ESCROWTYPE", "ESCROW.TRNTYPE");
                    escrow.Add("PROID", "CONTACTID.CONTRACTORID");
                    escrow.Add("NAME", "CONTACTID.NAMELAST");
                    escrow.Add("FNAME", "CONTACTID.NAMEFIRST");
                    escrow.Add("AMOUNT", "ESCROW.TRNAMT");
                    escrow.Add("STATUS", "NULL");
                    escrow.Add("EMPID", "ESCROW.TRNBY");
                    escrow.Add("ESCROWNO", "ESCROWACCT.ESCROWACCTNO");
                    escrow.Add("FAMILY", "NULL");
                    escrow.Add("APKEY", "NULL");
                    escrow.Add("AMTCONF", "NULL");

                    _cdrSelectMatrix.Add(Payment, payment);
                    _cdrSelectMatrix.Add(Refund, refund);
                    _cdrSelectMatrix.Add(Escrow, escrow);
                }
                return _cdrSelectMatrix;
            }
        }

        /// <summary>
        /// Localized source name, loaded through LoadLocalString. It is the key into every matrix
        /// and also the SOURCE literal in the SQL, so ModifyGridRow compares each row's SOURCE
        /// against it. Refund and Escrow below work the same way.
        /// </summary>
        public String Payment
        {
            get
            {
                // Loading is repeated on each read for as long as the cached value is null or
                // empty.
                if (String.IsNullOrEmpty(this._payment))
                    this._payment = LoadLocalString("Payment");
                return this._payment;
            }
        }

        public String Refund
        {
            get
            {
                if (String.IsNullOrEmpty(this._refund))
                    this._refund = LoadLocalString("Refund");
                return this._refund;
            }
        }

        public string Escrow
        {
            get
            {
                if (String.IsNullOrEmpty(this._Escrow))
                    this._Escrow = LoadLocalString("Escrow");
                return this._Escrow;
            }
        }

        /// <summary>
        /// Checks the server license on every read. It chooses between the billing and non-billing
        /// schema throughout the class, but each cached matrix keeps the value it had when that
        /// matrix was built.
        /// </summary>
        public bool HasCdrBilling
        {
            get { return this.CurrentUser.HasPurchasedServerLicense("CDR Billing"); }
        }

        /// <summary>
        /// Module license checks. Each one decides whether that module's joins and APNO columns are
        /// included in the queries.
        /// </summary>
        public bool HasCdrBuilding
        {
            get { return this.CurrentUser.HasPurchasedServerLicense("CDR Building Permits"); }
        }

        public bool HasCdrLicensing
        {
            get { return this.CurrentUser.HasPurchasedServerLicense("CDR Licensing"); }
        }

        public bool HasCdrCodeEnforcement
        {
            get { return this.CurrentUser.HasPurchasedServerLicense("CDR Code Enforcement"); }
        }

        public bool HasCdrPlanning
        {
            get { return this.CurrentUser.HasPurchasedServerLicense("CDR Planning"); }
        }

        public bool HasCdrProject
        {
            get { return this.CurrentUser.HasPurchasedServerLicense("CDR Project"); }
        }

        public bool HasCdrTradeLicensing
        {
            get { return this.CurrentUser.HasPurchasedServerLicense("CDR Trade Licensing"); }
        }

        public bool HasCdrUse
        {
            get { return this.CurrentUser.HasPurchasedServerLicense("CDR Use"); }
        }

        /// <summary>
        /// State key for the control id that opened the application-number popup.
        /// </summary>
        private const String _SourceId = "SourceId";
        /// <summary>
        /// Kept in applet state so it is still available when PopupClosed writes the selection
        /// back. Returns "" when nothing is stored; CleanUpStateSettings clears it.
        /// </summary>
        public String SourceId
        {
            get
            {
                if (this.GetStateValue(_SourceId) != null)
                {
                    return this.GetStateValue<String>(_SourceId);
                }
                return "";
            }
            set { this.SaveStateValue(_SourceId, value); }
        }

        /// <summary>
        /// Database vendor of the current provider. On SQL Server, string comparisons wrap both
        /// sides in UPPER so that matching ignores case.
        /// </summary>
        public PlatformVendor ProviderPlatform
        {
            get { return CurrentUser.GetProvider().PlatformVendor; }
        }

        #region Framework related methods.

        /// <summary>
        /// On a postback for this applet, copies the posted page values into the controls and
        /// components. It then copies the upper bound of the TRANDATE range into the criteria
        /// component. The bound goes through DateTime.Parse, so text it cannot read raises a
        /// FormatException; a blank bound leaves TransactionDateTo as it was.
        /// </summary>
        protected override Result RetrieveStateSettings()
        {
            Result res = base.RetrieveStateSettings();
            // Runs only when this applet is the page's primary applet, judged by its moniker
            // containing the class name.
            if (Page != null && Page.DataValues != null && Page.PrimaryAppletMoniker.IndexOf("LookupTransactionsApplet") > -1)
            {
                // This component is registered under this id in SetDefaultValues.
                LookupTransactionsCriteria criteria = this.CompList.GetById<LookupTransactionsCriteria>(_LookupTransactionsCriteria);
                res += FromWindowAdapter.PopulateControlValuesAndCompList(this, Page.DataValues, this.GetCopyFlag(true));
                if (GetControlValueContaining<SearchRange>("SearchRange_sr_TRANDATE").ToDate.Trim() != "")
                {
                    criteria.TransactionDateTo = DateTime.Parse(GetControlValueContaining<SearchRange>("SearchRange_sr_TRANDATE").ToDate);
                }
            }
            return res;
        }

        /// <summary>
        /// Points the view at the main lookup page. The criteria and list tabs are filled later by
        /// PreloadTabs.
        /// </summary>
        public override Result InitView()
        {
            Result res = Result.Success;
            res = this.SetViewPage(this.PagePath + "/FeeApplet/FeeTransactionsApplet/LookupTransactionsMain.aspx");
            return res;
        }

        /// <summary>
        /// Turns off page validation and registers the criteria component that
        /// RetrieveStateSettings reads.
        /// </summary>
        protected override Result SetDefaultValues()
        {
            Result res = Result.Success;
            this.PageValidationMode = PageValidationMode.None;
            res = base.SetDefaultValues();
            this.CompList.Add("Welririx.CDR.LookupTransactionsCriteria", _LookupTransactionsCriteria);
            return res;
        }
        /// <summary>
        /// The order of these steps matters. Tabs load first, so the criteria and grid controls
        /// exist. The family and status dropdowns are then filled, found by their unprefixed
        /// decorated names. Only after that does SetControlPrefix rename the searchable controls.
        /// Any exception is turned into a critical Result instead of being thrown on.
        /// </summary>
        protected override Result InitialLoad()
        {
            Result res = Result.Success;
            try
            {
                res = base.InitialLoad();
                if (res.IsSuccess)
                {
                    res = PreloadTabs();

                    if (res.IsSuccess)
                    {
                        LoadFamilyToDropdown();

                        // Billing status codes are offered only with CDR Billing. Without it, the
                        // status dropdown is treated as an enumeration by BuildDropDownBoxWhere.
                        if (HasCdrBilling)
                            LoadBillingStatusToDropdown();
                    }
                }

                if (res.IsSuccess)
                {
                    res = SetControlPrefix(Page);
                }
            }
            catch (Exception e)
            {
                res = new Result(-1, ResultSeverity.Critical, e);
            }
            return res;
        }

        /// <summary>
        /// Drops the stored popup source id along with the base state.
        /// </summary>
        protected override void CleanUpStateSettings()
        {
            base.CleanUpStateSettings();
            this.ClearStateValue(_SourceId);
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Resets every search control: "None" for dropdowns (ids with ddb_) and empty text for
        /// edit boxes, which are the values BuildWhereStatement treats as no filter. It then runs
        /// the type-change logic as if all three sources were checked, so every field that any
        /// source allows is enabled again.
        /// </summary>
        public override Result DefaultClearRule()
        {
            Result res = Result.Success;
            res = base.DefaultClearRule();
            if (res.IsSuccess)
            {
                // The Payment dictionary is used only for its key set, which is the same in all
                // three.
                foreach (KeyValuePair<String, bool> kvp in SearchFieldAvailability[Payment])
                {
                    if (kvp.Key.IndexOf("ddb_") > -1)
                    {
                        res += SetControlValueContaining(kvp.Key, "None");
                    }
                    else
                    {
                        res += SetControlValueContaining(kvp.Key, "");
                    }
                }

                if (res.IsSuccess)
                {
                    res = OnTransactionTypeChanged(true, true, true);
                }
            }

            return res;
        }

        /// <summary>
        /// Opens the transaction viewer for a grid row. val[0] is the row key written by AfterLoad
        /// (SOURCE-TRANNO, for example "&lt;Payment&gt;-1024"), and that key is passed on to the
        /// viewer. If the grid state is missing, nothing opens and Success is returned.
        /// </summary>
        public Result OnTransactionInfoViewer(params object[] val)
        {
            Result res = Result.Success;
            string rowId = Converter.CastToString(val[0]);
            int tranNo = 0;
            string source = "";
            GridState gridState = GetControlValContaining<GridState>(_GridId);

            if (gridState != null)
            {
                DataViewPager pager = (DataViewPager)gridState.DataSource;
                // Scans the current data table in order and stops at the first row whose key
                // matches.
                for (int i = 0; i < ((DataViewPager)gridState.DataSource).Table.Rows.Count; i++)
                {
                    DataRow row = ((DataViewPager)gridState.DataSource).Table.Rows[i];
                    if (Converter.CastToString(row[_GridKeyColumnId]) == rowId)
                    {
                        tranNo = Converter.CastToInt(row["TRANNO"]);
                        source = Converter.CastToString(row["SOURCE"]);
                        break;
                    }
                }

                res = CallChildApplet("Welririx.CDR.TransactionViewerApplet", null, rowId);
            }

            return res;
        }

        /// <summary>
        /// Enables or disables the search fields for the given set of checked sources. Then, with
        /// CDR Billing, it adds or removes the status dropdown entries of the source whose checkbox
        /// raised the event. Entries are added with their display text and code, and removed by
        /// display text alone.
        /// </summary>
        public Result OnTransactionTypeChanged(bool paymentOverride, bool refundOverride, bool escrowOverride)
        {
            Result result = Result.Success;
            result = DisableSearchFields(paymentOverride, refundOverride, escrowOverride);

            if (result.IsSuccess &&  HasCdrBilling)
            {
                // The event source is identified through VContext.SourceID. When that id contains
                // neither checkbox name, only the field enabling above takes place.
                if (VContext.SourceID.IndexOf("cbPayment") > -1)
                {
                    foreach (KeyValuePair<String, String> kvp in BillingStatus[Payment])
                    {
                        if (paymentOverride)
                        {
                            result += Page.AddCommand(new CmdAddDropDownSelection(GetDecoratedName("ddb_STATUS"), kvp.Value, kvp.Key));
                        }
                        else
                        {
                            result += Page.AddCommand(new CmdRemoveDropDownSelection(GetDecoratedName("ddb_STATUS"), kvp.Value));
                        }
                    }
                }
                else if (VContext.SourceID.IndexOf("cbRefund") > -1)
                {
                    foreach (KeyValuePair<String, String> kvp in BillingStatus[Refund])
                    {
                        if (refundOverride)
                        {
                            result += Page.AddCommand(new CmdAddDropDownSelection(GetDecoratedName("ddb_STATUS"), kvp.Value, kvp.Key));
                        }
                        else
                        {
                            result += Page.AddCommand(new CmdRemoveDropDownSelection(GetDecoratedName("ddb_STATUS"), kvp.Value));
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Event entry point: reads the three source checkboxes and applies them.
        /// </summary>
        public Result OnTransactionTypeChanged()
        {
            return OnTransactionTypeChanged(GetControlValueContaining<bool>("cbPayment"), GetControlValueContaining<bool>("cbRefund"), GetControlValueContaining<bool>("cbEscrow"));
        }

        /// <summary>
        /// Enables each search control when at least one checked source allows it. A disabled
        /// control is also cleared to "None" or empty text, because BuildWhereStatement reads every
        /// posted value whether or not its control is enabled. A leftover value in a field the
        /// checked sources do not allow points at a NULL column, which would make those sources be
        /// skipped.
        /// </summary>
        private Result DisableSearchFields(bool paymentOverride, bool refundOverride, bool escrowOverride)
        {
            Result result = Result.Success;
            foreach (KeyValuePair<String, bool> kvp in SearchFieldAvailability[Payment])
            {
                bool enabled = CheckAvailability(kvp.Key, paymentOverride, refundOverride, escrowOverride);
                result += EnableControl(GetDecoratedName(kvp.Key), enabled);

                if (!enabled)
                {
                    if (kvp.Key.IndexOf("ddb_") > -1)
                    {
                        result += SetControlValueContaining(kvp.Key, "None");
                    }
                    else
                    {
                        result += SetControlValueContaining(kvp.Key, "");
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Returns true when some source is both checked and allows the control. Example: with only
        /// Escrow checked, ddb_STATUS gives false because escrow disallows it; with Payment and
        /// Escrow checked, ddb_FAMILY gives true through Payment. controlId must be a key in all
        /// three dictionaries, or the indexer throws.
        /// </summary>
        private bool CheckAvailability(String controlId, bool paymentOverride, bool refundOverride, bool escrowOverride)
        {
            if ((!SearchFieldAvailability[Payment][controlId] || !paymentOverride) &&
                (!SearchFieldAvailability[Refund][controlId] || !refundOverride) &&
                (!SearchFieldAvailability[Escrow][controlId] || !escrowOverride))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Opens the application picker for the family chosen in ddb_FAMILY. The case labels are
        /// the CDRProductFamily names that LoadFamilyToDropdown stores as item values. A null
        /// selection does nothing; any other unmatched value, such as "None", shows the
        /// SelectApFamily message instead.
        /// </summary>
        public Result OnAPNumberPopup()
        {
            Result res = Result.Success;
            // Two fixed arguments passed to the popup applet.
            object[] param = new object[2];
            param[0] = true;
            param[1] = false;
            String popupApplet = "";
            String selectedValue = GetControlValueContaining<String>("ddb_FAMILY");
            if (selectedValue != null)
            {
                switch (selectedValue)
                {
                    case "Building":
                        popupApplet = "Welririx.CDR.Building.BldgApplicationsPopupApplet";
                        break;
                    case "BusinessLicense":
                        popupApplet = "Welririx.CDR.BusinessLicense.LicensesPopupApplet";
                        break;
                    case "CodeEnforcement":
                        popupApplet = "Welririx.CDR.CodeEnforcement.CodeEnforcementPopupApplet";
                        break;
                    case "Planning":
                        popupApplet = "Welririx.CDR.Planning.PlanApplicationsPopupApplet";
                        break;
                    case "Project":
                        popupApplet = "Welririx.CDR.Project.ProjApplicationsPopupApplet";
                        break;
                    case "TradeLicense":
                        popupApplet = "Welririx.CDR.TradeLicense.TradeLicensesPopupApplet";
                        break;
                    case "Use":
                        popupApplet = "Welririx.CDR.Use.UseApplicationsPopupApplet";
                        break;
                    default:
                        break;
                }

                if (popupApplet == "")
                {
                    SetValidationMessage(VContext.SourceID, LoadLocalString("SelectApFamily"));
                }
                else
                {
                    // Remembers which control opened the popup, so PopupClosed knows where to put
                    // the result.
                    this.SourceId = VContext.SourceID;
                    res = CallChildApplet(popupApplet, new EventDelegate(PopupClosed), param);
                }
            }

            return res;
        }

        /// <summary>
        /// Callback for the application picker. When it returns a GridState, writes the
        /// SelectedKey, converted to a string, into the control whose id was saved in SourceId. Any
        /// other or empty result leaves that control unchanged.
        /// </summary>
        public Result PopupClosed(params object[] info)
        {
            Result res = Result.Success;
            if ((info != null) && info.Length > 0 && info[0] is GridState)
            {
                GridState selection = info[0] as GridState;
                if ((selection != null))
                {
                    res = SetControlValue(SourceId, Converter.CastToString(selection.SelectedKey));
                }
            }

            return res;
        }

        /// <summary>
        /// Opens the escrow account picker and passes it the current escrow number text.
        /// </summary>
        public Result OnEscrowAccountPopup()
        {
            Result res = Result.Success;
            res = CallChildApplet("Welririx.Resources.Escrow.EscrowAccountsPopupApplet", new EventDelegate(OnEscrowAccountPopupClosed),
                true, GetControlValueContaining<string>("eb_ESCROWNO"));

            return res;
        }

        /// <summary>
        /// Copies the account number cell (gcAccountNo) of the picked row into eb_ESCROWNO, but
        /// only when exactly one row is selected. Zero or several selected rows change nothing.
        /// </summary>
        public Result OnEscrowAccountPopupClosed(params object[] val)
        {
            Result res = Result.Success;
            if ((val != null) && val.Length > 0 && val[0] is GridState)
            {
                GridState selected = val[0] as GridState;
                if ((selected != null) && (selected.SelectedRows != null) && (selected.SelectedRows.Count == 1))
                {
                    res += SetControlValue(GetDecoratedName("eb_ESCROWNO"), selected.SelectedRows[0].Cells.GetByInternalColumnID("gcAccountNo").Value);
                }
            }
            return res;
        }


        /// <summary>
        /// Pager hook that runs before each page load. It turns the pager's first sort entry into
        /// an ORDER BY clause such as "TRANDATE DESC ". Further sort entries are ignored, and with
        /// no sort entry OrderBy stays as it was. An event handler cannot return a Result, so a
        /// failure is thrown as a ResultException.
        /// </summary>
        public virtual void BeforeDataSourcePage(object sender, PagerEventArgs e)
        {
            Result res = Welririx.Core.Result.Success;
            try
            {
                FreeFormPager pager = sender as FreeFormPager;
                if (pager != null && pager.CurrentSort != null && pager.CurrentSort.Length > 0)
                {
                    string colName = pager.CurrentSort[0].Field;
                    pager.OrderBy = colName + " " + (pager.CurrentSort[0].Direction == OrderByDirection.Ascending ? "ASC " : "DESC ");
                }
            }
            catch (Exception ex)
            {
                res = new Result(-1, ResultSeverity.Critical, ex);
            }
            if (!res.IsSuccess)
            {
                throw new ResultException(res);
            }
        }

        /// <summary>
        /// Pager hook that runs after each page load. It calls AfterLoad again so newly loaded rows
        /// get their display text and row keys; a failed Result is thrown as a ResultException.
        /// </summary>
        public void AfterDataSourcePage(object sender, PagerEventArgs e)
        {
            Result res = AfterLoad();
            if (!res.IsSuccess)
            {
                throw new ResultException(res);
            }
        }

        /// <summary>
        /// Search button handler. At least one of the three source checkboxes must be checked;
        /// otherwise it shows the SelectTranType message and leaves the grid as it was.
        /// </summary>
        public Result OnSearch()
        {
            Result res = Result.Success;

            if (GetControlValueContaining<bool>("cbPayment") || GetControlValueContaining<bool>("cbRefund") || GetControlValueContaining<bool>("cbEscrow"))
            {
                res = RefreshGrid();
            }
            else
            {
                OpenMessageBox(LoadLocalString("SelectTranType"));
            }

            return res;
        }
        #endregion

        #region Private and Public Methods

        /// <summary>
        /// Reloads the data, refreshes the grid and clears its selection, then switches to the list
        /// tab. Results are combined with +=, so a load failure is still reported after the tab
        /// switch.
        /// </summary>
        public Result RefreshGrid()
        {
            Result res = Result.Success;
            res = LoadTransactions();

            GridState grid = (GridState)GetControlValue(_GridId);
            if (grid != null)
            {
                res += grid.Refresh(true);
                res += grid.ClearSelections();
            }

            res += Page.AddCommand(new CmdSetCurrentTab("tpLookupTransactions", "tpgList"));
            return res;
        }

        /// <summary>
        /// Adds one family entry for each module the user holds a license for. The item value is
        /// the CDRProductFamily name, which BuildFamilyWhere parses back with Enum.Parse and
        /// OnAPNumberPopup switches on.
        /// </summary>
        private void LoadFamilyToDropdown()
        {
            DropDownBox dropdown = FindControl<DropDownBox>(this.GetDecoratedName("ddb_FAMILY"));
            if (dropdown != null)
            {
                AddFamilyDropdownItem(dropdown, "CDR Building Permits", CDRProductFamily.Building, "Building Permits");
                AddFamilyDropdownItem(dropdown, "CDR Licensing", CDRProductFamily.BusinessLicense, "License");
                AddFamilyDropdownItem(dropdown, "CDR Code Enforcement", CDRProductFamily.CodeEnforcement, "Code Enforcement");
                AddFamilyDropdownItem(dropdown, "CDR Planning", CDRProductFamily.Planning, "Planning");
                AddFamilyDropdownItem(dropdown, "CDR Project", CDRProductFamily.Project, "Project");
                AddFamilyDropdownItem(dropdown, "CDR Trade Licensing", CDRProductFamily.TradeLicense, "Trade License");
                AddFamilyDropdownItem(dropdown, "CDR Use", CDRProductFamily.Use, "Use Permits");
            }
        }

        /// <summary>
        /// Fills the status dropdown with all payment and refund codes. OnTransactionTypeChanged
        /// later adds or removes each source's set as its checkbox changes.
        /// </summary>
        private void LoadBillingStatusToDropdown()
        {
            DropDownBox dropdown = FindControl<DropDownBox>(this.GetDecoratedName("ddb_STATUS"));
            if (dropdown != null)
            {
                foreach (KeyValuePair<String, String> kvp in BillingStatus[Payment])
                {
                    AddDropdownItem(dropdown, kvp.Key, kvp.Value);
                }

                foreach (KeyValuePair<String, String> kvp in BillingStatus[Refund])
                {
                    AddDropdownItem(dropdown, kvp.Key, kvp.Value);
                }
            }
        }


        /// <summary>
        /// Adds the item only when the user has the named license.
        /// </summary>
        private void AddFamilyDropdownItem(DropDownBox dropdown, String license, CDRProductFamily fam, String text)
        {
            if (this.CurrentUser.HasLicense(license))
            {
                AddDropdownItem(dropdown, fam.ToString(), text);
            }
        }

        /// <summary>
        /// The item id is "ddi" plus the value; for example, value Building gives id ddiBuilding.
        /// </summary>
        private void AddDropdownItem(DropDownBox dropdown, String value, String text)
        {
            DropDownItem item = new DropDownItem();
            item.ID = "ddi" + value;
            item.Value = value;
            item.Text = text;

            dropdown.Items.Add(item);
        }

        /// <summary>
        /// Loads the criteria and list tab contents for every tab page with a non-blank moniker,
        /// using the billing .ascx variants when CDR Billing is present. A tab whose Method is
        /// neither Rule_swpCriteria nor Rule_swpList gets no content, but still receives this
        /// applet's instance id.
        /// </summary>
        private Result PreloadTabs()
        {
            Result res = Result.Success;
            //Preload applets
            TabPane tpSearch = FindControl<TabPane>("tpLookupTransactions");
            foreach (Control control in tpSearch.Controls)
            {
                TabPage tab = control as TabPage;
                if (!String.IsNullOrEmpty(tab.Moniker.Trim()))
                {
                    // Sets the tab's applet id to this instance's id before its content is loaded.
                    tab.AppletId = VContext.InstanceId;
                    switch (tab.Method)
                    {
                        case "Rule_swpCriteria":
                            if (HasCdrBilling)
                                res = tab.LoadContent(this.PagePath + "/FeeApplet/FeeTransactionsApplet/LookupTransactionsParamsBilling.ascx");
                            else
                                res = tab.LoadContent(this.PagePath + "/FeeApplet/FeeTransactionsApplet/LookupTransactionsParams.ascx");
                            break;
                        case "Rule_swpList":
                            if (HasCdrBilling)
                                res = tab.LoadContent(this.PagePath + "/FeeApplet/FeeTransactionsApplet/LookupTransactionsGridBilling.ascx");
                            else
                                res = tab.LoadContent(this.PagePath + "/FeeApplet/FeeTransactionsApplet/LookupTransactionsGrid.ascx");
                            break;
                        default:
                            break;
                    }
                }
            }
            return res;
        }

        /// <summary>
        /// Walks the control tree and prepends each ISearchableControl's SearchPrefix to its ID.
        /// DropDownBox and SearchRange count as leaves even though they contain child controls, so
        /// their inner controls keep their IDs; other containers are searched recursively. The walk
        /// stops at the first failed Result.
        /// </summary>
        private Result SetControlPrefix(Control ctrl)
        {
            Result res = Result.Success;
            foreach (Control control in ctrl.Controls)
            {
                if (!res.IsSuccess)
                {
                    break;
                }

                if (control.Controls.Count > 0 && !(control is DropDownBox) && !(control is SearchRange))
                {
                    res = SetControlPrefix(control);
                }
                else
                {
                    control.ID = (control is ISearchableControl) ? ((ISearchableControl)control).SearchPrefix + control.ID : control.ID;
                }
            }
            return res;
        }

        /// <summary>
        /// Joins the SELECT statements of the checked sources with UNION ALL. ctr counts the parts
        /// already added, so a separator goes only between parts. A source whose WHERE building set
        /// skip is left out. Example: Payment and Escrow checked with Escrow skipped gives the
        /// payment statement alone. If every checked source is skipped, the result is a single
        /// space.
        /// </summary>
        private String BuildUnionStatement()
        {
            String paymentStatement = "";
            String refundStatement = "";
            String escrowStatement = "";
            StringBuilder unionStatement = new StringBuilder();
            unionStatement.Append(" ");
            int ctr = 0;
            bool skip = false;

            if (GetControlValueContaining<bool>("cbPayment"))
            {
                skip = false;
                paymentStatement += BuildSelectStatement(Payment);
                paymentStatement += BuildFromStatement(Payment);
                paymentStatement += BuildWhereStatement(Payment, out skip);
                if (!skip)
                {
                    unionStatement.Append(paymentStatement);
                    ctr++;
                }
            }

            if (GetControlValueContaining<bool>("cbRefund"))
            {
                skip = false;
                refundStatement += BuildSelectStatement(Refund);
                refundStatement += BuildFromStatement(Refund);
                refundStatement += BuildWhereStatement(Refund, out skip);
                if (!skip)
                {
                    if (ctr > 0)
                    {
                        unionStatement.Append(" UNION ALL ");
                    }
                    unionStatement.Append(refundStatement);
                    ctr++;
                }
            }

            if (GetControlValueContaining<bool>("cbEscrow"))
            {
                skip = false;
                escrowStatement += BuildSelectStatement(Escrow);
                escrowStatement += BuildFromStatement(Escrow);
                escrowStatement += BuildWhereStatement(Escrow, out skip);
                if (!skip)
                {
                    if (ctr > 0)
                    {
                        unionStatement.Append(" UNION ALL ");
                    }
                    unionStatement.Append(escrowStatement);
                    ctr++;
                }
            }

            return unionStatement.ToString();
        }

        /// <summary>
        /// Fills the template for the schema in use with the source's column expressions. The
        /// source name itself becomes the quoted SOURCE literal.
        /// </summary>
        private String BuildSelectStatement(String source)
        {
            if (!HasCdrBilling)
            {
                return String.Format(_Select,
                                        source,
                                        CdrSelectMatrix[source]["TRANNO"], CdrSelectMatrix[source]["TRANDATE"],
                                        CdrSelectMatrix[source]["ESCROWTYPE"], CdrSelectMatrix[source]["PROID"], CdrSelectMatrix[source]["NAME"], CdrSelectMatrix[source]["FNAME"],
                                        CdrSelectMatrix[source]["AMOUNT"], CdrSelectMatrix[source]["STATUS"], CdrSelectMatrix[source]["EMPID"], CdrSelectMatrix[source]["ESCROWNO"],
                                        CdrSelectMatrix[source]["FAMILY"], CdrSelectMatrix[source]["APKEY"], CdrSelectMatrix[source]["AMTCONF"]);
            }
            else
            {
                return String.Format(_BillingSelect,
                                        source,
                                        CdrSelectMatrix[source]["TRANNO"], CdrSelectMatrix[source]["TRANDATE"],
                                        CdrSelectMatrix[source]["ESCROWTYPE"], CdrSelectMatrix[source]["PROID"], CdrSelectMatrix[source]["NAME"], CdrSelectMatrix[source]["FNAME"],
                                        CdrSelectMatrix[source]["AMOUNT"], CdrSelectMatrix[source]["STATUS"], CdrSelectMatrix[source]["EMPID"], CdrSelectMatrix[source]["ESCROWNO"]);
            }
        }

        /// <summary>
        /// Puts FROM in front of the source's join text.
        /// </summary>
        private String BuildFromStatement(String source)
        {
            return String.Format(_From, CdrFromMatrix[source]);
        }

        /// <summary>
        /// Starts from the source's base predicate and appends one AND condition for each filled
        /// search value in VContext.ControlValues. Keys containing SearchEdit_ are edit boxes, keys
        /// containing SearchCombo_ are dropdowns, and SearchRange values are ranges. When a builder
        /// reports skip, the loop stops and BuildUnionStatement drops this source, because the
        /// filter names a column this source does not have.
        /// </summary>
        private String BuildWhereStatement(String source, out bool skip)
        {
            skip = false;
            StringBuilder whereStatement = new StringBuilder();
            whereStatement.Append(String.Format(_Where, CdrWhereMatrix[source]));

            IDictionaryEnumerator iDict = VContext.ControlValues.GetEnumerator();
            while (iDict.MoveNext())
            {
                if (skip)
                    break;

                // The application-number box goes to BuildAPNOWhere. Other edit boxes are compared
                // as strings (isStringType true).
                if (iDict.Key.ToString().IndexOf("SearchEdit_") != -1)  //"eb_"
                {
                    if (!String.IsNullOrEmpty(iDict.Value.ToString()))
                    {
                        if (iDict.Key.ToString().IndexOf("eb_APNO") != -1)
                        {
                            whereStatement.Append(BuildAPNOWhere(source, iDict.Value.ToString(), out skip));
                        }
                        else
                        {
                            whereStatement.Append(BuildEditBoxWhere(source, iDict.Key.ToString(), iDict.Value, null, out skip, true));
                        }
                    }
                }
                else if (iDict.Key.ToString().IndexOf("SearchCombo_") != -1) //"ddb_"
                {
                    // Values that mean no selection are ignored: null, empty, "0", a single space
                    // or "None".
                    if ((iDict.Value != null) && (iDict.Value.ToString().Length > 0) && (iDict.Value.ToString() != "0")
                        && (iDict.Value.ToString() != " ") && (iDict.Value.ToString() != "None"))
                    {
                        if (iDict.Key.ToString().IndexOf("ddb_FAMILY") != -1)
                        {
                            whereStatement.Append(BuildFamilyWhere(source, iDict.Value.ToString(), out skip));
                        }
                        else if (iDict.Key.ToString().IndexOf("ddb_STATUS") != -1 && HasCdrBilling)
                        {
                            // Reached only with CDR Billing, where status values are the stored
                            // codes from BillingStatus. They are compared as plain values, not as
                            // enumeration members.
                            whereStatement.Append(BuildEditBoxWhere(source, iDict.Key.ToString(), iDict.Value, null, out skip));
                        }
                        else
                        {
                            // Other dropdowns, and the status dropdown without CDR Billing, hold
                            // enumeration member names.
                            whereStatement.Append(BuildDropDownBoxWhere(source, iDict.Key.ToString(), iDict.Value.ToString(), out skip));
                        }
                    }
                }
                else if ((iDict.Value is SearchRange) && (iDict.Value != null))
                {
                    // Range controls are recognized by their value type. Their key must still end
                    // with a column name such as TRANDATE.
                    whereStatement.Append(BuildSearchRangeWhere(source, iDict.Key.ToString(), iDict.Value as SearchRange, out skip));
                }
            }
            return whereStatement.ToString();
        }

        /// <summary>
        /// Builds up to two conditions from a range of two boxes, pairing the first box with
        /// FromControlOperation and the second with ToControlOperation. Empty boxes and "0" are
        /// ignored. Date and datetime boxes are parsed with DateTime.Parse, so their parameter is
        /// bound as a DateTime. A NULL column for the source sets skip; a range with any other
        /// number of items adds nothing.
        /// </summary>
        private String BuildSearchRangeWhere(String source, String controlId, SearchRange range, out bool skip)
        {
            skip = false;
            StringBuilder whereStatement = new StringBuilder();
            // The column key is the text after the range id's last underscore; for example, an id
            // ending in sr_TRANDATE looks up TRANDATE.
            String dbColumn = CdrSelectMatrix[source][controlId.Substring(controlId.LastIndexOf("_") + 1)];
            if (dbColumn.IndexOf(".") > -1)  //check if field is applicable
            {
                if (range.Items.Count == 2)
                {
                    int j = -1;
                    // Index j pairs each box with its operator, so the order of the range's items
                    // matters.
                    String[] operation = { range.FromControlOperation.Trim(), range.ToControlOperation.Trim() };
                    foreach (EditBox editbox in range.Items)
                    {
                        j++;

                        if (skip)
                            break;

                        String value = editbox.Text;
                        if (!String.IsNullOrEmpty(value.Trim()) && value != "0")
                        {
                            if (editbox.FormatType == EditBox.TextFormats.Date || editbox.FormatType == EditBox.TextFormats.DateTime)
                                whereStatement.Append(BuildEditBoxWhere(source, editbox.ID, DateTime.Parse(value), operation[j], out skip));
                            else
                                whereStatement.Append(BuildEditBoxWhere(source, editbox.ID, value, operation[j], out skip));
                        }
                    }
                }
            }
            else
            {
                skip = true;
            }

            return whereStatement.ToString();
        }

        /// <summary>
        /// Turns an enumeration dropdown value into an equality test. GetCommonValue and
        /// EnumerationUtil give the control's enumeration type and whether it is stored as a
        /// character, and Enum.Parse reads the selected name. A character enumeration is bound as
        /// the one-character string of its underlying value (a member valued 65 becomes "A"); any
        /// other is bound as Int32. If either lookup fails, no condition is added and the source is
        /// still queried. An unknown name makes Enum.Parse throw, which LoadTransactions turns into
        /// a critical Result.
        /// </summary>
        private String BuildDropDownBoxWhere(String source, String controlId, String value, out bool skip)
        {
            Result res = Result.Success;
            skip = false;
            StringBuilder whereStatement = new StringBuilder();
            String dbColumn = CdrSelectMatrix[source][controlId.Substring(controlId.LastIndexOf("_") + 1)];

            if (dbColumn.IndexOf(".") > -1)  //check if field is applicable
            {
                String tableQualifier, valTypeName;
                res = GetCommonValue(controlId, out tableQualifier, out valTypeName);

                Type dataType;
                bool isChar;
                res += EnumerationUtil.GetEnumerationTypeInfo(valTypeName, tableQualifier, out dataType, out isChar);
                if (res.IsSuccess)
                {
                    // The parameter id is the control id without underscores; an id such as
                    // SearchCombo_ddb_ESCROWTYPE would become SearchComboddbESCROWTYPE. The
                    // dialect turns it into the placeholder text used in the SQL.
                    String paramName = CurrentUser.GetProvider().Dialect.CreateParameterName(FormatParameterName(controlId));
                    Object enumVal = Enum.Parse(dataType, value);
                    if (isChar)
                    {
                        AddToParamList(FormatParameterName(controlId), ((Char)(int)enumVal).ToString());
                    }
                    else
                    {
                        AddToParamList(FormatParameterName(controlId), (Int32)enumVal);
                    }

                    whereStatement.Append(String.Format(" AND {0} = {1} ", dbColumn, paramName));
                }
            }
            else
            {
                skip = true;
            }

            return whereStatement.ToString();
        }

        /// <summary>
        /// Adds a product-family filter. Escrow is always skipped, and under CDR Billing refunds
        /// are skipped as well. With billing, a payment matches when either its AT or its DT
        /// application has the family; without billing, AP's family is compared. The family name is
        /// parsed to CDRProductFamily and bound as Int32 under the id ddbFamily.
        /// </summary>
        private String BuildFamilyWhere(String source, String value, out bool skip)
        {
            StringBuilder whereStatement = new StringBuilder();
            skip = false;
            // Equivalent to: not Escrow, and not (billing and Refund).
            if (source != Escrow && (!HasCdrBilling || (HasCdrBilling && source != Refund)))
            {
                if (!String.IsNullOrEmpty(value))
                {
                    whereStatement.Append(" AND ( ");
                    String paramName = CurrentUser.GetProvider().Dialect.CreateParameterName("ddbFamily");
                    Object enumVal = Enum.Parse(typeof(CDRProductFamily), value);
                    AddToParamList("ddbFamily", (Int32)enumVal);
                    if (HasCdrBilling)
                    {
                        whereStatement.Append(String.Format(" {0} = {1} OR {2} = {1}", "ATAP.CDRPRODFAMILY", paramName, "DTAP.CDRPRODFAMILY"));
                    }
                    else
                    {
                        whereStatement.Append(String.Format(" {0} = {1} ", "AP.CDRPRODFAMILY", paramName));
                    }
                    whereStatement.Append(" ) ");
                }
            }
            else
            {
                skip = true;
            }
            return whereStatement.ToString();
        }

        /// <summary>
        /// Adds an application-number filter as a LIKE test against every column in APNOWhereList,
        /// joined with OR inside parentheses. For example, without billing, with Building and Use
        /// licensed and not on SQL Server, it gives ( BldgAppl.APNO like p OR UseAppl.APNO like p
        /// ). The text is bound as typed under the id ebAPNO, without the ? to _ conversion that
        /// BuildEditBoxWhere applies. The skip rules are the same as in BuildFamilyWhere.
        /// </summary>
        private String BuildAPNOWhere(String source, String value, out bool skip)
        {
            StringBuilder whereStatement = new StringBuilder();
            skip = false;
            if (source != Escrow && (!HasCdrBilling || (HasCdrBilling && source != Refund)))
            {
                if (!String.IsNullOrEmpty(value))
                {
                    whereStatement.Append(" AND ( ");
                    String paramName = CurrentUser.GetProvider().Dialect.CreateParameterName("ebAPNO");
                    AddToParamList("ebAPNO", value);
                    int ctr = 0;
                    foreach (String apColumn in APNOWhereList)
                    {
                        if (ProviderPlatform == PlatformVendor.SQLServer)
                        {
                            whereStatement.Append(String.Format(" UPPER({0}) like UPPER({1}) ", apColumn, paramName));
                        }
                        else
                        {
                            whereStatement.Append(String.Format(" {0} like {1} ", apColumn, paramName));
                        }
                        ctr++;
                        // OR is written between entries only, not after the last one.
                        if (ctr < APNOWhereList.Count)
                        {
                            whereStatement.Append(" OR ");
                        }
                    }
                    whereStatement.Append(" ) ");
                }
            }
            else
            {
                skip = true;
            }
            return whereStatement.ToString();
        }

        /// <summary>
        /// Overload used for ranges and for billing status; isStringType is false, so there is no
        /// UPPER wrapping on SQL Server.
        /// </summary>
        private String BuildEditBoxWhere(String source, String controlId, Object oValue, String operationOverride, out bool skip)
        {
            return BuildEditBoxWhere(source, controlId, oValue, operationOverride, out skip, false);
        }

        /// <summary>
        /// Builds one AND condition for a string or DateTime value; other value types produce
        /// nothing and leave skip false. A text containing % or ? becomes a LIKE pattern with each
        /// ? turned into _, so "B?12%" is bound as "B_12%"; otherwise the value is bound as given
        /// and compared with =. An operationOverride from a range is placed verbatim between the
        /// column and the parameter. A NULL column for the source sets skip.
        /// </summary>
        private String BuildEditBoxWhere(String source, String controlId, Object oValue, String operationOverride, out bool skip, bool isStringType)
        {
            skip = false;
            StringBuilder whereStatement = new StringBuilder();
            ComparisonOperator op = ComparisonOperator.Equals;
            if (oValue is String || oValue is DateTime)
            {
                String value = oValue.ToString();
                if ((value.IndexOf("%") != -1) || (value.IndexOf("?") != -1))
                {
                    value = value.Replace("?", "_");
                    op = ComparisonOperator.Like;
                }

                // The column key is the text after the last underscore, so a control id ending in
                // eb_NAME maps to NAME.
                String dbColumn = CdrSelectMatrix[source][controlId.Substring(controlId.LastIndexOf("_") + 1)];
                if (dbColumn.IndexOf(".") > -1)  //check if field is applicable
                {
                    String paramName = CurrentUser.GetProvider().Dialect.CreateParameterName(FormatParameterName(controlId));
                    // LIKE binds the rewritten pattern; equality and range comparisons bind the
                    // original object, so dates stay DateTime.
                    AddToParamList(FormatParameterName(controlId), op == ComparisonOperator.Like ? value : oValue);
                    if (String.IsNullOrEmpty(operationOverride))
                    {
                        if (op == ComparisonOperator.Equals)
                        {
                            if (ProviderPlatform == PlatformVendor.SQLServer && isStringType == true)
                            {
                                whereStatement.Append(String.Format(" AND UPPER({0}) = UPPER({1}) ", dbColumn, paramName));
                            }
                            else
                            {
                                whereStatement.Append(String.Format(" AND {0} = {1} ", dbColumn, paramName));
                            }
                        }
                        else
                        {
                            if (ProviderPlatform == PlatformVendor.SQLServer && isStringType == true)
                            {
                                whereStatement.Append(String.Format(" AND UPPER({0}) LIKE UPPER({1}) ", dbColumn, paramName));
                            }
                            else
                            {
                                whereStatement.Append(String.Format(" AND {0} LIKE {1} ", dbColumn, paramName));
                            }
                        }
                    }
                    else
                    {
                        if (ProviderPlatform == PlatformVendor.SQLServer && isStringType == true)
                        {
                            whereStatement.Append(String.Format(" AND UPPER({0}) {1} UPPER({2}) ", dbColumn, operationOverride, paramName));
                        }
                        else
                        {
                            whereStatement.Append(String.Format(" AND {0} {1} {2} ", dbColumn, operationOverride, paramName));
                        }
                    }
                }
                else
                {
                    skip = true;
                }
            }

            return whereStatement.ToString();
        }

        /// <summary>
        /// The first value stored for an id is kept, and later calls with the same id are ignored.
        /// Because the sources share control ids, one parameter serves the same filter in every
        /// source.
        /// </summary>
        private void AddToParamList(String id, Object value)
        {
            if (!_paramList.ContainsKey(id))
            {
                _paramList.Add(id, new DBParameter(id, value));
            }
        }

        /// <summary>
        /// Hands every collected parameter to the pager; the SQL refers to them only by name.
        /// </summary>
        private void AddParamListToPager(FreeFormPager pager)
        {
            foreach (String id in _paramList.Keys)
            {
                pager.Params.Add(_paramList[id]);
            }
        }

        /// <summary>
        /// Removes underscores; for example, ab_c_d becomes abcd.
        /// </summary>
        private String FormatParameterName(String id)
        {
            return id.Replace("_", string.Empty);
        }

        /// <summary>
        /// Clears the grid, builds the union and, when the union is not blank, loads the first page
        /// through a FreeFormPager ordered by the grid's current sort column. Only when rows come
        /// back does it add the extra columns, attach the paging hooks and bind the data; AfterLoad
        /// then fills the added columns. Any exception, including one raised while parsing search
        /// values, becomes a critical Result.
        /// </summary>
        private Result LoadTransactions()
        {
            Result res = Result.Success;
            try
            {
                GridState gridResult = GetControlValContaining<GridState>(_GridId);
                gridResult.DataSource = new DataTable();
                gridResult.ClearSelections();
                res = gridResult.Refresh(true); // Clear the grid

                // The ORDER BY text comes from the grid's sort column (its SortProviderAs name)
                // and direction; TRANDATE sorted descending gives "TRANDATE DESC ".
                FreeFormPager pager = new FreeFormPager(BuildUnionStatement(), gridResult.Columns[gridResult.SortColumn].SortProviderAs + ' ' + (gridResult.SortAscending ? "ASC " : "DESC "), CurrentUser.GetProvider());

                // A blank union means every checked source was skipped, and the grid then stays
                // empty.
                if (!string.IsNullOrEmpty(pager.Union.Trim()))
                {
                    AddParamListToPager(pager);
                    int recCount = pager.LoadPage(0, pager.MaxRecords);

                    if (res.IsSuccess && recCount > 0)
                    {
                        // Each dropdown column gets an extra column named by its upper-cased id
                        // plus TEXT. ModifyGridRow writes ESCROWTYPETEXT, APKEYTEXT, FAMILYTEXT
                        // and STATUSTEXT, so the grid needs dropdown columns with those ids.
                        foreach (GridColumn col in gridResult.Columns)
                        {
                            if (col.DataType == UI.Web.Controls.DataType.DropDown)
                            {
                                pager.DataTable.Columns.Add(col.ID.ToUpper() + "TEXT");
                            }
                        }
                        // Row key column, filled in AfterLoad.
                        pager.DataTable.Columns.Add(_GridKeyColumnId);

                        // The hooks are attached after the first page has loaded; for those rows
                        // AfterLoad is called directly below.
                        pager.AfterPage += new EventHandler<PagerEventArgs>(AfterDataSourcePage);
                        pager.BeforePage += new EventHandler<PagerEventArgs>(BeforeDataSourcePage);
                        gridResult.AddData(pager);
                        res = AfterLoad();
                    }
                }
            }
            catch (Exception ex)
            {
                res = new Welririx.Core.Result(-1, Welririx.Core.ResultSeverity.Critical, ex);
            }

            return res;
        }

        /// <summary>
        /// Fills in the display text for every row of the grid's current table and sets each row
        /// key to SOURCE-TRANNO; a refund row with TRANNO 57 gets "&lt;Refund&gt;-57".
        /// </summary>
        private Result AfterLoad()
        {
            Result res = Result.Success;
            GridState gridResult = GetControlValContaining<GridState>(_GridId);
            if (gridResult != null)
            {
                DataViewPager pager = (DataViewPager)gridResult.DataSource;
                for (int i = 0; i < ((DataViewPager)gridResult.DataSource).Table.Rows.Count; i++)
                {
                    DataRow row = ((DataViewPager)gridResult.DataSource).Table.Rows[i];
                    res = ModifyGridRow(row);
                    // The key combines source and number because numbers from different sources
                    // can repeat.
                    row[_GridKeyColumnId] = String.Format("{0}-{1}", row["SOURCE"].ToString(), row["TRANNO"].ToString());
                }
                // Marks the filled values as the table's unchanged state.
                pager.Table.AcceptChanges();
            }

            return res;
        }

        /// <summary>
        /// Turns the stored codes in one row into display text. Escrow type text is set for every
        /// row. Without CDR Billing, the application is loaded by APKEY to show its number, family
        /// text is set only when the key is above 1, and a payment or refund status becomes the
        /// PaymentStatus member for its first character. With CDR Billing, payment status is shown
        /// as stored, and refund status becomes the ApprovalStatus member for its first character.
        /// An empty status leaves STATUSTEXT unset.
        /// </summary>
        private Result ModifyGridRow(DataRow row)
        {
            Result res = Result.Success;

            //escrow
            int escType = Converter.CastToInt(row["ESCROWTYPE"]);
            EnumerationUtil enumUtilData = ServerApplication.EnumerationsConfig.GetEnumerationUtil(typeof(EscrowTransactionType));
            row["ESCROWTYPETEXT"] = enumUtilData.GetDisplayText((EscrowTransactionType)escType);

            //description / status description
            if (!HasCdrBilling)
            {
                int apKey = Converter.CastToInt(row["APKEY"]);
                // One application load per row, so this cost grows with the number of rows in the
                // table.
                IApplication ap = NewComponent<IApplication>();
                ap.ApplicationKey = apKey;
                res = ap.LoadByKey();

                if (res.IsSuccess && !res.IsNoDataFound)
                {
                    row["APKEYTEXT"] = ap.ApplicationNumber;
                }

                if (ap.ApplicationKey > 1)
                {
                    int cdrFamily = Converter.CastToInt(row["FAMILY"]);
                    enumUtilData = ServerApplication.EnumerationsConfig.GetEnumerationUtil(typeof(CDRProductFamily));
                    row["FAMILYTEXT"] = enumUtilData.GetDisplayText((CDRProductFamily)cdrFamily);
                }

                string stat = Converter.CastToString(row["STATUS"]);
                if (!String.IsNullOrEmpty(stat))
                {
                    string source = Converter.CastToString(row["SOURCE"]);
                    // Compared with the localized names, the same strings BuildSelectStatement
                    // wrote into SOURCE.
                    if (source == Payment || source == Refund)
                    {
                        enumUtilData = ServerApplication.EnumerationsConfig.GetEnumerationUtil(typeof(PaymentStatus));
                        row["STATUSTEXT"] = enumUtilData.GetDisplayText((PaymentStatus)stat[0]);
                    }
                }
            }
            else
            {
                string stat = Converter.CastToString(row["STATUS"]);
                if (!String.IsNullOrEmpty(stat))
                {
                    string source = Converter.CastToString(row["SOURCE"]);
                    if (source == Payment)
                    {
                        row["STATUSTEXT"] = stat;
                    }
                    else if (source == Refund)
                    {
                        enumUtilData = ServerApplication.EnumerationsConfig.GetEnumerationUtil(typeof(Welririx.Billing.ApprovalStatus));
                        row["STATUSTEXT"] = enumUtilData.GetDisplayText((Welririx.Billing.ApprovalStatus)stat[0]);
                    }
                }
            }

            return res;
        }
        #endregion
    }
}
