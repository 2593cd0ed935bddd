-- Project hierarchy and related applications: the detail fields and site keys of every family's
-- application (what the hierarchy panels show), numbers and statuses of cases and licenses,
-- related links between common applications with the capacity the linked record takes
-- (CDR_PLANNING.CAPACITY, offered through PARENTCHILDRELATIONSHIP), and the work orders and
-- service requests of other products that hang below a CDR record. Sample rows: 12_hierarchy_data.sql.

-- Cases and licenses get a number and a status like the other families (07_plancopy.sql).
CREATE TABLE CDR_CODEENFORCEMENT.APPLSTATUS (APPLSTATUSKEY serial PRIMARY KEY, CODE varchar(20) NOT NULL UNIQUE, DESCRIPTION varchar(100));
CREATE TABLE CDR_BUSINESSLICENSE.APPLSTATUS (APPLSTATUSKEY serial PRIMARY KEY, CODE varchar(20) NOT NULL UNIQUE, DESCRIPTION varchar(100));
CREATE TABLE CDR_TRADELICENSE.APPLSTATUS (APPLSTATUSKEY serial PRIMARY KEY, CODE varchar(20) NOT NULL UNIQUE, DESCRIPTION varchar(100));
ALTER TABLE CDR_CODEENFORCEMENT.CECASE ADD COLUMN CASENUMBER varchar(30) UNIQUE,
    ADD COLUMN APPLSTATUSKEY int REFERENCES CDR_CODEENFORCEMENT.APPLSTATUS;
ALTER TABLE CDR_BUSINESSLICENSE.LICENSEAPPLICATION ADD COLUMN LICENSENUMBER varchar(30) UNIQUE,
    ADD COLUMN APPLSTATUSKEY int REFERENCES CDR_BUSINESSLICENSE.APPLSTATUS;
ALTER TABLE CDR_TRADELICENSE.TRADELICENSE ADD COLUMN LICENSENUMBER varchar(30) UNIQUE,
    ADD COLUMN APPLSTATUSKEY int REFERENCES CDR_TRADELICENSE.APPLSTATUS;

-- The detail fields and site keys, the same in each family's application table. An empty site
-- key or a key of 1 is no site; EXPIREDATE empty is no expiry.
CREATE TEMPORARY TABLE FAMILYAPP (FAMILY, APP, TBL) AS VALUES
    ('Building', 'BuildingApplication', 'CDR_BUILDING.BUILDINGAPPLICATION'),
    ('Planning', 'PlanningApplication', 'CDR_PLANNING.PLANNINGAPPLICATION'),
    ('Project', 'ProjectApplication', 'CDR_PROJECT.PROJECTAPPLICATION'),
    ('Use', 'UseApplication', 'CDR_USE.USEAPPLICATION'),
    ('CodeEnforcement', 'Case', 'CDR_CODEENFORCEMENT.CECASE'),
    ('BusinessLicense', 'LicenseApplication', 'CDR_BUSINESSLICENSE.LICENSEAPPLICATION'),
    ('TradeLicense', 'TradeLicense', 'CDR_TRADELICENSE.TRADELICENSE');

DO $$
DECLARE T record;
BEGIN
    FOR T IN SELECT TBL FROM FAMILYAPP LOOP
        EXECUTE 'ALTER TABLE ' || T.TBL ||
            ' ADD COLUMN APPLICATIONNAME varchar(100), ADD COLUMN DESCRIPTION varchar(255),' ||
            ' ADD COLUMN PRIORITY varchar(20), ADD COLUMN MILESTONE varchar(50), ADD COLUMN LOCATION varchar(255),' ||
            ' ADD COLUMN OCCUPANCYTYPE varchar(50), ADD COLUMN WORKTYPE varchar(50), ADD COLUMN CATEGORY varchar(50),' ||
            ' ADD COLUMN EXPIREDATE date, ADD COLUMN ASSETKEY int, ADD COLUMN PARCELKEY int, ADD COLUMN PROPERTYKEY int,' ||
            ' ADD COLUMN ADDRESSKEY int, ADD COLUMN LINEARFROMFEET numeric(12,2), ADD COLUMN LINEARTOFEET numeric(12,2)';
    END LOOP;
END $$;

