using System;
using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerFramework;

namespace DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL.Configurations
{
    public enum UpdateManagerConfigurationType
    {
        None,
        PCMProducts,
        SABProducts,
        IEDProducts,
        PCMConnDependencyMatrix,
        GeneralProducts,
        UpdateManagerUpdates,
        UpdateManagerSettings,
        UpdateFilesConfiguration,
        ConnPackGroupVersionMap,
        ConnPackIEDTypeMap,
        /// <summary>
        /// Each value names one kind of configuration file the update manager loads or saves.
        /// </summary>
        NewsUpdates
    }

    public enum InstalledStatus
    {
        Installed,
        PartlyInstalled,
        NotInstalled,
        None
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
        MsiUpdate
    }

    /// <summary>
    /// Describes how data for a device type is integrated with the engineering application.
    /// </summary>
    public enum IEDTypeDataIntegrationType
    {
        NotApplicable,

        Tightly,

        Seperate,

        Mixed
    }

    public enum NewsFeedType
    {
        Text,
        Link
    }

    public enum NewsMediaType
    {
        None,
        Audio,
        Video,
        Image,
        Gif,
        YoutubeVideo,
        WebBrowser
    }

}
