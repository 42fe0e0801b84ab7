namespace JalviRio.ZalveRex.AntennaGenius.Panel.Controls
{
    partial class ctlOutputItem
    {
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.lblOutput = new DevExpress.XtraEditors.LabelControl();
            this.SuspendLayout();
            // 
            // lblOutput
            // 
            this.lblOutput.Appearance.Font = new System.Drawing.Font("Tahoma", 10F);
            this.lblOutput.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.lblOutput.Appearance.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Center;
            this.lblOutput.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.None;
            this.lblOutput.Cursor = System.Windows.Forms.Cursors.Hand;
            this.lblOutput.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblOutput.Location = new System.Drawing.Point(0, 0);
            this.lblOutput.Name = "lblOutput";
            this.lblOutput.Size = new System.Drawing.Size(30, 30);
            this.lblOutput.TabIndex = 0;
            this.lblOutput.Text = "NO";
            this.lblOutput.MouseDown += new System.Windows.Forms.MouseEventHandler(this.lblOutput_MouseDown);
            // 
            // ctlOutputItem
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.Controls.Add(this.lblOutput);
            this.Name = "outputItem";
            this.Size = new System.Drawing.Size(30, 30);
            this.ResumeLayout(false);
        }

        #endregion
 
        private DevExpress.XtraEditors.LabelControl lblOutput;
    }
}
