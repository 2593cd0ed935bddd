-- Fee library: rate codes, fee types and their versions, the events their formulas are written
-- for, and sample fee types for every CDR product family.
-- Key 1 stands for "none": rate code 1 is the empty rate code and fee type 1 the empty fee type.
-- Fee type versions are numbered from 1000: lower keys are temporary ones held in memory.

CREATE SCHEMA RATETABLE;

CREATE TABLE RATETABLE.RATECODE (
    RATECODEKEY serial PRIMARY KEY,
    RATECODE varchar(50) NOT NULL,
    DESCRIPTION varchar(255),
    RATECODETYPE int                     -- RateCodeType; NULL for the empty rate code
);

CREATE TABLE CDR.FEETYPE (
    FEETYPEKEY serial PRIMARY KEY,
    FEECODE varchar(50) NOT NULL,
    FEEDESCRIPTION varchar(255) NOT NULL,
    CDRPRODUCTFAMILY int NOT NULL DEFAULT 0,     -- CDRProductFamily
    FEECLASS int NOT NULL DEFAULT 0,             -- ApplicationFeeType
    ATCOSTUSEDFOR int NOT NULL DEFAULT 0,        -- FeeTypeUsedFor
    PAYMENTMETHODFLAG int NOT NULL DEFAULT 63,
    PAYORDER int,
    USEINJOBESTIMATION boolean NOT NULL DEFAULT false,
    INITIALDEPOSITFEE int NOT NULL DEFAULT 1 REFERENCES CDR.FEETYPE,
    EFFECTIVEDATE date,
    EXPIREDATE date,
    VERSIONDATEMONIKER varchar(255),             -- the component whose date picks the version
    VERSIONDATEBIND varchar(255)                 -- and its date property
);

CREATE TABLE CDR.FEETYPEVERSION (
    FEETYPEVERSIONKEY serial PRIMARY KEY,
    FEETYPEKEY int NOT NULL REFERENCES CDR.FEETYPE,
    EFFECTIVEDATE date,
    VALUECALCTYPE int NOT NULL DEFAULT 0,        -- CDRFeeValueCalcType
    AMOUNT numeric(14,2) DEFAULT 0,
    VALUEFORMULA int NOT NULL DEFAULT 1 REFERENCES CORE.EVENTHANDLER,
    VALUERATECODE int NOT NULL DEFAULT 1 REFERENCES RATETABLE.RATECODE,
    VALUERATETABLEFORMULA int NOT NULL DEFAULT 1 REFERENCES CORE.EVENTHANDLER,
    QUANTITYCALCTYPE int NOT NULL DEFAULT 0,     -- CDRFeeQuantityCalcType
    QUANTITY numeric(14,4) DEFAULT 0,
    QUANTITYFORMULA int NOT NULL DEFAULT 1 REFERENCES CORE.EVENTHANDLER,
    MINBALANCECALCTYPE int NOT NULL DEFAULT 0,   -- CDRFeeMinBalanceCalcType
    MINIMUMBALANCE numeric(14,2) DEFAULT 0,
    MINBALANCEFORMULA int NOT NULL DEFAULT 1 REFERENCES CORE.EVENTHANDLER,
    USEMINFEEAMOUNT boolean NOT NULL DEFAULT false,
    MINFEEAMOUNT numeric(14,2) DEFAULT 0,
    USEMAXFEEAMOUNT boolean NOT NULL DEFAULT false,
    MAXFEEAMOUNT numeric(14,2) DEFAULT 0
);

INSERT INTO RATETABLE.RATECODE (RATECODEKEY, RATECODE, DESCRIPTION, RATECODETYPE) VALUES (1, '', '', NULL);
ALTER SEQUENCE RATETABLE.RATECODE_RATECODEKEY_SEQ RESTART WITH 2;

INSERT INTO CDR.FEETYPE (FEETYPEKEY, FEECODE, FEEDESCRIPTION) VALUES (1, '', '');
ALTER SEQUENCE CDR.FEETYPE_FEETYPEKEY_SEQ RESTART WITH 2;
ALTER SEQUENCE CDR.FEETYPEVERSION_FEETYPEVERSIONKEY_SEQ RESTART WITH 1000;

