/*
 * Builds and runs parameterized SELECT queries on tbl_translations and returns the rows as
 * deferred-query results. Each method appends an optional LIKE filter, then an OR group of origin
 * filters, then LIMIT/OFFSET paging, adding one bound argument for every placeholder in the same
 * order. GetRandomWord picks one random row and then calls GetData for an exact lookup of that
 * row's parentWord. Any exception becomes an empty result object.
 */
using System;
using System.Collections.Generic;
using SQLite.Net.Interop;

namespace IxvaLia.LocalDB
{
    public class Database : SQLite.Net.SQLiteConnection
    {
        public Database(ISQLitePlatform platform, string path)
            : base(platform, path, true)
        {

        }

        /// <summary>
        /// Returns full rows whose parentWord matches query, optionally limited to origins, one
        /// page at a time. Example: query "ab", isExact false and origins {"x","y"} give WHERE
        /// parentWord like ? AND (origin like ? OR origin like ?), with arguments "ab%", "x", "y".
        /// </summary>
        public SQLite.Net.SQLiteCommandResult GetData(string query, bool isExact, string[] origins = null, int pageVolume = 50, int page = 0)
        {
            try
            {
                // An empty suffix makes LIKE match the whole value, while % makes it a prefix
                // match.
                string exact = isExact ? "" : "%";
                string sql = "SELECT * FROM 'tbl_translations'";
                var args = new List<object>();

                // With no query the headword filter is skipped, so the origin group must open the
                // WHERE itself; args.Count tells which keyword it needs.
                if (!string.IsNullOrEmpty(query))
                {
                    sql += " WHERE parentWord like ?";
                    args.Add(query + exact);
                }

                // adding filter around origin
                if (origins != null)
                {
                    // The parenthesis groups the OR chain so that it is ANDed as one condition
                    // with the headword filter. An empty array adds nothing.
                    for (int i = 0; i < origins.Length; i++)
                    {
                        if (i == 0)
                            sql += (args.Count == 0 ? " WHERE" : " AND") + " (origin like ?";
                        else
                            sql += " OR origin like ?";
                        args.Add(origins[i]);
                    }
                    if (origins.Length > 0)
                        sql += ")";
                }

                // Page is zero-based: pageVolume 50 and page 2 give LIMIT 50 OFFSET 100. Both
                // numbers are formatted into the text, not bound.
                sql += string.Format(" LIMIT {0} OFFSET {1}", pageVolume, (page * pageVolume));

                // Arguments bind by position, so args must keep the order of the ? placeholders
                // appended above.
                var command = this.CreateCommand(sql, args.ToArray());
                return command.ExecuteDeferredQuery();
            }
            catch (Exception ex)
            {
                // Any exception while building or running the query returns an empty result
                // instead of reaching the caller.
                return new SQLite.Net.SQLiteCommandResult();
            }
        }

        /// <summary>
        /// Returns every row that shares the parentWord of one randomly drawn row, through an exact
        /// GetData lookup with the same origins.
        /// </summary>
        public SQLite.Net.SQLiteCommandResult GetRandomWord(string[] origins = null, int pageVolume = 50, int page = 0)
        {
            try
            {
                string randomWordQuery = "SELECT * FROM 'tbl_translations'";
                var args = new List<object>();
                // adding filter around origin
                if (origins != null)
                {
                    for (int i = 0; i < origins.Length; i++)
                    {
                        if (i == 0)
                            randomWordQuery += " WHERE origin like ?";
                        else
                            randomWordQuery += " OR origin like ?";
                        args.Add(origins[i]);
                    }
                }
                randomWordQuery += " ORDER BY RANDOM() LIMIT 1";

                var commandRandom = this.CreateCommand(randomWordQuery, args.ToArray());
                SQLite.Net.SQLiteCommandResult resultRandom = commandRandom.ExecuteDeferredQuery();
                object parentWord;
                // If reading the first row fails, the catch below returns an empty result.
                if (resultRandom.Data[0].TryGetValue("parentWord", out parentWord))
                {
                    return GetData(parentWord.ToString(), true, origins);
                }
                else
                {
                    return new SQLite.Net.SQLiteCommandResult();
                }
            }
            catch (Exception ex)
            {
                return new SQLite.Net.SQLiteCommandResult();
            }
        }

        /// <summary>
        /// Returns distinct headwords rather than full rows. With isSearchInArticle the query may
        /// appear anywhere in translation, with % on both sides, so isExact has no effect there.
        /// </summary>
        public SQLite.Net.SQLiteCommandResult GetWords(string query, bool isExact, bool isSearchInArticle, string[] origins = null, int pageVolume = 50, int page = 0)
        {
            try
            {
                string exact = isExact ? "" : "%";

                string sql = "SELECT DISTINCT parentWord FROM 'tbl_translations'";
                var args = new List<object>();

                if (!string.IsNullOrEmpty(query))
                {
                    if (!isSearchInArticle)
                    {
                        sql += " WHERE parentWord like ?";
                        args.Add(query + exact);
                    }
                    else
                    {
                        sql += " WHERE translation like ?";
                        args.Add("%" + query + "%");
                    }
                }

                // adding filter around origin
                if (origins != null)
                {
                    for (int i = 0; i < origins.Length; i++)
                    {
                        if (i == 0)
                            sql += (args.Count == 0 ? " WHERE" : " AND") + " (origin like ?";
                        else
                            sql += " OR origin like ?";
                        args.Add(origins[i]);
                    }
                    if (origins.Length > 0)
                        sql += ")";
                }

                sql += string.Format(" LIMIT {0} OFFSET {1}", pageVolume, (page * pageVolume));

                var command = this.CreateCommand(sql, args.ToArray());
                return command.ExecuteDeferredQuery();
            }
            catch (Exception ex)
            {
                return new SQLite.Net.SQLiteCommandResult();
            }
        }
    }
}
