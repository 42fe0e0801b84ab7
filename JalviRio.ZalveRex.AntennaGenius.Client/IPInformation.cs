/*
 * Holds one IP setup: its mode, address, subnet mask, gateway and MAC text, all freely settable
 * without checks.
 */
using System.Net;

namespace JalviRio.ZalveRex.AntennaGenius.Client
{
  public class IPInformation
  {
    public IPMode Mode { get; set; }
    public IPAddress IPAddress { get; set; }
    public IPAddress Subnet { get; set; }
    public IPAddress Gateway { get; set; }
    public string MAC { get; set; }

    public IPInformation()
    {
    }
  }
}
