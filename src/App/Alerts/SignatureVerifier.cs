/*
 * Decides whether a file is listed in a Windows security catalog whose signature verifies,
 * optionally also requiring the first signer's certificate name to contain "Microsoft", and caches
 * the answer per path, size and file hash. IsMicrosoftSigned filters the file, hashes it through
 * GetFileHash and consults the shared cache; on a miss it calls VerifyFileSignature, which looks
 * the hash up under two catalog subsystems and hands the catalog it finds to TrySignatureFromPath.
 * That method runs WinVerifyTrust in catalog mode, passes the resulting state to CheckHVStatus
 * when allowRevoke is true, then closes that state. The cache and a per-thread StringBuilder are
 * the shared static state.
 */
using Microsoft.Management.Infrastructure;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;

namespace App.Alerts
{
    internal static class SignatureVerifier
    {
        #region WinTrust DLL Imports 
        /// <summary>
        /// Called twice per check: once with the verify state action, which fills StateData through
        /// the ref argument, and once with the close action to release that state; a return of zero
        /// is treated as trusted.
        /// </summary>
        [DllImport("wintrust.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern int WinVerifyTrust(IntPtr hwnd, ref Guid pgActionID, ref WinTrustData pWVTData);

        [DllImport("wintrust.dll", SetLastError = true)]
        private static extern IntPtr WTHelperProvDataFromStateData(IntPtr hStateData);

        [DllImport("wintrust.dll", SetLastError = true)]
        private static extern IntPtr WTHelperGetProvSignerFromChain(IntPtr pProvData, uint idxSigner, bool fCounterSigner, uint idxCounterSigner);

        [DllImport("wintrust.dll", SetLastError = true)]
        private static extern IntPtr WTHelperGetProvCertFromChain(IntPtr pSgnr, uint idxCert);

        [DllImport("crypt32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern bool CertGetNameString(IntPtr pCertContext, uint dwType, uint dwFlags, IntPtr pvTypePara, StringBuilder pszNameString, uint cchNameString);

        /// <summary>
        /// Acquire and release are paired in VerifyFileSignature's finally block; the subsystem
        /// pointer may be zero, which is what the second attempt passes.
        /// </summary>
        [DllImport("wintrust.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool CryptCATAdminAcquireContext(out IntPtr phCatAdmin, IntPtr pgSubsystem, uint dwFlags);

        [DllImport("wintrust.dll", SetLastError = true)]
        private static extern bool CryptCATAdminReleaseContext(IntPtr hCatAdmin, uint dwFlags);

        /// <summary>
        /// The previous-catalog argument is passed in as zero and the call isn't repeated, so only
        /// the first catalog matching the hash is returned and examined.
        /// </summary>
        [DllImport("wintrust.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern IntPtr CryptCATAdminEnumCatalogFromHash(IntPtr hCatAdmin, IntPtr pbHash, uint cbHash, uint dwFlags, ref IntPtr phPrevCatInfo);

        [DllImport("wintrust.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool CryptCATCatalogInfoFromContext(IntPtr hCatInfo, out CatalogInfo pInfoStruct, uint dwFlags);

        [DllImport("wintrust.dll", SetLastError = true)]
        private static extern bool CryptCATAdminReleaseCatalogContext(IntPtr hCatAdmin, IntPtr hCatInfo, uint dwFlags);

        /// <summary>
        /// Used in two passes by GetFileHash: first with a zero buffer to learn the hash size, then
        /// with a pinned buffer to receive the hash.
        /// </summary>
        [DllImport("wintrust.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool CryptCATAdminCalcHashFromFileHandle(IntPtr hFile, ref uint pcbHash, IntPtr pbHash, uint dwFlags);

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern IntPtr CreateFile([MarshalAs(UnmanagedType.LPTStr)] string filename, uint fileAccess, uint fileShare, IntPtr securityAttributes, uint creationDisposition, uint flags, IntPtr template);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool CloseHandle(IntPtr hObject);

        /// <summary>
        /// Marshalled and passed through FileInfoPtr under the catalog union choice;
        /// TrySignatureFromPath puts the catalog path in SubjectPtr, the hex hash string in
        /// DisplayNamePtr, the checked file's path in PolicyPtr, the raw hash in MemoryPtr and
        /// MemorySize, and the catalog admin handle in ReservedPtrThree, so the sequential field
        /// order must stay as is.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct WinTrustBlobInfo
        {
            internal uint StructSize;
            internal uint ReservedValue;
            internal IntPtr SubjectPtr;
            internal IntPtr DisplayNamePtr;
            internal IntPtr PolicyPtr;
            internal IntPtr ReservedPtr;
            internal IntPtr MemoryPtr;
            internal uint MemorySize;
            internal IntPtr ReservedPtrTwo;
            internal IntPtr ReservedPtrThree;
        }

        /// <summary>
        /// StateData comes back filled by the verify call because the struct is passed by ref, and
        /// becomes the handle for CheckHVStatus and for the close call.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct WinTrustData
        {
            internal uint StructSize;
            internal IntPtr PolicyCallbackData;
            internal IntPtr SipClientData;
            internal uint UiChoice;
            internal uint RevocationChecks;
            internal uint UnionChoice;
            internal IntPtr FileInfoPtr;
            internal uint StateAction;
            internal IntPtr StateData;
            internal IntPtr UrlReference;
            internal uint ProviderFlags;
            internal uint UiContext;
        }

        /// <summary>
        /// The catalog path returned by the native call is copied into CatalogFile as an inline
        /// field of 260 characters.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct CatalogInfo
        {
            internal uint StructSize;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
            internal string CatalogFile;
        }

        private struct FileEntryInfo
        {
            internal uint Flags;
            internal System.Runtime.InteropServices.ComTypes.FILETIME Timestamp;
            internal uint Length;
            internal IntPtr DataPtr;
            internal uint Count;
            internal IntPtr ItemsPtr;
            internal uint Kind;
            internal uint Mode;
            internal IntPtr HandlePtr;
            internal IntPtr NamePtr;
            internal IntPtr ExtraPtr;
        }

        /// <summary>
        /// Copied from the pointer WTHelperProvDataFromStateData returns; CheckHVStatus reads only
        /// SignerCount from it.
        /// </summary>
        private struct ProviderData
        {
            internal uint Size;
            internal IntPtr WintrustData;
            internal bool OpenedFile;
            internal IntPtr ParentWindow;
            internal IntPtr ActionId;
            internal IntPtr ActionIdCopy;
            internal uint ProviderHandle;
            internal uint ProviderHandleCopy;
            internal uint Error;
            internal IntPtr ErrorCopy;
            internal uint RegSecurity;
            internal IntPtr RegSecurityCopy;
            internal uint RegPolicy;
            internal IntPtr RegPolicyCopy;
            internal uint Pfns;
            internal IntPtr PfnsCopy;
            internal uint SignerCount;
            internal IntPtr Signers;
            internal uint TrustStepErrors;
            internal IntPtr TrustStepErrorsCopy;
            internal uint Stores;
            internal IntPtr StoresCopy;
        }

        /// <summary>
        /// CheckHVStatus copies this from the pointer returned for the first certificate and reads
        /// only CertContext.
        /// </summary>
        private struct ProviderSigner
        {
            internal uint Size;
            internal IntPtr CertContext;
            internal bool IsAuthenticodeTime;
            internal bool IsTrustedRoot;
            internal bool HasCounterSig;
            internal bool IsExpired;
            internal uint SignerValue;
            internal uint SignerValueCopy;
            internal uint ErrorCode;
            internal IntPtr CertChain;
            internal bool IsFinal;
            internal IntPtr Timestamp;
            internal uint ChainCount;
            internal bool IsTimestamp;
        }
        #endregion
        #region Declaration and constant 
        private static readonly System.Guid GUID_ACTION_GENERIC_CERT_VERIFY = new System.Guid("189A3842-3041-11D1-85E1-00C04FC295EE");
        /// <summary>
        /// Serves as the first catalog subsystem tried in VerifyFileSignature and as the action
        /// GUID for both WinVerifyTrust calls.
        /// </summary>
        private static readonly System.Guid DRIVER_ACTION_VERIFY = new System.Guid("F750E6C3-38EE-11D1-85E5-00C04FC295EE");
        private const uint WTD_UI_NONE = 2;
        /// <summary>
        /// Revocation checking is off in every request built here; allowRevoke instead switches on
        /// the publisher-name check.
        /// </summary>
        private const uint WTD_REVOKE_NONE = 0;
        private const uint WTD_CHOICE_CATALOG = 2;
        private const uint WTD_STATEACTION_VERIFY = 1;
        private const uint WTD_STATEACTION_CLOSE = 2;
        private const uint CERT_NAME_SIMPLE_DISPLAY_TYPE = 4;
        private const uint CERT_NAME_ISSUER_FLAG = 1;
        /// <summary>
        /// Matched as a case-insensitive substring of the signer's subject or issuer display name,
        /// so any name containing it passes.
        /// </summary>
        private const string MICROSOFT_PUBLISHER = "Microsoft";
        #endregion

        [MethodImpl((MethodImplOptions)512)] // AggressiveOptimization, which net48 does not name
        public static bool IsMicrosoftSigned(string filePath, bool allowRevoke = false)
        {
            if (string.IsNullOrEmpty(filePath) || !File.Exists(filePath))
                return false;

            // A file from which an embedded certificate can be read returns false at once; only
            // files where this call throws go on to the catalog lookup.
            try
            {
                X509Certificate.CreateFromSignedFile(filePath);
                return false;
            }
            catch
            {
            }

            var fileInfo = new FileInfo(filePath);
            var fileSize = fileInfo.Length;
            // Lowering the path makes paths that differ only in casing share one cache key.
            var asciiPathLower = filePath.ToLowerInvariant();
            // 64 bytes bound the hash; GetFileHash returns 0 if the catalog hash needs more, which
            // ends the check with false.
            Span<byte> hashBuffer = stackalloc byte[64];
            var hashLength = GetFileHash(filePath, hashBuffer);
            if (hashLength == 0) return false;

            var hashSpan = hashBuffer.Slice(0, hashLength);
            // The key folds in the size and the first 16 hash bytes, so rewriting the file usually
            // yields a different key rather than reusing an old result.
            var key = new CacheKey(asciiPathLower, fileSize, hashSpan);
            // A cached entry answers only when the slot for the requested mode is set; an entry
            // created by the other mode falls through to a fresh verification.
            if (_verificationCache.TryGetValue(key, out var cached))
            {
                if (!allowRevoke)
                {
                    if (cached.Trusted.HasValue)
                        return cached.Trusted.Value;
                }
                else
                {
                    if (cached.Untrusted.HasValue)
                        return cached.Untrusted.Value;
                }
            }

            var hashBytes = hashSpan.ToArray();
            bool result = VerifyFileSignature(filePath, allowRevoke, hashBytes);

            // AddOrUpdate preserves the other mode's slot: a new entry gets only this mode's
            // value, and an existing one is copied with just this mode's slot replaced.
            _verificationCache.AddOrUpdate(
                key,
                _ => allowRevoke ? new TrustCacheEntry(null, result) : new TrustCacheEntry(result, null),
                (_, existing) => allowRevoke ? existing.WithUntrusted(result) : existing.WithTrusted(result)
            );

            return result;
        }

        [MethodImpl((MethodImplOptions)512)] // AggressiveOptimization, which net48 does not name
        private static unsafe bool VerifyFileSignature(string filePath, bool allowRevoke, byte[] fileHash)
        {
            Guid* guidPtr = stackalloc Guid[2];
            guidPtr[0] = DRIVER_ACTION_VERIFY;
            guidPtr[1] = Guid.Empty;
            var guids = new ReadOnlySpan<Guid>(guidPtr, 2);

            for (int i = 0; i < guids.Length; i++)
            {
                var subsystemGuid = guids[i];

                IntPtr unmanagedGuidPtr = IntPtr.Zero;
                IntPtr hCatAdmin = IntPtr.Zero, hCatInfo = IntPtr.Zero;
                GCHandle pinnedHash = default;

                try
                {
                    // The Guid.Empty entry is sent as a zero pointer instead of a marshalled GUID.
                    if (subsystemGuid != Guid.Empty)
                    {
                        unmanagedGuidPtr = Marshal.AllocHGlobal(Marshal.SizeOf<Guid>());
                        Marshal.StructureToPtr(subsystemGuid, unmanagedGuidPtr, false);
                    }

                    if (!CryptCATAdminAcquireContext(out hCatAdmin, unmanagedGuidPtr, 0))
                        continue;

                    // The hash array is pinned so the native lookup reads it at a fixed address;
                    // the handle is freed in finally.
                    pinnedHash = GCHandle.Alloc(fileHash, GCHandleType.Pinned);
                    IntPtr prevCatInfo = IntPtr.Zero;
                    hCatInfo = CryptCATAdminEnumCatalogFromHash(hCatAdmin, pinnedHash.AddrOfPinnedObject(), (uint)fileHash.Length, 0, ref prevCatInfo);

                    if (hCatInfo == IntPtr.Zero)
                        continue;

                    if (!CryptCATCatalogInfoFromContext(hCatInfo, out var catInfo, 0))
                        continue;

                    if (string.IsNullOrEmpty(catInfo.CatalogFile))
                        continue;

                    if (TrySignatureFromPath(catInfo.CatalogFile, filePath, fileHash, hCatAdmin, allowRevoke))
                        return true;
                }
                finally
                {
                    // Releases in reverse order of acquisition: releasing the catalog context
                    // takes the admin handle, so it must run before the admin context is released.
                    if (pinnedHash.IsAllocated) pinnedHash.Free();
                    if (hCatInfo != IntPtr.Zero)
                    {
                        CryptCATAdminReleaseCatalogContext(hCatAdmin, hCatInfo, 0);
                        hCatInfo = IntPtr.Zero;
                    }
                    if (hCatAdmin != IntPtr.Zero)
                    {
                        CryptCATAdminReleaseContext(hCatAdmin, 0);
                        hCatAdmin = IntPtr.Zero;
                    }
                    if (unmanagedGuidPtr != IntPtr.Zero)
                        Marshal.FreeHGlobal(unmanagedGuidPtr);
                }
            }
            return false;
        }

        [MethodImpl((MethodImplOptions)512)] // AggressiveOptimization, which net48 does not name
        private static bool TrySignatureFromPath(string signatureFilePath, string fileToCheckPath, byte[] hash, IntPtr hCatAdmin, bool allowRevoke)
        {
            if (hash == null) return false;

            GCHandle pinnedHash = GCHandle.Alloc(hash, GCHandleType.Pinned);
            IntPtr pfilePath = IntPtr.Zero, pszHash = IntPtr.Zero, pszPath = IntPtr.Zero, pWTFileInfo = IntPtr.Zero;

            var trustData = default(WinTrustData);

            try
            {
                pfilePath = Marshal.StringToHGlobalUni(signatureFilePath);

                // The rented array may be longer than requested, so the string is built from
                // exactly hash.Length * 2 chars. Example: byte 0x3C gives '3' from the high nibble
                // and 'C' from the low nibble.
                var hashHex = System.Buffers.ArrayPool<char>.Shared.Rent(hash.Length * 2);
                try
                {
                    for (int i = 0; i < hash.Length; i++)
                    {
                        byte b = hash[i];
                        hashHex[i * 2] = ToHexChar(b >> 4);
                        hashHex[i * 2 + 1] = ToHexChar(b & 0x0F);
                    }
                    pszHash = Marshal.StringToHGlobalUni(new string(hashHex, 0, hash.Length * 2));
                }
                finally
                {
                    System.Buffers.ArrayPool<char>.Shared.Return(hashHex);
                }

                pszPath = Marshal.StringToHGlobalUni(fileToCheckPath);

                var fileInfo = new WinTrustBlobInfo
                {
                    StructSize = (uint)Marshal.SizeOf(typeof(WinTrustBlobInfo)),
                    SubjectPtr = pfilePath,
                    DisplayNamePtr = pszHash,
                    PolicyPtr = pszPath,
                    MemoryPtr = pinnedHash.AddrOfPinnedObject(),
                    MemorySize = (uint)hash.Length,
                    ReservedPtrThree = hCatAdmin
                };

                pWTFileInfo = Marshal.AllocHGlobal(Marshal.SizeOf(fileInfo));
                Marshal.StructureToPtr(fileInfo, pWTFileInfo, false);

                trustData = new WinTrustData
                {
                    StructSize = (uint)Marshal.SizeOf(typeof(WinTrustData)),
                    UiChoice = WTD_UI_NONE,
                    RevocationChecks = WTD_REVOKE_NONE,
                    UnionChoice = WTD_CHOICE_CATALOG,
                    StateAction = WTD_STATEACTION_VERIFY,
                    FileInfoPtr = pWTFileInfo,
                };

                var actionGuid = DRIVER_ACTION_VERIFY;
                var catTrustStatus = WinVerifyTrust(IntPtr.Zero, ref actionGuid, ref trustData);
                // A nonzero status returns false; finally still closes any state the verify call
                // left.
                if (catTrustStatus != 0) return false;

                // Without allowRevoke a verified catalog suffices; with it, the verify state must
                // also pass the publisher-name check, which runs before finally closes that state.
                return !allowRevoke || CheckHVStatus(trustData.StateData);
            }
            finally
            {
                if (pinnedHash.IsAllocated)
                    pinnedHash.Free();

                if (pfilePath != IntPtr.Zero)
                    Marshal.FreeHGlobal(pfilePath);

                if (pszHash != IntPtr.Zero)
                    Marshal.FreeHGlobal(pszHash);

                if (pszPath != IntPtr.Zero)
                    Marshal.FreeHGlobal(pszPath);

                if (pWTFileInfo != IntPtr.Zero)
                    Marshal.FreeHGlobal(pWTFileInfo);

                // StateData is nonzero only once the verify call has filled it; the close call
                // releases the provider state that the verify call allocated.
                if (trustData.StateData != IntPtr.Zero)
                {
                    var closeData = new WinTrustData()
                    {
                        StructSize = (uint)Marshal.SizeOf(typeof(WinTrustData)),
                        StateAction = WTD_STATEACTION_CLOSE,
                        StateData = trustData.StateData
                    };
                    var actionGuid = DRIVER_ACTION_VERIFY;
                    WinVerifyTrust(IntPtr.Zero, ref actionGuid, ref closeData);
                }
            }
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private static char ToHexChar(int value)
        {
            return (char)(value < 10 ? '0' + value : 'A' + (value - 10));
        }

        [MethodImpl((MethodImplOptions)512)] // AggressiveOptimization, which net48 does not name
        private static bool CheckHVStatus(IntPtr hWVTStateData)
        {
            if (hWVTStateData == IntPtr.Zero) return false;

            var pData = WTHelperProvDataFromStateData(hWVTStateData);
            if (pData == IntPtr.Zero) return false;

            try
            {
                var data = Marshal.PtrToStructure<ProviderData>(pData);
                if (data.SignerCount == 0) return false;

                var signer = WTHelperGetProvSignerFromChain(pData, 0, false, 0);
                if (signer == IntPtr.Zero) return false;

                var cert = WTHelperGetProvCertFromChain(signer, 0);
                if (cert == IntPtr.Zero) return false;

                var certCtx = Marshal.PtrToStructure<ProviderSigner>(cert);
                if (certCtx.CertContext == IntPtr.Zero) return false;

                // Each thread reuses one builder; clearing it before each lookup keeps an earlier
                // name out of the comparison.
                var sb = _reusableStringBuilder.Value;
                sb.Clear();

                // The 256-character limit matches the builder's initial capacity.
                if (CertGetNameString(certCtx.CertContext, CERT_NAME_SIMPLE_DISPLAY_TYPE, 0, IntPtr.Zero, sb, 256) &&
                    sb.ToString().Contains(MICROSOFT_PUBLISHER, StringComparison.OrdinalIgnoreCase))
                    return true;

                sb.Clear();

                // Reached when the subject-name lookup failed or its result didn't contain the
                // publisher string.
                if (CertGetNameString(certCtx.CertContext, CERT_NAME_SIMPLE_DISPLAY_TYPE, CERT_NAME_ISSUER_FLAG, IntPtr.Zero, sb, 256))
                    return sb.ToString().Contains(MICROSOFT_PUBLISHER, StringComparison.OrdinalIgnoreCase);
                return false;
            }
            catch
            {
                return false;
            }
        }

        [MethodImpl((MethodImplOptions)512)] // AggressiveOptimization, which net48 does not name
        private static int GetFileHash(string filePath, Span<byte> buffer)
        {
            var hFile = CreateFile(filePath, 0x80000000, 1, IntPtr.Zero, 3, 0, IntPtr.Zero);
            var isValid = hFile != IntPtr.Zero && hFile != INVALID_HANDLE_VALUE;
            if (!isValid) return 0;

            try
            {
                uint hashLength = 0;
                if (!CryptCATAdminCalcHashFromFileHandle(hFile, ref hashLength, IntPtr.Zero, 0) || hashLength == 0)
                    return 0;

                if (hashLength > buffer.Length) return 0;

                // The span may point at the caller's stack and can't be pinned with GCHandle, so
                // the hash goes through a pinned heap copy, and only hashLength bytes are copied
                // back.
                var tempBuffer = buffer.ToArray();
                var pinnedBuffer = GCHandle.Alloc(tempBuffer, GCHandleType.Pinned);

                try
                {
                    if (!CryptCATAdminCalcHashFromFileHandle(hFile, ref hashLength, pinnedBuffer.AddrOfPinnedObject(), 0))
                        return 0;

                    tempBuffer.AsSpan(0, (int)hashLength).CopyTo(buffer);
                    return (int)hashLength;
                }
                finally
                {
                    if (pinnedBuffer.IsAllocated)
                        pinnedBuffer.Free();
                }
            }
            finally
            {
                if (isValid)
                    CloseHandle(hFile);
            }
        }

        private static readonly IntPtr INVALID_HANDLE_VALUE = new IntPtr(-1);

        /// <summary>
        /// Shared by all threads; keyed by lowered path, size and hash, and nothing in this class
        /// removes entries.
        /// </summary>
        private static readonly System.Collections.Concurrent.ConcurrentDictionary<CacheKey, TrustCacheEntry> _verificationCache = new System.Collections.Concurrent.ConcurrentDictionary<CacheKey, TrustCacheEntry>();
        private static readonly ThreadLocal<StringBuilder> _reusableStringBuilder = new ThreadLocal<StringBuilder>(() => new StringBuilder(256));

        /// <summary>
        /// Stores the path and size but only a hash code of the file hash, mixing the path, the
        /// size and at most the first 16 hash bytes with the 17/31 scheme. Equality compares that
        /// code, the size and the path, so hash bytes past the sixteenth never affect the key.
        /// </summary>
        private readonly struct CacheKey : IEquatable<CacheKey>
        {
            private readonly string _path;
            private readonly long _fileSize;
            private readonly int _hashCode;

            public CacheKey(string path, long fileSize, ReadOnlySpan<byte> hash)
            {
                _path = path;
                _fileSize = fileSize;
                int hashCode = 17;
                hashCode = hashCode * 31 + path.GetHashCode();
                hashCode = hashCode * 31 + fileSize.GetHashCode();
                int count = Math.Min(hash.Length, 16);
                for (int i = 0; i < count; i++)
                    hashCode = hashCode * 31 + hash[i];
                _hashCode = hashCode;
            }

            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            public bool Equals(CacheKey other)
            {
                // Cheapest comparisons first: the string comparison runs only when the code and
                // the size already match.
                return _hashCode == other._hashCode && _fileSize == other._fileSize && _path == other._path;
            }

            public override bool Equals(object obj)
            {
                return obj is CacheKey other && Equals(other);
            }

            public override int GetHashCode()
            {
                return _hashCode;
            }
        }

        /// <summary>
        /// Trusted holds the result for allowRevoke false and Untrusted the result for allowRevoke
        /// true; null means that mode hasn't been verified for the key yet. Updates return copies,
        /// so an entry in the dictionary is replaced rather than changed.
        /// </summary>
        private sealed record TrustCacheEntry(bool? Trusted, bool? Untrusted)
        {
            public TrustCacheEntry WithTrusted(bool value)
            {
                return this with { Trusted = value };
            }

            public TrustCacheEntry WithUntrusted(bool value)
            {
                return this with { Untrusted = value };
            }
        }
    }
}
