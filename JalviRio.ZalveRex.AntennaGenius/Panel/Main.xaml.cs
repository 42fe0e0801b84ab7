using System.Windows;

namespace JalviRio.ZalveRex.AntennaGenius.Panel
{
    /// <summary>
    /// Interaction logic for Main.xaml: the saved units, and the panel that connects to one.
    /// </summary>
    public partial class Main : Window
    {
        public Main()
        {
            this.InitializeComponent();
            this.RefreshList();
        }

        private void RefreshList()
        {
            this.lstDevices.ItemsSource = null;
            this.lstDevices.ItemsSource = Classes.Configuration.Current.Devices;
        }

        /// <summary>
        /// Opens the panel of a unit: Device_Single for one port, Device_Double for both. The panel
        /// becomes the main window before this one closes, so the application keeps running.
        /// </summary>
        public void DoConnect(Classes.Device device)
        {
            Window panel = device.Mode == "Port A" || device.Mode == "Port B" ? (Window)new Device_Single(device) : new Device_Double(device);
            Application.Current.MainWindow = panel;
            panel.Show();
            this.Close();
        }

        private void Button_Add(object sender, RoutedEventArgs e)
        {
            var edit = new DeviceAddEdit(null) { Owner = this };
            if (edit.ShowDialog() == true)
            {
                Classes.Configuration.Current.Devices.Add(edit.Device);
                Classes.Configuration.Current.Save();
                this.RefreshList();
            }
        }

        /// <summary>
        /// DeviceAddEdit edits a copy, which is taken over on Save.
        /// </summary>
        private void Button_Edit(object sender, RoutedEventArgs e)
        {
            var device = this.lstDevices.SelectedItem as Classes.Device;
            if (device == null)
                return;

            var edit = new DeviceAddEdit(device) { Owner = this };
            if (edit.ShowDialog() == true)
            {
                device.Name = edit.Device.Name;
                device.Address = edit.Device.Address;
                device.Port = edit.Device.Port;
                device.Mode = edit.Device.Mode;
                Classes.Configuration.Current.Save();
                this.RefreshList();
            }
        }

        private void Button_Connect(object sender, RoutedEventArgs e)
        {
            var device = this.lstDevices.SelectedItem as Classes.Device;
            if (device != null)
                this.DoConnect(device);
        }

        private void lstDevices_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            this.Button_Connect(sender, e);
        }

        private void Window_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (e.ChangedButton == System.Windows.Input.MouseButton.Left)
                this.DragMove();
        }

        private void Button_Close(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
