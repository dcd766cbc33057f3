-- sj1.mdb and sj2.mdb: the Korean-language curriculum of semester 1 and 2 (no key on sno: the scheduler renumbers it)
CREATE TABLE 국 (sno INTEGER, sdan TEXT, ssub TEXT, ayoung TEXT, scs TEXT, sct TEXT);
