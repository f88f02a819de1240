using System;
using System.Linq;
using System.Xml.Serialization;
namespace DRAVEVIO.PCM.UpdateManager.SolleLix
{
    /// <summary>
    /// Directs to update manager Updates configuration xml file.
    /// </summary>
    [Serializable()]
    public class UpdateManagerDownloadItem
    {
        /// <summary>
        /// Each public read-write property maps by name to an XML element, so renaming one breaks
        /// existing files.
        /// </summary>
        public Guid DownloadID { get; set; }
        public UpdateType Type { get; set; }
        public string Name { get; set; }
        public Guid MsiPackageID { get; set; }
        public string RemoteFilePath { get; set; }
        public string InstallableFileName { get; set; }
        /// <summary>
        /// An int caps the value at about 2.1 billion.
        /// </summary>
        public int Size { get; set; }
        public string[] AdditionalFiles { get; set; }
        public string ReadMeLink { get; set; }
        public string InstallHelpLink { get; set; }
        public string ProductWebPageLink { get; set; }
        public bool IsAutoRestartOfUMRequired { get; set; }
        public bool IsUpdateWithSameName { get; set; }
        public string InstallableHashCode { get; set; }
    }

    /// <summary>
    /// XML file to directs to application updates.
    /// </summary>
    [Serializable()]
    [XmlRoot("UpdateManagerUpdates")]
    public class UpdateManagerUpdatesConfiguration
    {
        public string FileVersion { get; set; }

        /// <summary>
        /// Both arrays are optional in the file; a missing element leaves the property null, not
        /// empty.
        /// </summary>
        public UMUpdate[] Products { get; set; }
        public UMUpdate_V2[] Products_V2 { get; set; }
    }

    /// <summary>
    /// UM Update configuration Versions(update details)
    /// </summary>
    [Serializable()]
    public class UMUpdate
    {
        [XmlAttribute]
        public string Version { get; set; }
        public string ProductTypeName { get; set; }
        public string[] SupportedDotNetFrameWorks { get; set; }
        public UpdateManagerDownloadItem Product { get; set; }

        //This property is only for display purpose.Will not be used from Updates_Config.xml
        [System.Xml.Serialization.XmlIgnore()]
        public bool IsInstalled
        {
            get;
            set;
        }
        /// <summary>
        /// InstallOrder is read from the file, unlike the ignored flags around it.
        /// </summary>
        public int InstallOrder { get; set; }
        [System.Xml.Serialization.XmlIgnore()]
        public bool IsDownloaded
        {
            get;
            set;
        }
        [System.Xml.Serialization.XmlIgnore()]
        public string DownloadPath
        {
            get;
            set;
        }
    }


    /// <summary>
    /// UM Update configuration Versions(update details) for V2 schema
    /// </summary>
    public class UMUpdate_V2 : UMUpdate
    {
        /// <summary>
        /// Flag for mandatory update when the application is launched.
        /// </summary>
        public bool IsMandatoryUpdate { get; set; }

        /// <summary>
        /// Specifies the min version that is required to install the component.
        /// </summary>
        public string MinVersionRequired { get; set; }

    }
}
