namespace App.Alerts
{
    internal static class HealthProbe
    {
        /// <summary>
        /// Reads the stored verdict for a file from the database (SqlDataAccess.LoadPageStats):
        /// method 0 or 1 with its threshold and detection ranges, -1 when no row exists and -2 on
        /// a SQL error. A verdict is kept in FileClassifier.ResultCache, where a scan waiting on
        /// the same key finds it; unless refresh is set, a cached verdict is answered without a
        /// query.
        /// </summary>
        internal static (int, double, List<Tuple<int, int>>) TryProbe(bool refresh, string path, string key, long size)
        {
            if (!refresh && FileClassifier.ResultCache.TryGetValue(key, out (int, double) cached) && (cached.Item1 == 0 || cached.Item1 == 1))
            {
                return (cached.Item1, cached.Item2, new List<Tuple<int, int>>());
            }
            (int, double, List<Tuple<int, int>>) result = SqlDataAccess.LoadPageStats(key, size);
            if (result.Item1 == 0 || result.Item1 == 1)
            {
                FileClassifier.ResultCache[key] = (result.Item1, result.Item2);
            }
            return result;
        }
    }
}
