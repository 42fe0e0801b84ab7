using System;
using System.Net;
using System.Text;
using JalviRio.ZalveRex.AntennaGenius.Client;
using Xunit;

namespace JalviRio.ZalveRex.Tests
{
  public class ParsingTests
  {
    [Fact]
    public void Antenna_ReadsItsRecord_AndRefusesABadOne()
    {
      Antenna antenna = new Antenna(0, "7;Loop|Rx;1;0A0c");
      Assert.Equal(7, antenna.Number);
      Assert.Equal("Loop;Rx", antenna.Name);
      Assert.Equal(1, antenna.Mode);
      Assert.Equal(Band.Band_60m | Band.Band_10m | Band.Band_40m | Band.Band_80m, antenna.Bands);

      Assert.Throws<Exception>(() => new Antenna(0, "7;Loop;1;0A0"));
    }

    [Fact]
    public void DeviceInfo_ReadsTheShortForm()
    {
      DeviceInfo info = new DeviceInfo(Encoding.UTF8.GetBytes("4Shack  "), new IPEndPoint(IPAddress.Loopback, 9007));
      Assert.Equal(1, info.Group);
      Assert.Equal(4, info.Number);
      Assert.Equal(2, info.Channels);
      Assert.Equal("Shack", info.Name);
    }

    [Theory]
    [InlineData(0)]
    [InlineData(1)]
    [InlineData(2)]
    public void AntennaOutput_GetReadsBackWhatSetStored(byte state)
    {
      AntennaOutput output = new AntennaOutput();
      output.Set(9, 1);
      output.Set(9, state);
      Assert.Equal(state, output.Get(9));
      Assert.Equal(state == 0, !output.HasOutputs());
      Assert.Equal(0, output.Get(8));
    }

    [Fact]
    public void Helper_ReadsAndWritesLeadingZeros()
    {
      Assert.Equal(IPAddress.Parse("10.7.0.100"), Helper.ParseAddress("010.007.000.100"));
      Assert.Equal("010.007.000.100", Helper.FormatAddress(IPAddress.Parse("10.7.0.100")));
    }
  }
}
