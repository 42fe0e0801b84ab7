/*
 * Connects an antenna device port to a FlexRadio found by network discovery. It picks the radio
 * whose serial number matches the port's configured radio and follows the slice with the
 * configured slice index. It then turns that slice's frequency into a band selection on the
 * device. The discovery flag and the radio-list event are static, so every instance shares them,
 * while each instance holds its own device, port, radio and slice. Connect subscribes to
 * discovery, and Disconnect removes every subscription before clearing the radio and slice fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using JalviRio.ZalveRex.FlexAPI;
using API = JalviRio.ZalveRex.FlexAPI.Discovery;

namespace JalviRio.ZalveRex.AntennaGenius.Client
{
    //====================================================================================
    // class FlexConnector
    public class FlexConnector
    {
        #region -- events --
        #region - API -
        /// <summary>
        /// Static backing delegate, so every instance's discovery handler raises this event to the
        /// same subscribers.
        /// </summary>
        private static EventHandler _OnRadioListChanged;
        public static event EventHandler OnRadioListChanged
        {
            // Reads the current delegate, builds the combined one and stores it only if the field
            // has not changed meanwhile; otherwise it retries, so concurrent add and remove calls
            // do not lose a handler.
            add
            {
                EventHandler prev;
                EventHandler comp;
                do
                {
                    prev = _OnRadioListChanged;
                    comp = (EventHandler)Delegate.Combine(prev, value);
                } while (Interlocked.CompareExchange(ref _OnRadioListChanged, comp, prev) != prev);
            }

            // Uses the same compare-and-retry loop with Delegate.Remove; removing a handler that
            // is not in the list leaves it unchanged.
            remove
            {
                EventHandler prev;
                EventHandler comp;
                do
                {
                    prev = _OnRadioListChanged;
                    comp = (EventHandler)Delegate.Remove(prev, value);
                } while (Interlocked.CompareExchange(ref _OnRadioListChanged, comp, prev) != prev);
            }
        }
        #endregion
        #endregion
        #region -- prop/field --
        #region - API -
        #region Initialize
        /// <summary>
        /// Set once discovery is started and never reset, even by Disconnect, so discovery is
        /// started at most once for all instances.
        /// </summary>
        private static bool _Initialized = false;
        public static bool Initialized
        {
            get { return _Initialized; }
            private set { _Initialized = value; }
        }
        #endregion
        #region RadioList
        /// <summary>
        /// Reads the discovery's current radio list on every access; it is not held in a field
        /// here.
        /// </summary>
        public static List<Radio> RadioList
        {
            get
            {
                return API.Radios;
            }
        }
        #endregion
        #endregion
        #region - local -
        #region Device
        private Device _Device;
        private Device Device
        {
            get { return _Device; }
            set { _Device = value; }
        }
        #endregion
        #region Port
        private Port _Port;
        private Port Port
        {
            get { return _Port; }
            set { _Port = value; }
        }
        #endregion
        #region SerialNumber
        /// <summary>
        /// Stays null when the port has no FlexRadio, and matching in the discovery handler then
        /// compares radio serial numbers against null.
        /// </summary>
        private string _SerialNumber;
        private string SerialNumber
        {
            get { return _SerialNumber; }
            set { _SerialNumber = value; }
        }
        #endregion
        #region Connected
        private bool _Connected;
        private bool Connected
        {
            get { return _Connected; }
            set { _Connected = value; }
        }
        #endregion
        #region Radio
        private Radio _Radio;
        private Radio Radio
        {
            get { return _Radio; }
            set { _Radio = value; }
        }
        #endregion
        #region Slice
        private Slice _Slice;
        private Slice Slice
        {
            get { return _Slice; }
            set { _Slice = value; }
        }
        #endregion
        #endregion
        #endregion
        #region -- ctor --
        #region - API -
        /// <summary>
        /// Subscribes to discovery at once, with Device, Port and SerialNumber left unset.
        /// </summary>
        public FlexConnector()
        {
            Connect();
        }

       #endregion
        #region - local -
        /// <summary>
        /// Only stores the device and port; Connect must be called before any radio is picked.
        /// </summary>
        public FlexConnector(Device device, Port port)
        {
            Device = device;
            Port = port;
            if(Port.FlexRadio != null)
            {
                SerialNumber = Port.FlexRadio.SerialNumber;
            }
        }
        #endregion
        #endregion
        #region -- method --
        #region - API -
        /// <summary>
        /// The Connected flag keeps repeated calls from subscribing the discovery handler more than
        /// once.
        /// </summary>
        public void Connect()
        {
            if (Connected == false)
            {
                if (Initialized == false)
                {
                    API.StartDiscovery();
                    Initialized = true;
                }
                else
                {
                    // Discovery is already running, so the handler is run once with a null radio
                    // to check radios already in the list rather than waiting for the next
                    // discovery event.
                    API_RadioDiscovered(null);
                }
                API.RadioDiscovered += API_RadioDiscovered;

                Connected = true;
            }

        }
        #endregion
        #region - local -
        private void API_RadioDiscovered(Radio radio)
        {
            // The sender is the discovered radio, or null when the handler is run from Connect.
            if (_OnRadioListChanged != null)
            {
                _OnRadioListChanged(radio, new EventArgs());
            }

            // Picks a radio only when none is held or the held one has dropped its connection, so
            // later RadioDiscovered events do not replace a working radio.
            if((Radio == null) || Radio.Connected == false)
            {
                // Match is by serial number against the port's configured radio; with no match
                // nothing changes and a later event tries again.
                if (RadioList.Any(it => it.SerialNumber == SerialNumber))
                {
                    Radio = RadioList.FirstOrDefault(it => it.SerialNumber == SerialNumber);
                    // A radio that is already connected is used as it is; otherwise a failed
                    // Connect clears Radio so a later RadioDiscovered event can try again.
                    if (Radio.Connected || Radio.Connect())
                    {
                        // The same radio may be picked again after it lost its connection, so
                        // its handlers are removed before they are added.
                        Radio.PropertyChanged -= Radio_PropertyChanged;
                        Radio.SliceRemoved -= Radio_SliceRemoved;
                        Radio.SliceAdded -= Radio_SliceAdded;
                        Radio.PropertyChanged += Radio_PropertyChanged;
                        Radio.SliceRemoved += Radio_SliceRemoved;
                        Radio.SliceAdded += Radio_SliceAdded;
                        
                        // Runs the slice-added handler for every existing slice, because
                        // SliceAdded only reports slices created after the subscription.
                        foreach(var it in Radio.Slices.Values)
                        {
                            Radio_SliceAdded(it);
                        }
                    }
                    else
                    {
                        Radio = null;
                    }
                }
            }
        }
        /// <summary>
        /// Watches the held radio for it being released by its user.
        /// </summary>
        private void Radio_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // An empty InUseIP is treated as the radio no longer being in use, so the tracked
            // slice is released and the band is cleared.
            if((e.PropertyName == "InUseIP")
                && (Radio.InUseIP == ""))
            {
                if (Slice != null)
                {
                    Slice.PropertyChanged -= Slice_PropertyChanged;
                    Slice = null;
                }
                Port.FlexRadio.Band = Band.NotSet;
            }

        }
        /// <summary>
        /// Slice.Frequency is divided by 1,000,000 before banding, so a frequency of 14,074,000
        /// reaches SetFrequency as 14.074 and gives Band_20m.
        /// </summary>
        private void Radio_SliceAdded(Slice slice)
        {
            // Follows only the first slice whose index matches the configured slice index;
            // other slices are ignored while one is held.
            if((Slice == null) 
                && (slice.Index == Port.FlexRadio.SliceIndex))
            {
                Slice = slice;
                Slice.PropertyChanged += Slice_PropertyChanged;
                SetFrequency((double)Slice.Frequency / 1000000);
            }
        }
        /// <summary>
        /// Matches the removed slice by index only, not by comparing it to the held Slice object.
        /// </summary>
        private void Radio_SliceRemoved(Slice slice)
        {
            if((Slice != null)
                && (slice.Index == Port.FlexRadio.SliceIndex))
            {
                if(Slice != null)
                {
                    Slice.PropertyChanged -= Slice_PropertyChanged;
                    Slice = null;
                }
                // Sets NotSet rather than Band_None, which marks that no slice is followed, not an
                // out-of-band frequency.
                Port.FlexRadio.Band = Band.NotSet;
            }
        }
        private void Slice_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // RadioAck is handled like Frequency so that the band is set again once the radio
            // acknowledges the slice.
            if ((e.PropertyName == "Frequency")
                || (e.PropertyName == "RadioAck"))
            {
                // Reads the frequency from the held Slice, not from the sender.
                SetFrequency((double)Slice.Frequency / 1000000);
            }
        }
        /// <summary>
        /// Maps the slice frequency to a band, but only when the port is in LAN mode; other modes
        /// are left unchanged. The ranges are checked in MHz, so 14.074 gives Band_20m and 15.0
        /// gives Band_None.
        /// </summary>
        private void SetFrequency(double frequency)
        {
            if(Port.Mode == DeviceMode.LAN)
            {
                // Each range is exclusive at both ends and no two ranges overlap, so at most one
                // assignment applies; 14.55 itself matches none.
                Band band = Band.NotSet;

                if ((frequency > 1.6) && (frequency < 2.2)) { band = Band.Band_160m; }
                if ((frequency > 3.3) && (frequency < 4.0)) { band = Band.Band_80m; }
                if ((frequency > 5.0) && (frequency < 6.0)) { band = Band.Band_60m; }
                if ((frequency > 6.8) && (frequency < 7.4)) { band = Band.Band_40m; }
                if ((frequency > 9.9) && (frequency < 10.35)) { band = Band.Band_30m; }
                if ((frequency > 13.8) && (frequency < 14.55)) { band = Band.Band_20m; }
                if ((frequency > 17.868) && (frequency < 18.368)) { band = Band.Band_17m; }
                if ((frequency > 20.8) && (frequency < 21.65)) { band = Band.Band_15m; }
                if ((frequency > 24.69) && (frequency < 25.19)) { band = Band.Band_12m; }
                if ((frequency > 27.8) && (frequency < 29.9)) { band = Band.Band_10m; }
                if ((frequency > 49.8) && (frequency < 52.2)) { band = Band.Band_6m; }
                // NotSet is kept for the slice-removed and released cases, so any frequency
                // outside every range becomes Band_None.
                if (band == Band.NotSet) band = Band.Band_None;

                // SelectBand is called only when the port or radio band differs from the new one;
                // moving from 14.074 to 14.2 keeps Band_20m on both, so nothing is sent.
                if ((Port.Band != band)
                    || (Port.FlexRadio.Band != band))
                {
                    // The assignment stores the band on Port.FlexRadio and passes that same value
                    // to SelectBand, keeping both in step.
                    Device.SelectBand(Port, Port.FlexRadio.Band = band);
                    Console.WriteLine(Port.Channel + " = " + frequency + " " + band);
                }

            }
        }
        /// <summary>
        /// Discovery is unsubscribed first, so no new radio is picked while the held one is torn
        /// down.
        /// </summary>
        public void Disconnect(bool disconnectRadio = true)
        {
            API.RadioDiscovered -= API_RadioDiscovered;
            if(Radio != null)
            {
                Radio.PropertyChanged -= Radio_PropertyChanged;
                Radio.SliceRemoved -= Radio_SliceRemoved;
                Radio.SliceAdded -= Radio_SliceAdded;
                // Passing false removes this connector's handlers but leaves the radio's own
                // connection open.
                if (disconnectRadio && Radio.Connected) Radio.Disconnect();
                if (Slice != null) Slice.PropertyChanged -= Slice_PropertyChanged;
                Slice = null;
                Radio = null;
            }
            // Clearing Connected lets a later Connect subscribe again; Initialized stays set, so
            // that call runs the handler at once instead of restarting discovery.
            Connected = false;

        }
        #endregion
        #endregion

    }
}
