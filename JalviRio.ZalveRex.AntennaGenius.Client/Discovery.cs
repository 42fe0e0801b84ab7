using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace JalviRio.ZalveRex.AntennaGenius.Client
{
  /// <summary>
  /// Discover devices (antenna genius CM1s) on the LAN by broadcasting on all adaptors
  /// </summary>
  public class Discovery
  {
    /// <summary>
    /// Device discovered event handler
    /// </summary>
    /// <param name="device">Antenna Genius discovered</param>
    public delegate void DeviceDiscoveredEventHandler(DeviceInfo device);

    /// <summary>
    /// Device discovered event
    /// </summary>
    public static event DeviceDiscoveredEventHandler DeviceDiscovered;

    /// <summary>
    /// Device removed event
    /// </summary>
    public static event DeviceDiscoveredEventHandler DeviceRemoved;

    private static List<DeviceInfo> _devices = new List<DeviceInfo>();
    /// <summary>
    /// List of discovered Antenna Geniuses
    /// </summary>
    public static List<DeviceInfo> Devices
    {
      get { return _devices; }
    }

    /// <summary>
    /// Background worker used for discovery.
    /// </summary>
    private static BackgroundWorker Worker { get; set; }

    /// <summary>
    /// Start device discovery.  Messages are sent to all PC LAN adaptors about every second.
    /// </summary>
    public static void StartDiscovery()
    {
      // A second start while a worker exists does nothing.
      if (Worker != null)
        return;

      Worker = new BackgroundWorker() { WorkerReportsProgress = true, WorkerSupportsCancellation = true };
      Worker.DoWork += Worker_DoWork;
      Worker.ProgressChanged += Worker_ProgressChanged;

      System.Console.WriteLine("Starting discovery");
      Worker.RunWorkerAsync();
    }

    private static void Worker_DoWork(object sender, DoWorkEventArgs e)
    {
      // The list is replaced on each start, so a caller holding the Devices reference from before
      // keeps the old list.
      _devices = new List<DeviceInfo>();
      BackgroundWorker worker = sender as BackgroundWorker;
      while (!worker.CancellationPending)
      {
        foreach (System.Net.NetworkInformation.NetworkInterface ni in System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces())
        {
          if (ni.OperationalStatus == System.Net.NetworkInformation.OperationalStatus.Up && ni.NetworkInterfaceType != System.Net.NetworkInformation.NetworkInterfaceType.Loopback)
          {
            foreach (System.Net.NetworkInformation.UnicastIPAddressInformation addr in ni.GetIPProperties().UnicastAddresses)
            {
              if (addr.Address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
              {
                try
                {
                  using (System.Net.Sockets.UdpClient client = new System.Net.Sockets.UdpClient())
                  {
                    client.Client.SetSocketOption(System.Net.Sockets.SocketOptionLevel.Socket, System.Net.Sockets.SocketOptionName.Broadcast, true);
                    client.Client.SetSocketOption(System.Net.Sockets.SocketOptionLevel.Socket, System.Net.Sockets.SocketOptionName.DontRoute, true);
                    client.Client.Bind(new System.Net.IPEndPoint(addr.Address, 0));
                    client.Client.ReceiveTimeout = 2000;
                    client.Send(System.Text.Encoding.UTF8.GetBytes("|I"), 2, new System.Net.IPEndPoint(System.Net.IPAddress.Broadcast, 9007));

                    System.Net.IPEndPoint ep = new System.Net.IPEndPoint(System.Net.IPAddress.Any, 0);
                    byte[] buffer = null;
                    // Receive blocks up to the 2000 ms timeout; the timeout throws, which ends
                    // this adapter's listen and is swallowed by the catch below, so each adapter
                    // costs about two seconds per pass.
                    while ((buffer = client.Receive(ref ep)) != null)
                    {
                      System.Console.WriteLine(ep.ToString());
                      // Progress 0 carries a reply to the UI thread, where the list is matched and
                      // updated.
                      worker.ReportProgress(0, new DeviceInfo(buffer, ep));
                    }
                  }
                }
                catch { }

                // Remove any devices whose discovery has expired
                List<DeviceInfo> discoveryExpired;
                lock (_devices)
                  discoveryExpired = _devices.Where(it => it.DiscoverExpired).ToList();
                foreach (DeviceInfo device in discoveryExpired)
                {
                  // Progress 100 carries a removal; the device is taken out of the list on the UI
                  // thread, like every other change to it.
                  worker.ReportProgress(100, device);
                }
              }
            }
          }
        }
      }
    }

    private static void Worker_ProgressChanged(object sender, ProgressChangedEventArgs e)
    {
      // Reports that arrive after StopDiscovery are dropped, since Worker is null by then.
      if (Worker != null && !Worker.CancellationPending)
      {
        DeviceInfo info = e.UserState as DeviceInfo;
        switch (e.ProgressPercentage)
        {
          case 0:
            // A unit is identified by group, number and sender address, so the same unit answering
            // on two adapters with one address is counted once.
            DeviceInfo device = _devices.FirstOrDefault(it => it.Group == info.Group && it.Number == info.Number && it.EndPoint.Address.Equals(info.EndPoint.Address));
            if (device == null)
            {
              lock (_devices)
                _devices.Add(info);

              if (Discovery.DeviceDiscovered != null)
                Discovery.DeviceDiscovered.Invoke(info);
            }
            else
              device.Update(info);
            break;

          case 100:
            // The worker reports an expired device again until it is removed here.
            bool removed;
            lock (_devices)
              removed = _devices.Remove(info);
            if (removed && DeviceRemoved != null)
              DeviceRemoved.Invoke(info);
            break;
        }
      }
    }

    /// <summary>
    /// Stop receiving discovery messages
    /// </summary>
    public static void StopDiscovery()
    {
      if (Worker != null)
      {
        System.Console.WriteLine("Stopping discovery");
        Worker.CancelAsync();
        // Clearing Worker lets StartDiscovery create a fresh worker; the old loop stops only after
        // its current pass finishes.
        Worker = null;
      }
    }
  }
}
