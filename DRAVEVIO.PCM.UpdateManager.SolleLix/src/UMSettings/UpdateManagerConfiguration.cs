/*
 * Settings for the update manager, read and written by XmlSerializer under an UpdateConfiguration
 * root, with one element per property named like the property. Elements missing from the XML leave
 * strings null and booleans false.
 */
using System;
using System.Xml.Serialization;

namespace DRAVEVIO.PCM.UpdateManager.SolleLix.UMSettings
{
    [Serializable, XmlRoot("UpdateConfiguration")]
    public class UpdateManagerConfiguration
    {
        /// <summary>
        /// XmlIgnore keeps this path out of the XML, so it must be set in code after loading and is
        /// not saved.
        /// </summary>
        [XmlIgnore()]
        public string UmUpdateInstallLogFilePath { get; set; }
        [XmlElement("ServerAddress")]
        public string ServerAddress { get; set; }
        [XmlElement("DefaultServerAddress")]
        public string DefaultServerAddress { get; set; }
        [XmlElement("AutomaticUpdates")]
        public bool AutomaticUpdates { get; set; }
        [XmlElement("SpareDownloadedFiles")]
        public bool SpareDownloadedFiles { get; set; }
        [XmlElement("SparedFilesLocation")]
        public string SparedFilesLocation { get; set; }
        [XmlElement("LogFilesLocation")]
        public string LogFilesLocation { get; set; }
        [XmlElement("LatestProductName")]
        public string LatestProductName { get; set; }
        [XmlElement("InstallDocumentation")]
        public bool InstallDocumentation { get; set; }
        [XmlElement("InstallLanguageAddOns")]
        public bool InstallLanguageAddOns { get; set; }
        [XmlElement("IsOfflineInstalltionMode")]
        public bool IsOfflineInstalltionMode { get; set; }
        [XmlElement("OfflineServerPath")]
        public string OfflineServerPath { get; set; }
    }
}
