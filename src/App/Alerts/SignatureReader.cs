using App.Text;
using RansomGuard;

namespace App.Alerts
{
    /// <summary>
    /// Checks a file's embedded Authenticode signature with WinVerifyTrust and answers with the
    /// status text that SignatureVerifier2.GetSignerStatus sorts into a SignerStatus.
    /// </summary>
    internal static class SignatureReader
    {
        private static readonly Guid GenericVerifyV2 = new Guid("00AAC56B-CD44-11D0-8CC2-00C04FC295EE");

        [DllImport("wintrust.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern int WinVerifyTrust(IntPtr hwnd, ref Guid actionId, ref WinTrustData data);

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct WinTrustFileInfo
        {
            internal uint StructSize;
            internal IntPtr FilePath;
            internal IntPtr File;
            internal IntPtr KnownSubject;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct WinTrustData
        {
            internal uint StructSize;
            internal IntPtr PolicyCallbackData;
            internal IntPtr SipClientData;
            internal WinTrustDataUIChoice UiChoice;
            internal WinTrustDataRevocationChecks RevocationChecks;
            internal WinTrustDataChoice UnionChoice;
            internal IntPtr FileInfo;
            internal WinTrustDataStateAction StateAction;
            internal IntPtr StateData;
            internal IntPtr UrlReference;
            internal uint ProviderFlags;
            internal WinTrustDataUIContext UiContext;
        }

        /// <summary>
        /// A valid signature gives the trusted text; no signature, an untrusted chain and a broken
        /// digest give the texts of those cases; any other result is returned as its HRESULT.
        /// Throws where WinTrust is not available, which the caller records as Unverified.
        /// </summary>
        internal static string GetSignatureStatus(string path)
        {
            IntPtr filePath = Marshal.StringToHGlobalUni(path);
            IntPtr fileInfo = IntPtr.Zero;
            try
            {
                WinTrustFileInfo file = new WinTrustFileInfo { StructSize = (uint)Marshal.SizeOf(typeof(WinTrustFileInfo)), FilePath = filePath };
                fileInfo = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(WinTrustFileInfo)));
                Marshal.StructureToPtr(file, fileInfo, false);
                WinTrustData data = new WinTrustData
                {
                    StructSize = (uint)Marshal.SizeOf(typeof(WinTrustData)),
                    UiChoice = WinTrustDataUIChoice.None,
                    RevocationChecks = WinTrustDataRevocationChecks.None,
                    UnionChoice = WinTrustDataChoice.File,
                    FileInfo = fileInfo,
                    StateAction = WinTrustDataStateAction.Verify,
                    UiContext = WinTrustDataUIContext.Execute
                };
                Guid action = GenericVerifyV2;
                int result = WinVerifyTrust(IntPtr.Zero, ref action, ref data);
                // The Verify call leaves state open until a Close call with the same data.
                data.StateAction = WinTrustDataStateAction.Close;
                WinVerifyTrust(IntPtr.Zero, ref action, ref data);
                switch ((uint)result)
                {
                    case 0:
                        return StringDecoder.GetString316();
                    case 0x800B0100: // TRUST_E_NOSIGNATURE
                    case 0x800B0003: // TRUST_E_SUBJECT_FORM_UNKNOWN
                    case 0x800B0001: // TRUST_E_PROVIDER_UNKNOWN
                        return StringDecoder.GetString321();
                    case 0x800B0109: // CERT_E_UNTRUSTEDROOT
                    case 0x800B010A: // CERT_E_CHAINING
                    case 0x800B0111: // TRUST_E_EXPLICIT_DISTRUST
                        return StringDecoder.GetString317();
                    case 0x80096010: // TRUST_E_BAD_DIGEST
                        return StringDecoder.GetString325();
                    default:
                        return "0x" + result.ToString("X8");
                }
            }
            finally
            {
                Marshal.FreeHGlobal(filePath);
                if (fileInfo != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(fileInfo);
                }
            }
        }
    }
}
