using System.Net;
using System.Text.RegularExpressions;

namespace JalviRio.ZalveRex.AntennaGenius.Client
{
  public static class Helper
  {
    /// <summary>
    /// Parse an IP address, taking care of leading 0's
    /// </summary>
    /// <param name="address">IP address string</param>
    /// <returns>IPAddress object</returns>
    public static IPAddress ParseAddress(string address)
    {
      return IPAddress.Parse(Regex.Replace(address, @"0*([0-9]+)", "${1}"));
    }

    /// <summary>
    /// Format an IP address with leading 0's
    /// </summary>
    /// <param name="address">IPAddress object</param>
    /// <returns>Nicely formatted IP address as a string</returns>
    public static string FormatAddress(IPAddress address)
    {
      return string.Format("{0:D3}.{1:D3}.{2:D3}.{3:D3}", address.GetAddressBytes()[0], address.GetAddressBytes()[1], address.GetAddressBytes()[2], address.GetAddressBytes()[3]);
    }
  }

  public enum StackMode
  {
    Disabled = 0,
    Slave = 1,
    Automatic = 2,
    Manual = 3
  }

  /// <summary>
  /// Device states.
  /// </summary>
  public enum DeviceState
  {
    /// <summary>
    /// Disconnected - start TCP connection
    /// </summary>
    Disconnected = 0,

    /// <summary>
    /// Connecting - TCP connection attempted
    /// </summary>
    Connecting = 1,

    /// <summary>
    /// Connected - TCP connection open
    /// </summary>
    Connected = 2,

    /// <summary>
    /// Reconnecting - happens when we're waiting for devices to reconnect after a firmware upgrade
    /// </summary>
    Reconnecting = 3,

    /// <summary>
    /// Set when a reboot command is sent, disconnects if we don't get a response from the device
    /// </summary>
    Rebooting = 4,

    Upgrading = 5
  }

  /// <summary>
  /// Device modes (previously called models).
  /// </summary>
  public enum DeviceMode
  {
    /// <summary>
    /// Values are character codes, so the mode matches the digit character '0' to '3', not the
    /// numbers 0 to 3.
    /// </summary>
    LAN = '0',

    BCD = '1',

    PTP = '2',

    GSD = '3',

    S15_To_Set = '4',
  }

  /// <summary>
  /// IP address modes.
  /// </summary>
  public enum IPMode
  {
    /// <summary>
    /// Static IP address
    /// </summary>
    Static = 1,

    /// <summary>
    /// Dynamic (IP4 Link-Local) - DHCP
    /// </summary>
    DHCP = 2,

    /// <summary>
    /// If static address fails, then DHCP
    /// </summary>
    Failover = 3
  }

  /// <summary>
  /// Bands in use.
  /// </summary>
  [System.Flags]
  public enum Band
  {
    /// <summary>
    /// NotSet, with no bits, differs from Band_None, which is its own bit and can be combined with
    /// other flags.
    /// </summary>
    NotSet = 0x00000000,
    Band_None = 0x00000001,
    Band_160m = 0x00000002,
    Band_80m = 0x00000004,
    /// <summary>
    /// Flag bits are not in band order: 60m uses 0x800, above 6m, so sorting by value does not sort
    /// by wavelength.
    /// </summary>
    Band_60m = 0x00000800,
    Band_40m = 0x00000008,
    Band_30m = 0x00000010,
    Band_20m = 0x00000020,
    Band_17m = 0x00000040,
    Band_15m = 0x00000080,
    Band_12m = 0x00000100,
    Band_10m = 0x00000200,
    Band_6m = 0x00000400,
    Band_C1 = 0x00001000,
    Band_C2 = 0x00002000,
    Band_C3 = 0x00004000,
    Band_C4 = 0x00008000,
  }
}
