using JalviRio.ZalveRex.AntennaGenius.Client;
using System.Xml.Serialization;
using System.IO;
using System.Collections.Generic;

namespace JalviRio.ZalveRex.AntennaGenius.Classes
{
    public class Export
    {
        public static Export Load (string fileName)
        {
            try
            {
                var deserializer = new XmlSerializer (typeof (Export));
                var xmlFileStream = new StreamReader (fileName);
                var antennas = (Export) deserializer.Deserialize (xmlFileStream);
                xmlFileStream.Close ();
                return antennas;
            }
            catch
            {
                return null;
            }
        }

        public bool Save (string fileName)
        {
            try
            {
                var path = Path.GetDirectoryName (fileName);
                Directory.CreateDirectory (path);

                var serializer = new XmlSerializer (typeof (Export));
                var xmlFileStream = new StreamWriter (fileName);
                serializer.Serialize (xmlFileStream, this);
                xmlFileStream.Close ();

                return true;
            }
            catch
            {
                return false;
            }
        }

        [XmlArray]
        public List<Antenna> Antennas { get; set; }

        public class Antenna
        {
            [XmlAttribute]
            public string Name { get; set; }

            [XmlAttribute]
            public Band Bands { get; set; }

            [XmlArray]
            public List<Output> Outputs { get; set; }
        }

        public class Output
        {
            [XmlAttribute]
            public int ProfileId { get; set; }

            [XmlAttribute]
            public string Name { get; set; }

            [XmlAttribute]
            public int Key { get; set; }

            [XmlAttribute]
            public int Modifier { get; set; }

            [XmlAttribute]
            public byte[] State { get; set; }

            [XmlAttribute]
            public byte[] Mask { get; set; }
        }
    }
}
