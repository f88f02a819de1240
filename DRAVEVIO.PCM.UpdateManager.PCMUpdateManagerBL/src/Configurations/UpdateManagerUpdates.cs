/*
 * Describes the update file for the update manager itself. The root element UpdateManagerUpdates
 * holds a FileVersion and two separate arrays: Products of UMUpdate and Products_V2 of
 * UMUpdate_V2. UMUpdate_V2 extends UMUpdate with a mandatory flag and a minimum version, so
 * entries in both arrays share the serialized fields and the XmlIgnore run-time state for install,
 * download and selection.
 */
using System;
using System.Xml.Serialization;

namespace DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL.Configurations
{
    [Serializable]
    [XmlRoot("UpdateManagerUpdates")]
    public class UpdateManagerUpdatesConfiguration : UpdateManagerConfiguration
    {
        [XmlIgnore]
        public override UpdateManagerConfiguration Configuration { get; set; }

        public string FileVersion { get; set; }
        public UMUpdate[] Products { get; set; }

       
        /// <summary>
        /// Read from its own Products_V2 element; this class does not merge its entries into
        /// Products.
        /// </summary>
        public UMUpdate_V2[] Products_V2 { get; set; }

        //Calculate and used to show in Update Manager size in UI
        [XmlIgnore]
        public double TotalSelectedUMUpdatesProductsSize { get; set; }

        public UpdateManagerUpdatesConfiguration() :
            base(UpdateManagerConfigurationType.UpdateManagerUpdates)
        { }
    }

    [Serializable]
    public class UMUpdate
    {
        [XmlAttribute]
        public string Version { get; set; }
        public string ProductTypeName { get; set; }

        public string[] SupportedDotNetFrameWorks { get; set; }

        public UpdateManagerDownloadItem Product { get; set; }

        [XmlIgnore]
        public bool IsInstalled { get; set; }

        /// <summary>
        /// Serialized as a child element, not as an attribute like Version; a missing element reads
        /// as 0.
        /// </summary>
        public int InstallOrder { get; set; }

        [XmlIgnore]
        public bool IsDownloaded { get; set; }

        [XmlIgnore]
        public string DownloadPath { get; set; }

        [XmlIgnore]
        public bool IsExpanded { get; set; }

        [XmlIgnore]
        public bool IsRecommended { get; set; }

        [XmlIgnore]
        public bool IsSelectedInSoftwareUpdates { get; set; }

        [XmlIgnore]
        public bool IsSelectedInExportUpdates { get; set; }

        // Calculate and used to show in Update Manager size in UI
        [XmlIgnore]
        public double TotalSelectedUMUpdatesSize { get; set; }
    }

    /// <summary>
    /// Adds two serialized child elements; IsMandatoryUpdate reads as false when its element is
    /// absent.
    /// </summary>
    public class UMUpdate_V2 : UMUpdate
    {
        public bool IsMandatoryUpdate { get; set; }

        public string MinVersionRequired { get; set; }
    }
}
