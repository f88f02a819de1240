/*
 * Holds the data passed around during a multi-file download-and-install run. Two EventArgs types
 * report the finished outcome and the running progress, and two command types describe each item.
 * A MultiFileInstallManagerCommand points to its MultiFileDownloadCommand through DownloadCommand,
 * and the completion args gather both kinds of command in dictionaries keyed by Guid. The two
 * command constructors start each item at DownloadPending, and a download also starts at Normal
 * priority; every other value keeps its C# default until the code raising the events assigns it.
 * The types have no logic beyond storing properties in backing fields, so keeping the values
 * consistent is up to the caller.
 */
using System;
using System.Collections.Generic;
using System.Net.BITS;
using System.Security.Cryptography;
using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL.Configurations;

namespace DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL
{
    /// <summary>
    /// Passed to listeners when the run finishes. Besides the commands, it carries the disk-space
    /// check results, the drives involved and an offline flag. No constructor sets anything, so the
    /// dictionaries and drive strings are null, the flags false and the space figures zero until
    /// the producer fills them.
    /// </summary>
    public class MultiFileInstallManagerCompletedEventArg : EventArgs
    {
        #region Member Variables

        /// <summary>
        /// Keyed by Guid, while each MultiFileInstallManagerCommand also carries its own CommandID.
        /// Nothing in this class makes the key and that property agree.
        /// </summary>
        private Dictionary<Guid, MultiFileInstallManagerCommand> mAllCommands;
        /// <summary>
        /// Kept apart from AllCommands, so one download command can be reached either here or
        /// through an install command's DownloadCommand property.
        /// </summary>
        private Dictionary<Guid, MultiFileDownloadCommand> mDownloadCommands;
        private OperationType mOperationType;
        /// <summary>
        /// Each flag pairs with a required-space figure and a drive string below. Because they
        /// default to false, an unset flag reads as "space available".
        /// </summary>
        private bool mIsDownloadSpaceUnAvailable;
        private bool mIsInstallSpaceUnAvailable;
        /// <summary>
        /// The unit of these figures is not fixed here. Producers and consumers must agree on it,
        /// since nothing converts between them.
        /// </summary>
        private long mDownloadSpaceRequired;
        private long mInstallSpaceRequired;
        /// <summary>
        /// Plain strings with no format enforced; a null value means the producer never set it.
        /// </summary>
        private string mDownloadDrive;
        private string mInstallDrive;
        /// <summary>
        /// Defaults to false, so a listener sees "online" unless the producer sets this explicitly.
        /// </summary>
        private bool mIsUpdateManagerOffline;
        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or Sets all the commands containing the instruction to process and install HotFixes.
        /// </summary>
        /// <value>
        /// The commands.
        /// </value>
        public Dictionary<Guid, MultiFileInstallManagerCommand> AllCommands
        {
            get { return mAllCommands; }
            set { mAllCommands = value; }
        }

        /// <summary>
        /// The setter swaps the whole dictionary reference. Code that kept the old dictionary does
        /// not see later replacements, though changes made inside a shared dictionary are visible
        /// to both.
        /// </summary>
        public Dictionary<Guid, MultiFileDownloadCommand> DownloadCommands
        {
            get { return mDownloadCommands; }
            set { mDownloadCommands = value; }
        }

        public OperationType OperationType { get => mOperationType; set => mOperationType = value; }

        public bool IsDownloadSpaceUnAvailable { get => mIsDownloadSpaceUnAvailable; set => mIsDownloadSpaceUnAvailable = value; }
        
        public bool IsInstallSpaceUnAvailable { get => mIsInstallSpaceUnAvailable; set => mIsInstallSpaceUnAvailable = value; }

