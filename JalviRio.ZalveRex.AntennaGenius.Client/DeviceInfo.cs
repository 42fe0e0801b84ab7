using System;
using System.Text;
using System.Text.RegularExpressions;
using System.Net;

namespace JalviRio.ZalveRex.AntennaGenius.Client
{
  public class DeviceInfo
  {
    /// <summary>
    /// Output group number
    /// </summary>
    /// <value>The group.</value>
    public int Group { get; set; }

    /// <summary>
    /// Device number (actually the Group can be used individually)
    /// </summary>
    /// <value>The number.</value>
    public int Number { get; set; }

    /// <summary>
    /// Number of Bands
    /// </summary>
    /// <value>The channels.</value>
    public int Channels { get; set; }

    /// <summary>
    /// Device name
    /// </summary>
    /// <value>The name.</value>
    public string Name { get; set; }

    /// <summary>
    /// Unique device identifier
    /// </summary>
    /// <value>The endpoint.</value>
    public IPEndPoint EndPoint { get; set; }

    /// <summary>
    /// Complete device name including all information
    /// </summary>
    /// <value>The name.</value>
    public string NameFull { get { return string.Format("{0}-{1}: {2} [8x{3}]", Group, Number, Name, Channels); } }

    /// <summary>
    /// Last time we discovered the device.
    /// </summary>
    /// <value>The last discover.</value>
    private DateTime Discovered { get; set; }

    /// <summary>
    /// Check if last discover expired. If it has not been updated for 10 seconds, we will timeout the device.
    /// </summary>
    /// <value><c>true</c> if discover expired; otherwise, <c>false</c>.</value>
    internal bool DiscoverExpired { get { return (DateTime.Now - Discovered).TotalSeconds > 10; } }

    internal DeviceInfo(byte[] data, IPEndPoint client)
    {
      // Discovery payload is decoded as UTF-8 text; bytes that are not valid UTF-8 become
      // replacement characters rather than throwing.
      string str = System.Text.Encoding.UTF8.GetString(data);

      // Found out that some devices don't send back the group number as part of the discovery response, so fill in defaults.
      var match = Regex.Match(str, @"^(\d+)\|(\d)\|(.)\|(.*)?$");

      // Full form is "group|number|channels|name". Number and channels are one character each, so
      // "3|2|4|Shack" gives group 3, number 2, channels 4.
      if (match.Success)
      {
        Group = int.Parse(match.Groups[1].Value);
        Number = int.Parse(match.Groups[2].Value);
        // The third capture is any single character, so a non-digit there makes int.Parse throw.
        Channels = int.Parse(match.Groups[3].Value);
        Name = match.Groups[4].Value.TrimEnd();
      }
      else
      {
        // Short form has no separators: the first character is the number and the rest is the
        // name. A non-digit first character or an empty payload throws here.
        Group = 1;
        Number = int.Parse(str.Substring(0, 1));
        Channels = 2;
        Name = str.Substring(1).TrimEnd();
      }

      EndPoint = client;
      Discovered = DateTime.Now;
    }

    /// <summary>
    /// Refreshes the entry from a newer discovery response and restarts the 10 second expiry.
    /// Channels is not copied.
    /// </summary>
    internal void Update(DeviceInfo info)
    {
      Group = info.Group;
      Number = info.Number;
      Name = info.Name;
      EndPoint = info.EndPoint;
      Discovered = DateTime.Now;
    }

    /// <summary>
    /// Create a device connection.
    /// </summary>
    /// <returns>The device.</returns>
    public Device Create()
    {
      // Requires EndPoint to be set; a null EndPoint throws here and in ToString.
      return new Device(EndPoint.Address.ToString(), EndPoint.Port);
    }

    public override string ToString()
    {
      return string.Format("{0}-{1}: {2} [{3}:{4}]", Group, Number, Name, EndPoint.Address.ToString(), EndPoint.Port);
    }
  }
}
