// Stand-in for the Microsoft OLE DB provider and the Jet engine, which do not exist on Linux.
// It keeps the calls that GukYoulScheduler makes and hands their SQL to SQLite through
// Microsoft.Data.Sqlite: the .mdb files named in "Data Source=" are SQLite database files here.
using System.Data.Common;
using System.IO;
using System.Text;
using Microsoft.Data.Sqlite;

namespace System.Data.OleDb
{
    public class OleDbConnection
    {
        readonly string dataSource;
        internal SqliteConnection Inner;

        public OleDbConnection(string connectionString)
        {
            dataSource = (string)new DbConnectionStringBuilder { ConnectionString = connectionString }["Data Source"];
        }

        // Jet opens an existing file only; the path is resolved against the working folder of this moment.
        public void Open()
        {
            var builder = new SqliteConnectionStringBuilder
            {
                DataSource = Path.GetFullPath(dataSource),
                Mode = SqliteOpenMode.ReadWrite,
                Pooling = false
            };
            Inner = new SqliteConnection(builder.ToString());
            Inner.Open();
        }

        /// <summary>
        /// Before Open this throws, whereas OleDbConnection.Close does nothing then.
        /// </summary>
        public void Close() => Inner.Close();
    }

    public class OleDbCommand
    {
        readonly SqliteCommand inner;

        public OleDbCommand(string sql, OleDbConnection connection)
        {
            // OLE DB parameters are positional: the n-th ? takes the n-th value added.
            var numbered = new StringBuilder();
            int n = 0;
            foreach (char c in sql)
            {
                numbered.Append(c);
                if (c == '?') numbered.Append(++n);
            }
            // The connection must already be open here, unlike OleDb, which needs it open only to
            // execute.
            inner = connection.Inner.CreateCommand();
            inner.CommandText = numbered.ToString();
            Parameters = new OleDbParameterCollection(inner.Parameters);
        }

        public OleDbParameterCollection Parameters { get; }

        public OleDbDataReader ExecuteReader() => new OleDbDataReader(inner.ExecuteReader());

        public int ExecuteNonQuery() => inner.ExecuteNonQuery();

        // Jet gives an integer result as Int32.
        public object ExecuteScalar()
        {
            object value = inner.ExecuteScalar();
            return value is long l ? (int)l : value;
        }
    }

    public class OleDbParameterCollection
    {
        readonly SqliteParameterCollection inner;

        internal OleDbParameterCollection(SqliteParameterCollection inner) => this.inner = inner;

        public void AddWithValue(string name, object value) => inner.AddWithValue("?" + (inner.Count + 1), value);
    }

    public class OleDbDataReader
    {
        readonly SqliteDataReader inner;

        internal OleDbDataReader(SqliteDataReader inner) => this.inner = inner;

        public bool HasRows => inner.HasRows;

        public object this[int i] => inner[i];

        public bool Read() => inner.Read();

        public int GetInt32(int i) => inner.GetInt32(i);

        public string GetString(int i) => inner.GetString(i);

        public void Close() => inner.Close();
    }
}
