/*
 * Describes the PCM product update catalog as an XmlSerializer data model with the document
 * element PCMProductUpdates. The tree runs from PCMProductConfiguration to PCMProducts, then to
 * hotfixes (with their language add-on hotfixes), language add-ons and add-ons. Each leaf carries
 * an UpdateManagerDownloadItem. Properties without XmlIgnore are catalog content read from and
 * written to the file. Those marked XmlIgnore (installed, selected, recommended, downloaded,
 * paths, size totals, expanded) are runtime state that is never written and resets to defaults on
 * every load.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL.Configurations
{      
    /// <summary>
    /// XmlSerializer needs the public parameterless constructor below to create this object when
    /// reading the document.
    /// </summary>
    [Serializable()]
    [XmlRoot("PCMProductUpdates")]
    public class PCMProductConfiguration : UpdateManagerConfiguration
    {
        /// <summary>
        /// Ignored by the serializer, so it is neither written nor read and stays null after a load
        /// unless code sets it.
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

        public PCMProducts[] Products
        {
            get;
            set;
        }

        /// <summary>
        /// Unlike the per-product totals, this sum has no XmlIgnore, so whatever value it holds is
        /// written into the XML and read back; nothing here computes it.
        /// </summary>
        public double TotalSelectedPCMProductsSize
        {
            get;
            set;
        }

        /// <summary>
        /// Written as a HelpLinks element that wraps one HelpLink element per list entry; the same
        /// mapping is used on products and download items.
        /// </summary>
        [XmlArray("HelpLinks")]
        [XmlArrayItem("HelpLink")]
        public List<HelpLink> HelpLinkList { get; set; }

        /// <summary>
        /// Tags the instance with PCMProductConfigurationType. When reading, XmlSerializer runs
        /// this constructor first, and a ProductType element in the XML, if present, then replaces
        /// the tag.
        /// </summary>
        public PCMProductConfiguration()
            : base(UpdateManagerConfigurationType.PCMProductConfigurationType)
        {
        }
    }

    
    [Serializable()]
    public class PCMProducts
    {     
        /// <summary>
        /// Version and InstallOrder are written as attributes on each product element rather than
        /// as child elements.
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

        public string PCMProductTypeName
        {
            get;
            set;
        }

        /// <summary>
        /// Guid is a value type, so a product without this element reads back as Guid.Empty, not
        /// null.
        /// </summary>
        public Guid MsiGuid
        {
            get;
            set;
        }

        public string HotFixRegistryPath
        {
            get;
            set;
        }

        public bool RecommendLatestHotFixOrRollupOnly
        {
            get;
            set;
        }
     
        public ProductHotFix[] PCMProductHotFixes
        {
            get;
            set;
        }

        public ProductLanguageAddOn[] PCMProductLanguageAddOns
        {
            get;
            set;
        }

        public ProductAddOn[] PCMProductAddOns
        {
            get;
            set;
        }

        /// <summary>
        /// Runtime-only state from here on: after a load these are false, zero or null until code
        /// fills them.
        /// </summary>
        [XmlIgnore]
        public bool IsInstalled
        {
            get;
            set;
        }

        [XmlIgnore]
        public double TotalSelectedPCMProductUpdatesSize
        {
            get;
            set;
        }

        [XmlIgnore]
        public double TotalSelectedPCMHotfixAndAddonsSize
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
        [XmlArray("HelpLinks")]
        [XmlArrayItem("HelpLink")]
        public List<HelpLink> HelpLinkList { get; set; }
    }
    
    /// <summary>
    /// One hotfix of a product. IsRollUp and RollUpHotFixIDs are stored values only, and no code
    /// here links those IDs to other ProductHotFix entries.
    /// </summary>
    [Serializable()]
    public class ProductHotFix
    {
        /// <summary>
        /// An attribute here, but LanguageAddOnHotFix.InstallOrder has no XmlAttribute and is
        /// written as a child element.
        /// </summary>
        [XmlAttribute()]
        public int InstallOrder
        {
            get;
            set;
        }

        public string PCMProductHotFix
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

        public string HotFixID
        {
            get;
            set;
        }

        public UpdateManagerDownloadItem PCMHotFix
        {
            get;
            set;
        }

        public LanguageAddOnHotFix[] LangAddonHotFixes
        {
            get;
            set;
        }
      
        /// <summary>
        /// The normal selection and the export selection are separate flags, so the same hotfix can
        /// be chosen in one and not the other.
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
        /// <summary>
        /// Has no XmlIgnore, so unlike the flags above it is catalog data read from the XML.
        /// </summary>
        public bool ContainsUMUpdate
        {
            get;
            set;
        }
    }
    

    /// <summary>
    /// Language add-on for a product; NameOfAddOn and the download item come from the XML, and the
    /// rest is runtime state.
    /// </summary>
    [Serializable()]
    public class ProductLanguageAddOn
    {
        public string PCMProductLanguageAddOn
        {
            get;
            set;
        }

        public UpdateManagerDownloadItem LanguageAddOn
        {
            get;
            set;
        }

        public string NameOfAddOn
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
    /// Language add-on hotfix. SupportedHotFixIds, HotFixID and the roll-up fields are plain stored
    /// strings with no cross-checks here, and its own HotFixRegistryPath sits beside the one on
    /// PCMProducts.
    /// </summary>
    [Serializable()]
    public class LanguageAddOnHotFix
    {
        public string PCMProductHotFixLanguageAddOn
        {
            get;
            set;
        }

        public string NameOfAddOn
        {
            get;
            set;
        }
   
        public string[] SupportedHotFixIds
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
    /// Additional package for a product; only ProductName and AddOn come from the XML.
    /// </summary>
    [Serializable()]
    public class ProductAddOn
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
