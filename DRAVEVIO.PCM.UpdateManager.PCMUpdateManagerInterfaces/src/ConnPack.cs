using System;
using System.Xml.Serialization;
using System.Diagnostics.CodeAnalysis;

namespace DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerInterfaces
{
    /// <summary>
    /// Represents a single connectivity package entry in DRAVEVIO\UpdateManager 2\config\configuration.xml.
    /// </summary>
    [XmlRoot("ConnPack")]
    [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Earlier approved.")]
    [SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic")]
    [System.Serializable]
    public class ConnPack
    {
        /// <summary>Name of the connectivity package. Must match the folder in C:\Program Files \DRAVEVIO\ConnectivityPackages.</summary>
        [XmlElement(ElementName = "Name")]
        public string Name;

        /// <summary>Compatible with PCM600 1.5 onwards. Defines whether to override any connectivity pack if it ships the older version.</summary>
        [XmlAttribute(AttributeName = "ForceOlderVersion")]
        public Boolean ForceOlderVersion;

        /// <summary>
        /// Written as an XML attribute. When the attribute is missing from the file,
        /// deserialization leaves it false.
        /// </summary>
        [XmlAttribute(AttributeName = "Is64BitCompatible")]
        public Boolean Is64BitCompatible;

        /// <summary>Version of the connectivity package</summary>
        [XmlElement(ElementName = "Version")]
        public string Version;

        /// <summary>To maintain the Version and CP Type mapping.</summary>
        [XmlElement(ElementName = "ObjectTypes")]
        public string ObjectTypes;

        /// <summary>Constructor for XML Deserialization</summary>
        public ConnPack()
        { }

        /// <summary> Constructor to fill connpack information. </summary>
        public ConnPack(string name, string version)
        {
            // Only name and version are set here, so ForceOlderVersion and Is64BitCompatible stay
            // false and ObjectTypes stays null. Name becomes the key in ConnPackList, and a null
            // name makes Add there throw.
            Name = name;
            Version = version;
        }

    }
}
