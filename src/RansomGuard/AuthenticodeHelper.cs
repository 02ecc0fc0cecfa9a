/*
 * Defines the possible outcomes of a file signature check, plus uint-backed enums whose explicit
 * values follow the Windows WinTrust data-structure constants.
 */
using System.IO;
using System.Security.Cryptography.X509Certificates;

namespace RansomGuard;

public enum SignerStatus
{
    Trusted,
    MicrosoftCatalog,
    UnknownPublisher,
    Unsigned,
    MalformedSignature,
    Unverified,
    Blocked,
    Unavailable
}

internal enum WinTrustDataChoice : uint
{
    File = 1,
    Catalog = 2,
    Blob = 3,
    Signer = 4,
    Certificate = 5
}

internal enum WinTrustDataUIChoice : uint
{
    All = 1,
    None = 2,
    NoBad = 3,
    NoGood = 4
}

internal enum WinTrustDataRevocationChecks : uint
{
    None = 0,
    WholeChain = 1
}

internal enum WinTrustDataUIContext : uint
{
    Execute = 0,
    Install = 1
}

/// <summary>
/// Keep these numbers exactly as written, because the native side reads the raw value, so
/// renumbering would silently request a different action.
/// </summary>
internal enum WinTrustDataStateAction : uint
{
    Ignore = 0,
    Verify = 1,
    Close = 2,
    AutoCache = 3,
    AutoCacheFlush = 4
}