-- The CDR product families: number (CDRProductFamily), name in monikers, event family, application
-- component (its name is the business object of the fee formula events) and rate code type.
CREATE TEMPORARY TABLE FAMILY (NUM, NAME, EVENTFAMILY, APPLICATION, RATECODETYPE) AS VALUES
    (1, 'Building', 'CDR.Building', 'BuildingApplication', 1),
    (2, 'BusinessLicense', 'CDR.BusinessLicense', 'LicenseApplication', 2),
    (3, 'CodeEnforcement', 'CDR.CodeEnforcement', 'Case', 3),
    (4, 'Planning', 'CDR.Planning', 'PlanningApplication', 4),
    (5, 'Project', 'CDR.Project', 'ProjectApplication', 5),
    (6, 'TradeLicense', 'CDR.TradeLicense', 'TradeLicense', 6),
    (7, 'Use', 'CDR.Use', 'UseApplication', 7);

-- Sample rate codes, two a product.
INSERT INTO RATETABLE.RATECODE (RATECODE, DESCRIPTION, RATECODETYPE)
SELECT UPPER(LEFT(F.NAME, 3)) || R.SUFFIX, R.DESCRIPTION, F.RATECODETYPE
FROM FAMILY F, (VALUES ('-VAL', 'Valuation rates'), ('-SQFT', 'Square footage rates')) AS R (SUFFIX, DESCRIPTION)
ORDER BY F.NUM, R.SUFFIX DESC;

-- The events fee formulas are written for, with one sample formula each.
INSERT INTO CORE.WELRIRIXEVENT (PRODUCTFAMILYNAME, BUSINESSOBJECTNAME, NAME)
SELECT F.EVENTFAMILY, F.APPLICATION, E.NAME
FROM FAMILY F,
     (VALUES ('CalcValue'), ('CalcQuantity'), ('InspectionAtCostFeeValue'), ('ReviewAtCostFeeValue'),
             ('InspectionAtCostFeeQty'), ('ReviewAtCostFeeQty'), ('FeeValueCalcRateTable'), ('MinimumBalance')) AS E (NAME)
ORDER BY F.NUM, E.NAME;

INSERT INTO CORE.EVENTHANDLER (EVENTKEY, HANDLERDISPLAYNAME, METHODNAME, FORMULA)
SELECT EV.EVENTKEY, H.NAME, H.METHOD, H.FORMULA
FROM CORE.WELRIRIXEVENT EV
JOIN FAMILY F ON F.EVENTFAMILY = EV.PRODUCTFAMILYNAME AND F.APPLICATION = EV.BUSINESSOBJECTNAME
JOIN (VALUES ('CalcValue', 'Valuation Fee', 'ValuationFee', 'return Valuation * 0.01m;'),
             ('CalcQuantity', 'Square Footage', 'SquareFootage', 'return SquareFeet;'),
             ('InspectionAtCostFeeValue', 'Inspector Hourly Rate', 'InspectorHourlyRate', 'return 85m;'),
             ('ReviewAtCostFeeValue', 'Reviewer Hourly Rate', 'ReviewerHourlyRate', 'return 95m;'),
             ('InspectionAtCostFeeQty', 'Inspection Hours', 'InspectionHours', 'return InspectionHours;'),
             ('ReviewAtCostFeeQty', 'Review Hours', 'ReviewHours', 'return ReviewHours;'),
             ('FeeValueCalcRateTable', 'Rate By Valuation', 'RateByValuation', 'return Rate(Valuation);'),
             ('MinimumBalance', 'Ten Percent Of Deposit', 'TenPercentOfDeposit', 'return Deposit * 0.1m;'))
     AS H (EVENT, NAME, METHOD, FORMULA) ON H.EVENT = EV.NAME
ORDER BY EV.EVENTKEY;

-- Sample fee types: one of each class (two at-cost ones) for every family, each with one version
-- in force from 2020-01-01. Additional deposit and at-cost fees draw on the family's initial deposit.
CREATE TEMPORARY TABLE SAMPLEFEE (CODE, DESCRIPTION, FEECLASS, ATCOSTUSEDFOR, AMOUNT, QUANTITY) AS VALUES
    ('ID01', 'Initial Deposit', 3, 0, 500.00, 1),
    ('STD01', 'Permit Fee', 4, 0, 150.00, 1),
    ('AD01', 'Additional Deposit', 1, 0, 250.00, 1),
    ('ACI01', 'Inspection At Cost', 2, 1, 85.00, 0),
    ('ACR01', 'Review At Cost', 2, 2, 95.00, 0);

