using System.Collections.Concurrent;
using System.Security.Cryptography;
using App.Text;
using RansomGuard;

namespace App.Alerts;

/// <summary>
/// Per-id cache of executable details. Current is the shared instance used by the static helpers,
/// and they return null while it is unset.
/// </summary>
public sealed class FileInfoCache
{
    private readonly ConcurrentDictionary<int, SignerInfo> entries = new ConcurrentDictionary<int, SignerInfo>();

    public static FileInfoCache? Current { get; set; }

    public int Count => entries.Count;

    public FileInfoCache()
    {
    }

    /// <summary>
    /// When two threads add the same id, both get the entry that was stored first. A new entry
    /// starts enabled and stamped with the current UTC time, which PurgeStale later compares
    /// against.
    /// </summary>
    private SignerInfo GetOrAdd(int id)
    {
        if (entries.TryGetValue(id, out var value))
        {
            return value;
        }
        SignerInfo signerInfo = new SignerInfo();
        signerInfo.SetId(id);
        signerInfo.SetCreated(DateTime.UtcNow);
        signerInfo.SetIsEnabled(true);
        return entries.GetOrAdd(id, signerInfo);
    }

    public static SignerInfo? Get(int id)
    {
        if (Current == null)
        {
            return null;
        }
        return Current.Resolve(id);
    }

    private SignerInfo? Resolve(int id)
    {
        // Ids of 4 or below never get an entry and always resolve to null.
        if (id <= 4)
        {
            return null;
        }
        SignerInfo signerInfo = GetOrAdd(id);
        signerInfo.SetIsEnabled(true);
        // A path lookup is tried only once. If it fails, the entry is marked local and gets a
        // fallback name built from the id, so later calls skip the lookup.
        if (!signerInfo.GetIsLocal() && string.IsNullOrWhiteSpace(signerInfo.GetImagePath()))
        {
            string? text;
            if (PathLookup.TryGetProcessPath(id, out text) && !string.IsNullOrWhiteSpace(text))
            {
                signerInfo.SetImagePath(text);
                signerInfo.SetProcessName(Path.GetFileName(text));
            }
            else
            {
                signerInfo.SetIsLocal(true);
                if (signerInfo.GetProcessName() == null)
                {
                    signerInfo.SetProcessName($"{StringDecoder.GetString349()}{id}");
                }
                if (signerInfo.GetImagePath() == null)
                {
                    // The local fallback reuses the name as the stored path, so GetImagePath is never
                    // empty after the first resolve.
                    signerInfo.SetImagePath(signerInfo.GetProcessName());
                }
            }
        }
        return signerInfo;
    }

    public static bool TryGet(int id, out SignerInfo? info)
    {
        info = Get(id);
        return info != null;
    }

    /// <summary>
    /// A non-empty path always wins and overwrites the cached path. The size is kept from the entry
    /// when none is passed.
    /// </summary>
    public (string?, string) Update(int id, string path, string fallbackName, int? size = default(int?))
    {
        SignerInfo entry = GetOrAdd(id);
        if (!string.IsNullOrWhiteSpace(path))
        {
            entry.SetImagePath(path);
            entry.SetProcessName(Path.GetFileName(path));
            entry.SetSize(size ?? entry.GetSize());
            entry.SetIsEnabled(true);
            return (entry.GetImagePath(), entry.GetProcessName());
        }
        // Without a path, the normal resolve rules apply. Get returns null when Current is unset
        // or the id is 4 or below, and only then is the size used.
        SignerInfo? signerInfo = Get(id);
        if (signerInfo != null)
        {
            return (signerInfo.GetImagePath(), signerInfo.GetProcessName());
        }
        // The size, the one passed or else the stored one, is used as another cache key. If an
        // entry exists under that number, its path, name and enabled flag are copied.
        int num = size ?? entry.GetSize();
        if (num > 0 && entries.TryGetValue(num, out var value))
        {
            entry.SetImagePath(value.GetImagePath());
            entry.SetProcessName(value.GetProcessName());
            entry.SetIsEnabled(value.GetIsEnabled());
            return (entry.GetImagePath(), entry.GetProcessName());
        }
        return (null, fallbackName);
    }

    /// <summary>
    /// The digest is computed once and cached in the SHA-256 field. A missing file or a read
    /// failure stores a fixed marker string instead, which is then returned on every later call.
    /// </summary>
    public static string ComputeHash(SignerInfo entry)
    {
        if (!string.IsNullOrWhiteSpace(entry.GetSha256()))
        {
            return entry.GetSha256();
        }
        if (string.IsNullOrWhiteSpace(entry.GetImagePath()) || !File.Exists(entry.GetImagePath()))
        {
            entry.SetSha256(StringDecoder.GetString350());
            return entry.GetSha256();
        }
        try
        {
            using SHA256 sHA = SHA256.Create();
            using FileStream inputStream = File.OpenRead(entry.GetImagePath());
            byte[] value = sHA.ComputeHash(inputStream);
            // Each byte of the SHA-256 result is formatted separately and the pieces are joined.
            // With 32 bytes and two hex digits per byte, that gives 64 characters.
            entry.SetSha256(string.Concat(value.Select((byte b) => b.ToString(StringDecoder.GetHexFormat()))));
        }
        catch
        {
            entry.SetSha256(StringDecoder.GetString350());
        }
        return entry.GetSha256();
    }

    public static void Refresh(SignerInfo? entry)
    {
        if (entry == null)
        {
            return;
        }
        // Verification is skipped once a status other than Unavailable and a publisher are both
        // known. Otherwise the signature check runs again on every call.
        if (entry.GetStatus() != SignerStatus.Unavailable && !string.IsNullOrWhiteSpace(entry.GetPublisher()))
        {
            return;
        }
        if (string.IsNullOrWhiteSpace(entry.GetImagePath()))
        {
            entry.SetStatus(SignerStatus.Unavailable);
            if (entry.GetNote() == null)
            {
                entry.SetNote(StringDecoder.GetString315());
            }
            entry.SetIsRevoked(false);
            entry.SetIsSigned(false);
            return;
        }
        // Only the status, the publisher and the note from the verifier are kept. IsSigned is
        // derived from a substring match in the note.
        var (signerStatus, publisher, _, _, _, note) = SignatureVerifier2.GetSignerStatus(entry.GetImagePath());
        entry.SetStatus(signerStatus);
        entry.SetPublisher(publisher);
        entry.SetNote(note);
        entry.SetIsSigned(note != null && note.IndexOf(StringDecoder.GetString351(), StringComparison.OrdinalIgnoreCase) >= 0);
        entry.SetIsRevoked(signerStatus == SignerStatus.Blocked);
    }

    public void Remove(int id)
    {
        entries.TryRemove(id, out _);
    }

    /// <summary>
    /// Only disabled entries created more than 10 minutes ago are removed. Entries are enabled when
    /// created and again on every resolve.
    /// </summary>
    public void PurgeStale()
    {
        DateTime threshold = DateTime.UtcNow.AddMinutes(-10.0);
        // Removing from a ConcurrentDictionary while enumerating it does not throw.
        foreach (KeyValuePair<int, SignerInfo> item in entries)
        {
            if (!item.Value.GetIsEnabled() && item.Value.GetCreated() < threshold)
            {
                entries.TryRemove(item.Key, out _);
            }
        }
    }

    public static string? GetPath(int id)
    {
        return Get(id)?.GetImagePath();
    }
}
