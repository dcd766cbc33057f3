/*
 * Rebalances the '국' lesson rows in the per-semester databases sj1.mdb and sj2.mdb against the '국'
 * slots of the yearly timetable in year_table.mdb, and then numbers the lessons inside each unit.
 * For each semester, slots keyed by day and period are first relabelled from the guksun table. The
 * relabelled slots are then numbered in ano order and handed out to the lesson rows of each area.
 * An area short of slots borrows another area's spare slots or takes numbers past the end, and
 * slots that stay spare get '심화-보충' filler rows. When any borrowing happened, the timetable
 * letters are rewritten to follow the lessons' area order. The time_table row with u1 = '2' gives
 * the ano that splits the first semester (below it) from the second (at or above it).
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data.OleDb;
using inicls;

namespace dravalio.schoolmaster.apply_guksun
{
    //국순 프로그램
    public class GukYoulScheduler
    {
        /// <summary>
        /// Jet connection to the timetable database, which holds year_table, time_table and guksun.
        /// </summary>
        string ConStr = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=year_table.mdb";
        /// <summary>
        /// Overwritten by guk_youl_apply with the ini value; its only use shown is that method's
        /// branch choice.
        /// </summary>
        string ayear = "1";

        /// <summary>
        /// Full-year run. It stops when the ini key subjindo/guksun reads "0" or "error". Otherwise
        /// it rebalances both semesters in one call and then refills scs/sct in both lesson
        /// databases.
        /// </summary>
        public void guk_youl_apply()   //국순 프로그램
        {
            if (IniControl.getIni(@".\smm.ini", "subjindo", "guksun") == "0" || IniControl.getIni(@".\smm.ini", "subjindo", "guksun") == "error") return;

            // Values "11", "12" and "13" pick the first branch; any other value that got past the
            // check above picks the second.
            ayear = IniControl.getIni(@".\smm.ini", "subjindo", "guksun");
            if (ayear == "11" || ayear == "12" || ayear == "13")
            {
                // Position matters: index 0 pairs with the '듣' slot list and index 1 with the '읽'
                // list, through the order of datan_3 in guk_youl_apply_all.
                string[] guky1 = { "듣말쓰", "읽기" };
                guk_youl_apply_all(guky1);
            }
            else
            {
                // The same two areas in the same order as the other branch, so both branches lead
                // to the same run.
                string[] guky2 = { "듣말쓰", "읽기" };
                guk_youl_apply_all(guky2);
            }
            // Numbering comes after rebalancing because it reads the final sno order and the
            // filler rows that rebalancing inserts.
            set_chasi_guk1();
            set_chasi_guk2();
        }
        //국순 프로그램
        private void guk_youl_apply_all(string[] guky)
        {
            // First letters of the lesson areas, in final sno order. They are written back over
            // the timetable slots when an area had to borrow.
            List<char> sic = new List<char>(200);
            // Slot numbers per subject letter: datan_3_r takes '읽' slots, datan_3_d takes '듣'
            // slots, and datan_3_s takes every other letter.
            List<int> datan_3_r = new List<int>(150);
            List<int> datan_3_d = new List<int>(100);
            List<int> datan_3_s = new List<int>(100);
            // Index i here matches guky[i]. With the two-area list, index 0 is the '듣' list and
            // index 1 is the '읽' list, and the loops over guky.Length never reach index 2.
            List<int>[] datan_3 = { datan_3_d, datan_3_r, datan_3_s };
            // limited[i] becomes the number of 국 rows whose ayoung equals guky[i], that is, how
            // many lessons area i has.
            int[] limited = { 0, 0, 0 };
            // Starts as the 국 row count taken before filler rows are deleted, and is bumped once
            // per inserted filler row to give its sno.
            int sum = 0;
            // One past the highest real slot number. It grows when an area needs more numbers than
            // the timetable has slots.
            int p_sno = 0;
            // d_sno_d collects surplus slot numbers, and d_sno_v maps each one back to the area
            // index that gave it up. Slot numbers are unique within a semester, so Add never meets
            // a duplicate key here.
            List<int> d_sno_d = new List<int>(50);
            Dictionary<int, int> d_sno_v = new Dictionary<int, int>(50);


            // Maps "aday_achasi" to an area text from guksun. The same dictionary is cleared and
            // refilled for the second semester.
            Dictionary<string, string> slot_ayoung = new Dictionary<string, string>(50);  //값 대치 변수 선언
            // Set once any area has more lessons than slots. Only then is the timetable rewritten
            // from the lesson order.
            bool has_slot_modify = false;

            // tconn stays open through both semesters and is closed at the very end.
            OleDbConnection tconn = new OleDbConnection(ConStr);
            tconn.Open();

            // st2 is spliced into the SQL as a bare number, so every later year_table query splits
            // on ano < st2 for the first semester and ano >= st2 for the second.
            OleDbCommand tcmd = new OleDbCommand("Select st2 From time_table Where u1 = '2' ", tconn);
            OleDbDataReader trd = tcmd.ExecuteReader();
            trd.Read();
            string st2 = trd[0].ToString();
            trd.Close();

            // Loads the first-semester column ayoung. Dictionary.Add throws if guksun has two rows
            // with the same day and period.
            tcmd = new OleDbCommand("Select aday, achasi, ayoung From guksun", tconn);
            trd = tcmd.ExecuteReader();
            while (trd.Read())
            {
                slot_ayoung.Add(trd[0].ToString() + "_" + trd[1].ToString(), trd[2].ToString());
            }
            trd.Close();
            string up_ss = "";
            //1학기 국순 프로그램
            tcmd = new OleDbCommand("Select ano, aday, achasi From year_table Where ano < " + st2 + " and asubj = '국' and ailsu in ('1', '5', '9', '19')", tconn);
            // Relabels each plain '국' slot whose day and period appear in guksun with the first
            // letter of the mapped area. For example, an area "읽기" turns the slot into '읽'. Slots
            // that are not mapped stay '국'.
            trd = tcmd.ExecuteReader();
            while (trd.Read())
            {
                // On a miss, TryGetValue sets up_ss to null, which the next check skips along with
                // empty area texts.
                slot_ayoung.TryGetValue(trd[1].ToString() + "_" + trd[2].ToString(), out up_ss);
                if (string.IsNullOrEmpty(up_ss)) continue;
                tcmd = new OleDbCommand("update year_table set asubj = ? where ano = " + trd[0].ToString(), tconn);
                tcmd.Parameters.AddWithValue("?", up_ss[0].ToString());
                tcmd.ExecuteNonQuery();
            }
            trd.Close();


            // Numbers the lettered slots 1, 2, 3… in ano order across all three letters together.
            // A number therefore marks a slot's position among the semester's lettered slots, and
            // each list is filled in ascending order.
            int sno = 1;
            tcmd = new OleDbCommand("Select ano, asubj, aday, achasi From year_table Where ano < " + st2 + " and asubj in ('듣', '읽', '쓰') and ailsu in ('1', '5') order by ano", tconn);
            trd = tcmd.ExecuteReader();
            while (trd.Read())
            {
                // Only '읽' and '듣' are tested by name; the query limits the rest to '쓰'.
                up_ss = trd[1].ToString();
                if (up_ss == "읽")
                {
                    datan_3_r.Add(sno);
                }
                else if (up_ss == "듣")
                {
                    datan_3_d.Add(sno);
                }
                else
                {
                    datan_3_s.Add(sno);
                }
                sno++;
            }
            trd.Close();

            // For example, five lettered slots leave sno at 6, so invented numbers start at 6.
            p_sno = sno;

            // sj1.mdb holds the first-semester lesson rows in table 국.
            OleDbConnection gconn = new OleDbConnection("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=sj1.mdb");
            gconn.Open();

            // Counted before the delete below, so filler rows get sno values above the old total,
            // including old filler rows.
            tcmd = new OleDbCommand("Select count(sno) From 국", gconn);
            sum = (int)tcmd.ExecuteScalar();

            // Drops filler rows inserted by an earlier run so the spare-slot count is rebuilt from
            // scratch.
            tcmd = new OleDbCommand("delete from 국 where ssub = '담임재량시간'", gconn);
            tcmd.ExecuteNonQuery();

            int d_limited = 0;
            int d_sno = 0;

            // First pass: an area with more slots than lessons keeps its lowest limited[i] slot
            // numbers and puts the rest into the surplus. Example: '듣' slots [1,3,5] with 2 '듣말쓰'
            // lessons keeps [1,3], and surplus 5 is recorded as coming from area 0.
            for (int i = 0; i < guky.Length; i++)
            {
                tcmd = new OleDbCommand("Select count(sno) From 국 Where ayoung = '" + guky[i] + "'", gconn);
                limited[i] = (int)tcmd.ExecuteScalar();
                // Positive means spare slots, negative means the area is short, and zero means an
                // exact fit.
                d_limited = datan_3[i].Count - limited[i];

                if (d_limited > 0)
                {
                    for (int j = limited[i]; j < datan_3[i].Count; j++)
                    {
                        d_sno = datan_3[i][j];
                        d_sno_d.Add(d_sno);
                        d_sno_v.Add(d_sno, i);
                    }
                    // Removes exactly the entries just copied to the surplus, so the list length
                    // equals limited[i].
                    datan_3[i].RemoveRange(limited[i], d_limited);
                }
            }

            // Sorting makes short areas take the lowest spare slot numbers first.
            d_sno_d.Sort();
            for (int i = 0; i < guky.Length; i++)
            {
                // Second pass: a short area takes surplus slots, and once those run out it takes
                // new numbers from p_sno. Continuing the example, with '읽' slots [2,4] and 3 '읽기'
                // lessons, '읽' takes 5 and becomes [2,4,5].
                d_limited = limited[i] - datan_3[i].Count;
                if (d_limited > 0)
                {
                    for (int j = 0; j < d_limited; j++)
                    {
                        if (d_sno_d.Count > 0)
                        {
                            datan_3[i].Add(d_sno_d[0]);
                            d_sno_d.RemoveAt(0);
                        }
                        else
                        {
                            // An invented number points past the last lettered slot, so no
                            // timetable slot is behind it.
                            datan_3[i].Add(p_sno);
                            p_sno++;
                        }
                    }
                    // Borrowing or inventing numbers means slot letters no longer match areas,
                    // which triggers the rewrite at the end.
                    has_slot_modify = true;
                }
            }

            // Surplus nobody borrowed goes back to its own area, and a filler row is inserted for
            // each slot. This keeps every area's slot count equal to its lesson count.
            if (d_sno_d.Count > 0)
            {
                for (int i = 0; i < d_sno_d.Count; i++)
                {
                    // d_sno is reused here as the area index the slot came from.
                    d_sno_v.TryGetValue(d_sno_d[i], out d_sno);
                    datan_3[d_sno].Add(d_sno_d[i]);
                    sum += 1;
                    // The filler row carries its area's ayoung, so the matching pass below gives
                    // it one of that area's slots.
                    tcmd = new OleDbCommand("insert into 국 (sno, sdan, ssub, ayoung) values(" + sum + ", '심화-보충', '담임재량시간', '" + guky[d_sno] + "')", gconn);
                    tcmd.ExecuteNonQuery();
                }
            }

            // Moves every row to sno 1000, 1001, … in order. The small slot numbers written next
            // then do not match a row that still has its old sno.
            sno = 1000;
            tcmd = new OleDbCommand("Select sno From 국 order by sno", gconn);
            trd = tcmd.ExecuteReader();
            while (trd.Read())
            {
                tcmd = new OleDbCommand("update 국 set sno = " + sno + " where sno = " + trd.GetInt32(0), gconn);
                tcmd.ExecuteNonQuery();
                sno += 1;
            }
            trd.Close();

            // Third pass: the k-th lesson row of an area, in sno order, receives the k-th smallest
            // slot number of that area. In the example, '듣말쓰' rows get 1 and 3, and '읽기' rows get
            // 2, 4 and 5.
            for (int i = 0; i < guky.Length; i++)
            {
                datan_3[i].Sort();
                tcmd = new OleDbCommand("Select sno From 국 where ayoung = '" + guky[i] + "' order by sno", gconn);
                trd = tcmd.ExecuteReader();
                d_limited = 0;
                while (trd.Read())
                {
                    // The earlier passes make datan_3[i] exactly as long as the number of rows
                    // with ayoung guky[i], filler rows included, so the index stays in range.
                    tcmd = new OleDbCommand("update 국 set sno = " + datan_3[i][d_limited] + " where sno = " + trd.GetInt32(0), gconn);
                    tcmd.ExecuteNonQuery();
                    d_limited += 1;
                }
                trd.Close();
            }


            // Rewrites the timetable letters to follow the new lesson order. In the example the
            // area letters read 듣, 읽, 듣, 읽, 읽, so slot 5 changes from '듣' to '읽'.
            if (has_slot_modify == true)
            {
                // Reads every 국 row, including rows whose area is not in guky, which then follow
                // the renumbered ones at their 1000-range sno.
                tcmd = new OleDbCommand("Select ayoung From 국 order by sno", gconn);
                trd = tcmd.ExecuteReader();

                while (trd.Read())
                {
                    // Takes the first character of each area: "듣말쓰" gives '듣' and "읽기" gives '읽'.
                    // GetString throws if ayoung is null.
                    sic.Add(trd.GetString(0)[0]);
                }
                trd.Close();

                // Includes '국' slots as well, so slots that were not relabelled are overwritten in
                // sequence too.
                tcmd = new OleDbCommand("Select ano From year_table Where ano < " + st2 + " and asubj in ('국', '듣', '읽', '쓰') and ailsu in ('1', '5') order by ano", tconn);
                trd = tcmd.ExecuteReader();
                d_limited = 0;
                // p_sno is reused as the stop count.
                p_sno = sic.Count;
                while (trd.Read())
                {
                    tcmd = new OleDbCommand("update year_table set asubj = ? where ano = " + trd.GetInt32(0), tconn);
                    tcmd.Parameters.AddWithValue("?", sic[d_limited].ToString());
                    tcmd.ExecuteNonQuery();
                    d_limited += 1;
                    // Stops when either the area letters or the timetable rows run out, whichever
                    // comes first.
                    if (d_limited == p_sno) break;
                }
                trd.Close();
            }
            gconn.Close();

            // Resets the shared collections and the flag so the second semester starts empty. sum
            // and limited are overwritten before use.
            sic.Clear();
            datan_3_d.Clear();
            datan_3_r.Clear();
            datan_3_s.Clear();
            d_sno_d.Clear();
            d_sno_v.Clear();
            slot_ayoung.Clear();
            has_slot_modify = false;

            // The second semester reads the ayoung2 column with the same day and period keys.
            tcmd = new OleDbCommand("Select aday, achasi, ayoung2 From guksun", tconn);
            trd = tcmd.ExecuteReader();
            while (trd.Read())
            {
                slot_ayoung.Add(trd[0].ToString() + "_" + trd[1].ToString(), trd[2].ToString());
            }
            trd.Close();

            //2학기 국순 프로그램
            tcmd = new OleDbCommand("Select ano, aday, achasi From year_table Where ano >= " + st2 + " and asubj = '국' and ailsu in ('1', '5', '9', '19')", tconn);
            // Same relabelling as the first semester, limited to ano at or above st2.
            trd = tcmd.ExecuteReader();
            while (trd.Read())
            {
                slot_ayoung.TryGetValue(trd[1].ToString() + "_" + trd[2].ToString(), out up_ss);
                if (string.IsNullOrEmpty(up_ss)) continue;
                tcmd = new OleDbCommand("update year_table set asubj = ? where ano = " + trd[0].ToString(), tconn);
                tcmd.Parameters.AddWithValue("?", up_ss[0].ToString());
                tcmd.ExecuteNonQuery();
            }
            trd.Close();


            // Slot numbers restart at 1, so they count positions inside the second semester only.
            sno = 1;
            tcmd = new OleDbCommand("Select ano, asubj, aday, achasi From year_table Where ano >= " + st2 + " and asubj in ('듣', '읽', '쓰') and ailsu in ('1', '5') order by ano", tconn);
            trd = tcmd.ExecuteReader();
            while (trd.Read())
            {
                up_ss = trd[1].ToString();
                if (up_ss == "읽")
                {
                    datan_3_r.Add(sno);
                }
                else if (up_ss == "듣")
                {
                    datan_3_d.Add(sno);
                }
                else
                {
                    datan_3_s.Add(sno);
                }
                sno++;
            }
            trd.Close();

            // One past the last second-semester slot number, used for invented numbers.
            p_sno = sno;


            // sj2.mdb holds the second-semester lesson rows in table 국.
            OleDbConnection hconn = new OleDbConnection("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=sj2.mdb");
            hconn.Open();

            tcmd = new OleDbCommand("Select count(sno) From 국", hconn);
            // Counted before deleting filler rows, as in the first semester.
            sum = (int)tcmd.ExecuteScalar();

            tcmd = new OleDbCommand("delete from 국 where ssub = '담임재량시간'", hconn);
            tcmd.ExecuteNonQuery();

            d_limited = 0;
            d_sno = 0;

            // First pass for the second semester: spare slots beyond each area's lesson count go
            // to the surplus.
            for (int i = 0; i < guky.Length; i++)
            {
                tcmd = new OleDbCommand("Select count(sno) From 국 Where ayoung = '" + guky[i] + "'", hconn);
                limited[i] = (int)tcmd.ExecuteScalar();
                d_limited = datan_3[i].Count - limited[i];
                if (d_limited > 0)
                {
                    for (int j = limited[i]; j < datan_3[i].Count; j++)
                    {
                        d_sno = datan_3[i][j];
                        d_sno_d.Add(d_sno);
                        d_sno_v.Add(d_sno, i);
                    }
                    datan_3[i].RemoveRange(limited[i], d_limited);
                }
            }

            // Second pass: short areas take the lowest surplus numbers first, then numbers from
            // p_sno.
            d_sno_d.Sort();
            for (int i = 0; i < guky.Length; i++)
            {
                d_limited = limited[i] - datan_3[i].Count;
                if (d_limited > 0)
                {
                    for (int j = 0; j < d_limited; j++)
                    {
                        if (d_sno_d.Count > 0)
                        {
                            datan_3[i].Add(d_sno_d[0]);
                            d_sno_d.RemoveAt(0);
                        }
                        else
                        {
                            datan_3[i].Add(p_sno);
                            p_sno++;
                        }
                    }
                    has_slot_modify = true;
                }
            }

            // Leftover surplus returns to its area, with one '심화-보충' filler row per slot.
            if (d_sno_d.Count > 0)
            {
                for (int i = 0; i < d_sno_d.Count; i++)
                {
                    d_sno_v.TryGetValue(d_sno_d[i], out d_sno);
                    datan_3[d_sno].Add(d_sno_d[i]);
                    sum += 1;
                    tcmd = new OleDbCommand("insert into 국 (sno, sdan, ssub, ayoung) values(" + sum + ", '심화-보충', '담임재량시간', '" + guky[d_sno] + "')", hconn);
                    tcmd.ExecuteNonQuery();
                }
            }

            // Moves all rows into the 1000 range so the slot numbers written next cannot clash
            // with old sno values.
            sno = 1000;
            tcmd = new OleDbCommand("Select sno From 국 order by sno", hconn);
            trd = tcmd.ExecuteReader();
            while (trd.Read())
            {
                tcmd = new OleDbCommand("update 국 set sno = " + sno + " where sno = " + trd.GetInt32(0), hconn);
                tcmd.ExecuteNonQuery();
                sno += 1;
            }
            trd.Close();


            // Pairs each area's rows in sno order with its sorted slot numbers.
            for (int i = 0; i < guky.Length; i++)
            {
                datan_3[i].Sort();
                tcmd = new OleDbCommand("Select sno From 국 where ayoung = '" + guky[i] + "' order by sno", hconn);
                trd = tcmd.ExecuteReader();
                d_limited = 0;
                while (trd.Read())
                {
                    tcmd = new OleDbCommand("update 국 set sno = " + datan_3[i][d_limited] + " where sno = " + trd.GetInt32(0), hconn);
                    tcmd.ExecuteNonQuery();
                    d_limited += 1;
                }
                trd.Close();
            }


            // Only runs when some area in this semester had to borrow; the flag was reset after
            // the first semester.
            if (has_slot_modify == true)
            {
                tcmd = new OleDbCommand("Select ayoung From 국 order by sno", hconn);
                trd = tcmd.ExecuteReader();

                while (trd.Read())
                {
                    sic.Add(trd.GetString(0)[0]);
                }
                trd.Close();

                // Rewrites second-semester slots from ano st2 upward with the area letters in sno
                // order.
                tcmd = new OleDbCommand("Select ano From year_table Where ano >= " + st2 + " and asubj in ('국', '듣', '읽', '쓰') and ailsu in ('1', '5') order by ano", tconn);
                trd = tcmd.ExecuteReader();
                d_limited = 0;
                p_sno = sic.Count;
                while (trd.Read())
                {
                    tcmd = new OleDbCommand("update year_table set asubj = ? where ano = " + trd.GetInt32(0), tconn);
                    tcmd.Parameters.AddWithValue("?", sic[d_limited].ToString());
                    tcmd.ExecuteNonQuery();
                    d_limited += 1;
                    if (d_limited == p_sno) break;
                }
                trd.Close();
            }
            hconn.Close();

            // Closes the timetable connection only after both semesters have used it.
            tconn.Close();
        }

        /// <summary>
        /// Fills scs and sct in sj1.mdb. For each unit of an area, scs is a row's position in sno
        /// order and sct is the unit's size. It depends on the sno order that rebalancing leaves
        /// behind.
        /// </summary>
        private void set_chasi_guk1()
        {
            OleDbConnection gconn = new OleDbConnection("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=sj1.mdb");
            gconn.Open();

            string ayoung = "";
            string sdan = "";
            string sno = "";
            List<string> sic = new List<string>(100);

            // Blanking every row makes an empty scs and sct pair mean "not yet numbered", which
            // the loop below relies on.
            OleDbCommand cmd = new OleDbCommand("update 국 set scs ='', sct=''", gconn);
            cmd.ExecuteNonQuery();

            // The loop ends because each round marks at least the picked row, and that row always
            // belongs to its own group.
            while (true)
            {
                // Picks the lowest-sno row that is not yet numbered.
                cmd = new OleDbCommand("Select sno, ayoung, sdan From 국 where  scs = '' and sct = '' order by sno", gconn);
                OleDbDataReader red = cmd.ExecuteReader();
                // No remaining row means every row has both values set.
                if (red.HasRows == false) break;
                red.Read();
                ayoung = red[1].ToString();
                sdan = red[2].ToString();
                sno = red[0].ToString();
                red.Close();

                // A row with an empty area or unit, or a '심화보충' or '심화-보충' unit, counts alone as 1
                // of 1.
                if (ayoung != "" && sdan != "" && sdan != "심화보충" && sdan != "심화-보충")
                {
                    // Gathers every row with the same area and unit, including the picked one. For
                    // example, rows at sno 4, 7 and 9 get scs 1, 2, 3 and sct 3.
                    cmd = new OleDbCommand("Select sno From 국 where ayoung = ? and sdan = ?  order by sno", gconn);
                    cmd.Parameters.AddWithValue("?", ayoung);
                    cmd.Parameters.AddWithValue("?", sdan);
                    red = cmd.ExecuteReader();
                    sic.Clear();
                    while (red.Read())
                    {
                        sic.Add(red[0].ToString());
                    }
                    red.Close();
                    int n = sic.Count;
                    // Always true for the picked row; n is at least 1.
                    if (n > 0)
                    {
                        for (int i = 1; i <= n; i++)
                        {
                            cmd = new OleDbCommand("update 국 set scs = '" + i + "', sct = '" + n + "' Where sno = " + sic[i - 1], gconn);
                            cmd.ExecuteNonQuery();
                        }
                    }
                }
                else
                {
                    // Marks only this row, so each filler row is numbered on its own.
                    cmd = new OleDbCommand("update 국 set scs = '1', sct = '1' Where sno = " + sno, gconn);
                    cmd.ExecuteNonQuery();
                }
            }
            gconn.Close();
        }

        /// <summary>
        /// The same numbering as set_chasi_guk1, applied to sj2.mdb.
        /// </summary>
        private void set_chasi_guk2()
        {
            OleDbConnection hconn = new OleDbConnection("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=sj2.mdb");
            hconn.Open();
            string ayoung = "";
            string sdan = "";
            string sno = "";
            List<string> sic = new List<string>(100);

            // Clears every row so all of them take part in the loop below.
            OleDbCommand cmd = new OleDbCommand("update 국 set scs ='', sct=''", hconn);
            cmd.ExecuteNonQuery();

            while (true)
            {
                // Takes the next not-yet-numbered row in sno order.
                cmd = new OleDbCommand("Select sno, ayoung, sdan From 국 where  scs = '' and sct = '' order by sno", hconn);
                OleDbDataReader red = cmd.ExecuteReader();
                if (red.HasRows == false) break;
                red.Read();
                ayoung = red[1].ToString();
                sdan = red[2].ToString();
                sno = red[0].ToString();
                red.Close();

                // Same rule: empty area or unit, or a '심화' filler unit, gets 1 of 1.
                if (ayoung != "" && sdan != "" && sdan != "심화보충" && sdan != "심화-보충")
                {
                    cmd = new OleDbCommand("Select sno From 국 where ayoung = ? and sdan = ?  order by sno", hconn);
                    cmd.Parameters.AddWithValue("?", ayoung);
                    cmd.Parameters.AddWithValue("?", sdan);
                    red = cmd.ExecuteReader();
                    sic.Clear();
                    while (red.Read())
                    {
                        sic.Add(red[0].ToString());
                    }
                    red.Close();
                    int n = sic.Count;
                    if (n > 0)
                    {
                        for (int i = 1; i <= n; i++)
                        {
                            // The i-th row of the group in sno order gets scs i, and sct holds the
                            // group size n.
                            cmd = new OleDbCommand("update 국 set scs = '" + i + "', sct = '" + n + "' Where sno = " + sic[i - 1], hconn);
                            cmd.ExecuteNonQuery();
                        }
                    }
                }
                else
                {
                    // Numbers the single row as 1 of 1.
                    cmd = new OleDbCommand("update 국 set scs = '1', sct = '1' Where sno = " + sno, hconn);
                    cmd.ExecuteNonQuery();
                }
            }
            hconn.Close();
        }

        //국순 프로그램
        public void set_chasi_all()
        {
            // Refreshes scs and sct in both lesson databases without rebalancing; each call
            // touches only its own database.
            set_chasi_guk1();
            set_chasi_guk2();
        }
        //국순 프로그램
        public void guk_youl_apply_hakgi(string ayear, string hakgi)
        {
            // Only "0" stops this path; an "error" value goes on, unlike guk_youl_apply. The ayear
            // parameter hides the field of the same name.
            if (IniControl.getIni(@".\smm.ini", "subjindo", "guksun") == "0") return;

            // Both choices give the same two areas, in the order that lines up with the '듣' and
            // '읽' slot lists.
            var guky = (ayear == "11" || ayear == "12" || ayear == "13") ? new[] { "듣말쓰", "읽기" } : new[] { "듣말쓰", "읽기" };
            // Any hakgi other than "1" runs the second semester.
            if (hakgi == "1")
            {
                guk_youl_apply_1hakgi(guky);
                // Numbers only the database that was just rebalanced.
                set_chasi_guk1();
            }
            else
            {
                guk_youl_apply_2hakgi(guky);
                set_chasi_guk2();
            }
        }
        //1학기
        private void guk_youl_apply_1hakgi(string[] guky)
        {
            // Runs the same steps as the first-semester half of guk_youl_apply_all on its own
            // connections, so one semester can be redone without touching the other.
            List<char> sic = new List<char>(200);
            List<int> datan_3_r = new List<int>(150);
            List<int> datan_3_d = new List<int>(100);
            List<int> datan_3_s = new List<int>(100);
            List<int>[] datan_3 = { datan_3_d, datan_3_r, datan_3_s };
            int[] limited = { 0, 0, 0 };
            int sum = 0;
            int p_sno = 0;
            List<int> d_sno_d = new List<int>(50);
            Dictionary<int, int> d_sno_v = new Dictionary<int, int>(50);


            Dictionary<string, string> slot_ayoung = new Dictionary<string, string>(50);
            bool has_slot_modify = false;

            OleDbConnection tconn = new OleDbConnection(ConStr);
            tconn.Open();

            // Reads the semester boundary; only rows with ano below it are touched here.
            OleDbCommand tcmd = new OleDbCommand("Select st2 From time_table Where u1 = '2' ", tconn);
            OleDbDataReader trd = tcmd.ExecuteReader();
            trd.Read();
            string st2 = trd[0].ToString();
            trd.Close();

            // Loads the ayoung column; duplicate day and period pairs in guksun make Add throw.
            tcmd = new OleDbCommand("Select aday, achasi, ayoung From guksun", tconn);
            trd = tcmd.ExecuteReader();
            while (trd.Read())
            {
                slot_ayoung.Add(trd[0].ToString() + "_" + trd[1].ToString(), trd[2].ToString());
            }
            trd.Close();
            string up_ss = "";

            // Relabels mapped '국' slots with the first letter of their area.
            tcmd = new OleDbCommand("Select ano, aday, achasi From year_table Where ano < " + st2 + " and asubj = '국' and ailsu in ('1', '5', '9', '19')", tconn);
            trd = tcmd.ExecuteReader();
            while (trd.Read())
            {
                slot_ayoung.TryGetValue(trd[1].ToString() + "_" + trd[2].ToString(), out up_ss);
                if (string.IsNullOrEmpty(up_ss)) continue;
                tcmd = new OleDbCommand("update year_table set asubj = ? where ano = " + trd[0].ToString(), tconn);
                tcmd.Parameters.AddWithValue("?", up_ss[0].ToString());
                tcmd.ExecuteNonQuery();
            }
            trd.Close();


            // Numbers the lettered slots from 1 in ano order into the per-letter lists.
            int sno = 1;
            tcmd = new OleDbCommand("Select ano, asubj, aday, achasi From year_table Where ano < " + st2 + " and asubj in ('듣', '읽', '쓰') and ailsu in ('1', '5') order by ano", tconn);
            trd = tcmd.ExecuteReader();
            while (trd.Read())
            {
                up_ss = trd[1].ToString();
                if (up_ss == "읽")
                {
                    datan_3_r.Add(sno);
                }
                else if (up_ss == "듣")
                {
                    datan_3_d.Add(sno);
                }
                else
                {
                    datan_3_s.Add(sno);
                }
                sno++;
            }
            trd.Close();

            p_sno = sno;

            OleDbConnection gconn = new OleDbConnection("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=sj1.mdb");
            gconn.Open();

            // Counted before the filler delete, so new filler sno values start above the old
            // total.
            tcmd = new OleDbCommand("Select count(sno) From 국", gconn);
            sum = (int)tcmd.ExecuteScalar();

            // Removes old filler rows so spare slots are counted fresh.
            tcmd = new OleDbCommand("delete from 국 where ssub = '담임재량시간'", gconn);
            tcmd.ExecuteNonQuery();

            int d_limited = 0;
            int d_sno = 0;

            // Moves each area's slot numbers beyond its lesson count into the surplus.
            for (int i = 0; i < guky.Length; i++)
            {
                tcmd = new OleDbCommand("Select count(sno) From 국 Where ayoung = '" + guky[i] + "'", gconn);
                limited[i] = (int)tcmd.ExecuteScalar();
                d_limited = datan_3[i].Count - limited[i];

                if (d_limited > 0)
                {
                    for (int j = limited[i]; j < datan_3[i].Count; j++)
                    {
                        d_sno = datan_3[i][j];
                        d_sno_d.Add(d_sno);
                        d_sno_v.Add(d_sno, i);
                    }
                    datan_3[i].RemoveRange(limited[i], d_limited);
                }
            }

            d_sno_d.Sort();
            // Short areas borrow the lowest surplus first, then get numbers past the last slot.
            for (int i = 0; i < guky.Length; i++)
            {
                d_limited = limited[i] - datan_3[i].Count;
                if (d_limited > 0)
                {
                    for (int j = 0; j < d_limited; j++)
                    {
                        if (d_sno_d.Count > 0)
                        {
                            datan_3[i].Add(d_sno_d[0]);
                            d_sno_d.RemoveAt(0);
                        }
                        else
                        {
                            datan_3[i].Add(p_sno);
                            p_sno++;
                        }
                    }
                    has_slot_modify = true;
                }
            }

            // Each unborrowed slot returns to its area and gets a filler row.
            if (d_sno_d.Count > 0)
            {
                for (int i = 0; i < d_sno_d.Count; i++)
                {
                    d_sno_v.TryGetValue(d_sno_d[i], out d_sno);
                    datan_3[d_sno].Add(d_sno_d[i]);
                    sum += 1;
                    tcmd = new OleDbCommand("insert into 국 (sno, sdan, ssub, ayoung) values(" + sum + ", '심화-보충', '담임재량시간', '" + guky[d_sno] + "')", gconn);
                    tcmd.ExecuteNonQuery();
                }
            }

            // Shifts all sno values to 1000 upward before the small slot numbers are written.
            sno = 1000;
            tcmd = new OleDbCommand("Select sno From 국 order by sno", gconn);
            trd = tcmd.ExecuteReader();
            while (trd.Read())
            {
                tcmd = new OleDbCommand("update 국 set sno = " + sno + " where sno = " + trd.GetInt32(0), gconn);
                tcmd.ExecuteNonQuery();
                sno += 1;
            }
            trd.Close();

            // Gives each area's rows, in sno order, that area's sorted slot numbers.
            for (int i = 0; i < guky.Length; i++)
            {
                datan_3[i].Sort();
                tcmd = new OleDbCommand("Select sno From 국 where ayoung = '" + guky[i] + "' order by sno", gconn);
                trd = tcmd.ExecuteReader();
                d_limited = 0;
                while (trd.Read())
                {
                    tcmd = new OleDbCommand("update 국 set sno = " + datan_3[i][d_limited] + " where sno = " + trd.GetInt32(0), gconn);
                    tcmd.ExecuteNonQuery();
                    d_limited += 1;
                }
                trd.Close();
            }


            // Rewrites first-semester slot letters only when borrowing happened.
            if (has_slot_modify == true)
            {
                tcmd = new OleDbCommand("Select ayoung From 국 order by sno", gconn);
                trd = tcmd.ExecuteReader();

                while (trd.Read())
                {
                    sic.Add(trd.GetString(0)[0]);
                }
                trd.Close();

                tcmd = new OleDbCommand("Select ano From year_table Where ano < " + st2 + " and asubj in ('국', '듣', '읽', '쓰') and ailsu in ('1', '5') order by ano", tconn);
                trd = tcmd.ExecuteReader();
                d_limited = 0;
                p_sno = sic.Count;
                while (trd.Read())
                {
                    tcmd = new OleDbCommand("update year_table set asubj = ? where ano = " + trd.GetInt32(0), tconn);
                    tcmd.Parameters.AddWithValue("?", sic[d_limited].ToString());
                    tcmd.ExecuteNonQuery();
                    d_limited += 1;
                    // Stops once every area letter has been written.
                    if (d_limited == p_sno) break;
                }
                trd.Close();
            }
            gconn.Close();

            tconn.Close();
        }
        //2학기
        private void guk_youl_apply_2hakgi(string[] guky)
        {
            // The second-semester counterpart: ayoung2, ano at or above st2, and sj2.mdb.
            List<char> sic = new List<char>(200);
            List<int> datan_3_r = new List<int>(150);
            List<int> datan_3_d = new List<int>(100);
            List<int> datan_3_s = new List<int>(100);
            List<int>[] datan_3 = { datan_3_d, datan_3_r, datan_3_s };
            int[] limited = { 0, 0, 0 };
            int sum = 0;
            int p_sno = 0;
            List<int> d_sno_d = new List<int>(50);
            Dictionary<int, int> d_sno_v = new Dictionary<int, int>(50);


            Dictionary<string, string> slot_ayoung = new Dictionary<string, string>(50);
            bool has_slot_modify = false;
            string up_ss = "";

            OleDbConnection tconn = new OleDbConnection(ConStr);
            tconn.Open();

            OleDbCommand tcmd = new OleDbCommand("Select st2 From time_table Where u1 = '2' ", tconn);
            OleDbDataReader trd = tcmd.ExecuteReader();
            trd.Read();
            string st2 = trd[0].ToString();
            trd.Close();

            // The second semester maps day and period to the ayoung2 column.
            tcmd = new OleDbCommand("Select aday, achasi, ayoung2 From guksun", tconn);
            trd = tcmd.ExecuteReader();
            while (trd.Read())
            {
                slot_ayoung.Add(trd[0].ToString() + "_" + trd[1].ToString(), trd[2].ToString());
            }
            trd.Close();

            // Relabels mapped '국' slots from st2 onward.
            tcmd = new OleDbCommand("Select ano, aday, achasi From year_table Where ano >= " + st2 + " and asubj = '국' and ailsu in ('1', '5', '9', '19')", tconn);
            trd = tcmd.ExecuteReader();
            while (trd.Read())
            {
                slot_ayoung.TryGetValue(trd[1].ToString() + "_" + trd[2].ToString(), out up_ss);
                if (string.IsNullOrEmpty(up_ss)) continue;
                tcmd = new OleDbCommand("update year_table set asubj = ? where ano = " + trd[0].ToString(), tconn);
                tcmd.Parameters.AddWithValue("?", up_ss[0].ToString());
                tcmd.ExecuteNonQuery();
            }
            trd.Close();


            // Slot numbers start at 1 inside the second semester.
            int sno = 1;
            tcmd = new OleDbCommand("Select ano, asubj, aday, achasi From year_table Where ano >= " + st2 + " and asubj in ('듣', '읽', '쓰') and ailsu in ('1', '5') order by ano", tconn);
            trd = tcmd.ExecuteReader();
            while (trd.Read())
            {
                up_ss = trd[1].ToString();
                if (up_ss == "읽")
                {
                    datan_3_r.Add(sno);
                }
                else if (up_ss == "듣")
                {
                    datan_3_d.Add(sno);
                }
                else
                {
                    datan_3_s.Add(sno);
                }
                sno++;
            }
            trd.Close();

            p_sno = sno;

            OleDbConnection hconn = new OleDbConnection("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=sj2.mdb");
            hconn.Open();

            // Row count before the filler delete seeds filler sno values.
            tcmd = new OleDbCommand("Select count(sno) From 국", hconn);
            sum = (int)tcmd.ExecuteScalar();

            tcmd = new OleDbCommand("delete from 국 where ssub = '담임재량시간'", hconn);
            tcmd.ExecuteNonQuery();

            int d_limited = 0;
            int d_sno = 0;

            // First pass: spare slot numbers beyond each area's lesson count go to the surplus.
            for (int i = 0; i < guky.Length; i++)
            {
                tcmd = new OleDbCommand("Select count(sno) From 국 Where ayoung = '" + guky[i] + "'", hconn);
                limited[i] = (int)tcmd.ExecuteScalar();
                d_limited = datan_3[i].Count - limited[i];

                if (d_limited > 0)
                {
                    for (int j = limited[i]; j < datan_3[i].Count; j++)
                    {
                        d_sno = datan_3[i][j];
                        d_sno_d.Add(d_sno);
                        d_sno_v.Add(d_sno, i);
                    }
                    datan_3[i].RemoveRange(limited[i], d_limited);
                }
            }

            d_sno_d.Sort();
            // Second pass: short areas take the sorted surplus, then invented numbers from p_sno.
            for (int i = 0; i < guky.Length; i++)
            {
                d_limited = limited[i] - datan_3[i].Count;
                if (d_limited > 0)
                {
                    for (int j = 0; j < d_limited; j++)
                    {
                        if (d_sno_d.Count > 0)
                        {
                            datan_3[i].Add(d_sno_d[0]);
                            d_sno_d.RemoveAt(0);
                        }
                        else
                        {
                            datan_3[i].Add(p_sno);
                            p_sno++;
                        }
                    }
                    has_slot_modify = true;
                }
            }

            // Leftover surplus gets one '심화-보충' filler row per slot in its original area.
            if (d_sno_d.Count > 0)
            {
                for (int i = 0; i < d_sno_d.Count; i++)
                {
                    d_sno_v.TryGetValue(d_sno_d[i], out d_sno);
                    datan_3[d_sno].Add(d_sno_d[i]);
                    sum += 1;
                    tcmd = new OleDbCommand("insert into 국 (sno, sdan, ssub, ayoung) values(" + sum + ", '심화-보충', '담임재량시간', '" + guky[d_sno] + "')", hconn);
                    tcmd.ExecuteNonQuery();
                }
            }

            // Moves rows into the 1000 range so the reassignment below cannot hit a stale sno.
            sno = 1000;
            tcmd = new OleDbCommand("Select sno From 국 order by sno", hconn);
            trd = tcmd.ExecuteReader();
            while (trd.Read())
            {
                tcmd = new OleDbCommand("update 국 set sno = " + sno + " where sno = " + trd.GetInt32(0), hconn);
                tcmd.ExecuteNonQuery();
                sno += 1;
            }
            trd.Close();


            // Pairs sorted slot numbers with each area's rows in sno order.
            for (int i = 0; i < guky.Length; i++)
            {
                datan_3[i].Sort();
                tcmd = new OleDbCommand("Select sno From 국 where ayoung = '" + guky[i] + "' order by sno", hconn);
                trd = tcmd.ExecuteReader();
                d_limited = 0;
                while (trd.Read())
                {
                    tcmd = new OleDbCommand("update 국 set sno = " + datan_3[i][d_limited] + " where sno = " + trd.GetInt32(0), hconn);
                    tcmd.ExecuteNonQuery();
                    d_limited += 1;
                }
                trd.Close();
            }


            // Rewrites second-semester slot letters from the lesson order when borrowing happened.
            if (has_slot_modify == true)
            {
                tcmd = new OleDbCommand("Select ayoung From 국 order by sno", hconn);
                trd = tcmd.ExecuteReader();

                while (trd.Read())
                {
                    sic.Add(trd.GetString(0)[0]);
                }
                trd.Close();

                // Includes '국' slots so every lettered or unlettered Korean slot is overwritten in
                // turn.
                tcmd = new OleDbCommand("Select ano From year_table Where ano >= " + st2 + " and asubj in ('국', '듣', '읽', '쓰') and ailsu in ('1', '5') order by ano", tconn);
                trd = tcmd.ExecuteReader();
                d_limited = 0;
                p_sno = sic.Count;
                while (trd.Read())
                {
                    tcmd = new OleDbCommand("update year_table set asubj = ? where ano = " + trd.GetInt32(0), tconn);
                    tcmd.Parameters.AddWithValue("?", sic[d_limited].ToString());
                    tcmd.ExecuteNonQuery();
                    d_limited += 1;
                    if (d_limited == p_sno) break;
                }
                trd.Close();
            }
            hconn.Close();
            // Closes the timetable connection last, after the lesson database.
            tconn.Close();
        }
    }
}
