// Stand-in for SQL Server's System.Data.SqlClient, which can't be had here: only the members the
// site's code calls. The work is handed to SQLite through Mono.Data.Sqlite, after the T-SQL the
// site sends is turned into SQLite's ("select top N" becomes "limit N", "+" joining strings "||").
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace System.Data.SqlClient
{
    public sealed class SqlConnection : IDisposable
    {
        internal readonly SqliteConnection Inner;

        public SqlConnection(string connectionString)
        {
            Inner = new SqliteConnection(connectionString);
        }

        public void Open() { Inner.Open(); }

        public void Close() { Inner.Close(); }

        public void Dispose() { Inner.Dispose(); }
    }

    public sealed class SqlParameterCollection
    {
        internal readonly List<KeyValuePair<string, object>> Items = new List<KeyValuePair<string, object>>();

        public void AddWithValue(string parameterName, object value)
        {
            Items.Add(new KeyValuePair<string, object>(parameterName, value ?? DBNull.Value));
        }
    }

    public sealed class SqlCommand : IDisposable
    {
        static readonly Regex Top = new Regex(@"\bselect\s+top\s+(\d+)\s+", RegexOptions.IgnoreCase);
        static readonly Regex StringJoin = new Regex(@"(?<='|@\w+)\s*\+\s*(?='|@)");

        readonly string text;
        readonly SqlConnection connection;

        public SqlCommand(string cmdText, SqlConnection connection)
        {
            text = cmdText;
            this.connection = connection;
            Parameters = new SqlParameterCollection();
        }

        public SqlParameterCollection Parameters { get; private set; }

        /// <summary>Turns the T-SQL the site sends into SQLite's.</summary>
        internal static string ToSqlite(string sql)
        {
            sql = StringJoin.Replace(sql, " || ");
            Match top;
            // The last "select top" is the innermost; each one's "limit" goes where its select ends:
            // at the parenthesis that closes it, or at the end of the text.
            while ((top = LastTop(sql)) != null)
            {
                sql = sql.Remove(top.Index, top.Length).Insert(top.Index, "select ");
                int depth = 0, end = top.Index;
                for (; end < sql.Length; end++)
                {
                    if (sql[end] == '(') depth++;
                    else if (sql[end] == ')' && depth-- == 0) break;
                }
                sql = sql.Insert(end, " limit " + top.Groups[1].Value);
            }
            return sql;
        }

        static Match LastTop(string sql)
        {
            Match last = null;
            foreach (Match m in Top.Matches(sql)) last = m;
            return last;
        }

        SqliteCommand Prepare()
        {
            SqliteCommand command = new SqliteCommand(ToSqlite(text), connection.Inner);
            foreach (KeyValuePair<string, object> p in Parameters.Items)
            {
                command.Parameters.AddWithValue(p.Key, p.Value);
            }
            return command;
        }

        public int ExecuteNonQuery()
        {
            using (SqliteCommand command = Prepare()) return command.ExecuteNonQuery();
        }

        /// <summary>The first column of the first row (DBNull for NULL), or null when there is no row.</summary>
        public object ExecuteScalar()
        {
            using (SqliteCommand command = Prepare()) return command.ExecuteScalar();
        }

        /// <summary>Reads every row at once, so no SQLite lock outlives the call even when the
        /// caller leaves its reader open.</summary>
        public SqlDataReader ExecuteReader()
        {
            using (SqliteCommand command = Prepare())
            using (SqliteDataReader reader = command.ExecuteReader())
            {
                string[] names = new string[reader.FieldCount];
                for (int i = 0; i < names.Length; i++) names[i] = reader.GetName(i);
                List<object[]> rows = new List<object[]>();
                while (reader.Read())
                {
                    object[] row = new object[names.Length];
                    reader.GetValues(row);
                    rows.Add(row);
                }
                return new SqlDataReader(names, rows);
            }
        }

        public void Dispose() { }
    }

    public sealed class SqlDataReader : IDisposable
    {
        readonly string[] names;
        readonly List<object[]> rows;
        int current = -1;

        internal SqlDataReader(string[] names, List<object[]> rows)
        {
            this.names = names;
            this.rows = rows;
        }

        public bool Read()
        {
            return ++current < rows.Count;
        }

        /// <summary>A column by name, found without regard to case as SQL Server's reader does.</summary>
        public object this[string name]
        {
            get
            {
                for (int i = 0; i < names.Length; i++)
                {
                    if (string.Equals(names[i], name, StringComparison.OrdinalIgnoreCase)) return rows[current][i];
                }
                throw new IndexOutOfRangeException(name);
            }
        }

        public void Close() { }

        public void Dispose() { }
    }
}
