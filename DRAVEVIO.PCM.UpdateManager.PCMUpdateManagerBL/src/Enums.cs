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
        FullUI,

        Basic = BasicUI,
        SilentWithInstallationProcess = BasicUI,
        Full_UI = FullUI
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
        Full = 0,

        Silent = NoUI,
        Basic = Full,
        Full_UI = Full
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
        LogAll,
        Verbose = VerboseOutput,
        Verbose_Output_Logging = VerboseOutput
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
        Full = 0,

        Quiet = NoUI,
        Unattended = NoUI,
        Silent = NoUI,
        Full_UI = Full
    }

    public enum HotFixInstallOption
    {
        Install,
        UnInstall,
        Uninstall = UnInstall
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
        LogAll,
        Verbose = VerboseOutput,
        VerboseLoggingForInstallerAndUpgrades = VerboseOutput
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
        Repair,
        Reinstall = Repair,
        Update = InstallUpdate,
        RepairFiles = Repair,
        InstallUpdatePackage = InstallUpdate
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
        UninstallMsiUpdate,  //-> Already Installed

        // Names the command builders, the install manager's caller and the UI use.
        MsiInstall = Install,
        HotfixInstall = InstallHotFix,
        ExeInstall = InstallEXE,
        MsiPatch = InstallMsiUpdate,
        NoInstall = DownloadOnly,
        None = DownloadOnly,
        /// <summary>
        /// MultiFileInstallManager settles these commands itself (deletes or keeps the file and
        /// counts them done) and never queues them for the installer: the download-only kind.
        /// </summary>
        uninstall = DownloadOnly,
        // Names SolleLix's MultiFileInstallManager uses.
        InstallMsi = Install,
        InstallHotfix = InstallHotFix,
        InstallExe = InstallEXE
    }

    public enum MsiProductAdvertise
    {
        None,
        Transform,
        LanguageID,
        Advertised = Transform,
        Language = LanguageID
    }

    public enum MsiRestartOptions
    {
        None,
        NoRestart,
        PromptRestart,
        ForceRestart,
        Suppress = NoRestart,
        Prompt = PromptRestart,
        Force = ForceRestart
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
        FailedToInstallRetiredConnpack,
        /// <summary>
        /// The package file is not there to install (MultiFileInstallManager).
        /// </summary>
        alreadyReplaced,

        // Names the install manager, MultiFileInstallManager and the UI use for the same states.
        DownloadPending = NotStarted,
        ItemToDownload = NotStarted,
        Pending = Ready,
        InProgress = OnGoing,
        success = Success,
        Completed = Success,
        Failure = Failed,
        InstallFailure = Failed,
        criticalError = Failed,
        GenericFileNotFoundError = FailedToDownload,
        InstallFailureSinceDownloadFailed = FailedToDownload,
        GenericFilesNotSignedAndDenied = SignatureVerificationFailed,
        invalidCommand = FailedToInstallRetiredConnpack,
        ConnpackRetiredSinceDownloadFailed = FailedToInstallRetiredConnpack
    }

    /// <summary>
    /// MultiFileDownloadManager starts only commands in NotStarted (its Null); MultiFileInstallManager
    /// marks an item it wants downloaded "success" and one already on disk "alreadyDownloaded", and
    /// installs only items in that state, which is also what a finished download (Done) leaves.
    /// </summary>
    public enum MultiFileDownloadResult
    {
        NotStarted,
        Downloading,
        Success,
        Failed,
        Cancelled,
        InterruptedByUser,
        inadequateDiskSpace,
        invalidCommand,

        Null = NotStarted,
        DownloadPending = NotStarted,
        Idle = NotStarted,
        success = NotStarted,
        downloading = Downloading,
        Done = Success,
        alreadyDownloaded = Success,
        Error = Failed,
        DownloadCancelled = Cancelled,
        DownloadCancelledManually = InterruptedByUser
    }

    public enum MultiFileInstallStatus
    {
        Success,
        Failed,
        success = Success,
        criticalError = Failed
    }

    /// <summary>
    /// Download progress reports leave the operation unset, so Download is 0.
    /// </summary>
    public enum OperationType
    {
        Download,
        Install,
        Uninstall,
        downloadOnly = Download,
        downloadAndInstall = Install,
        uninstallOnly = Uninstall,
        Uninstallation = Uninstall
    }
}
