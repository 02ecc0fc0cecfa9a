using App.Text;
using RansomGuard;

namespace App.Alerts
{
    /// <summary>
    /// Name filters and string pulls for the scanner: which imported, exported or P/Invoked names
    /// and which referenced assemblies are worth listing in a report, the strings in a section's
    /// bytes, and a file's hash and signer record.
    /// </summary>
    internal static class AssemblyNameFilter
    {
        /// <summary>
        /// APIs and assemblies that encrypting, injecting or self-hiding code leans on. A name
        /// matches when it contains one, so the A and W forms and a prefixed P/Invoke name match
        /// too.
        /// </summary>
        private static readonly string[] SuspiciousNames =
        {
            "CryptEncrypt", "CryptGenKey", "CryptImportKey", "CryptAcquireContext", "BCryptEncrypt", "BCryptGenerateSymmetricKey",
            "VirtualAllocEx", "VirtualProtectEx", "WriteProcessMemory", "ReadProcessMemory", "CreateRemoteThread", "NtUnmapViewOfSection",
            "QueueUserAPC", "SetThreadContext", "SetWindowsHookEx", "GetAsyncKeyState", "IsDebuggerPresent", "CheckRemoteDebuggerPresent",
            "AdjustTokenPrivileges", "DeleteVolumeMountPoint", "DeviceIoControl", "FindFirstVolume", "GetLogicalDrives",
            "MoveFileEx", "SetFileAttributes", "ShellExecute", "WinExec", "URLDownloadToFile", "InternetOpenUrl",
            "System.Management.Automation", "System.Security.Cryptography", "System.Reflection.Emit"
        };

        internal static bool Matches(string name)
        {
            return !string.IsNullOrWhiteSpace(name) && SuspiciousNames.Any(suspicious => name.IndexOf(suspicious, StringComparison.OrdinalIgnoreCase) >= 0);
        }

        /// <summary>
        /// A '|'-separated record: SHA-256, signer subject, signer status, signature status text,
        /// certificate expiry and issuer. Without withSigner only the hash is filled in. A file
        /// that cannot be read gives the error marker.
        /// </summary>
        internal static string GetHashRecord(string path, bool withSigner)
        {
            string hash;
            try
            {
                using SHA256 sha = SHA256.Create();
                using FileStream stream = File.OpenRead(path);
                hash = string.Concat(sha.ComputeHash(stream).Select(b => b.ToString("x2")));
            }
            catch
            {
                return StringDecoder.GetString512();
            }
            if (!withSigner)
            {
                return hash;
            }
            var (status, subject, issuer, _, validTo, reason) = SignatureVerifier2.GetSignerStatus(path);
            // A trusted signature carries no reason, so it is written as the reader's trusted text.
            string statusText = status == SignerStatus.Trusted ? StringDecoder.GetString316() : reason;
            return string.Join("|", hash, subject, status, statusText, validTo?.ToString("u"), issuer);
        }

        /// <summary>Runs of five or more printable ASCII bytes, each kept once in the order found.</summary>
        internal static void CollectAsciiStrings(byte[] data, List<string> pattern, HashSet<string> uniq)
        {
            Collect(data, 1, pattern, uniq);
        }

        /// <summary>Runs of five or more printable UTF-16LE characters, each kept once in the order found.</summary>
        internal static void CollectUnicodeStrings(byte[] data, List<string> pattern, HashSet<string> uniq)
        {
            Collect(data, 2, pattern, uniq);
        }

        private static void Collect(byte[] data, int width, List<string> pattern, HashSet<string> uniq)
        {
            StringBuilder run = new StringBuilder();
            for (int i = 0; i + width <= data.Length; i += width)
            {
                char c = (char)data[i];
                bool printable = c >= 0x20 && c < 0x7F && (width == 1 || data[i + 1] == 0);
                if (printable)
                {
                    run.Append(c);
                    continue;
                }
                Flush(run, pattern, uniq);
            }
            Flush(run, pattern, uniq);
        }

        private static void Flush(StringBuilder run, List<string> pattern, HashSet<string> uniq)
        {
            if (run.Length >= 5 && uniq.Add(run.ToString()))
            {
                pattern.Add(run.ToString());
            }
            run.Clear();
        }
    }
}
