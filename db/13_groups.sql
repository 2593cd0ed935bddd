-- Application groups per family, parcels and properties (with their address links), and the
-- filter (work) groups of Planning, Project, Building and Use. Key 1 of CDR.APPLICATIONGROUP
-- stands for "no group" (the popup lists keys above 1 only).
CREATE TABLE CDR.APPLICATIONGROUP (
    APPLICATIONGROUPKEY serial PRIMARY KEY,
    APPLICATIONGROUPNAME varchar(100) NOT NULL,
    CDRPRODUCTFAMILY int NOT NULL DEFAULT 0
);
INSERT INTO CDR.APPLICATIONGROUP (APPLICATIONGROUPKEY, APPLICATIONGROUPNAME, CDRPRODUCTFAMILY) VALUES (1, '', 0);
SELECT setval(pg_get_serial_sequence('cdr.applicationgroup', 'applicationgroupkey'), 1);

CREATE SCHEMA PROPERTY;
CREATE TABLE PROPERTY.ADDRESS (
    ADDRESSKEY serial PRIMARY KEY,
    HOUSENUMBER varchar(20),
    STREETNAME varchar(100),
    CITY varchar(60),
    ZIPCODE varchar(20)
);
-- A property's address link (PROPERTYINFORMATION.PROPERTYADDRESSLINKKEY, step "PropertyAddressLinks").
CREATE TABLE PROPERTY.PROPERTYADDRESSLINK (
    PROPERTYADDRESSLINKKEY serial PRIMARY KEY,
    ADDRESSKEY int REFERENCES PROPERTY.ADDRESS
);
-- ISCURRENT is 'Y' or 'N'; empty dates leave that side of the validity window open.
CREATE TABLE PROPERTY.PARCEL (
    PARCELKEY serial PRIMARY KEY,
    PARCELID varchar(30) NOT NULL UNIQUE,
    PARCELNAME varchar(100),
    ISCURRENT char(1) NOT NULL DEFAULT 'Y',
    EFFECTIVEDATE date,
    EXPIREDATE date
);
CREATE TABLE PROPERTY.PROPERTYINFORMATION (
    PROPERTYKEY serial PRIMARY KEY,
    PROPERTYID varchar(30) NOT NULL UNIQUE,
    PROPERTYNAME varchar(100),
    PARCELKEY int REFERENCES PROPERTY.PARCEL,
    PROPERTYADDRESSLINKKEY int REFERENCES PROPERTY.PROPERTYADDRESSLINK,
    ISCURRENT char(1) NOT NULL DEFAULT 'Y',
    EFFECTIVEDATE date,
    EXPIREDATE date
);

-- GROUPTYPE is CDRFilterCodeGroupType (1 WorkGroup).
CREATE TABLE CDR_PLANNING.FILTERGROUP (FILTERGROUPKEY serial PRIMARY KEY, NAME varchar(100) NOT NULL, DESCRIPTION varchar(255), GROUPTYPE int NOT NULL DEFAULT 1);
CREATE TABLE CDR_PROJECT.FILTERGROUP (FILTERGROUPKEY serial PRIMARY KEY, NAME varchar(100) NOT NULL, DESCRIPTION varchar(255), GROUPTYPE int NOT NULL DEFAULT 1);
CREATE TABLE CDR_BUILDING.FILTERGROUP (FILTERGROUPKEY serial PRIMARY KEY, NAME varchar(100) NOT NULL, DESCRIPTION varchar(255), GROUPTYPE int NOT NULL DEFAULT 1);
CREATE TABLE CDR_USE.FILTERGROUP (FILTERGROUPKEY serial PRIMARY KEY, NAME varchar(100) NOT NULL, DESCRIPTION varchar(255), GROUPTYPE int NOT NULL DEFAULT 1);

-- METADATA rows.
INSERT INTO METADATA.PRODUCTFAMILY (NAME, OWNER, SCHEMANAME) VALUES ('Property', 'WELRIRIX', 'PROPERTY');

INSERT INTO METADATA.DBTABLE (PRODFAMILYKEY, COMMONID, NAME)
SELECT PF.PRODFAMILYKEY, T.COMMONID, T.NAME
FROM METADATA.PRODUCTFAMILY PF
JOIN (VALUES
    ('CDR', 'ApplicationGroup', 'APPLICATIONGROUP'),
    ('Property', 'Address', 'ADDRESS'),
    ('Property', 'PropertyAddressLink', 'PROPERTYADDRESSLINK'),
    ('Property', 'Parcel', 'PARCEL'),
    ('Property', 'PropertyInformation', 'PROPERTYINFORMATION'),
    ('Planning', 'FilterGroup', 'FILTERGROUP'),
    ('Project', 'FilterGroup', 'FILTERGROUP'),
    ('Building', 'FilterGroup', 'FILTERGROUP'),
    ('Use', 'FilterGroup', 'FILTERGROUP')
) AS T (FAMILY, COMMONID, NAME) ON T.FAMILY = PF.NAME;

