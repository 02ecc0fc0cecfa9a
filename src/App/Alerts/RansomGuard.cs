/*
 * Defines mutable data carriers for rename, file-operation and signer-check events, plus a static
 * table of Win32 and native API bindings. The event argument classes and ScanReport are filled
 * through getter and setter pairs and then handed on; none of them validates input or shares state
 * with another instance. SignerInfo keeps a record of one executable image: its hash, signer
 * status, publisher and when it was seen. ScanReport gathers one process's identity, signer
 * details, file counters, entropy figures and score into a single object. NativeMethods supplies
 * constants, flag enums, P/Invoke signatures and structs whose field order must match the native
 * definitions.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using App.Text;
using RansomGuard;

namespace App.Alerts
{
    /// <summary>
    /// One rename as FileActivityMonitor2 raises it. The old and new paths start empty rather than
    /// null, while the process name and path stay null until they are set.
    /// </summary>
    public sealed class ProcessEventArgs : EventArgs
    {
        public string GetOldPath()
        {
            return OldPath_;
        }

        public void SetOldPath(string value)
        {
            OldPath_ = value;
        }

        public string GetNewPath()
        {
            return NewPath_;
        }

        public void SetNewPath(string value)
        {
            NewPath_ = value;
        }

        public int GetProcessId()
        {
            return ProcessId_;
        }

        public void SetProcessId(int value)
        {
            ProcessId_ = value;
        }

        public string ProcessName
        {
            get => ProcessName_;
            set => ProcessName_ = value;
        }

        public string ProcessPath
        {
            get => ProcessPath_;
            set => ProcessPath_ = value;
        }

        public DateTime GetStartTime()
        {
            return StartTime_;
        }

        public void SetStartTime(DateTime value)
        {
            StartTime_ = value;
        }

        private string OldPath_ = string.Empty;
        private string NewPath_ = string.Empty;
        private int ProcessId_;
        private string ProcessName_;
        private string ProcessPath_;
        /// <summary>
        /// Left at default(DateTime), which is DateTime.MinValue, until SetStartTime is called, so
        /// an unset start time can only be recognised by comparing against that value.
        /// </summary>
        private DateTime StartTime_;
    }

    /// <summary>
    /// One file operation as FileActivityMonitor raises it. The process id defaults to 0, and
    /// ProcessPath and ProcessName are null until they are set.
    /// </summary>
    public sealed class SignerEventArgs : EventArgs
    {
        public string GetFilePath()
        {
            return FilePath_;
        }

        public void SetFilePath(string value)
        {
            FilePath_ = value;
        }

        public string GetOperation()
        {
            return Operation_;
        }

        public void SetOperation(string value)
        {
            Operation_ = value;
        }

        public string ProcessPath
        {
            get => ProcessPath_;
            set => ProcessPath_ = value;
        }

        public string ProcessName
        {
            get => ProcessName_;
            set => ProcessName_ = value;
        }

        public int GetProcessId()
        {
            return ProcessId_;
        }

        public void SetProcessId(int value)
        {
            ProcessId_ = value;
        }

        public DateTime GetCheckedAt()
        {
            return CheckedAt_;
        }

        public void SetCheckedAt(DateTime value)
        {
            CheckedAt_ = value;
        }

        public string GetExtension()
        {
            return Extension_;
        }

        public void SetExtension(string value)
        {
            Extension_ = value;
        }

        private string FilePath_ = string.Empty;
        private string Operation_ = string.Empty;
        private string ProcessPath_;
        private string ProcessName_;
        private int ProcessId_;
        /// <summary>
        /// Like StartTime_ in ProcessEventArgs, this stays DateTime.MinValue until SetCheckedAt is
        /// called.
        /// </summary>
        private DateTime CheckedAt_;
        /// <summary>
        /// Starts empty rather than null, matching FilePath_ and Operation_, so string calls on the
        /// getters' results do not need a null check unless a caller explicitly sets null.
        /// </summary>
        private string Extension_ = string.Empty;
    }

    /// <summary>
    /// Mutable record of one executable image, holding its size, SHA-256 text, signer status,
    /// publisher and company, first and last sighting and enable, local, signed and revoked flags.
    /// All string fields start null, and IsEnabled_ is the only flag that does not start false.
    /// </summary>
    public sealed class SignerInfo
    {
        public int GetId()
        {
            return Id_;
        }

        public void SetId(int value)
        {
            Id_ = value;
        }

        public string GetProcessName()
        {
            return ProcessName_;
        }

        public void SetProcessName(string value)
        {
            ProcessName_ = value;
        }

        public string GetImagePath()
        {
            return ImagePath_;
        }

        public void SetImagePath(string value)
        {
            ImagePath_ = value;
        }

        public int GetSize()
        {
            return Size_;
        }

        public void SetSize(int value)
        {
            Size_ = value;
        }

        public string GetSha256()
        {
            return Sha256_;
        }

        public void SetSha256(string value)
        {
            Sha256_ = value;
        }

        public SignerStatus GetStatus()
        {
            return Status_;
        }

        public void SetStatus(SignerStatus value)
        {
            Status_ = value;
        }

        public string GetPublisher()
        {
            return Publisher_;
        }

        public void SetPublisher(string value)
        {
            Publisher_ = value;
        }

        public string GetCompany()
        {
            return Company_;
        }

        public void SetCompany(string value)
        {
            Company_ = value;
        }

        /// <summary>
        /// Null means no sighting has been recorded; a DateTime value is stored only when
        /// SetFirstSeen receives one, and the same holds for LastSeen.
        /// </summary>
        public DateTime? GetFirstSeen()
        {
            return FirstSeen_;
        }

        public void SetFirstSeen(DateTime? value)
        {
            FirstSeen_ = value;
        }

        public DateTime? GetLastSeen()
        {
            return LastSeen_;
        }

        public void SetLastSeen(DateTime? value)
        {
            LastSeen_ = value;
        }

        public string GetNote()
        {
            return Note_;
        }

        public void SetNote(string value)
        {
            Note_ = value;
        }

        public bool GetIsSigned()
        {
            return IsSigned_;
        }

        public void SetIsSigned(bool value)
        {
            IsSigned_ = value;
        }

        public bool GetIsRevoked()
        {
            return IsRevoked_;
        }

        public void SetIsRevoked(bool value)
        {
            IsRevoked_ = value;
        }

        /// <summary>
        /// Any status other than Unavailable or Unverified counts as valid, so a new SignerStatus
        /// member is treated as valid unless it is added here. The result depends only on Status_,
        /// not on the IsSigned_ or IsRevoked_ flags; for example, Status_ set to Unverified with
        /// IsSigned_ true still returns false.
        /// </summary>
        public bool HasValidSignature()
        {
            return GetStatus() != SignerStatus.Unavailable && GetStatus() != SignerStatus.Unverified;
        }

        public DateTime GetCreated()
        {
            return Created_;
        }

        public void SetCreated(DateTime value)
        {
            Created_ = value;
        }

        public DateTime GetModified()
        {
            return Modified_;
        }

        public void SetModified(DateTime value)
        {
            Modified_ = value;
        }

        public bool GetIsEnabled()
        {
            return IsEnabled_;
        }

        public void SetIsEnabled(bool value)
        {
            IsEnabled_ = value;
        }

        public bool GetIsLocal()
        {
            return IsLocal_;
        }

        public void SetIsLocal(bool value)
        {
            IsLocal_ = value;
        }

        private int Id_;
        private string ProcessName_;
        private string ImagePath_;
        private int Size_;
        private string Sha256_;
        private SignerStatus Status_;
        private string Publisher_;
        private string Company_;
        private DateTime? FirstSeen_;
        private DateTime? LastSeen_;
        private string Note_;
        private bool IsSigned_;
        private bool IsRevoked_;
        private DateTime Created_;
        private DateTime Modified_;
        /// <summary>
        /// Defaults to true, so a newly built SignerInfo counts as enabled until
        /// SetIsEnabled(false) is called.
        /// </summary>
        private bool IsEnabled_ = true;
        private bool IsLocal_;
    }

    /// <summary>
    /// Per-process summary passed as event data, combining process identity, the scanned file and
    /// its hash, certificate details, file-activity counters, entropy statistics, a score and
    /// free-text warnings and errors.
    /// </summary>
    public sealed class ScanReport : EventArgs
    {
        public int GetProcessId()
        {
            return ProcessId_;
        }

        public void SetProcessId(int value)
        {
            ProcessId_ = value;
        }

        public string ProcessName
        {
            get => ProcessName_;
            set => ProcessName_ = value;
        }

        public string ProcessPath
        {
            get => ProcessPath_;
            set => ProcessPath_ = value;
        }

        public string GetFileName()
        {
            return FileName_;
        }

        public void SetFileName(string value)
        {
            FileName_ = value;
        }

        public string GetFilePath()
        {
            return FilePath_;
        }

        public void SetFilePath(string value)
        {
            FilePath_ = value;
        }

        public string GetHashValue()
        {
            return HashValue_;
        }

        public void SetHashValue(string value)
        {
            HashValue_ = value;
        }

        public SignerStatus GetSignerStatus()
        {
            return SignerStatus_;
        }

        public void SetSignerStatus(SignerStatus value)
        {
            SignerStatus_ = value;
        }

        public string GetPublisher()
        {
            return Publisher_;
        }

        public void SetPublisher(string value)
        {
            Publisher_ = value;
        }

        public string GetSignerNote()
        {
            return SignerNote_;
        }

        public void SetSignerNote(string value)
        {
            SignerNote_ = value;
        }

        public string GetIssuer()
        {
            return Issuer_;
        }

        public void SetIssuer(string value)
        {
            Issuer_ = value;
        }

        public DateTime? GetValidFrom()
        {
            return ValidFrom_;
        }

        public void SetValidFrom(DateTime? value)
        {
            ValidFrom_ = value;
        }

        public DateTime? GetValidTo()
        {
            return ValidTo_;
        }

        public void SetValidTo(DateTime? value)
        {
            ValidTo_ = value;
        }

        /// <summary>
        /// Uses the same rule as SignerInfo.HasValidSignature. Because SignerStatus_ starts as
        /// Unavailable, a report whose status is never set returns false here.
        /// </summary>
        public bool IsSignatureValid()
        {
            return GetSignerStatus() != SignerStatus.Unavailable && GetSignerStatus() != SignerStatus.Unverified;
        }

        /// <summary>
        /// Nullable, unlike the plain Score, so null means no risk score was assigned, while 0 is a
        /// real value.
        /// </summary>
        public int? GetRiskScore()
        {
            return RiskScore_;
        }

        public void SetRiskScore(int? value)
        {
            RiskScore_ = value;
        }

        public string GetComment()
        {
            return Comment_;
        }

        public void SetComment(string value)
        {
            Comment_ = value;
        }

        /// <summary>
        /// The getter returns the stored list itself, so callers add warnings in place; assigning a
        /// new list replaces the instance for every later reader.
        /// </summary>
        public List<string> Warnings
        {
            get => Warnings_;
            set => Warnings_ = value;
        }

        public List<string> Errors
        {
            get => Errors_;
            set => Errors_ = value;
        }

        /// <summary>
        /// FileCount, HighEntropyWriteCount and EventCount are required, so every object initializer
        /// creating a ScanReport must set all three or the code will not compile.
        /// </summary>
        public required int FileCount
        {
            get => FileCount_;
            set => FileCount_ = value;
        }

        public required int HighEntropyWriteCount
        {
            get => HighEntropyWriteCount_;
            set => HighEntropyWriteCount_ = value;
        }

        public required int EventCount
        {
            get => EventCount_;
            set => EventCount_ = value;
        }

        /// <summary>
        /// Both entropy figures start at 0.0 and are stored exactly as set; nothing here keeps
        /// MaxEntropy at or above AverageEntropy.
        /// </summary>
        public double GetAverageEntropy()
        {
            return AverageEntropy_;
        }

        public void SetAverageEntropy(double value)
        {
            AverageEntropy_ = value;
        }

        public double GetMaxEntropy()
        {
            return MaxEntropy_;
        }

        public void SetMaxEntropy(double value)
        {
            MaxEntropy_ = value;
        }

        public int GetCreateCount()
        {
            return CreateCount_;
        }

        public void SetCreateCount(int value)
        {
            CreateCount_ = value;
        }

        public int GetCloseCount()
        {
            return CloseCount_;
        }

        public void SetCloseCount(int value)
        {
            CloseCount_ = value;
        }

        public int GetScore()
        {
            return Score_;
        }

        public void SetScore(int value)
        {
            Score_ = value;
        }

        /// <summary>
        /// Unlike the other strings here, Tag does not start empty or null; it starts with the
        /// value StringDecoder.GetString330 returns when the instance is created.
        /// </summary>
        public string Tag
        {
            get => Tag_;
            set => Tag_ = value;
        }

        public bool HasUnsafeLolBinParent()
        {
            return HasUnsafeLolBinParent_;
        }

        public void SetHasUnsafeLolBinParent(bool value)
        {
            HasUnsafeLolBinParent_ = value;
        }

        public string GetReason()
        {
            return Reason_;
        }

        public void SetReason(string value)
        {
            Reason_ = value;
        }

        private int ProcessId_;
        /// <summary>
        /// These start empty here, whereas the same properties on ProcessEventArgs and
        /// SignerEventArgs start null, so code that copies between these types should handle both.
        /// </summary>
        private string ProcessName_ = string.Empty;
        private string ProcessPath_ = string.Empty;
        private string FileName_;
        private string FilePath_;
        private string HashValue_;
        /// <summary>
        /// The starting status is Unavailable, so IsSignatureValid stays false until a signer check
        /// sets another value.
        /// </summary>
        private SignerStatus SignerStatus_ = SignerStatus.Unavailable;
        private string Publisher_;
        private string SignerNote_;
        private string Issuer_;
        private DateTime? ValidFrom_;
        private DateTime? ValidTo_;
        private int? RiskScore_;
        private string Comment_;
        private List<string> Warnings_ = new List<string>();
        private List<string> Errors_ = new List<string>();
        private int FileCount_;
        private int HighEntropyWriteCount_;
        private int EventCount_;
        private double AverageEntropy_;
        private double MaxEntropy_;
        private int CreateCount_;
        private int CloseCount_;
        private int Score_;
        /// <summary>
        /// The field initializer runs once per instance, before any object initializer, so an
        /// initializer that sets Tag overwrites this value.
        /// </summary>
        private string Tag_ = StringDecoder.GetString330();
        private bool HasUnsafeLolBinParent_;
        private string Reason_;
    }

    /// <summary>
    /// Holds Win32 and native API bindings. For imports marked SetLastError = true,
    /// Marshal.GetLastWin32Error returns the failure code right after a failed call.
    /// </summary>
    internal static class NativeMethods
    {
        // constants
        internal const uint SwpNoSize = 1u;
        /// <summary>
        /// SetWindowPos flags combine bitwise. For example, SwpNoSize | SwpNoMove | SwpNoZOrder is
        /// 1 | 2 | 4 = 7, which keeps size, position and z-order.
        /// </summary>
        internal const uint SwpNoMove = 2u;
        /// <summary>
        /// Has the same value as ProcessAccessFlags.VirtualMemoryRead (0x10), as a plain uint.
        /// </summary>
        internal const uint VmReadFlag = 16u;
        internal const uint SwpNoZOrder = 4u;
        /// <summary>
        /// Dark-mode window attribute id for DwmSetWindowAttribute; 19 is the id that older Windows
        /// 10 builds accept.
        /// </summary>
        internal const int DwmUseImmersiveDarkMode = 20;
        internal const int DwmUseImmersiveDarkModeLegacy = 19;

        [Flags]
        internal enum ProcessAccessFlags : uint
        {
            /// <summary>
            /// Access rights combine with bitwise OR. For example, QueryLimitedInformation |
            /// Terminate is 0x1001, which is enough to read the image name and end the process.
            /// </summary>
            Terminate = 0x00000001,
            SuspendResume = 0x00000800,
            QueryInformation = 0x00000400,
            QueryLimitedInformation = 0x00001000,
            VirtualMemoryRead = 0x00000010
        }

        [Flags]
        internal enum TokenAccess : uint
        {
            /// <summary>
            /// TOKEN_QUERY, the right OpenProcessToken needs before GetTokenInformation can read
            /// the token.
            /// </summary>
            Query = 0x00000008
        }

        internal enum PROCESS_INFORMATION_CLASS
        {
            /// <summary>
            /// Class id passed to GetProcessInformation; the buffer and size given must match the
            /// structure this class fills.
            /// </summary>
            ProcessProtectionLevelInfo = 7
        }

        /// <summary>
        /// Returns IntPtr.Zero on failure. A non-zero handle must be released with CloseHandle, or
        /// it stays open for the life of this process.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true)]
        internal static extern IntPtr OpenProcess(ProcessAccessFlags dwDesiredAccess, [MarshalAs(UnmanagedType.Bool)] bool bInheritHandle, int dwProcessId);

        [DllImport("kernel32.dll", SetLastError = true)]
        internal static extern bool CloseHandle(IntPtr hObject);

        /// <summary>
        /// lpdwSize is in characters and is read and written: set it to the StringBuilder capacity
        /// before the call, and on success it holds the length written, without the terminator. A
        /// dwFlags of 0 gives a Win32 path, and 1 gives a native device path.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        internal static extern bool QueryFullProcessImageName(IntPtr hProcess, int dwFlags, StringBuilder lpExeName, ref int lpdwSize);

        /// <summary>
        /// Returns an HRESULT, so 0 (S_OK) means success, not failure.
        /// </summary>
        [DllImport("shell32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        internal static extern int SetCurrentProcessExplicitAppUserModelID(string AppID);

        [DllImport("user32.dll")]
        internal static extern bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int X, int Y, int cx, int cy, uint uFlags);

        [DllImport("user32.dll")]
        internal static extern IntPtr GetForegroundWindow();

        [DllImport("user32.dll")]
        internal static extern bool GetWindowRect(IntPtr hwnd, out Rect lpRect);

        /// <summary>
        /// nMaxCount must not exceed lpClassName.Length; the return value is the number of
        /// characters copied, and 0 means failure.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        internal static extern int GetClassName(IntPtr hWnd, char[] lpClassName, int nMaxCount);

        [DllImport("kernel32.dll", SetLastError = true)]
        internal static extern bool TerminateProcess(IntPtr hProcess, uint dwExitCode);

        /// <summary>
        /// On failure this returns INVALID_HANDLE_VALUE (-1), not zero, so checking for IntPtr.Zero
        /// does not detect the error. A valid snapshot handle must be closed with CloseHandle.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true)]
        internal static extern IntPtr CreateToolhelp32Snapshot(uint dwFlags, uint th32ProcessID);

        /// <summary>
        /// CharSet.Auto resolves to the Unicode entry point on current .NET, and ProcessEntry uses
        /// the same CharSet, so ExeFile is marshalled at the matching width. ProcessEntry.Size must
        /// hold Marshal.SizeOf&lt;ProcessEntry&gt;() before the first call, or it fails.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Auto)]
        internal static extern bool Process32First(IntPtr hSnapshot, ref ProcessEntry lppe);

        [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Auto)]
        internal static extern bool Process32Next(IntPtr hSnapshot, ref ProcessEntry lppe);

        /// <summary>
        /// Returns an NTSTATUS, where 0 is success and negative values are errors. With class 0 it
        /// fills ProcessBasicInformation, and the length passed should be Marshal.SizeOf of that
        /// struct.
        /// </summary>
        [DllImport("ntdll.dll", SetLastError = true)]
        internal static extern int NtQueryInformationProcess(IntPtr ProcessHandle, int ProcessInformationClass, ref ProcessBasicInformation ProcessInformation, int ProcessInformationLength, ref int ReturnLength);

        /// <summary>
        /// Takes a drive name without a trailing backslash, such as "C:", and writes its device
        /// path, such as \Device\HarddiskVolumeN, which lets native image paths be mapped back to
        /// drive letters.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        internal static extern uint QueryDosDevice(string lpDeviceName, StringBuilder lpTargetPath, int ucchMax);

        /// <summary>
        /// The root path needs a trailing backslash, such as "C:\"; each buffer size argument is in
        /// characters and should match its StringBuilder capacity.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        internal static extern bool GetVolumeInformation(string lpRootPathName, StringBuilder lpVolumeNameBuffer, int nVolumeNameSize, out uint lpVolumeSerialNumber, out uint lpMaximumComponentLength, out uint lpFileSystemFlags, StringBuilder lpFileSystemNameBuffer, int nFileSystemNameSize);

        /// <summary>
        /// Returns an NTSTATUS and needs a handle opened with SuspendResume access. Suspensions are
        /// counted, so each NtSuspendProcess needs a matching NtResumeProcess before the threads
        /// run again.
        /// </summary>
        [DllImport("ntdll.dll")]
        internal static extern uint NtSuspendProcess(IntPtr processHandle);

        [DllImport("ntdll.dll")]
        internal static extern uint NtResumeProcess(IntPtr processHandle);

        [DllImport("advapi32.dll", SetLastError = true)]
        internal static extern bool OpenProcessToken(IntPtr ProcessHandle, TokenAccess DesiredAccess, out IntPtr TokenHandle);

        /// <summary>
        /// Returns non-zero on success even though it is declared as int. A call with length 0
        /// fails but sets ReturnLength to the buffer size needed, which lets callers size the
        /// buffer for a second call.
        /// </summary>
        [DllImport("advapi32.dll", SetLastError = true)]
        internal static extern int GetTokenInformation(IntPtr TokenHandle, int TokenInformationClass, IntPtr TokenInformation, uint TokenInformationLength, out uint ReturnLength);

        /// <summary>
        /// ProcessInformationSize must equal the size of the structure that the chosen class writes
        /// into the buffer.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true)]
        internal static extern bool GetProcessInformation(IntPtr hProcess, PROCESS_INFORMATION_CLASS ProcessInformationClass, IntPtr ProcessInformation, uint ProcessInformationSize);

        /// <summary>
        /// Returns an HRESULT. For the dark-mode attributes, attrValue is 1 or 0 and attrSize is
        /// sizeof(int), which is 4.
        /// </summary>
        [DllImport("dwmapi.dll")]
        internal static extern int DwmSetWindowAttribute(IntPtr hwnd, int attr, ref int attrValue, int attrSize);

        /// <summary>
        /// Returns the constant 2, the same value as SwpNoMove.
        /// </summary>
        internal static uint GetSwpNoMove()
        {
            return SwpNoMove;
        }

        /// <summary>
        /// Special hWndInsertAfter values for SetWindowPos: 1 places the window at the bottom of
        /// the z-order, and -1 places it above all non-topmost windows.
        /// </summary>
        internal static readonly IntPtr HwndBottom = new IntPtr(1);
        internal static readonly IntPtr HwndTopmost = new IntPtr(-1);

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        internal struct ProcessEntry
        {
            /// <summary>
            /// Mirrors PROCESSENTRY32 field for field, so the order must not change; IntPtr makes
            /// the struct larger in 64-bit processes, and Size must be set from Marshal.SizeOf.
            /// </summary>
            public uint Size;
            public uint UsageCount;
            public uint ProcessId;
            public IntPtr DefaultHeapId;
            public uint ModuleId;
            public uint ThreadCount;
            public uint ParentProcessId;
            public int PriorityClassBase;
            public uint Flags;
            /// <summary>
            /// 260 is MAX_PATH; ExeFile holds only the executable's file name, not its full path.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
            public string ExeFile;
        }

        /// <summary>
        /// Right and Bottom are exclusive, so width is Right - Left. For example, Left 100 and
        /// Right 900 give a window 800 pixels wide.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal struct Rect
        {
            internal int Left;
            internal int Top;
            internal int Right;
            internal int Bottom;
        }

        /// <summary>
        /// Filled by NtQueryInformationProcess; the field order must stay as declared, and the
        /// IntPtr fields make its size depend on whether the process is 32-bit or 64-bit.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal struct ProcessBasicInformation
        {
            public int ExitStatus;
            public IntPtr PebBaseAddress;
            public IntPtr AffinityMask;
            public int BasePriority;
            public IntPtr UniqueProcessId;
            public int InheritedFromProcessId;
        }
    }
}
