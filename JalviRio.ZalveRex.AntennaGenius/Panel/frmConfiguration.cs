using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors;

namespace JalviRio.ZalveRex.AntennaGenius.Panel
{
    /// <summary>
    /// The unit's name and network settings. Save sends them (the unit takes them at its next
    /// reboot) and returns OK; Reboot returns Retry.
    /// </summary>
    public class frmConfiguration : XtraForm
    {
        /// <summary>
        /// The values entered, the addresses as text.
        /// </summary>
        public class Settings
        {
            public string Name { get; set; }
            public bool DHCP { get; set; }
            public string Address { get; set; }
            public string Subnet { get; set; }
            public string Gateway { get; set; }
        }

        private Label nameLabel;
        private TextBox nameTextBox;
        private CheckBox dhcpCheckBox;
        private Label addressLabel;
        private TextBox addressTextBox;
        private Label subnetLabel;
        private TextBox subnetTextBox;
        private Label gatewayLabel;
        private TextBox gatewayTextBox;
        private Label warningLabel;
        private Button saveButton;
        private Button rebootButton;
        private Button cancelButton;
        private IContainer components = null;

        public Client.Device Device { get; private set; }
        public Settings Config { get; private set; }

        public frmConfiguration(Client.Device device)
        {
            Device = device;

            InitializeComponent();
            this.Icon = Properties.Resources.logo_signature;

            nameTextBox.Text = device.Configuration.Name;
            dhcpCheckBox.Checked = device.Configuration.DHCP;
            addressTextBox.Text = device.Configuration.Address.ToString();
            subnetTextBox.Text = device.Configuration.Subnet.ToString();
            gatewayTextBox.Text = device.Configuration.Gateway.ToString();
        }

        /// <summary>
        /// Four numbers from 0 to 255, separated by dots.
        /// </summary>
        private static bool IsAddress(string text)
        {
            string[] parts = text.Trim().Split('.');
            return parts.Length == 4 && parts.All(it => it.Length > 0 && it.Length <= 3 && it.All(char.IsDigit) && int.Parse(it) <= 255);
        }

