-- Sample data: two departments, three employees and three users (manager may see everyone and has the monthly
-- summary; clerk lacks it; ana may see only her own data), with work-resume days for the current month.
INSERT INTO departments VALUES ('d1', 'Desenvolvimento'), ('d2', 'Administração');
INSERT INTO employees VALUES ('e1', 1000, 'Ana Ribeiro', 'd1'), ('e2', 1001, 'Bruno Dias', 'd1'), ('e3', 1002, 'Carla Matos', 'd2');
INSERT INTO users VALUES ('u1', 'manager', 'acc1', 'e2', 0), ('u2', 'clerk', 'acc1', 'e3', 0), ('u3', 'ana', 'acc1', 'e1', 1);
INSERT INTO userFunctions VALUES ('u1', 'f0000000-0000-0000-0000-000000000001'), ('u3', 'f0000000-0000-0000-0000-000000000001');
INSERT INTO userEmployees VALUES ('u1', 'e1'), ('u1', 'e2'), ('u1', 'e3'), ('u2', 'e3');
INSERT INTO schedules VALUES
    (2, 'Normal 09:00-18:00', '1900-01-01 06:00:00', 0, 0, '1900-01-01 09:00:00', '1900-01-01 01:00:00', '1900-01-01 17:00:00',
        '1900-01-01 18:00:00', '1900-01-01 02:00:00', 0, NULL),
    (3, 'Isento', '1900-01-01 04:00:00', 1, 1, NULL, NULL, NULL, NULL, NULL, 0, NULL),
    (4, 'Isento semanal 40h', '1900-01-01 00:00:00', 0, 1, NULL, NULL, NULL, NULL, NULL, 1, '1900-01-02 16:00:00');
INSERT INTO reasons VALUES ('r2', 'Consulta médica');
-- Weekdays of the current month, 8h each; on the second Tuesday a fault, on the second Wednesday a 6h day and on
-- the second Thursday 1h30 of extra hours.
INSERT INTO workResume
WITH RECURSIVE days(d) AS (
    SELECT date('now', 'start of month')
    UNION ALL SELECT date(d, '+1 day') FROM days WHERE d < date('now', 'start of month', '+1 month', '-1 day'))
SELECT e.id, d || ' 00:00:00', e.schedule, '1900-01-01 08:00:00',
    CASE WHEN day = 2 THEN '1900-01-01 00:00:00' WHEN day = 3 THEN '1900-01-01 06:00:00' ELSE '1900-01-01 08:00:00' END,
    CASE WHEN day = 4 THEN '1900-01-01 01:30:00' ELSE '1900-01-01 00:00:00' END, day IS 2, 0, 0, 0, 0
FROM (SELECT d, CASE WHEN strftime('%d', d) BETWEEN '08' AND '14' THEN CAST(strftime('%w', d) AS INTEGER) END AS day
      FROM days WHERE strftime('%w', d) NOT IN ('0', '6')),
     (SELECT 'e1' AS id, 2 AS schedule UNION ALL SELECT 'e2', 3 UNION ALL SELECT 'e3', 4) e;
-- Absences on the second Tuesday (a fault) and Wednesday (2h justified), and three days of vacation.
INSERT INTO absences
SELECT 'e1', 'r0000000-0000-0000-0000-000000000001', d || ' 09:00:00', d || ' 18:00:00', 1, 8, 0 FROM
    (SELECT date('now', 'start of month', '+7 days', 'weekday 2') AS d)
UNION ALL SELECT 'e1', 'r2', d || ' 16:00:00', d || ' 18:00:00', 0, 2, 0 FROM
    (SELECT date('now', 'start of month', '+7 days', 'weekday 3') AS d);
INSERT INTO vacations VALUES ('e2', date('now', 'start of month', '+19 days') || ' 00:00:00', date('now', 'start of month', '+21 days') || ' 23:59:59');
