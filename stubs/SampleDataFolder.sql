-- The system data of a sample data folder: sqlite3 <folder>/system.db < stubs/SampleDataFolder.sql
CREATE TABLE Company (Name TEXT, Address1 TEXT, Address2 TEXT, City TEXT, State TEXT, Zip TEXT, Phone TEXT);
INSERT INTO Company VALUES ('Sample Construction Company of Portland', '100 Main Street', 'Suite 5', 'Portland', 'OR', '97201', '503-555-0100');
-- Field code 9 is the GL account: sections 1 to 3 the prefix, 4 the base account, 5 the suffix.
CREATE TABLE FieldCodeSections (FieldCode INTEGER, Section INTEGER, Length INTEGER, Separator TEXT);
INSERT INTO FieldCodeSections VALUES (9, 1, 2, '-'), (9, 2, 3, '-'), (9, 4, 4, '-');
-- Which sections of which field code each formatted GL column holds.
CREATE TABLE FormattedColumns (TableName TEXT, FieldName TEXT, FieldCode INTEGER, Sections TEXT);
INSERT INTO FormattedColumns VALUES ('GLM_MASTER_ACCOUNT_PREFIX_A', 'PAPRFX', 9, '1'), ('GLM_MASTER_ACCOUNT_PREFIX_AB', 'PBPRFX', 9, '12'),
  ('GLM_MASTER_ACCOUNT_PREFIX_ABC', 'PCPRFX', 9, '123'), ('GLM_MASTER_BASE_ACCOUNT', 'BSBASE', 9, '4'), ('GLM_MASTER_ACCOUNT', 'AACCT', 9, '12345');
CREATE TABLE CustomDescriptions (Code TEXT, Description TEXT);
INSERT INTO CustomDescriptions VALUES ('9I', 'Account'), ('9IP', 'Prefix');
CREATE TABLE Applications (Abbr TEXT, Installed INTEGER);
INSERT INTO Applications VALUES ('GL', 1), ('AP', 0), ('AR', 0), ('CM', 0), ('CN', 0), ('JC', 0), ('PR', 0);
CREATE TABLE Interfaces (SourceApp TEXT, DestApp TEXT, Active INTEGER);
INSERT INTO Interfaces VALUES ('AP', 'GL', 0), ('AR', 'GL', 0), ('CM', 'GL', 0), ('JC', 'GL', 0), ('PR', 'GL', 0);
