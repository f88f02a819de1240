/*
 * Models one product's update description as XML-serializable classes. IEDProducts is the root and
 * nests variants, hardware versions, variant versions and connectivity packages, with language
 * add-ons, documentation, pre-configurations and ACT templates attached at several levels. Each
 * downloadable item wraps an UpdateManagerDownloadItem and carries XmlIgnore flags for install,
 * download and per-tab selection state, which the XML never supplies. The ShowInUninstallTab
 * getters on IEDConnPack, IEDVariantsVersion and the four per-language item classes all apply the
 * same rule: an installed item is listed only when its download item allows silent uninstallation,
 * or on IsInstalled alone when there is no download item.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL.Configurations
{
    /// <summary>
    /// A single media entry stored entirely as attributes of a MediaItem element; XmlSerializer
    /// writes MediaType by its enum member name, and Height and Width as plain numbers, with no
    /// unit fixed by this class.
    /// </summary>
    [Serializable]
    [XmlType("MediaItem")]
    public class MediaItem
    {
        [XmlAttribute("MediaType")]
        public NewsMediaType MediaType { get; set; }

        [XmlAttribute("MediaLink")]
        public string MediaLink { get; set; }

        [XmlAttribute("MediaTag")]
        public string MediaTag { get; set; }

        [XmlAttribute("Height")]
        public double Height { get; set; }

        [XmlAttribute("Width")]
        public double Width { get; set; }
    }

    /// <summary>
    /// A link and its source, both stored as attributes of a HelpLink element; lists of these sit
    /// under a HelpLinks wrapper element on both IEDProducts and IEDVariants.
    /// </summary>
    [Serializable]
    [XmlType("HelpLink")]
    public class HelpLink
    {
        [XmlAttribute("Link")]
        public string Link { get; set; }

        [XmlAttribute("Source")]
        public string Source { get; set; }
    }

    /// <summary>
    /// The XML root element for this class is named PCMConnPackDependencyMatrix, not IEDProducts.
    /// Every member marked XmlIgnore is run-time UI state, so a freshly deserialized object starts
    /// with all selections and expansions false and all totals zero.
    /// </summary>
    [Serializable]
    [XmlRoot("PCMConnPackDependencyMatrix")]
    [XmlInclude(typeof(HelpLink))]
    public class IEDProducts : UpdateManagerConfiguration
    {
        [XmlIgnore]
        public override UpdateManagerConfiguration Configuration { get; set; }

        /// <summary>
        /// Read from an attribute on the root element, unlike the FileVersion of
        /// GeneralProductUpdatesConfiguration, which is a child element.
        /// </summary>
        [XmlAttribute]
        public string FileVersion { get; set; }

        public string IEDType { get; set; }

        public string[] IEDVariantNames { get; set; }

        public IEDTypeDataIntegrationType TypeDataIntegrationType { get; set; }

        public string RegistryKey { get; set; }

        public IEDVariants[] Variants { get; set; }

        /// <summary>
        /// Serialized as one HelpLinks element that holds a HelpLink child element for each entry
        /// in the list.
        /// </summary>
        [XmlArray("HelpLinks")]
        [XmlArrayItem("HelpLink")]
        public List<HelpLink> HelpLinkList { get; set; }

        public ConnPackHardwareVersionMapping[] ConnPackHardwareVersionSupported { get; set; }

        public PCM600ConnPackVersionMapping[] PCM600ConnPackVersionSupported { get; set; }

        /// <summary>
        /// The property and its type share the name IEDConnPack, so the array is an IEDConnPack
        /// element whose items are also IEDConnPack elements.
        /// </summary>
        public IEDConnPack[] IEDConnPack { get; set; }

        public IEDDocumentation[] DocumentationItems { get; set; }

        public IEDPreConfiguration[] PreConfigurationItems { get; set; }

        public IEDACTTemplate[] ACTTemplateItems { get; set; }

        public IEDVersionLanguages[] Languages { get; set; }

        /// <summary>
        /// Calculated and used to show in CP size in UI
        /// </summary>
        [XmlIgnore]
        public double TotalIEDProductSize { get; set; }

        [XmlIgnore]
        public double TotalIEDConnPackSize { get; set; }

        [XmlIgnore]
        public bool IsCPProductExpanded { get; set; }

        [XmlIgnore]
        public double TotalIEDConnPackLangAddOnSize { get; set; }

        [XmlIgnore]
        public bool IsRecommendedProductExpanded { get; set; }
   
        [XmlIgnore]
        public bool IsCPConnPackNodeExpanded { get; set; }

        [XmlIgnore]
        public bool IsRecommendedConnPackNodeExpanded { get; set; }

        /// <summary>
        /// The false initializer only restates the default for bool. The CP, recommended, export
        /// and uninstall selections are kept in separate properties, so setting one leaves the
        /// others unchanged.
        /// </summary>
        [XmlIgnore]
        public bool IsCPProductSelected { get; set; } = false;

        [XmlIgnore]
        public bool IsRecommendedProductSelected { get; set; } = false;

        [XmlIgnore]
        public bool IsSelectedInExportUpdates { get; set; } = false;

        [XmlIgnore]
        public bool IsUninstallProductSelected { get; set; } = false;

        [XmlIgnore]
        public bool IsUninstallProductExpanded { get; set; }

        [XmlIgnore]
        public bool IsUninstallConnPackNodeExpanded { get; set; }

        [XmlIgnore]
        public InstalledStatus ProductInstalledStatus { get; set; }

        /// <summary>
        /// Passes the IEDProducts kind to the base class; XmlSerializer uses this parameterless
        /// constructor when reading the file.
        /// </summary>
        public IEDProducts() :
            base(UpdateManagerConfigurationType.IEDProducts)
        { }
    }

    /// <summary>
    /// Maps one connectivity package version to the hardware versions it supports and to a list of
    /// installed packages; each string array is a child element with one string element per entry.
    /// </summary>
    [Serializable]
    public class ConnPackHardwareVersionMapping
    {
        public string ConnPackVersion { get; set; }

        public string[] HardwareVersionSupported { get; set; }

        public string[] InstalledConnPacks { get; set; }

        /// <summary>
        /// An explicit parameterless constructor, which XmlSerializer requires in order to create
        /// instances.
        /// </summary>
        public ConnPackHardwareVersionMapping() { }
    }

    [Serializable]
    public class PCM600ConnPackVersionMapping
    {
        public string PCM600Version { get; set; }

        public string PCM600RegistryVersion { get; set; }

        /// <summary>
        /// A plain int element; when the element is absent, the value reads as 0.
        /// </summary>
        public int PCMInstallOrder { get; set; }

        public string[] ConnPackVersionSupported { get; set; }

        /// <summary>
        /// A single string, unlike the ConnPackVersionSupported array beside it.
        /// </summary>
        public string DedicatedConnPack { get; set; }

        public PCM600ConnPackVersionMapping() { }
    }

    /// <summary>
    /// One variant of a product, with its own hardware versions, connectivity packages, version
    /// mappings and help links; the mapping arrays use the same types as on IEDProducts.
    /// </summary>
    [Serializable]
    [XmlInclude(typeof(HelpLink))]
    public class IEDVariants
    {
        public string VariantType { get; set; }

        public string VariantTypeRegistryKey { get; set; }

        public IEDHardware[] HardwareVersion { get; set; }

        public IEDConnPack[] ConnPack { get; set; }

        public IEDTypeDataIntegrationType TypeDataIntegration { get; set; }

        public ConnPackHardwareVersionMapping[] ConnPackHardwareVersionSupported { get; set; }

        public PCM600ConnPackVersionMapping[] PCM600ConnPackVersionSupported { get; set; }

        public string ProductHomePage { get; set; }

        [XmlArray("HelpLinks")]
        [XmlArrayItem("HelpLink")]
        public List<HelpLink> HelpLinkList { get; set; }

        /// <summary>
        /// /// Calculated and used to show in CP size in UI
        /// </summary>
        [XmlIgnore]
        public double TotalVariantSize { get; set; }

        [XmlIgnore]
        public double TotalConnPackSizeOfMixedVariant { get; set; }

        [XmlIgnore]
        public bool IsCPVariantExpanded { get; set; }

        [XmlIgnore]
        public bool IsRecommendedVariantExpanded { get; set; }

        /// <summary>
        /// These selection flags are kept separately for the CP, recommended, export and uninstall
        /// tabs; none of them is serialized.
        /// </summary>
        [XmlIgnore]
        public bool IsCPVariantSelected { get; set; } = false;

        [XmlIgnore]
        public bool IsRecommendedVariantSelected { get; set; } = false;

        [XmlIgnore]
        public bool IsSelectedInExportUpdates { get; set; } = false;

        [XmlIgnore]
        public bool IsCPVariantInstalled { get; set; }

        [XmlIgnore]
        public bool IsUninstallVariantExpanded { get; set; }

        [XmlIgnore]
        public bool IsUninstallVariantSelected { get; set; } = false;

        [XmlIgnore]
        public InstalledStatus VariantInstalledStatus { get; set; }
    }

    /// <summary>
    /// Version and InstallOrder are attributes on the package element; an absent InstallOrder
    /// attribute reads as 0.
    /// </summary>
    [Serializable]
    public class IEDConnPack
    {
        [XmlAttribute]
        public string Version { get; set; }

        [XmlAttribute]
        public int InstallOrder { get; set; }

        /// <summary>
        /// The download item is stored in a child element named ConnPack, inside the element for
        /// this class.
        /// </summary>
        public UpdateManagerDownloadItem ConnPack { get; set; }

        public IEDVersionLanguages[] Languages { get; set; }

        /// <summary>
        /// A string array with one string element per entry; this class does not interpret the
        /// entries.
        /// </summary>
        public string[] PartOfConnPackInstallation { get; set; }

        [XmlIgnore]
        public bool IsLatestConnpack { get; set; }

        [XmlIgnore]
        public bool IsInstalled { get; set; }
     

        [XmlIgnore]
        public bool IsSelectedInConnPack { get; set; }

        [XmlIgnore]
        public bool IsSelectedInExportUpdates { get; set; }

        [XmlIgnore]
        public bool IsSelectedInRecommended { get; set; }

        /// <summary>
        /// /// Calculated and used to show in CP size in UI
        /// </summary>
        [XmlIgnore]
        public double TotalConnPackSize { get; set; }

        [XmlIgnore]
        public bool IsSupported { get; set; }


        [XmlIgnore]
        public bool IsRecommended { get; set; }

        [XmlIgnore]
        public bool IsDownloaded { get; set; }

        [XmlIgnore]
        public string DownloadPath { get; set; }

        [XmlIgnore]
        public bool IsSelectedInUninstall { get; set; }

        #region Uninstall UI Properties Implementation

        /// <summary>
        /// With a download item present, this returns true only when IsInstalled and
        /// ConnPack.SilentUninstallationSupported are both true, so an installed package without
        /// silent uninstall support stays hidden. With a null ConnPack it falls back to IsInstalled
        /// alone. For example, installed but without silent support gives false, while a null
        /// ConnPack with IsInstalled true gives true.
        /// </summary>
        [XmlIgnore]
        public bool ShowInUninstallTab
        {
            get
            {
                if (ConnPack != null)
                {
                    if (this.IsInstalled)
                    {
                        if (ConnPack.SilentUninstallationSupported)
                            return true;
                        else
                            return false;
                    }
                    else
                        return false;
                }
                else
                    return IsInstalled;
            }
        }
        #endregion
    }

    /// <summary>
    /// One hardware version of a variant. HardwareVersion is a child element while InstallOrder is
    /// an attribute, and it holds a single ConnPack rather than an array.
    /// </summary>
    [Serializable]
    public class IEDHardware
    {
        public string HardwareVersion { get; set; }

        [XmlAttribute]
        public int InstallOrder { get; set; }

        public IEDConnPack ConnPack { get; set; }

        public IEDTypeDataIntegrationType TypeDataIntegration { get; set; }

        public IEDVariantsVersion[] VariantVersions { get; set; }

        public IEDDocumentation[] DocumentationItems { get; set; }

        public IEDPreConfiguration[] PreConfigurationItems { get; set; }

        public IEDACTTemplate[] ACTTemplateItems { get; set; }

        /// <summary>
        /// /// Calculated and used to show in CP size in UI
        /// </summary>
        [XmlIgnore]
        public double TotalHardwareSize { get; set; }

        [XmlIgnore]
        public bool IsCPHardwareExpanded { get; set; }

        [XmlIgnore]
        public bool IsRecommendedHardwareExpanded { get; set; }

        [XmlIgnore]
        public bool IsPartlyInstalled { get; set; }

        [XmlIgnore]
        public bool IsInstalled { get; set; }

        [XmlIgnore]
        public bool IsSupported { get; set; }

        [XmlIgnore]
        public bool IsSelectedInConnPack { get; set; }

        [XmlIgnore]
        public bool IsSelectedInRecommended { get; set; }

        [XmlIgnore]
        public bool IsSelectedInExportUpdates { get; set; }

        [XmlIgnore]
        public bool IsSelectedInUninstall { get; set; }

        [XmlIgnore]
        public bool IsUninstallHardwareExpanded { get; set; }
    }

    /// <summary>
    /// InstallOrder here is a child element rather than an attribute as on IEDHardware and
    /// IEDConnPack, so an update file has to write it differently at this level.
    /// </summary>
    [Serializable]
    public class IEDVariantsVersion
    {
        public string VariantVersion { get; set; }

        public int InstallOrder { get; set; }

        public UpdateManagerDownloadItem IEDModule { get; set; }

        public IEDVersionLanguages[] Languages { get; set; }

        public IEDPreConfiguration[] PreConfigurationItems { get; set; }

        public IEDACTTemplate[] ACTTemplateItems { get; set; }

        /// <summary>
        /// Attribute tags of the variant version and their values, as the update file lists them;
        /// empty when it lists none. The software updates screen counts a version that has more
        /// than one of each.
        /// </summary>
        public string[] Tag { get; set; } = new string[0];

        /// <summary>
        /// Starts as an empty array like Tag, so code that reads it without any listed values gets
        /// an empty array rather than null.
        /// </summary>
        public string[] Values { get; set; } = new string[0];

        /// <summary>
        /// Run-time selection, install and download state, none of which is written to the XML.
        /// </summary>
        [XmlIgnore]
        public bool IsCPVariantSelected { get; set; }
        [XmlIgnore]
        public bool IsRecommendedVariantVersionSelected { get; set; }
        [XmlIgnore]
        public bool IsSelectedInExportUpdates { get; set; }
        [XmlIgnore]
        public bool IsInstalled { get; set; }
        [XmlIgnore]
        public bool IsDownloaded { get; set; }
        [XmlIgnore]
        public string DownloadPath { get; set; }
        [XmlIgnore]
        public bool IsRecommended { get; set; }
        [XmlIgnore]
        public bool IsSupported { get; set; }
        [XmlIgnore]
        public bool IsPreviousUpdateWithSameNameInstalled { get; set; }
        [XmlIgnore]
        public bool IsUninstallVariantSelected { get; set; }

        #region Uninstall UI Properties Implementation

        /// <summary>
        /// Applies the same rule as IEDConnPack.ShowInUninstallTab to the IEDModule download item:
        /// when IEDModule is present, it returns true only if the version is installed and the
        /// module supports silent uninstallation.
        /// </summary>
        [XmlIgnore]
        public bool ShowInUninstallTab
        {
            get
            {
                if (IEDModule != null)
                {
                    if (this.IsInstalled)
                    {
                        if (IEDModule.SilentUninstallationSupported)
                            return true;
                        else
                            return false;
                    }
                    else
                        return false;
                }
                else
                    return IsInstalled;
            }
        }
        #endregion
    }

    /// <summary>
    /// A language add-on. Language holds one value while SupportedLanguages holds several, and the
    /// serialized element for the lowercase isCommonLanguageAddonForIEDProduct keeps that exact
    /// spelling.
    /// </summary>
    [Serializable]
    public class IEDVersionLanguages
    {
        public string Language { get; set; }

        public List<string> SupportedLanguages { get; set; }

        public string HardwareVersion { get; set; }

        public bool isCommonLanguageAddonForIEDProduct { get; set; }

        public UpdateManagerDownloadItem LanguageAddOn { get; set; }

        [XmlIgnore]
        public bool IsSelectedInConnPack { get; set; }

        [XmlIgnore]
        public bool IsSelectedInUninstall { get; set; }

        /// <summary>
        /// The per-tab selection maps are keyed by Guid, each with a list of strings. They have no
        /// initializer, so each stays null until other code assigns it, and none is serialized.
        /// </summary>
        [XmlIgnore]
        public Dictionary<Guid, List<string>> ListOfSelectedVariantsInCP { get; set; }

        [XmlIgnore]
        public Dictionary<Guid, List<string>> ListOfSelectedVariantsInUninstall { get; set; }

        [XmlIgnore]
        public bool IsRecommended { get; set; }

        [XmlIgnore]
        public Dictionary<Guid, List<string>> ListOfSelectedVariantsInRecommended { get; set; }

        [XmlIgnore]
        public Dictionary<Guid, List<string>> ListOfSelectedVariantsInExport { get; set; }

        [XmlIgnore]
        public bool IsSelectedInRecommendedUpdates { get; set; }

        [XmlIgnore]
        public bool IsSelectedInExportUpdates { get; set; }

        [XmlIgnore]
        public bool IsInstalled { get; set; }

        [XmlIgnore]
        public bool IsDownloaded { get; set; }

        [XmlIgnore]
        public string DownloadPath { get; set; }

        /// <summary>
        /// The same uninstall rule as the other item classes, applied to LanguageAddOn: an
        /// installed add-on is hidden unless LanguageAddOn supports silent uninstallation, and a
        /// null LanguageAddOn falls back to IsInstalled.
        /// </summary>
        [XmlIgnore]
        public bool ShowInUninstallTab
        {
            get
            {
                if (LanguageAddOn != null)
                {
                    if (this.IsInstalled)
                    {
                        if (LanguageAddOn.SilentUninstallationSupported)
                            return true;
                        else
                            return false;
                    }
                    else
                        return false;
                }
                else
                    return IsInstalled;
            }
        }
    }

    /// <summary>
    /// The same layout as IEDVersionLanguages, with Documentation as its download item; note that
    /// the uninstall flag here is spelled IsSelectedInUnInstall, with a capital I.
    /// </summary>
    [Serializable]
    public class IEDDocumentation
    {
        public string Language { get; set; }

        public List<string> SupportedLanguages { get; set; }

        public string HardwareVersion { get; set; }

        public bool isCommonDocumentationForIEDProduct { get; set; }

        public UpdateManagerDownloadItem Documentation { get; set; }

        [XmlIgnore]
        public bool IsSelectedInConnPack { get; set; }

        [XmlIgnore]
        public bool IsRecommended { get; set; }

        [XmlIgnore]
        public bool IsSelectedInUnInstall { get; set; }

        [XmlIgnore]
        public Dictionary<Guid, List<string>> ListOfSelectedVariantsInCP { get; set; }

        [XmlIgnore]
        public Dictionary<Guid, List<string>> ListOfSelectedVariantsInUninstall { get; set; }

        [XmlIgnore]
        public Dictionary<Guid, List<string>> ListOfSelectedVariantsInRecommended { get; set; }

        [XmlIgnore]
        public Dictionary<Guid, List<string>> ListOfSelectedVariantsInExport { get; set; }

        [XmlIgnore]
        public bool IsSelectedInRecommendedUpdates { get; set; }

        [XmlIgnore]
        public bool IsSelectedInExportUpdates { get; set; }

        [XmlIgnore]
        public bool IsInstalled { get; set; }

        [XmlIgnore]
        public bool IsDownloaded { get; set; }

        [XmlIgnore]
        public string DownloadPath { get; set; }

        #region Uninstall UI Properties Implementation

        /// <summary>
        /// Returns true for an installed item only when Documentation supports silent
        /// uninstallation; with no Documentation item, IsInstalled alone decides.
        /// </summary>
        [XmlIgnore]
        public bool ShowInUninstallTab
        {
            get
            {
                if (Documentation != null)
                {
                    if (this.IsInstalled)
                    {
                        if (Documentation.SilentUninstallationSupported)
                            return true;
                        else
                            return false;
                    }
                    else
                        return false;
                }
                else
                    return IsInstalled;
            }
        }
        #endregion
    }

    /// <summary>
    /// The same shape as IEDDocumentation with a PreConfiguration download item. Its uninstall map
    /// is named ListOfSelectedVariantsInUnInstall, unlike ListOfSelectedVariantsInUninstall on the
    /// language and documentation classes.
    /// </summary>
    [Serializable]
    public class IEDPreConfiguration
    {
        public string Language { get; set; }

        public List<string> SupportedLanguages { get; set; }

        public string HardwareVersion { get; set; }

        public bool isCommonPreConfigForIEDProduct { get; set; }

        public UpdateManagerDownloadItem PreConfiguration { get; set; }

        [XmlIgnore]
        public bool IsSelectedInConnPack { get; set; }

        [XmlIgnore]
        public bool IsSelectedInUnInstall { get; set; }

        [XmlIgnore]
        public bool IsRecommended { get; set; }

        [XmlIgnore]
        public Dictionary<Guid, List<string>> ListOfSelectedVariantsInCP { get; set; }

        [XmlIgnore]
        public Dictionary<Guid, List<string>> ListOfSelectedVariantsInUnInstall { get; set; }

        [XmlIgnore]
        public Dictionary<Guid, List<string>> ListOfSelectedVariantsInRecommended { get; set; }

        [XmlIgnore]
        public Dictionary<Guid, List<string>> ListOfSelectedVariantsInExport { get; set; }

        [XmlIgnore]
        public bool IsSelectedInRecommendedUpdates { get; set; }

        [XmlIgnore]
        public bool IsSelectedInExportUpdates { get; set; }

        [XmlIgnore]
        public bool IsInstalled { get; set; }

        [XmlIgnore]
        public bool IsDownloaded { get; set; }

        [XmlIgnore]
        public string DownloadPath { get; set; }

        #region Uninstall UI Properties Implementation

        /// <summary>
        /// Returns true for an installed item only when PreConfiguration supports silent
        /// uninstallation; with no PreConfiguration item, IsInstalled alone decides.
        /// </summary>
        [XmlIgnore]
        public bool ShowInUninstallTab
        {
            get
            {
                if (PreConfiguration != null)
                {
                    if (this.IsInstalled)
                    {
                        if (PreConfiguration.SilentUninstallationSupported)
                            return true;
                        else
                            return false;
                    }
                    else
                        return false;
                }
                else
                    return IsInstalled;
            }
        }
        #endregion
    }

    /// <summary>
    /// A per-language ACT template download. Unlike the documentation and pre-configuration
    /// classes, it has no SupportedLanguages list and no export selection map, only the CP,
    /// uninstall and recommended maps.
    /// </summary>
    [Serializable]
    public class IEDACTTemplate
    {       public string Language { get; set; }
            
            public bool isCommonTemplateForIEDProduct { get; set; }

            public UpdateManagerDownloadItem ACTTemplate { get; set; }

            public string HardwareVersion { get; set; }

            [XmlIgnore]
            public bool IsSelectedInConnPack { get; set; }

            [XmlIgnore]
            public bool IsSelectedInUnInstall { get; set; }

            [XmlIgnore]
            public bool IsRecommended { get; set; }

            [XmlIgnore]
            public Dictionary<Guid, List<string>> ListOfSelectedVariantsInCP { get; set; }

            [XmlIgnore]
            public Dictionary<Guid, List<string>> ListOfSelectedVariantsInUnInstall { get; set; }

            [XmlIgnore]
            public Dictionary<Guid, List<string>> ListOfSelectedVariantsInRecommended { get; set; }

            [XmlIgnore]
            public bool IsSelectedInRecommendedUpdates { get; set; }

            [XmlIgnore]
            public bool IsSelectedInExportUpdates { get; set; }

            [XmlIgnore]
            public bool IsInstalled { get; set; }

            [XmlIgnore]
            public bool IsDownloaded { get; set; }

            [XmlIgnore]
            public string DownloadPath { get; set; }

        #region Uninstall UI Properties Implementation

        /// <summary>
        /// Returns true for an installed template only when ACTTemplate supports silent
        /// uninstallation; with no ACTTemplate item, IsInstalled alone decides.
        /// </summary>
        [XmlIgnore]
        public bool ShowInUninstallTab
        {
            get
            {
                if (ACTTemplate != null)
                {
                    if (this.IsInstalled)
                    {
                        if (ACTTemplate.SilentUninstallationSupported)
                            return true;
                        else
                            return false;
                    }
                    else
                        return false;
                }
                else
                    return IsInstalled;
            }
        }
        #endregion
    }
}
