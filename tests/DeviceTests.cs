using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using JalviRio.ZalveRex.AntennaGenius.Client;
using Stubs.Devices;
using Xunit;

namespace JalviRio.ZalveRex.Tests
{
  public class DeviceTests
  {
    internal static Device Connect(int port)
    {
      UiThread.Enter();
      Device device = new Device("127.0.0.1", port);
      bool connected = false;
      device.OnConnected += (s, e) => connected = true;
      device.Connect();
      UiThread.WaitFor(() => connected);
      return device;
    }

    [Fact]
    public void Connect_ReadsConfigurationAntennasAndPorts()
    {
      int port = UiThread.NewPort();
      using (new AntennaGeniusDevice(UiThread.DeviceState(), port))
      {
        Device device = Connect(port);
        Configuration config = device.Configuration;

        Assert.Equal(DeviceState.Connected, device.State);
        Assert.Equal("Shack;Tower", config.Name);
        Assert.Equal(1, config.Ident);
        Assert.Equal(3, config.Group);
        Assert.Equal(IPAddress.Parse("10.77.0.2"), config.Address);
        Assert.Equal(new Version(2, 0), config.Version.Hardware);
        Assert.Equal(new Version(4, 1, 7), config.Version.Firmware);
        Assert.Equal("beta", config.Version.VersionName);
        Assert.Equal(new DateTime(2019, 3, 14), config.Version.Initialized);
        Assert.True(config.Version.MultiChannel);
        // 93784 s is one day, 2 h 3 min 4 s: day 1 stands for zero days.
        Assert.Equal(2, config.Version.Uptime.DayOfYear);
        Assert.Equal("02:03:04", config.Version.Uptime.ToString("HH:mm:ss"));
        Assert.Equal(StackMode.Disabled, config.Stack.Mode);
        Assert.Equal(new[] { true, true }, config.ActiveStacks);
        Assert.Equal(16, config.Bands.Count);
        Assert.Equal("20m", config.Bands[Band.Band_20m].Name);
        Assert.Equal("60m", config.Bands[Band.Band_60m].Name);

        Assert.Equal(new[] { 1, 2, 3, 4 }, device.Antennas.Keys.OrderBy(it => it));
        Antenna yagi = device.Antennas[2];
        Assert.True(yagi.HasBand(Band.Band_20m));
        Assert.Equal(new[] { "North", "South" }, yagi.Outputs.Select(it => it.Name));
        Assert.Same(yagi, yagi.Outputs[1].Parent);
        Assert.Equal(2, yagi.Outputs[1].ProfileId);
        Assert.Equal(new byte[] { 0x02, 0x00 }, yagi.Outputs[1].State);
        Assert.Equal(new byte[] { 0x03, 0x00 }, yagi.Outputs[1].Mask);

        Port a = device.Ports['A'], b = device.Ports['B'];
        Assert.Equal(1, a.Channel);
        Assert.Equal(DeviceMode.LAN, a.Mode);
        Assert.Equal(Band.Band_20m, a.Band);
        Assert.Same(yagi, a.Antenna);
        Assert.Equal(1, a.SelectedProfile);
        Assert.Equal(2, b.Channel);
        Assert.Equal(DeviceMode.BCD, b.Mode);
        Assert.Equal(Band.Band_40m, b.Band);
        Assert.Same(device.Antennas[1], b.Antenna);

        IPInformation ip = device.GetIPInformation();
        Assert.Equal(IPMode.Static, ip.Mode);
        Assert.Equal(IPAddress.Parse("10.77.0.2"), ip.IPAddress);
        Assert.Equal("00:1c:c0:12:34:56", ip.MAC);
        device.Disconnect();
      }
    }

    [Fact]
    public void Commands_ChangePortsOnTheDevice_AndRaiseTheirEvents()
    {
      int port = UiThread.NewPort();
      using (new AntennaGeniusDevice(UiThread.DeviceState(), port))
      {
        Device device = Connect(port);
        Port b = device.Ports['B'];
        int updates = 0;
        List<object> bandChanges = new List<object>();
        device.OnStatusUpdated += (s, e) => updates++;
        device.OnBandChanged += (s, e) => bandChanges.Add(s);

        device.SelectAntenna(2, device.Antennas[3]);
        UiThread.WaitFor(() => updates == 1);
        Assert.Same(device.Antennas[3], b.Antenna);
        Assert.Empty(bandChanges);

        device.SelectBand(b, Band.Band_15m);
        UiThread.WaitFor(() => updates == 2);
        Assert.Equal(Band.Band_15m, b.Band);
        Assert.Equal(new object[] { b }, bandChanges);

        device.SelectAntenna(2, null);
        UiThread.WaitFor(() => updates == 3);
        Assert.Null(b.Antenna);
        device.Disconnect();
      }
    }