-- Capacities of a related record and the parent/child relationships that offer them.
CREATE TABLE CDR_PLANNING.CAPACITY (CAPACITYKEY serial PRIMARY KEY, CODE varchar(20) NOT NULL UNIQUE, DESCRIPTION varchar(100));
CREATE TABLE CDR_PLANNING.PARENTCHILDRELATIONSHIP (
    PARENTCHILDRELATIONSHIPKEY serial PRIMARY KEY,
    CAPACITYKEY int NOT NULL UNIQUE REFERENCES CDR_PLANNING.CAPACITY
);

-- A link from the common application APPLICATIONKEY1 to APPLICATIONKEY2 (once, either way round
-- is checked by the editor).
CREATE TABLE CDR.APPLICATIONRELATEDLINK (
    APRELATEDLINKKEY serial PRIMARY KEY,
    APPLICATIONKEY1 int NOT NULL REFERENCES CDR.APPLICATION,
    APPLICATIONKEY2 int NOT NULL REFERENCES CDR.APPLICATION,
    CAPACITYKEY int REFERENCES CDR_PLANNING.CAPACITY,
    COMMENTS text,
    UNIQUE (APPLICATIONKEY1, APPLICATIONKEY2),
    CHECK (APPLICATIONKEY1 <> APPLICATIONKEY2)
);

-- Work orders and service requests raised for a CDR record (its common application).
CREATE SCHEMA WORKMANAGEMENT;
CREATE TABLE WORKMANAGEMENT.WORKORDER (
    WORKORDERKEY serial PRIMARY KEY,
    WORKORDERNUMBER int NOT NULL UNIQUE,
    ACTIVITYCODE varchar(20),
    MILESTONE varchar(50),
    STATUS varchar(20),
    WORKRESULT varchar(100),
    LOCATION varchar(255),
    APPLICATIONKEY int REFERENCES CDR.APPLICATION,
    ADDRESSKEY int,
    ASSETKEY int
);
CREATE SCHEMA CRM;
CREATE TABLE CRM.SERVICEREQUEST (
    SERVICEREQUESTKEY serial PRIMARY KEY,
    SERVICEREQUESTNUMBER int NOT NULL UNIQUE,
    REQUESTTYPE varchar(50),
    REQUESTRESULT varchar(100),
    LOCATION varchar(255),
    APPLICATIONKEY int REFERENCES CDR.APPLICATION,
    PARCELKEY int,
    PROPERTYKEY int,
    ADDRESSKEY int,
    ASSETKEY int
);

-- METADATA rows.
INSERT INTO METADATA.PRODUCTFAMILY (NAME, OWNER, SCHEMANAME) VALUES
    ('WorkManagement', 'WELRIRIX', 'WORKMANAGEMENT'),
    ('CRM', 'WELRIRIX', 'CRM');

INSERT INTO METADATA.DBTABLE (PRODFAMILYKEY, COMMONID, NAME)
SELECT PF.PRODFAMILYKEY, T.COMMONID, T.NAME
FROM METADATA.PRODUCTFAMILY PF
JOIN (VALUES
    ('CodeEnforcement', 'ApplicationStatus', 'APPLSTATUS'),
    ('BusinessLicense', 'ApplicationStatus', 'APPLSTATUS'),
    ('TradeLicense', 'ApplicationStatus', 'APPLSTATUS'),
    ('Planning', 'Capacity', 'CAPACITY'),
    ('Planning', 'ParentChildRelationship', 'PARENTCHILDRELATIONSHIP'),
    ('CDR', 'ApplicationRelatedLink', 'APPLICATIONRELATEDLINK'),
    ('WorkManagement', 'WorkOrder', 'WORKORDER'),
    ('CRM', 'ServiceRequest', 'SERVICEREQUEST')
) AS T (FAMILY, COMMONID, NAME) ON T.FAMILY = PF.NAME;

