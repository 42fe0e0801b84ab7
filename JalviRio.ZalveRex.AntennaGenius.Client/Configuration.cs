/*
 * Builds a device configuration snapshot from three ';'-separated text records. The hardware and
 * software fields fill a VersionInfo, and the cfg record supplies identity, network addresses,
 * ports, stack settings and flags, each read from a fixed position. Most properties can only be
 * set inside the assembly, while Bands stays publicly settable.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Net;

namespace JalviRio.ZalveRex.AntennaGenius.Client
{
  public class Configuration
  {
    #region Properties

    public VersionInfo Version { get; internal set; }

    public int Ident { get; internal set; }
    public int Group { get; internal set; }
    public string Name { get; internal set; }
    public bool DHCP { get; internal set; }
    public StackInfo Stack { get; internal set; }
    public bool[] ActiveStacks { get; internal set; }
    public Dictionary<Band, BandInfo> Bands { get; set; }
    public IPAddress Address { get; internal set; }
    public IPAddress Subnet { get; internal set; }
    public IPAddress Gateway { get; internal set; }
    public IPAddress DNS1 { get; internal set; }
    public IPAddress DNS2 { get; internal set; }
    public int PortTCP { get; internal set; }
    public int PortUDP { get; internal set; }
    public int PortHTTP { get; internal set; }
    public bool DisableBandProtection { get; internal set; }
    public bool Drive4xStack { get; internal set; }

    #endregion

    #region Constructors

    public Configuration()
    {
      Bands = new Dictionary<Band, BandInfo>();
    }

    #endregion

    #region Methods

    /// <summary>
    /// Reads the device's hw, sw and cfg records (the text after the record name, fields separated
    /// by ';'); the band dictionary starts empty and is filled from the band records.
    /// </summary>
    internal static Configuration Parse(string hw, string sw, string cfg)
    {
      // Fields are read by index, so a record with too few fields throws IndexOutOfRangeException,
      // and a malformed number, version or date throws from its Parse call.
      string[] h = hw.Split(';'), s = sw.Split(';'), c = cfg.Split(';');
      Configuration config = new Configuration();

      // An empty initialization date gives null; otherwise it must match yyyy-MM-dd exactly.
      // Uptime seconds are added to year one, so 90061 seconds reads as January 2, 01:01:01.
      config.Version = new VersionInfo()
      {
        Hardware = System.Version.Parse(h[0]),
        Bootloader = System.Version.Parse(h[1]),
        SerialNumber = h[2],
        Initialized = h[3] == "" ? (DateTime?)null : DateTime.ParseExact(h[3], "yyyy-MM-dd", CultureInfo.InvariantCulture),
        Firmware = System.Version.Parse(s[0]),
        VersionName = s[1],
        BuildTime = s[2],
        Developer = s[3],
        // Day 1 of year 1 stands for zero days of uptime.
        Uptime = new DateTime(1, 1, 1).AddSeconds(long.Parse(s[4]))
      };

      config.Ident = int.Parse(c[0]);
      config.Group = int.Parse(c[1]);
      // Each '|' in the name is turned back into ';'.
      config.Name = c[2].Replace("|", ";");
      // Flags are true only for the exact text "1"; any other text, including "true", gives false.
      config.DHCP = c[3] == "1";
      config.Address = Helper.ParseAddress(c[4]);
      config.Subnet = Helper.ParseAddress(c[5]);
      config.Gateway = Helper.ParseAddress(c[6]);
      config.DNS1 = Helper.ParseAddress(c[7]);
      config.DNS2 = Helper.ParseAddress(c[8]);
      config.PortTCP = int.Parse(c[9]);
      config.PortUDP = int.Parse(c[10]);
      config.PortHTTP = int.Parse(c[11]);
      // The stack mode number is cast without a range check, so an undefined number becomes an
      // unnamed StackMode value.
      config.Stack = new StackInfo() { Mode = (StackMode)int.Parse(c[12]), Length = int.Parse(c[13]) };
      // Each character of the field becomes one entry, so "1010" gives true, false, true, false.
      config.ActiveStacks = c[14].Select(it => it == '1').ToArray();
      config.DisableBandProtection = c[15] == "1";
      config.Drive4xStack = c[16] == "1";

      return config;
    }

    #endregion
  }
}
