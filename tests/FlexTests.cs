using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using JalviRio.ZalveRex.AntennaGenius.Client;
using JalviRio.ZalveRex.FlexAPI;
using Stubs.Devices;
using Xunit;
using FlexDiscovery = JalviRio.ZalveRex.FlexAPI.Discovery;

namespace JalviRio.ZalveRex.Tests
{
  public class FlexTests
  {
    private static int nextSerial;

    private static FlexRadio StartRadio(int port = 0)
    {
      return new FlexRadio("TEST-" + ++nextSerial, port > 0 ? port : UiThread.NewPort());
    }

    /// <summary>
    /// The radio as FlexAPI's discovery has found it.
    /// </summary>
    private static Radio Discover(FlexRadio stand_in)
    {
      UiThread.Enter();
      FlexDiscovery.StartDiscovery();
      UiThread.WaitFor(() => FlexDiscovery.Radios.Any(it => it.SerialNumber == stand_in.Serial));
      return FlexDiscovery.Radios.First(it => it.SerialNumber == stand_in.Serial);
    }

    [Fact]
    public void BandFollow_SwitchesAPortInLanModeToTheSliceBand()
    {
      int port = UiThread.NewPort();
      // Port A starts on no band; port B is in BCD mode.
      string[] state = UiThread.DeviceState().Select(it => it.StartsWith("port 1;") ? "port 1;0;0;2;0;0;1" : it).ToArray();
      using (new AntennaGeniusDevice(state, port))
      using (FlexRadio radio = StartRadio())
      {
        UiThread.Enter();
        Device device = new Device("127.0.0.1", port);
        device.OnConnected += (s, e) =>
        {
          device.SetFlexRadio(device.Ports['B'], new FlexDevice() { SerialNumber = radio.Serial, SliceIndex = 1 });
          device.SetFlexRadio(device.Ports['A'], new FlexDevice() { SerialNumber = radio.Serial, SliceIndex = 0 });
        };
        List<Band> bands = new List<Band>();
        device.OnBandChanged += (s, e) => bands.Add(((Port)s).Band);
        device.Connect();
        Port a = null;
        UiThread.WaitFor(() => (a = device.Ports.ContainsKey('A') ? device.Ports['A'] : null) != null);

        radio.Tune(1, 21.2);
        radio.Tune(0, 14.074);
        UiThread.WaitFor(() => a.Band == Band.Band_20m);
        Assert.Equal(radio.Serial, a.FlexRadio.SerialNumber);
        radio.Tune(0, 7.15);
        UiThread.WaitFor(() => a.Band == Band.Band_40m);
        radio.Tune(0, 15.0);
        UiThread.WaitFor(() => a.Band == Band.Band_None);

        // Port B follows slice 1, but a port in BCD mode takes no band from the radio.
        Assert.Equal(Band.Band_40m, device.Ports['B'].Band);
        Assert.Equal(new[] { Band.Band_20m, Band.Band_40m, Band.Band_None }, bands.ToArray());

        // A connector that lets go of the radio and connects again follows its slice again.
        device.SetFlexRadio(a, null);
        a.FlexRadio = new FlexDevice() { SerialNumber = radio.Serial, SliceIndex = 0 };
        FlexConnector connector = new FlexConnector(device, a);
        connector.Connect();
        connector.Disconnect();
        connector.Connect();
        radio.Tune(0, 14.2);
        UiThread.WaitFor(() => a.Band == Band.Band_20m);
        connector.Disconnect();
        device.Disconnect();
      }
    }

