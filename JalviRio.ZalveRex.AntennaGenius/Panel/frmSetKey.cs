/*
 * Runs a small modal dialog that records a hotkey (a key plus Ctrl, Alt or Shift) for one antenna
 * output. The constructor loads the output's stored binding. Each KeyDown then updates Key,
 * Modifiers and the label, and checks the combination against the other outputs with
 * IsKeyAvailable, showing a warning on a clash. Return accepts a printable key that is free,
 * Escape cancels, and Backspace clears the binding and closes with OK.
 */
using System.Windows.Forms;
using System.Collections.Generic;
using DevExpress.XtraEditors;
using System.Linq;
using JalviRio.ZalveRex.AntennaGenius.Client;
using System.Drawing;
using System.Collections;
using System.ComponentModel;

namespace JalviRio.ZalveRex.AntennaGenius.Panel
{
    public class frmSetKey : XtraForm
    {


        private Label keyLabel;
        private Label warningLabel;
        private IContainer components = null;

        public AntennaOutput Output { get; private set; }
        private IEnumerable<AntennaOutput> Outputs { get; set; }
        /// <summary>
        /// Holds the text last shown for a capture: empty before any key is captured, null after
        /// Escape.
        /// </summary>
        private string Press { get; set; }

        public Keys Key { get; set; }
        public Keys Modifiers { get; set; }
        private bool Taken { get; set; }

        public frmSetKey(AntennaOutput output, IEnumerable<AntennaOutput> outputs)
        {
            Output = output;
            Outputs = outputs;
            Press = "";
                    
            InitializeComponent();
            this.Icon = Properties.Resources.logo_signature;

            // Only a positive stored Key is loaded; otherwise Key and Modifiers stay None and the
            // label keeps its placeholder text.
            if (Output.Key > 0)
            {
                Key = (Keys)Output.Key;
                Modifiers = (Keys)Output.Modifier;

                keyLabel.Text = Press = ParseKey((Keys)Output.Key, (Keys)Output.Modifier);
            }

            warningLabel.Visible = Taken = !IsKeyAvailable(Outputs, Key, Modifiers, Output);
        }

        private void frmSetKey_KeyDown(object sender, KeyEventArgs e)
        {
            int keycode = (int)e.KeyCode;

            // Return needs a shown combination with Key in the printable 32–126 range; a taken key
            // plays a sound and leaves the dialog open.
            if(e.KeyCode == Keys.Return && Press != "" && Key >= (Keys)32 && Key <= (Keys)126)
            {
                if(!Taken) DialogResult = DialogResult.OK;
                else System.Media.SystemSounds.Asterisk.Play();
            }
            else if(e.KeyCode == Keys.Escape)
            {
                Press = null;
                this.DialogResult = DialogResult.Cancel;            
            }
            else if(e.KeyCode == Keys.Back)
            {
                Press = "";

                Key = Keys.None;
                Modifiers = Keys.None;
                // The caller gets OK with Key None, which IsKeyAvailable always treats as free.
                this.DialogResult = DialogResult.OK;
            }
            else
            {
                Press = ParseKey(e.KeyCode, e.Modifiers);

                if (e.KeyValue >= 32 && e.KeyValue <= 126)
                {
                    // Keypad digits map onto the top-row digits, e.g. NumPad5 (101) minus the
                    // offset 48 gives D5 (53).
                    if (keycode >= (int)Keys.NumPad0 && keycode <= (int)Keys.NumPad9) keycode -= Keys.NumPad0 - Keys.D0;
                    
                    // Keypad operators become their character codes: 42, 47, 45 and 43.
                    if (e.KeyCode == Keys.Multiply) keycode = 42;
                    if (e.KeyCode == Keys.Divide) keycode = 47;
                    if (e.KeyCode == Keys.Subtract) keycode = 45;
                    if (e.KeyCode == Keys.Add) keycode = 43;
                }

                // If ParseKey returns null, e.g. F1 with no modifiers, the previous Key, Modifiers
                // and label stay as they were. A non-printable key with a modifier is still
                // stored, and Return then rejects it.
                if((Press ?? "") != "")
                {
                    keyLabel.Text = Press;
                    Modifiers = e.Modifiers;
                    Key = (Keys)keycode;
                }

                warningLabel.Visible = Taken = !IsKeyAvailable(Outputs, Key, Modifiers, Output);
            }
        }

        internal static string ParseKey(Keys key, Keys modifiers)
        {
            string s = "";
            int keycode = (int)key;

            if (modifiers != Keys.None)
            {
                var modstrings = new List<string>();
                if (modifiers.HasFlag(Keys.Control)) modstrings.Add("Ctrl");
                if (modifiers.HasFlag(Keys.Alt)) modstrings.Add("Alt");
                if (modifiers.HasFlag(Keys.Shift)) modstrings.Add("Shift");

                if (modstrings.Count > 0) s = string.Join("+", modstrings);
            }

            // Keys outside 32–126 add no name, so a lone key of that kind yields null.
            if (keycode >= 32 && keycode <= 126)
            {
                if (keycode >= (int)Keys.NumPad0 && keycode <= (int)Keys.NumPad9) keycode -= Keys.NumPad0 - Keys.D0;

                // Ctrl+Shift with D5 gives "Ctrl+Shift+D5", since the enum member name is used.
                s += (s != "" ? "+" : "") + ((Keys)keycode).ToString();
            }

            return s != "" ? s : null;
        }

        internal static bool IsKeyAvailable(IEnumerable<AntennaOutput> outputs, Keys key, Keys modifier, AntennaOutput output)
        {
            if (key == Keys.None) return true;

            // A key is taken only when another output (compared by reference) has a nonzero Key
            // equal to this one and exactly the same modifier value. The output being edited is
            // skipped, so its own binding never clashes.
            return !outputs.Where(it => it != output && it.Key > 0).Any(it => it.Key == (int)key && it.Modifier == (int)modifier);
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
            this.keyLabel = new System.Windows.Forms.Label();
            this.warningLabel = new System.Windows.Forms.Label();
            this.SuspendLayout();
      
            this.keyLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.keyLabel.Location = new System.Drawing.Point(12, 9);
            this.keyLabel.Name = "keyLabel";
            this.keyLabel.Size = new System.Drawing.Size(192, 37);
            this.keyLabel.TabIndex = 0;
            this.keyLabel.Text = "Waiting for keypress...";
            this.keyLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;

            this.warningLabel.ForeColor = System.Drawing.Color.Red;
            this.warningLabel.Location = new System.Drawing.Point(3, 38);
            this.warningLabel.Name = "warningLabel";
            this.warningLabel.Size = new System.Drawing.Size(209, 14);
            this.warningLabel.TabIndex = 1;
            this.warningLabel.Text = "This key is already in use on this antenna";
            this.warningLabel.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            this.warningLabel.Visible = false;

            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(216, 55);
            this.Controls.Add(this.warningLabel);
            this.Controls.Add(this.keyLabel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmSetKey";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Press key combination...";
            this.TopMost = true;
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.frmSetKey_KeyDown);
            this.ResumeLayout(false);

        }

    }
}
