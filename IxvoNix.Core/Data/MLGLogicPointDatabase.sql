-- Data\MLGLogicPointDatabase.db in plain form. LogicPointDatabaseConnection reads tables named
-- after a device type: <Type>_INPUT (PointID TEXT, Description TEXT, Page INTEGER, Byte INTEGER)
-- and <Type>_OUTPUT (PointID TEXT, Description TEXT, Number INTEGER), and answers a missing table
-- with an empty list. Its only callers (008 MLC and SOLVATIX LogicalPointsViewModel) ask for
-- LOGIC_POINT_TYPE.TRACK, which it rejects before any query, so no table is shipped; the file
-- is made (LogicPointDatabaseConnection, through DatabaseFile.cs) with the schema version only.
PRAGMA user_version = 1;
