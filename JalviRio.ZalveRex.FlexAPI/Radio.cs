/*
 * Models one radio, built from a discovery announcement and refreshed by later ones through
 * Update. Connect starts a background worker that keeps a TCP connection to the announced address
 * and port. The worker reads newline-terminated lines and reconnects three seconds after any drop.
 * Status, message and result lines are wrapped in Response objects and passed through
 * ReportProgress to Worker_ProgressChanged. That handler maintains the Slices dictionary keyed by
 * slice index and raises the slice and data events. The frequency properties query that
 * dictionary, and Disconnect cancels the worker and closes the client.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.ComponentModel;
using System.IO;
using System.Net.Sockets;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading;

namespace JalviRio.ZalveRex.FlexAPI
{
  public class Radio
  {
    public event EventHandler DataChanged;
    public event PropertyChangedEventHandler PropertyChanged;
    public delegate void SliceEventHandler(Slice slice);
    public event SliceEventHandler SliceAdded;
    public event SliceEventHandler SliceRemoved;
    #region Properties

    public string Model { get; private set; }
    public string Nickname { get; private set; }
    public string Callsign { get; private set; }
    public string SerialNumber { get; private set; }
    public string InUseIP { get; private set; }
    public IPAddress IPAddress { get; private set; }
    public int Port { get; private set; }
    private DateTime Discovered { get; set; }
    /// <summary>
    /// Measured from the Discovered time set by the constructor and by Update; Discovery polls this
    /// to drop radios that stop announcing.
    /// </summary>
    internal bool DiscoverExpired { get { return (DateTime.Now - Discovered).TotalSeconds > 10; } }
    public Version FirmwareVersion { get; private set; }
    public Version ProtocolVersion { get; private set; }

    private BackgroundWorker Worker { get; set; }
    private TcpClient Client { get; set; }
    /// <summary>
    /// True from Connect until Disconnect, even while the TCP link is down and the worker is
    /// waiting to reconnect.
    /// </summary>
    public bool Connected { get { return Worker != null; } }
    public Dictionary<int, Slice> Slices { get; set; }
    /// <summary>
    /// Both return the first matching slice in dictionary enumeration order, or null when none
    /// matches.
    /// </summary>
    public Slice ActiveSlice { get { return Slices.Select(it => it.Value).Where(it => it.Active).FirstOrDefault(); } }
    public Slice TXSlice { get { return Slices.Select(it => it.Value).Where(it => it.TX).FirstOrDefault(); } }
    public decimal? ANT1Frequency { get { return GetFrequency("ANT1"); } }
    public decimal? ANT2Frequency { get { return GetFrequency("ANT2"); } }
    public decimal? XVTRFrequency { get { return GetFrequency("XVTR"); } }
    public decimal? RX_AFrequency { get { return GetFrequency("RX_A"); } }
    public decimal? RX_BFrequency { get { return GetFrequency("RX_B"); } }

    #endregion

    #region Constructors

    internal Radio(byte[] vita)
    {
      // The text after the first 28 bytes is decoded as UTF-8 and split on spaces. Each token
      // splits at its first '=' only, so "nickname=a=b" gives "a=b". Tokens without '=' and
      // unknown keys are ignored.
      string[] parts = Encoding.UTF8.GetString(vita.Skip(28).ToArray()).Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).ToArray();
      foreach(var part in parts)
      {
        var data = part.Split(new char[] { '=' }, 2);
        if (data.Length == 2)
        {
          switch(data[0])
          {
            case "model":
              Model = data[1];
              break;
            case "nickname":
              Nickname = data[1];
              break;
            case "callsign":
              Callsign = data[1];
              break;
            case "serial":
              SerialNumber = data[1];
              break;
            case "ip":
              // Parse failures here, and in the port and version cases, throw out of the
              // constructor, so no Radio is made from that packet.
              IPAddress = IPAddress.Parse(data[1]);
              break;
            case "port":
              Port = int.Parse(data[1]);
              break;
            case "version":
              FirmwareVersion = Version.Parse(data[1]);
              break;
            case "inuse_ip":
              InUseIP = data[1];
              break;
          }
        }
      }

      // A missing port leaves Port at 0, so this covers all four required keys.
      if (SerialNumber == null || Model == null || IPAddress == null || Port == 0) throw new Exception("Not valid FlexRadio");
      Discovered = DateTime.Now;
      Slices = new Dictionary<int, Slice>();
    }

    /// <summary>
    /// The serial number is not copied because it is the key Discovery matched on. Only an InUseIP
    /// change raises PropertyChanged, and every call renews the expiry time.
    /// </summary>
    internal void Update(Radio radio)
    {
      Model = radio.Model;
      Nickname = radio.Nickname;
      Callsign = radio.Callsign;
      IPAddress = radio.IPAddress;
      Port = radio.Port;
      FirmwareVersion = radio.FirmwareVersion;
      if (InUseIP != radio.InUseIP)
      {
        InUseIP = radio.InUseIP;
        if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs("InUseIP"));
      }
      Discovered = DateTime.Now;
    }

    #endregion

    #region Methods

    public override string ToString()
    {
      return string.Format("{0} ({1}) {2} ({3})", Model, SerialNumber, Nickname, Callsign);
    }

    /// <summary>
    /// A transmitting slice whose TX antenna matches wins outright. Otherwise, slices receiving on
    /// the antenna rank above those only transmitting on it, then active above inactive. Example
    /// with no TX slice: slice 0 has rxant=ANT1, is inactive and at 14.0; slice 1 has txant=ANT1,
    /// is active and at 7.0. GetFrequency("ANT1") returns 14.0. The result is null when no slice
    /// uses the antenna.
    /// </summary>
    public decimal? GetFrequency(string antenna)
    {
      decimal? freq;
      //First look for transmitting frequencies
      freq = Slices.Select(it => it.Value).Where(it => it.TXAntenna == antenna && it.TX)
        .Select(it => (decimal?)it.Frequency).FirstOrDefault();
      if (freq != null) return freq;

      return Slices.Select(it => it.Value).Where(it => it.TXAntenna == antenna || it.RXAntenna == antenna)
        .OrderByDescending(it => it.RXAntenna == antenna).ThenByDescending(it => it.Active)
        .Select(it => (decimal?)it.Frequency).FirstOrDefault();
    }

    /// <summary>
    /// Connects to FlexRadio; true once the worker runs
    /// </summary>
    public bool Connect()
    {
      // Connected is true once Worker is assigned, so the result does not tell whether the TCP
      // connect succeeds.
      if (Worker != null) return true;
      Worker = new BackgroundWorker { WorkerReportsProgress = true, WorkerSupportsCancellation = true };
      Worker.DoWork += Worker_DoWork;
      Worker.ProgressChanged += Worker_ProgressChanged;
      Worker.RunWorkerAsync();
      return Connected;
    }

    private void Worker_DoWork(object sender, DoWorkEventArgs e)
    {
      BackgroundWorker worker = sender as BackgroundWorker;
      while (!worker.CancellationPending)
      {
        // Each attempt gets a fresh TcpClient, kept in Client so that Disconnect can close it from
        // another thread.
        TcpClient client = Client = new TcpClient();
        try
        {
          client.Connect(new IPEndPoint(IPAddress, Port));
          if (client.Connected)
          {
            var stream = client.GetStream();
            while (!worker.CancellationPending)
            {
              if (!client.Connected) throw new Exception("Not connected");
              try
              {
                List<byte> data = new List<byte>();
                int b;
                // Reads one line up to the newline byte. The end of the stream means the radio
                // closed the link, which ends this connection so that it is made again.
                while ((b = stream.ReadByte()) != 10)
                  data.Add(b >= 0 ? (byte)b : throw new IOException("Connection closed by the radio"));
                string line = Encoding.UTF8.GetString(data.ToArray());
                Console.WriteLine(line);
                // An empty line makes line[0] throw, and the inner catch skips it; unlisted first
                // characters are ignored.
                switch (line[0])
                {
                  case 'V':
                    ProtocolVersion = new Version(line.Substring(1));
                    break;
                  case 'H':
                    // Answers the H line by requesting slice subscriptions on the same socket.
                    client.Client.Send(Encoding.UTF8.GetBytes("C1|sub slice all\n\r"));
                    break;
                  case 'M':
                  case 'R':
                  case 'S':
                    // Response throws on lines that lack its handle-and-'|' form, and the inner
                    // catch drops such a line. Everything else reaches the handler with code 0.
                    worker.ReportProgress(0, new Response(line));
                    break;
                  case 'T':
                    break;
                  case 'U':
                    break;
                }
              }
              catch (Exception ex) when (!(ex is IOException)) { }
            }
          }
        }
        catch { }
        finally
        {
          // Each cleanup step is wrapped separately, so a failing Disconnect still lets Close and
          // the reset report run.
          try { client.Client.Disconnect(true); }
          catch { }
          try { client.Close(); }
          catch { }

          // Slice state is thrown away on every disconnect (progress 100, on the thread that
          // handles the status lines), so a reconnect rebuilds it from fresh status lines.
          if(worker != null)
          {
            worker.ReportProgress(100);
            // The pause sets the retry interval; after it the outer loop exits if cancellation was
            // requested, or connects again.
            Thread.Sleep(3000);
          }
        }
      }
    }

    private void Worker_ProgressChanged(object sender, ProgressChangedEventArgs e)
    {
      Response response = e.UserState as Response;
      // Reports of a worker that Disconnect has stopped are dropped, even after a new Connect.
      if (sender != Worker || Worker.CancellationPending) return;
      switch(e.ProgressPercentage)
      {
        case 0:
          switch(response.Type)
          {
            case ResponseType.Status:
              switch (response.Group)
              {
                case ResponseGroup.Slice:
                  Slice slice;
                  // A new index is created from the status line. A slice whose status says not in
                  // use is removed. SliceAdded fires only for a new in-use slice and SliceRemoved
                  // only for a known slice leaving use. A new index arriving with in_use=0 is
                  // added and removed with no event.
                  bool known = Slices.ContainsKey(response.Index);
                  if (known)
                    slice = Slices[response.Index].SetData(response);
                  else
                    Slices.Add(response.Index, slice = new Slice(response.Index, response));
                  if (!slice.InUse)
                  {
                    Slices.Remove(response.Index);
                    if (known && SliceRemoved != null) SliceRemoved(slice);
                  }
                  else if (!known && SliceAdded != null) SliceAdded(slice);
                  // Fires on every slice status line, with the Response as sender.
                  if (DataChanged != null) DataChanged(response, new EventArgs());
                  break;
              }
              break;
          }
          break;
        case 100:
          // Slices are replaced wholesale without raising SliceRemoved for them.
          Slices = new Dictionary<int, Slice>();
          break;
      }
    }

    public void Disconnect()
    {
      if(Worker != null)
      {
        Worker.CancelAsync();
        Worker = null;
        // Closing the connection ends a read that waits for the next line.
        if (Client != null) Client.Close();
        // Cleared on the caller's thread at once, again without SliceRemoved events.
        Slices = new Dictionary<int, Slice>();
      }
    }

    #endregion
  }
}
