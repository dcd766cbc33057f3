/*
 * Runs GukYoulScheduler end to end against small SQLite files: each test gets a fresh temporary
 * folder as working directory, holding smm.ini with grade 3 under [subjindo] and year_table.mdb,
 * sj1.mdb and sj2.mdb built from schema scripts plus the inline rows. A test calls one scheduler
 * job, then renders tables through Rows and compares the text with expected strings. Dispose
 * restores the former working folder and deletes the temporary one.
 */
using System;
using System.Collections.Generic;
using System.IO;
using dravalio.schoolmaster.apply_guksun;
using Microsoft.Data.Sqlite;
using Xunit;

// The jobs work in the working folder, which belongs to the process.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace apply_guksun.Tests
{
    /// <summary>
    /// xUnit builds a new instance for each test, so the constructor and Dispose bracket every test
    /// with its own folder and databases.
    /// </summary>
    public class GukYoulSchedulerTests : IDisposable
    {
        // Semester 1 is ano 1-6, semester 2 ano 7-12; 수 is a lesson of another subject.
        const string YearRows = @"
INSERT INTO time_table VALUES ('1', 1), ('2', 7);
INSERT INTO guksun VALUES ('월','1','듣말쓰','읽기'), ('월','2','듣말쓰','듣말쓰'), ('화','1','읽기','읽기'), ('화','2','듣말쓰','듣말쓰'), ('수','1','읽기','듣말쓰');
INSERT INTO year_table VALUES (1,'월','1','국','1'), (2,'월','2','국','1'), (3,'화','1','국','1'), (4,'화','2','국','1'), (5,'수','1','국','1'), (6,'수','2','수','1'),
  (7,'월','1','국','1'), (8,'월','2','국','1'), (9,'화','1','국','1'), (10,'화','2','국','1'), (11,'수','1','국','1'), (12,'수','2','수','1');";
        // Semester 1: 3 듣 slots for 2 듣말쓰 rows, 2 읽 slots for 3 읽기 rows.
        const string Sj1Rows = "INSERT INTO 국 (sno, sdan, ssub, ayoung) VALUES (1,'A','a1','듣말쓰'), (2,'B','b1','읽기'), (3,'B','b2','읽기'), (4,'A','a2','듣말쓰'), (5,'C','c1','읽기');";
        // Semester 2: 3 듣 slots for 2 듣말쓰 rows, 2 읽 slots for 1 읽기 row.
        const string Sj2Rows = "INSERT INTO 국 (sno, sdan, ssub, ayoung) VALUES (1,'D','d1','듣말쓰'), (2,'E','e1','읽기'), (3,'D','d2','듣말쓰');";

        const string Semester2Subjects = "읽 듣 읽 듣 듣 수";
        /// <summary>
        /// Fields are sno, ssub, ayoung, scs, sct in slot order: slot 1 (읽) takes e1, slot 2 (듣)
        /// takes d1 as 1 of 2, slot 3 (읽) has no 읽기 row left and gets a 담임재량시간 row, slot 4 takes d2
        /// as 2 of 2, and slot 5 (듣) gets another 담임재량시간 row.
        /// </summary>
        const string Sj2Applied = "1,e1,읽기,1,1 2,d1,듣말쓰,1,2 3,담임재량시간,읽기,1,1 4,d2,듣말쓰,2,2 5,담임재량시간,듣말쓰,1,1";

        readonly string before = Directory.GetCurrentDirectory();
        readonly string folder = Directory.CreateTempSubdirectory().FullName;

        public GukYoulSchedulerTests()
        {
            // The file names below and the scheduler's own paths are relative, so they resolve
            // inside this folder when opened.
            Directory.SetCurrentDirectory(folder);
            File.WriteAllText("smm.ini", "[subjindo]\r\nguksun=3\r\n");
            Exec("year_table.mdb", File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "year_table.sql")) + YearRows);
            Exec("sj1.mdb", File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "sj.sql")) + Sj1Rows);
            Exec("sj2.mdb", File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "sj.sql")) + Sj2Rows);
        }

        public void Dispose()
        {
            Directory.SetCurrentDirectory(before);
            Directory.Delete(folder, true);
        }

        static void Exec(string db, string sql)
        {
            // Pooling=False makes disposing close the file instead of keeping it in a pool, so
            // Dispose can delete the folder.
            using var conn = new SqliteConnection("Data Source=" + db + ";Pooling=False");
            conn.Open();
            var cmd = conn.CreateCommand();
            cmd.CommandText = sql;
            cmd.ExecuteNonQuery();
        }

        // The rows of a query, fields joined by commas and rows by spaces.
        static string Rows(string db, string sql)
        {
            using var conn = new SqliteConnection("Data Source=" + db + ";Pooling=False");
            conn.Open();
            var cmd = conn.CreateCommand();
            cmd.CommandText = sql;
            using var reader = cmd.ExecuteReader();
            var rows = new List<string>();
            while (reader.Read())
            {
                var fields = new string[reader.FieldCount];
                // ToString renders integer columns as digits, so the expected strings mix numbers
                // and text.
                for (int i = 0; i < fields.Length; i++) fields[i] = reader[i].ToString();
                rows.Add(string.Join(",", fields));
            }
            return string.Join(" ", rows);
        }

        static string Subjects(string where) => Rows("year_table.mdb", "SELECT asubj FROM year_table WHERE " + where + " ORDER BY ano");

        static string Curriculum(string db) => Rows(db, "SELECT sno, ssub, ayoung, scs, sct FROM 국 ORDER BY sno, ssub");

        static string All() => Subjects("1") + " | " + Curriculum("sj1.mdb") + " | " + Curriculum("sj2.mdb");

        [Fact]
        public void GukYoulApply_lines_up_both_semesters()
        {
            new GukYoulScheduler().guk_youl_apply();

            // The spare 듣 slot (ano 4) moves to 읽기 and the slots follow the curriculum order.
            Assert.Equal("듣 듣 읽 읽 읽 수", Subjects("ano < 7"));
            // scs counts a row's place within its sdan unit and sct the unit's size: A holds a1
            // and a2, giving 1,2 and 2,2; C holds c1 alone, giving 1,1.
            Assert.Equal("1,a1,듣말쓰,1,2 2,a2,듣말쓰,2,2 3,b1,읽기,1,2 4,b2,읽기,2,2 5,c1,읽기,1,1", Curriculum("sj1.mdb"));
            // The spare slots of semester 2 are filled by 담임재량시간 rows of their area.
            Assert.Equal(Semester2Subjects, Subjects("ano >= 7"));
            Assert.Equal(Sj2Applied, Curriculum("sj2.mdb"));
            Assert.Equal(2, int.Parse(Rows("sj2.mdb", "SELECT count(*) FROM 국 WHERE sdan = '심화-보충'")));
        }

        [Fact]
        public void GukYoulApply_again_replaces_the_earlier_homeroom_rows()
        {
            new GukYoulScheduler().guk_youl_apply();
            // Turning ano 11 into 수 drops the fifth 국 slot of semester 2, so the second run needs
            // one 담임재량시간 row fewer.
            Exec("year_table.mdb", "UPDATE year_table SET asubj = '수' WHERE ano = 11");

            new GukYoulScheduler().guk_youl_apply();

            // Only one 담임재량시간 row remains, so the rerun replaced the earlier ones instead of
            // adding to them.
            Assert.Equal("1,e1,읽기,1,1 2,d1,듣말쓰,1,2 3,담임재량시간,읽기,1,1 4,d2,듣말쓰,2,2", Curriculum("sj2.mdb"));
        }

        [Fact]
        public void GukYoulApplyHakgi_changes_only_its_semester()
        {
            string sj1 = Curriculum("sj1.mdb");

            new GukYoulScheduler().guk_youl_apply_hakgi("3", "2");

            Assert.Equal(Semester2Subjects, Subjects("ano >= 7"));
            Assert.Equal(Sj2Applied, Curriculum("sj2.mdb"));
            // Semester 1 keeps its seed subjects and its curriculum untouched.
            Assert.Equal("국 국 국 국 국 수", Subjects("ano < 7"));
            Assert.Equal(sj1, Curriculum("sj1.mdb"));
        }

        [Fact]
        public void SetChasiAll_numbers_the_sessions_of_each_unit()
        {
            // The 9s must be overwritten; the two 심화-보충 rows share an sdan yet each comes out 1,1,
            // and rows keep their sno order.
            Exec("sj1.mdb", "INSERT INTO 국 (sno, sdan, ssub, ayoung) VALUES (6,'심화-보충','s1','읽기'), (7,'심화-보충','s2','읽기'); UPDATE 국 SET scs = '9', sct = '9';");

            new GukYoulScheduler().set_chasi_all();

            Assert.Equal("1,a1,듣말쓰,1,2 2,b1,읽기,1,2 3,b2,읽기,2,2 4,a2,듣말쓰,2,2 5,c1,읽기,1,1 6,s1,읽기,1,1 7,s2,읽기,1,1", Curriculum("sj1.mdb"));
            Assert.Equal("1,d1,듣말쓰,1,2 2,e1,읽기,1,1 3,d2,듣말쓰,2,2", Curriculum("sj2.mdb"));
        }

        // 수 1 has no guksun row and 화 2 an empty one: the run goes on, and those slots stay 국 unless the curriculum needs more.
        [Theory]
        [InlineData(null, "듣 듣 읽 읽 읽 수 | 읽 듣 듣 국 국 수")]
        [InlineData("1", "듣 듣 읽 읽 읽 수 | 국 국 국 국 국 수")]
        [InlineData("2", "국 국 국 국 국 수 | 읽 듣 듣 국 국 수")]
        public void Apply_leaves_slots_without_an_area(string hakgi, string subjects)
        {
            // Removes the area of 수 1 (ano 5 and 11) and blanks 화 2 (ano 4 and 10).
            Exec("year_table.mdb", "DELETE FROM guksun WHERE aday = '수'; UPDATE guksun SET ayoung = '', ayoung2 = '' WHERE aday = '화' AND achasi = '2';");

            if (hakgi == null) new GukYoulScheduler().guk_youl_apply();
            else new GukYoulScheduler().guk_youl_apply_hakgi("3", hakgi);

            Assert.Equal(subjects, Subjects("ano < 7") + " | " + Subjects("ano >= 7"));
        }

        [Theory]
        [InlineData("[subjindo]\r\nguksun=0\r\n")]
        [InlineData("[other]\r\nguksun=3\r\n")]
        [InlineData(null)]
        public void GukYoulApply_does_nothing_without_a_grade(string ini)
        {
            // Without the file the grade lookup returns "error", which must also leave every table
            // as it was.
            if (ini == null) File.Delete("smm.ini");
            else File.WriteAllText("smm.ini", ini);
            // Snapshot of all three tables, compared after the run.
            string tables = All();

            new GukYoulScheduler().guk_youl_apply();

            Assert.Equal(tables, All());
        }
    }
}
