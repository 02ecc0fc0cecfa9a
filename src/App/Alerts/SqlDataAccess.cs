/*
 * Reads and writes per-page records in SQL Server tables. Table names come from FileClassifier and
 * command texts from StringDecoder, and each call opens its own SqlConnection and disposes it
 * before returning. Range lists are stored as JSON arrays of objects with two integer members and
 * come back as Tuple<int,int> lists. The save methods first read the stored list on the same
 * connection, decide whether to merge or reject, and then insert or update. A second group
 * resolves and changes integer values for a Guid and reports failure through a reason string.
 * Database errors become sentinel returns such as empty lists, empty strings, nulls, negative
 * codes or false, so callers check results rather than catch exceptions.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.NetworkInformation;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Collections.Concurrent;
using Microsoft.Data.SqlClient;
using App.Text;

namespace App.Alerts
{
    /// <summary>
    /// Provides methods for interacting with a database
    /// </summary>
    internal class SqlDataAccess
    {
        /// <summary>
        /// Process-wide cache used only by GetCachedId. Entries are only added with TryAdd and
        /// never removed in this class, so a value stays cached for the life of the process,
        /// including a 0 stored for a key that had no row.
        /// </summary>
        private static readonly ConcurrentDictionary<string, int> cachedIds = new ConcurrentDictionary<string, int>();

        /// <summary>
        /// Allows only ASCII letters, digits, underscore, dot and square brackets, with at least
        /// one character, so dotted or bracketed names such as [dbo].[Pages] match and anything
        /// with spaces, quotes or semicolons does not.
        /// </summary>
        private static readonly Regex SafeIdentifier = new Regex(@"^[A-Za-z0-9_.\[\]]+$");

        /// <summary>
        /// Checks table and column names before they are formatted into command text, because
        /// SqlParameter can only carry values, not identifiers. A null or empty name fails the
        /// check, and every caller then returns its empty default without opening a connection.
        /// </summary>
        private static bool IsSafeIdentifier(string name)
        {
            return name != null && SafeIdentifier.IsMatch(name);
        }

        /// <summary>
        /// Returns a method flag, a threshold and a range list for one (key, pageId) row. The
        /// tuple's first two members double as status codes: -1 and -1 mean no row was found, and
        /// -2 and -2 mean a SqlException occurred, so callers can tell a missing row from a failed
        /// query.
        /// </summary>
        internal static (int, double, List<Tuple<int, int>>) LoadPageStats(string key, long pageId)
        {
            try
            {
                using (SqlConnection sqlConnection = new SqlConnection(FileClassifier.ConnectionString))
                {
                    // The command text is the configured page-stats table name placed between two
                    // decoded fragments. Key and pageId travel as parameters and are not part of
                    // the text.
                    using (SqlCommand sqlCommand = new SqlCommand((StringDecoder.GetString973() + FileClassifier.PageStatsTable) + StringDecoder.GetString974(), sqlConnection))
                    {
                        // Applies the shared configured timeout; without it the SqlCommand default
                        // would apply instead.
                        sqlCommand.CommandTimeout = FileClassifier.CommandTimeoutSeconds;
                        sqlCommand.Parameters.AddWithValue(StringDecoder.GetString975(), key);
                        sqlCommand.Parameters.AddWithValue(StringDecoder.GetString976(), pageId);
                        sqlConnection.Open();
                        using (SqlDataReader sqlDataReader = sqlCommand.ExecuteReader())
                        {
                            if (sqlDataReader.HasRows)
                            {
                                // The return inside the loop means only the first row is ever
                                // used, even if the query yields several.
                                while (sqlDataReader.Read())
                                {
                                    // Collapses two integer columns into a 0/1 flag: the result is
                                    // 1 when either column equals 1. For example, (0, 1) gives 1,
                                    // (1, 7) gives 1, and (2, 3) gives 0.
                                    int method = ((sqlDataReader.GetInt32(0) != 1) && sqlDataReader.GetInt32(1) != 1) ? 0 : 1;
                                    double threshold = sqlDataReader.GetDouble(2);
                                    var ranges = new List<Tuple<int, int>>();
                                    // A NULL in column 3 leaves the empty list in place, so the
                                    // caller gets a valid empty collection rather than null.
                                    if (!sqlDataReader.IsDBNull(3))
                                    {
                                        // Each JSON object must contain both decoded member names.
                                        // The first becomes Item1, the start value that the save
                                        // methods compare, and the second becomes Item2. A JSON
                                        // literal null deserializes to null and is replaced by an
                                        // empty list.
                                        ranges = (JsonSerializer.Deserialize<List<Dictionary<string, int>>>(sqlDataReader.GetString(3)) ?? new List<Dictionary<string, int>>()).Select(entry => Tuple.Create(entry[StringDecoder.LookupString1435()], entry[StringDecoder.LookupString1436()])).ToList() ?? new List<Tuple<int, int>>();
                                    }
                                    return (method, threshold, ranges);
                                }
                            }
                            // Reached when the reader has no rows. A genuine threshold of -1 in
                            // the table would look the same to the caller.
                            return (-1, -1d, new List<Tuple<int, int>>());
                        }
                    }
                }
            }
            catch (SqlException)
            {
                // Only SqlException is turned into the -2 code here. A malformed JSON column
                // raises an exception that reaches the caller.
                return (-2, -2d, new List<Tuple<int, int>>());
            }
        }

        /// <summary>
        /// Returns the stored range list for one (key, pageId) row of the given table, or an empty
        /// list when the table name fails the identifier check, the row is missing, the column is
        /// NULL, or the query throws a SqlException.
        /// </summary>
        internal static List<Tuple<int, int>> LoadPageRanges(string table, string key, long pageId)
        {
            if (!IsSafeIdentifier(table))
            {
                return new List<Tuple<int, int>>();
            }

            try
            {
                using (SqlConnection sqlConnection = new SqlConnection(FileClassifier.ConnectionString))
                {
                    // The connection is opened before the command is built. Unlike LoadPageStats,
                    // an invalid connection string or unreachable server fails inside the try, but
                    // only SqlException is caught.
                    sqlConnection.Open();
                    // Template 979 takes the table name as {0}. SavePageRanges and SavePage read
                    // the stored JSON through the same template, so column 0 here is the list
                    // those methods merge into.
                    using (SqlCommand sqlCommand = new SqlCommand(string.Format(StringDecoder.GetString979(), table), sqlConnection))
                    {
                        sqlCommand.CommandTimeout = FileClassifier.CommandTimeoutSeconds;
                        sqlCommand.Parameters.AddWithValue(StringDecoder.GetString975(), key);
                        sqlCommand.Parameters.AddWithValue(StringDecoder.GetString976(), pageId);
                        using (SqlDataReader sqlDataReader = sqlCommand.ExecuteReader())
                        {
                            // The result is empty both when no row exists and when the row's JSON
                            // column is NULL, so callers cannot tell the two apart.
                            if (sqlDataReader.Read() && !sqlDataReader.IsDBNull(0))
                            {
                                // Keyed the same way as LoadPageStats: the first decoded member
                                // becomes Item1 and the second becomes Item2, in JSON array order.
                                return (JsonSerializer.Deserialize<List<Dictionary<string, int>>>(sqlDataReader.GetString(0)) ?? new List<Dictionary<string, int>>()).Select(entry => Tuple.Create(entry[StringDecoder.LookupString1435()], entry[StringDecoder.LookupString1436()])).ToList();
                            }
                            return new List<Tuple<int, int>>();
                        }
                    }
                }
            }
            catch (SqlException)
            {
                return new List<Tuple<int, int>>();
            }
        }

        /// <summary>
        /// Same as LoadPageRanges but selects by key alone, through template 980, which UpsertPage
        /// also uses to read the JSON it merges into.
        /// </summary>
        internal static List<Tuple<int, int>> LoadRangesByKey(string table, string key)
        {
            if (!IsSafeIdentifier(table))
            {
                return new List<Tuple<int, int>>();
            }

            try
            {
                using (SqlConnection sqlConnection = new SqlConnection(FileClassifier.ConnectionString))
                {
                    sqlConnection.Open();
                    using (SqlCommand sqlCommand = new SqlCommand(string.Format(StringDecoder.GetString980(), table), sqlConnection))
                    {
                        sqlCommand.CommandTimeout = FileClassifier.CommandTimeoutSeconds;
                        // Parameter name 981 is the key-only parameter. The (key, pageId) methods
                        // use 975 and 976 instead, and the two must match the placeholders in
                        // their templates.
                        sqlCommand.Parameters.AddWithValue(StringDecoder.GetString981(), key);
                        using (SqlDataReader sqlDataReader = sqlCommand.ExecuteReader())
                        {
                            if (sqlDataReader.Read() && !sqlDataReader.IsDBNull(0))
                            {
                                return (JsonSerializer.Deserialize<List<Dictionary<string, int>>>(sqlDataReader.GetString(0)) ?? new List<Dictionary<string, int>>()).Select(entry => Tuple.Create(entry[StringDecoder.LookupString1435()], entry[StringDecoder.LookupString1436()])).ToList();
                            }
                            return new List<Tuple<int, int>>();
                        }
                    }
                }
            }
            catch (SqlException)
            {
                return new List<Tuple<int, int>>();
            }
            catch (JsonException)
            {
                return new List<Tuple<int, int>>();
            }
        }

        /// <summary>
        /// Reads three text columns for one (key, pageId) row. Each NULL column becomes
        /// string.Empty, so the result never contains null.
        /// </summary>
        internal static (string, string, string) LoadPageTexts(string table, string key, long pageId)
        {
            if (!IsSafeIdentifier(table))
            {
                // Returned when the table name fails the identifier check, with no database call
                // made.
                return (string.Empty, string.Empty, string.Empty);
            }

            try
            {
                using (SqlConnection sqlConnection = new SqlConnection(FileClassifier.ConnectionString))
                {
                    sqlConnection.Open();
                    using (SqlCommand sqlCommand = new SqlCommand(string.Format(StringDecoder.GetString982(), table), sqlConnection))
                    {
                        sqlCommand.CommandTimeout = FileClassifier.CommandTimeoutSeconds;
                        sqlCommand.Parameters.AddWithValue(StringDecoder.GetString975(), key);
                        sqlCommand.Parameters.AddWithValue(StringDecoder.GetString976(), pageId);
                        using (SqlDataReader sqlDataReader = sqlCommand.ExecuteReader())
                        {
                            if (sqlDataReader.Read())
                            {
                                // Columns are read by position 0, 1 and 2, so the order of the
                                // selected columns in template 982 fixes which tuple item holds
                                // which text.
                                return (!sqlDataReader.IsDBNull(0) ? sqlDataReader.GetString(0) : string.Empty, !sqlDataReader.IsDBNull(1) ? sqlDataReader.GetString(1) : string.Empty, !sqlDataReader.IsDBNull(2) ? sqlDataReader.GetString(2) : string.Empty);
                            }
                            // A missing row, a row whose three columns are all NULL, and a
                            // SqlException all produce three empty strings.
                            return (string.Empty, string.Empty, string.Empty);
                        }
                    }
                }
            }
            catch (SqlException)
            {
                return (string.Empty, string.Empty, string.Empty);
            }
        }

        /// <summary>
        /// Key-only version of LoadPageTexts using template 983 and parameter 981. The same
        /// positional reading and empty-string rules apply.
        /// </summary>
        internal static (string, string, string) LoadTextsByKey(string table, string key)
        {
            if (!IsSafeIdentifier(table))
            {
                return (string.Empty, string.Empty, string.Empty);
            }

            try
            {
                using (SqlConnection sqlConnection = new SqlConnection(FileClassifier.ConnectionString))
                {
                    sqlConnection.Open();
                    using (SqlCommand sqlCommand = new SqlCommand(string.Format(StringDecoder.GetString983(), table), sqlConnection))
                    {
                        sqlCommand.CommandTimeout = FileClassifier.CommandTimeoutSeconds;
                        sqlCommand.Parameters.AddWithValue(StringDecoder.GetString981(), key);
                        using (SqlDataReader sqlDataReader = sqlCommand.ExecuteReader())
                        {
                            if (sqlDataReader.Read())
                            {
                                return (!sqlDataReader.IsDBNull(0) ? sqlDataReader.GetString(0) : string.Empty, !sqlDataReader.IsDBNull(1) ? sqlDataReader.GetString(1) : string.Empty, !sqlDataReader.IsDBNull(2) ? sqlDataReader.GetString(2) : string.Empty);
                            }
                            return (string.Empty, string.Empty, string.Empty);
                        }
                    }
                }
            }
            catch (SqlException)
            {
                return (string.Empty, string.Empty, string.Empty);
            }
        }

        /// <summary>
        /// Merges new ranges into the JSON list of an existing page-stats row and writes it back
        /// together with two values and a comment. It only updates: if no (key, pageId) row exists
        /// it returns false and writes nothing.
        /// </summary>
        internal static bool SavePageRanges(string key, long pageId, List<Tuple<int, int>> ranges, object firstValue, object secondValue, string comment)
        {
            try
            {
                using (SqlConnection sqlConnection = new SqlConnection(FileClassifier.ConnectionString))
                {
                    sqlConnection.Open();
                    // The table comes from configuration rather than from the caller, so no
                    // identifier check is made here.
                    string table = FileClassifier.PageStatsTable;
                    string cmdText = string.Format(StringDecoder.GetString979(), table);
                    // Stays null when the row exists but its JSON column is NULL. In that case
                    // only the new ranges are written.
                    string storedJson = null;
                    using (SqlCommand sqlCommand = new SqlCommand(cmdText, sqlConnection))
                    {
                        sqlCommand.CommandTimeout = FileClassifier.CommandTimeoutSeconds;
                        sqlCommand.Parameters.AddWithValue(StringDecoder.GetString975(), key);
                        sqlCommand.Parameters.AddWithValue(StringDecoder.GetString976(), pageId);
                        using (SqlDataReader sqlDataReader = sqlCommand.ExecuteReader())
                        {
                            // A missing row ends the call here with false. Creating rows is left
                            // to SavePage.
                            if (!sqlDataReader.Read())
                            {
                                return false;
                            }
                            if (!sqlDataReader.IsDBNull(0))
                            {
                                storedJson = sqlDataReader.GetString(0);
                            }
                        }
                    }
                    // The new ranges come first in the merged list and the stored ones are
                    // appended after them, so element order in the saved JSON is new-then-old.
                    List<Pair<int, int>> collection = ranges.Select(range => new Pair<int, int>(range.Item1, range.Item2)).ToList();
                    if (storedJson != null)
                    {
                        // Only the start values (the first JSON member) are compared. End values
                        // play no part in duplicate detection.
                        List<int> storedStarts = (from entry in JsonSerializer.Deserialize<List<Dictionary<string, int>>>(storedJson) ?? new List<Dictionary<string, int>>()
                                                      select entry[StringDecoder.LookupString1435()]).ToList();
                        // All-or-nothing rejection: if any new start is already stored, nothing is
                        // written. For example, with stored starts [10, 20], new ranges (30,40)
                        // are merged, but (20,25) together with (30,40) returns false and writes
                        // neither.
                        if (ranges.Select(range => range.Item1).ToList().Any((int id) => storedStarts.Contains(id)))
                        {
                            return false;
                        }
                        // The stored JSON is parsed a second time to rebuild full pairs. A missing
                        // member name in any stored object throws KeyNotFoundException, which
                        // neither catch clause handles.
                        collection.AddRange(from entry in JsonSerializer.Deserialize<List<Dictionary<string, int>>>(storedJson) ?? new List<Dictionary<string, int>>()
                                            select new Pair<int, int>(entry[StringDecoder.LookupString1435()], entry[StringDecoder.LookupString1436()]));
                    }
                    // The merged list is serialized through Pair<int,int>, so the stored member
                    // names depend on that type and must match the two decoded names used when
                    // reading.
                    string value = JsonSerializer.Serialize(collection);

                    // Template 984 is the (key, pageId) update also used by SavePage. It writes
                    // the JSON together with the two values and the comment in one statement.
                    cmdText = string.Format(StringDecoder.GetString984(), table);
                    using (SqlCommand sqlCommand = new SqlCommand(cmdText, sqlConnection))
                    {
                        sqlCommand.CommandTimeout = FileClassifier.CommandTimeoutSeconds;
                        sqlCommand.Parameters.AddWithValue(StringDecoder.GetString975(), key);
                        sqlCommand.Parameters.AddWithValue(StringDecoder.GetString976(), pageId);
                        // Each null argument becomes DBNull.Value, because AddWithValue with a
                        // plain null would leave the parameter without a value and the command
                        // would fail.
                        sqlCommand.Parameters.AddWithValue(StringDecoder.GetString985(), value ?? (object)DBNull.Value);
                        sqlCommand.Parameters.AddWithValue(StringDecoder.GetString986(), firstValue ?? DBNull.Value);
                        sqlCommand.Parameters.AddWithValue(StringDecoder.GetString987(), secondValue ?? DBNull.Value);
                        sqlCommand.Parameters.AddWithValue(StringDecoder.GetString988(), comment ?? (object)DBNull.Value);

                        // True only if at least one row was updated. A row deleted between the
                        // read and this update gives false.
                        return sqlCommand.ExecuteNonQuery() > 0;
                    }
                }
            }
            catch (SqlException)
            {
                // SqlException and JsonException both become false, the same result as a duplicate
                // start or a missing row, so the caller cannot tell why nothing was saved.
                return false;
            }
            catch (JsonException)
            {
                return false;
            }
        }

        /// <summary>
        /// Inserts a full page row when none exists for (key, pageId), or else merges ranges and
        /// updates it, all on one connection. It reads the existing JSON first so the
        /// insert-or-update choice and the merge are based on the stored state at that moment.
        /// </summary>
        internal static bool SavePage(int kind, int? parentId, int level, string name, string path, string key, string title, long pageId, int? zoneId, string source, int start, int end, int? count, DateTime? timestamp, string note, List<Tuple<int, int>> ranges, int? firstLimit, int? secondLimit, object firstValue, object secondValue, string comment)
        {
            try
            {
                using (SqlConnection sqlConnection = new SqlConnection(FileClassifier.ConnectionString))
                {
                    sqlConnection.Open();
                    string table = FileClassifier.PagesTable;
                    string cmdText = string.Format(StringDecoder.GetString979(), table);
                    string storedJson = null;
                    // Tracked separately from storedJson so that an existing row with a NULL JSON
                    // column leads to an update rather than a second insert.
                    bool rowExists = false;
                    using (SqlCommand sqlCommand = new SqlCommand(cmdText, sqlConnection))
                    {
                        sqlCommand.CommandTimeout = FileClassifier.CommandTimeoutSeconds;
                        sqlCommand.Parameters.AddWithValue(StringDecoder.GetString975(), key);
                        sqlCommand.Parameters.AddWithValue(StringDecoder.GetString976(), pageId);
                        using (SqlDataReader sqlDataReader = sqlCommand.ExecuteReader())
                        {
                            if (sqlDataReader.Read())
                            {
                                rowExists = true;
                                if (!sqlDataReader.IsDBNull(0))
                                {
                                    storedJson = sqlDataReader.GetString(0);
                                }
                            }
                        }
                    }
                    // As in SavePageRanges, new ranges come first and stored ranges follow.
                    List<Pair<int, int>> collection = ranges.Select(range => new Pair<int, int>(range.Item1, range.Item2)).ToList();
                    if (rowExists && storedJson != null)
                    {
                        List<int> storedStarts = (from entry in JsonSerializer.Deserialize<List<Dictionary<string, int>>>(storedJson) ?? new List<Dictionary<string, int>>()
                                                      select entry[StringDecoder.LookupString1435()]).ToList();
                        // Unlike SavePageRanges, rejection happens only when every new start is
                        // already stored, so a partial overlap is merged. For example, stored [10,
                        // 20] with new starts [20, 30] gives a list containing start 20 twice. An
                        // empty ranges list makes All true, so the call returns false whenever
                        // stored JSON exists.
                        if (ranges.Select(range => range.Item1).ToList().All((int id) => storedStarts.Contains(id)))
                        {
                            return false;
                        }
                        collection.AddRange(from entry in JsonSerializer.Deserialize<List<Dictionary<string, int>>>(storedJson) ?? new List<Dictionary<string, int>>()
                                            select new Pair<int, int>(entry[StringDecoder.LookupString1435()], entry[StringDecoder.LookupString1436()]));
                    }
                    string value = JsonSerializer.Serialize(collection);
                    // No existing row: insert with every column, and return without reaching the
                    // update below.
                    if (!rowExists)
                    {
                        // Template 989 is the insert statement. Every parameter added below must
                        // match one of its placeholders by name.
                        using (SqlCommand sqlCommand = new SqlCommand(string.Format(StringDecoder.GetString989(), table), sqlConnection))
                        {
                            sqlCommand.CommandTimeout = FileClassifier.CommandTimeoutSeconds;
                            sqlCommand.Parameters.AddWithValue(StringDecoder.GetString990(), kind);
                            // Nullable ints are boxed when they have a value and sent as DBNull
                            // otherwise, so a missing parent is stored as NULL rather than 0.
                            sqlCommand.Parameters.AddWithValue(StringDecoder.GetString991(), (parentId.HasValue ? (object)parentId : DBNull.Value));
                            sqlCommand.Parameters.AddWithValue(StringDecoder.GetString992(), level);
                            // Null or empty name, path, title and source are replaced by the
                            // decoded default string 515, so these columns never receive NULL from
                            // this method. note and comment, by contrast, may be NULL.
                            sqlCommand.Parameters.AddWithValue(StringDecoder.GetString993(), string.IsNullOrEmpty(name) ? StringDecoder.GetString515() : name);
                            sqlCommand.Parameters.AddWithValue(StringDecoder.GetString994(), string.IsNullOrEmpty(path) ? StringDecoder.GetString515() : path);
                            // The key is passed as-is, so an empty key is stored empty rather than
                            // replaced by the default that name and path get.
                            sqlCommand.Parameters.AddWithValue(StringDecoder.GetString975(), key);
                            sqlCommand.Parameters.AddWithValue(StringDecoder.GetString995(), string.IsNullOrEmpty(title) ? StringDecoder.GetString515() : title);
                            sqlCommand.Parameters.AddWithValue(StringDecoder.GetString976(), pageId);
                            sqlCommand.Parameters.AddWithValue(StringDecoder.GetString996(), (zoneId.HasValue ? (object)zoneId : DBNull.Value));
                            sqlCommand.Parameters.AddWithValue(StringDecoder.GetString997(), string.IsNullOrEmpty(source) ? StringDecoder.GetString515() : source);
                            sqlCommand.Parameters.AddWithValue(StringDecoder.GetString998(), start);
                            sqlCommand.Parameters.AddWithValue(StringDecoder.GetString999(), end);
                            sqlCommand.Parameters.AddWithValue(StringDecoder.GetString1000(), (count.HasValue ? (object)count : DBNull.Value));
                            sqlCommand.Parameters.AddWithValue(StringDecoder.GetString1001(), (timestamp.HasValue ? (object)timestamp : DBNull.Value));
                            sqlCommand.Parameters.AddWithValue(StringDecoder.GetString1002(), (note ?? (object)DBNull.Value));
                            sqlCommand.Parameters.AddWithValue(StringDecoder.GetString985(), (value ?? (object)DBNull.Value));
                            sqlCommand.Parameters.AddWithValue(StringDecoder.GetString1003(), (firstLimit.HasValue ? (object)firstLimit : DBNull.Value));
                            sqlCommand.Parameters.AddWithValue(StringDecoder.GetString1004(), (secondLimit.HasValue ? (object)secondLimit : DBNull.Value));
                            sqlCommand.Parameters.AddWithValue(StringDecoder.GetString986(), firstValue ?? DBNull.Value);
                            sqlCommand.Parameters.AddWithValue(StringDecoder.GetString987(), secondValue ?? DBNull.Value);
                            sqlCommand.Parameters.AddWithValue(StringDecoder.GetString988(), comment ?? (object)DBNull.Value);

                            // True when the insert affected a row. A constraint violation surfaces
                            // as SqlException and becomes false.
                            return sqlCommand.ExecuteNonQuery() > 0;
                        }
                    }

                    // Existing row: only the JSON, the two values and the comment are updated. The
                    // other arguments (kind, name, path, limits and so on) are ignored on this
                    // path.
                    using (SqlCommand sqlCommand = new SqlCommand(string.Format(StringDecoder.GetString984(), table), sqlConnection))
                    {
                        sqlCommand.CommandTimeout = FileClassifier.CommandTimeoutSeconds;
                        sqlCommand.Parameters.AddWithValue(StringDecoder.GetString975(), key);
                        sqlCommand.Parameters.AddWithValue(StringDecoder.GetString976(), pageId);
                        sqlCommand.Parameters.AddWithValue(StringDecoder.GetString985(), value ?? (object)DBNull.Value);
                        sqlCommand.Parameters.AddWithValue(StringDecoder.GetString986(), firstValue ?? DBNull.Value);
                        sqlCommand.Parameters.AddWithValue(StringDecoder.GetString987(), secondValue ?? DBNull.Value);
                        sqlCommand.Parameters.AddWithValue(StringDecoder.GetString988(), comment ?? (object)DBNull.Value);

                        return sqlCommand.ExecuteNonQuery() > 0;
                    }
                }
            }
            catch (SqlException)
            {
                // As in SavePageRanges, database and JSON failures are both reported as false.
                return false;
            }
            catch (JsonException)
            {
                return false;
            }
        }

        /// <summary>
        /// Key-only counterpart of SavePage for the keyed-pages table. It reads the stored JSON
        /// through template 980, then inserts through 1005 or updates through 1012, using the same
        /// All-based duplicate rule and the same new-then-old merge order.
        /// </summary>
        internal static bool UpsertPage(bool enabled, bool active, string key, string name, string path, string title, int? start, int? end, int? size, int? count, DateTime? timestamp, string note, List<Tuple<int, int>> ranges, int? firstLimit, int? secondLimit, object firstValue, object secondValue, string comment)
        {
            try
            {
                using (SqlConnection sqlConnection = new SqlConnection(FileClassifier.ConnectionString))
                {
                    sqlConnection.Open();
                    string table = FileClassifier.KeyedPagesTable;
                    string cmdText = string.Format(StringDecoder.GetString980(), table);
                    string storedJson = null;
                    bool rowExists = false;
                    using (SqlCommand sqlCommand = new SqlCommand(cmdText, sqlConnection))
                    {
                        sqlCommand.CommandTimeout = FileClassifier.CommandTimeoutSeconds;
                        sqlCommand.Parameters.AddWithValue(StringDecoder.GetString981(), key);
                        using (SqlDataReader sqlDataReader = sqlCommand.ExecuteReader())
                        {
                            if (sqlDataReader.Read())
                            {
                                rowExists = true;
                                if (!sqlDataReader.IsDBNull(0))
                                {
                                    storedJson = sqlDataReader.GetString(0);
                                }
                            }
                        }
                    }
                    List<Pair<int, int>> collection = ranges.Select(range => new Pair<int, int>(range.Item1, range.Item2)).ToList();
                    if (rowExists && storedJson != null)
                    {
                        List<int> storedStarts = (from entry in JsonSerializer.Deserialize<List<Dictionary<string, int>>>(storedJson) ?? new List<Dictionary<string, int>>()
                                                      select entry[StringDecoder.LookupString1435()]).ToList();
                        // The rejection rule is the same as in SavePage. With an empty ranges list
                        // and stored JSON present the call returns false and nothing is updated.
                        if (ranges.Select(range => range.Item1).ToList().All((int id) => storedStarts.Contains(id)))
                        {
                            return false;
                        }
                        collection.AddRange(from entry in JsonSerializer.Deserialize<List<Dictionary<string, int>>>(storedJson) ?? new List<Dictionary<string, int>>()
                                            select new Pair<int, int>(entry[StringDecoder.LookupString1435()], entry[StringDecoder.LookupString1436()]));
                    }
                    string value = JsonSerializer.Serialize(collection);
                    // Insert path when no row has this key. The match uses the raw key, so an
                    // empty key is looked up as empty.
                    if (!rowExists)
                    {
                        using (SqlCommand sqlCommand = new SqlCommand(string.Format(StringDecoder.GetString1005(), table), sqlConnection))
                        {
                            sqlCommand.CommandTimeout = FileClassifier.CommandTimeoutSeconds;
                            sqlCommand.Parameters.AddWithValue(StringDecoder.GetString1006(), enabled);
                            sqlCommand.Parameters.AddWithValue(StringDecoder.GetString1007(), active);
                            // An empty key is replaced by default string 515 on insert, while the
                            // lookup above used the empty key. A later call with the same empty
                            // key would again find no row.
                            sqlCommand.Parameters.AddWithValue(StringDecoder.GetString981(), string.IsNullOrEmpty(key) ? StringDecoder.GetString515() : key);
                            sqlCommand.Parameters.AddWithValue(StringDecoder.GetString1008(), string.IsNullOrEmpty(name) ? StringDecoder.GetString515() : name);
                            // Unlike SavePage, null path and title are stored as NULL rather than
                            // replaced by the default string. An empty string is stored as an
                            // empty string.
                            sqlCommand.Parameters.AddWithValue(StringDecoder.GetString1009(), path ?? (object)DBNull.Value);
                            sqlCommand.Parameters.AddWithValue(StringDecoder.GetString1010(), title ?? (object)DBNull.Value);
                            // start, end and size are nullable here, unlike SavePage where start
                            // and end are plain ints.
                            sqlCommand.Parameters.AddWithValue(StringDecoder.GetString998(), (start.HasValue ? (object)start : DBNull.Value));
                            sqlCommand.Parameters.AddWithValue(StringDecoder.GetString999(), (end.HasValue ? (object)end : DBNull.Value));
                            sqlCommand.Parameters.AddWithValue(StringDecoder.GetString1011(), (size.HasValue ? (object)size : DBNull.Value));
                            sqlCommand.Parameters.AddWithValue(StringDecoder.GetString1000(), (count.HasValue ? (object)count : DBNull.Value));
                            sqlCommand.Parameters.AddWithValue(StringDecoder.GetString1001(), (timestamp.HasValue ? (object)timestamp : DBNull.Value));
                            sqlCommand.Parameters.AddWithValue(StringDecoder.GetString1002(), (note ?? (object)DBNull.Value));
                            sqlCommand.Parameters.AddWithValue(StringDecoder.GetString985(), (value ?? (object)DBNull.Value));
                            sqlCommand.Parameters.AddWithValue(StringDecoder.GetString1003(), (firstLimit.HasValue ? (object)firstLimit : DBNull.Value));
                            sqlCommand.Parameters.AddWithValue(StringDecoder.GetString1004(), (secondLimit.HasValue ? (object)secondLimit : DBNull.Value));
                            sqlCommand.Parameters.AddWithValue(StringDecoder.GetString986(), firstValue ?? DBNull.Value);
                            sqlCommand.Parameters.AddWithValue(StringDecoder.GetString987(), secondValue ?? DBNull.Value);
                            sqlCommand.Parameters.AddWithValue(StringDecoder.GetString988(), comment ?? (object)DBNull.Value);

                            return sqlCommand.ExecuteNonQuery() > 0;
                        }
                    }

                    // Update path: only the JSON, the two values and the comment change, located
                    // by key alone.
                    using (SqlCommand sqlCommand = new SqlCommand(string.Format(StringDecoder.GetString1012(), table), sqlConnection))
                    {
                        sqlCommand.CommandTimeout = FileClassifier.CommandTimeoutSeconds;
                        sqlCommand.Parameters.AddWithValue(StringDecoder.GetString981(), key);
                        sqlCommand.Parameters.AddWithValue(StringDecoder.GetString985(), value ?? (object)DBNull.Value);
                        sqlCommand.Parameters.AddWithValue(StringDecoder.GetString986(), firstValue ?? DBNull.Value);
                        sqlCommand.Parameters.AddWithValue(StringDecoder.GetString987(), secondValue ?? DBNull.Value);
                        sqlCommand.Parameters.AddWithValue(StringDecoder.GetString988(), comment ?? (object)DBNull.Value);

                        // An update that matches no row, for example because the row was removed
                        // after the read, returns false.
                        return sqlCommand.ExecuteNonQuery() > 0;
                    }
                }
            }
            catch (SqlException)
            {
                return false;
            }
            catch (JsonException)
            {
                return false;
            }
        }

        /// <summary>
        /// Reads two nullable integer limits for one (key, pageId) row. (null, null) covers a
        /// rejected table name, a missing row and a SqlException alike, while a row with both
        /// columns NULL also gives (null, null).
        /// </summary>
        internal static Tuple<int?, int?> LoadPageLimits(string table, string key, long pageId)
        {
            if (!IsSafeIdentifier(table))
            {
                return Tuple.Create<int?, int?>(null, null);
            }

            try
            {
                using (SqlConnection sqlConnection = new SqlConnection(FileClassifier.ConnectionString))
                {
                    sqlConnection.Open();
                    using (SqlCommand sqlCommand = new SqlCommand(string.Format(StringDecoder.GetString1013(), table), sqlConnection))
                    {
                        sqlCommand.CommandTimeout = FileClassifier.CommandTimeoutSeconds;
                        sqlCommand.Parameters.AddWithValue(StringDecoder.GetString975(), key);
                        sqlCommand.Parameters.AddWithValue(StringDecoder.GetString976(), pageId);
                        using (SqlDataReader sqlDataReader = sqlCommand.ExecuteReader())
                        {
                            if (sqlDataReader.Read())
                            {
                                int? item = null;
                                int? item2 = null;
                                // Each column is checked for NULL separately, so a row may yield
                                // one limit and not the other, for example (5, null).
                                if (!sqlDataReader.IsDBNull(0))
                                {
                                    item = sqlDataReader.GetInt32(0);
                                }
                                if (!sqlDataReader.IsDBNull(1))
                                {
                                    item2 = sqlDataReader.GetInt32(1);
                                }
                                return Tuple.Create(item, item2);
                            }
                            return Tuple.Create<int?, int?>(null, null);
                        }
                    }
                }
            }
            catch (SqlException)
            {
                return Tuple.Create<int?, int?>(null, null);
            }
        }

        /// <summary>
        /// Runs an update chosen by the increase flag, then reads back the two limits. The read
        /// happens only when the update touched at least one row.
        /// </summary>
        internal static Tuple<int?, int?> UpdatePageLimits(string table, string key, long pageId, bool increase)
        {
            if (!IsSafeIdentifier(table))
            {
                return Tuple.Create<int?, int?>(null, null);
            }

            try
            {
                using (SqlConnection sqlConnection = new SqlConnection(FileClassifier.ConnectionString))
                {
                    sqlConnection.Open();
                    // Template 1014 takes two arguments: {0} is the table and {1} is one of two
                    // decoded fragments picked by increase. Only fixed decoded text reaches {1},
                    // never caller data.
                    using (SqlCommand sqlCommand = new SqlCommand(string.Format(StringDecoder.GetString1014(), table, increase ? StringDecoder.GetString1016() : StringDecoder.GetString1015()), sqlConnection))
                    {
                        sqlCommand.CommandTimeout = FileClassifier.CommandTimeoutSeconds;
                        sqlCommand.Parameters.AddWithValue(StringDecoder.GetString975(), key);
                        sqlCommand.Parameters.AddWithValue(StringDecoder.GetString976(), pageId);
                        // No matching row means nothing was changed, and (null, null) is returned
                        // without the read-back.
                        if (sqlCommand.ExecuteNonQuery() == 0)
                        {
                            return Tuple.Create<int?, int?>(null, null);
                        }
                    }

                    // The read-back uses the same template 1013 as LoadPageLimits, so the result
                    // has the same shape and NULL handling. It runs as a separate statement after
                    // the update has completed.
                    using (SqlCommand sqlCommand = new SqlCommand(string.Format(StringDecoder.GetString1013(), table), sqlConnection))
                    {
                        sqlCommand.CommandTimeout = FileClassifier.CommandTimeoutSeconds;
                        sqlCommand.Parameters.AddWithValue(StringDecoder.GetString975(), key);
                        sqlCommand.Parameters.AddWithValue(StringDecoder.GetString976(), pageId);
                        using (SqlDataReader sqlDataReader = sqlCommand.ExecuteReader())
                        {
                            if (sqlDataReader.Read())
                            {
                                int? item = null;
                                int? item2 = null;
                                if (!sqlDataReader.IsDBNull(0))
                                {
                                    item = sqlDataReader.GetInt32(0);
                                }
                                if (!sqlDataReader.IsDBNull(1))
                                {
                                    item2 = sqlDataReader.GetInt32(1);
                                }
                                return Tuple.Create(item, item2);
                            }
                            return Tuple.Create<int?, int?>(null, null);
                        }
                    }
                }
            }
            catch (SqlException)
            {
                // A SqlException in either the update or the read-back gives (null, null). If the
                // read-back fails the update may already have taken effect.
                return Tuple.Create<int?, int?>(null, null);
            }
        }

        /// <summary>
        /// Looks up an integer for a Guid and, if none exists, creates one through a second
        /// statement whose scalar result becomes value. Returns false with a reason instead of
        /// throwing; value stays 0 on every failure path.
        /// </summary>
        internal static bool TryResolveId(System.Guid id, string address, out int value, out string reason)
        {
            value = 0;
            reason = string.Empty;

            // Guid.Empty is rejected before any network or database work.
            if (id == System.Guid.Empty)
            {
                reason = StringDecoder.GetString1017();
                return false;
            }

            // Checks only that some network interface is up; it does not test whether the database
            // is reachable, which is left to Open below.
            if (!NetworkInterface.GetIsNetworkAvailable())
            {
                reason = StringDecoder.GetString1018();
                return false;
            }

            try
            {
                using (SqlConnection sqlConnection = new SqlConnection(FileClassifier.ConnectionString))
                {
                    sqlConnection.Open();

                    // No CommandTimeout is set on this or the next command, so the SqlCommand
                    // default applies rather than the configured value used elsewhere.
                    using (SqlCommand cmd = new SqlCommand(StringDecoder.GetString1019(), sqlConnection))
                    {
                        cmd.Parameters.AddWithValue(StringDecoder.GetString1020(), id);
                        object? result = cmd.ExecuteScalar();
                        // ExecuteScalar returns null when the query yields no rows, and that is
                        // what moves the call on to the creation step. A NULL column value arrives
                        // as DBNull, and Convert.ToInt32 then throws into the general catch.
                        if (result != null)
                        {
                            value = System.Convert.ToInt32(result);
                            return true;
                        }
                    }

                    using (SqlCommand cmd = new SqlCommand(StringDecoder.GetString1021(), sqlConnection))
                    {
                        cmd.Parameters.AddWithValue(StringDecoder.GetString1020(), id);
                        // An empty or null address is sent as DBNull rather than as an empty
                        // string.
                        cmd.Parameters.AddWithValue(StringDecoder.GetString1022(), !string.IsNullOrEmpty(address) ? address : (object)DBNull.Value);
                        cmd.Parameters.AddWithValue(StringDecoder.GetString1023(), 50000);
                        cmd.Parameters.AddWithValue(StringDecoder.GetString1024(), 50000);
                        cmd.Parameters.AddWithValue(StringDecoder.GetString1025(), 50000);
                        // The unboxing cast requires the scalar to be a boxed int. A null or
                        // another numeric type throws and is reported through the general catch
                        // with prefix 1027.
                        value = (int)cmd.ExecuteScalar()!;
                        return true;
                    }
                }
            }
            catch (SqlException sqlex)
            {
                // Database errors get prefix 1026 followed by the provider message; everything
                // else, including cast failures, gets prefix 1027.
                reason = StringDecoder.GetString1026() + sqlex.Message;
                return false;
            }
            catch (System.Exception ex)
            {
                reason = StringDecoder.GetString1027() + ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Reads a row for the Guid and succeeds only when its boolean column is true, returning
        /// the integer column as value. A missing row and a false flag both fail, with different
        /// reason texts.
        /// </summary>
        internal static bool TryReadFlag(System.Guid id, out int value, out string reason)
        {
            value = 0;
            reason = string.Empty;

            if (id == System.Guid.Empty)
            {
                reason = StringDecoder.GetString1017();
                return false;
            }

            try
            {
                using (SqlConnection sqlConnection = new SqlConnection(FileClassifier.ConnectionString))
                {
                    sqlConnection.Open();

                    using (SqlCommand cmd = new SqlCommand(StringDecoder.GetString1028(), sqlConnection))
                    {
                        cmd.Parameters.AddWithValue(StringDecoder.GetString1020(), id);
                        using (SqlDataReader sqlDataReader = cmd.ExecuteReader())
                        {
                            if (sqlDataReader.Read())
                            {
                                // Columns are located by name through GetOrdinal, so renaming them
                                // in the query breaks this with IndexOutOfRangeException, which
                                // the general catch turns into a reason. A NULL in the boolean
                                // column throws SqlNullValueException, which is also caught.
                                if (!sqlDataReader.GetBoolean(sqlDataReader.GetOrdinal(StringDecoder.GetString1029())))
                                {
                                    // value stays 0 when the flag is false, and the reason
                                    // includes the Guid.
                                    reason = StringDecoder.GetString1030() + id + StringDecoder.GetString1031();
                                    return false;
                                }
                                // Only the first row is inspected, even if the query returns more
                                // than one.
                                value = sqlDataReader.GetInt32(sqlDataReader.GetOrdinal(StringDecoder.GetString1032()));
                                return true;
                            }
                            reason = StringDecoder.GetString1033() + id + StringDecoder.GetString32();
                            return false;
                        }
                    }
                }
            }
            catch (SqlException sqlex)
            {
                // This method's SQL reason also appends the numeric SqlException.Number between
                // two decoded fragments, which TryResolveId does not.
                reason = StringDecoder.GetString1026() + sqlex.Message + StringDecoder.GetString1034() + sqlex.Number + StringDecoder.GetString333();
                return false;
            }
            catch (System.Exception ex)
            {
                reason = StringDecoder.GetString1027() + ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Checks that a positive count fits within the integer currently stored for the Guid, then
        /// runs a second statement with that count whose scalar result becomes value.
        /// </summary>
        internal static bool TryAssignCount(System.Guid id, int count, out int value, out string reason)
        {
            value = 0;
            reason = string.Empty;

            if (id == System.Guid.Empty)
            {
                reason = StringDecoder.GetString1017();
                return false;
            }

            // Zero and negative counts are rejected before any database call.
            if (count <= 0)
            {
                reason = StringDecoder.GetString1035();
                return false;
            }

            try
            {
                using (SqlConnection sqlConnection = new SqlConnection(FileClassifier.ConnectionString))
                {
                    sqlConnection.Open();

                    // Reuses lookup template 1019 from TryResolveId. An empty result means the
                    // Guid is unknown, and this method does not create it.
                    using (SqlCommand cmd = new SqlCommand(StringDecoder.GetString1019(), sqlConnection))
                    {
                        cmd.Parameters.AddWithValue(StringDecoder.GetString1020(), id);
                        object? result = cmd.ExecuteScalar();
                        if (result == null)
                        {
                            reason = StringDecoder.GetString1036();
                            return false;
                        }

                        int remainingTicks = System.Convert.ToInt32(result);
                        // Example: a stored 3 with count 5 fails with a reason containing both
                        // numbers, while a stored 5 with count 5 passes because the check is
                        // strictly less-than.
                        if (remainingTicks < count)
                        {
                            reason = StringDecoder.GetString1037() + remainingTicks + StringDecoder.GetString1038() + count + StringDecoder.GetString32();
                            return false;
                        }
                    }

                    // The check above and this statement are separate commands with no transaction
                    // around them, so the value can change in between. A constraint error from the
                    // database is handled in the catch below.
                    using (SqlCommand cmd = new SqlCommand(StringDecoder.GetString1039(), sqlConnection))
                    {
                        cmd.Parameters.AddWithValue(StringDecoder.GetString1020(), id);
                        cmd.Parameters.AddWithValue(StringDecoder.GetString1040(), count);
                        // As in TryResolveId, the scalar must be a boxed int or the cast throws
                        // into the general catch.
                        value = (int)cmd.ExecuteScalar()!;
                        return true;
                    }
                }
            }
            catch (SqlException sqlex)
            {
                // Number 547 = constraint or FK violation
                if (sqlex.Number == 547)
                {
                    reason = StringDecoder.GetString1041();
                }
                else
                {
                    reason = StringDecoder.GetString1026() + sqlex.Message;
                }
                return false;
            }
            catch (System.Exception ex)
            {
                reason = StringDecoder.GetString1027() + ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Returns the integer for a key from the in-memory cache, or queries the cached-ids table
        /// once and caches the answer. Returns 0 when the key has no row and -1 on any exception.
        /// </summary>
        internal static int GetCachedId(string key)
        {
            try
            {
                // A null key makes TryGetValue throw ArgumentNullException, which is caught below
                // and returned as -1.
                if (cachedIds.TryGetValue(key, out int cachedId))
                {
                    return cachedId;
                }

                else
                {
                    int id = 0;

                    using (SqlConnection sqlConnection = new SqlConnection(FileClassifier.ConnectionString))
                    using (SqlCommand sqlCommand = new SqlCommand((StringDecoder.GetString1042() + FileClassifier.CachedIdsTable) + StringDecoder.GetString1043(), sqlConnection))
                    {
                        sqlCommand.Parameters.AddWithValue(StringDecoder.GetString1044(), key);
                        sqlCommand.CommandTimeout = FileClassifier.CommandTimeoutSeconds;

                        sqlConnection.Open();
                        using (SqlDataReader sqlDataReader = sqlCommand.ExecuteReader())
                        {
                            // When several rows match, the loop keeps overwriting id, so the last
                            // row read wins. The value comes from column index 1, not column 0.
                            if (sqlDataReader.HasRows)
                            {
                                while (sqlDataReader.Read())
                                {
                                    id = sqlDataReader.GetInt32(1);
                                }
                            }
                        }
                    }

                    // A key with no row caches 0, so a row added later is not seen until the
                    // process restarts. If two threads query the same key at once, TryAdd keeps
                    // whichever value was added first.
                    cachedIds.TryAdd(key, id);
                    return id;
                }
            }
            catch (Exception)
            {
                // Failures are not cached, so the next call for the same key queries the database
                // again.
                return -1;
            }
        }

        /// <summary>
        /// Reports whether any row matching the two keys has, in the named column, a value equal to
        /// expected. Returns false for an invalid column name, no matching row, or any exception.
        /// </summary>
        internal static bool HasMatchingValue(string firstKey, string secondKey, string column, string expected)
        {
            if (!IsSafeIdentifier(column))
            {
                return false;
            }

            try
            {

                using (SqlConnection sqlConnection = new SqlConnection(FileClassifier.ConnectionString))
                using (SqlCommand sqlCommand = new SqlCommand(StringDecoder.GetString1045() + column + StringDecoder.GetString1046() + FileClassifier.MatchValuesTable + StringDecoder.GetString1047(), sqlConnection))
                {
                    // Repeats the connection already passed to the constructor, so it has no
                    // further effect.
                    sqlCommand.Connection = sqlConnection;
                    sqlCommand.CommandTimeout = FileClassifier.CommandTimeoutSeconds;
                    sqlConnection.Open();

                    sqlCommand.Parameters.AddWithValue(StringDecoder.GetString1048(), firstKey);
                    sqlCommand.Parameters.AddWithValue(StringDecoder.GetString1049(), secondKey);

                    using (SqlDataReader sqlDataReader = sqlCommand.ExecuteReader())
                    {
                        if (sqlDataReader.HasRows)
                        {
                            while (sqlDataReader.Read())
                            {
                                // GetValue returns the boxed column value, and Equals with a
                                // string is true only for a string with exactly the same
                                // characters. An integer 5 never equals "5", a DBNull never
                                // matches, and the comparison is case-sensitive. GetOrdinal needs
                                // the result column to carry exactly this name.
                                if (sqlDataReader.GetValue(sqlDataReader.GetOrdinal(column)).Equals(expected))
                                {
                                    // Returns at the first matching row without reading the rest.
                                    return true;
                                }
                            }
                        }
                    }
                }

                return false;
            }
            catch (Exception)
            {
                // Any failure, including a timeout, is indistinguishable from "no match".
                return false;
            }
        }

        /// <summary>
        /// Returns the date from the timestamps table for the key and id, falling back to a date
        /// parsed from a decoded constant when no row exists. A different decoded constant is
        /// returned when any exception occurs.
        /// </summary>
        internal static DateTime LoadTimestamp(string firstKey, string id)
        {
            try
            {
                // Parsed with the invariant culture so the fallback does not depend on the
                // machine's regional settings. It lies inside the try, so a parse failure leads to
                // the catch constant.
                DateTime retDate = DateTime.Parse(StringDecoder.GetString1050(), CultureInfo.InvariantCulture);

                using (SqlConnection sqlConnection = new SqlConnection(FileClassifier.ConnectionString))
                using (SqlCommand sqlCommand = new SqlCommand((StringDecoder.GetString1051() + FileClassifier.TimestampsTable) + StringDecoder.GetString1052(), sqlConnection))
                {
                    sqlCommand.Connection = sqlConnection;
                    sqlCommand.CommandTimeout = FileClassifier.CommandTimeoutSeconds;
                    sqlConnection.Open();

                    sqlCommand.Parameters.AddWithValue(StringDecoder.GetString1053(), firstKey);
                    sqlCommand.Parameters.AddWithValue(StringDecoder.GetString1020(), id);

                    using (SqlDataReader sqlDataReader = sqlCommand.ExecuteReader())
                    {
                        if (sqlDataReader.HasRows)
                        {
                            // When several rows match, the last one read wins. A NULL in column 0
                            // throws and leads to the catch constant.
                            while (sqlDataReader.Read())
                            {
                                retDate = sqlDataReader.GetDateTime(0);
                            }
                        }
                    }
                }

                return retDate;
            }
            catch (Exception)
            {
                // Callers get a date in every case and must compare it with these constants to
                // detect a failure.
                return DateTime.Parse(StringDecoder.GetString1054(), CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// Writes a row for the key and id into the timestamps table, the same table LoadTimestamp
        /// reads. Every failure is swallowed, so callers cannot tell whether the row was written.
        /// </summary>
        internal static void LogEvent(string firstKey, string id)
        {
            try
            {
                // string.Format with no arguments returns the text unchanged unless it contains
                // braces; a brace raises FormatException, which is silently swallowed below.
                string cmdText = string.Format(
                CultureInfo.InvariantCulture,
                (StringDecoder.GetString1055() + FileClassifier.TimestampsTable) + StringDecoder.GetString1056(),
                Array.Empty<object>()
                );

                using (SqlConnection sqlConnection = new SqlConnection(FileClassifier.ConnectionString))
                using (SqlCommand sqlCommand = new SqlCommand(cmdText))
                {
                    sqlCommand.Connection = sqlConnection;
                    sqlCommand.CommandTimeout = FileClassifier.CommandTimeoutSeconds;
                    sqlConnection.Open();

                    sqlCommand.Parameters.AddWithValue(StringDecoder.GetString1053(), firstKey);
                    sqlCommand.Parameters.AddWithValue(StringDecoder.GetString1020(), id);
                    // The affected-row count is ignored, so a write that changes nothing goes
                    // unnoticed.
                    sqlCommand.ExecuteNonQuery();
                }
            }
            catch (Exception)
            {

            }
        }
    }
}
