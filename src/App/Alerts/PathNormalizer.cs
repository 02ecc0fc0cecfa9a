namespace App.Alerts
{
    internal static class PathNormalizer
    {
        /// <summary>
        /// The text shown for an event's operation, process and path: never null, trimmed, and
        /// with forward slashes in the Windows form.
        /// </summary>
        internal static string Normalize(string value)
        {
            return string.IsNullOrWhiteSpace(value) ? string.Empty : value.Trim().Replace('/', '\\');
        }
    }
}
