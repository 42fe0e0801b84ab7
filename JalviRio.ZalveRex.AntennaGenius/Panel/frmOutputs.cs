using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using JalviRio.ZalveRex.AntennaGenius.Client;

namespace JalviRio.ZalveRex.AntennaGenius.Panel
{
    /// <summary>
    /// Tool window beside a panel, one per port: the outputs of the port's antenna, with the
    /// port's selected output profile marked.
    /// </summary>
    public class frmOutputs : XtraForm
    {
        private ListBox outputsList;
        private IContainer components = null;

        public Antenna Antenna { get; private set; }

        public frmOutputs(Antenna antenna, bool topMost)
        {
            InitializeComponent();
            this.Icon = Properties.Resources.logo_signature;
            this.TopMost = topMost;

            SetAntenna(antenna);
        }

        /// <summary>
        /// Shown only for an antenna that has outputs. The list is rebuilt only when the antenna
        /// changes, since the panels call this on every refresh.
        /// </summary>
        public void SetAntenna(Antenna antenna)
        {
            if (antenna != Antenna)
            {
                Antenna = antenna;
                outputsList.Items.Clear();
                if (antenna != null)
                {
                    this.Text = antenna.Name;
                    outputsList.Items.AddRange(antenna.Outputs.ToArray());
                }
            }

            if (antenna != null && antenna.Outputs.Any())
                Show();
            else
                Hide();
        }

        public void UpdateSelected(int profile)
        {
            outputsList.SelectedItem = outputsList.Items.OfType<AntennaOutput>().FirstOrDefault(it => it.ProfileId == profile);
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
            this.outputsList = new System.Windows.Forms.ListBox();
            this.SuspendLayout();

            this.outputsList.DisplayMember = "Name";
            this.outputsList.Dock = System.Windows.Forms.DockStyle.Fill;
            this.outputsList.IntegralHeight = false;
            this.outputsList.Name = "outputsList";
            this.outputsList.TabIndex = 0;

            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(160, 140);
            this.ControlBox = false;
            this.Controls.Add(this.outputsList);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            this.Name = "frmOutputs";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "Outputs";
            this.ResumeLayout(false);
        }
    }
}
