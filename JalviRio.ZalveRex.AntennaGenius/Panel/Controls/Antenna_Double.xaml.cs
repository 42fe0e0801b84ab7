/*
 * Draws one antenna with two port indicators, A and B, and colours them from the state of each
 * radio port. RefreshState is called once per radio: it works out whether the antenna suits that
 * radio's band and stacking, records the result in Available and Selected under the radio's
 * channel, and paints that channel's border and label. SetAntenna must come first, because
 * RefreshState does nothing while Antenna is null. Clicks on the port borders or on the outer
 * border raise PortAChange or PortBChange, with the antenna as sender.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using JalviRio.ZalveRex.AntennaGenius.Client;

namespace JalviRio.ZalveRex.AntennaGenius.Panel.Controls
{
    /// <summary>
    /// Interaction logic for Antenna_Double.xaml
    /// </summary>
    public partial class Antenna_Double : UserControl
    {
        /// <summary>
        /// Raised with the antenna as sender, not the control, so handlers receive the Antenna
        /// object itself.
        /// </summary>
        public event RoutedEventHandler PortAChange;
        public event RoutedEventHandler PortBChange;

        public Antenna Antenna { get; private set; }
        /// <summary>
        /// Keyed by radio channel, starting with 1 and 2. A channel other than these adds a new
        /// key, while the visuals treat it as channel B.
        /// </summary>
        public Dictionary<int, bool> Available { get; private set; }
        public Dictionary<int, bool> Selected { get; private set; }

        private SolidColorBrush Green { get; set; }
        private SolidColorBrush Blue { get; set; }
        private SolidColorBrush Red { get; set; }

        public Antenna_Double()
        {
            InitializeComponent();

            // Channel 1 uses green and channel 2 blue. The outer border logic compares backgrounds
            // against these exact brush instances by reference, so they must stay the same
            // objects.
            Green = new SolidColorBrush(Color.FromArgb(255, 0, 166, 80));
            Blue = new SolidColorBrush(Color.FromArgb(255, 38, 47, 124));
            Red = new SolidColorBrush(Color.FromArgb(255, 255, 0, 0));

            Available = new Dictionary<int, bool>();
            Available.Add(1, false);
            Available.Add(2, false);

            Selected = new Dictionary<int, bool>();
            Selected.Add(1, false);
            Selected.Add(2, false);
        }

        public void SetAntenna(Antenna antenna)
        {
            Antenna = antenna;
            RefreshData();
        }
        private void RefreshData()
        {
            lblName.Content = Antenna.Name;
        }

        public void RefreshState(Port radio, Port radio2, Device device)
        {
            if (Antenna == null)
                return;

            // Converts the port's band to Band by name. The antenna qualifies only if every bit of
            // that band is also set in Antenna.Bands.
            var band = (Band)Enum.Parse(typeof(Band), radio.Band.ToString());

            var banded = ((Antenna.Bands & band) == band);
            var selected = (radio.Antenna == Antenna);

            if (device.Configuration.Stack != null && device.Configuration.Stack.Mode != StackMode.Disabled)
            {
                // Antennas 1 to 8 map to stack index 0, 9 to 16 to index 1, and so on. For
                // example, antenna 12 gives index 1 and becomes unavailable if stack 0 or stack 1
                // is inactive.
                int index = (Antenna.Number - 1) / 8;

                for (int i = 0; i < device.Configuration.Stack.Length; i++)
                {
                    if (device.Configuration.ActiveStacks[i] == false && index >= i)
                        banded = false;
                }
            }

            Available[radio.Channel] = banded;
            Selected[radio.Channel] = selected;

            SolidColorBrush bcolor = radio.Channel == 1 ? Green : Blue;
            System.Windows.Controls.Border border = (radio.Channel == 1) ? Aborder : Bborder;
            System.Windows.Controls.Label lbl = (radio.Channel == 1) ? lblA : lblB;

            // A selected port shows its channel colour; otherwise it shows silver if usable or
            // transparent if not. A usable port that is inhibited then turns red below.
            border.Background = radio.Antenna == Antenna ? bcolor : (banded ? Brushes.Silver : Brushes.Transparent);
            border.BorderBrush = Brushes.Gray;
            border.Cursor = banded ? Cursors.Hand : Cursors.Arrow;

            lbl.Foreground = banded ? (selected ? Brushes.White : Brushes.Black) : Brushes.Gray;
            lbl.FontWeight = selected ? FontWeights.Bold : FontWeights.Normal;

            if (banded)
                border.Background = radio.Inhibited ? Brushes.Red : border.Background;


            // The outer border is combined only on channel 2 calls, from whatever A and B show at
            // that moment, so channel 1 should be refreshed first. Silver from either port beats
            // transparent, and a selected port beats silver, with green taking precedence over
            // blue.
            if (radio.Channel == 2)
            {
                var background = Brushes.Transparent;

                if (Aborder.Background == Brushes.Transparent && Bborder.Background == Brushes.Transparent)
                    background = Brushes.Transparent;

                if (Aborder.Background == Brushes.Silver || Bborder.Background == Brushes.Silver)
                    background = Brushes.Silver;

                if (background != Red && (Aborder.Background == Green || Bborder.Background == Blue))
                    background = Aborder.Background == Green ? Green : Blue;

                this.border.Background = background;
            }

            // Transmitting on this antenna from either radio overrides every other outer colour
            // with red.
            if ((radio.TX && radio.Antenna == Antenna) || (radio2.TX && radio2.Antenna == Antenna))
                this.border.Background = Red;

            // The name turns bold and white when either port label is bold, that is, when either
            // radio has this antenna selected.
            lblName.FontWeight = (lblA.FontWeight == FontWeights.Bold || lblB.FontWeight == FontWeights.Bold) ? FontWeights.Bold : FontWeights.Normal;
            lblName.Foreground = (lblA.FontWeight == FontWeights.Bold || lblB.FontWeight == FontWeights.Bold) ? Brushes.White : Brushes.Black;




        }

        /// <summary>
        /// Shared by both port borders. The sender's name decides which event fires, and any other
        /// name does nothing.
        /// </summary>
        private void Aborder_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var border = (System.Windows.Controls.Border)sender;

            switch (border.Name)
            {
                case "Aborder":
                    if (PortAChange != null)
                        PortAChange(Antenna, new RoutedEventArgs(e.RoutedEvent, this));
                    break;
                case "Bborder":
                    if (PortBChange != null)
                        PortBChange(Antenna, new RoutedEventArgs(e.RoutedEvent, this));
                    break;
            }
        }

        /// <summary>
        /// Clicks on the outer border: a left click raises the port A event and a right click,
        /// below, raises the port B event.
        /// </summary>
        private void border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (PortAChange != null)
                PortAChange(Antenna, new RoutedEventArgs(e.RoutedEvent, this));
        }

        private void border_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (PortBChange != null)
                PortBChange(Antenna, new RoutedEventArgs(e.RoutedEvent, this));
        }

    }
}
