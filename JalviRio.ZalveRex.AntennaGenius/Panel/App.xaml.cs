using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Windows;
using JalviRio.ZalveRex.AntennaGenius.Classes;
using Configuration = JalviRio.ZalveRex.AntennaGenius.Classes.Configuration;
using Microsoft.Win32;
using System.Diagnostics;
using System.Threading;
using System.Windows.Automation.Peers;
using JalviRio.ZalveRex.AntennaGenius.Client;
using System.Text.RegularExpressions;
using System.Reflection;
using PropertyGroupDescription = System.Windows.Data.PropertyGroupDescription;

namespace JalviRio.ZalveRex.AntennaGenius.Panel
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : System.Windows.Application
    {
        internal static Mutex Mutex { get; set; }
        internal static string SerialNumber { get; set; }

        internal static string Mode { get; set; }

        internal static bool AutoConnect
        {
            get => bool.Parse(Registry.GetValue("Autoconnect", true).ToString());
            set => Registry.SetValue("Autoconnect", value);
        }

        public static RegistryKey Registry { get; set; }

        internal static JalviRio.ZalveRex.AntennaGenius.Client.Device Device { get; set; }
        internal static JalviRio.ZalveRex.AntennaGenius.Classes.Device CurrentConfig { get; set; }

        [STAThread]
        public static void Main(params string[] args)
        {
            try
            {
                Mutex = Mutex.OpenExisting("AntennaGeniusDesktop");
            }
            catch
            {
                Mutex = new Mutex(true, "AntennaGeniusDesktop");
            }

            System.Windows.Forms.Application.EnableVisualStyles();
            System.Windows.Forms.Application.SetCompatibleTextRenderingDefault(false);

            Configuration.Load(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData)
                + "\\BRATALIN Signature\\Antenna Genius\\Configuration.xml");

            Registry = Microsoft.Win32.Registry.CurrentUser.CreateSubKey("Software\\BRATALIN Signature\\Antenna Genius");

            if (AutoConnect)
            {
                SerialNumber = (string)Registry.GetValue("SerialNumber", null);
                Mode = (string)Registry.GetValue("Mode", null);
            }

            var app = new App();
            var window = new Main();

            // loop over the args, looking for -a0, -a1, -a2, -a3, etc
            foreach (string arg in args)
            {
                Match m = Regex.Match(arg, @"^-a(\d+)$");
                if (m.Success)
                {
                    // get the antenna number as an Int and subtract 1 to get the list index
                    int index = (Int32.Parse(m.Groups[1].Value) - 1);

                    // add an event to call DoConnect when the window is Activated
                    try
                    {
                        Classes.Device device = Configuration.Current.Devices[index];
                        window.Activated += (ss, ee) => {
                            window.DoConnect(device);
                        };
                    }
                    catch
                    {
                        System.Windows.MessageBox.Show("Item number " + (index + 1).ToString() + " out of range.", "Autoconnect failed", MessageBoxButton.OK, MessageBoxImage.Hand);
                    }
                }
            }

            app.ShutdownMode = ShutdownMode.OnMainWindowClose;

            app.InitializeComponent();
            app.DispatcherUnhandledException += AppObject_DispatcherUnhandledException;
            app.Startup += (ss, ee) => { Discovery.StartDiscovery(); };
            app.Exit += (ss, ee) => { Discovery.StopDiscovery(); };

            app.Run(window);
        }

        public static void SaveLocation(Window window, Classes.Device config)
        {
            config.Location_X = (int)window.Left;
            config.Location_Y = (int)window.Top;
            Configuration.Current.Save();
        }

        public static void AppObject_DispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            try
            {
                //Assign the format of the error message
                string message = string.Format("Application: {0}\n" +
                "Version: {1}\n" +
                "Framework Version: {2}\n" +
                "Description: {3}\n" +
                "Exception Info: {4}\n" +
                "Stack:\n{5}",
                AppDomain.CurrentDomain.FriendlyName,
                FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).ProductVersion,
                Environment.Version,
                e.Exception.Message,
                e.Exception.GetType().ToString(),
                e.Exception.StackTrace);

                //Write the error to the Application Event Viewer.
                EventLog myLog = new EventLog("Application");
                myLog.Source = "BRATALIN Signature";
                myLog.WriteEntry(message, EventLogEntryType.Error, 1);
            }
            //Event log may fail, but let's still handle the error
            catch { }
        }

    }
}
