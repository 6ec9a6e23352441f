-- Data\IxvoNixDatabase.db in plain form: the tables and columns Core, Logic and ViewModels read
-- (IxvoNixDatabaseConnection.Read<T>: every [DatabaseColumn] of T must be a column; strings TEXT).
-- IxvoNixDatabaseConnection makes the .db from this file on first use (DatabaseFile.cs). The first
-- commit shipped no database: the rows below are the ones the jobs need, with names written for
-- this file where the sources give none.

-- CZAZNT_MLG.cs (recorder trigger masks), CZAZNTBuffersDisplayViewModel.cs: bit Index of the
-- 64-bit automation status word; bit 63 is the protection malfunction flag
-- (CZAZNTBufferHandlerStrategy.cs).
CREATE TABLE CZAZNT_AUTOMATION_STATUSES ("Index" INTEGER PRIMARY KEY, Description TEXT);
WITH RECURSIVE n(i) AS (SELECT 0 UNION ALL SELECT i + 1 FROM n WHERE i < 62)
INSERT INTO CZAZNT_AUTOMATION_STATUSES SELECT i, 'Status automatyki ' || (i + 1) FROM n;
INSERT INTO CZAZNT_AUTOMATION_STATUSES VALUES (63, 'Niesprawność zabezpieczeń');

-- SafetyModuleBase.GetInfo, SafetyModuleFactory.Create, AddSafetyModuleViewModel.cs: the CZAZ-NT
-- protection functions by function identificator (the ids SafetyModuleFactory knows).
CREATE TABLE CZAZNT_SAFETY_MODULES (Module_id INTEGER PRIMARY KEY, Name TEXT, Description TEXT, LongDescription TEXT);
INSERT INTO CZAZNT_SAFETY_MODULES VALUES
 (4, '67', 'Nadprądowe kierunkowe', 'Zabezpieczenie nadprądowe kierunkowe z blokadą od prądu magnesującego'),
 (5, '51', 'Nadprądowe zależne', 'Zabezpieczenie nadprądowe o charakterystyce zależnej'),
 (8, '67N', 'Ziemnozwarciowe kierunkowe', 'Zabezpieczenie ziemnozwarciowe kierunkowe'),
 (9, '46', 'Rozruch silnika', 'Zabezpieczenie warunków rozruchu silnika'),
 (12, '49-1', 'Przeciążeniowe cieplne 1', 'Zabezpieczenie przeciążeniowe cieplne silnika'),
 (13, '51CL', 'Nadprądowe 51CL', 'Zabezpieczenie nadprądowe przy załączaniu obciążenia'),
 (14, '51LR/14-1', 'Kontrola rozruchu 1', 'Kontrola rozruchu silnika: prąd rozruchu, prędkość minimalna, czas'),
 (15, '51LR/14-2', 'Kontrola rozruchu 2', 'Kontrola rozruchu silnika: dopuszczalny czas rozruchu, prędkość minimalna'),
 (17, '66', 'Liczba rozruchów', 'Kontrola liczby rozruchów i czasu regeneracji'),
 (27, '27S/59S', 'Napięciowe generatora', 'Zabezpieczenie generatora od wzrostu i spadku napięcia'),
 (30, '81R-1', 'Częstotliwościowe 1', 'Zabezpieczenie od szybkości zmian częstotliwości 1'),
 (31, '81R-2', 'Częstotliwościowe 2', 'Zabezpieczenie od szybkości zmian częstotliwości 2'),
 (35, '55', 'Mocowo-prądowe', 'Zabezpieczenie mocowo-prądowe'),
 (36, 'RTD', 'Temperaturowe', 'Zabezpieczenie temperaturowe z dwunastu torów'),
 (37, '62', 'Przekaźnik czasowy', 'Funkcja czasowa z siedmioma wejściami'),
 (38, 'VAMP', 'Łukoochronne', 'Zabezpieczenie łukoochronne'),
 (39, '49-2', 'Przeciążeniowe cieplne 2', 'Zabezpieczenie przeciążeniowe cieplne'),
 (40, '51N', 'Ziemnozwarciowe', 'Zabezpieczenie nadprądowo-zwarciowe i ziemnozwarciowe'),
 (41, 'SPZ', 'SPZ', 'Samoczynne ponowne załączenie'),
 (42, 'SCO', 'SCO', 'Samoczynne częstotliwościowe odciążenie z SPZ po SCO'),
 (48, 'LRW', 'LRW', 'Lokalna rezerwa wyłącznikowa'),
 (49, 'ZS', 'ZS', 'Funkcja ZS'),
 (50, 'SC', 'Kontrola synchronizmu', 'Kontrola synchronizmu'),
 (51, 'ISO', 'Kontrola izolacji', 'Kontrola izolacji z dwóch zabezpieczeń ziemnozwarciowych');

