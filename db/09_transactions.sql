-- Fee transactions: escrow accounts and their transactions (RESOURCES), cash register
-- transactions (CASHIERING), and in CDR the fees charged to applications, the payments and refunds
-- of them and the fee transaction lines that tie a payment or refund to each fee. Sample rows are in
-- 10_transactions_data.sql.
-- Keys 1 and less stand for "none" in the code, so every serial here starts at 2.
--
-- The transaction lookup's given SQL reads these tables under its own names: CDR.AP (the common
-- application), RESOURCES.CONTACT.CNTCTKEY/IDKEY and RESOURCES.CNTCTID (a contact's names and
-- contractor id); those are a view and generated columns over the tables of 07_plancopy.sql.
--
-- Its union puts NULL under a column that another source fills (ESCROWTYPE, FAMILY, APKEY,
-- AMTCONF) in SELECT DISTINCT parts; PostgreSQL types such a NULL as text, and a union column of
-- text and integer fails. So those columns are text here: escrow transaction types are stored as
-- their numbers written out, CDR.AP gives its key and family as text, and AMTCONF is a Y/N flag.
-- The given SQL compares the first two with integers (ESCROW.TRNTYPE and AP.CDRPRODFAMILY with an
-- integer parameter, PAYMENT.APKEY = AP.APKEY), which the "=" operators below allow, as "+" for
-- text in 01_schema.sql lets its string joins run as written.

CREATE FUNCTION TEXT_EQ_INT(text, integer) RETURNS boolean LANGUAGE sql IMMUTABLE STRICT AS 'SELECT $1 = $2::text';
CREATE FUNCTION INT_EQ_TEXT(integer, text) RETURNS boolean LANGUAGE sql IMMUTABLE STRICT AS 'SELECT $1::text = $2';
CREATE OPERATOR = (LEFTARG = text, RIGHTARG = integer, FUNCTION = TEXT_EQ_INT, COMMUTATOR = =);
CREATE OPERATOR = (LEFTARG = integer, RIGHTARG = text, FUNCTION = INT_EQ_TEXT, COMMUTATOR = =);

-- Contacts under the given SQL's names.
ALTER TABLE RESOURCES.IDENTITY ADD COLUMN CONTRACTORID varchar(20);   -- a contractor's licence id
ALTER TABLE RESOURCES.CONTACT ADD COLUMN CNTCTKEY int GENERATED ALWAYS AS (CONTACTKEY) STORED,
    ADD COLUMN IDKEY int GENERATED ALWAYS AS (IDENTITYKEY) STORED;
CREATE VIEW RESOURCES.CNTCTID AS
SELECT IDENTITYKEY AS IDKEY, CONTRACTORID, LASTNAME AS NAMELAST, FIRSTNAME AS NAMEFIRST FROM RESOURCES.IDENTITY;

CREATE VIEW CDR.AP AS
SELECT APPLICATIONKEY::text AS APKEY, CDRPRODUCTFAMILY::text AS CDRPRODFAMILY FROM CDR.APPLICATION;

CREATE TABLE RESOURCES.ESCROWACCT (
    ESCROWACCTKEY serial PRIMARY KEY,
    ESCROWACCTNO varchar(20) NOT NULL UNIQUE,
    DESCRIPTION varchar(100),
    CNTCTKEY int REFERENCES RESOURCES.CONTACT (CONTACTKEY)       -- the holder
);
ALTER SEQUENCE RESOURCES.ESCROWACCT_ESCROWACCTKEY_SEQ RESTART WITH 2;

CREATE TABLE RESOURCES.ESCROWTRN (
    TRNNO serial PRIMARY KEY,
    ESCROWACCTKEY int NOT NULL REFERENCES RESOURCES.ESCROWACCT,
    TRNDTTM timestamp NOT NULL,
    TRNTYPE varchar(2) NOT NULL CHECK (TRNTYPE IN ('1', '2', '3', '4')),  -- EscrowTransactionType
    TRNAMT numeric(12,2) NOT NULL,                                   -- negative: taken from the account
    TRNBY varchar(20) REFERENCES RESOURCES.EMPLOYEE (EMPLOYEEID),
    COMMENTS varchar(255)
);
ALTER SEQUENCE RESOURCES.ESCROWTRN_TRNNO_SEQ RESTART WITH 2;

CREATE SCHEMA CASHIERING;

