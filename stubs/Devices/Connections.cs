// What both stand-ins do with their TCP clients: accept them, each on a thread of its own, and
// write lines to them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Stubs.Devices
{
  internal static class Connections
  {
    public static void Accept(TcpListener listener, Action<TcpClient> serve)
    {
      new Thread(() =>
      {
        try
        {
          while (true)
          {
            TcpClient client = listener.AcceptTcpClient();
            new Thread(() => serve(client)) { IsBackground = true }.Start();
          }
        }
        catch (Exception) { } // stopped
      }) { IsBackground = true }.Start();
    }

    public static void Write(IEnumerable<TcpClient> to, IEnumerable<string> lines)
    {
      byte[] data = Encoding.UTF8.GetBytes(string.Concat(lines.Select(it => it + "\n")));
      foreach (TcpClient client in to)
      {
        try
        {
          client.GetStream().Write(data, 0, data.Length);
        }
        catch (Exception) { } // that client is gone
      }
    }
  }
}
