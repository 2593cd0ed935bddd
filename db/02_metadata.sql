-- METADATA rows: which table and columns each component uses, and the references between them.
-- A reference column's COMMONID is the step name in paths (BillTypeLineItemSetup.BillType.BillType).

INSERT INTO METADATA.PRODUCTFAMILY (NAME, OWNER, SCHEMANAME) VALUES ('Billing', 'WELRIRIX', 'BILLING');

INSERT INTO METADATA.DBTABLE (PRODFAMILYKEY, COMMONID, NAME)
SELECT PF.PRODFAMILYKEY, T.COMMONID, T.NAME
FROM METADATA.PRODUCTFAMILY PF,
     (VALUES ('BillType', 'BILLTYPE'),
             ('LineItemSetup', 'LINEITEMSETUP'),
             ('BillTypeLineItemSetup', 'BILLTYPELINEITEMSETUP')) AS T (COMMONID, NAME)
WHERE PF.NAME = 'Billing';

INSERT INTO METADATA.DBCOLUMN (TABLEKEY, COMMONID, NAME, DATATYPE, ISPRIMARYKEY)
SELECT TBL.TABLEKEY, C.COMMONID, C.NAME, C.DATATYPE, C.ISPRIMARYKEY
FROM METADATA.PRODUCTFAMILY PF
JOIN METADATA.DBTABLE TBL ON TBL.PRODFAMILYKEY = PF.PRODFAMILYKEY
JOIN (VALUES
    ('BillType', 'BillTypeKey', 'BILLTYPEKEY', 'int', true),
    ('BillType', 'BillType', 'BILLTYPE', 'string', false),
    ('BillType', 'Description', 'DESCRIPTION', 'string', false),
    ('BillType', 'EffectiveDate', 'EFFECTIVEDATE', 'date', false),
    ('BillType', 'ExpireDate', 'EXPIREDATE', 'date', false),
    ('BillType', 'BillingFamily', 'BILLINGFAMILY', 'int', false),
    ('BillType', 'PaymentApplicationRule', 'PAYMENTAPPLICATIONRULE', 'int', false),
    ('BillType', 'ReadingsTracked', 'READINGSTRACKED', 'int', false),
    ('BillType', 'PaymentOrder', 'PAYMENTORDER', 'int', false),
    ('LineItemSetup', 'LineItemSetupKey', 'LINEITEMSETUPKEY', 'int', true),
    ('LineItemSetup', 'Code', 'CODE', 'string', false),
    ('LineItemSetup', 'EffectiveDate', 'EFFECTIVEDATE', 'date', false),
    ('LineItemSetup', 'ExpireDate', 'EXPIREDATE', 'date', false),
    ('LineItemSetup', 'PrintText', 'PRINTTEXT', 'string', false),
    ('LineItemSetup', 'Description', 'DESCRIPTION', 'string', false),
    ('LineItemSetup', 'BillingFamily', 'BILLINGFAMILY', 'int', false),
    ('LineItemSetup', 'TypeIndicator', 'TYPEINDICATOR', 'int', false),
    ('LineItemSetup', 'IsDelinquencyExempt', 'ISDELINQUENCYEXEMPT', 'bool', false),
    ('BillTypeLineItemSetup', 'BillTypeLineItemSetupKey', 'BILLTYPELINEITEMSETUPKEY', 'int', true),
    ('BillTypeLineItemSetup', 'BillType', 'BILLTYPEKEY', 'int', false),
    ('BillTypeLineItemSetup', 'LineItemSetup', 'LINEITEMSETUPKEY', 'int', false)
) AS C (TBL, COMMONID, NAME, DATATYPE, ISPRIMARYKEY) ON C.TBL = TBL.COMMONID
WHERE PF.NAME = 'Billing';

-- Foreign keys: constraint name, family, table and column referring, family, table and column referred to.
CREATE TEMPORARY TABLE FK (NAME, FAMILY, TBL, COL, REFFAMILY, REFTBL, REFCOL) AS VALUES
    ('FK_BTLIS_BILLTYPE', 'Billing', 'BillTypeLineItemSetup', 'BillType', 'Billing', 'BillType', 'BillTypeKey'),
    ('FK_BTLIS_LINEITEMSETUP', 'Billing', 'BillTypeLineItemSetup', 'LineItemSetup', 'Billing', 'LineItemSetup', 'LineItemSetupKey');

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
