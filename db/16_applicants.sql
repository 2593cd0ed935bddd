-- Applicants of building applications: which one is the primary applicant and which holds the
-- account; a building application type's responsible-account-holder setting and account type
-- (read behind the "CDR Billing" licence).

ALTER TABLE CDR_BUILDING.APPLICANT ADD COLUMN ISPRIMARY boolean NOT NULL DEFAULT false,
    ADD COLUMN ISRESPACCOUNTHOLDER boolean NOT NULL DEFAULT false;
ALTER TABLE CDR_BUILDING.BLDGAPPLTYPE ADD COLUMN RESPACCOUNTHOLDER int NOT NULL DEFAULT 0,
    ADD COLUMN ACCOUNTTYPE int NOT NULL DEFAULT 0;

INSERT INTO METADATA.DBCOLUMN (TABLEKEY, COMMONID, NAME, DATATYPE, ISPRIMARYKEY)
SELECT TBL.TABLEKEY, C.COMMONID, C.NAME, C.DATATYPE, false
FROM (VALUES ('Applicant', 'IsPrimary', 'ISPRIMARY', 'bool'),
             ('Applicant', 'IsRespAccountHolder', 'ISRESPACCOUNTHOLDER', 'bool'),
             ('BldgApplType', 'RespAccountHolder', 'RESPACCOUNTHOLDER', 'int'),
             ('BldgApplType', 'AccountType', 'ACCOUNTTYPE', 'int')) AS C (TBL, COMMONID, NAME, DATATYPE)
JOIN METADATA.PRODUCTFAMILY PF ON PF.NAME = 'Building'
JOIN METADATA.DBTABLE TBL ON TBL.PRODFAMILYKEY = PF.PRODFAMILYKEY AND TBL.COMMONID = C.TBL;

