/*
 * Describes the SAB product update catalog with the same XmlSerializer pattern as the PCM one,
 * under the document element SABProductUpdates. The tree runs from SABProductConfiguration to
 * SABProducts, then to hotfixes (with their language add-on hotfixes), language add-ons and
 * add-ons, each leaf carrying an UpdateManagerDownloadItem. The shapes differ in places: the root
 * has no help links or size total, hotfixes have a registry path but no IsRollUp or
 * ContainsUMUpdate flag, and the language add-on types have no NameOfAddOn. Members marked
 * XmlIgnore are runtime state that resets to defaults on every load.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL.Configurations
{
    /// <summary>
    /// The document element is SABProductUpdates, so a PCM catalog document does not match this
    /// root.
    /// </summary>
    [Serializable()]
    [XmlRoot("SABProductUpdates")]
    public class SABProductConfiguration : UpdateManagerConfiguration
    {
        /// <summary>
        /// Ignored by the serializer and null after a load unless code sets it.
        /// </summary>
        [XmlIgnore]
        public override UpdateManagerConfiguration Configuration
        {
            get;
            set;
        }

        public string FileVersion
        {
            get;
            set;
        }

        /// <summary>
        /// Stays null when the XML has no Products element, so readers must check it before
        /// iterating.
        /// </summary>
        public SABProducts[] Products
        {
            get;
            set;
        }

        /// <summary>
        /// Tags the instance with SABProductConfigurationType; a ProductType element in the XML, if
        /// present, overwrites the tag after this constructor runs.
        /// </summary>
        public SABProductConfiguration()
            : base(UpdateManagerConfigurationType.SABProductConfigurationType)
        {
        }
    }

    [Serializable()]
    public class SABProducts
    {
        /// <summary>
        /// Version and InstallOrder are attributes of each product element.
        /// </summary>
        [XmlAttribute()]
        public string Version
        {
            get;
            set;
        }

        [XmlAttribute()]
        public int InstallOrder
        {
            get;
            set;
        }

        public string SABProductTypeName
        {
            get;
            set;
        }

        public Guid MsiGuid
        {
            get;
            set;
        }

        /// <summary>
        /// Read from the catalog; nothing in this class acts on it.
        /// </summary>
        public bool RecommendLatestHotFixOrRollupOnly
        {
            get;
            set;
        }
        public string HotFixRegistryPath
        {
            get;
            set;
        }

        public SABProductHotFix[] SABProductHotFixes
        {
            get;
            set;
        }

        public SABProductLanguageAddOn[] SABProductLanguageAddOns
        {
            get;
            set;
        }

        public SABProductAddOn[] SABProductAddOns
        {
            get;
            set;
        }

        /// <summary>
        /// Runtime-only state: never written, and false or zero after each load.
        /// </summary>
        [XmlIgnore]
        public bool IsInstalled
        {
            get;
            set;
        }
 
        [XmlIgnore]
        public bool IsExpanded
        {
            get;
            set;
        }

        /// <summary>
        /// Two separate totals; nothing here computes either one or keeps them consistent with the
        /// selection flags.
        /// </summary>
        [XmlIgnore]
        public double TotalSelectedSABHotfixAndAddonsSize
        {
            get;
            set;
        }

        [XmlIgnore]
        public double TotalSelectedSABProductUpdatesSize
        {
            get;
            set;
        }

        /// <summary>
        /// Written as HelpLinks wrapping HelpLink elements, as on PCMProducts.
        /// </summary>
        [XmlArray("HelpLinks")]
        [XmlArrayItem("HelpLink")]
        public List<HelpLink> HelpLinkList { get; set; }
    }

    /// <summary>
    /// One SAB hotfix. Unlike ProductHotFix, it carries its own HotFixRegistryPath and has no
    /// IsRollUp flag, so only RollUpHotFixIDs describes roll-up content.
    /// </summary>
    [Serializable()]
    public class SABProductHotFix
    {
        [XmlAttribute()]
        public int InstallOrder
        {
            get;
            set;
        }

        public string ProductHotFix
        {
            get;
            set;
        }

        public string HotFixID
        {
            get;
            set;
        }
        /// <summary>
        /// Catalog data, because it has no XmlIgnore.
        /// </summary>
        public string HotFixRegistryPath   
        {
            get;
            set;
        }

        public UpdateManagerDownloadItem SABHotFix
        {
            get;
            set;
        }

        /// <summary>
        /// A plain string array with no check that the IDs exist among the product's hotfixes.
        /// </summary>
        public string[] RollUpHotFixIDs
        {
            get;
            set;
        }

        public SABLanguageAddOnHotFix[] LangAddonHotFixes
        {
            get;
            set;
        }

        /// <summary>
        /// The normal and export selections are kept as separate flags.
        /// </summary>
        [XmlIgnore]
        public bool IsSelected
        {
            get;
            set;
        }

        [XmlIgnore]
        public bool IsSelectedInExportUpdates
        {
            get;
            set;
        }

        [XmlIgnore]
        public bool IsInstalled
        {
            get;
            set;
        }
  
        [XmlIgnore]
        public bool IsRecommended
        {
            get;
            set;
        }

        [XmlIgnore]
        public bool IsDownloaded
        {
            get;
            set;
        }
 
        [XmlIgnore]
        public string DownloadPath
        {
            get;
            set;
        }

    }

    /// <summary>
    /// Language add-on for a SAB product; only ProductLanguageAddOn and the download item are read
    /// from the XML.
    /// </summary>
    [Serializable()]
    public class SABProductLanguageAddOn
    {
        public string ProductLanguageAddOn
        {
            get;
            set;
        }

        public UpdateManagerDownloadItem LanguageAddOn
        {
            get;
            set;
        }

        [XmlIgnore]
        public bool IsInstalled
        {
            get;
            set;
        }

        [XmlIgnore]
        public bool IsSelected
        {
            get;
            set;
        }

        [XmlIgnore]
        public bool IsSelectedInExportUpdates
        {
            get;
            set;
        }

        [XmlIgnore]
        public bool IsRecommended
        {
            get;
            set;
        }

        [XmlIgnore]
        public bool IsDownloaded
        {
            get;
            set;
        }

        [XmlIgnore]
        public string DownloadPath
        {
            get;
            set;
        }

    }

    /// <summary>
    /// Language add-on hotfix for a SAB product. It has no SupportedHotFixIds or NameOfAddOn,
    /// unlike LanguageAddOnHotFix.
    /// </summary>
    [Serializable()]
    public class SABLanguageAddOnHotFix
    {
        public string SABProductHotFixLanguageAddOn
        {
            get;
            set;
        }

        public UpdateManagerDownloadItem LanguageAddOnHotFixItem
        {
            get;
            set;
        }

        public string HotFixID
        {
            get;
            set;
        }

        /// <summary>
        /// No XmlAttribute here, so InstallOrder is written as a child element, not an attribute.
        /// </summary>
        public int InstallOrder
        {
            get;
            set;
        }

        public bool IsRollUp
        {
            get;
            set;
        }

        public string[] RollUpHotFixIDs
        {
            get;
            set;
        }
        public string HotFixRegistryPath
        {
            get;
            set;
        }

        [XmlIgnore]
        public bool IsInstalled
        {
            get;
            set;
        }

        [XmlIgnore]
        public bool IsSelected
        {
            get;
            set;
        }

        [XmlIgnore]
        public bool IsSelectedInExportUpdates
        {
            get;
            set;
        }

        [XmlIgnore]
        public bool IsRecommended
        {
            get;
            set;
        }

        [XmlIgnore]
        public bool IsDownloaded
        {
            get;
            set;
        }

        [XmlIgnore]
        public string DownloadPath
        {
            get;
            set;
        }
    }

    /// <summary>
    /// Additional package for a SAB product; only ProductName and AddOn come from the XML.
    /// </summary>
    [Serializable()]
    public class SABProductAddOn
    {
        public string ProductName
        {
            get;
            set;
        }

        public UpdateManagerDownloadItem AddOn
        {
            get;
            set;
        }

        [XmlIgnore]
        public bool IsInstalled
        {
            get;
            set;
        }

        [XmlIgnore]
        public bool IsSelected
        {
            get;
            set;
        }

        [XmlIgnore]
        public bool IsSelectedInExportUpdates
        {
            get;
            set;
        }

        [XmlIgnore]
        public bool IsRecommended
        {
            get;
            set;
        }

        [XmlIgnore]
        public bool IsDownloaded
        {
            get;
            set;
        }

        [XmlIgnore]
        public string DownloadPath
        {
            get;
            set;
        }

    }
}
