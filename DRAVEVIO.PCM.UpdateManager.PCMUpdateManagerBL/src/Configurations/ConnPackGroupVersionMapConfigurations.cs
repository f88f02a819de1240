using System;
using System.Xml.Serialization;

namespace DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL.Configurations
{
    /// <summary>
    /// Deserialised from XML. Each group either lists its packs directly or maps versions through
    /// the PCM and SAB tables.
    /// </summary>
    [XmlRoot("ConnPackGroupVersionMapping")]
    [Serializable()]
    public class ConnPackGroupVersionMapConfiguration : UpdateManagerConfiguration
    {
        /// <summary>
        /// Gets or sets the configuration.
        /// </summary>

        [XmlIgnore]
        public override UpdateManagerConfiguration Configuration { get; set; }

        /// <summary>
        /// get or set file Version
        /// </summary>
        public string FileVersion
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the ConnPackGroups.
        /// </summary>
        public ConnPackGroup[] ConnPackGroups
        {
            get;
            set;
        }

        /// <summary>
        /// Passes its own configuration type to the base class, and the parameterless form is what
        /// the XML serializer requires.
        /// </summary>
        public ConnPackGroupVersionMapConfiguration() : base(UpdateManagerConfigurationType.ConnPackGroupVersionMapping)
        {
        }
    }
    /// <summary>
    /// Class ConnPackGroup.
    /// </summary>
    [Serializable()]
    public class ConnPackGroup
    {
        /// <summary>
        /// Gets or sets the name of the IED group.
        /// </summary>
        /// <value>The name of the IED group.</value>
        public string IEDGroupName { get; set; }

        /// <summary>
        /// Gets or sets the search key.
        /// </summary>
        /// <value>The search key.</value>
        public string SearchKeyWord { get; set; }

        /// <summary>
        /// Gets or sets the display order.
        /// </summary>
        /// <value>The display order.</value>
        public int DisplayOrder { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is SAB supported.
        /// </summary>
        /// <value><c>true</c> if this instance is SAB supported; otherwise, <c>false</c>.</value>
        public bool IsSABSupported { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is grouped.
        /// </summary>
        /// <value><c>true</c> if this instance is grouped; otherwise, <c>false</c>.</value>
        public bool IsGrouped { get; set; }

        /// <summary>
        /// Gets or sets the connections pack versions.
        /// </summary>
        /// <value>The connections pack versions.</value>
        public ConnPackVersion[] ConnPacks { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [requires PCM version mapping].
        /// </summary>
        /// <value><c>true</c> if [requires PCM version mapping]; otherwise, <c>false</c>.</value>
        public bool RequiresPCMVersionMapping { get; set; }

        /// <summary>
        /// Gets or sets the PCM version mapping.
        /// </summary>
        /// <value>The PCM version mapping.</value>
        public PCMConnPackVersionMapping[] PCMVersionMapping { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [requires SAB version mapping].
        /// </summary>
        /// <value><c>true</c> if [requires SAB version mapping]; otherwise, <c>false</c>.</value>
        public bool RequiresSABVersionMapping { get; set; }

        /// <summary>
        /// Gets or sets the SAB version mapping.
        /// </summary>
        /// <value>The SAB version mapping.</value>
        public SABConnPackVersionMapping[] SABVersionMapping { get; set; }

    }
    /// <summary>
    /// Class ConnPackVersion.
    /// </summary>
    [Serializable()]
    public class ConnPackVersion
    {
        /// <summary>
        /// Gets or sets the name of the IED name in registry.
        /// </summary>
        /// <value>The name of the IED name in registry.</value>
        public string IEDNameInRegistry { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is SAB supported.
        /// </summary>
        /// <value><c>true</c> if this instance is SAB supported; otherwise, <c>false</c>.</value>
        public bool IsSABSupported { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [requires PCM version mapping].
        /// </summary>
        /// <value><c>true</c> if [requires PCM version mapping]; otherwise, <c>false</c>.</value>
        public bool RequiresPCMVersionMapping { get; set; }

        /// <summary>
        /// Gets or sets the PCM version mapping.
        /// </summary>
        /// <value>The PCM version mapping.</value>
        public PCMConnPackVersionMapping[] PCMVersionMapping { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [requires SAB version mapping].
        /// </summary>
        /// <value><c>true</c> if [requires SAB version mapping]; otherwise, <c>false</c>.</value>
        public bool RequiresSABVersionMapping { get; set; }

        /// <summary>
        /// Gets or sets the SAB version mapping.
        /// </summary>
        /// <value>The SAB version mapping.</value>
        public SABConnPackVersionMapping[] SABVersionMapping { get; set; }

    }
    /// <summary>
    /// Class PCMConnPackVersionMapping.
    /// </summary>
    [Serializable()]
    public class PCMConnPackVersionMapping
    {
        /// <summary>
        /// Gets or sets the connection pack MSI unique identifier.
        /// </summary>
        /// <value>The connection pack MSI unique identifier.</value>
        public Guid ConnPackMsiGuid { get; set; }

        /// <summary>
        /// Gets or sets the version.
        /// </summary>
        /// <value>The version.</value>
        public string Version { get; set; }

        /// <summary>
        /// Gets the PCM versions supported.
        /// </summary>
        /// <value>The PCM versions supported.</value>
        public string[] PCMVersionSupported { get; set; }

        /// <summary>
        /// Not documented in the shown code, but it is serialised with the mapping as a plain
        /// string list.
        /// </summary>
        public string[] InstalledConnPacks { get; set; }
    }
    /// <summary>
    /// Class SABConnPackVersionMapping.
    /// </summary>
    [Serializable()]
    public class SABConnPackVersionMapping
    {
        /// <summary>
        /// Gets or sets the connection pack MSI unique identifier.
        /// </summary>
        /// <value>The connection pack MSI unique identifier.</value>
        public Guid ConnPackMsiGuid { get; set; }

        /// <summary>
        /// Gets or sets the version.
        /// </summary>
        /// <value>The version.</value>
        public string Version { get; set; }

        /// <summary>
        /// Gets the SAB versions supported.
        /// </summary>
        /// <value>The SAB versions supported.</value>
        public string[] SABVersionSupported { get; set; }

        /// <summary>
        /// Mirrors the PCM mapping's InstalledConnPacks for the SAB side.
        /// </summary>
        public string[] InstalledConnPacks { get; set; }
    }
}
