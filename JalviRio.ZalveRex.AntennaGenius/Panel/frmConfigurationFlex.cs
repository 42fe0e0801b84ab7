using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using JalviRio.ZalveRex.AntennaGenius.Client;
using JalviRio.ZalveRex.FlexAPI;

namespace JalviRio.ZalveRex.AntennaGenius.Panel
{
    /// <summary>
    /// The FlexRadio, and its slice, that each port follows. OK saves them with the unit and hands
    /// them to the device.
    /// </summary>
    public class frmConfigurationFlex : XtraForm
    {
        private Label portALabel;
        private ComboBox radioAComboBox;
        private NumericUpDown sliceAUpDown;
        private Label portBLabel;
        private ComboBox radioBComboBox;
        private NumericUpDown sliceBUpDown;
        private Button okButton;
        private Button cancelButton;
        private IContainer components = null;

        private bool SingleChannel { get; set; }
        private FlexConnector Connector { get; set; }

        public frmConfigurationFlex(bool singleChannel)
        {
            SingleChannel = singleChannel;

            InitializeComponent();
            this.Icon = Properties.Resources.logo_signature;

            portBLabel.Visible = radioBComboBox.Visible = sliceBUpDown.Visible = !singleChannel;
            // Each list's Tag is the serial number of the radio chosen for that port.
            radioAComboBox.Tag = App.CurrentConfig.FlexRadioA?.SerialNumber;
            radioBComboBox.Tag = App.CurrentConfig.FlexRadioB?.SerialNumber;
            sliceAUpDown.Value = App.CurrentConfig.FlexRadioA?.SliceIndex ?? 0;
            sliceBUpDown.Value = App.CurrentConfig.FlexRadioB?.SliceIndex ?? 0;

            FlexConnector.OnRadioListChanged += FlexConnector_OnRadioListChanged;
            // A connector without a port starts the radio discovery.
            Connector = new FlexConnector();
            FillRadios(radioAComboBox);
            FillRadios(radioBComboBox);
        }

        private void FlexConnector_OnRadioListChanged(object sender, EventArgs e)
        {
            FillRadios(radioAComboBox);
            FillRadios(radioBComboBox);
        }

        /// <summary>
        /// None, then the radios found; a chosen radio that is not found (yet) is listed by its
        /// serial number.
        /// </summary>
        private static void FillRadios(ComboBox combo)
        {
            string serial = (string)combo.Tag;
            combo.Items.Clear();
            combo.Items.Add("None");
            combo.Items.AddRange(FlexConnector.RadioList.ToArray());

            object chosen = FlexConnector.RadioList.FirstOrDefault(it => it.SerialNumber == serial);
            if (chosen == null && !string.IsNullOrEmpty(serial))
                combo.Items.Add(chosen = serial);
            combo.SelectedItem = chosen ?? "None";
        }

        private void radioComboBox_SelectionChangeCommitted(object sender, EventArgs e)
        {
            var combo = (ComboBox)sender;
            var radio = combo.SelectedItem as Radio;
            if (radio != null)
                combo.Tag = radio.SerialNumber;
            else if (combo.SelectedIndex == 0)
                combo.Tag = null;
        }

        private static FlexDevice Setting(ComboBox combo, NumericUpDown slice)
        {
            return combo.Tag == null ? null : new FlexDevice() { SerialNumber = (string)combo.Tag, SliceIndex = (int)slice.Value };
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            App.CurrentConfig.FlexRadioA = Setting(radioAComboBox, sliceAUpDown);
            if (!SingleChannel)
                App.CurrentConfig.FlexRadioB = Setting(radioBComboBox, sliceBUpDown);
            Classes.Configuration.Current.Save();

            App.Device.SetFlexRadio(App.Device.Ports['A'], App.CurrentConfig.FlexRadioA);
            if (!SingleChannel && App.Device.Ports.ContainsKey('B'))
                App.Device.SetFlexRadio(App.Device.Ports['B'], App.CurrentConfig.FlexRadioB);
            DialogResult = DialogResult.OK;
        }

