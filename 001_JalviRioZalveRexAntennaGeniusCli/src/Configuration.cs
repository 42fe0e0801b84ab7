using System;
using System.Collections.Generic;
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
      // Bands starts empty so callers can add entries without a null check.
      Bands = new Dictionary<Band, BandInfo>();
    }

    #endregion

    #region Methods

    /// <summary>
    /// Returns a configuration with only an empty band dictionary; the hw, sw and cfg strings are
    /// not read.
    /// </summary>
    internal static Configuration Parse(string hw, string sw, string cfg)
    {
      Configuration config = new Configuration();

      return config;
    }

    #endregion
  }
}
