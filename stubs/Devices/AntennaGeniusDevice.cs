// Stand-in for an Antenna Genius antenna switch (a device, not rebuilt here). It answers discovery
// on UDP and speaks the TCP protocol of DESIGN.md on the same port; its state is the protocol's own
// records (hw, sw, cfg, ip, band, antenna, output, port), read from device.txt.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Stubs.Devices
{
  public class AntennaGeniusDevice : IDisposable
  {
    private readonly List<string> records;
    private readonly List<TcpClient> clients = new List<TcpClient>();
    private readonly TcpListener listener;
    private readonly UdpClient udp;
    private bool upgrading;
    private DateTime restartedAt;

    /// <summary>
    /// The config command's values, taken at the next reboot.
    /// </summary>
    public string PendingConfig { get; private set; }

    public AntennaGeniusDevice(IEnumerable<string> state, int port = 9007)
    {
      records = state.Where(it => it.Trim() != "").ToList();
      udp = new UdpClient(port);
      listener = new TcpListener(IPAddress.Any, port);
      listener.Start();
      new Thread(Answer) { IsBackground = true }.Start();
      Connections.Accept(listener, Serve);
    }

    public void Dispose()
    {
      udp.Close();
      listener.Stop();
      lock (records)
        foreach (TcpClient client in clients.ToList())
          client.Close();
    }

    /// <summary>
    /// Replaces a port record ("CHANNEL;MODE;BAND;ANTENNA;TX;INHIBIT;PROFILE"), as the front panel
    /// would, and tells every client.
    /// </summary>
    public void SetPort(string port)
    {
      string[] fields = port.Split(';');
      lock (records)
        Broadcast(Update("port " + fields[0] + ";", it => fields.CopyTo(it, 0)));
    }

    private void Answer()
    {
      try
      {
        while (true)
        {
          IPEndPoint from = new IPEndPoint(IPAddress.Any, 0);
          if (Encoding.UTF8.GetString(udp.Receive(ref from)) != "|I")
            continue;
          string[] cfg;
          int channels;
          lock (records)
          {
            cfg = Fields("cfg ");
            channels = records.Count(it => it.StartsWith("port "));
          }
          byte[] answer = Encoding.UTF8.GetBytes(string.Format("{0}|{1}|{2}|{3}", cfg[1], cfg[0], channels, cfg[2].Replace("|", ";")));
          udp.Send(answer, answer.Length, from);
        }
      }
      catch (Exception) { } // closed
    }

    private void Serve(TcpClient client)
    {
      using (client)
      {
        lock (records)
        {
          // For a moment after a reboot the unit does not answer yet.
          if ((DateTime.Now - restartedAt).TotalSeconds < 1)
            return;
          clients.Add(client);
        }
        try
        {
          NetworkStream stream = client.GetStream();
          for (string line = ReadLine(stream); line != null; line = ReadLine(stream))
            Execute(client, stream, line.Trim());
        }
        catch (Exception) { } // connection closed
        lock (records)
          clients.Remove(client);
      }
    }

    private void Execute(TcpClient client, NetworkStream stream, string line)
    {
      string[] words = line.Split(new char[] { ' ' }, 2);
      string[] args = words.Length > 1 ? words[1].Split(';') : new string[0];
      lock (records)
      {
        switch (words[0])
        {
          case "info":
            Write(client, records.Concat(new string[] { "end" }).ToArray());
            break;
          case "antenna":
            Broadcast(Update("port " + args[0] + ";", it => it[3] = args[1]));
            break;
          case "band":
            Broadcast(Update("port " + args[0] + ";", it => it[2] = args[1]));
            break;
          case "config":
            PendingConfig = words[1];
            Write(client, "ok");
            break;
          case "reboot":
            Restart();
            break;
          case "upgrade":
            Write(client, "ok");
            upgrading = true;
            client.Close();
            break;
          case "firmware":
            int length = int.Parse(args[0]);
            for (int read = 0; read < length; read++)
              if (stream.ReadByte() < 0)
                throw new IOException("Firmware cut short");
            if (!upgrading)
            {
              Write(client, "error not in upgrade mode");
              break;
            }
            Write(client, "ok " + length);
            upgrading = false;
            Restart();
            break;
          default:
            Write(client, "error unknown command");
            break;
        }
      }
    }

    /// <summary>
    /// Closes every connection and takes the pending configuration.
    /// </summary>
    private void Restart()
    {
      restartedAt = DateTime.Now;
      foreach (TcpClient client in clients)
        client.Close();
      clients.Clear();

      if (PendingConfig == null)
        return;
      string[] config = PendingConfig.Split(';');
      Update("cfg ", it => Array.Copy(config, 0, it, 2, 5));
      Update("ip ", it =>
      {
        it[0] = config[1] == "1" ? "2" : "1";
        Array.Copy(config, 2, it, 1, 3);
      });
      PendingConfig = null;
    }

    private string[] Fields(string prefix)
    {
      string record = records.First(it => it.StartsWith(prefix));
      return record.Substring(record.IndexOf(' ') + 1).Split(';');
    }

    private string Update(string prefix, Action<string[]> change)
    {
      int index = records.FindIndex(it => it.StartsWith(prefix));
      string[] fields = Fields(prefix);
      change(fields);
      return records[index] = records[index].Substring(0, records[index].IndexOf(' ') + 1) + string.Join(";", fields);
    }

    private void Broadcast(string record)
    {
      Connections.Write(clients, new string[] { record });
    }

    private static void Write(TcpClient client, params string[] lines)
    {
      Connections.Write(new TcpClient[] { client }, lines);
    }

    private static string ReadLine(Stream stream)
    {
      List<byte> line = new List<byte>();
      for (int b = stream.ReadByte(); b != '\n'; b = stream.ReadByte())
      {
        if (b < 0)
          return null;
        line.Add((byte)b);
      }
      return Encoding.UTF8.GetString(line.ToArray());
    }
  }
}
