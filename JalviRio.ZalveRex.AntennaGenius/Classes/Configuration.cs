using System.Xml.Serialization;
using System.IO;
using System;
using System.Collections.Generic;
using Button = System.Windows.Controls.Button;
using ComboBox = System.Windows.Controls.ComboBox;
using System.Windows.Controls;
using System.Windows;
using FlexRadio = JalviRio.ZalveRex.AntennaGenius.Client.FlexDevice;
using System.Windows.Interop;

namespace JalviRio.ZalveRex.AntennaGenius.Classes
{
    public class Configuration
    {
        public static Configuration Current { get; set; }

        public static Configuration Load (string fileName)
        {
            StreamReader xmlFileStream = null;

            try
            {
                var deserializer = new XmlSerializer (typeof (Configuration));
                xmlFileStream = new StreamReader (fileName);
                var config = (Configuration) deserializer.Deserialize (xmlFileStream);
                config.FileName = fileName;
                xmlFileStream.Close ();
                return Configuration.Current = config;
            }
            catch (Exception e)
            {
                Console.WriteLine (e.Message);

                return Configuration.Current = new Configuration { FileName = fileName, Devices = new List<Device> () };
            }
            finally
            {
                if (xmlFileStream != null) xmlFileStream.Close ();
            }
        }

        public void Save ()
        {
            Save (FileName);
        }

        public void Save (string fileName)
        {
            var path = Path.GetDirectoryName (fileName);
            Directory.CreateDirectory (path);

            var serializer = new XmlSerializer (typeof (Configuration));
            var xmlFileStream = new StreamWriter (fileName);
            serializer.Serialize (xmlFileStream, this);
            xmlFileStream.Close ();
        }

        [XmlIgnore]
        public String FileName { get; set; }

        [XmlArray]
        public List<Device> Devices { get; set; }
    }

    public class Device
    {
        [XmlAttribute] public bool IsLocal { get; set; }

        [XmlAttribute] public string LocalIdent { get; set; }

        [XmlAttribute] public string Name { get; set; }

        [XmlIgnore]
        public string NameFull => $"{Name} ({Mode})";

        [XmlAttribute] public string Address { get; set; }

        [XmlAttribute] public int Port { get; set; }

        [XmlAttribute] public string Mode { get; set; }

        [XmlAttribute] public bool Topmost { get; set; }

        [XmlElement] public FlexRadio FlexRadioA { get; set; }

        [XmlElement] public FlexRadio FlexRadioB { get; set; }

        [XmlAttribute] public int Location_X { get; set; }

        [XmlAttribute] public int Location_Y { get; set; }

        [XmlAttribute] public int OML_X { get; set; }

        [XmlAttribute] public int OML_Y { get; set; }

        [XmlAttribute] public int OMR_X { get; set; }

        [XmlAttribute] public int OMR_Y { get; set; }
    }
}
