using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using JalviRio.ZalveRex.AntennaGenius.Classes;
using JalviRio.ZalveRex.AntennaGenius.Client;
using JalviRio.ZalveRex.AntennaGenius.Panel;
using Stubs.Devices;
using Xunit;
using Configuration = JalviRio.ZalveRex.AntennaGenius.Classes.Configuration;

namespace JalviRio.ZalveRex.Tests
{
  public class PanelTests
  {
    private static string TempFile()
    {
      return Path.Combine(Path.GetTempPath(), "ag-tests", Guid.NewGuid() + ".xml");
    }

    private static T Find<T>(Form form, string name) where T : Control
    {
      return (T)form.Controls.Find(name, true).Single();
    }

    [Fact]
    public void Configuration_KeepsItsUnitsAcrossSaveAndLoad_AndAMissingFileIsAnEmptyList()
    {
      string file = TempFile();
      new Configuration()
      {
        Devices = new List<AntennaGenius.Classes.Device>()
        {
          new AntennaGenius.Classes.Device()
          {
            Name = "Shack", Address = "10.77.0.2", Port = 9007, Mode = "Port B", OML_X = 40,
            FlexRadioA = new FlexDevice() { SerialNumber = "0715-2402", SliceIndex = 2 }
          }
        }
      }.Save(file);

      AntennaGenius.Classes.Device unit = Configuration.Load(file).Devices.Single();
      Assert.Same(Configuration.Current.Devices[0], unit);
      Assert.Equal(file, Configuration.Current.FileName);
      Assert.Equal("Shack (Port B)", unit.NameFull);
      Assert.Equal(9007, unit.Port);
      Assert.Equal(40, unit.OML_X);
      Assert.Equal("0715-2402", unit.FlexRadioA.SerialNumber);
      Assert.Equal(2, unit.FlexRadioA.SliceIndex);
      Assert.Null(unit.FlexRadioB);

      string missing = TempFile();
      Assert.Empty(Configuration.Load(missing).Devices);
      Assert.Equal(missing, Configuration.Current.FileName);
    }

    [Fact]
    public void Export_KeepsAntennasAndOutputs_AndAnUnreadableFileIsNull()
    {
      string file = TempFile();
      Assert.True(new Export()
      {
        Antennas = new List<Export.Antenna>()
        {
          new Export.Antenna()
          {
            Name = "Yagi", Bands = Band.Band_20m | Band.Band_15m,
            Outputs = new List<Export.Output>() { new Export.Output() { ProfileId = 3, Name = "North", Key = 65, Modifier = 2, State = new byte[] { 1, 0 }, Mask = new byte[] { 3, 0 } } }
          }
        }
      }.Save(file));

      Export.Antenna antenna = Export.Load(file).Antennas.Single();
      Export.Output output = antenna.Outputs.Single();
      Assert.Equal("Yagi", antenna.Name);
      Assert.Equal(Band.Band_20m | Band.Band_15m, antenna.Bands);
      Assert.Equal(new object[] { 3, "North", 65, 2 }, new object[] { output.ProfileId, output.Name, output.Key, output.Modifier });
      Assert.Equal(new byte[] { 1, 0 }, output.State);
      Assert.Equal(new byte[] { 3, 0 }, output.Mask);

      File.WriteAllText(file, "not an export");
      Assert.Null(Export.Load(file));
    }

    [Fact]
    public void SetKey_NamesKeys_AndFindsThoseInUse()
    {
      Assert.Equal("Ctrl+Shift+D5", frmSetKey.ParseKey(Keys.NumPad5, Keys.Control | Keys.Shift));
      Assert.Equal("Shift", frmSetKey.ParseKey(Keys.ShiftKey, Keys.Shift));
      Assert.Null(frmSetKey.ParseKey(Keys.Escape, Keys.None));

      AntennaOutput north = new AntennaOutput() { Key = (int)Keys.A, Modifier = (int)Keys.Control };
      AntennaOutput south = new AntennaOutput();
      AntennaOutput[] outputs = { north, south };
      Assert.False(frmSetKey.IsKeyAvailable(outputs, Keys.A, Keys.Control, south));
      Assert.True(frmSetKey.IsKeyAvailable(outputs, Keys.A, Keys.Control, north));
      Assert.True(frmSetKey.IsKeyAvailable(outputs, Keys.A, Keys.Alt, south));
      Assert.True(frmSetKey.IsKeyAvailable(outputs, Keys.None, Keys.None, south));
    }

