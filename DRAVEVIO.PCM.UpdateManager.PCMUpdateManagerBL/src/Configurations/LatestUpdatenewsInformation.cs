/*
 * Maps a LatestUpdateNews XML element whose Date and UpdateInformation values are read from
 * attributes rather than child elements.
 */
using System.Xml.Serialization;

namespace DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL.Configurations
{
    [XmlRoot("LatestUpdateNews")]
    public class LatestUpdateNewsInformation
    {
        [XmlAttribute]
        public string Date { get; set; }

        [XmlAttribute]
        public string UpdateInformation { get; set; }
    }
}