CREATE TABLE CASHIERING.REGISTERTRAN (
    REGTRANNO serial PRIMARY KEY,
    REGISTERID varchar(20) NOT NULL,
    TRANDTTM timestamp NOT NULL,
    CASHIER varchar(20) REFERENCES RESOURCES.EMPLOYEE (EMPLOYEEID),
    AMOUNT numeric(12,2) NOT NULL                                    -- negative: paid out
);
ALTER SEQUENCE CASHIERING.REGISTERTRAN_REGTRANNO_SEQ RESTART WITH 2;

-- The fees charged to an application, from a fee type version.
CREATE TABLE CDR.APFEE (
    APFEEKEY serial PRIMARY KEY,
    APKEY int NOT NULL REFERENCES CDR.APPLICATION,
    FEETYPEVERSIONKEY int NOT NULL REFERENCES CDR.FEETYPEVERSION,
    FEEAMT numeric(12,2) NOT NULL DEFAULT 0
);
ALTER SEQUENCE CDR.APFEE_APFEEKEY_SEQ RESTART WITH 2;

-- Payments and refunds: STAT is a PaymentStatus letter; AMTCONF Y when the amount is confirmed.
CREATE TABLE CDR.APPAYMENT (
    APPAYKEY serial PRIMARY KEY,
    APKEY int NOT NULL REFERENCES CDR.APPLICATION,
    PAYDTTM timestamp NOT NULL,
    PAYAMT numeric(12,2) NOT NULL,
    STAT varchar(1) NOT NULL DEFAULT 'P' CHECK (STAT IN ('P', 'C', 'V')),
    AMTCONF varchar(1) NOT NULL DEFAULT 'N' CHECK (AMTCONF IN ('Y', 'N')),
    TAKENBY varchar(20) REFERENCES RESOURCES.EMPLOYEE (EMPLOYEEID),
    CNTCTKEY int REFERENCES RESOURCES.CONTACT (CONTACTKEY),         -- the payer
    ESCROWACCTKEY int REFERENCES RESOURCES.ESCROWACCT,              -- paid from escrow; NULL: not
    REGTRANNO int REFERENCES CASHIERING.REGISTERTRAN,               -- taken at a register; NULL: not
    PAYMETHOD varchar(10),                                          -- CASH, CHECK, CARD, ESCROW
    REFERENCENO varchar(30),
    COMMENTS varchar(255)
);
ALTER SEQUENCE CDR.APPAYMENT_APPAYKEY_SEQ RESTART WITH 2;

CREATE TABLE CDR.APREFUNDTRN (
    APRFNDTRNNO serial PRIMARY KEY,
    APKEY int NOT NULL REFERENCES CDR.APPLICATION,
    APPAYKEY int REFERENCES CDR.APPAYMENT,                          -- the payment refunded
    TRNDTTM timestamp NOT NULL,
    REFUNDAMT numeric(12,2) NOT NULL,
    STAT varchar(1) NOT NULL DEFAULT 'P' CHECK (STAT IN ('P', 'C', 'V')),
    AMTCONF varchar(1) NOT NULL DEFAULT 'N' CHECK (AMTCONF IN ('Y', 'N')),
    TRNEMP varchar(20) REFERENCES RESOURCES.EMPLOYEE (EMPLOYEEID),
    CNTCTKEY int REFERENCES RESOURCES.CONTACT (CONTACTKEY),         -- paid to
    ESCROWACCTKEY int REFERENCES RESOURCES.ESCROWACCT,              -- into escrow; NULL: not
    REGTRANNO int REFERENCES CASHIERING.REGISTERTRAN,               -- paid out at a register
    COMMENTS varchar(255)
);
ALTER SEQUENCE CDR.APREFUNDTRN_APRFNDTRNNO_SEQ RESTART WITH 2;

-- The lines of a fee's balance: FASM assessed (+), FPAY paid (- by a payment, + when a refund
-- reverses it), FREF fee refunded (+), OREF overpayment refunded (+).
CREATE TABLE CDR.APFEETRAN (
    FEETRANKEY serial PRIMARY KEY,
    APFEEKEY int NOT NULL REFERENCES CDR.APFEE,
    TRANTYPE varchar(4) NOT NULL CHECK (TRANTYPE IN ('FASM', 'FPAY', 'FREF', 'OREF')),
    AMOUNT numeric(12,2) NOT NULL,
    TRANDTTM timestamp NOT NULL,
    APPAYKEY int REFERENCES CDR.APPAYMENT,
    APRFNDTRNNO int REFERENCES CDR.APREFUNDTRN
);
ALTER SEQUENCE CDR.APFEETRAN_FEETRANKEY_SEQ RESTART WITH 2;

