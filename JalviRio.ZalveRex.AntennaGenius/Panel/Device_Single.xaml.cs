/*
 * Panel for one antenna switch. The constructor creates a client Device from the saved settings,
 * wires its events and connects, and later screen updates flow from those events. On connect it
 * builds one control per antenna, picks which port (A or B) this panel follows in Radio, and
 * attaches an outputs form to that port. RefreshAntennas then shows only antennas matching that
 * port's band, and RefreshData updates the status labels and overlay. Menu handlers open settings,
 * upgrade, information and about dialogs, and closing the panel disconnects and returns to Main.
 */
using System;
using System.Linq;
using Device = JalviRio.ZalveRex.AntennaGenius.Client.Device;

namespace JalviRio.ZalveRex.AntennaGenius.Panel
{
    /// <summary>
    /// Interaction logic for Device_Single.xaml
    /// </summary>
    public partial class Device_Single
    {
        /// <summary>
        /// Saved settings for this device; Topmost and Address changes are written back here before
        /// the configuration is saved.
        /// </summary>
        public Classes.Device Config { get; set; }

        public Device Device { get; set; }

        private bool UserClosed { get; set; }

        /// <summary>
        /// Saved port choice; only the text "Port A" is tested, and any other value asks for port
        /// B.
        /// </summary>
        private string Mode { get; set; }

        /// <summary>
        /// The port this panel follows, chosen once the device connects; it is null until then,
        /// which RefreshData and Window_Closed check for.
        /// </summary>
        private Client.Port Radio { get; set; }

        public Device_Single(Classes.Device device)
        {
            this.InitializeComponent();
            this.Config = device;
            App.CurrentConfig = device;

            this.Topmost = device.Topmost;
            this.Title = string.Format("Antenna Genius - {0}", device.Name);

            // A stored position of 0,0 is treated as never saved, which leaves the default startup
            // location in place.
            if (device.Location_X != 0 || device.Location_Y != 0)
            {
                this.WindowStartupLocation = System.Windows.WindowStartupLocation.Manual;
                this.Left = device.Location_X;
                this.Top = device.Location_Y;
            }

            // The overlay stays visible until RefreshData sees a connected state.
            this.blurGrid.Visibility = System.Windows.Visibility.Visible;

            this.Mode = device.Mode;

            this.lblName.Content = device.Name;
            App.Device = this.Device = new Device(device.Address, device.Port);
            // Handlers are attached before Connect is called, so any event it raises already
            // reaches them. The error handler passes its sender, cast to Exception, so that
            // exception's message replaces the status text.
            this.Device.OnError += (ss, ee) =>
            {
                this.RefreshData(ss as Exception);
            };

            this.Device.OnStateChanged += (ss, ee) => this.RefreshData();
            this.Device.OnConnected += (ss, ee) =>
            {
                this.CreateAntennas();

                // Worked cases: a saved mode of "Port A" gives port A. Any other mode gives port B
                // only when the version reports MultiChannel, and otherwise falls back to A.
                this.Radio = this.Mode == "Port A" ? this.Device.Ports['A'] : (!this.Device.Configuration.Version.MultiChannel ? this.Device.Ports['A'] : this.Device.Ports['B']);

                this.lblName.Content = this.Device.Configuration.Name;
                this.lblName.ToolTip = this.Radio == this.Device.Ports['A'] ? "Port A" : "Port B";
                // The FlexRadio setting passed matches the chosen port: FlexRadioA for A,
                // FlexRadioB for B.
                this.Device.SetFlexRadio(this.Radio, this.Radio == this.Device.Ports['A'] ? device.FlexRadioA : device.FlexRadioB);

                this.RefreshAntennas();

                // The outputs form is created only once per port, so a later reconnect reuses it.
                // Its position is restored from OML_X/OML_Y and saved back when the form closes.
                if (Radio.Outputs == null)
                {
                    var oml = new frmOutputs(null, false);

                    oml.FormClosing += (sss, eee) =>
                    {
                        device.OML_X = oml.Left;
                        device.OML_Y = oml.Top;

                        Classes.Configuration.Current.Save();
                    };

                    oml.Left = device.OML_X;
                    oml.Top = device.OML_Y;

                    // 0,0 again means no saved position, so the form is centred on screen.
                    if (oml.Left == 0 && oml.Top == 0)
                        oml.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;

                    Radio.Outputs = oml;
                }
            };
            // Status updates redraw only while connected. Band changes redraw the antennas only
            // when the sender is the port this panel follows.
            this.Device.OnStatusUpdated += (ss, ee) => { if (this.Device.State == Client.DeviceState.Connected) this.RefreshData(); };
            this.Device.OnBandChanged += (ss, ee) =>
            {
                if ((Client.Port)ss == this.Radio)
                    this.RefreshAntennas();
            };

            // The first RefreshData runs as soon as Connect returns and shows whatever state the
            // client is in at that point.
            this.Device.Connect();
            this.RefreshData();
        }

