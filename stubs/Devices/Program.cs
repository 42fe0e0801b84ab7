// The stand-ins' program: runs the Antenna Genius stand-in (state from device.txt) and the FlexRadio
// stand-in at once, on this machine. Usage: Devices.exe [port] [radio port], 9007 and 4992 by
// default. Standard input takes "port ..." records, as the unit's front panel would set a port,
// "slice I;MHZ" to tune or add FlexRadio slice I, and "remove I" to drop it.
using System;
using System.Globalization;
using System.IO;

namespace Stubs.Devices
{
  public static class Program
  {
    public static void Main(string[] args)
    {
      int port = args.Length > 0 ? int.Parse(args[0]) : 9007;
      int radioPort = args.Length > 1 ? int.Parse(args[1]) : 4992;
      string state = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "device.txt");
      using (AntennaGeniusDevice device = new AntennaGeniusDevice(File.ReadAllLines(state), port))
      using (FlexRadio radio = new FlexRadio("0715-2402-6600-1234", radioPort))
      {
        Console.WriteLine("Antenna Genius stand-in on port {0}, FlexRadio {1} on port {2}", port, radio.Serial, radioPort);
        for (string line = Console.ReadLine(); line != null; line = Console.ReadLine())
        {
          string[] fields = line.Substring(line.IndexOf(' ') + 1).Split(';');
          if (line.StartsWith("port "))
            device.SetPort(line.Substring(5));
          else if (line.StartsWith("slice "))
            radio.Tune(int.Parse(fields[0]), double.Parse(fields[1], CultureInfo.InvariantCulture));
          else if (line.StartsWith("remove "))
            radio.Remove(int.Parse(fields[0]));
        }
      }
    }
  }
}
