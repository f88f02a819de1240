using System;
using System.Xml.Serialization;

namespace DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL.Configurations
{
    /// <summary>
    /// XML root of the mapping between pack names and their versions with supported IED types. It
    /// has no base configuration type.
    /// </summary>
    [XmlRoot("ConnpackIEDTypeMappingConfig")]
    [Serializable()]
    public class ConnpackIEDTypeMappingConfiguration
    {
        /// <summary>
        /// get or set file Version
        /// </summary>
        public string FileVersion
        {
            // Kept as text as read from the file, with no parsing.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the connpack iedtype mapping.
        /// </summary>
        /// <value>The connpack iedtype mapping.</value>
        public ConnpackIEDTypeMapping[] ConnpackIEDTypeMappingList { get; set; }
    }

    /// <summary>
    /// Class ConnpackIdeTypeMapping.
    /// </summary>
    [Serializable()]
    public class ConnpackIEDTypeMapping
    {
        /// <summary>
        /// Gets or sets the name of the connpack.
        /// </summary>
        /// <value>The name of the connpack.</value>
        [XmlAttribute("ConnpackName")]
        public string ConnpackName { get; set; }

        /// <summary>
        /// Gets or sets the connpack version and ied type.
        /// </summary>
        /// <value>The connpack version and ied type.</value>
        public ConnpackVersionAndIEDType[] ConnpackVersionAndIEDTypes { get; set; }        
    }

    /// <summary>
    /// Class ConnpackVersionAndIEDType.
    /// </summary>
    [Serializable()]
    public class ConnpackVersionAndIEDType
    {
        /// <summary>
        /// Gets or sets the connpack version.
        /// </summary>
        /// <value>The connpack version.</value>
        [XmlAttribute("ConnPackVersion")]
        public string ConnPackVersion { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is64 bit compatible.
        /// </summary>
        /// <value><c>true</c> if this instance is64 bit compatible; otherwise, <c>false</c>.</value>
        public bool Is64BitCompatible { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is digitally signed.
        /// </summary>
        /// <value><c>true</c> if this instance is digitally signed; otherwise, <c>false</c>.</value>
        public bool IsDigitallySigned { get; set; }

        /// <summary>
        /// Gets or sets the supported ied types list.
        /// </summary>
        /// <value>The supported ied types list.</value>
        public string SupportedIEDTypesList { get; set; }
    }
}