    [Fact]
    public void SingleChannelUnit_HasOnlyPortA_AndADisconnectInItsEventStopsOnConnected()
    {
      int port = UiThread.NewPort();
      string[] state = UiThread.DeviceState().Where(it => !it.StartsWith("port 2;"))
        .Select(it => it.StartsWith("hw ") ? "hw 3.1;1.6;AG-0043;" : it).ToArray();
      using (new AntennaGeniusDevice(state, port))
      {
        UiThread.Enter();
        Device device = new Device("127.0.0.1", port);
        List<string> events = new List<string>();
        device.OnDeviceIsSingleChannel += (s, e) => { events.Add("single"); device.Disconnect(); };
        device.OnConnected += (s, e) => events.Add("connected");
        device.OnStatusUpdated += (s, e) => events.Add("status");
        device.Connect();
        UiThread.WaitFor(() => events.Contains("status"));

        Assert.Equal(new[] { "single", "status" }, events);
        Assert.Equal(new[] { 'A' }, device.Ports.Keys);
        Assert.Null(device.Configuration.Version.Initialized);
        Assert.Equal(DeviceState.Disconnected, device.State);
      }
    }

    [Fact]
    public void RefusedConnection_RaisesOnErrorWithTheException()
    {
      UiThread.Enter();
      Device device = new Device("127.0.0.1", UiThread.NewPort());
      object error = null;
      device.OnError += (s, e) => error = s;
      device.Connect();
      UiThread.WaitFor(() => error != null);
      device.Disconnect();

      Assert.IsAssignableFrom<System.Net.Sockets.SocketException>(error);
      Assert.Equal(DeviceState.Disconnected, device.State);
    }

    [Fact]
    public void Reboot_ReconnectsByItself_WithTheNewConfiguration()
    {
      int port = UiThread.NewPort();
      using (new AntennaGeniusDevice(UiThread.DeviceState(), port))
      {
        Device device = Connect(port);
        int connects = 0;
        device.OnConnected += (s, e) => connects++;

        device.SetConfiguration("Field;Day", true, "10.77.0.9", "255.255.0.0", "10.77.0.1");
        device.Reboot();
        Assert.Equal(DeviceState.Rebooting, device.State);
        UiThread.WaitFor(() => connects == 1);

        Assert.Equal("Field;Day", device.Configuration.Name);
        Assert.True(device.Configuration.DHCP);
        Assert.Equal(IPAddress.Parse("255.255.0.0"), device.Configuration.Subnet);
        Assert.Equal(IPMode.DHCP, device.GetIPInformation().Mode);
        Assert.Equal(IPAddress.Parse("10.77.0.9"), device.GetIPInformation().IPAddress);
        device.Disconnect();
      }
    }

    [Fact]
    public void Upgrade_OnlyWhenConnected_ThenTheFirmwareIsAcknowledged()
    {
      int port = UiThread.NewPort();
      using (new AntennaGeniusDevice(UiThread.DeviceState(), port))
      {
        UiThread.Enter();
        Device device = new Device("127.0.0.1", port);
        Assert.False(device.Upgrade());
        // Outside upgrade mode the unit refuses firmware.
        Assert.False(device.UploadFirmware(new byte[] { 1, 2, 3 }));

        device = Connect(port);
        Assert.True(device.Upgrade());
        Assert.Equal(DeviceState.Upgrading, device.State);
        Assert.True(device.UploadFirmware(Enumerable.Range(0, 5000).Select(it => (byte)it).ToArray()));
      }
    }

    [Fact]
    public void Discovery_FindsTheUnitInTheTestNetwork_AndOnlyTheUiThreadRemovesItOnceItIsSilent()
    {
      UiThread.Enter();
      List<DeviceInfo> removed = new List<DeviceInfo>();
      Discovery.DeviceDiscoveredEventHandler handler = it => removed.Add(it);
      Discovery.DeviceRemoved += handler;
      Discovery.StartDiscovery();
      try
      {
        DeviceInfo found;
        using (new AntennaGeniusDevice(UiThread.DeviceState()))
        {
          UiThread.WaitFor(() => Discovery.Devices.Any());
          found = Discovery.Devices.First();
        }
        Assert.Equal(3, found.Group);
        Assert.Equal(1, found.Number);
        Assert.Equal(2, found.Channels);
        Assert.Equal("Shack;Tower", found.Name);
        Assert.Equal(9007, found.EndPoint.Port);
        Assert.StartsWith("10.77.0.", found.EndPoint.Address.ToString());
        Assert.Equal(found.EndPoint.Address.ToString(), found.Create().Address);

        // The unit expires after ten silent seconds, but the worker leaves the list to this thread.
        Thread.Sleep(16000);
        Assert.Equal(new[] { found }, Discovery.Devices);
        UiThread.WaitFor(() => !Discovery.Devices.Any());
        Assert.Equal(new[] { found }, removed);
      }
      finally
      {
        Discovery.StopDiscovery();
        Discovery.DeviceRemoved -= handler;
      }
    }
  }
}
