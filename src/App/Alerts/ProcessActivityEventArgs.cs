/*
 * Carries one process event's details for a handler: process id, name and path, a file path, an
 * operation and a timestamp. Each value is held in a private field and reached through a property
 * or a getter and setter pair.
 */
namespace App.Alerts
{
  using System;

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

    public string GetFilePath()
    {
      return filePath;
    }

    public void SetFilePath(string value)
    {
      filePath = value;
    }

    public string ProcessPath
    {
      get
      {
        return processPath;
      }
      set
      {
        processPath = value;
      }
    }

    /// <summary>
    /// Returns the operation stored by SetOperation.
    /// </summary>
    public string GetOperation()
    {
      return operation;
    }

    public void SetOperation(string value)
    {
      operation = value;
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
    /// <summary>
    /// File path and operation start as empty strings, while name and path start null, the id at 0
    /// and the timestamp at DateTime.MinValue, so readers must handle null for the two properties.
    /// </summary>
    private string filePath = string.Empty;
    private string operation = string.Empty;
    private string processName;
    private string processPath;
    private DateTime timestamp;
  }
}