INSERT INTO METADATA.DBCOLUMN (TABLEKEY, COMMONID, NAME, DATATYPE, ISPRIMARYKEY)
SELECT TBL.TABLEKEY, C.COMMONID, C.NAME, C.DATATYPE, C.ISPRIMARYKEY
FROM METADATA.PRODUCTFAMILY PF
JOIN METADATA.DBTABLE TBL ON TBL.PRODFAMILYKEY = PF.PRODFAMILYKEY
JOIN (VALUES
    ('CDR', 'ApplicationGroup', 'ApplicationGroupKey', 'APPLICATIONGROUPKEY', 'int', true),
    ('CDR', 'ApplicationGroup', 'ApplicationGroupName', 'APPLICATIONGROUPNAME', 'string', false),
    ('CDR', 'ApplicationGroup', 'CDRProductFamily', 'CDRPRODUCTFAMILY', 'int', false),
    ('Property', 'Address', 'AddressKey', 'ADDRESSKEY', 'int', true),
    ('Property', 'Address', 'HouseNumber', 'HOUSENUMBER', 'string', false),
    ('Property', 'Address', 'StreetName', 'STREETNAME', 'string', false),
    ('Property', 'Address', 'City', 'CITY', 'string', false),
    ('Property', 'Address', 'ZipCode', 'ZIPCODE', 'string', false),
    ('Property', 'PropertyAddressLink', 'PropertyAddressLinkKey', 'PROPERTYADDRESSLINKKEY', 'int', true),
    ('Property', 'PropertyAddressLink', 'Addresskey', 'ADDRESSKEY', 'int', false),
    ('Property', 'Parcel', 'ParcelKey', 'PARCELKEY', 'int', true),
    ('Property', 'Parcel', 'ParcelID', 'PARCELID', 'string', false),
    ('Property', 'Parcel', 'ParcelName', 'PARCELNAME', 'string', false),
    ('Property', 'Parcel', 'IsCurrent', 'ISCURRENT', 'string', false),
    ('Property', 'Parcel', 'EffectiveDate', 'EFFECTIVEDATE', 'date', false),
    ('Property', 'Parcel', 'ExpireDate', 'EXPIREDATE', 'date', false),
    ('Property', 'PropertyInformation', 'PropertyKey', 'PROPERTYKEY', 'int', true),
    ('Property', 'PropertyInformation', 'PropertyID', 'PROPERTYID', 'string', false),
    ('Property', 'PropertyInformation', 'PropertyName', 'PROPERTYNAME', 'string', false),
    ('Property', 'PropertyInformation', 'Parcel', 'PARCELKEY', 'int', false),
    ('Property', 'PropertyInformation', 'PropertyAddressLinks', 'PROPERTYADDRESSLINKKEY', 'int', false),
    ('Property', 'PropertyInformation', 'IsCurrent', 'ISCURRENT', 'string', false),
    ('Property', 'PropertyInformation', 'EffectiveDate', 'EFFECTIVEDATE', 'date', false),
    ('Property', 'PropertyInformation', 'ExpireDate', 'EXPIREDATE', 'date', false),
    ('Planning', 'FilterGroup', 'FilterGroupKey', 'FILTERGROUPKEY', 'int', true),
    ('Planning', 'FilterGroup', 'Name', 'NAME', 'string', false),
    ('Planning', 'FilterGroup', 'Description', 'DESCRIPTION', 'string', false),
    ('Planning', 'FilterGroup', 'GroupType', 'GROUPTYPE', 'int', false),
    ('Project', 'FilterGroup', 'FilterGroupKey', 'FILTERGROUPKEY', 'int', true),
    ('Project', 'FilterGroup', 'Name', 'NAME', 'string', false),
    ('Project', 'FilterGroup', 'Description', 'DESCRIPTION', 'string', false),
    ('Project', 'FilterGroup', 'GroupType', 'GROUPTYPE', 'int', false),
    ('Building', 'FilterGroup', 'FilterGroupKey', 'FILTERGROUPKEY', 'int', true),
    ('Building', 'FilterGroup', 'Name', 'NAME', 'string', false),
    ('Building', 'FilterGroup', 'Description', 'DESCRIPTION', 'string', false),
    ('Building', 'FilterGroup', 'GroupType', 'GROUPTYPE', 'int', false),
    ('Use', 'FilterGroup', 'FilterGroupKey', 'FILTERGROUPKEY', 'int', true),
    ('Use', 'FilterGroup', 'Name', 'NAME', 'string', false),
    ('Use', 'FilterGroup', 'Description', 'DESCRIPTION', 'string', false),
    ('Use', 'FilterGroup', 'GroupType', 'GROUPTYPE', 'int', false)
) AS C (FAMILY, TBL, COMMONID, NAME, DATATYPE, ISPRIMARYKEY) ON C.FAMILY = PF.NAME AND C.TBL = TBL.COMMONID;

