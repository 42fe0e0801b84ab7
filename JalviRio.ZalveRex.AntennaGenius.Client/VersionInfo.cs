using System;

namespace JalviRio.ZalveRex.AntennaGenius.Client
{
  public class VersionInfo
  {
    public Version Bootloader { get; internal set; }
    public Version Hardware { get; internal set; }
    public DateTime Uptime { get; internal set; }
    public Version Firmware { get; internal set; }
    public string Developer { get; internal set; }
    public string VersionName { get; internal set; }
    public string BuildTime { get; internal set; }
    public DateTime? Initialized { get; internal set; }
    public string SerialNumber { get; internal set; }

    /// <summary>
    /// Use this function to detect if device keeps track of outputs per band.
    /// </summary>
    /// <value><c>true</c> if this instance is multi channel; otherwise, <c>false</c>.</value>
    public bool MultiChannel { get { return Hardware != null ? Hardware.Major != 3 : false; } }

    /// <summary>
    /// Use this function to detect if device keeps track of outputs per flex device.
    /// </summary>
    /// <value><c>true</c> if this instance supports OM; otherwise, <c>false</c>.</value>
    public bool SupportsOM { get { return Hardware != null ? Hardware.Major > 1 : false; } }
  }
}
