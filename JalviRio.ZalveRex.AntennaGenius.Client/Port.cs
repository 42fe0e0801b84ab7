/*
 * Plain data holders for a port's state. BandSource names the endpoint and channel a band comes
 * from. Port holds the channel, mode, band, chosen antenna, TX and inhibit flags, selected profile
 * and an optional Flex radio link. FlexDevice describes that radio by serial number and antenna.
 */
using System.Net;

namespace JalviRio.ZalveRex.AntennaGenius.Client
{
  public class BandSource
  {
    public IPEndPoint Endpoint { get; set; }
    public int Channel { get; set; }
  }

  public class Port
  {
    /// <summary>
    /// Antenna channel
    /// </summary>
    /// <value>The channel.</value>
    public int Channel { get; internal set; }
    public DeviceMode Mode { get; internal set; }
    public Band Band { get; internal set; }
    public Antenna Antenna { get; internal set; }
    public bool TX { get; internal set; }
    public bool Inhibited { get; internal set; }
    public int SelectedProfile { get; internal set; }
    public BandSource Source { get; internal set; }
    public FlexDevice FlexRadio { get; internal set; }

    public object Outputs { get; set; }

    public Port()
    {

    }
  }

  public class FlexDevice
  {
    public bool IsActive { get; set; }
    public string SerialNumber { get; set; }
    public string Antenna { get; set; }
    public bool Interlock { get; set; }
    public int SliceIndex { get; set; }
    internal Band Band { get; set; }

    public FlexDevice()
    {

    }

    /// <summary>
    /// This constructor starts Band at NotSet, while the public constructor leaves it at the enum's
    /// default value.
    /// </summary>
    internal FlexDevice(string serialNumber, string antenna, bool interlock = false)
    {
      SerialNumber = serialNumber;
      Antenna = antenna;
      Interlock = interlock;
      Band = Band.NotSet;
    }
  }
}