-- METADATA rows of these tables.
INSERT INTO METADATA.PRODUCTFAMILY (NAME, OWNER, SCHEMANAME) VALUES ('Cashiering', 'WELRIRIX', 'CASHIERING');

INSERT INTO METADATA.DBTABLE (PRODFAMILYKEY, COMMONID, NAME)
SELECT PF.PRODFAMILYKEY, T.COMMONID, T.NAME
FROM METADATA.PRODUCTFAMILY PF
JOIN (VALUES
    ('Resources', 'EscrowAccount', 'ESCROWACCT'),
    ('Resources', 'EscrowTransaction', 'ESCROWTRN'),
    ('Cashiering', 'RegisterTransaction', 'REGISTERTRAN'),
    ('CDR', 'Fee', 'APFEE'),
    ('CDR', 'FeePayment', 'APPAYMENT'),
    ('CDR', 'RefundTransaction', 'APREFUNDTRN'),
    ('CDR', 'FeeTransaction', 'APFEETRAN')
) AS T (FAMILY, COMMONID, NAME) ON T.FAMILY = PF.NAME;

CREATE TEMPORARY TABLE COLS (FAMILY, TBL, COMMONID, NAME, DATATYPE, ISPRIMARYKEY) AS VALUES
    ('Resources', 'Identity', 'ContractorID', 'CONTRACTORID', 'string', false),
    ('Resources', 'EscrowAccount', 'EscrowAccountKey', 'ESCROWACCTKEY', 'int', true),
    ('Resources', 'EscrowAccount', 'AccountNumber', 'ESCROWACCTNO', 'string', false),
    ('Resources', 'EscrowAccount', 'Description', 'DESCRIPTION', 'string', false),
    ('Resources', 'EscrowAccount', 'Contact', 'CNTCTKEY', 'int', false),
    ('Resources', 'EscrowTransaction', 'TransactionNumber', 'TRNNO', 'int', true),
    ('Resources', 'EscrowTransaction', 'EscrowAccount', 'ESCROWACCTKEY', 'int', false),
    ('Resources', 'EscrowTransaction', 'TransactionDate', 'TRNDTTM', 'datetime', false),
    ('Resources', 'EscrowTransaction', 'TransactionType', 'TRNTYPE', 'string', false),
    ('Resources', 'EscrowTransaction', 'Amount', 'TRNAMT', 'decimal', false),
    ('Resources', 'EscrowTransaction', 'TransactedBy', 'TRNBY', 'string', false),
    ('Resources', 'EscrowTransaction', 'Comments', 'COMMENTS', 'string', false),
    ('Cashiering', 'RegisterTransaction', 'RegisterTransactionNumber', 'REGTRANNO', 'int', true),
    ('Cashiering', 'RegisterTransaction', 'Register', 'REGISTERID', 'string', false),
    ('Cashiering', 'RegisterTransaction', 'TransactionDate', 'TRANDTTM', 'datetime', false),
    ('Cashiering', 'RegisterTransaction', 'Cashier', 'CASHIER', 'string', false),
    ('Cashiering', 'RegisterTransaction', 'Amount', 'AMOUNT', 'decimal', false),
    ('CDR', 'Fee', 'ApplicationFeeKey', 'APFEEKEY', 'int', true),
    ('CDR', 'Fee', 'Application', 'APKEY', 'int', false),
    ('CDR', 'Fee', 'FeeTypeVersion', 'FEETYPEVERSIONKEY', 'int', false),
    ('CDR', 'Fee', 'FeeAmount', 'FEEAMT', 'decimal', false),
    ('CDR', 'FeePayment', 'PaymentKey', 'APPAYKEY', 'int', true),
    ('CDR', 'FeePayment', 'Application', 'APKEY', 'int', false),
    ('CDR', 'FeePayment', 'PaymentDate', 'PAYDTTM', 'datetime', false),
    ('CDR', 'FeePayment', 'PaymentAmount', 'PAYAMT', 'decimal', false),
    ('CDR', 'FeePayment', 'PaymentStatus', 'STAT', 'string', false),
    ('CDR', 'FeePayment', 'AmountConfirmed', 'AMTCONF', 'string', false),
    ('CDR', 'FeePayment', 'TakenBy', 'TAKENBY', 'string', false),
    ('CDR', 'FeePayment', 'Contact', 'CNTCTKEY', 'int', false),
    ('CDR', 'FeePayment', 'EscrowAccount', 'ESCROWACCTKEY', 'int', false),
    ('CDR', 'FeePayment', 'RegisterTransaction', 'REGTRANNO', 'int', false),
    ('CDR', 'FeePayment', 'PaymentMethod', 'PAYMETHOD', 'string', false),
    ('CDR', 'FeePayment', 'ReferenceNumber', 'REFERENCENO', 'string', false),
    ('CDR', 'FeePayment', 'Comments', 'COMMENTS', 'string', false),
    ('CDR', 'RefundTransaction', 'RefundTransactionNumber', 'APRFNDTRNNO', 'int', true),
    ('CDR', 'RefundTransaction', 'Application', 'APKEY', 'int', false),
    ('CDR', 'RefundTransaction', 'Payment', 'APPAYKEY', 'int', false),
    ('CDR', 'RefundTransaction', 'TransactionDate', 'TRNDTTM', 'datetime', false),
    ('CDR', 'RefundTransaction', 'RefundAmount', 'REFUNDAMT', 'decimal', false),
    ('CDR', 'RefundTransaction', 'RefundStatus', 'STAT', 'string', false),
    ('CDR', 'RefundTransaction', 'AmountConfirmed', 'AMTCONF', 'string', false),
    ('CDR', 'RefundTransaction', 'TransactionEmployee', 'TRNEMP', 'string', false),
    ('CDR', 'RefundTransaction', 'Contact', 'CNTCTKEY', 'int', false),
    ('CDR', 'RefundTransaction', 'EscrowAccount', 'ESCROWACCTKEY', 'int', false),
    ('CDR', 'RefundTransaction', 'RegisterTransaction', 'REGTRANNO', 'int', false),
    ('CDR', 'RefundTransaction', 'Comments', 'COMMENTS', 'string', false),
    ('CDR', 'FeeTransaction', 'FeeTransactionKey', 'FEETRANKEY', 'int', true),
    ('CDR', 'FeeTransaction', 'Fee', 'APFEEKEY', 'int', false),
    ('CDR', 'FeeTransaction', 'TransactionType', 'TRANTYPE', 'string', false),
    ('CDR', 'FeeTransaction', 'Amount', 'AMOUNT', 'decimal', false),
    ('CDR', 'FeeTransaction', 'TransactionDate', 'TRANDTTM', 'datetime', false),
    ('CDR', 'FeeTransaction', 'AssociatedPayment', 'APPAYKEY', 'int', false),
    ('CDR', 'FeeTransaction', 'AssociatedRefund', 'APRFNDTRNNO', 'int', false);

