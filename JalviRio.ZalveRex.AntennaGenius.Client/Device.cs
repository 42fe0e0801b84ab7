using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace JalviRio.ZalveRex.AntennaGenius.Client
{
  /// <summary>
  /// A TCP connection to one Antenna Genius unit. The I/O runs on a background worker and every
  /// event is raised through ReportProgress, so it arrives on the thread that called Connect.
  /// </summary>
  public class Device
  {
    private const int ProgressState = 0;
    private const int ProgressConnected = 1;
    private const int ProgressPort = 2;
    private const int ProgressError = 3;

    public event EventHandler OnStateChanged;
    /// <summary>
    /// The sender is the exception.
    /// </summary>
    public event EventHandler OnError;
    public event EventHandler OnConnected;
    public event EventHandler OnStatusUpdated;
    /// <summary>
    /// The sender is the port whose band changed.
    /// </summary>
    public event EventHandler OnBandChanged;
    public event EventHandler OnDeviceIsSingleChannel;

    public string Address { get; set; }
    public DeviceState State { get; private set; }
    public Configuration Configuration { get; private set; }
    public Dictionary<int, Antenna> Antennas { get; private set; }
    /// <summary>
    /// 'A' is channel 1 and 'B' channel 2; the same Port objects are kept across reconnects.
    /// </summary>
    public Dictionary<char, Port> Ports { get; private set; }

    private int TcpPort { get; set; }
    private BackgroundWorker Worker { get; set; }
    private TcpClient Client { get; set; }
    private IPInformation IPInformation { get; set; }
    private Dictionary<Port, FlexConnector> Connectors { get; set; }

    public Device(string address, int port)
    {
      Address = address;
      TcpPort = port;
      Configuration = new Configuration();
      Antennas = new Dictionary<int, Antenna>();
      Ports = new Dictionary<char, Port>();
      Connectors = new Dictionary<Port, FlexConnector>();
    }

    #region Connection

    /// <summary>
    /// Connects, and keeps reconnecting every 3 seconds after a failure until Disconnect.
    /// </summary>
    public void Connect()
    {
      if (Worker != null)
        return;

      Worker = new BackgroundWorker() { WorkerReportsProgress = true, WorkerSupportsCancellation = true };
      Worker.DoWork += Worker_DoWork;
      Worker.ProgressChanged += Worker_ProgressChanged;
      Worker.RunWorkerAsync();
    }

    public void Disconnect()
    {
      if (Worker != null)
      {
        Worker.CancelAsync();
        Worker = null;
      }
      if (Client != null)
        Client.Close();

      foreach (var connector in Connectors.Values)
        connector.Disconnect();
      Connectors.Clear();

      State = DeviceState.Disconnected;
    }

    private void Worker_DoWork(object sender, DoWorkEventArgs e)
    {
      BackgroundWorker worker = sender as BackgroundWorker;
      while (!worker.CancellationPending)
      {
        try
        {
          worker.ReportProgress(ProgressState, DeviceState.Connecting);
          using (TcpClient client = new TcpClient())
          {
            // Set before connecting, so that Disconnect can close it at any point.
            Client = client;
            client.Connect(Address, TcpPort);
            StreamReader reader = new StreamReader(client.GetStream(), Encoding.UTF8);

            Send("info");
            List<string> records = new List<string>();
            for (string line = ReadLine(reader); line != "end"; line = ReadLine(reader))
              records.Add(line);
            worker.ReportProgress(ProgressConnected, records);

            // Afterwards the device pushes a port record whenever a port changes.
            while (!worker.CancellationPending)
            {
              string line = ReadLine(reader);
              if (line.StartsWith("port "))
                worker.ReportProgress(ProgressPort, line.Substring(5));
            }
          }
        }
        catch (Exception ex)
        {
          if (!worker.CancellationPending)
            worker.ReportProgress(ProgressError, ex);
        }

        for (int i = 0; i < 30 && !worker.CancellationPending; i++)
          Thread.Sleep(100);
      }
    }

    private static string ReadLine(StreamReader reader)
    {
      string line = reader.ReadLine();
      if (line == null)
        throw new IOException("The connection was closed by the device");
      return line;
    }

    private void Worker_ProgressChanged(object sender, ProgressChangedEventArgs e)
    {
      // Reports of a worker that Disconnect has stopped are dropped.
      if (sender != Worker)
        return;

      switch (e.ProgressPercentage)
      {
        case ProgressState:
          // A rebooting unit stays Rebooting until it answers again.
          if (State != DeviceState.Rebooting)
            SetState((DeviceState)e.UserState);
          break;

        case ProgressConnected:
          Apply((List<string>)e.UserState);
          SetState(DeviceState.Connected);
          if (!Configuration.Version.MultiChannel && OnDeviceIsSingleChannel != null)
            OnDeviceIsSingleChannel(this, EventArgs.Empty);
          // A handler above may have disconnected already.
          if (State == DeviceState.Connected && OnConnected != null)
            OnConnected(this, EventArgs.Empty);
          if (OnStatusUpdated != null)
            OnStatusUpdated(this, EventArgs.Empty);
          break;

        case ProgressPort:
          Band previous;
          Port port = UpdatePort((string)e.UserState, out previous);
          if (port.Band != previous && OnBandChanged != null)
            OnBandChanged(port, EventArgs.Empty);
          if (OnStatusUpdated != null)
            OnStatusUpdated(this, EventArgs.Empty);
          break;

        case ProgressError:
          if (State != DeviceState.Rebooting)
            SetState(DeviceState.Disconnected);
          if (OnError != null)
            OnError(e.UserState, EventArgs.Empty);
          break;
      }
    }

    private void SetState(DeviceState state)
    {
      State = state;
      if (OnStateChanged != null)
        OnStateChanged(this, EventArgs.Empty);
    }

    /// <summary>
    /// Writes one command line; a lost connection is reported by the worker, not here.
    /// </summary>
    private void Send(string command)
    {
      try
      {
        byte[] data = Encoding.UTF8.GetBytes(command + "\n");
        Client.GetStream().Write(data, 0, data.Length);
      }
      catch (Exception) { }
    }

    #endregion

    #region Records

    /// <summary>
    /// Reads the answer to info: hw, sw, cfg, ip, band, antenna, output and port records.
    /// </summary>
    private void Apply(List<string> records)
    {
      Func<string, IEnumerable<string>> all = name => records.Where(it => it.StartsWith(name + " ")).Select(it => it.Substring(name.Length + 1));

      Configuration configuration = Configuration.Parse(all("hw").First(), all("sw").First(), all("cfg").First());
      foreach (BandInfo band in all("band").Select(it => new BandInfo(it)))
      {
        band.Band = (Band)(1 << band.Number);
        configuration.Bands[band.Band] = band;
      }

      Antennas = all("antenna").Select(it => new Antenna(0, it)).ToDictionary(it => it.Number);
      foreach (string[] fields in all("output").Select(it => it.Split(';')))
      {
        Antenna antenna = Antennas[int.Parse(fields[0])];
        antenna.Outputs.Add(new AntennaOutput()
        {
          Parent = antenna,
          ProfileId = int.Parse(fields[1]),
          Name = fields[2].Replace("|", ";"),
          State = ParseBytes(fields[3]),
          Mask = ParseBytes(fields[4])
        });
      }

      string[] ip = all("ip").First().Split(';');
      IPInformation = new IPInformation()
      {
        Mode = (IPMode)int.Parse(ip[0]),
        IPAddress = Helper.ParseAddress(ip[1]),
        Subnet = Helper.ParseAddress(ip[2]),
        Gateway = Helper.ParseAddress(ip[3]),
        MAC = ip[4]
      };

      Configuration = configuration;
      Band previous;
      foreach (string port in all("port"))
        UpdatePort(port, out previous);
    }

    /// <summary>
    /// Four hex digits, two bytes in order.
    /// </summary>
    private static byte[] ParseBytes(string hex)
    {
      return new byte[] { Convert.ToByte(hex.Substring(0, 2), 16), Convert.ToByte(hex.Substring(2, 2), 16) };
    }

    /// <summary>
    /// Applies a port record "CHANNEL;MODE;BAND;ANTENNA;TX;INHIBIT;PROFILE" and gives the band the
    /// port had before.
    /// </summary>
    private Port UpdatePort(string record, out Band previous)
    {
      string[] fields = record.Split(';');
      int channel = int.Parse(fields[0]);
      char key = (char)('A' + channel - 1);

      Port port;
      if (!Ports.TryGetValue(key, out port))
        Ports.Add(key, port = new Port() { Channel = channel });

      Antenna antenna;
      Antennas.TryGetValue(int.Parse(fields[3]), out antenna);

      previous = port.Band;
      port.Mode = (DeviceMode)fields[1][0];
      port.Band = (Band)(1 << int.Parse(fields[2]));
      port.Antenna = antenna;
      port.TX = fields[4] == "1";
      port.Inhibited = fields[5] == "1";
      port.SelectedProfile = int.Parse(fields[6]);
      return port;
    }

    #endregion

    #region Commands

    /// <summary>
    /// Selects the antenna on channel 1 (A) or 2 (B); null selects none.
    /// </summary>
    public void SelectAntenna(int channel, Antenna antenna)
    {
      Send(string.Format("antenna {0};{1}", channel, antenna != null ? antenna.Number : 0));
    }

    public void SelectBand(Port port, Band band)
    {
      // The band number is the bit of the flag.
      Send(string.Format("band {0};{1}", port.Channel, Convert.ToString((int)band, 2).Length - 1));
    }

    /// <summary>
    /// The unit takes the new settings at its next reboot.
    /// </summary>
    public void SetConfiguration(string name, bool dhcp, string address, string subnet, string gateway)
    {
      Func<string, string> format = it => Helper.FormatAddress(Helper.ParseAddress(it));
      Send(string.Format("config {0};{1};{2};{3};{4}", name.Replace(";", "|"), dhcp ? 1 : 0, format(address), format(subnet), format(gateway)));
    }

    public IPInformation GetIPInformation()
    {
      return IPInformation;
    }

    /// <summary>
    /// The worker reconnects by itself once the unit answers again.
    /// </summary>
    public void Reboot()
    {
      Send("reboot");
      State = DeviceState.Rebooting;
    }

    /// <summary>
    /// Puts a connected unit into upgrade mode and stops the connection; Connect starts it again.
    /// </summary>
    public bool Upgrade()
    {
      if (State != DeviceState.Connected)
        return false;

      Send("upgrade");
      Disconnect();
      State = DeviceState.Upgrading;
      return true;
    }

    /// <summary>
    /// Sends a firmware image over a connection of its own; true when the unit acknowledges every
    /// byte.
    /// </summary>
    public bool UploadFirmware(byte[] firmware)
    {
      try
      {
        using (TcpClient client = new TcpClient(Address, TcpPort))
        {
          NetworkStream stream = client.GetStream();
          byte[] header = Encoding.UTF8.GetBytes("firmware " + firmware.Length + "\n");
          stream.Write(header, 0, header.Length);
          stream.Write(firmware, 0, firmware.Length);
          return new StreamReader(stream, Encoding.UTF8).ReadLine() == "ok " + firmware.Length;
        }
      }
      catch (Exception)
      {
        return false;
      }
    }

    /// <summary>
    /// Makes the port follow a FlexRadio slice (null: none), replacing the port's connector.
    /// </summary>
    public void SetFlexRadio(Port port, FlexDevice flexRadio)
    {
      FlexConnector connector;
      if (Connectors.TryGetValue(port, out connector))
      {
        // Another port may follow the same radio, so its session stays open.
        connector.Disconnect(false);
        Connectors.Remove(port);
      }

      port.FlexRadio = flexRadio;
      if (flexRadio != null)
      {
        Connectors.Add(port, connector = new FlexConnector(this, port));
        connector.Connect();
      }
    }

    #endregion
  }
}