INSERT INTO METADATA.DBCOLUMN (TABLEKEY, COMMONID, NAME, DATATYPE, ISPRIMARYKEY)
SELECT TBL.TABLEKEY, C.COMMONID, C.NAME, C.DATATYPE, C.ISPRIMARYKEY
FROM METADATA.PRODUCTFAMILY PF
JOIN METADATA.DBTABLE TBL ON TBL.PRODFAMILYKEY = PF.PRODFAMILYKEY
JOIN (VALUES
    ('CodeEnforcement', 'ApplicationStatus', 'ApplicationStatusKey', 'APPLSTATUSKEY', 'int', true),
    ('CodeEnforcement', 'ApplicationStatus', 'Code', 'CODE', 'string', false),
    ('CodeEnforcement', 'ApplicationStatus', 'Description', 'DESCRIPTION', 'string', false),
    ('CodeEnforcement', 'Case', 'CaseNumber', 'CASENUMBER', 'string', false),
    ('CodeEnforcement', 'Case', 'CaseInfoStatus', 'APPLSTATUSKEY', 'int', false),
    ('BusinessLicense', 'ApplicationStatus', 'ApplicationStatusKey', 'APPLSTATUSKEY', 'int', true),
    ('BusinessLicense', 'ApplicationStatus', 'Code', 'CODE', 'string', false),
    ('BusinessLicense', 'ApplicationStatus', 'Description', 'DESCRIPTION', 'string', false),
    ('BusinessLicense', 'LicenseApplication', 'LicenseNumber', 'LICENSENUMBER', 'string', false),
    ('BusinessLicense', 'LicenseApplication', 'BusinessLicenseStatus', 'APPLSTATUSKEY', 'int', false),
    ('TradeLicense', 'ApplicationStatus', 'ApplicationStatusKey', 'APPLSTATUSKEY', 'int', true),
    ('TradeLicense', 'ApplicationStatus', 'Code', 'CODE', 'string', false),
    ('TradeLicense', 'ApplicationStatus', 'Description', 'DESCRIPTION', 'string', false),
    ('TradeLicense', 'TradeLicense', 'LicenseNumber', 'LICENSENUMBER', 'string', false),
    ('TradeLicense', 'TradeLicense', 'TradeStatus', 'APPLSTATUSKEY', 'int', false),
    ('Planning', 'Capacity', 'CapacityKey', 'CAPACITYKEY', 'int', true),
    ('Planning', 'Capacity', 'Code', 'CODE', 'string', false),
    ('Planning', 'Capacity', 'Description', 'DESCRIPTION', 'string', false),
    ('Planning', 'ParentChildRelationship', 'ParentChildRelationshipKey', 'PARENTCHILDRELATIONSHIPKEY', 'int', true),
    ('Planning', 'ParentChildRelationship', 'Capacity', 'CAPACITYKEY', 'int', false),
    ('CDR', 'ApplicationRelatedLink', 'ApRelatedLinkKey', 'APRELATEDLINKKEY', 'int', true),
    ('CDR', 'ApplicationRelatedLink', 'Application1', 'APPLICATIONKEY1', 'int', false),
    ('CDR', 'ApplicationRelatedLink', 'Application2', 'APPLICATIONKEY2', 'int', false),
    ('CDR', 'ApplicationRelatedLink', 'Capacity', 'CAPACITYKEY', 'int', false),
    ('CDR', 'ApplicationRelatedLink', 'Comments', 'COMMENTS', 'string', false),
    ('WorkManagement', 'WorkOrder', 'WorkOrderKey', 'WORKORDERKEY', 'int', true),
    ('WorkManagement', 'WorkOrder', 'WorkOrderNumber', 'WORKORDERNUMBER', 'int', false),
    ('WorkManagement', 'WorkOrder', 'ActivityCode', 'ACTIVITYCODE', 'string', false),
    ('WorkManagement', 'WorkOrder', 'CurrentMilestone', 'MILESTONE', 'string', false),
    ('WorkManagement', 'WorkOrder', 'Status', 'STATUS', 'string', false),
    ('WorkManagement', 'WorkOrder', 'WorkResult', 'WORKRESULT', 'string', false),
    ('WorkManagement', 'WorkOrder', 'Location', 'LOCATION', 'string', false),
    ('WorkManagement', 'WorkOrder', 'Application', 'APPLICATIONKEY', 'int', false),
    ('WorkManagement', 'WorkOrder', 'AddressKey', 'ADDRESSKEY', 'int', false),
    ('WorkManagement', 'WorkOrder', 'AssetKey', 'ASSETKEY', 'int', false),
    ('CRM', 'ServiceRequest', 'ServiceRequestKey', 'SERVICEREQUESTKEY', 'int', true),
    ('CRM', 'ServiceRequest', 'ServiceRequestNumber', 'SERVICEREQUESTNUMBER', 'int', false),
    ('CRM', 'ServiceRequest', 'RequestType', 'REQUESTTYPE', 'string', false),
    ('CRM', 'ServiceRequest', 'RequestResult', 'REQUESTRESULT', 'string', false),
    ('CRM', 'ServiceRequest', 'Location', 'LOCATION', 'string', false),
    ('CRM', 'ServiceRequest', 'Application', 'APPLICATIONKEY', 'int', false),
    ('CRM', 'ServiceRequest', 'ParcelKey', 'PARCELKEY', 'int', false),
    ('CRM', 'ServiceRequest', 'PropertyKey', 'PROPERTYKEY', 'int', false),
    ('CRM', 'ServiceRequest', 'AddressKey', 'ADDRESSKEY', 'int', false),
    ('CRM', 'ServiceRequest', 'AssetKey', 'ASSETKEY', 'int', false)
) AS C (FAMILY, TBL, COMMONID, NAME, DATATYPE, ISPRIMARYKEY) ON C.FAMILY = PF.NAME AND C.TBL = TBL.COMMONID;