        public long DownloadSpaceRequired { get => mDownloadSpaceRequired; set => mDownloadSpaceRequired = value; }
        public long InstallSpaceRequired { get => mInstallSpaceRequired; set => mInstallSpaceRequired = value; }
        public string DownloadDrive { get => mDownloadDrive; set => mDownloadDrive = value; }
        public string InstallDrive { get => mInstallDrive; set => mInstallDrive = value; }
        public bool IsUpdateManagerOffline { get => mIsUpdateManagerOffline; set => mIsUpdateManagerOffline = value; }

        #endregion
    }

    /// <summary>
    /// Raised repeatedly while work is under way and covers both the download and install phases.
    /// Every value is a plain field, so a listener sees only what the producer set before raising
    /// the event.
    /// </summary>
    public class MultiFileInstallManagerProgressEventArg : EventArgs
    {
        #region Member Variables

        /// <summary>
        /// Gets or sets all the commands containing the instruction to process and install HotFixes.
        /// </summary>
        /// <value>
        /// The commands.
        /// </value>
        public Dictionary<Guid, MultiFileInstallManagerCommand> AllCommands { get => allCommands; set => allCommands = value; }

        /// <summary>
        /// Defaults to false. Listeners can use it to tell a run that stops after downloading from
        /// one that goes on to install.
        /// </summary>
        public bool DownloadOnlyMode { get => downloadOnlyMode; set => downloadOnlyMode = value; }

        public OperationType OperationType { get => mOperationType; set => mOperationType = value; }
        /// <summary>
        /// The megabyte totals are unsigned. Nothing here computes DownloadProgress from them, so
        /// the producer must keep the totals and that value in step.
        /// </summary>
        public ulong TotalDownloadSizeInMB { get => totalDownloadSizeInMB; set => totalDownloadSizeInMB = value; }
        public ulong TotalTransferredInMB { get => totalTransferredInMB; set => totalTransferredInMB = value; }
        public int DownloadProgress { get => downloadProgress; set => downloadProgress = value; }
        /// <summary>
        /// Completed and total counts are independent integers. Nothing stops the completed count
        /// from exceeding the total, so a listener dividing them should guard against a zero total.
        /// </summary>
        public int DownloadCompletedCount { get => downloadCompletedCount; set => downloadCompletedCount = value; }
        public int TotalDownloadCommands { get => totalDownloadCommands; set => totalDownloadCommands = value; }
        /// <summary>
        /// Ready-made text rather than a number, so listeners can display it but not do arithmetic
        /// on it.
        /// </summary>
        public string CurrentDownloadSpeed { get => currentDownloadSpeed; set => currentDownloadSpeed = value; }
        /// <summary>
        /// Defaults to TimeSpan.Zero when it is not set, which a listener cannot tell apart from a
        /// real estimate of zero.
        /// </summary>
        public TimeSpan EstimatedDownloadTimeRemaining { get => estimatedDownloadTimeRemaining; set => estimatedDownloadTimeRemaining = value; }
        public int InstallCompletedCount { get => installCompletedCount; set => installCompletedCount = value; }
        public int TotalInstallCommands { get => totalInstallCommands; set => totalInstallCommands = value; }
        /// <summary>
        /// The install text and the numeric value are set separately. The producer must update both
        /// together for a display to stay coherent.
        /// </summary>
        public string InstallProgressText { get => installProgressText; set => installProgressText = value; }
        public int InstallProgressValue { get => installProgressValue; set => installProgressValue = value; }

        /// <summary>
        /// The fields come after the properties. In C# this order has no effect on behavior.
        /// </summary>
        private Dictionary<Guid, MultiFileInstallManagerCommand> allCommands;
        private bool downloadOnlyMode;
        private OperationType mOperationType;
        private ulong totalDownloadSizeInMB;
        private ulong totalTransferredInMB;
        private int downloadProgress;
        private int downloadCompletedCount;
        private int totalDownloadCommands;
        private string currentDownloadSpeed;
        private TimeSpan estimatedDownloadTimeRemaining;
        private int installCompletedCount;
        private int totalInstallCommands;
        private string installProgressText;
        private int installProgressValue;

