/*
 * Holds the application's settings, serializes them as JSON through a generated serializer
 * context, and loads and saves them at a given file path. Both Load and Save pass through
 * Normalize. Normalize rewrites the extension, directory, process-path and whitelist sets into
 * canonical forms, so IsIgnoredDirectory and IsWhitelisted can match with plain case-insensitive
 * prefix or equality tests. A missing file yields defaults, and so does one that cannot be read or
 * parsed.
 */
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;
using App.Alerts;
using App.Text;

namespace RansomGuard;

public class RansomGuardConfig
{
    /// <summary>
    /// The explicit names keep these JSON keys fixed even if the C# property is renamed.
    /// </summary>
    [JsonPropertyName("VerboseLogging")]
    public bool VerboseLogging { get; set; }

    [JsonPropertyName("StartWithWindows")]
    public bool StartWithWindows { get; set; }

    public WindowPlacement WindowPlacement { get; set; } = new WindowPlacement();

    public int ViewModeIndex { get; set; } = 1;

    public int MaxLogRows { get; set; } = 1000;

    public double EntropyThreshold { get; set; } = 9.7;

    public HashSet<string> IgnoredExtensions { get; set; } = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

    public HashSet<string> IgnoredDirectories { get; set; } = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

    public HashSet<string> IgnoredProcessPaths { get; set; } = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

    public HashSet<string> WhitelistedProcesses { get; set; } = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

    public DetectionPosture DetectionPosture { get; set; } = DetectionPosture.Balanced;

    public WiperSensitivity WiperSensitivity { get; set; } = WiperSensitivity.Recommended;

    public int MinimumFiles { get; set; } = 5;

    public int MinimumScore { get; set; } = 10;

    [JsonPropertyName("LockdownMode")]
    public bool LockdownMode { get; set; }

    public bool EnableLolBinProtection { get; set; } = true;

    public HashSet<string> LolBinAdditionalExecutables { get; set; } = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

    public HashSet<string> LolBinSafeParentExecutables { get; set; } = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

    public static RansomGuardConfig Load(string path)
    {
        if (string.IsNullOrWhiteSpace(path))
        {
            // Empty and whitespace paths also raise this exception, not only null.
            throw new ArgumentNullException(StringDecoder.GetString352());
        }
        if (!File.Exists(path))
        {
            return new RansomGuardConfig();
        }
        // Any read or parse failure falls back to defaults. The file is first copied aside, so the
        // next save does not lose the user's settings.
        try
        {
            string json = File.ReadAllText(path);
            // A JSON document that is just the literal null deserializes to null and is replaced
            // by defaults.
            RansomGuardConfig config = JsonSerializer.Deserialize<RansomGuardConfig>(json, RansomGuardJsonContext.Default.RansomGuardConfig) ?? new RansomGuardConfig();
            config.Normalize();
            return config;
        }
        catch
        {
            try { File.Copy(path, path + ".unreadable", true); } catch { }
            return new RansomGuardConfig();
        }
    }

    public void Save(string path)
    {
        if (string.IsNullOrWhiteSpace(path))
        {
            throw new ArgumentNullException(StringDecoder.GetString352());
        }
        // Normalizing before serializing means the written file holds only canonical entries.
        Normalize();
        string? directoryName = Path.GetDirectoryName(path);
        if (!string.IsNullOrEmpty(directoryName) && !Directory.Exists(directoryName))
        {
            Directory.CreateDirectory(directoryName);
        }
        string contents = JsonSerializer.Serialize(this, RansomGuardJsonContext.Default.RansomGuardConfig);
        // The new content is written in full to a sibling file before the target is deleted and
        // the sibling is moved into its place.
        string text = path + StringDecoder.GetString210();
        File.WriteAllText(text, contents, Encoding.UTF8);
        File.Delete(path); File.Move(text, path);
    }

