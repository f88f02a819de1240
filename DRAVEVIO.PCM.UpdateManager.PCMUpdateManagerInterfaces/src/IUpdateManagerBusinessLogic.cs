/*
 * Declares the contract for an update manager's business logic and the settings it works with. The
 * business-logic interface exposes a single configuration object that can be read or replaced,
 * plus a Dispose call. The configuration holds the server address, proxy choice, download and
 * install options, offline mode paths and window size values. Two enums name the proxy modes and
 * the kinds of update item, and each enum adds alias names that share the underlying values.
 */
namespace DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerInterfaces
{
    public interface IUpdateManagerBL
    {
        IUpdateManagerConfiguration Configuration { get; set; }
        /// <summary>
        /// Dispose is declared directly rather than inherited from IDisposable, so a using
        /// statement cannot take a variable typed as this interface.
        /// </summary>
        void Dispose();
    }

    public interface IUpdateManagerConfiguration
    {
        string ServerAddress { get; set; }
        string DefaultServerAddress { get; set; }
        bool  AutomaticUpdates { get; set; }
        bool SpareDownloadedFiles { get; set; }
        string SparedFilesLocation { get; set; }
        string LogFilesLocation { get; set; }
        string LatestProductName { get; set; }
        ProxySettings CurrentProxySetting { get; set; }
        bool ProxyAutoDetect { get; set; }
        string ProxyAddress { get; set; }

        bool AdvancedMode { get; set; }

        bool InstallDocumentation { get; set; }

        bool InstallLanguageAddOns { get; set; }

        bool PreConfigurationDownload { get; set; }

        bool ACTTemplateDownload { get; set; }

        bool DeleteInstalledPackages { get; set; }

        bool IsWelcomeScreenShown { get; set; }

        string[] SelectedLanguages { get; set; }

        string[] SelectedDocumentationLanguages { get; set; }

        string[] SelectedPreConfigurations { get; set; }

        bool IsOfflineInstalltionMode { get; set; }

        string OfflineServerPath { get; set; }

        string OfflineInstallLogFilePath { get;set; }

        int FormHeight { get; set; }

        int FormWidth { get; set; }

        bool IsMaximized { get; set; }

        int LastReadNews { get; set; }
    }

    public enum ProxySettings
    {
        /// <summary>
        /// The members are numbered 0 to 3 in declaration order, and every alias below reuses one
        /// of them. For example, Enum.Parse of "Manual" gives 3, the same as UseManual, so a switch
        /// can label each value only once.
        /// </summary>
        NotSpecified,
        NoProxy,
        /// <summary>
        /// The settings file stores the names the settings screen writes (NoProxy, DetectOurProxy,
        /// UseManual); the other names are aliases that read the same.
        /// </summary>
        DetectOurProxy,
        UseManual,
        DetectAutomatically = DetectOurProxy,
        SetManually = UseManual,
        None = NotSpecified,
        Default = NoProxy,
        AutoDetect = DetectOurProxy,
        Automatic = DetectOurProxy,
        Manual = UseManual,
        ManualProxyConfiguration = UseManual
    }

    public enum UpdateItemType
    {
        /// <summary>
        /// The members run from General = 0 to Category = 8, and the aliases repeat those values.
        /// ToString on an aliased value may return either name, so compare the values rather than
        /// their text.
        /// </summary>
        General,
        Product,
        ServicePack,
        Hotfix,
        LanguagePack,
        ConnectivityPackage,
        ConnectivityPackageModule,
        ToolComponent,
        Category,
        CATEGORY = Category,
        CONFIGURATION = ConnectivityPackage,
        CONFIGURATION_ENTITY = ConnectivityPackageModule,
        Tool = Product,
        Framework = ToolComponent,
        ServiceTool = ToolComponent
    }
}
