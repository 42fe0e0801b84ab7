using System.ComponentModel;
using System.IO;
using System.Windows.Forms;
using DevExpress.XtraEditors;

namespace JalviRio.ZalveRex.AntennaGenius.Panel
{
    /// <summary>
    /// Sends a firmware file to a unit in upgrade mode and says how it went.
    /// </summary>
    public class frmUpgrade : XtraForm
    {
        private Label statusLabel;
        private Button uploadButton;
        private Button closeButton;
        private IContainer components = null;

        public frmUpgrade(Classes.Device config)
        {
            InitializeComponent();
            this.Icon = Properties.Resources.logo_signature;

            this.Text = "Firmware upgrade - " + config.Name;
        }

        private void uploadButton_Click(object sender, System.EventArgs e)
        {
            using (var dialog = new OpenFileDialog() { Title = "Firmware file" })
            {
                if (dialog.ShowDialog(this) != DialogResult.OK)
                    return;

                statusLabel.Text = "Sending " + Path.GetFileName(dialog.FileName) + "...";
                statusLabel.Refresh();
                statusLabel.Text = App.Device.UploadFirmware(File.ReadAllBytes(dialog.FileName))
                    ? "The firmware was sent; the unit restarts with it."
                    : "The unit did not take the firmware.";
            }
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
            this.statusLabel = new System.Windows.Forms.Label();
            this.uploadButton = new System.Windows.Forms.Button();
            this.closeButton = new System.Windows.Forms.Button();
            this.SuspendLayout();

            this.statusLabel.Location = new System.Drawing.Point(12, 12);
            this.statusLabel.Name = "statusLabel";
            this.statusLabel.Size = new System.Drawing.Size(276, 36);
            this.statusLabel.Text = "The unit is waiting for its firmware. Choose the firmware file.";

            this.uploadButton.Location = new System.Drawing.Point(132, 56);
            this.uploadButton.Name = "uploadButton";
            this.uploadButton.Size = new System.Drawing.Size(75, 23);
            this.uploadButton.TabIndex = 0;
            this.uploadButton.Text = "Upload...";
            this.uploadButton.Click += new System.EventHandler(this.uploadButton_Click);

            this.closeButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.closeButton.Location = new System.Drawing.Point(213, 56);
            this.closeButton.Name = "closeButton";
            this.closeButton.Size = new System.Drawing.Size(75, 23);
            this.closeButton.TabIndex = 1;
            this.closeButton.Text = "Close";

            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.closeButton;
            this.ClientSize = new System.Drawing.Size(300, 91);
            this.Controls.Add(this.statusLabel);
            this.Controls.Add(this.uploadButton);
            this.Controls.Add(this.closeButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmUpgrade";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.ResumeLayout(false);
        }
    }
}