INSERT INTO METADATA.DBCOLUMN (TABLEKEY, COMMONID, NAME, DATATYPE, ISPRIMARYKEY)
SELECT TBL.TABLEKEY, C.COMMONID, C.NAME, C.DATATYPE, C.ISPRIMARYKEY
FROM COLS C
JOIN METADATA.PRODUCTFAMILY PF ON PF.NAME = C.FAMILY
JOIN METADATA.DBTABLE TBL ON TBL.PRODFAMILYKEY = PF.PRODFAMILYKEY AND TBL.COMMONID = C.TBL;

-- Foreign keys: name, cardinality (2: many children), referring and referred columns.
CREATE TEMPORARY TABLE FK (NAME, CARD, FAMILY, TBL, COL, REFFAMILY, REFTBL, REFCOL) AS VALUES
    ('FK_ESCROWACCT_CONTACT', 0, 'Resources', 'EscrowAccount', 'Contact', 'Resources', 'Contact', 'ContactKey'),
    ('FK_ESCROWTRN_ACCOUNT', 2, 'Resources', 'EscrowTransaction', 'EscrowAccount', 'Resources', 'EscrowAccount', 'EscrowAccountKey'),
    ('FK_ESCROWTRN_TRNBY', 0, 'Resources', 'EscrowTransaction', 'TransactedBy', 'Resources', 'Employee', 'EmployeeID'),
    ('FK_REGISTERTRAN_CASHIER', 0, 'Cashiering', 'RegisterTransaction', 'Cashier', 'Resources', 'Employee', 'EmployeeID'),
    ('FK_APFEE_APPLICATION', 2, 'CDR', 'Fee', 'Application', 'CDR', 'Application', 'ApplicationKey'),
    ('FK_APFEE_FEETYPEVERSION', 0, 'CDR', 'Fee', 'FeeTypeVersion', 'CDR', 'FeeTypeVersion', 'FeeTypeVersionKey'),
    ('FK_APPAYMENT_APPLICATION', 2, 'CDR', 'FeePayment', 'Application', 'CDR', 'Application', 'ApplicationKey'),
    ('FK_APPAYMENT_TAKENBY', 0, 'CDR', 'FeePayment', 'TakenBy', 'Resources', 'Employee', 'EmployeeID'),
    ('FK_APPAYMENT_CONTACT', 0, 'CDR', 'FeePayment', 'Contact', 'Resources', 'Contact', 'ContactKey'),
    ('FK_APPAYMENT_ESCROWACCT', 0, 'CDR', 'FeePayment', 'EscrowAccount', 'Resources', 'EscrowAccount', 'EscrowAccountKey'),
    ('FK_APPAYMENT_REGISTERTRAN', 0, 'CDR', 'FeePayment', 'RegisterTransaction', 'Cashiering', 'RegisterTransaction', 'RegisterTransactionNumber'),
    ('FK_APREFUNDTRN_APPLICATION', 2, 'CDR', 'RefundTransaction', 'Application', 'CDR', 'Application', 'ApplicationKey'),
    ('FK_APREFUNDTRN_PAYMENT', 2, 'CDR', 'RefundTransaction', 'Payment', 'CDR', 'FeePayment', 'PaymentKey'),
    ('FK_APREFUNDTRN_TRNEMP', 0, 'CDR', 'RefundTransaction', 'TransactionEmployee', 'Resources', 'Employee', 'EmployeeID'),
    ('FK_APREFUNDTRN_CONTACT', 0, 'CDR', 'RefundTransaction', 'Contact', 'Resources', 'Contact', 'ContactKey'),
    ('FK_APREFUNDTRN_ESCROWACCT', 0, 'CDR', 'RefundTransaction', 'EscrowAccount', 'Resources', 'EscrowAccount', 'EscrowAccountKey'),
    ('FK_APREFUNDTRN_REGISTERTRAN', 0, 'CDR', 'RefundTransaction', 'RegisterTransaction', 'Cashiering', 'RegisterTransaction', 'RegisterTransactionNumber'),
    ('FK_APFEETRAN_FEE', 2, 'CDR', 'FeeTransaction', 'Fee', 'CDR', 'Fee', 'ApplicationFeeKey'),
    ('FK_APFEETRAN_PAYMENT', 2, 'CDR', 'FeeTransaction', 'AssociatedPayment', 'CDR', 'FeePayment', 'PaymentKey'),
    ('FK_APFEETRAN_REFUND', 2, 'CDR', 'FeeTransaction', 'AssociatedRefund', 'CDR', 'RefundTransaction', 'RefundTransactionNumber');

