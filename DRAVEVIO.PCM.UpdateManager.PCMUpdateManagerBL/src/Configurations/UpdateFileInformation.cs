using System.Xml.Serialization;

namespace DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL.Configurations
{
    /// <summary>
    /// One product update file named in the master list: an UpdateFile element whose attributes
    /// give its file name, its version and the kind of configuration it holds.
    /// </summary>
    [XmlType("UpdateFile")]
    public class UpdateFileInformation
    {
        [XmlAttribute]
        public string Name { get; set; }

        [XmlAttribute]
        public string Version { get; set; }

        [XmlAttribute]
        public UpdateManagerConfigurationType ProductType { get; set; }
    }

    /// <summary>
    /// One connpack dependency file named in the master list: a ConnpackVersionMapping element
    /// whose attributes give its file name, its version and the IED type it describes.
    /// </summary>
    [XmlType("ConnpackVersionMapping")]
    public class ConnPackUpdateFileInformation
    {
        [XmlAttribute]
        public string Name { get; set; }

        [XmlAttribute]
        public string Version { get; set; }

        [XmlAttribute]
        public string IEDType { get; set; }
    }
}
