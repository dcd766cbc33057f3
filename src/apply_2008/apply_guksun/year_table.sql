-- year_table.mdb: the yearly timetable
CREATE TABLE time_table (u1 TEXT, st2 INTEGER);
CREATE TABLE guksun (aday TEXT, achasi TEXT, ayoung TEXT, ayoung2 TEXT);
CREATE TABLE year_table (ano INTEGER, aday TEXT, achasi TEXT, asubj TEXT, ailsu TEXT);