        /// <summary>
        /// Builds one hidden control per antenna, tagging each with its 1-based number.
        /// RefreshAntennas uses that tag as the key into Device.Antennas and sets each control's
        /// visibility and position.
        /// </summary>
        private void CreateAntennas()
        {
            this.antennas.Children.Clear();
            for (int i = 0; i < this.Device.Antennas.Count; i++)
            {
                var antenna = new Controls.Antenna_Single()
                {
                    HorizontalAlignment = System.Windows.HorizontalAlignment.Left,
                    VerticalAlignment = System.Windows.VerticalAlignment.Top,
                    Visibility = System.Windows.Visibility.Hidden,
                    Width = 84,
                    Height = 39,
                    Tag = i + 1
                };
                antenna.MouseLeftButtonDown += Antenna_Single_MouseLeftButtonDown;

                this.antennas.Children.Add(antenna);
            }

            this.Width = 106;
        }

        /// <summary>
        /// Shows antennas whose Bands include the port's current band, plus the antenna currently
        /// selected on the port even when it is off band. Visible controls are stacked downward 44
        /// units apart.
        /// </summary>
        private void RefreshAntennas()
        {
            int visible = 0;
            foreach (var item in this.antennas.Children.OfType<Controls.Antenna_Single>())
            {
                item.Visibility = System.Windows.Visibility.Hidden;

                // Any failure while looking up or assigning an antenna leaves that control hidden,
                // and the loop moves on to the next one.
                try
                {
                    var antenna = this.Device.Antennas[(int)item.Tag];
                    item.SetAntenna(antenna);

                    if (antenna.Bands.HasFlag(this.Radio.Band) || (this.Radio.Antenna != null && this.Radio.Antenna == antenna))
                    {
                        // The top margin grows by 44 per visible control: the first sits at 10,
                        // the second at 54, the third at 98.
                        item.Margin = new System.Windows.Thickness(10, visible++ * 44 + 10, 0, 0);
                        item.Visibility = System.Windows.Visibility.Visible;
                    }
                }
                catch (System.Exception) { }
            }

            // At least one row of height is kept. Three visible antennas give 3*44+15+87 = 234,
            // and none gives the same height as one, 146.
            if (visible == 0) visible = 1;
            this.Height = visible * 44 + 15 + 87;
        }

