-- Plan tracking: contacts and employees (RESOURCES), each plan-copy family's application numbers
-- and statuses, reviews, review types and applicants, and in CDR the common application, plan
-- locations and copy types, plan copies, their assignments to reviews and their log.
-- Key 1 stands for "none" where the code treats keys of 1 and less as none: common application
-- 1, application 1 of each family, review 1 of each family, assignment 1 and log row 1 are placeholders; contacts and plan
-- copies have no row 1 (their serials start at 2). Sample rows are in 08_plancopy_data.sql.

CREATE SCHEMA RESOURCES;

CREATE TABLE RESOURCES.IDENTITY (
    IDENTITYKEY serial PRIMARY KEY,
    FIRSTNAME varchar(50),
    MIDDLENAME varchar(50),
    LASTNAME varchar(50),
    FULLNAME varchar(160)                        -- "First Middle Last"
);

CREATE TABLE RESOURCES.CONTACT (
    CONTACTKEY serial PRIMARY KEY,
    IDENTITYKEY int REFERENCES RESOURCES.IDENTITY,
    EMAIL varchar(100),
    PHONE varchar(30)
);
ALTER SEQUENCE RESOURCES.CONTACT_CONTACTKEY_SEQ RESTART WITH 2;

CREATE TABLE RESOURCES.EMPLOYEE (
    EMPLOYEEKEY serial PRIMARY KEY,
    EMPLOYEEID varchar(20) NOT NULL UNIQUE,      -- what reviews and plan copies refer to
    IDENTITYKEY int REFERENCES RESOURCES.IDENTITY,
    ISINSPECTOR boolean NOT NULL DEFAULT false
);

-- Each family: application number and status, status codes, review types, reviews (review 1 is
-- none) and applicants.
CREATE TABLE CDR_BUILDING.APPLSTATUS (APPLSTATUSKEY serial PRIMARY KEY, CODE varchar(20) NOT NULL UNIQUE, DESCRIPTION varchar(100));
ALTER TABLE CDR_BUILDING.BUILDINGAPPLICATION ADD COLUMN APPLICATIONNUMBER varchar(30) UNIQUE,
    ADD COLUMN APPLSTATUSKEY int REFERENCES CDR_BUILDING.APPLSTATUS;
CREATE TABLE CDR_BUILDING.REVIEWTYPE (REVIEWTYPEKEY serial PRIMARY KEY, CODE varchar(20) NOT NULL UNIQUE, DESCRIPTION varchar(100));
CREATE TABLE CDR_BUILDING.REVIEW (
    REVIEWKEY serial PRIMARY KEY,
    BUILDINGAPPLICATIONKEY int REFERENCES CDR_BUILDING.BUILDINGAPPLICATION,
    REVIEWTYPEKEY int REFERENCES CDR_BUILDING.REVIEWTYPE,
    ASSIGNEDTO varchar(20) REFERENCES RESOURCES.EMPLOYEE (EMPLOYEEID),
    DUEDATE date
);
CREATE TABLE CDR_BUILDING.APPLICANT (
    APPLICANTKEY serial PRIMARY KEY,
    BUILDINGAPPLICATIONKEY int NOT NULL REFERENCES CDR_BUILDING.BUILDINGAPPLICATION,
    CONTACTKEY int NOT NULL REFERENCES RESOURCES.CONTACT
);

CREATE TABLE CDR_PLANNING.APPLSTATUS (APPLSTATUSKEY serial PRIMARY KEY, CODE varchar(20) NOT NULL UNIQUE, DESCRIPTION varchar(100));
ALTER TABLE CDR_PLANNING.PLANNINGAPPLICATION ADD COLUMN APPLICATIONNUMBER varchar(30) UNIQUE,
    ADD COLUMN APPLSTATUSKEY int REFERENCES CDR_PLANNING.APPLSTATUS;
