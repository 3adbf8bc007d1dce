-- The portal's database as the monthly summary page uses it (SQLite stands in for the database server),
-- with the rows whose ids time.track.logic.Oids names.
CREATE TABLE functions (idFunction TEXT PRIMARY KEY, name TEXT);
CREATE TABLE systemAuditTypes (idType TEXT PRIMARY KEY, name TEXT);
CREATE TABLE departments (idDepartment TEXT PRIMARY KEY, name TEXT);
CREATE TABLE employees (idEmployee TEXT PRIMARY KEY, number INTEGER, name TEXT, idDepartment TEXT REFERENCES departments);
CREATE TABLE users (idUser TEXT PRIMARY KEY, username TEXT UNIQUE, idAccount TEXT, idEmployee TEXT REFERENCES employees,
    onlyOwnData BOOLEAN NOT NULL DEFAULT 0);
CREATE TABLE userFunctions (idUser TEXT REFERENCES users, idFunction TEXT REFERENCES functions);
-- The employees that each user may see.
CREATE TABLE userEmployees (idUser TEXT REFERENCES users, idEmployee TEXT REFERENCES employees);
-- Times and durations are date-times on 1900-01-01; minWeekWorkHours counts whole days in its day (2 = 24h).
CREATE TABLE schedules (idSchedule INTEGER PRIMARY KEY, name TEXT, hourToChangeDay DATETIME, startPreviousDay BOOLEAN, isento BOOLEAN,
    entryHour DATETIME, startEntryHour DATETIME, startExitHour DATETIME, exitHour DATETIME, stopExitHour DATETIME,
    isWeekIsento BOOLEAN NOT NULL DEFAULT 0, minWeekWorkHours DATETIME);
CREATE TABLE workResume (idEmployee TEXT REFERENCES employees, date DATETIME, idSchedule INTEGER REFERENCES schedules,
    minWorkHours DATETIME, efectiveWorkHours DATETIME, extraHours DATETIME, fault BOOLEAN, notTratedExceptions BOOLEAN,
    isOnAbsences BOOLEAN, isOnVacancies BOOLEAN, isHoliday BOOLEAN);
CREATE TABLE reasons (idReason TEXT PRIMARY KEY, name TEXT);
CREATE TABLE absences (idEmployee TEXT REFERENCES employees, idReason TEXT REFERENCES reasons, startDate DATETIME, endDate DATETIME,
    numberDays INTEGER, hours INTEGER, minutes INTEGER);
CREATE TABLE vacations (idEmployee TEXT REFERENCES employees, startDate DATETIME, endDate DATETIME);
CREATE TABLE parameters (name TEXT PRIMARY KEY, value BOOLEAN);
CREATE TABLE systemAudit (idType TEXT REFERENCES systemAuditTypes, pt TEXT, en TEXT, fr TEXT, es TEXT, idUser TEXT, application TEXT, date DATETIME);
CREATE TABLE pageLog (idUser TEXT, username TEXT, idAccount TEXT, url TEXT, date DATETIME);

INSERT INTO functions VALUES ('f0000000-0000-0000-0000-000000000001', 'Portal: monthly summary report');
INSERT INTO systemAuditTypes VALUES ('a0000000-0000-0000-0000-000000000001', 'Action');
INSERT INTO reasons VALUES ('r0000000-0000-0000-0000-000000000001', 'Falta');
INSERT INTO schedules (idSchedule, name) VALUES (1, 'Sem horário');
INSERT INTO parameters VALUES ('PortalUseDemo', 0), ('HiddeExtraHours', 0);
