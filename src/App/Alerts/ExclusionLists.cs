namespace App.Alerts
{
    /// <summary>
    /// Case-insensitive name sets for the monitor's filters and the trust menu. Extensions carry
    /// their leading dot and process names are bare file names, as the callers look them up.
    /// </summary>
    public static class ExclusionLists
    {
        /// <summary>Files that programs rewrite all the time and that hold no user data.</summary>
        public static readonly HashSet<string> BenignExtensions = new(StringComparer.OrdinalIgnoreCase)
        {
            ".log", ".etl", ".evtx", ".pf", ".lnk", ".ini", ".db-wal", ".db-shm"
        };

        public static readonly HashSet<string> TemporaryExtensions = new(StringComparer.OrdinalIgnoreCase)
        {
            ".tmp", ".temp", ".swp", ".~tmp", ".crdownload", ".part", ".partial", ".download"
        };

        /// <summary>Extensions that encrypting malware gives the files it has locked.</summary>
        public static readonly HashSet<string> SuspiciousExtensions = new(StringComparer.OrdinalIgnoreCase)
        {
            ".locked", ".encrypted", ".enc", ".crypt", ".crypted", ".crypto", ".locky", ".wncry", ".wnry", ".cerber", ".zepto", ".ryk", ".lockbit", ".ransom"
        };

        public static readonly HashSet<string> SystemProcessNames = new(StringComparer.OrdinalIgnoreCase)
        {
            "System", "Registry", "smss.exe", "csrss.exe", "wininit.exe", "winlogon.exe", "services.exe", "lsass.exe", "svchost.exe"
        };

        /// <summary>Windows' own indexing, update and protection services.</summary>
        public static readonly HashSet<string> TrustedProcessNames = new(StringComparer.OrdinalIgnoreCase)
        {
            "MsMpEng.exe", "SearchIndexer.exe", "SearchProtocolHost.exe", "TiWorker.exe", "TrustedInstaller.exe", "MpDefenderCoreService.exe"
        };

        /// <summary>Processes that Windows cannot run without; they are never offered for trust.</summary>
        public static readonly HashSet<string> CriticalSystemProcesses = new(StringComparer.OrdinalIgnoreCase)
        {
            "system", "registry", "smss.exe", "csrss.exe", "wininit.exe", "winlogon.exe", "services.exe", "lsass.exe", "svchost.exe", "dwm.exe"
        };

        /// <summary>Script hosts and runtimes that run whatever they are given; trusting one would trust any script.</summary>
        public static readonly HashSet<string> HighRiskRuntimes = new(StringComparer.OrdinalIgnoreCase)
        {
            "cmd.exe", "powershell.exe", "pwsh.exe", "wscript.exe", "cscript.exe", "mshta.exe", "rundll32.exe", "regsvr32.exe", "wmic.exe", "python.exe", "pythonw.exe", "node.exe", "java.exe", "javaw.exe"
        };
    }

    public static class TargetExtensions
    {
        /// <summary>User documents, media and archives: a change to one counts towards ransomware behaviour.</summary>
        public static readonly HashSet<string> Critical = new(StringComparer.OrdinalIgnoreCase)
        {
            ".doc", ".docx", ".xls", ".xlsx", ".ppt", ".pptx", ".odt", ".ods", ".odp", ".pdf", ".rtf", ".txt", ".csv",
            ".jpg", ".jpeg", ".png", ".gif", ".bmp", ".psd", ".mp3", ".mp4", ".mov", ".avi",
            ".zip", ".rar", ".7z", ".sql", ".mdb", ".accdb", ".bak"
        };
    }
}