CREATE TABLE CDR_PLANNING.REVIEWTYPE (REVIEWTYPEKEY serial PRIMARY KEY, CODE varchar(20) NOT NULL UNIQUE, DESCRIPTION varchar(100));
CREATE TABLE CDR_PLANNING.REVIEW (
    REVIEWKEY serial PRIMARY KEY,
    PLANNINGAPPLICATIONKEY int REFERENCES CDR_PLANNING.PLANNINGAPPLICATION,
    REVIEWTYPEKEY int REFERENCES CDR_PLANNING.REVIEWTYPE,
    ASSIGNEDTO varchar(20) REFERENCES RESOURCES.EMPLOYEE (EMPLOYEEID),
    DUEDATE date
);
CREATE TABLE CDR_PLANNING.APPLICANT (
    APPLICANTKEY serial PRIMARY KEY,
    PLANNINGAPPLICATIONKEY int NOT NULL REFERENCES CDR_PLANNING.PLANNINGAPPLICATION,
    CONTACTKEY int NOT NULL REFERENCES RESOURCES.CONTACT
);

CREATE TABLE CDR_PROJECT.APPLSTATUS (APPLSTATUSKEY serial PRIMARY KEY, CODE varchar(20) NOT NULL UNIQUE, DESCRIPTION varchar(100));
ALTER TABLE CDR_PROJECT.PROJECTAPPLICATION ADD COLUMN APPLICATIONNUMBER varchar(30) UNIQUE,
    ADD COLUMN APPLSTATUSKEY int REFERENCES CDR_PROJECT.APPLSTATUS;
CREATE TABLE CDR_PROJECT.REVIEWTYPE (REVIEWTYPEKEY serial PRIMARY KEY, CODE varchar(20) NOT NULL UNIQUE, DESCRIPTION varchar(100));
CREATE TABLE CDR_PROJECT.REVIEW (
    REVIEWKEY serial PRIMARY KEY,
    PROJECTAPPLICATIONKEY int REFERENCES CDR_PROJECT.PROJECTAPPLICATION,
    REVIEWTYPEKEY int REFERENCES CDR_PROJECT.REVIEWTYPE,
    ASSIGNEDTO varchar(20) REFERENCES RESOURCES.EMPLOYEE (EMPLOYEEID),
    DUEDATE date
);
CREATE TABLE CDR_PROJECT.APPLICANT (
    APPLICANTKEY serial PRIMARY KEY,
    PROJECTAPPLICATIONKEY int NOT NULL REFERENCES CDR_PROJECT.PROJECTAPPLICATION,
    CONTACTKEY int NOT NULL REFERENCES RESOURCES.CONTACT
);

CREATE TABLE CDR_USE.APPLSTATUS (APPLSTATUSKEY serial PRIMARY KEY, CODE varchar(20) NOT NULL UNIQUE, DESCRIPTION varchar(100));
ALTER TABLE CDR_USE.USEAPPLICATION ADD COLUMN APPLICATIONNUMBER varchar(30) UNIQUE,
    ADD COLUMN APPLSTATUSKEY int REFERENCES CDR_USE.APPLSTATUS;
CREATE TABLE CDR_USE.REVIEWTYPE (REVIEWTYPEKEY serial PRIMARY KEY, CODE varchar(20) NOT NULL UNIQUE, DESCRIPTION varchar(100));
CREATE TABLE CDR_USE.REVIEW (
    REVIEWKEY serial PRIMARY KEY,
    USEAPPLICATIONKEY int REFERENCES CDR_USE.USEAPPLICATION,
    REVIEWTYPEKEY int REFERENCES CDR_USE.REVIEWTYPE,
    ASSIGNEDTO varchar(20) REFERENCES RESOURCES.EMPLOYEE (EMPLOYEEID),
    DUEDATE date
);
CREATE TABLE CDR_USE.APPLICANT (
    APPLICANTKEY serial PRIMARY KEY,
    USEAPPLICATIONKEY int NOT NULL REFERENCES CDR_USE.USEAPPLICATION,
    CONTACTKEY int NOT NULL REFERENCES RESOURCES.CONTACT
);