INSERT INTO METADATA.DBCONSTRAINT (NAME, TYPE, CARDINALITYCHILD) SELECT NAME, 'F', CARD FROM FK;

INSERT INTO METADATA.DBCOLUMNCONSTRAINTLINK (CONSTRAINTKEY, COLUMNKEY, REFCOLUMNKEY, COLORDER)
SELECT CST.CONSTRAINTKEY, COL.COLUMNKEY, REFCOL.COLUMNKEY, 1
FROM FK
JOIN METADATA.DBCONSTRAINT CST ON CST.NAME = FK.NAME
JOIN METADATA.PRODUCTFAMILY PF ON PF.NAME = FK.FAMILY
JOIN METADATA.DBTABLE TBL ON TBL.PRODFAMILYKEY = PF.PRODFAMILYKEY AND TBL.COMMONID = FK.TBL
JOIN METADATA.DBCOLUMN COL ON COL.TABLEKEY = TBL.TABLEKEY AND COL.COMMONID = FK.COL
JOIN METADATA.PRODUCTFAMILY REFPF ON REFPF.NAME = FK.REFFAMILY
JOIN METADATA.DBTABLE REFTBL ON REFTBL.PRODFAMILYKEY = REFPF.PRODFAMILYKEY AND REFTBL.COMMONID = FK.REFTBL
JOIN METADATA.DBCOLUMN REFCOL ON REFCOL.TABLEKEY = REFTBL.TABLEKEY AND REFCOL.COMMONID = FK.REFCOL;

DROP TABLE FK;
DROP TABLE COLS;
