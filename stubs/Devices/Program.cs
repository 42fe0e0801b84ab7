// The stand-ins' program: runs the Antenna Genius stand-in (state from device.txt) on this machine.
// Usage: Devices.exe [port], 9007 by default. Standard input takes "port ..." records, as the
// unit's front panel would set a port.
using System;
using System.IO;

namespace Stubs.Devices
{
  public static class Program
  {
    public static void Main(string[] args)
    {
      int port = args.Length > 0 ? int.Parse(args[0]) : 9007;
      string state = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "device.txt");
      using (AntennaGeniusDevice device = new AntennaGeniusDevice(File.ReadAllLines(state), port))
      {
        Console.WriteLine("Antenna Genius stand-in on port {0}", port);
        for (string line = Console.ReadLine(); line != null; line = Console.ReadLine())
        {
          if (line.StartsWith("port "))
            device.SetPort(line.Substring(5));
        }
      }
    }
  }
}
