/*
 * Decides, from a path's file name, whether a process is one of a fixed set of executables or of
 * the configured extras, and whether its parent is on the configured safe list. It also formats a
 * one-line description of the process and parent pair. Matching tries the bare file name first,
 * then the full path string.
 */
namespace App.Alerts
{
  using App.Text;
  using RansomGuard;
  using System.Collections.Frozen;
  using System.Collections.Generic;
  using System.IO;

  internal static class LolBinChecker
  {
    private static readonly FrozenSet<string> BuiltInLolBins =
      new[]
      {
        StringDecoder.GetString334(),
        StringDecoder.GetString335(),
        StringDecoder.GetString336(),
        StringDecoder.GetString337(),
        StringDecoder.GetString338(),
        StringDecoder.GetString339(),
        StringDecoder.GetString340(),
        StringDecoder.GetString341(),
        StringDecoder.GetString342(),
        StringDecoder.GetString343(),
        StringDecoder.GetString344(),
        StringDecoder.GetString345(),
        StringDecoder.GetString346(),
        StringDecoder.GetString347(),
        StringDecoder.GetString348()
      }.ToFrozenSet(StringComparer.OrdinalIgnoreCase);

    /// <summary>
    /// Returns null for a blank path, for a path ending in a separator (which gives an empty file
    /// name) and for any exception from Path.GetFileName, so callers treat all three as having no
    /// executable.
    /// </summary>
    private static string GetExecutableName(string path)
    {
      if (string.IsNullOrWhiteSpace(path))
      {
        return null;
      }
      try
      {
        string fileName = Path.GetFileName(path);
        return string.IsNullOrWhiteSpace(fileName) ? null : fileName;
      }
      catch
      {
        return null;
      }
    }

    /// <summary>
    /// Built-in names match case-insensitively. The configured extras are checked by bare file name
    /// and then by full path, using whatever comparer that set was created with, and a null extras
    /// set skips that step.
    /// </summary>
    public static bool IsLolBinProcess(string processPath, RansomGuardConfig config)
    {
      string fileName = GetExecutableName(processPath);
      if (fileName == null)
      {
        return false;
      }
      if (BuiltInLolBins.Contains(fileName))
      {
        return true;
      }
      if (config.LolBinAdditionalExecutables != null)
      {
        if (config.LolBinAdditionalExecutables.Contains(fileName) ||
            config.LolBinAdditionalExecutables.Contains(processPath ?? string.Empty))
        {
          return true;
        }
      }
      return false;
    }

    /// <summary>
    /// A null or empty safe-parent set makes every parent unsafe. Otherwise the bare file name is
    /// tried first, then the full path.
    /// </summary>
    public static bool IsSafeLolBinParent(string parentPath, RansomGuardConfig config)
    {
      string fileName = GetExecutableName(parentPath);
      if (fileName == null)
      {
        return false;
      }
      HashSet<string> safeParents = config.LolBinSafeParentExecutables;
      if (safeParents == null || safeParents.Count == 0)
      {
        return false;
      }
      if (safeParents.Contains(fileName))
      {
        return true;
      }
      if (!string.IsNullOrWhiteSpace(parentPath))
      {
        if (safeParents.Contains(parentPath))
        {
          return true;
        }
      }
      return false;
    }

    public static string BuildDetailMessage(string processName, string processPath, string parentName, string parentPath)
    {
      // Missing names become one marker and missing paths another, so the concatenated message
      // never contains null.
      processName ??= StringDecoder.GetString330();
      parentName ??= StringDecoder.GetString330();
      return processName + StringDecoder.GetString331() + (processPath ?? StringDecoder.GetString29()) + StringDecoder.GetString332() + parentName + StringDecoder.GetString331() + (parentPath ?? StringDecoder.GetString29()) + StringDecoder.GetString333();
    }
  }
}