-- SafetyModuleFactory.CreateDefault and FactoryConfigurationsViewModel.cs: serialized module and
-- device files by Device_id, Module_id and Version (none shipped).
CREATE TABLE SAFETY_MODULES_DEFAULT_CONFIGURATIONS (Device_id INTEGER, Module_id INTEGER, Version INTEGER, Configuration TEXT);
CREATE TABLE DEVICES_DEFAULT_CONFIGURATIONS (Device_id INTEGER, Version INTEGER, Name TEXT, Description TEXT, Configuration TEXT);

-- LogicConfiguratorMainViewModel.cs (006): the PLC memory map the IL and ladder editors resolve
-- %I, %Q and %M addresses against (SymbolTable.FindMemory, which looks the normalised "IB0.0"
-- forms up): I0-I15 at memory bytes 0-15, Q0-Q15 at 64-79 (outputs start at byte 64, as in the
-- Logic tests), M0-M31 at 128-159; byte, word and double-word names on the aligned bit-0 cells.
CREATE TABLE CZAZNT_LOGIC_SYMBOLS (ByteAddr_1 TEXT, ByteAddr_2 TEXT, WordAddr TEXT, DwordAddr TEXT, Byte INTEGER, Bit INTEGER, Description TEXT);
WITH RECURSIVE
 s(sector, base, bytes, name) AS (VALUES ('I', 0, 16, 'Wejście'), ('Q', 64, 16, 'Wyjście'), ('M', 128, 32, 'Znacznik')),
 b(i) AS (SELECT 0 UNION ALL SELECT i + 1 FROM b WHERE i < 31),
 k(j) AS (SELECT 0 UNION ALL SELECT j + 1 FROM k WHERE j < 7)
INSERT INTO CZAZNT_LOGIC_SYMBOLS
SELECT sector || i || '.' || j,
       CASE WHEN j = 0 THEN sector || 'B' || i || '.0' END,
       CASE WHEN j = 0 AND i % 2 = 0 THEN sector || 'W' || i || '.0' END,
       CASE WHEN j = 0 AND i % 4 = 0 THEN sector || 'D' || i || '.0' END,
       base + i, j, name || ' ' || i || '.' || j
FROM s, b, k WHERE i < bytes ORDER BY base, i, j;

