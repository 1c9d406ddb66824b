-- Stand-in for the TCMSv2 data folder that the desktop program writes (Visual FoxPro tables).
-- The tables and columns the viewer reads, for the OleDb stand-in (SQLite file tables.db in the
-- data folder), with a few sample rows: two staff and a department account in one department,
-- and attendance on the last three days.
CREATE TABLE badge (BadgeNo CHAR(6), BadgeName CHAR(30), Password CHAR(10), Dept CHAR(20), Expired DATE, Suspend BOOLEAN);
CREATE TABLE dept_tbl (Dept CHAR(20), BadgeNo CHAR(6));
CREATE TABLE fptmp (BadgeNo CHAR(6), Privilege NUMERIC, Password CHAR(10), Fp0 TEXT, Fp1 TEXT, Fp2 TEXT, Fp3 TEXT, Fp4 TEXT, Fp5 TEXT, Fp6 TEXT, Fp7 TEXT, Fp8 TEXT, Fp9 TEXT);
CREATE TABLE sys (DateFormat NUMERIC);
CREATE TABLE scheweek (DiffOtFrom CHAR(5), DiffOtTo CHAR(5));
CREATE TABLE schedule (DiffOtFrom CHAR(5), DiffOtTo CHAR(5));
CREATE TABLE finger (ClkID NUMERIC, Model CHAR(10), Connection CHAR(10), ProductKey CHAR(14), SerialNo CHAR(20), Viewer CHAR(8), Disabled BOOLEAN);
CREATE TABLE clkdata (BadgeNo CHAR(6), Date DATE, Time CHAR(5), Slot NUMERIC, ClkID NUMERIC);
CREATE TABLE attend (BadgeNo CHAR(6), Date DATE,
    "In" CHAR(5), "In_c" BOOLEAN, "In_x" BOOLEAN, "In_s" NUMERIC, "In_v" CHAR(2),
    "Break" CHAR(5), "Break_c" BOOLEAN, "Break_x" BOOLEAN, "Break_s" NUMERIC, "Break_v" CHAR(2),
    "Resume" CHAR(5), "Resume_c" BOOLEAN, "Resume_x" BOOLEAN, "Resume_s" NUMERIC, "Resume_v" CHAR(2),
    "Out" CHAR(5), "Out_c" BOOLEAN, "Out_x" BOOLEAN, "Out_s" NUMERIC, "Out_v" CHAR(2),
    "Ot" CHAR(5), "Ot_c" BOOLEAN, "Ot_x" BOOLEAN, "Ot_s" NUMERIC, "Ot_v" CHAR(2),
    "Done" CHAR(5), "Done_c" BOOLEAN, "Done_x" BOOLEAN, "Done_s" NUMERIC, "Done_v" CHAR(2),
    Work NUMERIC, Overtime NUMERIC, DiffOt NUMERIC, Short NUMERIC);

-- Sample rows
INSERT INTO sys VALUES (2);
INSERT INTO dept_tbl VALUES ('Office', '000100');
INSERT INTO dept_tbl VALUES ('Store', '');
INSERT INTO badge VALUES ('000001', 'Alice Chen', '1111', 'Office', NULL, 0);
INSERT INTO badge VALUES ('000002', 'Bob Lin', '2222', 'Office', NULL, 0);
INSERT INTO badge VALUES ('000100', 'Office', 'office', 'Office', NULL, 0);
INSERT INTO fptmp (BadgeNo, Privilege, Password) VALUES ('000001', 3, 'admin');
INSERT INTO fptmp (BadgeNo, Privilege, Password) VALUES ('000002', 0, '');
INSERT INTO attend SELECT b.BadgeNo, date('now', '-' || d.n || ' days'),
    '08:0' || d.n, 1, 0, 0, '', '12:00', 1, 0, 0, '', '13:00', 1, 0, 0, '',
    '17:3' || d.n, d.n = 2, 0, 0, '', '', 0, 0, 0, '', '', 0, 0, 0, '', 8, 0, 0, 0
    FROM badge b, (SELECT 0 AS n UNION SELECT 1 UNION SELECT 2) d WHERE b.BadgeNo IN ('000001', '000002');