        private void frmConfigurationFlex_FormClosed(object sender, FormClosedEventArgs e)
        {
            FlexConnector.OnRadioListChanged -= FlexConnector_OnRadioListChanged;
            Connector.Disconnect(false);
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
            this.portALabel = new System.Windows.Forms.Label();
            this.radioAComboBox = new System.Windows.Forms.ComboBox();
            this.sliceAUpDown = new System.Windows.Forms.NumericUpDown();
            this.portBLabel = new System.Windows.Forms.Label();
            this.radioBComboBox = new System.Windows.Forms.ComboBox();
            this.sliceBUpDown = new System.Windows.Forms.NumericUpDown();
            this.okButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.sliceAUpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.sliceBUpDown)).BeginInit();
            this.SuspendLayout();

            this.portALabel.Location = new System.Drawing.Point(12, 15);
            this.portALabel.Name = "portALabel";
            this.portALabel.Size = new System.Drawing.Size(50, 13);
            this.portALabel.Text = "Port A";
            this.radioAComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.radioAComboBox.Location = new System.Drawing.Point(68, 12);
            this.radioAComboBox.Name = "radioAComboBox";
            this.radioAComboBox.Size = new System.Drawing.Size(240, 21);
            this.radioAComboBox.TabIndex = 0;
            this.radioAComboBox.SelectionChangeCommitted += new System.EventHandler(this.radioComboBox_SelectionChangeCommitted);
            this.sliceAUpDown.Location = new System.Drawing.Point(314, 12);
            this.sliceAUpDown.Maximum = new decimal(new int[] { 7, 0, 0, 0 });
            this.sliceAUpDown.Name = "sliceAUpDown";
            this.sliceAUpDown.Size = new System.Drawing.Size(40, 20);
            this.sliceAUpDown.TabIndex = 1;

            this.portBLabel.Location = new System.Drawing.Point(12, 42);
            this.portBLabel.Name = "portBLabel";
            this.portBLabel.Size = new System.Drawing.Size(50, 13);
            this.portBLabel.Text = "Port B";
            this.radioBComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.radioBComboBox.Location = new System.Drawing.Point(68, 39);
            this.radioBComboBox.Name = "radioBComboBox";
            this.radioBComboBox.Size = new System.Drawing.Size(240, 21);
            this.radioBComboBox.TabIndex = 2;
            this.radioBComboBox.SelectionChangeCommitted += new System.EventHandler(this.radioComboBox_SelectionChangeCommitted);
            this.sliceBUpDown.Location = new System.Drawing.Point(314, 39);
            this.sliceBUpDown.Maximum = new decimal(new int[] { 7, 0, 0, 0 });
            this.sliceBUpDown.Name = "sliceBUpDown";
            this.sliceBUpDown.Size = new System.Drawing.Size(40, 20);
            this.sliceBUpDown.TabIndex = 3;

            this.okButton.Location = new System.Drawing.Point(198, 72);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(75, 23);
            this.okButton.TabIndex = 4;
            this.okButton.Text = "OK";
            this.okButton.Click += new System.EventHandler(this.okButton_Click);

            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Location = new System.Drawing.Point(279, 72);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(75, 23);
            this.cancelButton.TabIndex = 5;
            this.cancelButton.Text = "Cancel";

            this.AcceptButton = this.okButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(366, 107);
            this.Controls.Add(this.portALabel);
            this.Controls.Add(this.radioAComboBox);
            this.Controls.Add(this.sliceAUpDown);
            this.Controls.Add(this.portBLabel);
            this.Controls.Add(this.radioBComboBox);
            this.Controls.Add(this.sliceBUpDown);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.cancelButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmConfigurationFlex";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "FlexRadio configuration";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.frmConfigurationFlex_FormClosed);
            ((System.ComponentModel.ISupportInitialize)(this.sliceAUpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.sliceBUpDown)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
