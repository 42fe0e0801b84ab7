/*
 * Dialog for entering or editing a device's name, address, port and mode, with the fields bound
 * through DataContext to a working copy held in Device. The caller reads Device after ShowDialog
 * returns true. The discover button can fill that copy from a device picked in a separate
 * discovery form.
 */
using System.Windows;

namespace JalviRio.ZalveRex.AntennaGenius.Panel
{
    /// <summary>
    /// Interaction logic for DeviceAddEdit.xaml
    /// </summary>
    public partial class DeviceAddEdit : Window
    {
        public Classes.Device Device { get; set; }

        public DeviceAddEdit(Classes.Device device)
        {
            // A null argument means adding, with port 9007 and "Port A" preset. Otherwise the
            // fields are copied into a new object, so a cancelled edit leaves the caller's
            // instance unchanged.
            this.Device = device == null ? new Classes.Device()
            {
                Port = 9007,
                Mode = "Port A"
            } : new Classes.Device()
            {
                Name = device.Name,
                Address = device.Address,
                Port = device.Port,
                Mode = device.Mode
            };

            this.InitializeComponent();
            this.lblName.Content = device == null ? "Add a new device" : "Edit device";
            this.DataContext = this.Device;
        }

        private void Window_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (e.ChangedButton == System.Windows.Input.MouseButton.Left)
                DragMove();
        }

        private void Button_Close(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }

        private void Button_Discover(object sender, RoutedEventArgs e)
        {
            var discovery = new frmDiscover();
            if (discovery.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                var device = discovery.Device;

                // Trailing whitespace is trimmed from the discovered name, and the address and
                // port come from the discovered endpoint.
                this.Device.Name = device.Name.TrimEnd();
                this.Device.Address = device.EndPoint.Address.ToString();
                this.Device.Port = device.EndPoint.Port;

                // Clearing and then resetting DataContext makes every binding re-read the values
                // just written.
                this.DataContext = null;
                this.DataContext = this.Device;
            }
            discovery.Dispose();
        }
    }
}
