// Stand-in for a FlexRadio transceiver (a device, not rebuilt here). Every second it sends a
// discovery packet to 127.0.0.1:4992, and on its TCP port it reports the status of its slices: one
// status line per slice when a client subscribes, and the lines again whenever a slice changes.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Stubs.Devices
{
  public class FlexRadio : IDisposable
  {
    private const string Handle = "1A2B3C4D";
    private readonly SortedDictionary<int, double> slices = new SortedDictionary<int, double>();
    private readonly List<TcpClient> clients = new List<TcpClient>();
    private readonly TcpListener listener;
    private readonly UdpClient udp = new UdpClient();
    private readonly Timer announce;
    private int active;

    public string Serial { get; private set; }

    public FlexRadio(string serial, int port = 4992)
    {
      Serial = serial;
      listener = new TcpListener(IPAddress.Loopback, port);
      listener.Start();
      Connections.Accept(listener, Serve);
      announce = new Timer(Announce, null, 0, 1000);
    }

    public void Dispose()
    {
      announce.Dispose();
      udp.Close();
      listener.Stop();
      lock (slices)
        foreach (TcpClient client in clients)
          client.Close();
    }

    /// <summary>
    /// Tunes slice index to a frequency in MHz, adding the slice if it is new; it becomes the
    /// active slice. Slice 0 is the transmitting one.
    /// </summary>
    public void Tune(int index, double mhz)
    {
      lock (slices)
      {
        slices[index] = mhz;
        active = index;
        Send(clients, slices.Keys.Select(Status).ToArray());
      }
    }

    public void Remove(int index)
    {
      lock (slices)
      {
        slices.Remove(index);
        Send(clients, string.Format("S{0}|slice {1} in_use=0", Handle, index));
      }
    }

    private string Status(int index)
    {
      return string.Format(CultureInfo.InvariantCulture, "S{0}|slice {1} in_use=1 active={2} tx={3} rxant=ANT1 txant=ANT1 RF_frequency={4:F6} mode=USB",
        Handle, index, index == active ? 1 : 0, index == 0 ? 1 : 0, slices[index]);
    }

    private void Announce(object state)
    {
      string inUse;
      lock (slices)
        inUse = clients.Any() ? "127.0.0.1" : "";
      string text = string.Format("model=FLEX-6600 serial={0} nickname=Shack callsign=N0CALL ip=127.0.0.1 port={1} version=3.2.31.1 inuse_ip={2}",
        Serial, ((IPEndPoint)listener.LocalEndpoint).Port, inUse);
      // The 28 bytes of the packet header carry nothing the clients read.
      byte[] packet = new byte[28].Concat(Encoding.UTF8.GetBytes(text)).ToArray();
      try
      {
        udp.Send(packet, packet.Length, new IPEndPoint(IPAddress.Loopback, 4992));
      }
      catch (Exception) { } // closed
    }

    private void Serve(TcpClient client)
    {
      using (client)
      {
        TcpClient[] self = new TcpClient[] { client };
        lock (slices)
        {
          clients.Add(client);
          Send(self, "V1.4.0.0", "H" + Handle);
        }
        try
        {
          System.IO.StreamReader reader = new System.IO.StreamReader(client.GetStream(), Encoding.UTF8);
          for (string line = reader.ReadLine(); line != null; line = reader.ReadLine())
          {
            if (line.EndsWith("sub slice all"))
              lock (slices)
                Send(self, slices.Keys.Select(Status).ToArray());
          }
        }
        catch (Exception) { } // connection closed
        lock (slices)
          clients.Remove(client);
      }
    }

    private static void Send(IEnumerable<TcpClient> to, params string[] lines)
    {
      Connections.Write(to, lines);
    }
  }
}