    [Fact]
    public void InfoNetwork_DescribesEachItemAsAReadOnlyProperty()
    {
      InfoNetwork list = new InfoNetwork()
      {
        new InfoNetworkitem() { Category = "General", Name = "Device Name", Description = "Device name", Value = "Shack" },
        new InfoNetworkitem() { Category = "Port A", Name = "Band", Description = "Port A band", Value = "20m" }
      };

      PropertyDescriptor[] properties = ((ICustomTypeDescriptor)list).GetProperties(new Attribute[0]).Cast<PropertyDescriptor>().ToArray();
      Assert.Equal(new[] { "Device Name", "Band" }, properties.Select(it => it.DisplayName));
      Assert.Equal(new[] { "General", "Port A" }, properties.Select(it => it.Category));
      Assert.Equal(new[] { "Device name", "Port A band" }, properties.Select(it => it.Description));
      Assert.Equal(new object[] { "Shack", "20m" }, properties.Select(it => it.GetValue(list)));
      Assert.All(properties, it => Assert.True(it.IsReadOnly));
    }

    [Fact]
    public void HotKeyEventArgs_SplitsTheHotKeyParameter()
    {
      HotKeyEventArgs args = new HotKeyEventArgs(new IntPtr((int)Keys.F5 << 16 | (int)(KeyModifiers.Control | KeyModifiers.Shift)));
      Assert.Equal(Keys.F5, args.Key);
      Assert.Equal(KeyModifiers.Control | KeyModifiers.Shift, args.Modifiers);
    }

    [Fact]
    public void Configuration_Dialog_SendsOnlyValidSettings()
    {
      int port = UiThread.NewPort();
      using (AntennaGeniusDevice unit = new AntennaGeniusDevice(UiThread.DeviceState(), port))
      {
        AntennaGenius.Client.Device device = DeviceTests.Connect(port);
        using (frmConfiguration form = new frmConfiguration(device))
        {
          form.Show();
          Assert.Equal("Shack;Tower", Find<TextBox>(form, "nameTextBox").Text);
          Assert.Equal("10.77.0.2", Find<TextBox>(form, "addressTextBox").Text);

          Find<TextBox>(form, "nameTextBox").Text = "Field;Day";
          Find<TextBox>(form, "addressTextBox").Text = "10.77.0.300";
          Find<Button>(form, "saveButton").PerformClick();
          Assert.True(Find<Label>(form, "warningLabel").Visible);
          Assert.Equal(DialogResult.None, form.DialogResult);
          Assert.Null(form.Config);

          Find<TextBox>(form, "addressTextBox").Text = "10.77.0.9";
          Find<Button>(form, "saveButton").PerformClick();
          Assert.Equal(DialogResult.OK, form.DialogResult);
          Assert.False(form.Config.DHCP);
          Assert.Equal("10.77.0.9", form.Config.Address);
          UiThread.WaitFor(() => unit.PendingConfig != null);
          Assert.Equal("Field|Day;0;010.077.000.009;255.255.255.000;010.077.000.001", unit.PendingConfig);
        }
        device.Disconnect();
      }
    }

    [Fact]
    public void Outputs_ShowTheOutputsOfThePortAntenna_WithTheSelectedProfileMarked()
    {
      int port = UiThread.NewPort();
      using (new AntennaGeniusDevice(UiThread.DeviceState(), port))
      {
        AntennaGenius.Client.Device device = DeviceTests.Connect(port);
        Port a = device.Ports['A'];
        using (frmOutputs form = new frmOutputs(null, true))
        {
          Assert.False(form.Visible);

          form.SetAntenna(a.Antenna);
          form.UpdateSelected(2);
          ListBox list = Find<ListBox>(form, "outputsList");
          Assert.True(form.Visible);
          Assert.Equal(new[] { "North", "South" }, list.Items.Cast<AntennaOutput>().Select(it => it.Name));
          Assert.Equal("South", ((AntennaOutput)list.SelectedItem).Name);

          form.SetAntenna(device.Antennas[1]);
          Assert.False(form.Visible);
        }
        device.Disconnect();
      }
    }
  }
}
