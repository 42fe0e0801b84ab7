/*
 * Listens in the background for UDP announcements from radios and keeps a shared list of those
 * heard recently. The worker binds port 4992, turns each datagram into a Radio and hands it to the
 * progress handler with code 0. Radios whose announcements have lapsed go to the handler with code
 * 100. BackgroundWorker runs that handler on the context that called RunWorkerAsync; it adds or
 * refreshes entries by serial number, removes lapsed ones and raises RadioDiscovered or
 * RadioRemoved. StartDiscovery must be called before anything is found, and StopDiscovery cancels
 * the worker.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Net;
using System.ComponentModel;

namespace JalviRio.ZalveRex.FlexAPI
{
  public class Discovery
  {
    public delegate void RadioDiscoveredEventHandler(Radio radio);
    public static event RadioDiscoveredEventHandler RadioDiscovered;
    public static event RadioDiscoveredEventHandler RadioRemoved;
    private static List<Radio> _radios = new List<Radio>();
    public static List<Radio> Radios
    {
      get
      {
        return _radios;
      }
    }
    private static BackgroundWorker Worker { get; set; }

    public static void StartDiscovery()
    {
      if (Worker != null) return;
      Worker = new BackgroundWorker { WorkerReportsProgress = true, WorkerSupportsCancellation = true };
      Worker.DoWork += Worker_DoWork;
      Worker.ProgressChanged += Worker_ProgressChanged;
      Console.WriteLine("Starting discovery");
      Worker.RunWorkerAsync();
    }

    private static void Worker_DoWork(object sender, DoWorkEventArgs e)
    {
      BackgroundWorker worker = sender as BackgroundWorker;
      UdpClient client = new UdpClient();
      // The five-second timeout makes Receive throw when nothing arrives, so the loop still checks
      // cancellation and expiry on a quiet network.
      client.Client.ReceiveTimeout = 5000;
      client.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
      client.Client.Bind(new IPEndPoint(IPAddress.Any, 4992));

      while (!worker.CancellationPending)
      {
        try
        {
          IPEndPoint ep = new IPEndPoint(IPAddress.Any, 0);
          // Timeouts and datagrams that the Radio constructor rejects both end in the empty catch,
          // so neither is reported.
          worker.ReportProgress(0, new Radio(client.Receive(ref ep)));
        }
        catch { }
        // A radio drops out once it has gone more than ten seconds without a fresh announcement;
        // the progress handler takes it out of the list.
        List<Radio> expired;
        lock (_radios) expired = _radios.Where(it => it.DiscoverExpired).ToList();
        foreach(var radio in expired)
        {
          worker.ReportProgress(100, radio);
        }
      }
      client.Close();
    }

    private static void Worker_ProgressChanged(object sender, ProgressChangedEventArgs e)
    {
      if (Worker == null || Worker.CancellationPending) return;
      Radio radio = e.UserState as Radio;
      switch (e.ProgressPercentage)
      {
        case 0:
          // A repeat announcement refreshes the existing object and resets its expiry, so
          // RadioDiscovered fires once per serial number while that radio stays listed.
          var old = _radios.FirstOrDefault(it => it.SerialNumber == radio.SerialNumber);
          if (old == null)
          {
            lock (_radios) _radios.Add(radio);
            if (RadioDiscovered != null) RadioDiscovered(radio);
          }
          else
            old.Update(radio);
          break;
        case 100:
          // The worker reports an expired radio again until it is removed here.
          bool removed;
          lock (_radios) removed = _radios.Remove(radio);
          if (removed && RadioRemoved != null) RadioRemoved(radio);
          break;
      }
    }

    public static void StopDiscovery()
    {
      if (Worker != null)
      {
        Console.WriteLine("Stopping discovery");
        Worker.CancelAsync();
        Worker = null;
      }
    }
  }
}
