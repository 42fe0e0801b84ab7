/*
 * Shows one antenna switch that is running two radio ports at once, port A and port B, in a single
 * window. The constructor loads the saved settings, subscribes to the client's events and starts
 * the connection. When the connection is made, it builds one row control per antenna, captures
 * both ports and opens one outputs window per port. Later status, band and error events redraw the
 * rows, labels and overlay through RefreshData and RefreshAntennas. If the device reports that it
 * has only one channel, it disconnects, saves port A mode and closes, and Window_Closing opens the
 * single-port window with the same settings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using JalviRio.ZalveRex.AntennaGenius.Classes;
using JalviRio.ZalveRex.AntennaGenius.Client;
using JalviRio.ZalveRex.AntennaGenius.Panel.Controls;
using Configuration = JalviRio.ZalveRex.AntennaGenius.Classes.Configuration;

namespace JalviRio.ZalveRex.AntennaGenius.Panel
{
    public partial class Device_Double : Window
    {
        /// <summary>
        /// Stored settings for this device, used for the address, the window positions and the
        /// Topmost flag; changes are written back through Configuration.Current.Save.
        /// </summary>
        public AntennaGenius.Classes.Device Config { get; set; }
        /// <summary>
        /// Live client connection; it is also published as App.Device so that other windows use the
        /// same connection.
        /// </summary>
        public AntennaGenius.Client.Device Device { get; set; }
        private bool UserClosed { get; set; }
        private string Mode { get; set; }
        private int Counter = 0;
        private object BandLock = new object();
        /// <summary>
        /// RadioA and RadioB stay null until OnConnected runs, so every method that uses them
        /// checks for null first.
        /// </summary>
        public Port RadioA { get; set; }
        public Port RadioB { get; set; }

        /// <summary>
        /// Takes the stored settings for one device and connects to it at once; the window becomes
        /// usable once the client raises OnConnected.
        /// </summary>
        public Device_Double(AntennaGenius.Classes.Device device)
        {
            InitializeComponent();
            Config = device;
            App.CurrentConfig = device;

            #region Configuration
            Topmost = device.Topmost;
            Title = string.Format("Antenna Genius - {0}", device.Name);
            // A saved position of (0, 0) counts as never saved, and then WPF's default startup
            // location is used.
            if (device.Location_X != 0 || device.Location_Y != 0)
            {
                this.WindowStartupLocation = WindowStartupLocation.Manual;
                this.Left = device.Location_X;
                this.Top = device.Location_Y;
            }
            // The overlay starts out visible and covers the panel until RefreshData finds a
            // connected device that is not in Slave mode.
            blurGrid.Visibility = Visibility.Visible;
            Mode = device.Mode;
            lblName.Content = device.Name;
            #endregion

            App.Device = Device = new AntennaGenius.Client.Device(device.Address, device.Port);
            Device.OnError += (ss, ee) => RefreshData(ss as Exception);
            Device.OnStateChanged += (ss, ee) => RefreshData();
            // Runs after each successful connect: it rebuilds the antenna rows, reads ports A and
            // B and applies the saved FlexRadio choice for each port before the rows are laid out.
            Device.OnConnected += (ss, ee) =>
            {
                CreateAntennas();
                Counter++;

                RadioA = Device.Ports['A'];
                RadioB = Device.Ports['B'];

                lblName.Content = Device.Configuration.Name;
                lblName.ToolTip = "Both - SO2R";
                Device.SetFlexRadio(RadioA, device.FlexRadioA);
                Device.SetFlexRadio(RadioB, device.FlexRadioB);

                RefreshAntennas();
                // An outputs window is created only when the port has none, so a reconnect keeps
                // the window that already exists.
                if (RadioA.Outputs == null)
                {
                    var outputs = new frmOutputs(null, false);
                    // When the outputs window closes, its position is saved into OML_X/OML_Y and
                    // restored the next time it is created.
                    outputs.FormClosing += (sss, eee) =>
                    {
                        device.OML_X = outputs.Left;
                        device.OML_Y = outputs.Top;
                        Configuration.Current.Save();
                    };
                    outputs.Left = device.OML_X;
                    outputs.Top = device.OML_Y;
                    // (0, 0) means no saved position, so the window is centered on the screen.
                    if (outputs.Left == 0 && outputs.Top == 0) outputs.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
                    RadioA.Outputs = outputs;
                }
                if (RadioB.Outputs == null)
                {
                    var outputs = new frmOutputs(null, false);
                    // Same as port A, but the position is kept in OMR_X/OMR_Y.
                    outputs.FormClosing += (sss, eee) =>
                    {
                        device.OMR_X = outputs.Left;
                        device.OMR_Y = outputs.Top;
                        Configuration.Current.Save();
                    };
                    outputs.Left = device.OMR_X;
                    outputs.Top = device.OMR_Y;
                    if (outputs.Left == 0 && outputs.Top == 0) outputs.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
                    RadioB.Outputs = outputs;
                }
            };
            Device.OnStatusUpdated += (ss, ee) =>
            {
                if (Device.State == DeviceState.Connected) RefreshData(); // no refresh for OnConnected
            };
            Device.OnBandChanged += (ss, ee) =>
            {
                // BandLock is taken only here, so two band-change events cannot lay out the rows
                // at the same time.
                lock (BandLock) {
                    RefreshAntennas();
                }
            };
            // The device has only one channel, so this dual view does not apply. The mode is saved
            // as "Port A", so the next start opens the single view.
            Device.OnDeviceIsSingleChannel += (ss, ee) =>
            {
                Device.Disconnect();
                device.Mode = "Port A";
                Configuration.Current.Save();
                // ReRoute is set and Close is called on the window's dispatcher thread, so
                // Window_Closing sees ReRoute and skips the disconnect prompt.
                Dispatcher.Invoke(new Action(() =>
                {
                    ReRoute = device;
                    Close();
                }));
            };

            // The first RefreshData shows the state right after Connect is called, before any
            // event has come in.
            Device.Connect();
            RefreshData();
        }

        /// <summary>
        /// Creates one hidden 135-pixel row per antenna. RefreshAntennas later decides which rows
        /// to show and where to place them.
        /// </summary>
        private void CreateAntennas()
        {
            antennas.Children.Clear();
            for (var i = 0; i < Device.Antennas.Count; i++)
            {
                var antenna = new Antenna_Double()
                {
                    HorizontalAlignment = HorizontalAlignment.Left,
                    VerticalAlignment = VerticalAlignment.Top,
                    Visibility = Visibility.Hidden,
                    Width = 135,
                    Tag = i + 1
                };
                antenna.PortAChange += Antenna_Double_PortAChange;
                antenna.PortBChange += Antenna_Double_PortBChange;
                antennas.Children.Add(antenna);
            }

            // Fixed width: one 135-pixel row plus its 10-pixel left margin and the window border.
            Width = 157;
        }

        /// <summary>
        /// Shows a row only when its antenna covers the current band of either port, or when it is
        /// the antenna already selected on either port. Visible rows are stacked 33 pixels apart,
        /// and the window height follows the row count.
        /// </summary>
        private void RefreshAntennas()
        {
            // calculate position
            var visible = 0;
            foreach (var item in antennas.Children.OfType<Antenna_Double>())
            {
                item.Visibility = Visibility.Hidden;
                try
                {
                    // Any exception while looking up or showing this antenna is swallowed, so that
                    // row stays hidden.
                    var antenna = Device.Antennas[(int)item.Tag];
                    item.SetAntenna(antenna);

                    if (antenna.Bands.HasFlag(Device.Ports['A'].Band) ||  antenna.Bands.HasFlag(Device.Ports['B'].Band) || Device.Ports['A'].Antenna?.Number == antenna.Number || Device.Ports['B'].Antenna?.Number == antenna.Number)
                    {
                        // The k-th visible row gets a top margin of 10 + 33·k, so the third row
                        // sits at 76.
                        item.Margin = new Thickness(10, visible++ * 33 + 10, 0, 0);
                        item.Visibility = Visibility.Visible;
                    }
                }
                catch (Exception)
                {
                }
            }

            // With no matching rows, space for one row is still kept, so the window does not
            // shrink to its header alone.
            if (visible == 0)
            {
                visible = 1;
            }
            // Example: 3 visible rows give 3·33 + 15 + 110 = 224; none gives 158.
            Height = visible * 33 + 15 + 110;
        }

        /// <summary>
        /// Redraws the name, overlay and status, and, when both ports are known and the device is
        /// connected and not a slave, the per-port labels, the antenna rows and both outputs
        /// windows. An exception passed in replaces the status text with its message.
        /// </summary>
        private void RefreshData(Exception ex = null)
        {
            try
            {
                // If reading the name throws, the label keeps its previous content.
                lblName.Content = Device.Configuration.Name;
            }
            catch
            {
            }
            // The overlay covers the panel while disconnected, while stack information is missing,
            // or while the stack is in Slave mode.
            blurGrid.Visibility = (Device.State != DeviceState.Connected || Device.Configuration.Stack == null ||
                                   Device.Configuration.Stack.Mode == StackMode.Slave)
                ? Visibility.Visible
                : Visibility.Hidden;
            // The Slave message takes priority; otherwise the connection state name is shown.
            lblStatus.Text = Device.Configuration.Stack?.Mode == StackMode.Slave
                ? "Antena Genius is in Slave mode"
                : Device.State.ToString();
            if (ex != null)
            {
                lblStatus.Text = ex.Message;
            }

            // Port details are drawn only when both ports have been captured and the device is
            // connected and not a slave; otherwise the block below may hide the outputs windows.
            if (RadioA != null && RadioB != null && Device.State == DeviceState.Connected && Device.Configuration.Stack?.Mode != StackMode.Slave)
            {
                // get static information
                lblRadioAMode.Content = RadioA.Mode.ToString();
                // The port's band value is used as a key into the device's band table to get the
                // name that is shown.
                lblRadioABand.Content = Device.Configuration.Bands[RadioA.Band].Name;
                // LAN mode marks the band green and mentions FlexRadio in the tooltip; any other
                // mode resets it to black.
                if (RadioA.Mode == DeviceMode.LAN)
                {
                    lblRadioABand.Foreground = Brushes.Green;
                    lblRadioABand.ToolTip = "Active band: " + lblRadioABand.Content + "\nConnected to FlexRadio";
                }
                else
                {
                    lblRadioABand.Foreground = Brushes.Black;
                    lblRadioABand.ToolTip = "Radio band";
                }

                lblRadioBMode.Content = RadioB.Mode.ToString();
                lblRadioBBand.Content = Device.Configuration.Bands[RadioB.Band].Name;
                
                if (RadioB.Mode == DeviceMode.LAN)
                {
                    lblRadioBBand.Foreground = Brushes.Green;
                    lblRadioBBand.ToolTip = "Active band: " + lblRadioBBand.Content + "\nConnected to FlexRadio";
                }
                else
                {
                    lblRadioBBand.Foreground = Brushes.Black;
                    lblRadioBBand.ToolTip = "Radio band";
                }

                foreach (var item in antennas.Children.OfType<Antenna_Double>())
                {
                    // Each row is refreshed twice with the two ports swapped, once from port A's
                    // point of view and once from port B's. The outputs windows are updated with
                    // each port's current antenna and selected profile.
                    item.RefreshState(Device.Ports['A'], Device.Ports['B'], Device);
                    item.RefreshState(Device.Ports['B'], Device.Ports['A'], Device);

                    ((frmOutputs)RadioA.Outputs).SetAntenna(Device.Ports['A'].Antenna);
                    ((frmOutputs)RadioB.Outputs).SetAntenna(Device.Ports['B'].Antenna);

                    ((frmOutputs)RadioA.Outputs).UpdateSelected(Device.Ports['A'].SelectedProfile);
                    ((frmOutputs)RadioB.Outputs).UpdateSelected(Device.Ports['B'].SelectedProfile);
                }

            }
            else if (Device.State != DeviceState.Connected)
            {
                // Once disconnected, both outputs windows are hidden but not closed, so the next
                // connect can reuse them.
                if (RadioA != null && RadioB != null)
                {
                    if (RadioA.Outputs != null) ((frmOutputs)RadioA.Outputs).Hide();
                    if (RadioB.Outputs != null) ((frmOutputs)RadioB.Outputs).Hide();
                }
            }
        }

        #region Window mechanics
        /// <summary>
        /// The window can be dragged by pressing the left mouse button anywhere on its surface.
        /// </summary>
        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
                DragMove();
        }

        /// <summary>
        /// Set only by the single-channel handler; when not null, closing switches to Device_Single
        /// with these settings.
        /// </summary>
        AntennaGenius.Classes.Device ReRoute { get; set; }

        /// <summary>
        /// A re-route closes without asking and does not save the window position. A normal close
        /// asks for confirmation only while connected, then disconnects, saves the position and
        /// returns to Main. Answering No cancels the close.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (ReRoute != null)
            {
                UserClosed = true;
                Device.Disconnect();
                Application.Current.MainWindow = new Device_Single(ReRoute);
                Application.Current.MainWindow.Show();
            }
            else
            {
                if (Device.State != DeviceState.Connected || MessageBox.Show("Are you sure you want to disconnect from " + Device.Configuration.Name + "?", "Disconnect", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.Yes) == MessageBoxResult.Yes)
                {
                    UserClosed = true;
                    Device.Disconnect();
                    App.SaveLocation(this, Config);
                    Application.Current.MainWindow = new Main();
                    Application.Current.MainWindow.Show();
                }
                else
                {
                    e.Cancel = true;
                }
            }
        }

        private void btnConfigure_Click(object sender, RoutedEventArgs e)
        {
            btnConfigure.ContextMenu.IsOpen = true;
        }

        private void Button_Minimize(object sender, RoutedEventArgs e)
        {
            WindowState = WindowState.Minimized;
        }

        private void Button_Close(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Menu entries are found by their position among the MenuItem children, so reordering them
        /// in XAML changes which entry each rule applies to.
        /// </summary>
        private void ContextMenu_Opened(object sender, RoutedEventArgs e)
        {
            var context = (ContextMenu)sender;
            var mitems = context.Items.OfType<MenuItem>().ToArray();
            mitems[0].IsChecked = Topmost;
            // Entries 1 to 3 first require a live connection; entry 3 is then worked out again
            // below.
            mitems[2].IsEnabled = mitems[3].IsEnabled = mitems[1].IsEnabled = Device.State == DeviceState.Connected;
            // Entry 3 also needs both ports known and at least one of them in LAN mode.
            mitems[3].IsEnabled = Device.State == DeviceState.Connected &&  (RadioA != null && RadioB != null && (RadioA.Mode == DeviceMode.LAN || RadioB.Mode == DeviceMode.LAN));
            // mitems[3] takes both conditions.
            mitems[3].IsEnabled &= Device.Configuration.Stack != null && Device.Configuration.Stack.Mode != StackMode.Slave;
            mitems[4].IsEnabled = true;
            mitems[5].IsEnabled = true;

        }

        private void MenuItem_AlwaysOnTop(object sender, RoutedEventArgs e)
        {
            // Toggles the window flag and the stored setting together, then saves.
            Config.Topmost = Topmost = !Topmost;
            Configuration.Current.Save();
        }

        /// <summary>
        /// Topmost is turned off while the dialog is open so the window cannot cover it, then
        /// restored. OK saves a changed static address and reboots, Retry only reboots, and any
        /// other result does nothing.
        /// </summary>
        private void MenuItem_Configuration(object sender, RoutedEventArgs e)
        {
            var frm = new frmConfiguration(Device);
            var topmost = Topmost;
            Topmost = false;
            var result = frm.ShowDialog();
            Topmost = topmost;
            switch (result)
            {
                case System.Windows.Forms.DialogResult.OK:
                    if (!frm.Config.DHCP && frm.Config.Address != Device.Address)
                    {
                        Config.Address = Device.Address = Regex.Replace(frm.Config.Address, @"0*([0-9]+)", "${1}");
                        Configuration.Current.Save();
                    }
                    Device.Reboot();
                    break;
                case System.Windows.Forms.DialogResult.Retry:
                    Device.Reboot();
                    break;
            }
        }

        private void MenuItem_FlexRadio(object sender, RoutedEventArgs e)
        {
            // The dialog is told whether the device lacks multi-channel support.
            var frm = new frmConfigurationFlex(!Device.Configuration.Version.MultiChannel);
            var topmost = Topmost;
            Topmost = false;
            frm.ShowDialog();
            Topmost = topmost;
        }

        private void Antenna_Double_PortAChange(object sender, RoutedEventArgs e)
        {
            var antenna = e.OriginalSource as Antenna_Double;
            // Available[1] gates selection for port A, and Available[2] does the same for port B
            // in Antenna_Double_PortBChange.
            if (antenna.Available[1]) Device.SelectAntenna(RadioA.Channel, (Antenna)sender);
        }

        private void Antenna_Double_PortBChange(object sender, RoutedEventArgs e)
        {
            var antenna = e.OriginalSource as Antenna_Double;
            // The same as port A's handler, but it uses the availability flag at index 2 and the
            // channel of port B.
            if (antenna.Available[2]) Device.SelectAntenna(RadioB.Channel, (Antenna)sender);
        }

        /// <summary>
        /// Nothing happens unless Upgrade returns true. The modal dialog blocks until it is closed,
        /// and then the client reconnects and the panel is redrawn.
        /// </summary>
        private void MenuItem_Upgrade(object sender, RoutedEventArgs e)
        {
            var frm = new frmUpgrade(Config);
            if (Device.Upgrade())
            {
                RefreshData();
                frm.ShowDialog();
                Device.Connect();
                RefreshData();
            }
        }

        private void MenuItem_About(object sender, RoutedEventArgs e)
        {
            var topmost = Topmost;
            Topmost = false;
            new frmAbout().ShowDialog();
            Topmost = topmost;
        }

        private void MenuItem_Information(object sender, RoutedEventArgs e)
        {
            var ipInformation = Device.GetIPInformation();
            var info = new InfoNetwork();

            info.Add(new InfoNetworkitem() { Category = "General", Name = "Identification", Description = "Device identification", Value = Device.Configuration.Ident.ToString() });
            info.Add(new InfoNetworkitem() { Category = "General", Name = "Device Name", Description = "Device name", Value = Device.Configuration.Name });
            // Uptime is read as a date whose day of year starts at 1: day 3 at 05:12:33 shows "2
            // days 05:12:33", and day 1 shows only the time.
            info.Add(new InfoNetworkitem() { Category = "General", Name = "Device Uptime", Description = "Device uptime", Value = (Device.Configuration.Version.Uptime.DayOfYear > 1 ? (Device.Configuration.Version.Uptime.DayOfYear - 1) + " days " : "") + Device.Configuration.Version.Uptime.ToString("HH:mm:ss") });
            info.Add(new InfoNetworkitem() { Category = "General", Name = "Hardware Version", Description = "Device hardware version", Value = Device.Configuration.Version.Hardware.ToString() });
            // The bootloader line is added only from version 1.6 upward.
            if (Device.Configuration.Version.Bootloader >= new Version(1, 6))
            {
                info.Add(new InfoNetworkitem() { Category = "General", Name = "Bootloader version", Description = "Device bootloader version", Value = Device.Configuration.Version.Bootloader.ToString() });
            }
            // The production date and serial number are listed only when an initialization date
            // exists.
            if (Device.Configuration.Version.Initialized != null)
            {
                info.Add(new InfoNetworkitem() { Category = "General", Name = "Manfactured", Description = "Device production date", Value = (Device.Configuration.Version.Initialized == null ? "Unknown" : Device.Configuration.Version.Initialized.Value.ToString("yyyy-MM-dd")) });
                info.Add(new InfoNetworkitem() { Category = "General", Name = "Serial Number", Description = "Device serial number", Value = Device.Configuration.Version.SerialNumber });
            }
            info.Add(new InfoNetworkitem() { Category = "General", Name = "Firmware Version", Description = "Device firmware version", Value = Device.Configuration.Version.Firmware.ToString() + (!string.IsNullOrEmpty(Device.Configuration.Version.VersionName) ? "-" + Device.Configuration.Version.VersionName : "") });
            info.Add(new InfoNetworkitem() { Category = "General", Name = "Firmware Date", Description = "Device firmware build time", Value = Device.Configuration.Version.BuildTime.ToString() });

            info.Add(new InfoNetworkitem() { Category = "Network Information", Name = "MAC Address", Description = "Device MAC address", Value = ipInformation.MAC.ToUpper() });
            info.Add(new InfoNetworkitem() { Category = "Network Information", Name = "Source", Description = "IP Source", Value = ipInformation.Mode.ToString() });
            info.Add(new InfoNetworkitem() { Category = "Network Information", Name = "IP Address", Description = "Interface IPv4 address", Value = ipInformation.IPAddress.ToString() });
            info.Add(new InfoNetworkitem() { Category = "Network Information", Name = "Subnet Mask", Description = "Interface subnet mask", Value = ipInformation.Subnet.ToString() });
            info.Add(new InfoNetworkitem() { Category = "Network Information", Name = "Default Gateway", Description = "Interface default gateway", Value = ipInformation.Gateway.ToString() });

            info.Add(new InfoNetworkitem() { Category = "Port A", Name = "Mode", Description = "Port A mode", Value = Device.Ports['A'].Mode.ToString() });
            // The "Band_" prefix is removed from the enum name, so "Band_X" is shown as "X".
            info.Add(new InfoNetworkitem() { Category = "Port A", Name = "Band", Description = "Port A band", Value = Device.Ports['A'].Band.ToString().Replace("Band_", "") });
            // Port B is listed only when the device reports it.
            if (Device.Ports.ContainsKey('B'))
            {
                info.Add(new InfoNetworkitem() { Category = "Port B", Name = "Mode", Description = "Port B mode", Value = Device.Ports['B'].Mode.ToString() });
                info.Add(new InfoNetworkitem() { Category = "Port B", Name = "Band", Description = "Port B band", Value = Device.Ports['B'].Band.ToString().Replace("Band_", "") });
            }

            new frmProperties("Device Information", info).ShowDialog();
        }

        /// <summary>
        /// The outputs windows are closed together with this window, so none stays open after it.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            if (RadioA != null && RadioA.Outputs != null) ((frmOutputs)RadioA.Outputs).Close();
            if (RadioB != null && RadioB.Outputs != null) ((frmOutputs)RadioB.Outputs).Close();
        }

        /// <summary>
        /// Minimizing or restoring this window does the same to both outputs windows; the maximized
        /// state is not passed on.
        /// </summary>
        private void Window_StateChanged(object sender, EventArgs e)
        {
            switch (WindowState)
            {
                case WindowState.Minimized:
                    if (RadioA != null && RadioA.Outputs != null) ((frmOutputs)RadioA.Outputs).WindowState = System.Windows.Forms.FormWindowState.Minimized;
                    if (RadioB != null && RadioB.Outputs != null) ((frmOutputs)RadioB.Outputs).WindowState = System.Windows.Forms.FormWindowState.Minimized;
                    break;
                case WindowState.Normal:
                    if (RadioA != null && RadioA.Outputs != null) ((frmOutputs)RadioA.Outputs).WindowState = System.Windows.Forms.FormWindowState.Normal;
                    if (RadioB != null && RadioB.Outputs != null) ((frmOutputs)RadioB.Outputs).WindowState = System.Windows.Forms.FormWindowState.Normal;
                    break;
                default:
                    break;
            }
        }
        #endregion
    }


}
