/*
 * Holds one antenna's settings parsed from a record of number, name, mode digit and four hex
 * digits of Band flags, which HasBand tests. Clone copies through Copy, which starts an empty
 * output list, then adds a clone of each output.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;

namespace JalviRio.ZalveRex.AntennaGenius.Client
{
  public class Antenna
  {
    public int Number { get; set; }
    public string Name { get; set; }
    public Band Bands { get; set; }
    public byte Mode { get; set; }
    public List<AntennaOutput> Outputs { get; set; }
    public bool TX { get; set; }
    public int X { get; set; }
    public int Y { get; set; }
    public string BandNames { get; set; }

    private Antenna()
    {
      Outputs = new List<AntennaOutput>();
    }

    public Antenna(int number, string config) : this()
    {
      // For example, "3;Yagi;1;0005" gives Number 3, Mode 1 and Bands 0x0005; the name may be
      // empty, and a record of any other shape throws.
      Match match = Regex.Match(config, @"^(\d+);(.+)?;(\d);([0-9a-fA-F]{4})$");

      if (match.Success)
      {
        Number = int.Parse(match.Groups[1].Value);
        Name = (match.Groups[2].Value ?? "").Replace("|", ";").Trim(); // May come back empty
        Mode = byte.Parse(match.Groups[3].Value);
        Bands = (Band)int.Parse(match.Groups[4].Value.ToUpper(), NumberStyles.HexNumber);
      }
      else
        throw new Exception("Unable to load Antenna Genius configuration!");
    }

    public static void Copy(Antenna antenna1, Antenna antenna2)
    {
      antenna2.Number = antenna1.Number;
      antenna2.Name = antenna1.Name;
      antenna2.Bands = antenna1.Bands;
      antenna2.Outputs = new List<AntennaOutput>(); // We ignore outputs for the copy
    }

    public Antenna Clone()
    {
      Antenna antenna = new Antenna();
      Antenna.Copy(this, antenna);

      foreach (var output in Outputs)
        antenna.Outputs.Add(output.Clone());

      return antenna;
    }

    public bool HasBand(Band band)
    {
      // HasFlag is true only when every bit of band is also set in Bands, so a combined value
      // needs all of its bands present.
      return Bands.HasFlag(band);
    }
  }
}
