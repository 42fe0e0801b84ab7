using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using JalviRio.ZalveRex.AntennaGenius.Classes;

namespace JalviRio.ZalveRex.AntennaGenius.Panel
{
    /// <summary>
    /// A read-only property list; the categories and descriptions come from its items.
    /// </summary>
    public class frmProperties : XtraForm
    {
        private PropertyGrid propertyGrid;
        private IContainer components = null;

        public frmProperties(string title, InfoNetwork list)
        {
            InitializeComponent();
            this.Icon = Properties.Resources.logo_signature;

            this.Text = title;
            propertyGrid.SelectedObject = list;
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
            this.propertyGrid = new System.Windows.Forms.PropertyGrid();
            this.SuspendLayout();

            this.propertyGrid.Dock = System.Windows.Forms.DockStyle.Fill;
            this.propertyGrid.Name = "propertyGrid";
            this.propertyGrid.PropertySort = System.Windows.Forms.PropertySort.Categorized;
            this.propertyGrid.TabIndex = 0;
            this.propertyGrid.ToolbarVisible = false;

            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(360, 460);
            this.Controls.Add(this.propertyGrid);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmProperties";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.ResumeLayout(false);
        }
    }
}