-- Logic point definitions (LogicPointDefinition; Type 1 = INPUT): address byte at Page/ByteOrder,
-- bit mask 4 pages higher for ARN-T (ARNT_MLG.cs) and 8 pages higher for ATS-3 and ATS-9
-- (ATS3_MLG.cs, ATS9_MLG.cs). Their Translate methods need at least one INPUT row.
CREATE TABLE ARNT_MLG_LOGIC_POINTS (Type INTEGER, Number INTEGER, Name TEXT, Description TEXT, Page INTEGER, ByteOrder INTEGER);
CREATE TABLE ATS3_MLG_LOGIC_POINTS (Type INTEGER, Number INTEGER, Name TEXT, Description TEXT, Page INTEGER, ByteOrder INTEGER);
CREATE TABLE ATS9_MLG_LOGIC_POINTS (Type INTEGER, Number INTEGER, Name TEXT, Description TEXT, Page INTEGER, ByteOrder INTEGER);
CREATE TABLE MPW_MLG_LOGIC_POINTS (Type INTEGER, Number INTEGER, Name TEXT, Description TEXT, Page INTEGER, ByteOrder INTEGER);
CREATE TABLE ZSZ_MLG_LOGIC_POINTS (Type INTEGER, Number INTEGER, Name TEXT, Description TEXT, Page INTEGER, ByteOrder INTEGER);
WITH RECURSIVE n(i) AS (SELECT 1 UNION ALL SELECT i + 1 FROM n WHERE i < 15)
INSERT INTO ARNT_MLG_LOGIC_POINTS SELECT 1, i, 'LP' || i, 'Punkt logiczny ' || i, 8, i FROM n;
INSERT INTO ATS3_MLG_LOGIC_POINTS SELECT Type, Number, Name, Description, Page, ByteOrder FROM ARNT_MLG_LOGIC_POINTS;
INSERT INTO ATS9_MLG_LOGIC_POINTS SELECT Type, Number, Name, Description, Page, ByteOrder FROM ARNT_MLG_LOGIC_POINTS;
-- LogicPointsMLGViewModel.cs reads the table of the ASD-2 page (ASD2ViewModel) by its type name:
-- the same input points for the logic points search.
CREATE TABLE ASD2_MLG_LOGIC_POINTS (Type INTEGER, Number INTEGER, Name TEXT, Description TEXT, Page INTEGER, ByteOrder INTEGER);
INSERT INTO ASD2_MLG_LOGIC_POINTS SELECT Type, Number, Name, Description, Page, ByteOrder FROM ARNT_MLG_LOGIC_POINTS;

-- CZAZNTMeasurementsDisplayViewModel.cs: the measurements of a CZAZ-NT page; Id is the float slot
-- that CZAZNTBufferHandlerStrategy.cs reads in the measurement frames, rows of Source STATUS and
-- COUNTER are always shown and the others can be chosen.
CREATE TABLE CZAZNT_MEASUREMENTS (Id INTEGER PRIMARY KEY, Symbol TEXT, Text TEXT, Unit TEXT, Source TEXT);
INSERT INTO CZAZNT_MEASUREMENTS VALUES
 (0, 'IL1', 'Prąd fazy L1', 'A', 'POMIAR'),
 (1, 'IL2', 'Prąd fazy L2', 'A', 'POMIAR'),
 (2, 'IL3', 'Prąd fazy L3', 'A', 'POMIAR'),
 (3, 'I0', 'Prąd zerowy', 'A', 'POMIAR'),
 (4, 'UL1', 'Napięcie fazy L1', 'V', 'POMIAR'),
 (5, 'UL2', 'Napięcie fazy L2', 'V', 'POMIAR'),
 (6, 'UL3', 'Napięcie fazy L3', 'V', 'POMIAR'),
 (7, 'U0', 'Napięcie zerowe', 'V', 'POMIAR'),
 (8, 'f', 'Częstotliwość', 'Hz', 'POMIAR'),
 (9, 'ST', 'Status zabezpieczeń', '', 'STATUS'),
 (10, 'LZ', 'Licznik zadziałań', '', 'COUNTER');

-- RecorderSignalsViewModel.cs: the recorder signal pool; ServiceDataContainer.cs: structure names
-- of the service window ("Index" is read as text); OTS_MLG.cs: operators.
CREATE TABLE CZAZNT_SIGNALS (Number INTEGER PRIMARY KEY, Description TEXT);
WITH RECURSIVE n(i) AS (SELECT 1 UNION ALL SELECT i + 1 FROM n WHERE i < 64)
INSERT INTO CZAZNT_SIGNALS SELECT i, 'Sygnał ' || i FROM n;
CREATE TABLE CZAZNT_STRUCTURES ("Index" TEXT, Name TEXT);
CREATE TABLE OTS_OPERATORS (Id INTEGER PRIMARY KEY, Name TEXT, Prefix INTEGER, Number INTEGER);

-- TALMERENEventsInterpreter.cs, ZSZViewModel.cs: event texts by module, function and information
-- number (EventInfo).
CREATE TABLE TALMEREN_MODULES_EVENTS (ModuleId INTEGER, Fun INTEGER, Inf INTEGER, Description TEXT);
CREATE TABLE ZSZ_EVENTS (ModuleId INTEGER, Fun INTEGER, Inf INTEGER, Description TEXT);