INSERT INTO CDR.FEETYPE (FEECODE, FEEDESCRIPTION, CDRPRODUCTFAMILY, FEECLASS, ATCOSTUSEDFOR, PAYORDER, EFFECTIVEDATE)
SELECT S.CODE, S.DESCRIPTION, F.NUM, S.FEECLASS, S.ATCOSTUSEDFOR, 1, DATE '2020-01-01'
FROM FAMILY F, SAMPLEFEE S
ORDER BY F.NUM, S.FEECLASS DESC, S.CODE;

UPDATE CDR.FEETYPE FT SET INITIALDEPOSITFEE = ID.FEETYPEKEY
FROM CDR.FEETYPE ID
WHERE ID.FEECODE = 'ID01' AND ID.CDRPRODUCTFAMILY = FT.CDRPRODUCTFAMILY AND FT.FEECLASS IN (1, 2);

INSERT INTO CDR.FEETYPEVERSION (FEETYPEKEY, EFFECTIVEDATE, AMOUNT, QUANTITY)
SELECT FT.FEETYPEKEY, DATE '2020-01-01', S.AMOUNT, S.QUANTITY
FROM CDR.FEETYPE FT JOIN SAMPLEFEE S ON S.CODE = FT.FEECODE
ORDER BY FT.FEETYPEKEY;

DROP TABLE SAMPLEFEE;
DROP TABLE FAMILY;

-- METADATA rows of these tables.
INSERT INTO METADATA.PRODUCTFAMILY (NAME, OWNER, SCHEMANAME) VALUES ('RateTable', 'WELRIRIX', 'RATETABLE');

INSERT INTO METADATA.DBTABLE (PRODFAMILYKEY, COMMONID, NAME)
SELECT PF.PRODFAMILYKEY, T.COMMONID, T.NAME
FROM METADATA.PRODUCTFAMILY PF
JOIN (VALUES ('RateTable', 'RateCode', 'RATECODE'),
             ('CDR', 'FeeType', 'FEETYPE'),
             ('CDR', 'FeeTypeVersion', 'FEETYPEVERSION')) AS T (FAMILY, COMMONID, NAME) ON T.FAMILY = PF.NAME;