        private void saveButton_Click(object sender, System.EventArgs e)
        {
            warningLabel.Visible = !new[] { addressTextBox, subnetTextBox, gatewayTextBox }.All(it => IsAddress(it.Text));
            if (warningLabel.Visible)
                return;

            Config = new Settings()
            {
                Name = nameTextBox.Text,
                DHCP = dhcpCheckBox.Checked,
                Address = addressTextBox.Text.Trim(),
                Subnet = subnetTextBox.Text.Trim(),
                Gateway = gatewayTextBox.Text.Trim()
            };
            Device.SetConfiguration(Config.Name, Config.DHCP, Config.Address, Config.Subnet, Config.Gateway);
            DialogResult = DialogResult.OK;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.nameLabel = new System.Windows.Forms.Label();
            this.nameTextBox = new System.Windows.Forms.TextBox();
            this.dhcpCheckBox = new System.Windows.Forms.CheckBox();
            this.addressLabel = new System.Windows.Forms.Label();
            this.addressTextBox = new System.Windows.Forms.TextBox();
            this.subnetLabel = new System.Windows.Forms.Label();
            this.subnetTextBox = new System.Windows.Forms.TextBox();
            this.gatewayLabel = new System.Windows.Forms.Label();
            this.gatewayTextBox = new System.Windows.Forms.TextBox();
            this.warningLabel = new System.Windows.Forms.Label();
            this.saveButton = new System.Windows.Forms.Button();
            this.rebootButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.SuspendLayout();

            this.nameLabel.Location = new System.Drawing.Point(12, 15);
            this.nameLabel.Name = "nameLabel";
            this.nameLabel.Size = new System.Drawing.Size(70, 13);
            this.nameLabel.Text = "Name";
            this.nameTextBox.Location = new System.Drawing.Point(88, 12);
            this.nameTextBox.Name = "nameTextBox";
            this.nameTextBox.Size = new System.Drawing.Size(160, 20);
            this.nameTextBox.TabIndex = 0;

            this.dhcpCheckBox.Location = new System.Drawing.Point(88, 38);
            this.dhcpCheckBox.Name = "dhcpCheckBox";
            this.dhcpCheckBox.Size = new System.Drawing.Size(160, 17);
            this.dhcpCheckBox.TabIndex = 1;
            this.dhcpCheckBox.Text = "DHCP";

            this.addressLabel.Location = new System.Drawing.Point(12, 64);
            this.addressLabel.Name = "addressLabel";
            this.addressLabel.Size = new System.Drawing.Size(70, 13);
            this.addressLabel.Text = "Address";
            this.addressTextBox.Location = new System.Drawing.Point(88, 61);
            this.addressTextBox.Name = "addressTextBox";
            this.addressTextBox.Size = new System.Drawing.Size(160, 20);
            this.addressTextBox.TabIndex = 2;

            this.subnetLabel.Location = new System.Drawing.Point(12, 90);
            this.subnetLabel.Name = "subnetLabel";
            this.subnetLabel.Size = new System.Drawing.Size(70, 13);
            this.subnetLabel.Text = "Subnet";
            this.subnetTextBox.Location = new System.Drawing.Point(88, 87);
            this.subnetTextBox.Name = "subnetTextBox";
            this.subnetTextBox.Size = new System.Drawing.Size(160, 20);
            this.subnetTextBox.TabIndex = 3;

            this.gatewayLabel.Location = new System.Drawing.Point(12, 116);
            this.gatewayLabel.Name = "gatewayLabel";
            this.gatewayLabel.Size = new System.Drawing.Size(70, 13);
            this.gatewayLabel.Text = "Gateway";
            this.gatewayTextBox.Location = new System.Drawing.Point(88, 113);
            this.gatewayTextBox.Name = "gatewayTextBox";
            this.gatewayTextBox.Size = new System.Drawing.Size(160, 20);
            this.gatewayTextBox.TabIndex = 4;

            this.warningLabel.ForeColor = System.Drawing.Color.Red;
            this.warningLabel.Location = new System.Drawing.Point(12, 140);
            this.warningLabel.Name = "warningLabel";
            this.warningLabel.Size = new System.Drawing.Size(236, 14);
            this.warningLabel.Text = "Please enter valid IPv4 addresses";
            this.warningLabel.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            this.warningLabel.Visible = false;

            this.saveButton.Location = new System.Drawing.Point(12, 160);
            this.saveButton.Name = "saveButton";
            this.saveButton.Size = new System.Drawing.Size(75, 23);
            this.saveButton.TabIndex = 5;
            this.saveButton.Text = "Save";
            this.saveButton.Click += new System.EventHandler(this.saveButton_Click);

            this.rebootButton.DialogResult = System.Windows.Forms.DialogResult.Retry;
            this.rebootButton.Location = new System.Drawing.Point(93, 160);
            this.rebootButton.Name = "rebootButton";
            this.rebootButton.Size = new System.Drawing.Size(75, 23);
            this.rebootButton.TabIndex = 6;
            this.rebootButton.Text = "Reboot";

            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Location = new System.Drawing.Point(173, 160);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(75, 23);
            this.cancelButton.TabIndex = 7;
            this.cancelButton.Text = "Cancel";

            this.AcceptButton = this.saveButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(260, 195);
            this.Controls.Add(this.nameLabel);
            this.Controls.Add(this.nameTextBox);
            this.Controls.Add(this.dhcpCheckBox);
            this.Controls.Add(this.addressLabel);
            this.Controls.Add(this.addressTextBox);
            this.Controls.Add(this.subnetLabel);
            this.Controls.Add(this.subnetTextBox);
            this.Controls.Add(this.gatewayLabel);
            this.Controls.Add(this.gatewayTextBox);
            this.Controls.Add(this.warningLabel);
            this.Controls.Add(this.saveButton);
            this.Controls.Add(this.rebootButton);
            this.Controls.Add(this.cancelButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmConfiguration";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Device configuration";
            this.ResumeLayout(false);
        }
    }
}
