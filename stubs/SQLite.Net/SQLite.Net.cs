// Stands in for SQLite.Net-PCL (SQLite.Net, SQLite.Net.Interop, SQLite.Net.Platform.XamarinIOS): the members IxvaLia.LocalDB calls, over SQLitePCLRaw (e_sqlite3).
using System;
using System.Collections.Generic;
using SQLite.Net.Interop;
using SQLitePCL;

namespace SQLite.Net.Interop
{
    public interface ISQLitePlatform { }
}

namespace SQLite.Net.Platform.XamarinIOS
{
    public class SQLitePlatformIOS : ISQLitePlatform { }
}

namespace SQLite.Net
{
    public class SQLiteConnection
    {
        readonly sqlite3 handle;

        /// <summary>
        /// Both arguments besides the path are ignored in this stub; SQLite.Net-PCL uses
        /// storeDateTimeAsTicks to decide whether DateTime values are stored as ticks.
        /// </summary>
        public SQLiteConnection(ISQLitePlatform sqlitePlatform, string databasePath, bool storeDateTimeAsTicks)
        {
            Batteries_V2.Init();
            if (raw.sqlite3_open_v2(databasePath, out handle, raw.SQLITE_OPEN_READWRITE | raw.SQLITE_OPEN_CREATE, null) != raw.SQLITE_OK)
                throw new Exception(raw.sqlite3_errmsg(handle).utf8_to_string());
        }

        public SQLiteCommand CreateCommand(string cmdText, params object[] args)
        {
            return new SQLiteCommand(handle, cmdText, args);
        }
    }

    public class SQLiteCommand
    {
        readonly sqlite3 handle;
        readonly string text;
        readonly object[] args;

        internal SQLiteCommand(sqlite3 handle, string text, object[] args)
        {
            this.handle = handle;
            this.text = text;
            this.args = args ?? new object[0];
        }

        // Runs the query and returns every row as a dictionary keyed by column name; integers come back as int when they fit.
        public SQLiteCommandResult ExecuteDeferredQuery()
        {
            var result = new SQLiteCommandResult();
            if (raw.sqlite3_prepare_v2(handle, text, out sqlite3_stmt stmt) != raw.SQLITE_OK)
                throw new Exception(raw.sqlite3_errmsg(handle).utf8_to_string());
            using (stmt)
            {
                for (int i = 0; i < args.Length; i++)
                {
                    // Only null, int and long get typed bindings here; a double, bool, DateTime or
                    // byte array is bound as its ToString text, whereas SQLite.Net-PCL binds such
                    // values by their type.
                    if (args[i] == null) raw.sqlite3_bind_null(stmt, i + 1);
                    else if (args[i] is int || args[i] is long) raw.sqlite3_bind_int64(stmt, i + 1, Convert.ToInt64(args[i]));
                    else raw.sqlite3_bind_text(stmt, i + 1, args[i].ToString());
                }
                int rc;
                while ((rc = raw.sqlite3_step(stmt)) == raw.SQLITE_ROW)
                {
                    var row = new Dictionary<string, object>();
                    for (int c = 0; c < raw.sqlite3_column_count(stmt); c++)
                    {
                        object value = null;
                        switch (raw.sqlite3_column_type(stmt, c))
                        {
                            case raw.SQLITE_INTEGER:
                                long l = raw.sqlite3_column_int64(stmt, c);
                                value = l >= int.MinValue && l <= int.MaxValue ? (object)(int)l : l;
                                break;
                            case raw.SQLITE_FLOAT: value = raw.sqlite3_column_double(stmt, c); break;
                            case raw.SQLITE_TEXT: value = raw.sqlite3_column_text(stmt, c).utf8_to_string(); break;
                            case raw.SQLITE_BLOB: value = raw.sqlite3_column_blob(stmt, c).ToArray(); break;
                        }
                        row[raw.sqlite3_column_name(stmt, c).utf8_to_string()] = value;
                    }
                    result.Data.Add(row);
                }
                if (rc != raw.SQLITE_DONE)
                    throw new Exception(raw.sqlite3_errmsg(handle).utf8_to_string());
            }
            return result;
        }
    }

    public class SQLiteCommandResult
    {
        public List<Dictionary<string, object>> Data { get; set; } = new List<Dictionary<string, object>>();
    }
}
