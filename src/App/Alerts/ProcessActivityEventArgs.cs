namespace App.Alerts
{
  using System;

  /// <summary>
  /// Event data for one process. ParentPath and CommandLine start as empty strings, while FilePath
  /// and ProcessName start as null.
  /// </summary>
  public sealed class ProcessActivityEventArgs : EventArgs
  {
    public int GetProcessId()
    {
      return processId;
    }

    public void SetProcessId(int value)
    {
      processId = value;
    }

    public string FilePath
    {
      get
      {
        return filePath;
      }
      set
      {
        filePath = value;
      }
    }

    public string GetParentPath()
    {
      return parentPath;
    }

    public void SetParentPath(string value)
    {
      parentPath = value;
    }

    public string ProcessName
    {
      get
      {
        return processName;
      }
      set
      {
        processName = value;
      }
    }

    /// <summary>
    /// Returns the command line stored by SetCommandLine.
    /// </summary>
    public string CatalogVerifier()
    {
      return commandLine;
    }

    public void SetCommandLine(string value)
    {
      commandLine = value;
    }

    public DateTime GetTimestamp()
    {
      return timestamp;
    }

    public void SetTimestamp(DateTime value)
    {
      timestamp = value;
    }

    private int processId;
    private string parentPath = string.Empty;
    private string commandLine = string.Empty;
    private string filePath;
    private string processName;
    private DateTime timestamp;
  }
}