INSERT INTO METADATA.DBCOLUMN (TABLEKEY, COMMONID, NAME, DATATYPE, ISPRIMARYKEY)
SELECT TBL.TABLEKEY, C.COMMONID, C.NAME, C.DATATYPE, C.ISPRIMARYKEY
FROM METADATA.PRODUCTFAMILY PF
JOIN METADATA.DBTABLE TBL ON TBL.PRODFAMILYKEY = PF.PRODFAMILYKEY
JOIN (VALUES
    ('RateTable', 'RateCode', 'RateCodeKey', 'RATECODEKEY', 'int', true),
    ('RateTable', 'RateCode', 'RateCode', 'RATECODE', 'string', false),
    ('RateTable', 'RateCode', 'Description', 'DESCRIPTION', 'string', false),
    ('RateTable', 'RateCode', 'RateCodeType', 'RATECODETYPE', 'int', false),
    ('CDR', 'FeeType', 'FeeTypeKey', 'FEETYPEKEY', 'int', true),
    ('CDR', 'FeeType', 'FeeCode', 'FEECODE', 'string', false),
    ('CDR', 'FeeType', 'FeeDescription', 'FEEDESCRIPTION', 'string', false),
    ('CDR', 'FeeType', 'CDRProductFamily', 'CDRPRODUCTFAMILY', 'int', false),
    ('CDR', 'FeeType', 'FeeClass', 'FEECLASS', 'int', false),
    ('CDR', 'FeeType', 'AtCostUsedFor', 'ATCOSTUSEDFOR', 'int', false),
    ('CDR', 'FeeType', 'PaymentMethodFlag', 'PAYMENTMETHODFLAG', 'int', false),
    ('CDR', 'FeeType', 'PayOrder', 'PAYORDER', 'int', false),
    ('CDR', 'FeeType', 'UseInJobEstimation', 'USEINJOBESTIMATION', 'bool', false),
    ('CDR', 'FeeType', 'InitialDepositFee', 'INITIALDEPOSITFEE', 'int', false),
    ('CDR', 'FeeType', 'EffectiveDate', 'EFFECTIVEDATE', 'date', false),
    ('CDR', 'FeeType', 'ExpireDate', 'EXPIREDATE', 'date', false),
    ('CDR', 'FeeType', 'VersionDateMoniker', 'VERSIONDATEMONIKER', 'string', false),
    ('CDR', 'FeeType', 'VersionDateBind', 'VERSIONDATEBIND', 'string', false),
    ('CDR', 'FeeTypeVersion', 'FeeTypeVersionKey', 'FEETYPEVERSIONKEY', 'int', true),
    ('CDR', 'FeeTypeVersion', 'FeeType', 'FEETYPEKEY', 'int', false),
    ('CDR', 'FeeTypeVersion', 'EffectiveDate', 'EFFECTIVEDATE', 'date', false),
    ('CDR', 'FeeTypeVersion', 'ValueCalculationType', 'VALUECALCTYPE', 'int', false),
    ('CDR', 'FeeTypeVersion', 'Amount', 'AMOUNT', 'decimal', false),
    ('CDR', 'FeeTypeVersion', 'ValueFormula', 'VALUEFORMULA', 'int', false),
    ('CDR', 'FeeTypeVersion', 'ValueRateCode', 'VALUERATECODE', 'int', false),
    ('CDR', 'FeeTypeVersion', 'ValueRateTableFormula', 'VALUERATETABLEFORMULA', 'int', false),
    ('CDR', 'FeeTypeVersion', 'QuantityCalculationType', 'QUANTITYCALCTYPE', 'int', false),
    ('CDR', 'FeeTypeVersion', 'Quantity', 'QUANTITY', 'decimal', false),
    ('CDR', 'FeeTypeVersion', 'QuantityFormula', 'QUANTITYFORMULA', 'int', false),
    ('CDR', 'FeeTypeVersion', 'MinimumBalanceCalculationType', 'MINBALANCECALCTYPE', 'int', false),
    ('CDR', 'FeeTypeVersion', 'MinimumBalance', 'MINIMUMBALANCE', 'decimal', false),
    ('CDR', 'FeeTypeVersion', 'MinimumBalanceFormula', 'MINBALANCEFORMULA', 'int', false),
    ('CDR', 'FeeTypeVersion', 'UseMinimumFeeAmount', 'USEMINFEEAMOUNT', 'bool', false),
    ('CDR', 'FeeTypeVersion', 'MinimumFeeAmount', 'MINFEEAMOUNT', 'decimal', false),
    ('CDR', 'FeeTypeVersion', 'UseMaximumFeeAmount', 'USEMAXFEEAMOUNT', 'bool', false),
    ('CDR', 'FeeTypeVersion', 'MaximumFeeAmount', 'MAXFEEAMOUNT', 'decimal', false)
) AS C (FAMILY, TBL, COMMONID, NAME, DATATYPE, ISPRIMARYKEY) ON C.FAMILY = PF.NAME AND C.TBL = TBL.COMMONID;

-- Foreign keys: constraint name, family, table and column referring, family, table and column referred to.
CREATE TEMPORARY TABLE FK (NAME, FAMILY, TBL, COL, REFFAMILY, REFTBL, REFCOL) AS VALUES
    ('FK_FEETYPE_INITIALDEPOSITFEE', 'CDR', 'FeeType', 'InitialDepositFee', 'CDR', 'FeeType', 'FeeTypeKey'),
    ('FK_FEETYPEVERSION_FEETYPE', 'CDR', 'FeeTypeVersion', 'FeeType', 'CDR', 'FeeType', 'FeeTypeKey'),
    ('FK_FEETYPEVERSION_VALUEFORMULA', 'CDR', 'FeeTypeVersion', 'ValueFormula', 'Core', 'EventHandler', 'HandlerKey'),
    ('FK_FEETYPEVERSION_VALUERATECODE', 'CDR', 'FeeTypeVersion', 'ValueRateCode', 'RateTable', 'RateCode', 'RateCodeKey'),
    ('FK_FEETYPEVERSION_RATETABLEFORMULA', 'CDR', 'FeeTypeVersion', 'ValueRateTableFormula', 'Core', 'EventHandler', 'HandlerKey'),
    ('FK_FEETYPEVERSION_QUANTITYFORMULA', 'CDR', 'FeeTypeVersion', 'QuantityFormula', 'Core', 'EventHandler', 'HandlerKey'),
    ('FK_FEETYPEVERSION_MINBALANCEFORMULA', 'CDR', 'FeeTypeVersion', 'MinimumBalanceFormula', 'Core', 'EventHandler', 'HandlerKey');

INSERT INTO METADATA.DBCONSTRAINT (NAME, TYPE, CARDINALITYCHILD) SELECT NAME, 'F', 0 FROM FK;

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