        #endregion
    }

    /// <summary>
    /// Describes one install or uninstall unit: what to run, its MSI file, product code and log,
    /// its hotfix identity, its result, and the download that feeds it.
    /// </summary>
    public class MultiFileInstallManagerCommand
    {
        public Guid CommandID { get => commandID; set => commandID = value; }

        public InstallCommands InstallCommand { get => installCommand; set => installCommand = value; }
        
        public InstallResult InstallStatus { get => installStatus; set => installStatus = value; }
        
        public string MsiFilePath { get => msiFilePath; set => msiFilePath = value; }
        
        public string MsiProductCode { get => msiProductCode; set => msiProductCode = value; }

        public DateTime InstallStartTime { get => installStartTime; set => installStartTime = value; }
        /// <summary>
        /// Holds any exception raised during install so it can be reported later instead of being
        /// thrown. It is null when no failure was recorded.
        /// </summary>
        public Exception InstallException { get => installException; set => installException = value; }
        public string MsiLogFile { get => msiLogFile; set => msiLogFile = value; }
        /// <summary>
        /// Only a reference is stored. This class has no dispose logic, so disposing the RSA
        /// provider stays with whoever created it.
        /// </summary>
        public RSACryptoServiceProvider RSAServiceProvider { get => RSAserviceProvider; set => RSAserviceProvider = value; }
        /// <summary>
        /// Links the install step to the download that supplies its files. It is null unless
        /// assigned, which a consumer must check before reading download state.
        /// </summary>
        public MultiFileDownloadCommand DownloadCommand { get => downloadCommand; set => downloadCommand = value; }
        /// <summary>
        /// When the roll-up flag is set, RollUpHotFixIDs lists the covered hotfixes. The array is
        /// null unless assigned, even when the flag is true.
        /// </summary>
        public bool IsRollUp { get => isRollUp; set => isRollUp = value; }
        public string[] RollUpHotFixIDs { get => rollUpHotFixIDs; set => rollUpHotFixIDs = value; }
        public string HotFixID { get => hotFixID; set => hotFixID=value; }
        public string HotFixRegistryPath { get => hotFixRegistryPath; set => hotFixRegistryPath = value; }
        public bool ContainsUMUpdate { get => containsUMUpdate; set => containsUMUpdate = value; }
        /// <summary>
        /// An int that defaults to 0. Commands left unassigned share that value, so any ordering by
        /// it treats them as ties.
        /// </summary>
        public int InstallOrder { get => installOrder; set => installOrder = value; }
        /// <summary>
        /// Null until assigned, so readers must check before looking up keys.
        /// </summary>
        public Dictionary<string, string> Parameters { get => parameters; set => parameters = value; }
        public bool IsUninstallOnly { get => isUninstallOnly; set => isUninstallOnly = value; }

        private Guid commandID;
        private InstallCommands installCommand;
        private InstallResult installStatus;
        private string msiFilePath;
        private string msiProductCode;
        private DateTime installStartTime;
        private Exception installException;
        private string msiLogFile;
        private RSACryptoServiceProvider RSAserviceProvider;
        private MultiFileDownloadCommand downloadCommand;
        private bool isRollUp;
        private string[] rollUpHotFixIDs;
        private string hotFixID;
        private string hotFixRegistryPath;
        private bool containsUMUpdate;
        private int installOrder;
        private Dictionary<string, string> parameters;
        private bool isUninstallOnly;

        /// <summary>
        /// InstallStatus is set explicitly because an enum field otherwise starts at whichever
        /// member has the value zero. Doing so keeps a new command at DownloadPending regardless of
        /// how InstallResult is ordered.
        /// </summary>
        public MultiFileInstallManagerCommand()
        {
            this.InstallStatus = InstallResult.DownloadPending;

        }
    }

