/*
 * Describes the general product updates file as XML-serializable classes.
 * GeneralProductUpdatesConfiguration is the root element GeneralProductUpdates and holds a
 * FileVersion child element and an array of OtherProducts entries. Each entry has a Version
 * attribute, a type name and a download item. Properties marked XmlIgnore are never read from or
 * written to the XML: they carry install, download and selection state and computed sizes that are
 * set at run time.
 */
using System;
using System.Xml.Serialization;

namespace DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL.Configurations
{
    /// <summary>
    /// GeneralUpdatesConfiguration
    /// </summary>
    [Serializable]
    [XmlRoot("GeneralProductUpdates")]
    public class GeneralProductUpdatesConfiguration : UpdateManagerConfiguration
    {
        /// <summary>
        /// Excluded from the XML, so after deserialization this is null until other code assigns
        /// it.
        /// </summary>
        [XmlIgnore]
        public override UpdateManagerConfiguration Configuration { get; set; }

        public string FileVersion { get; set; }

        public OtherProducts[] Products { get; set; }

        /// <summary>
        /// Calculate and used to show in Update Manager size in UI
        /// </summary>
        [XmlIgnore]
        public double TotalSelectedOtherProductsSize { get; set; }

        /// <summary>
        /// Passes the GeneralProductUpdates kind to the base class; XmlSerializer needs this
        /// parameterless constructor to create the object when reading the file.
        /// </summary>
        public GeneralProductUpdatesConfiguration() :
            base(UpdateManagerConfigurationType.GeneralProductUpdates)
        { }
    }

    [Serializable]
    public class OtherProducts
    {
        [XmlAttribute]
        public string Version { get; set; }
        public string ProductTypeName { get; set; }

        public UpdateManagerDownloadItem Product { get; set; }

        [XmlIgnore]
        public bool IsInstalled { get; set; }

        [XmlIgnore]
        public bool IsDownloaded { get; set; }

        [XmlIgnore]
        public string DownloadPath { get; set; }

        [XmlIgnore]
        public bool IsExpanded { get; set; }

        [XmlIgnore]
        public bool IsRecommended { get; set; }

        [XmlIgnore]
        public bool IsSelected { get; set; }

        [XmlIgnore]
        public bool IsSelectedInExportUpdates { get; set; }

        [XmlIgnore]
        public bool Install { get; set; }

        /// <summary>
        //  Calculate  and used to show in Update Manager size in UI
        /// </summary>
        [XmlIgnore]
        public double TotalSelectedOtherProductsSize { get; set; }
    }
}
