using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using JalviRio.ZalveRex.AntennaGenius.Client;

namespace JalviRio.ZalveRex.AntennaGenius.Panel
{
    /// <summary>
    /// Lists the units that discovery finds, kept current while the dialog is open.
    /// </summary>
    public class frmDiscover : XtraForm
    {
        private ListBox devicesList;
        private Button okButton;
        private Button cancelButton;
        private IContainer components = null;

        public DeviceInfo Device { get; private set; }

        public frmDiscover()
        {
            InitializeComponent();
            this.Icon = Properties.Resources.logo_signature;

            foreach (var device in Discovery.Devices)
                devicesList.Items.Add(device);
            Discovery.DeviceDiscovered += Discovery_DeviceDiscovered;
            Discovery.DeviceRemoved += Discovery_DeviceRemoved;
        }

        private void Discovery_DeviceDiscovered(DeviceInfo device)
        {
            devicesList.Items.Add(device);
        }

        private void Discovery_DeviceRemoved(DeviceInfo device)
        {
            devicesList.Items.Remove(device);
        }

        private void frmDiscover_FormClosed(object sender, FormClosedEventArgs e)
        {
            Discovery.DeviceDiscovered -= Discovery_DeviceDiscovered;
            Discovery.DeviceRemoved -= Discovery_DeviceRemoved;
        }

        private void devicesList_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            okButton.Enabled = devicesList.SelectedItem != null;
        }

        private void okButton_Click(object sender, System.EventArgs e)
        {
            Device = (DeviceInfo)devicesList.SelectedItem;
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
            this.devicesList = new System.Windows.Forms.ListBox();
            this.okButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.SuspendLayout();

            this.devicesList.Location = new System.Drawing.Point(12, 12);
            this.devicesList.Name = "devicesList";
            this.devicesList.Size = new System.Drawing.Size(300, 147);
            this.devicesList.TabIndex = 0;
            this.devicesList.SelectedIndexChanged += new System.EventHandler(this.devicesList_SelectedIndexChanged);

            this.okButton.Enabled = false;
            this.okButton.Location = new System.Drawing.Point(156, 168);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(75, 23);
            this.okButton.TabIndex = 1;
            this.okButton.Text = "OK";
            this.okButton.Click += new System.EventHandler(this.okButton_Click);

            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Location = new System.Drawing.Point(237, 168);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(75, 23);
            this.cancelButton.TabIndex = 2;
            this.cancelButton.Text = "Cancel";

            this.AcceptButton = this.okButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(324, 203);
            this.Controls.Add(this.devicesList);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.cancelButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmDiscover";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Discover Antenna Genius";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.frmDiscover_FormClosed);
            this.ResumeLayout(false);
        }
    }
}
