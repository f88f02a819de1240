namespace DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL
{
    public enum UpdateManagerOnlineStatus
    {
        Offline,
        Online,
        CurrentSessionOffline,
        ConnectedToOfflineSource,
        NotConnected = Offline,
        ConnectedLatest = Online,
        DownLoadComplete = Online,
        NoUpdateFilesInSource = CurrentSessionOffline
    }

    public enum UpdateManagerOfflineStatus
    {
        OnlineOperation,
        OfflineFileLoaded,
        OfflineUpdatesOutdated,
        OfflineFileSourceInvalid,
        NoLocalUpdateFiles = OnlineOperation,
        WorkingLatestOfflineSource = OfflineFileLoaded,
        WorkingOutDateOfflineSource = OfflineUpdatesOutdated,
        InvalidOfflineSource = OfflineFileSourceInvalid
    }

    public enum SelectedScreen
    {
        Home,
        SoftwareUpdates,
        GetConnPacks,           // Download ConnPacks
        ManageConnPacks,        // Install / Uninstall ConnPacks
        ExportPackages,
        Settings,
        Recommended = Home,
        RecommendedUpdates = Home,
        Expert = SoftwareUpdates,
        CP = GetConnPacks
    }

    public enum ProgressMode
    {
        Downloading,
        Installing,
        Exporting,
        Importing,
        Uninstalling,
        Download = Downloading,
        Install = Installing,
        Export = Exporting,
        Import = Importing,
        Uninstall = Uninstalling
    }

    /// <summary>
    /// Mirrors the levels of the Windows Installer user interface, from none to full.
    /// </summary>
    public enum MsiDisplayOptions
    {
        /// <summary>
        /// Displays no UI to users
        /// </summary>
        NoUI,

        /// <summary>
        /// Displays basic UI to users
        /// </summary>
        BasicUI,

        /// <summary>
        /// Displays basic UI to users with no modal dialog boxes
        /// </summary>
        ReducedUI,

        /// <summary>
        /// Displays Full UI to users
        /// </summary>
        FullUI
    }

    /// <summary>
    /// Values are set explicitly, so Full is 0 and the default of an uninitialised field; keep
    /// these numbers if they are stored or passed on.
    /// </summary>
    public enum ExeDisplayOptions
    {
        /// <summary>
        /// Displays no UI to users
        /// </summary>
        NoUI = 1,

        /// <summary>
        /// Displays Full UI to users
        /// </summary>
        Full = 0
    }

    public enum ExeInstallOption
    {
        Install,
        UnInstall
    }

    /// <summary>
    /// Members follow the order of the Windows Installer logging switches; inserting one in the
    /// middle shifts every later value.
    /// </summary>
    public enum MsiLoggingOptions
    {
        StatusMessages,
        NonFatalWarnings,
        AllErrorMessages,
        StartUpOfActions,
        ActionSpecificRecords,
        UserRequests,
        InitialUIParameters,
        OutOfMemoryOrFatalExit,
        OutOfDiskSpace,
        TerminalProperties,
        VerboseOutput,
        ExtraDebugInfo,
        AppendToLogFile,
        LogAll
    }
    /// <summary>
    /// Same numbering as ExeDisplayOptions, with Full as 0 and the default.
    /// </summary>
    public enum HotFixDisplayOptions
    {
        /// <summary>
        /// Displays no UI to users
        /// </summary>
        NoUI = 1,

        /// <summary>
        /// Displays Full UI to users
        /// </summary>
        Full = 0
    }

    public enum HotFixInstallOption
    {
        Install,
        UnInstall
    }

    public enum ExeLoggingOptions
    {
        StatusMessages = 0,
        NonFatalWarnings,
        AllErrorMessages,
        StartUpOfActions,
        ActionSpecificRecords,
        UserRequests,
        InitialUIParameters,
        OutOfMemoryOrFatalExit,
        OutOfDiskSpace,
        TerminalProperties,
        VerboseOutput,
        ExtraDebugInfo,
        AppendToLogFile,
        LogAll
    }

    /// <summary>
    /// Members follow the order of the Windows Installer repair switches.
    /// </summary>
    public enum MsiRepairOptions
    {
        FileMissing,
        OlderVersionInstalled,
        EqualOlderVersionInstalled,
        DifferentVersionInstalled,
        Checksum,
        ForceAll,
        ForceUserRegistery,
        ForceComputerRegistery,
        ShortCut,
        RunSource
    }

    public enum MsiInstallOptions
    {
        Install,
        Uninstall,
        Administrative,
        AdvertiseUser,
        AdvertiseAll,
        InstallUpdate,
        UninstallUpdate,
        Repair
    }

    /// <summary>
    /// Each command pairs with an UpdateType: Msi uses Install and Uninstall, Hotfix the HotFix
    /// pair, EXE the EXE pair, MsiUpdate the MsiUpdate pair.
    /// </summary>
    public enum InstallCommands
    {
        Install, //-> Fresh Installation
        Uninstall, //-> Already Installed
        Repair, //-> Already Installed
        InstallHotFix, //-> To install HotFixes to already installed version
        UninstallHotFix, //-> To uninstall a specific version.
        DownloadOnly, //-> Just Download the product
        InstallEXE, //-> Fresh Installation
        UninstallEXE, //-> Already Installed
        InstallMsiUpdate,   //-> Fresh Installation
        UninstallMsiUpdate  //-> Already Installed
    }

    public enum MsiProductAdvertise
    {
        None,
        Transform,
        LanguageID
    }

    public enum MsiRestartOptions
    {
        None,
        NoRestart,
        PromptRestart,
        ForceRestart
    }

    /// <summary>
    /// Tracks an item from start to outcome; values after Success are failure kinds that tell a
    /// download failure apart from a failed signature check.
    /// </summary>
    public enum InstallResult
    {
        NotStarted,
        Downloading,
        Ready,
        OnGoing,
        Success,
        Failed,
        FailedToDownload,
        SignatureVerificationFailed,
        FailedToInstallRetiredConnpack
    }

    public enum MultiFileDownloadResult
    {
        NotStarted,
        Downloading,
        Success,
        Failed,
        Cancelled
    }

    public enum MultiFileInstallStatus
    {
        Success,
        Failed
    }

    public enum OperationType
    {
        Download,
        Install,
        Uninstall
    }
}