INSERT INTO CDR_BUILDING.REVIEW (REVIEWKEY) VALUES (1);
INSERT INTO CDR_PLANNING.REVIEW (REVIEWKEY) VALUES (1);
INSERT INTO CDR_PROJECT.REVIEW (REVIEWKEY) VALUES (1);
INSERT INTO CDR_USE.REVIEW (REVIEWKEY) VALUES (1);
ALTER SEQUENCE CDR_BUILDING.REVIEW_REVIEWKEY_SEQ RESTART WITH 2;
ALTER SEQUENCE CDR_PLANNING.REVIEW_REVIEWKEY_SEQ RESTART WITH 2;
ALTER SEQUENCE CDR_PROJECT.REVIEW_REVIEWKEY_SEQ RESTART WITH 2;
ALTER SEQUENCE CDR_USE.REVIEW_REVIEWKEY_SEQ RESTART WITH 2;
INSERT INTO CDR_BUILDING.BUILDINGAPPLICATION DEFAULT VALUES;
INSERT INTO CDR_BUSINESSLICENSE.LICENSEAPPLICATION DEFAULT VALUES;
INSERT INTO CDR_CODEENFORCEMENT.CECASE DEFAULT VALUES;
INSERT INTO CDR_PLANNING.PLANNINGAPPLICATION DEFAULT VALUES;
INSERT INTO CDR_PROJECT.PROJECTAPPLICATION DEFAULT VALUES;
INSERT INTO CDR_TRADELICENSE.TRADELICENSE DEFAULT VALUES;
INSERT INTO CDR_USE.USEAPPLICATION DEFAULT VALUES;

-- The common application: one row a family application (family number as CDRProductFamily).
CREATE TABLE CDR.APPLICATION (
    APPLICATIONKEY serial PRIMARY KEY,
    CDRPRODUCTFAMILY int NOT NULL DEFAULT 0,
    CDRPRODUCTFAMILYAPPLICATIONKEY int NOT NULL DEFAULT 0,
    UNIQUE (CDRPRODUCTFAMILY, CDRPRODUCTFAMILYAPPLICATIONKEY)
);
INSERT INTO CDR.APPLICATION (APPLICATIONKEY) VALUES (1);
ALTER SEQUENCE CDR.APPLICATION_APPLICATIONKEY_SEQ RESTART WITH 2;

CREATE TABLE CDR.PLANLOCATION (
    PLANLOCATIONKEY serial PRIMARY KEY,
    CODE varchar(20) NOT NULL UNIQUE,
    DESCRIPTION varchar(100),
    ISSINGLEPLAN varchar(1) NOT NULL DEFAULT 'N' CHECK (ISSINGLEPLAN IN ('Y', 'N'))  -- Y: one copy at most
);

CREATE TABLE CDR.PLANCOPYTYPE (PLANCOPYTYPEKEY serial PRIMARY KEY, CODE varchar(20) NOT NULL UNIQUE, DESCRIPTION varchar(100));

CREATE TABLE CDR.COMMONPLANCOPY (
    COMMONPLANCOPYKEY serial PRIMARY KEY,
    COPYNUMBER int NOT NULL,                     -- 1, 2, … within the application
    COPYID varchar(50),
    VERSION varchar(20),
    PLANCOPYTYPEKEY int REFERENCES CDR.PLANCOPYTYPE,
    COPYSTATUS varchar(20) NOT NULL DEFAULT 'CheckedIn' CHECK (COPYSTATUS IN ('CheckedIn', 'Applicant', 'Outsource', 'Reviewer')),
    COPYSTATUSDTTM timestamp,
    CURRENTLOC int REFERENCES CDR.PLANLOCATION,  -- NULL: no location
    CURRENTLOCDTTM timestamp,
    CONTACTKEY int REFERENCES RESOURCES.CONTACT, -- the holder: applicant, reviewer or outsource
    REVIEWER varchar(20) REFERENCES RESOURCES.EMPLOYEE (EMPLOYEEID),
    OUTSOURCE varchar(100)
);