    /// <summary>
    /// Tracks one download: the item being fetched, its BITS job, target directory, file map,
    /// timing, progress, failure and priority.
    /// </summary>
    public class MultiFileDownloadCommand
    {
        /// <summary>
        /// Gets or sets the update item.
        /// </summary>
        /// <value>
        /// The update item.
        /// </value>
        public UpdateManagerDownloadItem UpdateItem { get => updateItem; set => updateItem = value; }

        /// <summary>
        /// Gets or sets the download status.
        /// </summary>
        /// <value>
        /// The download status.
        /// </value>
        public MultiFileDownloadResult DownloadStatus { get => downloadStatus; set => downloadStatus = value; }
 
        /// <summary>
        /// Gets or sets a value indicating whether this instance is mandatory download.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is mandatory download; otherwise, <c>false</c>.
        /// </value>
        public bool IsMandatoryDownload { get => mandatoryDownload; set => mandatoryDownload = value; }
        
        /// <summary>
        /// Gets or sets the download job.
        /// </summary>
        /// <value>
        /// The download job.
        /// </value>
        public Job DownloadJob { get => downloadJob; set => downloadJob = value; }

        /// <summary>
        /// Gets or sets the download files map.
        /// </summary>
        /// <value>
        /// The download files map.
        /// </value>
        public Dictionary<string, string> DownloadFilesMap { get => downloadFilesMap; set => downloadFilesMap = value; }
        /// <summary>
        /// Gets or sets the download directory.
        /// </summary>
        /// <value>
        /// The download directory.
        /// </value>
        public string DownloadDirectory { get => downloadDirectory; set => downloadDirectory = value; }
        /// <summary>
        /// Gets or sets the download start time.
        /// </summary>
        /// <value>
        /// The download start time.
        /// </value>
        public DateTime DownloadStartTime { get => downloadStartTime; set => downloadStartTime = value; }
        /// <summary>
        /// Gets or sets the download exception.
        /// </summary>
        /// <value>
        /// The download exception.
        /// </value>
        public Exception DownloadException { get => downloadException; set => downloadException = value; }
        /// <summary>
        /// Gets or sets the last bytes transferred.
        /// </summary>
        /// <value>
        /// The last bytes transferred.
        /// </value>
        public ulong LastBytesTransferred { get => lastBytesTransferred; set => lastBytesTransferred = value; }
        /// <summary>
        /// Gets or sets the progress.
        /// </summary>
        /// <value>
        /// The progress.
        /// </value>
        public int Progress { get => progress; set => progress = value; }
        /// <summary>
        /// Gets or sets the download priority.
        /// </summary>
        /// <value>
        /// The download priority.
        /// </value>
        public JobPriority DownloadPriority { get => priority; set => priority = value; }

        private UpdateManagerDownloadItem updateItem;
        private MultiFileDownloadResult downloadStatus;
        private bool mandatoryDownload;
        /// <summary>
        /// A BITS job reference. It is null until a job is created and assigned, so status checks
        /// on it must handle null.
        /// </summary>
        private Job downloadJob;
        /// <summary>
        /// Maps one string to another per file. It is null until assigned, and this class enforces
        /// no direction or meaning for the pair.
        /// </summary>
        private Dictionary<string, string> downloadFilesMap;
        private string downloadDirectory;
        private DateTime downloadStartTime;
        private Exception downloadException;
        /// <summary>
        /// Starts at zero. It keeps the last reported byte count so that later progress updates can
        /// be compared against it.
        /// </summary>
        private ulong lastBytesTransferred;
        private int progress;
        private JobPriority priority;

        /// <summary>
        /// Sets the starting status and priority explicitly, so a new download does not rely on
        /// which member of either enum equals zero.
        /// </summary>
        public MultiFileDownloadCommand()
        {
            this.DownloadStatus = MultiFileDownloadResult.DownloadPending;
            this.DownloadPriority = JobPriority.Normal;
        }
    }
}