    [Fact]
    public void Discovery_FindsTheRadio_IgnoresAPacketWithoutSerial_AndOnlyTheUiThreadRemovesASilentRadio()
    {
      int port = UiThread.NewPort();
      using (UdpClient sender = new UdpClient())
      {
        List<Radio> discovered = new List<Radio>();
        List<Radio> removed = new List<Radio>();
        FlexDiscovery.RadioDiscoveredEventHandler handler = it => discovered.Add(it);
        FlexDiscovery.RadioDiscoveredEventHandler removal = it => removed.Add(it);
        FlexDiscovery.RadioDiscovered += handler;
        FlexDiscovery.RadioRemoved += removal;
        try
        {
          Radio found;
          using (FlexRadio radio = StartRadio(port))
          {
            byte[] bad = new byte[28].Concat(Encoding.UTF8.GetBytes("model=NOSERIAL ip=127.0.0.1 port=4992")).ToArray();
            sender.Send(bad, bad.Length, new IPEndPoint(IPAddress.Loopback, 4992));
            found = Discover(radio);

            Assert.Equal(new[] { found }, discovered.Where(it => it.SerialNumber == radio.Serial));
            Assert.DoesNotContain(FlexDiscovery.Radios, it => it.Model == "NOSERIAL");
            Assert.Equal("FLEX-6600", found.Model);
            Assert.Equal(IPAddress.Loopback, found.IPAddress);
            Assert.Equal(port, found.Port);
          }

          // The radio expires after ten silent seconds, but the worker leaves the list to this thread.
          Thread.Sleep(16000);
          Assert.Contains(found, FlexDiscovery.Radios);
          UiThread.WaitFor(() => !FlexDiscovery.Radios.Contains(found));
          Assert.Contains(found, removed);
        }
        finally
        {
          FlexDiscovery.RadioDiscovered -= handler;
          FlexDiscovery.RadioRemoved -= removal;
        }
      }
    }

    [Fact]
    public void Radio_SlicesFollowTheStatusLines_AndTheLinkIsMadeAgainAfterTheRadioRestarts()
    {
      int port = UiThread.NewPort();
      Radio radio;
      using (FlexRadio stand_in = StartRadio(port))
      {
        radio = Discover(stand_in);
        List<int> removed = new List<int>();
        radio.SliceRemoved += it => removed.Add(it.Index);
        stand_in.Tune(0, 14.074);
        stand_in.Tune(1, 14.2);
        Assert.True(radio.Connect());
        UiThread.WaitFor(() => radio.Slices.Count == 2);

        Assert.Equal(14074000m, radio.Slices[0].Frequency);
        Assert.True(radio.Slices[1].Active);
        // Slice 0 transmits on ANT1, so it wins over the active slice 1 that only receives there.
        Assert.Equal(14074000m, radio.GetFrequency("ANT1"));
        Assert.Null(radio.GetFrequency("ANT2"));

        stand_in.Remove(1);
        UiThread.WaitFor(() => removed.Any());
        Assert.Equal(new[] { 1 }, removed);
        Assert.Equal(new[] { 0 }, radio.Slices.Keys);
      }

      using (FlexRadio restarted = new FlexRadio(radio.SerialNumber, port))
      {
        restarted.Tune(0, 7.15);
        UiThread.WaitFor(() => radio.Slices.ContainsKey(0) && radio.Slices[0].Frequency == 7150000m);
        radio.Disconnect();
      }
    }

    [Fact]
    public void Response_GroupsOnlySingleDigitSlices_TypesAResult_AndRefusesABadLine()
    {
      Response slice = new Response("S1A|slice 3 in_use=1 RF_frequency=7.150000");
      Assert.Equal(ResponseType.Status, slice.Type);
      Assert.Equal(ResponseGroup.Slice, slice.Group);
      Assert.Equal(3, slice.Index);
      Assert.Equal(7150000m, slice.GetProperty("RF_frequency", 0m));

      Response twelve = new Response("S1A|slice 12 in_use=1");
      Assert.Equal(ResponseType.Status, twelve.Type);
      Assert.Equal(ResponseGroup.Ignored, twelve.Group);

      Assert.Equal(ResponseType.Result, new Response("R1|0|").Type);
      Assert.Throws<Exception>(() => new Response("no handle here"));
    }
  }
}