CREATE TEMPORARY TABLE FK (NAME, FAMILY, TBL, COL, REFFAMILY, REFTBL, REFCOL) AS VALUES
    ('FK_PROPADDRLINK_ADDRESS', 'Property', 'PropertyAddressLink', 'Addresskey', 'Property', 'Address', 'AddressKey'),
    ('FK_PROPERTY_PARCEL', 'Property', 'PropertyInformation', 'Parcel', 'Property', 'Parcel', 'ParcelKey'),
    ('FK_PROPERTY_ADDRESSLINK', 'Property', 'PropertyInformation', 'PropertyAddressLinks', 'Property', 'PropertyAddressLink', 'PropertyAddressLinkKey');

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

-- Seeds.
INSERT INTO CDR.APPLICATIONGROUP (APPLICATIONGROUPNAME, CDRPRODUCTFAMILY) VALUES
    ('Residential', 1), ('Commercial', 1),
    ('Downtown Renewal', 4), ('Subdivisions', 4),
    ('Capital Projects', 5),
    ('Events', 7),
    ('Housing Complaints', 3),
    ('Food Service', 2),
    ('Contractors', 6);

INSERT INTO PROPERTY.ADDRESS (HOUSENUMBER, STREETNAME, CITY, ZIPCODE) VALUES
    ('10', 'Elm Street', 'Springfield', '12345'),
    ('22', 'Oak Avenue', 'Springfield', '12345'),
    ('5', 'Main Street', 'Shelbyville', '12399');
INSERT INTO PROPERTY.PROPERTYADDRESSLINK (ADDRESSKEY) SELECT ADDRESSKEY FROM PROPERTY.ADDRESS ORDER BY ADDRESSKEY;
INSERT INTO PROPERTY.PARCEL (PARCELID, PARCELNAME, ISCURRENT, EFFECTIVEDATE, EXPIREDATE) VALUES
    ('P-1001', 'Elm Street Lot', 'Y', DATE '2020-01-01', NULL),
    ('P-1002', 'Oak Avenue Lot', 'Y', DATE '2021-06-01', DATE '2099-12-31'),
    ('P-0900', 'Old Mill Lot', 'N', DATE '2000-01-01', DATE '2019-12-31');
INSERT INTO PROPERTY.PROPERTYINFORMATION (PROPERTYID, PROPERTYNAME, PARCELKEY, PROPERTYADDRESSLINKKEY, ISCURRENT, EFFECTIVEDATE, EXPIREDATE)
SELECT V.PID, V.PNAME, P.PARCELKEY, L.PROPERTYADDRESSLINKKEY, V.CUR, V.EFF, V.EXP
FROM (VALUES
    ('PR-2001', 'Elm Street House', 'P-1001', '10', 'Y', DATE '2020-01-01', DATE '2099-12-31'),
    ('PR-2002', 'Oak Avenue Shop', 'P-1002', '22', 'Y', DATE '2021-06-01', DATE '2099-12-31'),
    ('PR-1900', 'Old Mill', 'P-0900', '5', 'N', DATE '2000-01-01', DATE '2019-12-31')
) AS V (PID, PNAME, PARCEL, HOUSE, CUR, EFF, EXP)
JOIN PROPERTY.PARCEL P ON P.PARCELID = V.PARCEL
JOIN PROPERTY.ADDRESS A ON A.HOUSENUMBER = V.HOUSE
JOIN PROPERTY.PROPERTYADDRESSLINK L ON L.ADDRESSKEY = A.ADDRESSKEY;

INSERT INTO CDR_PLANNING.FILTERGROUP (NAME, DESCRIPTION, GROUPTYPE) VALUES ('Current Planning', 'Current planning staff', 1), ('Long Range', 'Long range planning staff', 1);
INSERT INTO CDR_PROJECT.FILTERGROUP (NAME, DESCRIPTION, GROUPTYPE) VALUES ('Project Review', 'Project review team', 1), ('Engineering', 'Engineering team', 1);
INSERT INTO CDR_BUILDING.FILTERGROUP (NAME, DESCRIPTION, GROUPTYPE) VALUES ('Plan Review', 'Building plan reviewers', 1), ('Inspections', 'Building inspectors', 1);
INSERT INTO CDR_USE.FILTERGROUP (NAME, DESCRIPTION, GROUPTYPE) VALUES ('Right of Way', 'Right of way permits', 1), ('Special Events', 'Event permits', 1);
