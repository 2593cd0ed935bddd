-- The CDR product families' own tables that the fee library reaches: each family's application
-- (license, case) types, its application and application detail (key, type and a date, so that a
-- fee type's version date can be bound to them), and its fee types: the fee library types applied
-- to one of its types. The families are owned by CDR (not WELRIRIX), so the business object moniker
-- popup lists their linked tables.

-- Building
ALTER TABLE CDR_BUILDING.BLDGAPPLTYPE ADD COLUMN APPLTYPE varchar(50), ADD COLUMN DESCRIPTION varchar(255);
CREATE TABLE CDR_BUILDING.BUILDINGAPPLICATION (
    BUILDINGAPPLICATIONKEY serial PRIMARY KEY,
    BLDGAPPLTYPEKEY int REFERENCES CDR_BUILDING.BLDGAPPLTYPE,
    APPLICATIONDATE date
);
CREATE TABLE CDR_BUILDING.APPLICATIONDETAIL (
    APPLICATIONDETAILKEY serial PRIMARY KEY,
    BUILDINGAPPLICATIONKEY int REFERENCES CDR_BUILDING.BUILDINGAPPLICATION,
    EFFECTIVEDATE date
);
CREATE TABLE CDR_BUILDING.FEETYPE (
    FEETYPEKEY serial PRIMARY KEY,
    BLDGAPPLTYPEKEY int NOT NULL REFERENCES CDR_BUILDING.BLDGAPPLTYPE,
    FEELIBRARYTYPEKEY int NOT NULL REFERENCES CDR.FEETYPE
);
INSERT INTO CDR_BUILDING.BLDGAPPLTYPE (APPLTYPE, DESCRIPTION) VALUES ('NEW', 'New Construction');
INSERT INTO CDR_BUILDING.FEETYPE (BLDGAPPLTYPEKEY, FEELIBRARYTYPEKEY)
SELECT T.BLDGAPPLTYPEKEY, FT.FEETYPEKEY FROM CDR_BUILDING.BLDGAPPLTYPE T, CDR.FEETYPE FT
WHERE T.APPLTYPE = 'NEW' AND FT.CDRPRODUCTFAMILY = 1 AND FT.FEECODE IN ('STD01', 'ID01')
ORDER BY FT.FEETYPEKEY;

-- BusinessLicense
ALTER TABLE CDR_BUSINESSLICENSE.LICTYPE ADD COLUMN LICTYPE varchar(50), ADD COLUMN DESCRIPTION varchar(255);
CREATE TABLE CDR_BUSINESSLICENSE.LICENSEAPPLICATION (
    LICENSEAPPLICATIONKEY serial PRIMARY KEY,
    LICTYPEKEY int REFERENCES CDR_BUSINESSLICENSE.LICTYPE,
    APPLICATIONDATE date
);
CREATE TABLE CDR_BUSINESSLICENSE.LICENSEDETAIL (
    LICENSEDETAILKEY serial PRIMARY KEY,
    LICENSEAPPLICATIONKEY int REFERENCES CDR_BUSINESSLICENSE.LICENSEAPPLICATION,
    EFFECTIVEDATE date
);
CREATE TABLE CDR_BUSINESSLICENSE.FEETYPE (
    FEETYPEKEY serial PRIMARY KEY,
    LICTYPEKEY int NOT NULL REFERENCES CDR_BUSINESSLICENSE.LICTYPE,
    FEELIBRARYTYPEKEY int NOT NULL REFERENCES CDR.FEETYPE
);
INSERT INTO CDR_BUSINESSLICENSE.LICTYPE (LICTYPE, DESCRIPTION) VALUES ('RETAIL', 'Retail Sales');
INSERT INTO CDR_BUSINESSLICENSE.FEETYPE (LICTYPEKEY, FEELIBRARYTYPEKEY)
SELECT T.LICTYPEKEY, FT.FEETYPEKEY FROM CDR_BUSINESSLICENSE.LICTYPE T, CDR.FEETYPE FT
WHERE T.LICTYPE = 'RETAIL' AND FT.CDRPRODUCTFAMILY = 2 AND FT.FEECODE IN ('STD01', 'ID01')
ORDER BY FT.FEETYPEKEY;

-- CodeEnforcement
ALTER TABLE CDR_CODEENFORCEMENT.CASETYPE ADD COLUMN CASETYPE varchar(50), ADD COLUMN DESCRIPTION varchar(255);
CREATE TABLE CDR_CODEENFORCEMENT.CECASE (
    CASEKEY serial PRIMARY KEY,
    CASETYPEKEY int REFERENCES CDR_CODEENFORCEMENT.CASETYPE,
    APPLICATIONDATE date
);
CREATE TABLE CDR_CODEENFORCEMENT.CASEDETAIL (
    CASEDETAILKEY serial PRIMARY KEY,
    CASEKEY int REFERENCES CDR_CODEENFORCEMENT.CECASE,
    EFFECTIVEDATE date
);
CREATE TABLE CDR_CODEENFORCEMENT.FEETYPE (
    FEETYPEKEY serial PRIMARY KEY,
    CASETYPEKEY int NOT NULL REFERENCES CDR_CODEENFORCEMENT.CASETYPE,
    FEELIBRARYTYPEKEY int NOT NULL REFERENCES CDR.FEETYPE
);
INSERT INTO CDR_CODEENFORCEMENT.CASETYPE (CASETYPE, DESCRIPTION) VALUES ('ZONING', 'Zoning Violation');
INSERT INTO CDR_CODEENFORCEMENT.FEETYPE (CASETYPEKEY, FEELIBRARYTYPEKEY)
SELECT T.CASETYPEKEY, FT.FEETYPEKEY FROM CDR_CODEENFORCEMENT.CASETYPE T, CDR.FEETYPE FT
WHERE T.CASETYPE = 'ZONING' AND FT.CDRPRODUCTFAMILY = 3 AND FT.FEECODE IN ('STD01', 'ID01')
ORDER BY FT.FEETYPEKEY;

-- Planning
ALTER TABLE CDR_PLANNING.PLANAPPLTYPE ADD COLUMN APPLTYPE varchar(50), ADD COLUMN DESCRIPTION varchar(255);
CREATE TABLE CDR_PLANNING.PLANNINGAPPLICATION (
    PLANNINGAPPLICATIONKEY serial PRIMARY KEY,
    PLANAPPLTYPEKEY int REFERENCES CDR_PLANNING.PLANAPPLTYPE,
    APPLICATIONDATE date
);
CREATE TABLE CDR_PLANNING.APPLICATIONDETAIL (
    APPLICATIONDETAILKEY serial PRIMARY KEY,
    PLANNINGAPPLICATIONKEY int REFERENCES CDR_PLANNING.PLANNINGAPPLICATION,
    EFFECTIVEDATE date
);
CREATE TABLE CDR_PLANNING.FEETYPE (
    FEETYPEKEY serial PRIMARY KEY,
    PLANAPPLTYPEKEY int NOT NULL REFERENCES CDR_PLANNING.PLANAPPLTYPE,
    FEELIBRARYTYPEKEY int NOT NULL REFERENCES CDR.FEETYPE
);
INSERT INTO CDR_PLANNING.PLANAPPLTYPE (APPLTYPE, DESCRIPTION) VALUES ('REZONE', 'Rezoning');
INSERT INTO CDR_PLANNING.FEETYPE (PLANAPPLTYPEKEY, FEELIBRARYTYPEKEY)
SELECT T.PLANAPPLTYPEKEY, FT.FEETYPEKEY FROM CDR_PLANNING.PLANAPPLTYPE T, CDR.FEETYPE FT
WHERE T.APPLTYPE = 'REZONE' AND FT.CDRPRODUCTFAMILY = 4 AND FT.FEECODE IN ('STD01', 'ID01')
ORDER BY FT.FEETYPEKEY;

-- Project
ALTER TABLE CDR_PROJECT.PROJAPPLTYPE ADD COLUMN APPLTYPE varchar(50), ADD COLUMN DESCRIPTION varchar(255);
CREATE TABLE CDR_PROJECT.PROJECTAPPLICATION (
    PROJECTAPPLICATIONKEY serial PRIMARY KEY,
    PROJAPPLTYPEKEY int REFERENCES CDR_PROJECT.PROJAPPLTYPE,
    APPLICATIONDATE date
);
CREATE TABLE CDR_PROJECT.APPLICATIONDETAIL (
    APPLICATIONDETAILKEY serial PRIMARY KEY,
    PROJECTAPPLICATIONKEY int REFERENCES CDR_PROJECT.PROJECTAPPLICATION,
    EFFECTIVEDATE date
);
CREATE TABLE CDR_PROJECT.FEETYPE (
    FEETYPEKEY serial PRIMARY KEY,
    PROJAPPLTYPEKEY int NOT NULL REFERENCES CDR_PROJECT.PROJAPPLTYPE,
    FEELIBRARYTYPEKEY int NOT NULL REFERENCES CDR.FEETYPE
);
INSERT INTO CDR_PROJECT.PROJAPPLTYPE (APPLTYPE, DESCRIPTION) VALUES ('SUBDIV', 'Subdivision');
INSERT INTO CDR_PROJECT.FEETYPE (PROJAPPLTYPEKEY, FEELIBRARYTYPEKEY)
SELECT T.PROJAPPLTYPEKEY, FT.FEETYPEKEY FROM CDR_PROJECT.PROJAPPLTYPE T, CDR.FEETYPE FT
WHERE T.APPLTYPE = 'SUBDIV' AND FT.CDRPRODUCTFAMILY = 5 AND FT.FEECODE IN ('STD01', 'ID01')
ORDER BY FT.FEETYPEKEY;

-- TradeLicense
ALTER TABLE CDR_TRADELICENSE.TRADELICTYPE ADD COLUMN LICTYPE varchar(50), ADD COLUMN DESCRIPTION varchar(255);
CREATE TABLE CDR_TRADELICENSE.TRADELICENSE (
    TRADELICENSEKEY serial PRIMARY KEY,
    TRADELICTYPEKEY int REFERENCES CDR_TRADELICENSE.TRADELICTYPE,
    APPLICATIONDATE date
);
CREATE TABLE CDR_TRADELICENSE.LICENSEDETAIL (
    LICENSEDETAILKEY serial PRIMARY KEY,
    TRADELICENSEKEY int REFERENCES CDR_TRADELICENSE.TRADELICENSE,
    EFFECTIVEDATE date
);
CREATE TABLE CDR_TRADELICENSE.FEETYPE (
    FEETYPEKEY serial PRIMARY KEY,
    TRADELICTYPEKEY int NOT NULL REFERENCES CDR_TRADELICENSE.TRADELICTYPE,
    FEELIBRARYTYPEKEY int NOT NULL REFERENCES CDR.FEETYPE
);
INSERT INTO CDR_TRADELICENSE.TRADELICTYPE (LICTYPE, DESCRIPTION) VALUES ('ELECTRICAL', 'Electrical Contractor');
INSERT INTO CDR_TRADELICENSE.FEETYPE (TRADELICTYPEKEY, FEELIBRARYTYPEKEY)
SELECT T.TRADELICTYPEKEY, FT.FEETYPEKEY FROM CDR_TRADELICENSE.TRADELICTYPE T, CDR.FEETYPE FT
WHERE T.LICTYPE = 'ELECTRICAL' AND FT.CDRPRODUCTFAMILY = 6 AND FT.FEECODE IN ('STD01', 'ID01')
ORDER BY FT.FEETYPEKEY;

-- Use
ALTER TABLE CDR_USE.USEAPPLTYPE ADD COLUMN APPLTYPE varchar(50), ADD COLUMN DESCRIPTION varchar(255);
CREATE TABLE CDR_USE.USEAPPLICATION (
    USEAPPLICATIONKEY serial PRIMARY KEY,
    USEAPPLTYPEKEY int REFERENCES CDR_USE.USEAPPLTYPE,
    APPLICATIONDATE date
);
CREATE TABLE CDR_USE.APPLICATIONDETAIL (
    APPLICATIONDETAILKEY serial PRIMARY KEY,
    USEAPPLICATIONKEY int REFERENCES CDR_USE.USEAPPLICATION,
    EFFECTIVEDATE date
);
CREATE TABLE CDR_USE.FEETYPE (
    FEETYPEKEY serial PRIMARY KEY,
    USEAPPLTYPEKEY int NOT NULL REFERENCES CDR_USE.USEAPPLTYPE,
    FEELIBRARYTYPEKEY int NOT NULL REFERENCES CDR.FEETYPE
);
INSERT INTO CDR_USE.USEAPPLTYPE (APPLTYPE, DESCRIPTION) VALUES ('EVENT', 'Special Event');
INSERT INTO CDR_USE.FEETYPE (USEAPPLTYPEKEY, FEELIBRARYTYPEKEY)
SELECT T.USEAPPLTYPEKEY, FT.FEETYPEKEY FROM CDR_USE.USEAPPLTYPE T, CDR.FEETYPE FT
WHERE T.APPLTYPE = 'EVENT' AND FT.CDRPRODUCTFAMILY = 7 AND FT.FEECODE IN ('STD01', 'ID01')
ORDER BY FT.FEETYPEKEY;

-- METADATA rows of these tables.
INSERT INTO METADATA.PRODUCTFAMILY (NAME, OWNER, SCHEMANAME) VALUES
    ('Building', 'CDR', 'CDR_BUILDING'),
    ('BusinessLicense', 'CDR', 'CDR_BUSINESSLICENSE'),
    ('CodeEnforcement', 'CDR', 'CDR_CODEENFORCEMENT'),
    ('Planning', 'CDR', 'CDR_PLANNING'),
    ('Project', 'CDR', 'CDR_PROJECT'),
    ('TradeLicense', 'CDR', 'CDR_TRADELICENSE'),
    ('Use', 'CDR', 'CDR_USE');

INSERT INTO METADATA.DBTABLE (PRODFAMILYKEY, COMMONID, NAME)
SELECT PF.PRODFAMILYKEY, T.COMMONID, T.NAME
FROM METADATA.PRODUCTFAMILY PF
JOIN (VALUES
    ('Building', 'BldgApplType', 'BLDGAPPLTYPE'),
    ('Building', 'BuildingApplication', 'BUILDINGAPPLICATION'),
    ('Building', 'ApplicationDetail', 'APPLICATIONDETAIL'),
    ('Building', 'FeeType', 'FEETYPE'),
    ('BusinessLicense', 'LicType', 'LICTYPE'),
    ('BusinessLicense', 'LicenseApplication', 'LICENSEAPPLICATION'),
    ('BusinessLicense', 'LicenseDetail', 'LICENSEDETAIL'),
    ('BusinessLicense', 'FeeType', 'FEETYPE'),
    ('CodeEnforcement', 'CaseType', 'CASETYPE'),
    ('CodeEnforcement', 'Case', 'CECASE'),
    ('CodeEnforcement', 'CaseDetail', 'CASEDETAIL'),
    ('CodeEnforcement', 'FeeType', 'FEETYPE'),
    ('Planning', 'PlanApplType', 'PLANAPPLTYPE'),
    ('Planning', 'PlanningApplication', 'PLANNINGAPPLICATION'),
    ('Planning', 'ApplicationDetail', 'APPLICATIONDETAIL'),
    ('Planning', 'FeeType', 'FEETYPE'),
    ('Project', 'ProjApplType', 'PROJAPPLTYPE'),
    ('Project', 'ProjectApplication', 'PROJECTAPPLICATION'),
    ('Project', 'ApplicationDetail', 'APPLICATIONDETAIL'),
    ('Project', 'FeeType', 'FEETYPE'),
    ('TradeLicense', 'TradeLicType', 'TRADELICTYPE'),
    ('TradeLicense', 'TradeLicense', 'TRADELICENSE'),
    ('TradeLicense', 'LicenseDetail', 'LICENSEDETAIL'),
    ('TradeLicense', 'FeeType', 'FEETYPE'),
    ('Use', 'UseApplType', 'USEAPPLTYPE'),
    ('Use', 'UseApplication', 'USEAPPLICATION'),
    ('Use', 'ApplicationDetail', 'APPLICATIONDETAIL'),
    ('Use', 'FeeType', 'FEETYPE')
) AS T (FAMILY, COMMONID, NAME) ON T.FAMILY = PF.NAME;

INSERT INTO METADATA.DBCOLUMN (TABLEKEY, COMMONID, NAME, DATATYPE, ISPRIMARYKEY)
SELECT TBL.TABLEKEY, C.COMMONID, C.NAME, C.DATATYPE, C.ISPRIMARYKEY
FROM METADATA.PRODUCTFAMILY PF
JOIN METADATA.DBTABLE TBL ON TBL.PRODFAMILYKEY = PF.PRODFAMILYKEY
JOIN (VALUES
    ('Building', 'BldgApplType', 'BldgApplTypeKey', 'BLDGAPPLTYPEKEY', 'int', true),
    ('Building', 'BldgApplType', 'ApplicationType', 'APPLTYPE', 'string', false),
    ('Building', 'BldgApplType', 'Description', 'DESCRIPTION', 'string', false),
    ('Building', 'BuildingApplication', 'BuildingApplicationKey', 'BUILDINGAPPLICATIONKEY', 'int', true),
    ('Building', 'BuildingApplication', 'ApplicationType', 'BLDGAPPLTYPEKEY', 'int', false),
    ('Building', 'BuildingApplication', 'ApplicationDate', 'APPLICATIONDATE', 'date', false),
    ('Building', 'ApplicationDetail', 'ApplicationDetailKey', 'APPLICATIONDETAILKEY', 'int', true),
    ('Building', 'ApplicationDetail', 'BuildingApplication', 'BUILDINGAPPLICATIONKEY', 'int', false),
    ('Building', 'ApplicationDetail', 'EffectiveDate', 'EFFECTIVEDATE', 'date', false),
    ('Building', 'FeeType', 'FeeTypeKey', 'FEETYPEKEY', 'int', true),
    ('Building', 'FeeType', 'ApplicationType', 'BLDGAPPLTYPEKEY', 'int', false),
    ('Building', 'FeeType', 'FeeLibraryType', 'FEELIBRARYTYPEKEY', 'int', false),
    ('BusinessLicense', 'LicType', 'LicTypeKey', 'LICTYPEKEY', 'int', true),
    ('BusinessLicense', 'LicType', 'LicenseType', 'LICTYPE', 'string', false),
    ('BusinessLicense', 'LicType', 'Description', 'DESCRIPTION', 'string', false),
    ('BusinessLicense', 'LicenseApplication', 'LicenseApplicationKey', 'LICENSEAPPLICATIONKEY', 'int', true),
    ('BusinessLicense', 'LicenseApplication', 'LicenseType', 'LICTYPEKEY', 'int', false),
    ('BusinessLicense', 'LicenseApplication', 'ApplicationDate', 'APPLICATIONDATE', 'date', false),
    ('BusinessLicense', 'LicenseDetail', 'LicenseDetailKey', 'LICENSEDETAILKEY', 'int', true),
    ('BusinessLicense', 'LicenseDetail', 'LicenseApplication', 'LICENSEAPPLICATIONKEY', 'int', false),
    ('BusinessLicense', 'LicenseDetail', 'EffectiveDate', 'EFFECTIVEDATE', 'date', false),
    ('BusinessLicense', 'FeeType', 'FeeTypeKey', 'FEETYPEKEY', 'int', true),
    ('BusinessLicense', 'FeeType', 'LicenseType', 'LICTYPEKEY', 'int', false),
    ('BusinessLicense', 'FeeType', 'FeeLibraryType', 'FEELIBRARYTYPEKEY', 'int', false),
    ('CodeEnforcement', 'CaseType', 'CaseTypeKey', 'CASETYPEKEY', 'int', true),
    ('CodeEnforcement', 'CaseType', 'CaseType', 'CASETYPE', 'string', false),
    ('CodeEnforcement', 'CaseType', 'Description', 'DESCRIPTION', 'string', false),
    ('CodeEnforcement', 'Case', 'CaseKey', 'CASEKEY', 'int', true),
    ('CodeEnforcement', 'Case', 'CaseType', 'CASETYPEKEY', 'int', false),
    ('CodeEnforcement', 'Case', 'ApplicationDate', 'APPLICATIONDATE', 'date', false),
    ('CodeEnforcement', 'CaseDetail', 'CaseDetailKey', 'CASEDETAILKEY', 'int', true),
    ('CodeEnforcement', 'CaseDetail', 'Case', 'CASEKEY', 'int', false),
    ('CodeEnforcement', 'CaseDetail', 'EffectiveDate', 'EFFECTIVEDATE', 'date', false),
    ('CodeEnforcement', 'FeeType', 'FeeTypeKey', 'FEETYPEKEY', 'int', true),
    ('CodeEnforcement', 'FeeType', 'CaseType', 'CASETYPEKEY', 'int', false),
    ('CodeEnforcement', 'FeeType', 'FeeLibraryType', 'FEELIBRARYTYPEKEY', 'int', false),
    ('Planning', 'PlanApplType', 'PlanApplTypeKey', 'PLANAPPLTYPEKEY', 'int', true),
    ('Planning', 'PlanApplType', 'ApplicationType', 'APPLTYPE', 'string', false),
    ('Planning', 'PlanApplType', 'Description', 'DESCRIPTION', 'string', false),
    ('Planning', 'PlanningApplication', 'PlanningApplicationKey', 'PLANNINGAPPLICATIONKEY', 'int', true),
    ('Planning', 'PlanningApplication', 'ApplicationType', 'PLANAPPLTYPEKEY', 'int', false),
    ('Planning', 'PlanningApplication', 'ApplicationDate', 'APPLICATIONDATE', 'date', false),
    ('Planning', 'ApplicationDetail', 'ApplicationDetailKey', 'APPLICATIONDETAILKEY', 'int', true),
    ('Planning', 'ApplicationDetail', 'PlanningApplication', 'PLANNINGAPPLICATIONKEY', 'int', false),
    ('Planning', 'ApplicationDetail', 'EffectiveDate', 'EFFECTIVEDATE', 'date', false),
    ('Planning', 'FeeType', 'FeeTypeKey', 'FEETYPEKEY', 'int', true),
    ('Planning', 'FeeType', 'ApplicationType', 'PLANAPPLTYPEKEY', 'int', false),
    ('Planning', 'FeeType', 'FeeLibraryType', 'FEELIBRARYTYPEKEY', 'int', false),
    ('Project', 'ProjApplType', 'ProjApplTypeKey', 'PROJAPPLTYPEKEY', 'int', true),
    ('Project', 'ProjApplType', 'ApplicationType', 'APPLTYPE', 'string', false),
    ('Project', 'ProjApplType', 'Description', 'DESCRIPTION', 'string', false),
    ('Project', 'ProjectApplication', 'ProjectApplicationKey', 'PROJECTAPPLICATIONKEY', 'int', true),
    ('Project', 'ProjectApplication', 'ApplicationType', 'PROJAPPLTYPEKEY', 'int', false),
    ('Project', 'ProjectApplication', 'ApplicationDate', 'APPLICATIONDATE', 'date', false),
    ('Project', 'ApplicationDetail', 'ApplicationDetailKey', 'APPLICATIONDETAILKEY', 'int', true),
    ('Project', 'ApplicationDetail', 'ProjectApplication', 'PROJECTAPPLICATIONKEY', 'int', false),
    ('Project', 'ApplicationDetail', 'EffectiveDate', 'EFFECTIVEDATE', 'date', false),
    ('Project', 'FeeType', 'FeeTypeKey', 'FEETYPEKEY', 'int', true),
    ('Project', 'FeeType', 'ApplicationType', 'PROJAPPLTYPEKEY', 'int', false),
    ('Project', 'FeeType', 'FeeLibraryType', 'FEELIBRARYTYPEKEY', 'int', false),
    ('TradeLicense', 'TradeLicType', 'TradeLicTypeKey', 'TRADELICTYPEKEY', 'int', true),
    ('TradeLicense', 'TradeLicType', 'LicenseType', 'LICTYPE', 'string', false),
    ('TradeLicense', 'TradeLicType', 'Description', 'DESCRIPTION', 'string', false),
    ('TradeLicense', 'TradeLicense', 'TradeLicenseKey', 'TRADELICENSEKEY', 'int', true),
    ('TradeLicense', 'TradeLicense', 'LicenseType', 'TRADELICTYPEKEY', 'int', false),
    ('TradeLicense', 'TradeLicense', 'ApplicationDate', 'APPLICATIONDATE', 'date', false),
    ('TradeLicense', 'LicenseDetail', 'LicenseDetailKey', 'LICENSEDETAILKEY', 'int', true),
    ('TradeLicense', 'LicenseDetail', 'TradeLicense', 'TRADELICENSEKEY', 'int', false),
    ('TradeLicense', 'LicenseDetail', 'EffectiveDate', 'EFFECTIVEDATE', 'date', false),
    ('TradeLicense', 'FeeType', 'FeeTypeKey', 'FEETYPEKEY', 'int', true),
    ('TradeLicense', 'FeeType', 'LicenseType', 'TRADELICTYPEKEY', 'int', false),
    ('TradeLicense', 'FeeType', 'FeeLibraryType', 'FEELIBRARYTYPEKEY', 'int', false),
    ('Use', 'UseApplType', 'UseApplTypeKey', 'USEAPPLTYPEKEY', 'int', true),
    ('Use', 'UseApplType', 'ApplicationType', 'APPLTYPE', 'string', false),
    ('Use', 'UseApplType', 'Description', 'DESCRIPTION', 'string', false),
    ('Use', 'UseApplication', 'UseApplicationKey', 'USEAPPLICATIONKEY', 'int', true),
    ('Use', 'UseApplication', 'ApplicationType', 'USEAPPLTYPEKEY', 'int', false),
    ('Use', 'UseApplication', 'ApplicationDate', 'APPLICATIONDATE', 'date', false),
    ('Use', 'ApplicationDetail', 'ApplicationDetailKey', 'APPLICATIONDETAILKEY', 'int', true),
    ('Use', 'ApplicationDetail', 'UseApplication', 'USEAPPLICATIONKEY', 'int', false),
    ('Use', 'ApplicationDetail', 'EffectiveDate', 'EFFECTIVEDATE', 'date', false),
    ('Use', 'FeeType', 'FeeTypeKey', 'FEETYPEKEY', 'int', true),
    ('Use', 'FeeType', 'ApplicationType', 'USEAPPLTYPEKEY', 'int', false),
    ('Use', 'FeeType', 'FeeLibraryType', 'FEELIBRARYTYPEKEY', 'int', false)
) AS C (FAMILY, TBL, COMMONID, NAME, DATATYPE, ISPRIMARYKEY) ON C.FAMILY = PF.NAME AND C.TBL = TBL.COMMONID;

-- Foreign keys: constraint name, cardinality, family, table and column referring, family, table and
-- column referred to. An application has one detail (cardinality 1).
CREATE TEMPORARY TABLE FK (NAME, CARD, FAMILY, TBL, COL, REFFAMILY, REFTBL, REFCOL) AS VALUES
    ('FK_BUILDING_APPL_TYPE', 0, 'Building', 'BuildingApplication', 'ApplicationType', 'Building', 'BldgApplType', 'BldgApplTypeKey'),
    ('FK_BUILDING_DETAIL_APPL', 1, 'Building', 'ApplicationDetail', 'BuildingApplication', 'Building', 'BuildingApplication', 'BuildingApplicationKey'),
    ('FK_BUILDING_FEETYPE_TYPE', 0, 'Building', 'FeeType', 'ApplicationType', 'Building', 'BldgApplType', 'BldgApplTypeKey'),
    ('FK_BUILDING_FEETYPE_LIBRARY', 0, 'Building', 'FeeType', 'FeeLibraryType', 'CDR', 'FeeType', 'FeeTypeKey'),
    ('FK_BUSINESSLICENSE_APPL_TYPE', 0, 'BusinessLicense', 'LicenseApplication', 'LicenseType', 'BusinessLicense', 'LicType', 'LicTypeKey'),
    ('FK_BUSINESSLICENSE_DETAIL_APPL', 1, 'BusinessLicense', 'LicenseDetail', 'LicenseApplication', 'BusinessLicense', 'LicenseApplication', 'LicenseApplicationKey'),
    ('FK_BUSINESSLICENSE_FEETYPE_TYPE', 0, 'BusinessLicense', 'FeeType', 'LicenseType', 'BusinessLicense', 'LicType', 'LicTypeKey'),
    ('FK_BUSINESSLICENSE_FEETYPE_LIBRARY', 0, 'BusinessLicense', 'FeeType', 'FeeLibraryType', 'CDR', 'FeeType', 'FeeTypeKey'),
    ('FK_CODEENFORCEMENT_APPL_TYPE', 0, 'CodeEnforcement', 'Case', 'CaseType', 'CodeEnforcement', 'CaseType', 'CaseTypeKey'),
    ('FK_CODEENFORCEMENT_DETAIL_APPL', 1, 'CodeEnforcement', 'CaseDetail', 'Case', 'CodeEnforcement', 'Case', 'CaseKey'),
    ('FK_CODEENFORCEMENT_FEETYPE_TYPE', 0, 'CodeEnforcement', 'FeeType', 'CaseType', 'CodeEnforcement', 'CaseType', 'CaseTypeKey'),
    ('FK_CODEENFORCEMENT_FEETYPE_LIBRARY', 0, 'CodeEnforcement', 'FeeType', 'FeeLibraryType', 'CDR', 'FeeType', 'FeeTypeKey'),
    ('FK_PLANNING_APPL_TYPE', 0, 'Planning', 'PlanningApplication', 'ApplicationType', 'Planning', 'PlanApplType', 'PlanApplTypeKey'),
    ('FK_PLANNING_DETAIL_APPL', 1, 'Planning', 'ApplicationDetail', 'PlanningApplication', 'Planning', 'PlanningApplication', 'PlanningApplicationKey'),
    ('FK_PLANNING_FEETYPE_TYPE', 0, 'Planning', 'FeeType', 'ApplicationType', 'Planning', 'PlanApplType', 'PlanApplTypeKey'),
    ('FK_PLANNING_FEETYPE_LIBRARY', 0, 'Planning', 'FeeType', 'FeeLibraryType', 'CDR', 'FeeType', 'FeeTypeKey'),
    ('FK_PROJECT_APPL_TYPE', 0, 'Project', 'ProjectApplication', 'ApplicationType', 'Project', 'ProjApplType', 'ProjApplTypeKey'),
    ('FK_PROJECT_DETAIL_APPL', 1, 'Project', 'ApplicationDetail', 'ProjectApplication', 'Project', 'ProjectApplication', 'ProjectApplicationKey'),
    ('FK_PROJECT_FEETYPE_TYPE', 0, 'Project', 'FeeType', 'ApplicationType', 'Project', 'ProjApplType', 'ProjApplTypeKey'),
    ('FK_PROJECT_FEETYPE_LIBRARY', 0, 'Project', 'FeeType', 'FeeLibraryType', 'CDR', 'FeeType', 'FeeTypeKey'),
    ('FK_TRADELICENSE_APPL_TYPE', 0, 'TradeLicense', 'TradeLicense', 'LicenseType', 'TradeLicense', 'TradeLicType', 'TradeLicTypeKey'),
    ('FK_TRADELICENSE_DETAIL_APPL', 1, 'TradeLicense', 'LicenseDetail', 'TradeLicense', 'TradeLicense', 'TradeLicense', 'TradeLicenseKey'),
    ('FK_TRADELICENSE_FEETYPE_TYPE', 0, 'TradeLicense', 'FeeType', 'LicenseType', 'TradeLicense', 'TradeLicType', 'TradeLicTypeKey'),
    ('FK_TRADELICENSE_FEETYPE_LIBRARY', 0, 'TradeLicense', 'FeeType', 'FeeLibraryType', 'CDR', 'FeeType', 'FeeTypeKey'),
    ('FK_USE_APPL_TYPE', 0, 'Use', 'UseApplication', 'ApplicationType', 'Use', 'UseApplType', 'UseApplTypeKey'),
    ('FK_USE_DETAIL_APPL', 1, 'Use', 'ApplicationDetail', 'UseApplication', 'Use', 'UseApplication', 'UseApplicationKey'),
    ('FK_USE_FEETYPE_TYPE', 0, 'Use', 'FeeType', 'ApplicationType', 'Use', 'UseApplType', 'UseApplTypeKey'),
    ('FK_USE_FEETYPE_LIBRARY', 0, 'Use', 'FeeType', 'FeeLibraryType', 'CDR', 'FeeType', 'FeeTypeKey');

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