        /// <summary>
        /// Redraws status, mode, band and antenna state from the client; an exception passed in
        /// from OnError replaces the status text.
        /// </summary>
        private void RefreshData(Exception ex = null)
        {
            // The overlay covers the panel while disconnected, or while the device's stack reports
            // Slave mode, in which case the status text says so instead of showing the state.
            this.blurGrid.Visibility = this.Device.State != Client.DeviceState.Connected || (this.Device.Configuration.Stack != null && this.Device.Configuration.Stack.Mode == Client.StackMode.Slave) ? System.Windows.Visibility.Visible : System.Windows.Visibility.Hidden;
            this.lblStatus.Text = (this.Device.Configuration.Stack != null && this.Device.Configuration.Stack.Mode == Client.StackMode.Slave) ? "Antena Genius is in Slave mode" : this.Device.State.ToString();

            if (ex is Exception)
                this.lblStatus.Text = ex.Message;

            // Port details are drawn only once a port is chosen and the client is connected; when
            // disconnected, the outputs form is hidden instead.
            if (this.Radio != null && this.Device.State == Client.DeviceState.Connected)
            {
                this.lblRadioMode.Content = this.Radio.Mode.ToString();
                // The band label shows the name the device's configuration gives for the port's
                // current band.
                this.lblRadioBand.Content = this.Device.Configuration.Bands[this.Radio.Band].Name;

                if (this.Radio.Mode == Client.DeviceMode.LAN ? false : false)
                {
                    this.lblRadioBand.Foreground = System.Windows.Media.Brushes.Green;
                    this.lblRadioBand.ToolTip = "Active band: " + this.lblRadioBand.Content?.ToString() + "\nConnected to FlexRadio";
                }
                else
                {
                    this.lblRadioBand.Foreground = System.Windows.Media.Brushes.Black;
                    this.lblRadioBand.ToolTip = "Radio band";
                }

                // A red name marks the followed port as inhibited.
                this.lblName.Foreground = this.Radio.Inhibited ? System.Windows.Media.Brushes.Red : System.Windows.Media.Brushes.White;

                foreach (var item in this.antennas.Children.OfType<Controls.Antenna_Single>())
                {
                    item.RefreshState(this.Radio, this.Device);
                    (this.Radio.Outputs as frmOutputs).SetAntenna(this.Radio.Antenna);
                    (this.Radio.Outputs as frmOutputs).UpdateSelected(this.Radio.SelectedProfile);
                }
            }
            else if (this.Device.State != Client.DeviceState.Connected)
            {
                /// hide outputs
                if (this.Radio != null)
                {
                    if (this.Radio.Outputs != null)
                        (this.Radio.Outputs as frmOutputs).Hide();
                }

            }
        }

        private void Window_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (e.ChangedButton == System.Windows.Input.MouseButton.Left)
                this.DragMove();
        }

