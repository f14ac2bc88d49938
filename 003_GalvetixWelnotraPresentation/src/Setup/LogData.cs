/*
 * Captures, at the moment it is built, one log entry together with the app version, genuine flag,
 * OS, CPU, GPU and system memory, so it can all be sent as one error record. All properties are
 * read-only and are filled only by the constructor.
 */
using System;
using UnityEngine;

namespace Galvetix.Welnotra.Presentation.Setup
{
  public class LogData
  {
    public DateTime DateCreated { get; }
    public string Version { get; }
    public bool Genuine { get; }
    public string OS { get; }
    public string CPU { get; }
    public string GPU { get; }
    public string GPUVersion { get; }
    /// <summary>
    /// Taken from SystemInfo.systemMemorySize, which is in megabytes.
    /// </summary>
    public int Ram { get; }
    public string Condition { get; }
    public string StackTrace { get; }
    public string LogType { get; }
    public string AllLogMessages { get; }

    public LogData(UnityEngine.LogType logType, string condition, string stackTrace, string allLogMessages)
    {
      // Stored in UTC, so timestamps from different machines can be compared.
      DateCreated = DateTime.UtcNow;
      Version = Application.version;
      Genuine = Application.genuine;
      OS = SystemInfo.operatingSystem;
      CPU = SystemInfo.processorType;
      GPU = SystemInfo.graphicsDeviceName;
      GPUVersion = SystemInfo.graphicsDeviceVersion;
      Ram = SystemInfo.systemMemorySize;
      Condition = condition;
      StackTrace = stackTrace;
      // Stores the enum name as text. Any value outside the five named cases becomes "Unknown".
      LogType = logType switch
      {
        UnityEngine.LogType.Assert => nameof(UnityEngine.LogType.Assert),
        UnityEngine.LogType.Error => nameof(UnityEngine.LogType.Error),
        UnityEngine.LogType.Warning => nameof(UnityEngine.LogType.Warning),
        UnityEngine.LogType.Log => nameof(UnityEngine.LogType.Log),
        UnityEngine.LogType.Exception => nameof(UnityEngine.LogType.Exception),
        _ => "Unknown"
      };
      AllLogMessages = allLogMessages;
    }
  }
}
