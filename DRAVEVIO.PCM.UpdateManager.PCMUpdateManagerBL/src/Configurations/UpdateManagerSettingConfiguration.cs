/*
 * Holds the update manager's user settings as an UpdateConfiguration XML document. Each persisted
 * option maps to a child element. Configuration, UpdateManagerSettings and
 * OfflineInstallLogFilePath are marked XmlIgnore and exist only in memory. Both constructors tag
 * the instance with the UpdateSettings configuration type and point Configuration back at the
 * instance itself. The wrapping constructor also keeps the passed configuration in
 * UpdateManagerSettings but copies none of its values.
 */
using System;
using System.Xml.Serialization;
using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerInterfaces;

namespace DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL.Configurations
{
    [Serializable]
    [XmlRoot("UpdateConfiguration")]
    public class UpdateManagerSettingConfiguration : UpdateManagerConfiguration, IUpdateManagerConfiguration
    {
        /// <summary>
        /// Only the reference is stored, so the new object's serialized properties keep their
        /// defaults: null strings and arrays, false flags and zero sizes.
        /// </summary>
        public UpdateManagerSettingConfiguration(IUpdateManagerConfiguration configuration)
            : base(UpdateManagerConfigurationType.UpdateSettings)
        {
            this.UpdateManagerSettings = configuration;
            // Configuration is a self-reference, so code reading it gets this settings object.
            // Because it is XmlIgnore, deserialization never sets it and only the constructors do.
            this.Configuration = this;
        }

        /// <summary>
        /// XmlSerializer needs this public parameterless constructor to create the object before it
        /// fills the properties from XML.
        /// </summary>
        public UpdateManagerSettingConfiguration()
            : base(UpdateManagerConfigurationType.UpdateSettings)
        {
            this.Configuration = this;
        }

        /// <summary>
        /// Backing field for ServerAddress; it stays null until a non-null value is assigned.
        /// </summary>
        private string serverAddress;

        [XmlIgnore]
        public override UpdateManagerConfiguration Configuration { get; set; }

        [XmlIgnore]
        public IUpdateManagerConfiguration UpdateManagerSettings { get; set; }

        [XmlIgnore]
        public string OfflineInstallLogFilePath { get; set; }

        [XmlElement("ServerAddress")]
        public string ServerAddress
        {
            get
            {
                return this.serverAddress;
            }
            set
            {
                // A null assignment is ignored and does not clear the field, so the previous
                // address remains. Other values are stored trimmed, so "  host  " becomes "host".
                if (value != null)
                {
                    this.serverAddress = value.Trim();
                }
            }
        }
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

        [XmlElement("CurrentProxySetting")]
        public ProxySettings CurrentProxySetting { get; set; }

        [XmlElement("ProxyAutoDetect")]
        public bool ProxyAutoDetect { get; set; }

        [XmlElement("ProxyAddress")]
        public string ProxyAddress { get; set; }

        [XmlElement("AdvancedMode")]
        public bool AdvancedMode { get; set; }

        [XmlElement("InstallDocumentation")]
        public bool InstallDocumentation { get; set; }

        [XmlElement("InstallLanguageAddOns")]
        public bool InstallLanguageAddOns { get; set; }

        [XmlElement("PreConfigurationDownload")]
        public bool PreConfigurationDownload { get; set; }

        [XmlElement("ACTTemplateDownload")]
        public bool ACTTemplateDownload { get; set; }

        /// <summary>
        /// This value is serialized under the element name DeletionOfInstallers, not under the
        /// property name.
        /// </summary>
        [XmlElement("DeletionOfInstallers")]
        public bool DeleteInstalledPackages { get; set; }

        [XmlElement("IsWelcomeScreenShown")]
        public bool IsWelcomeScreenShown { get; set; }

        /// <summary>
        /// An array marked XmlElement is written as repeated SelectedLanguages elements directly
        /// under the root, with no wrapping container element. The same applies to the two arrays
        /// below.
        /// </summary>
        [XmlElement("SelectedLanguages")]
        public string[] SelectedLanguages { get; set; }

        [XmlElement("SelectedDocumentationLanguages")]
        public string[] SelectedDocumentationLanguages { get; set; }

        [XmlElement("SelectedPreConfigurations")]
        public string[] SelectedPreConfigurations { get; set; }

        [XmlElement("IsOfflineInstalltionMode")]
        public bool IsOfflineInstalltionMode { get; set; }

        [XmlElement("OfflineServerPath")]
        public string OfflineServerPath { get; set; }

        /// <summary>
        /// The window size and state are stored as given, with no range checks, so zero or negative
        /// sizes read from XML are kept.
        /// </summary>
        [XmlElement("FormHeight")]
        public int FormHeight { get; set; }

        [XmlElement("FormWidth")]
        public int FormWidth { get; set; }

        [XmlElement("IsMaximized")]
        public bool IsMaximized { get; set; }

        [XmlElement("LastReadNews")]
        public int LastReadNews { get; set; }
    }
}