        /// <summary>
        /// Closing while connected asks for confirmation, and answering No cancels the close.
        /// Otherwise, or when not connected, the client disconnects and a new Main window becomes
        /// the application's main window.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (this.Device.State == Client.DeviceState.Connected && System.Windows.MessageBox.Show("Are you sure you want to disconnect from " + this.Device.Configuration.Name + "?", "Disconnect", System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Question, System.Windows.MessageBoxResult.Yes) != System.Windows.MessageBoxResult.Yes)
                e.Cancel = true;
            else
            {
                this.Device.Disconnect();

                System.Windows.Application.Current.MainWindow = new Main();
                System.Windows.Application.Current.MainWindow.Show();
            }
        }

        private void btnConfigure_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            this.btnConfigure.ContextMenu.IsOpen = true;
        }

        private void Button_Minimize(object sender, System.Windows.RoutedEventArgs e)
        {
            this.WindowState = System.Windows.WindowState.Minimized;
        }

        private void Button_Close(object sender, System.Windows.RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Menu items are addressed by position in menu order. Item 0 mirrors Topmost, and items 1
        /// and 2 need a connection. Item 3 needs a connection, a port in LAN mode and a stack that
        /// is present and not Slave. Items 4 and 5 are always enabled.
        /// </summary>
        private void ContextMenu_Opened(object sender, System.Windows.RoutedEventArgs e)
        {
            var context = (System.Windows.Controls.ContextMenu)sender;
            var mitems = context.Items.OfType<System.Windows.Controls.MenuItem>().ToArray();

            mitems[0].IsChecked = this.Topmost;
            mitems[1].IsEnabled = mitems[2].IsEnabled = mitems[3].IsEnabled = this.Device.State == Client.DeviceState.Connected;
            mitems[3].IsEnabled = this.Device.State == Client.DeviceState.Connected && this.Radio != null && this.Radio.Mode == Client.DeviceMode.LAN;
            // Item 3 takes both conditions.
            mitems[3].IsEnabled &= this.Device.Configuration.Stack != null && this.Device.Configuration.Stack.Mode != Client.StackMode.Slave;
            mitems[4].IsEnabled = true;
            mitems[5].IsEnabled = true;
        }

        private void MenuItem_AlwaysOnTop(object sender, System.Windows.RoutedEventArgs e)
        {
            // The window and the saved Topmost flag are flipped together, then the configuration
            // is saved.
            this.Config.Topmost = this.Topmost = !this.Topmost;
            Classes.Configuration.Current.Save();
        }

        private void Antenna_Single_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            var antenna = (Controls.Antenna_Single)sender;
            // Clicks on unavailable antennas are ignored; a selection goes to the followed port's
            // channel.
            if (antenna.Available)
                this.Device.SelectAntenna(this.Radio.Channel, antenna.Antenna);
        }

        private void MenuItem_Configuration(object sender, System.Windows.RoutedEventArgs e)
        {
            var config = new frmConfiguration(this.Device);
            // Topmost is cleared while the modal dialog is open and restored afterwards, so the
            // dialog is not held behind this window.
            bool topmost = this.Topmost;
            this.Topmost = false;
            var result = config.ShowDialog();
            this.Topmost = topmost;
            switch (result)
            {
                case System.Windows.Forms.DialogResult.OK:
                    if (!config.Config.DHCP && config.Config.Address != this.Device.Address)
                    {
                        this.Config.Address = this.Device.Address = System.Text.RegularExpressions.Regex.Replace(config.Config.Address, "0*([0-9]+)", "${1}");
                        Classes.Configuration.Current.Save();
                    }
                    this.Device.Reboot();
                    break;
                case System.Windows.Forms.DialogResult.Retry:
                    this.Device.Reboot();
                    break;
            }
        }

        private void MenuItem_FlexRadio(object sender, System.Windows.RoutedEventArgs e)
        {
            // The dialog is told whether the device is single-channel; its result is not acted on.
            var rigconfig = new frmConfigurationFlex(!this.Device.Configuration.Version.MultiChannel);
            bool topmost = this.Topmost;
            this.Topmost = false;
            if (rigconfig.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
            }

            this.Topmost = topmost;
        }

        private void MenuItem_Upgrade(object sender, System.Windows.RoutedEventArgs e)
        {
            // The upgrade runs only when Device.Upgrade returns true. The upgrade dialog is then
            // shown modally, and the client reconnects after it closes.
            var upgrade = new frmUpgrade(this.Config);
            if (this.Device.Upgrade())
            {
                this.RefreshData();
                upgrade.ShowDialog();

                this.Device.Connect();
                this.RefreshData();
            }
        }

        private void MenuItem_About(object sender, System.Windows.RoutedEventArgs e)
        {
            bool topmost = this.Topmost;
            this.Topmost = false;
            new frmAbout().ShowDialog();
            this.Topmost = topmost;
        }

        private void MenuItem_Information(object sender, System.Windows.RoutedEventArgs e)
        {
            var info = this.Device.GetIPInformation();
            // Rows are grouped by Category. Uptime shows DayOfYear minus 1 as days, so DayOfYear 3
            // at 04:05:06 reads "2 days 04:05:06", and day 1 shows only the time.
            var list = new Classes.InfoNetwork()
            {
                new Classes.InfoNetworkitem()
                {
                    Category = "General",
                    Name = "Identification",
                    Description = "Device identification",
                    Value = this.Device.Configuration.Ident.ToString()
                },
                new Classes.InfoNetworkitem()
                {
                    Category = "General",
                    Name = "Device Name",
                    Description = "Device name",
                    Value = this.Device.Configuration.Name
                },
                new Classes.InfoNetworkitem()
                {
                    Category = "General",
                    Name = "Device Uptime",
                    Description = "Device uptime",
                    Value = (this.Device.Configuration.Version.Uptime.DayOfYear > 1 ? (this.Device.Configuration.Version.Uptime.DayOfYear - 1).ToString() + " days " : "") + this.Device.Configuration.Version.Uptime.ToString("HH:mm:ss")
                },
                new Classes.InfoNetworkitem()
                {
                    Category = "General",
                    Name = "Hardware Version",
                    Description = "Device hardware version",
                    Value = this.Device.Configuration.Version.Hardware.ToString()
                }
            };

            // The bootloader row appears only from version 1.6 up; the production date and serial
            // number appear only when Initialized has a value.
            if (this.Device.Configuration.Version.Bootloader >= new System.Version(1, 6))
            {
                list.Add(new Classes.InfoNetworkitem()
                {
                    Category = "General",
                    Name = "Bootloader version",
                    Description = "Device bootloader version",
                    Value = this.Device.Configuration.Version.Bootloader.ToString()
                });
            }

            if (this.Device.Configuration.Version.Initialized.HasValue)
            {
                list.Add(new Classes.InfoNetworkitem()
                {
                    Category = "General",
                    Name = "Manfactured",
                    Description = "Device production date",
                    Value = this.Device.Configuration.Version.Initialized == null ? "Unknown" : this.Device.Configuration.Version.Initialized.Value.ToString("yyyy-MM-dd")
                });
                list.Add(new Classes.InfoNetworkitem()
                {
                    Category = "General",
                    Name = "Serial Number",
                    Description = "Device serial number",
                    Value = this.Device.Configuration.Version.SerialNumber
                });
            }

            list.Add(new Classes.InfoNetworkitem()
            {
                Category = "General",
                Name = "Firmware Version",
                Description = "Device firmware version",
                Value = this.Device.Configuration.Version.Firmware.ToString() + (!string.IsNullOrEmpty(this.Device.Configuration.Version.VersionName) ? "-" + this.Device.Configuration.Version.VersionName : "")
            });
            list.Add(new Classes.InfoNetworkitem()
            {
                Category = "General",
                Name = "Firmware Date",
                Description = "Device firmware build time",
                Value = this.Device.Configuration.Version.BuildTime.ToString()
            });

            list.Add(new Classes.InfoNetworkitem()
            {
                Category = "Network Information",
                Name = "MAC Address",
                Description = "Device MAC address",
                Value = info.MAC.ToUpper()
            });
            list.Add(new Classes.InfoNetworkitem()
            {
                Category = "Network Information",
                Name = "Source",
                Description = "IP Source",
                Value = info.Mode.ToString()
            });
            list.Add(new Classes.InfoNetworkitem()
            {
                Category = "Network Information",
                Name = "IP Address",
                Description = "Interface IPv4 address",
                Value = info.IPAddress.ToString()
            });
            list.Add(new Classes.InfoNetworkitem()
            {
                Category = "Network Information",
                Name = "Subnet Mask",
                Description = "Interface subnet mask",
                Value = info.Subnet.ToString()
            });
            list.Add(new Classes.InfoNetworkitem()
            {
                Category = "Network Information",
                Name = "Default Gateway",
                Description = "Interface default gateway",
                Value = info.Gateway.ToString()
            });

            list.Add(new Classes.InfoNetworkitem()
            {
                Category = "Port A",
                Name = "Mode",
                Description = "Port A mode",
                Value = this.Device.Ports['A'].Mode.ToString()
            });
            // Band enum names lose their "Band_" prefix for display.
            list.Add(new Classes.InfoNetworkitem()
            {
                Category = "Port A",
                Name = "Band",
                Description = "Port A band",
                Value = this.Device.Ports['A'].Band.ToString().Replace("Band_", "")
            });

            // Port B rows are added only when the device reports a port B.
            if (this.Device.Ports.ContainsKey('B'))
            {
                list.Add(new Classes.InfoNetworkitem()
                {
                    Category = "Port B",
                    Name = "Mode",
                    Description = "Port B mode",
                    Value = this.Device.Ports['B'].Mode.ToString()
                });
                list.Add(new Classes.InfoNetworkitem()
                {
                    Category = "Port B",
                    Name = "Band",
                    Description = "Port B band",
                    Value = this.Device.Ports['B'].Band.ToString().Replace("Band_", "")
                });
            }

            new frmProperties("Device Information", list).ShowDialog();
        }

        /// <summary>
        /// Closing the panel also closes the outputs form attached to its port.
        /// </summary>
        private void Window_Closed(object sender, System.EventArgs e)
        {
            if (this.Radio != null && this.Radio.Outputs != null)
                (this.Radio.Outputs as frmOutputs).Close();
        }
    }
}