    public void Normalize()
    {
        // Entries are trimmed and lower-cased, and entries without a leading dot get a fixed
        // prefix. For example, " .TXT " becomes ".txt". Rebuilding the set also restores the
        // OrdinalIgnoreCase comparer after deserialization.
        IgnoredExtensions = new HashSet<string>(from extension in IgnoredExtensions
            where !string.IsNullOrWhiteSpace(extension)
            select extension.Trim().ToLowerInvariant() into extension
            select extension.StartsWith(".") ? extension : StringDecoder.GetString32() + extension, StringComparer.OrdinalIgnoreCase);
        // Each directory is expanded, made absolute, stripped of trailing backslashes and given
        // the same fixed suffix that IsIgnoredDirectory appends to candidates, so StartsWith
        // compares like forms.
        IgnoredDirectories = new HashSet<string>(from directory in IgnoredDirectories
            where !string.IsNullOrWhiteSpace(directory)
            select ToFullPath(ExpandEnvironment(directory.Trim())).TrimEnd('\\') + StringDecoder.GetString27(), StringComparer.OrdinalIgnoreCase);
        // Forward slashes become backslashes and trailing separators are removed, so "C:/Tools/"
        // and "C:\Tools" normalize to the same key.
        IgnoredProcessPaths = new HashSet<string>(from process in IgnoredProcessPaths
            where !string.IsNullOrWhiteSpace(process)
            select ToFullPath(ExpandEnvironment(process.Trim())).Replace('/', '\\').TrimEnd(new char[2] { '\\', '/' }), StringComparer.OrdinalIgnoreCase);
        WhitelistedProcesses = new HashSet<string>(from process in WhitelistedProcesses
            where !string.IsNullOrWhiteSpace(process)
            select process.Trim(), StringComparer.OrdinalIgnoreCase);
        // This second pass keeps only entries that contain both a backslash and a colon and differ
        // from the FileRecord ImagePath default. A bare "notepad.exe" is dropped, while
        // "C:\Tools\x.exe" is kept.
        WhitelistedProcesses = new HashSet<string>(from process in WhitelistedProcesses
            where !string.IsNullOrWhiteSpace(process) && !process.Equals(StringDecoder.GetString29(), StringComparison.OrdinalIgnoreCase) && process.Contains('\\') && process.Contains(':')
            select process.Trim(), StringComparer.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Returns false for blank input and for paths that GetFullPath rejects.
    /// </summary>
    public bool IsIgnoredDirectory(string path)
    {
        if (string.IsNullOrWhiteSpace(path))
        {
            return false;
        }
        string fullCandidate;
        try
        {
            fullCandidate = Path.GetFullPath(path).TrimEnd('\\') + StringDecoder.GetString27();
        }
        catch
        {
            return false;
        }
        return IgnoredDirectories.Any((string ignored) => fullCandidate.StartsWith(ignored, StringComparison.OrdinalIgnoreCase));
    }

    public bool IsWhitelisted(string path)
    {
        try
        {
            if (string.IsNullOrWhiteSpace(path))
            {
                return false;
            }
            // The path must contain at least one of two fixed substrings before any comparison is
            // made; otherwise the result is false.
            if (!path.Contains(StringDecoder.GetString27()) && !path.Contains(StringDecoder.GetString353()))
            {
                return false;
            }
            string fullCandidate;
            try
            {
                fullCandidate = Path.GetFullPath(path).TrimEnd('\\');
            }
            catch
            {
                // If GetFullPath throws, the raw path is compared instead, with only its trailing
                // backslashes removed.
                fullCandidate = path.TrimEnd('\\');
            }
            foreach (string whitelistedProcess in WhitelistedProcesses)
            {
                if (string.IsNullOrWhiteSpace(whitelistedProcess))
                {
                    continue;
                }
                string trimmed = whitelistedProcess.Trim();
                // An entry ending with the fixed suffix acts as a directory prefix. Any other
                // entry must equal the whole candidate.
                if (trimmed.EndsWith(StringDecoder.GetString27()))
                {
                    string pathPrefix = trimmed.TrimEnd('\\') + StringDecoder.GetString27();
                    if (fullCandidate.StartsWith(pathPrefix, StringComparison.OrdinalIgnoreCase))
                    {
                        return true;
                    }
                }
                else if (string.Equals(fullCandidate, trimmed.TrimEnd('\\'), StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }
            return false;
        }
        catch
        {
            // Any unexpected exception makes the check report the path as not whitelisted.
            return false;
        }
    }

    private static string ExpandEnvironment(string value)
    {
        if (string.IsNullOrWhiteSpace(value))
        {
            return value;
        }
        return Environment.ExpandEnvironmentVariables(value);
    }

    /// <summary>
    /// Blank input is returned unchanged. If GetFullPath throws, the method returns the input with
    /// one fixed substring replaced by another.
    /// </summary>
    private static string ToFullPath(string value)
    {
        if (string.IsNullOrWhiteSpace(value))
        {
            return value;
        }
        try
        {
            return Path.GetFullPath(value);
        }
        catch
        {
        }
        return value.Replace(StringDecoder.GetString35(), StringDecoder.GetString27());
    }
}
