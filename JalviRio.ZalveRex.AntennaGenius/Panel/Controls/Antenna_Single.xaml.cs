/*
 * Draws one antenna for a single radio port. RefreshState decides whether the antenna suits the
 * port's band and stacking, and records the result in Available and Selected. It then paints the
 * whole control and its label from that result. SetAntenna must be called before RefreshState,
 * since both read Antenna.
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
    /// Interaction logic for Antenna_Single.xaml
    /// </summary>
    public partial class Antenna_Single : UserControl
    {
        public event RoutedEventHandler AntennaChange;

        public Antenna Antenna { get; private set; }
        public bool Available { get; private set; }
        public bool Selected { get; private set; }

        private SolidColorBrush Green { get; set; }
        /// <summary>
        /// Channel 1 is shown in green and any other channel in blue.
        /// </summary>
        private SolidColorBrush Blue { get; set; }

        public Antenna_Single()
        {
            InitializeComponent();

            Green = new SolidColorBrush(Color.FromArgb(255, 0, 166, 80));
            Blue = new SolidColorBrush(Color.FromArgb(255, 38, 47, 124));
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

        public void RefreshState(Port radio, Device device)
        {
            var band = (Band)Enum.Parse(typeof(Band), radio.Band.ToString());

            // Available requires every bit of the radio's band to be set in the antenna's bands.
            // Stacking can then clear it: antenna 9 to 16 gives index 1 and is blocked if stack 0
            // or stack 1 is inactive.
            Available = ((Antenna.Bands & band) == band);
            Selected = (radio.Antenna == Antenna);

            if (device.Configuration.Stack != null && device.Configuration.Stack.Mode != StackMode.Disabled)
            {
                int index = (Antenna.Number - 1) / 8;

                for (int i = 0; i < device.Configuration.Stack.Length; i++)
                {
                    if (device.Configuration.ActiveStacks[i] == false && index >= i)
                        Available = false;
                }
            }

            // In S15_To_Set mode, a selected antenna stays available even if its band or stacking
            // would have excluded it.
            if (Selected)
                if (radio.Mode == DeviceMode.S15_To_Set)
                    Available = true;

            SolidColorBrush bcolor = radio.Channel == 1 ? Green : Blue;

            // The selected antenna takes its channel colour; otherwise it is silver when available
            // or transparent when not.
            this.Background = radio.Antenna == Antenna ? bcolor : (Available ? Brushes.Silver : Brushes.Transparent);
            border.BorderBrush = Available ? Brushes.Gray : Brushes.Silver;

            lblName.Foreground = Available ? (Selected ? Brushes.White : Brushes.Black) : Brushes.Gray;
            lblName.FontWeight = Selected ? FontWeights.Bold : FontWeights.Normal;
            this.Cursor = Available ? Cursors.Hand : Cursors.Arrow;


            // Inhibition turns only an available antenna red.
            if (Available)
                this.Background = radio.Inhibited ? Brushes.Red : this.Background;

            // This runs last so that transmitting on the selected antenna shows red over every
            // other state.
            if (radio.TX && Selected)
                this.Background = Brushes.Red;
        }


    }
}
