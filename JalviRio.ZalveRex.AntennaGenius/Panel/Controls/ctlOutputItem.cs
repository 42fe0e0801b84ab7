/*
 * A clickable square shows one output position of an AntennaOutput, labelled from one. The
 * constructor reads that position's stored value as a state and collects the other outputs already
 * using it. Each click cycles the state and repaints. The new state is written back only when
 * UpdateOutput is called.
 */
using System.Collections.Generic;
using System.Linq;
using JalviRio.ZalveRex.AntennaGenius.Client;

namespace JalviRio.ZalveRex.AntennaGenius.Panel.Controls
{
    public partial class ctlOutputItem : DevExpress.XtraEditors.XtraUserControl
    {
        public enum OutputState : int
        {
            None = 0,
            Masked,
            Stated
        }

        public AntennaOutput Output { get; private set; }

        public int Position { get; private set; }


        public List<string> Used { get; set; }
        private OutputState State { get; set; }

        public ctlOutputItem(AntennaOutput output, int position, IEnumerable<AntennaOutput> other)
        {
            Output = output;

            Position = position;
            Used = new List<string>();

            InitializeComponent();

            // Set name
            lblOutput.Text = (position + 1).ToString();

            // Get value
            State = (OutputState)Output.Get(Position);

            // Another output counts as using this position when it has outputs and its value here
            // is nonzero; the item's own output is skipped.
            foreach (AntennaOutput otherOutput in other.Where(it => it != output && it.HasOutputs() && it.Get(Position) != 0))
                Used.Add("-  " + otherOutput.Parent.Name + " [" + otherOutput.Name + "]");
            RefreshState();
        }

        private void RefreshState()
        {
            lblOutput.Font = new System.Drawing.Font(lblOutput.Font, State == OutputState.None ? System.Drawing.FontStyle.Regular : System.Drawing.FontStyle.Bold);
            // The item's own state decides the colour first: Masked is crimson and Stated is cadet
            // blue. With no state, silver marks a position taken elsewhere and white a free one.
            lblOutput.Appearance.BackColor = State != OutputState.None ? (State == OutputState.Masked ? System.Drawing.Color.Crimson : System.Drawing.Color.CadetBlue) : (Used.Any() ? System.Drawing.Color.Silver : System.Drawing.Color.White);
            lblOutput.Appearance.ForeColor = State == OutputState.Masked ? System.Drawing.Color.White : System.Drawing.Color.Black;
            if (Used.Any())
            {
                lblOutput.ToolTipTitle = "Outputs used by";
                lblOutput.ToolTip = string.Join("\n", Used.ToArray());
            }
        }

        public void UpdateOutput()
        {
            // Stores the enum as its numeric value, 0, 1 or 2.
            Output.Set(Position, (byte)State);
        }

        private void lblOutput_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // Cycles None to Masked to Stated and back to None, so Masked (1) becomes Stated (2).
            if (State == OutputState.Stated)
                State = OutputState.None;
            else
                State = (OutputState)((int)State + 1);

            RefreshState();
        }
    }
}