CREATE TABLE CDR.PLANCOPY (
    PLANCOPYKEY serial PRIMARY KEY,
    APPLICATIONKEY int NOT NULL REFERENCES CDR.APPLICATION,
    COMMONPLANCOPYKEY int NOT NULL UNIQUE REFERENCES CDR.COMMONPLANCOPY
);
ALTER SEQUENCE CDR.PLANCOPY_PLANCOPYKEY_SEQ RESTART WITH 2;

CREATE TABLE CDR.PLANCOPYREVIEW (
    PLANCOPYREVIEWKEY serial PRIMARY KEY,
    PLANCOPYKEY int REFERENCES CDR.PLANCOPY,
    BLDGREVIEWKEY int NOT NULL DEFAULT 1 REFERENCES CDR_BUILDING.REVIEW,
    PLANREVIEWKEY int NOT NULL DEFAULT 1 REFERENCES CDR_PLANNING.REVIEW,
    PROJREVIEWKEY int NOT NULL DEFAULT 1 REFERENCES CDR_PROJECT.REVIEW,
    USEREVIEWKEY int NOT NULL DEFAULT 1 REFERENCES CDR_USE.REVIEW
);
INSERT INTO CDR.PLANCOPYREVIEW (PLANCOPYREVIEWKEY) VALUES (1);
ALTER SEQUENCE CDR.PLANCOPYREVIEW_PLANCOPYREVIEWKEY_SEQ RESTART WITH 2;

CREATE TABLE CDR.PLANCOPYLOG (
    PLANCOPYLOGKEY serial PRIMARY KEY,
    COMMONPLANCOPYKEY int REFERENCES CDR.COMMONPLANCOPY,
    APPLICATIONKEY int REFERENCES CDR.APPLICATION,
    LOGSTATUS varchar(10) NOT NULL DEFAULT 'None' CHECK (LOGSTATUS IN ('None', 'In', 'Out', 'Change')),
    CHECKOUTTYPE varchar(10) NOT NULL DEFAULT 'None' CHECK (CHECKOUTTYPE IN ('None', 'Applicant', 'Outsource', 'Reviewer')),
    LOGDTTM timestamp,
    CONTACTKEY int REFERENCES RESOURCES.CONTACT,
    REVIEWER varchar(20) REFERENCES RESOURCES.EMPLOYEE (EMPLOYEEID),
    OUTSOURCE varchar(100),
    LOCATIONKEY int REFERENCES CDR.PLANLOCATION,
    COMMENTS varchar(255),
    LOGGEDBY varchar(50)
);
INSERT INTO CDR.PLANCOPYLOG (PLANCOPYLOGKEY) VALUES (1);
ALTER SEQUENCE CDR.PLANCOPYLOG_PLANCOPYLOGKEY_SEQ RESTART WITH 2;

-- METADATA rows of these tables.
INSERT INTO METADATA.PRODUCTFAMILY (NAME, OWNER, SCHEMANAME) VALUES ('Resources', 'WELRIRIX', 'RESOURCES');

INSERT INTO METADATA.DBTABLE (PRODFAMILYKEY, COMMONID, NAME)
SELECT PF.PRODFAMILYKEY, T.COMMONID, T.NAME
FROM METADATA.PRODUCTFAMILY PF
JOIN (VALUES
    ('Resources', 'Identity', 'IDENTITY'),
    ('Resources', 'Contact', 'CONTACT'),
    ('Resources', 'Employee', 'EMPLOYEE'),
    ('Building', 'ApplicationStatus', 'APPLSTATUS'),
    ('Building', 'ReviewType', 'REVIEWTYPE'),
    ('Building', 'Review', 'REVIEW'),
    ('Building', 'Applicant', 'APPLICANT'),
    ('Planning', 'ApplicationStatus', 'APPLSTATUS'),
    ('Planning', 'ReviewType', 'REVIEWTYPE'),
    ('Planning', 'Review', 'REVIEW'),
    ('Planning', 'Applicant', 'APPLICANT'),
    ('Project', 'ApplicationStatus', 'APPLSTATUS'),
    ('Project', 'ReviewType', 'REVIEWTYPE'),
    ('Project', 'Review', 'REVIEW'),
    ('Project', 'Applicant', 'APPLICANT'),
    ('Use', 'ApplicationStatus', 'APPLSTATUS'),
    ('Use', 'ReviewType', 'REVIEWTYPE'),
    ('Use', 'Review', 'REVIEW'),
    ('Use', 'Applicant', 'APPLICANT'),
    ('CDR', 'Application', 'APPLICATION'),
    ('CDR', 'PlanLocation', 'PLANLOCATION'),
    ('CDR', 'PlanCopyType', 'PLANCOPYTYPE'),
    ('CDR', 'CommonPlanCopy', 'COMMONPLANCOPY'),
    ('CDR', 'PlanCopy', 'PLANCOPY'),
    ('CDR', 'PlanCopyReview', 'PLANCOPYREVIEW'),
    ('CDR', 'PlanCopyLog', 'PLANCOPYLOG')
) AS T (FAMILY, COMMONID, NAME) ON T.FAMILY = PF.NAME;

