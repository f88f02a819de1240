using System;

namespace DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL.Configurations
{
    public enum UpdateManagerConfigurationType
    {
        None,
        /// <summary>
        /// Each value names one kind of configuration file the update manager loads or saves. The
        /// name a configuration class sets for itself comes first, so it is the one written to
        /// its file; the names the master list uses are aliases of the same value.
        /// </summary>
        PCMProductConfigurationType,
        PCMProducts = PCMProductConfigurationType,
        PCMProduct = PCMProductConfigurationType,
        SABProductConfigurationType,
        SABProducts = SABProductConfigurationType,
        SABProduct = SABProductConfigurationType,
        IEDProducts,
        PCMConnPackDependencyMatrix,
        PCMConnDependencyMatrix = PCMConnPackDependencyMatrix,
        GeneralProductUpdates,
        GeneralProducts = GeneralProductUpdates,
        GeneralProduct = GeneralProductUpdates,
        UpdateManagerUpdates,
        UpdateManagerFile = UpdateManagerUpdates,
        UpdateSettings,
        UpdateManagerSettings = UpdateSettings,
        UpdateFiles,
        UpdateFilesConfiguration = UpdateFiles,
        ConnPackGroupVersionMapping,
        ConnPackGroupVersionMap = ConnPackGroupVersionMapping,
        ConnPackIEDTypeMap,
        ConnPackGroupIEDMap = ConnPackIEDTypeMap,
        NewsUpdates,
        NewsUpdateFile = NewsUpdates,
        PCMConnPackManagerConfigurationType
    }

    public enum InstalledStatus
    {
        Installed,
        PartlyInstalled,
        NotInstalled,
        None,

        // The export screen's name: a product not installed is one to download.
        Download = NotInstalled
    }

    /// <summary>
    /// Serializable because the type travels with serialized item data, so renaming or reordering
    /// members breaks stored values.
    /// </summary>
    [Serializable]
    public enum UpdateType
    {
        /// <summary>
        /// It indicates that the product needs to be installed freshly or upgraded-to.
        /// It will uninstall existing versions of the same product.
        /// </summary>
        Msi,

        /// <summary>
        /// It indicates that a product has some latest hotfixes avaliable and should be installed.
        /// </summary>
        Hotfix,

        /// <summary>
        /// Marks a product delivered as an executable installer rather than an MSI package or
        /// hotfix.
        /// </summary>
        EXE,

        /// <summary>
        /// The UpdateManager downloads a product to a designated store and needs to perform no further action.
        /// </summary>
        DownloadOnly,

        /// <summary>
        /// It indicates that the product needs to be installed freshly or upgraded-to.
        /// Existing versions will not be uninstalled.
        /// </summary>
        MsiUpdate,

        /// <summary>
        /// Kinds of the documentation, preconfiguration and ACT template items, which the IED
        /// screens tell apart: a replaced (retired) document, the preconfiguration of the complete
        /// IED base product, and an optional template. They do not count when the screens decide
        /// whether an item still needs an update.
        /// </summary>
        REP,
        IED_BASEPRODUCT,
        Optional,

        SoftwarePackageDownload = DownloadOnly
    }

    /// <summary>
    /// Describes how data for a device type is integrated with the engineering application.
    /// </summary>
    public enum IEDTypeDataIntegrationType
    {
        NotApplicable,

        Tightly,

        Seperate,

        Mixed,

        ConnectivityPackge = Tightly,

        IEDVariant = Seperate,

        // The software updates screen's names: packages come with the product or per variant.
        ConnectivityPackage = Tightly,
        CompactSATypeDataPackage = Seperate,

        // Names the download and install commands use: Type1 packs connpacks with the product,
        // Type2 keeps them per variant.
        Type1 = Tightly,
        Type2 = Seperate,
        ConnPack = Tightly,
        // The silent install's name for device types whose packages come per variant.
        Hardware = Seperate
    }

    public enum NewsFeedType
    {
        Text,
        Link,
        Standard = Text,
        Links = Link
    }

    public enum NewsMediaType
    {
        None,
        Audio,
        Video,
        Image,
        Gif,
        YoutubeVideo,
        WebBrowser,
        /// <summary>
        /// The text-only view of a news item.
        /// </summary>
        Text,
        Neutral = None,
        VIDEO = Video,
        PHOTO = Image,
        ImageFromPath = Image,
        Images = WebBrowser,
        ImageAndText = WebBrowser
    }

}
