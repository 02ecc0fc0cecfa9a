/*
 * Fills in a ScanReport's identity, SHA-256 hash and code-signing details, and sets a tag from its
 * score. StartVerifyAsync does the work: it copies any supplied SignerInfo values, normalizes the
 * path and name, and hashes the file through ComputeFileHashAsync. When signer data is missing, it
 * calls ApplySignerStatus, which reads GetSignerStatus. Hashes and signer results live in two
 * static caches shared by all callers. Each cache pairs a concurrent dictionary with an
 * insertion-order queue and a lock, and drops its oldest entries once past its limit: 10000 hashes
 * and 5000 signer results.
 */
namespace App.Alerts
{
    using App.Text;
    using RansomGuard;
    using System.Collections.Concurrent;
    using System.IO;
    using System.Runtime.InteropServices;
    using System.Security.Cryptography;
    using System.Security.Cryptography.X509Certificates;

    public static class SignatureVerifier2
    {
        /// <summary>
        /// Keyed by path alone, ignoring case, so a file rewritten at the same path keeps returning
        /// its earlier hash until its entry is evicted; the signer cache below keys on write time
        /// and length as well.
        /// </summary>
        private static readonly ConcurrentDictionary<string, string> hashCache =
            new(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Records paths in insertion order. Eviction dequeues from the front, so entries leave
        /// first-in first-out no matter how often they are read.
        /// </summary>
        private static readonly ConcurrentQueue<string> hashCacheOrder = new();
        /// <summary>
        /// Serializes inserts and evictions so the dictionary and queue stay in step; reads take no
        /// lock.
        /// </summary>
        private static readonly object hashCacheLock = new();

        /// <summary>
        /// Computes the SHA-256 hash of a file asynchronously. Results are cached by file path.
        /// Returns a placeholder string if the file cannot be read.
        /// </summary>
        private static async Task<string> ComputeFileHashAsync(string filePath)
        {
            // A cached read-failure marker is also returned here, so a file that once failed to
            // open keeps yielding the marker without a retry.
            if (hashCache.TryGetValue(filePath, out string cached) && cached != null)
            {
                return cached;
            }

            try
            {
                using FileStream stream = File.OpenRead(filePath);
                using SHA256 sha = SHA256.Create();
                // ComputeHash runs on a thread pool thread. The stream and hash object stay open
                // until the method returns, because their using declarations end with the method
                // scope.
                byte[] hashBytes = await Task.Run(() => sha.ComputeHash(stream));
                // BitConverter.ToString gives two uppercase hex digits per byte with a separator
                // between pairs: 64 digits and 31 separators for a 32-byte digest. The Replace and
                // ToUpperInvariant calls then produce the stored form.
                string hash = BitConverter.ToString(hashBytes).Replace(StringDecoder.LookupString1337(), StringDecoder.GetString515()).ToUpperInvariant();
                CacheHash(filePath, hash);
                return hash;
            }
            catch
            {
                // Any exception, not just an I/O error, ends here, so this method returns the
                // marker instead of throwing.
                CacheHash(filePath, StringDecoder.GetString350());
                return StringDecoder.GetString350();
            }
        }

        /// <summary>
        /// The unlocked check skips the lock for paths already cached. The second check inside the
        /// lock stops two racing callers from queuing the same path twice, which would let a later
        /// eviction remove a live entry early. With the limit at 10000, the 10001st distinct path
        /// evicts the first one queued.
        /// </summary>
        private static void CacheHash(string filePath, string hash)
        {
            if (hashCache.ContainsKey(filePath))
            {
                return;
            }
            lock (hashCacheLock)
            {
                if (hashCache.ContainsKey(filePath))
                {
                    return;
                }
                hashCache[filePath] = hash;
                hashCacheOrder.Enqueue(filePath);
                while (hashCacheOrder.Count > HashCacheLimit)
                {
                    if (hashCacheOrder.TryDequeue(out string oldest))
                    {
                        hashCache.TryRemove(oldest, out _);
                    }
                }
            }
        }

        private const int HashCacheLimit = 10000;

        /// <summary>
        /// Values from identity go in first, so the path and title checks below see them. A null
        /// from an identity getter leaves ProcessPath or ProcessName as it was.
        /// </summary>
        public static async Task StartVerifyAsync(ScanReport report, SignerInfo identity, CancellationToken cancellationToken = default)
        {
            if (identity is not null)
            {
                report.ProcessPath = identity.GetImagePath() ?? report.ProcessPath;
                report.ProcessName = identity.GetProcessName() ?? report.ProcessName;
                // An existing hash wins over the identity's value. The status, publisher, issuer
                // and note below are overwritten even when identity returns null for them.
                if (report.GetHashValue() == null)
                {
                    report.SetHashValue(identity.GetSha256());
                }
                report.SetSignerStatus(identity.GetStatus());
                report.SetPublisher(identity.GetPublisher());
                report.SetIssuer(identity.GetCompany());
                report.SetSignerNote(identity.GetNote());
            }
            string path = report.ProcessPath;
            // A blank ProcessPath or one equal to the marker string counts as having no path. In
            // that case the file name and ProcessPath are reset to fixed markers.
            bool hasPath = !string.IsNullOrWhiteSpace(path)
                && !path.Equals(
                    StringDecoder.GetString29(),
                    StringComparison.OrdinalIgnoreCase
                );
            if (hasPath)
            {
                // An existing file name is kept; only a null one is replaced by a marker.
                if (report.GetFileName() == null)
                {
                    report.SetFileName(StringDecoder.LookupString1338());
                }
            }
            else
            {
                report.SetFileName(StringDecoder.LookupString1298());
                report.ProcessPath = StringDecoder.GetString29();
            }
            // A backslash is taken to mean a full path, and ProcessName is then replaced with the
            // bare file name. ProcessName falls back to a marker only when no path-like
            // ProcessPath exists and ProcessName is blank.
            if (
                !string.IsNullOrWhiteSpace(report.ProcessPath)
                && report.ProcessPath.Contains('\\')
            )
            {
                // For example, a ProcessPath of C:\Tools\app.exe sets ProcessName to app,
                // discarding any name identity supplied.
                report.ProcessName = Path.GetFileNameWithoutExtension(report.ProcessPath);
            }
            else if (string.IsNullOrWhiteSpace(report.ProcessName))
            {
                report.ProcessName = StringDecoder.GetString330();
            }
            // A hash that is already set, for example by identity, is not recomputed. With no
            // path, the hash stays as it was.
            if (hasPath && string.IsNullOrWhiteSpace(report.GetHashValue()))
            {
                try
                {
                    report.SetHashValue(await ComputeFileHashAsync(report.ProcessPath));
                }
                catch (IOException ioException)
                {
                    // An existing signer note is kept; the error text is written only into an
                    // empty one.
                    if (report.GetSignerNote() == null)
                    {
                        report.SetSignerNote(string.Concat(StringDecoder.LookupString1339(), ioException.Message));
                    }
                }
                catch (UnauthorizedAccessException accessException)
                {
                    if (report.GetSignerNote() == null)
                    {
                        report.SetSignerNote(string.Concat(StringDecoder.LookupString1339(), accessException.Message));
                    }
                }
            }
            // Signer data is looked up when identity gave no usable status or left the issuer
            // blank. The lookup overwrites publisher, issuer, validity dates and signer note.
            if (report.GetSignerStatus() == SignerStatus.Unavailable || string.IsNullOrWhiteSpace(report.GetIssuer()))
            {
                ApplySignerStatus(report);
            }
            string tag;
            // The score picks one of five tags, in steps of 20: under 20, 20 to 39, 40 to
            // 59, 60 to 79, and 80 or more. For example, 65 falls in the 60 to 79 band.
            int score = report.GetScore();
            if (score >= 40)
            {
                if (score >= 80)
                {
                    tag = StringDecoder.LookupString1340();
                }
                else if (score >= 60)
                {
                    tag = StringDecoder.LookupString1341();
                }
                else
                {
                    tag = StringDecoder.LookupString1342();
                }
            }
            else if (score >= 20)
            {
                tag = StringDecoder.LookupString1343();
            }
            else
            {
                tag = StringDecoder.LookupString1344();
            }
            // The tag is written on every call, replacing any earlier value.
            report.Tag = tag;
        }

        /// <summary>
        /// With no identity, the report's own path, name and hash are the only inputs.
        /// </summary>
        public static Task VerifyAsync(ScanReport report) =>
            StartVerifyAsync(report, null, CancellationToken.None);

        public static Task VerifyAsyncWithIdentity(ScanReport report, SignerInfo identity, CancellationToken cancellationToken = default) =>
            StartVerifyAsync(report, identity, cancellationToken);

        /// <summary>
        /// Holds full signer results, failures included, keyed by the composite key built in
        /// GetSignerStatus and compared without regard to case.
        /// </summary>
        private static readonly ConcurrentDictionary<
            string,
            (SignerStatus status, string subject, string issuer, DateTime? validFrom, DateTime? validTo, string reason)
        > signerCache = new(StringComparer.OrdinalIgnoreCase);

        private static readonly ConcurrentQueue<string> signerCacheOrder = new();
        private static readonly object signerCacheLock = new();
        private const int SignerCacheLimit = 5000;

        internal static (
            SignerStatus status,
            string subject,
            string issuer,
            DateTime? validFrom,
            DateTime? validTo,
            string reason
        ) GetSignerStatus(string filePath)
        {
            // A blank or missing path returns Unavailable without caching, so the file is checked
            // again once it exists.
            if (string.IsNullOrWhiteSpace(filePath) || !File.Exists(filePath))
            {
                return (SignerStatus.Unavailable, null, null, null, null, StringDecoder.GetString315());
            }
            // The key carries the file's write time and length, so new content at the same path
            // is checked again.
            FileInfo file = new(filePath);
            // For example, a 2048-byte file at C:\a.exe whose LastWriteTimeUtc is 1000 ticks gets
            // the key C:\a.exe|1000|2048.
            string cacheKey = filePath + "|" + file.LastWriteTimeUtc.Ticks + "|" + file.Length;
            if (signerCache.TryGetValue(cacheKey, out (SignerStatus, string, string, DateTime?, DateTime?, string) value))
            {
                return value;
            }
            try
            {
                string signatureText = SignatureReader.GetSignatureStatus(filePath);
                // The tests run in a fixed order and the first match wins: exact Trusted text,
                // then unknown-publisher text, then the catalog check, then unsigned text, then
                // malformed text. Anything left becomes Unverified, with the raw text as the
                // reason. Because the catalog check comes before the unsigned test, a file whose
                // text matches an unsigned pattern but passes IsMicrosoftSigned is reported as
                // MicrosoftCatalog.
                if (signatureText.Equals(StringDecoder.GetString316(), StringComparison.OrdinalIgnoreCase))
                {
                    // Building an X509Certificate2 from a file path reads the signer certificate
                    // embedded in the file; if that fails, the exception lands in the catch below.
                    X509Certificate2 certificate = new(filePath);
                    (SignerStatus, string, string, DateTime?, DateTime?, string) trusted = (SignerStatus.Trusted, certificate.GetNameInfo(X509NameType.SimpleName, false), certificate.Issuer, certificate.NotBefore, certificate.NotAfter, null);
                    CacheSignerStatus(cacheKey, trusted);
                    return trusted;
                }
                if (signatureText.StartsWith(StringDecoder.GetString317(), StringComparison.OrdinalIgnoreCase) || signatureText.Contains(StringDecoder.GetString318(), StringComparison.OrdinalIgnoreCase))
                {
                    X509Certificate2 certificate = new(filePath);
                    (SignerStatus, string, string, DateTime?, DateTime?, string) unknownPublisher = (SignerStatus.UnknownPublisher, certificate.GetNameInfo(X509NameType.SimpleName, false), certificate.Issuer, certificate.NotBefore, certificate.NotAfter, StringDecoder.GetString319());
                    CacheSignerStatus(cacheKey, unknownPublisher);
                    return unknownPublisher;
                }
                if (SignatureVerifier.IsMicrosoftSigned(filePath, false))
                {
                    (SignerStatus, string, string, DateTime?, DateTime?, string) catalog = (SignerStatus.MicrosoftCatalog, null, null, null, null, StringDecoder.GetString320());
                    CacheSignerStatus(cacheKey, catalog);
                    return catalog;
                }
                if (signatureText.Contains(StringDecoder.GetString321(), StringComparison.OrdinalIgnoreCase) || signatureText.Contains(StringDecoder.GetString322(), StringComparison.OrdinalIgnoreCase) || signatureText.Contains(StringDecoder.GetString323(), StringComparison.OrdinalIgnoreCase))
                {
                    (SignerStatus, string, string, DateTime?, DateTime?, string) unsigned = (SignerStatus.Unsigned, null, null, null, null, StringDecoder.GetString324());
                    CacheSignerStatus(cacheKey, unsigned);
                    return unsigned;
                }
                if (signatureText.Contains(StringDecoder.GetString325(), StringComparison.OrdinalIgnoreCase) || signatureText.Contains(StringDecoder.GetString326(), StringComparison.OrdinalIgnoreCase))
                {
                    (SignerStatus, string, string, DateTime?, DateTime?, string) malformed = (SignerStatus.MalformedSignature, null, null, null, null, StringDecoder.GetString327());
                    CacheSignerStatus(cacheKey, malformed);
                    return malformed;
                }
                (SignerStatus, string, string, DateTime?, DateTime?, string) unverified = (SignerStatus.Unverified, null, null, null, null, signatureText);
                CacheSignerStatus(cacheKey, unverified);
                return unverified;
            }
            catch (Exception exception)
            {
                (SignerStatus, string, string, DateTime?, DateTime?, string) failed = (SignerStatus.Unverified, null, null, null, null, exception.Message);
                // The failure is cached under this key like any other result, so the same file
                // version is not retried until it is evicted or its write time or length changes.
                CacheSignerStatus(cacheKey, failed);
                return failed;
            }
        }

        /// <summary>
        /// Receives the composite cache key from GetSignerStatus despite the parameter name.
        /// Insertion and eviction follow the same double-checked, first-in first-out scheme as
        /// CacheHash, with the limit at 5000.
        /// </summary>
        private static void CacheSignerStatus(string filePath, (SignerStatus status, string subject, string issuer, DateTime? validFrom, DateTime? validTo, string reason) value)
        {
            if (signerCache.ContainsKey(filePath))
            {
                return;
            }
            lock (signerCacheLock)
            {
                if (signerCache.ContainsKey(filePath))
                {
                    return;
                }
                signerCache[filePath] = value;
                signerCacheOrder.Enqueue(filePath);
                while (signerCacheOrder.Count > SignerCacheLimit)
                {
                    if (signerCacheOrder.TryDequeue(out string oldest))
                    {
                        signerCache.TryRemove(oldest, out _);
                    }
                }
            }
        }

        /// <summary>
        /// A missing file sets only the status and the signer note. The other signer fields keep
        /// whatever values they had.
        /// </summary>
        private static void ApplySignerStatus(ScanReport report)
        {
            if (string.IsNullOrWhiteSpace(report.ProcessPath) || !File.Exists(report.ProcessPath))
            {
                report.SetSignerStatus(SignerStatus.Unavailable);
                report.SetSignerNote(StringDecoder.GetString315());
                return;
            }
            // A found file has all six signer fields overwritten by the lookup result, including
            // nulls for publisher, issuer and dates when the status carries none.
            var (status, subject, issuer, validFrom, validTo, reason) = GetSignerStatus(report.ProcessPath);
            report.SetSignerStatus(status);
            report.SetPublisher(subject);
            report.SetIssuer(issuer);
            report.SetValidFrom(validFrom);
            report.SetValidTo(validTo);
            report.SetSignerNote(reason);
        }
    }
}