-- Columns. The family tables share a shape: {APP} stands for the family's application table
-- (its key column's COMMONID too), {APPKEY} for its key column and {STATUS} for the COMMONID of
-- its status reference.
CREATE TEMPORARY TABLE FAMILYNAMES (FAMILY, APP, APPKEY, STATUS) AS VALUES
    ('Building', 'BuildingApplication', 'BUILDINGAPPLICATIONKEY', 'BuildingApplicationStatus'),
    ('Planning', 'PlanningApplication', 'PLANNINGAPPLICATIONKEY', 'PlanApplicationStatus'),
    ('Project', 'ProjectApplication', 'PROJECTAPPLICATIONKEY', 'ProjectApplicationStatus'),
    ('Use', 'UseApplication', 'USEAPPLICATIONKEY', 'UseApplicationStatus');

CREATE TEMPORARY TABLE COLS (FAMILY, TBL, COMMONID, NAME, DATATYPE, ISPRIMARYKEY) AS
SELECT * FROM (VALUES
    ('Resources', 'Identity', 'IdentityKey', 'IDENTITYKEY', 'int', true),
    ('Resources', 'Identity', 'FirstName', 'FIRSTNAME', 'string', false),
    ('Resources', 'Identity', 'MiddleName', 'MIDDLENAME', 'string', false),
    ('Resources', 'Identity', 'LastName', 'LASTNAME', 'string', false),
    ('Resources', 'Identity', 'FullName', 'FULLNAME', 'string', false),
    ('Resources', 'Contact', 'ContactKey', 'CONTACTKEY', 'int', true),
    ('Resources', 'Contact', 'Identity', 'IDENTITYKEY', 'int', false),
    ('Resources', 'Contact', 'Email', 'EMAIL', 'string', false),
    ('Resources', 'Contact', 'Phone', 'PHONE', 'string', false),
    ('Resources', 'Employee', 'EmployeeKey', 'EMPLOYEEKEY', 'int', true),
    ('Resources', 'Employee', 'EmployeeID', 'EMPLOYEEID', 'string', false),
    ('Resources', 'Employee', 'Identity', 'IDENTITYKEY', 'int', false),
    ('Resources', 'Employee', 'IsInspector', 'ISINSPECTOR', 'bool', false),
    ('CDR', 'Application', 'ApplicationKey', 'APPLICATIONKEY', 'int', true),
    ('CDR', 'Application', 'CDRProductFamily', 'CDRPRODUCTFAMILY', 'int', false),
    ('CDR', 'Application', 'CDRProductFamilyApplicationKey', 'CDRPRODUCTFAMILYAPPLICATIONKEY', 'int', false),
    ('CDR', 'PlanLocation', 'PlanLocationKey', 'PLANLOCATIONKEY', 'int', true),
    ('CDR', 'PlanLocation', 'Code', 'CODE', 'string', false),
    ('CDR', 'PlanLocation', 'Description', 'DESCRIPTION', 'string', false),
    ('CDR', 'PlanLocation', 'IsSinglePlan', 'ISSINGLEPLAN', 'string', false),
    ('CDR', 'PlanCopyType', 'PlanCopyTypeKey', 'PLANCOPYTYPEKEY', 'int', true),
    ('CDR', 'PlanCopyType', 'Code', 'CODE', 'string', false),
    ('CDR', 'PlanCopyType', 'Description', 'DESCRIPTION', 'string', false),
    ('CDR', 'CommonPlanCopy', 'CommonPlanCopyKey', 'COMMONPLANCOPYKEY', 'int', true),
    ('CDR', 'CommonPlanCopy', 'CopyNumber', 'COPYNUMBER', 'int', false),
    ('CDR', 'CommonPlanCopy', 'CopyId', 'COPYID', 'string', false),
    ('CDR', 'CommonPlanCopy', 'Version', 'VERSION', 'string', false),
    ('CDR', 'CommonPlanCopy', 'PlanCopyType', 'PLANCOPYTYPEKEY', 'int', false),
    ('CDR', 'CommonPlanCopy', 'CopyStatus', 'COPYSTATUS', 'string', false),
    ('CDR', 'CommonPlanCopy', 'CopyStatusDateTime', 'COPYSTATUSDTTM', 'datetime', false),
    ('CDR', 'CommonPlanCopy', 'CurrentLocation', 'CURRENTLOC', 'int', false),
    ('CDR', 'CommonPlanCopy', 'CurrentLocationDateTime', 'CURRENTLOCDTTM', 'datetime', false),
    ('CDR', 'CommonPlanCopy', 'Contact', 'CONTACTKEY', 'int', false),
    ('CDR', 'CommonPlanCopy', 'Reviewer', 'REVIEWER', 'string', false),
    ('CDR', 'CommonPlanCopy', 'Outsource', 'OUTSOURCE', 'string', false),
    ('CDR', 'PlanCopy', 'PlanCopyKey', 'PLANCOPYKEY', 'int', true),
    ('CDR', 'PlanCopy', 'Application', 'APPLICATIONKEY', 'int', false),
    ('CDR', 'PlanCopy', 'CommonPlanCopy', 'COMMONPLANCOPYKEY', 'int', false),
    ('CDR', 'PlanCopyReview', 'PlanCopyReviewKey', 'PLANCOPYREVIEWKEY', 'int', true),
    ('CDR', 'PlanCopyReview', 'PlanCopy', 'PLANCOPYKEY', 'int', false),
    ('CDR', 'PlanCopyReview', 'BuildingReview', 'BLDGREVIEWKEY', 'int', false),
    ('CDR', 'PlanCopyReview', 'PlanningReview', 'PLANREVIEWKEY', 'int', false),
    ('CDR', 'PlanCopyReview', 'ProjectReview', 'PROJREVIEWKEY', 'int', false),
    ('CDR', 'PlanCopyReview', 'UseReview', 'USEREVIEWKEY', 'int', false),
    ('CDR', 'PlanCopyLog', 'PlanCopyLogKey', 'PLANCOPYLOGKEY', 'int', true),
    ('CDR', 'PlanCopyLog', 'CommonPlanCopy', 'COMMONPLANCOPYKEY', 'int', false),
    ('CDR', 'PlanCopyLog', 'Application', 'APPLICATIONKEY', 'int', false),
    ('CDR', 'PlanCopyLog', 'Status', 'LOGSTATUS', 'string', false),
    ('CDR', 'PlanCopyLog', 'CheckedInOutToType', 'CHECKOUTTYPE', 'string', false),
    ('CDR', 'PlanCopyLog', 'LogDateTime', 'LOGDTTM', 'datetime', false),
    ('CDR', 'PlanCopyLog', 'Contact', 'CONTACTKEY', 'int', false),
    ('CDR', 'PlanCopyLog', 'Reviewer', 'REVIEWER', 'string', false),
    ('CDR', 'PlanCopyLog', 'Outsource', 'OUTSOURCE', 'string', false),
    ('CDR', 'PlanCopyLog', 'Location', 'LOCATIONKEY', 'int', false),
    ('CDR', 'PlanCopyLog', 'Comments', 'COMMENTS', 'string', false),
    ('CDR', 'PlanCopyLog', 'LoggedBy', 'LOGGEDBY', 'string', false)
) AS C (FAMILY, TBL, COMMONID, NAME, DATATYPE, ISPRIMARYKEY)
UNION ALL
SELECT F.FAMILY, REPLACE(C.TBL, '{APP}', F.APP), REPLACE(REPLACE(C.COMMONID, '{APP}', F.APP), '{STATUS}', F.STATUS),
       REPLACE(C.NAME, '{APPKEY}', F.APPKEY), C.DATATYPE, C.ISPRIMARYKEY
FROM FAMILYNAMES F,
     (VALUES ('ApplicationStatus', 'ApplicationStatusKey', 'APPLSTATUSKEY', 'int', true),
             ('ApplicationStatus', 'Code', 'CODE', 'string', false),
             ('ApplicationStatus', 'Description', 'DESCRIPTION', 'string', false),
             ('ReviewType', 'ReviewTypeKey', 'REVIEWTYPEKEY', 'int', true),
             ('ReviewType', 'Code', 'CODE', 'string', false),
             ('ReviewType', 'Description', 'DESCRIPTION', 'string', false),
             ('Review', 'ReviewKey', 'REVIEWKEY', 'int', true),
             ('Review', '{APP}', '{APPKEY}', 'int', false),
             ('Review', 'ReviewType', 'REVIEWTYPEKEY', 'int', false),
             ('Review', 'AssignedTo', 'ASSIGNEDTO', 'string', false),
             ('Review', 'DueDate', 'DUEDATE', 'date', false),
             ('Applicant', 'ApplicantKey', 'APPLICANTKEY', 'int', true),
             ('Applicant', '{APP}', '{APPKEY}', 'int', false),
             ('Applicant', 'Contact', 'CONTACTKEY', 'int', false),
             ('{APP}', 'ApplicationNumber', 'APPLICATIONNUMBER', 'string', false),
             ('{APP}', '{STATUS}', 'APPLSTATUSKEY', 'int', false)) AS C (TBL, COMMONID, NAME, DATATYPE, ISPRIMARYKEY);

INSERT INTO METADATA.DBCOLUMN (TABLEKEY, COMMONID, NAME, DATATYPE, ISPRIMARYKEY)
SELECT TBL.TABLEKEY, C.COMMONID, C.NAME, C.DATATYPE, C.ISPRIMARYKEY
FROM COLS C
JOIN METADATA.PRODUCTFAMILY PF ON PF.NAME = C.FAMILY
JOIN METADATA.DBTABLE TBL ON TBL.PRODFAMILYKEY = PF.PRODFAMILYKEY AND TBL.COMMONID = C.TBL;

-- Foreign keys: name, cardinality (2: many children, so the version-date moniker popup, which
-- lists only one-to-one links, leaves reviews and applicants out), referring and referred columns.
CREATE TEMPORARY TABLE FK (NAME, CARD, FAMILY, TBL, COL, REFFAMILY, REFTBL, REFCOL) AS
SELECT * FROM (VALUES
    ('FK_CONTACT_IDENTITY', 0, 'Resources', 'Contact', 'Identity', 'Resources', 'Identity', 'IdentityKey'),
    ('FK_EMPLOYEE_IDENTITY', 0, 'Resources', 'Employee', 'Identity', 'Resources', 'Identity', 'IdentityKey'),
    ('FK_COMMONPLANCOPY_TYPE', 0, 'CDR', 'CommonPlanCopy', 'PlanCopyType', 'CDR', 'PlanCopyType', 'PlanCopyTypeKey'),
    ('FK_COMMONPLANCOPY_LOCATION', 0, 'CDR', 'CommonPlanCopy', 'CurrentLocation', 'CDR', 'PlanLocation', 'PlanLocationKey'),
    ('FK_COMMONPLANCOPY_CONTACT', 0, 'CDR', 'CommonPlanCopy', 'Contact', 'Resources', 'Contact', 'ContactKey'),
    ('FK_COMMONPLANCOPY_REVIEWER', 0, 'CDR', 'CommonPlanCopy', 'Reviewer', 'Resources', 'Employee', 'EmployeeID'),
    ('FK_PLANCOPY_APPLICATION', 2, 'CDR', 'PlanCopy', 'Application', 'CDR', 'Application', 'ApplicationKey'),
    ('FK_PLANCOPY_COMMON', 1, 'CDR', 'PlanCopy', 'CommonPlanCopy', 'CDR', 'CommonPlanCopy', 'CommonPlanCopyKey'),
    ('FK_PLANCOPYREVIEW_PLANCOPY', 2, 'CDR', 'PlanCopyReview', 'PlanCopy', 'CDR', 'PlanCopy', 'PlanCopyKey'),
    ('FK_PLANCOPYREVIEW_BUILDING', 2, 'CDR', 'PlanCopyReview', 'BuildingReview', 'Building', 'Review', 'ReviewKey'),
    ('FK_PLANCOPYREVIEW_PLANNING', 2, 'CDR', 'PlanCopyReview', 'PlanningReview', 'Planning', 'Review', 'ReviewKey'),
    ('FK_PLANCOPYREVIEW_PROJECT', 2, 'CDR', 'PlanCopyReview', 'ProjectReview', 'Project', 'Review', 'ReviewKey'),
    ('FK_PLANCOPYREVIEW_USE', 2, 'CDR', 'PlanCopyReview', 'UseReview', 'Use', 'Review', 'ReviewKey'),
    ('FK_PLANCOPYLOG_COMMON', 2, 'CDR', 'PlanCopyLog', 'CommonPlanCopy', 'CDR', 'CommonPlanCopy', 'CommonPlanCopyKey'),
    ('FK_PLANCOPYLOG_APPLICATION', 2, 'CDR', 'PlanCopyLog', 'Application', 'CDR', 'Application', 'ApplicationKey'),
    ('FK_PLANCOPYLOG_CONTACT', 0, 'CDR', 'PlanCopyLog', 'Contact', 'Resources', 'Contact', 'ContactKey'),
    ('FK_PLANCOPYLOG_REVIEWER', 0, 'CDR', 'PlanCopyLog', 'Reviewer', 'Resources', 'Employee', 'EmployeeID'),
    ('FK_PLANCOPYLOG_LOCATION', 0, 'CDR', 'PlanCopyLog', 'Location', 'CDR', 'PlanLocation', 'PlanLocationKey')
) AS K (NAME, CARD, FAMILY, TBL, COL, REFFAMILY, REFTBL, REFCOL)
UNION ALL
SELECT 'FK_' || UPPER(F.FAMILY) || K.SUFFIX, K.CARD, F.FAMILY, REPLACE(K.TBL, '{APP}', F.APP),
       REPLACE(REPLACE(K.COL, '{APP}', F.APP), '{STATUS}', F.STATUS), COALESCE(K.REFFAMILY, F.FAMILY),
       REPLACE(K.REFTBL, '{APP}', F.APP), REPLACE(K.REFCOL, '{APP}', F.APP)
FROM FAMILYNAMES F,
     (VALUES ('_APPL_STATUS', 0, '{APP}', '{STATUS}', NULL, 'ApplicationStatus', 'ApplicationStatusKey'),
             ('_REVIEW_APPL', 2, 'Review', '{APP}', NULL, '{APP}', '{APP}Key'),
             ('_REVIEW_TYPE', 0, 'Review', 'ReviewType', NULL, 'ReviewType', 'ReviewTypeKey'),
             ('_REVIEW_ASSIGNEDTO', 0, 'Review', 'AssignedTo', 'Resources', 'Employee', 'EmployeeID'),
             ('_APPLICANT_APPL', 2, 'Applicant', '{APP}', NULL, '{APP}', '{APP}Key'),
             ('_APPLICANT_CONTACT', 0, 'Applicant', 'Contact', 'Resources', 'Contact', 'ContactKey'))
     AS K (SUFFIX, CARD, TBL, COL, REFFAMILY, REFTBL, REFCOL);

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
DROP TABLE FAMILYNAMES;