-- The detail fields of every family's application.
INSERT INTO METADATA.DBCOLUMN (TABLEKEY, COMMONID, NAME, DATATYPE, ISPRIMARYKEY)
SELECT TBL.TABLEKEY, C.COMMONID, C.NAME, C.DATATYPE, false
FROM FAMILYAPP F
JOIN METADATA.PRODUCTFAMILY PF ON PF.NAME = F.FAMILY
JOIN METADATA.DBTABLE TBL ON TBL.PRODFAMILYKEY = PF.PRODFAMILYKEY AND TBL.COMMONID = F.APP,
     (VALUES ('ApplicationName', 'APPLICATIONNAME', 'string'),
             ('Description', 'DESCRIPTION', 'string'),
             ('Priority', 'PRIORITY', 'string'),
             ('CurrentMilestone', 'MILESTONE', 'string'),
             ('Location', 'LOCATION', 'string'),
             ('OccupancyType', 'OCCUPANCYTYPE', 'string'),
             ('WorkType', 'WORKTYPE', 'string'),
             ('Category', 'CATEGORY', 'string'),
             ('ExpireDateTime', 'EXPIREDATE', 'date'),
             ('AssetKey', 'ASSETKEY', 'int'),
             ('ParcelKey', 'PARCELKEY', 'int'),
             ('PropertyKey', 'PROPERTYKEY', 'int'),
             ('AddressKey', 'ADDRESSKEY', 'int'),
             ('LinearFromFeet', 'LINEARFROMFEET', 'decimal'),
             ('LinearToFeet', 'LINEARTOFEET', 'decimal')) AS C (COMMONID, NAME, DATATYPE);

CREATE TEMPORARY TABLE FK (NAME, FAMILY, TBL, COL, REFFAMILY, REFTBL, REFCOL) AS VALUES
    ('FK_CODEENFORCEMENT_APPL_STATUS', 'CodeEnforcement', 'Case', 'CaseInfoStatus', 'CodeEnforcement', 'ApplicationStatus', 'ApplicationStatusKey'),
    ('FK_BUSINESSLICENSE_APPL_STATUS', 'BusinessLicense', 'LicenseApplication', 'BusinessLicenseStatus', 'BusinessLicense', 'ApplicationStatus', 'ApplicationStatusKey'),
    ('FK_TRADELICENSE_APPL_STATUS', 'TradeLicense', 'TradeLicense', 'TradeStatus', 'TradeLicense', 'ApplicationStatus', 'ApplicationStatusKey'),
    ('FK_PARENTCHILD_CAPACITY', 'Planning', 'ParentChildRelationship', 'Capacity', 'Planning', 'Capacity', 'CapacityKey'),
    ('FK_APRELATEDLINK_APPLICATION1', 'CDR', 'ApplicationRelatedLink', 'Application1', 'CDR', 'Application', 'ApplicationKey'),
    ('FK_APRELATEDLINK_APPLICATION2', 'CDR', 'ApplicationRelatedLink', 'Application2', 'CDR', 'Application', 'ApplicationKey'),
    ('FK_APRELATEDLINK_CAPACITY', 'CDR', 'ApplicationRelatedLink', 'Capacity', 'Planning', 'Capacity', 'CapacityKey'),
    ('FK_WORKORDER_APPLICATION', 'WorkManagement', 'WorkOrder', 'Application', 'CDR', 'Application', 'ApplicationKey'),
    ('FK_SERVICEREQUEST_APPLICATION', 'CRM', 'ServiceRequest', 'Application', 'CDR', 'Application', 'ApplicationKey');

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
DROP TABLE FAMILYAPP;
