/*
 * Runs one batch of update commands at a time through download, install or uninstall by driving a
 * download manager and an install manager. A public request checks packages on disk, the server
 * catalog and disk space, then hands the work to the managers. Their completion events are only
 * queued under m_lockObj; a worker thread drains the queues, dispatches by m_eDownloadState and
 * moves a download run on to installation once every download is settled. A second thread polls
 * transferring jobs each second for percentage, speed and time left. Completion paths raise
 * MultiFileCompleteEvent, write a session log and return the state to Ready.
 */
using DRAVEVIO.PCM.UpdateManager.ExceptionHandler;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Security.Cryptography;
using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerInterfaces;
using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL.Properties;

namespace DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL
{
    #region Delegates
    public partial class MultiFileInstallManager : IDisposable
    {
        /// <summary>
        /// Receives a one-line status text; NotifyProgress raises it and drops it while an abort is
        /// in effect.
        /// </summary>
        public delegate void MultiFileInstallProgressEventHandler(string statusMessage);
        public delegate void MultiFileInstallJobProgressEventHandler
                                                (MultiFileInstallManagerProgressEventArg e);
        /// <summary>
        /// The status argument separates success from criticalError; the args carry both command
        /// dictionaries and, on space or offline failures, the flags, sizes and drives that
        /// describe the failure.
        /// </summary>
        public delegate void MultiFileInstallCompleteEventHandler
                                                  (MultiFileInstallStatus status,
                                                   MultiFileInstallManagerCompletedEventArg e);
        #endregion

        #region Events
        /// <summary>
        /// Events are raised from whichever thread reaches that point: the caller of the public
        /// methods, the worker that drains completion queues, or the progress thread. Subscribers
        /// therefore receive calls on more than one thread.
        /// </summary>
        public event MultiFileInstallProgressEventHandler MultiFileProgressEvent;
        public event MultiFileInstallCompleteEventHandler MultiFileCompleteEvent;
        public event MultiFileInstallJobProgressEventHandler MultiFileJobProgressEvent;
        #endregion

        #region Private/protected members

        /// <summary>
        /// Ready means no run is active and a new request is accepted. The other values choose
        /// which handler the worker thread applies to a dequeued completion, and the progress
        /// thread reports only in Download.
        /// </summary>
        enum DownloadState
        {
            Ready,
            Download,
            Install,
            Uninstall
        }

        /// <summary>
        /// Written without a lock, both by the caller thread at the start of a run and by the
        /// worker thread as it advances or finishes a run.
        /// </summary>
        private DownloadState m_eDownloadState;
        private InstallManager m_objInstallMgr;
        private MultiFileDownloadManager m_objDownloadMgr;
        private IUpdateManagerConfiguration m_currentConfiguration;
        /// <summary>
        /// The background thread drains the completion queues and runs all completion handling; the
        /// progress thread only reads download jobs and raises progress.
        /// </summary>
        private Thread m_objBackgroundThread;
        private Thread m_objProgressThread;
        /// <summary>
        /// Read at the top of both threads' loops and set only by Dispose.
        /// </summary>
        private bool m_bStopBackgroundThread;
        private const int c_iBackgroundWaitTime = 1000;
        private const int c_iProgressWaitTime = 1000;
        private const int c_iAbortWaitTime = 100;

        /// <summary>
        /// Guards both completion queues and is the monitor that the completion handlers pulse;
        /// AbortDownloadInstall also waits on it.
        /// </summary>
        private object m_lockObj;
        /// <summary>
        /// Download completions waiting for the worker thread, filled by
        /// DownloadManager_CommandCompleted; the next queue is filled the same way from the install
        /// manager.
        /// </summary>
        private Queue<MultiFileDownloadCommand> m_notifyMsgsQue;
        private Queue<MultiFileInstallManagerCommand> m_installerNotifyMsgsQue_ForMultiInstall;

        /// <summary>
        /// Replaced by the caller's dictionary on each run, so statuses are written onto the
        /// caller's command objects and the same dictionary is passed back in every event.
        /// </summary>
        private Dictionary<Guid, MultiFileInstallManagerCommand> m_dicAllCommands;
        /// <summary>
        /// Stays null until the first download request. It holds only the commands that
        /// CheckDownloadedFiles marked as needing a fetch, under the same keys as m_dicAllCommands.
        /// </summary>
        private Dictionary<Guid, MultiFileDownloadCommand> m_dicDownloadCommands;

        /// <summary>
        /// Increments happen under m_countLock, while reads for progress and completion checks take
        /// no lock.
        /// </summary>
        private int m_iDownloadCompletedCount;
        private int m_iInstallCompletedCount;
        /// <summary>
        /// Chosen per request and copied into each completion event; downloadOnly ends a run after
        /// downloads, and uninstallOnly is set by MultiUninstallItems.
        /// </summary>
        private OperationType m_eOperationType = OperationType.downloadAndInstall;
        private readonly object m_countLock = new object();

        private ExceptionHandler.ExceptionHandler m_objExceptionHandler;

        /// <summary>
        /// While true, NotifyProgress and every guarded event raise are skipped, and the queueing
        /// and marking loops stop touching further commands.
        /// </summary>
        private bool m_IsAbortDownloadInstall; //parent gui thread has set it
        private bool m_bIsAbortAcknowledged; //background thread has set it

        /// <summary>
        /// Treated as megabytes: it is compared with free space in MB and reported as
        /// TotalDownloadSizeInMB. The progress thread recomputes it on each tick during a download.
        /// </summary>
        private ulong m_ulTotalDownloadSize;

        #endregion

        #region Constructor
        /// <summary>
        /// Both threads start here and keep looping until Dispose. They are left as foreground
        /// threads, so the process keeps running while they are alive. The managers are stored but
        /// not subscribed to until a request calls RegisterEvents(true).
        /// </summary>
        public MultiFileInstallManager(InstallManager installManager, MultiFileDownloadManager downloadManager, IUpdateManagerConfiguration currentConfiguration)
        {
            m_lockObj = new object();

            m_currentConfiguration = currentConfiguration;
            m_objInstallMgr = installManager;
            m_objDownloadMgr = downloadManager;
            m_eDownloadState = DownloadState.Ready;
            m_objExceptionHandler = new DRAVEVIO.PCM.UpdateManager.ExceptionHandler.ExceptionHandler();
            // Exception logs go to the same folder that LogSessionHistory writes to.
            m_objExceptionHandler.LogFolder = m_currentConfiguration.LogFilesLocation;
            m_dicAllCommands = new Dictionary<Guid, MultiFileInstallManagerCommand>();
            m_notifyMsgsQue = new Queue<MultiFileDownloadCommand>();
            m_installerNotifyMsgsQue_ForMultiInstall = new Queue<MultiFileInstallManagerCommand>();

            m_objBackgroundThread = new Thread(new ThreadStart(BackgroundThreadWorker));
            m_objBackgroundThread.Name = "DProcessThread";
            this.m_objProgressThread = new Thread(new ThreadStart(ProgressThreadWorker));
            this.m_objProgressThread.Name = "ProgressbarThread";
            m_bStopBackgroundThread = false;
            m_objBackgroundThread.Start();
            this.m_objProgressThread.Start();
        }
        #endregion
        #region Public methods
        /// <summary>
        /// A call made while a run is active (state not Ready) is ignored with no event.
        /// Uninstall-type commands are settled at once by MarkUninstallCommands; the others go to
        /// the install manager and are finished by OnUninstallCommandCompleted on the worker
        /// thread. Any exception here unregisters, raises criticalError and returns to Ready.
        /// </summary>
        public void MultiUninstallItems(Dictionary<Guid, MultiFileInstallManagerCommand> commands)
        {
            try
            {
                if (this.m_eDownloadState == DownloadState.Ready)
                {
                    this.RegisterEvents(true);
                    // The download set is not rebuilt for an uninstall, so completion arguments
                    // carry whatever m_dicDownloadCommands holds from an earlier download request,
                    // or null.
                    this.m_dicAllCommands = commands;
                    this.m_eOperationType = OperationType.uninstallOnly;
                    NotifyProgress(Dyn_PCMUpdateManagerBL.VerifyAvailablePackages);
                    // The state must be Uninstall before StartUninstallation, which does nothing
                    // in any other state, and before completions arrive, so the worker routes them
                    // to the uninstall handler.
                    this.m_eDownloadState = DownloadState.Uninstall;
                    this.StartUninstallation();
                }
            }
            catch (Exception objE)
            {
                this.RegisterEvents(false);
                NotifyProgress(Dyn_PCMUpdateManagerBL.MulFFailed);
                if (this.MultiFileCompleteEvent != null)
                {
                    MultiFileInstallManagerCompletedEventArg objArgs = new MultiFileInstallManagerCompletedEventArg();
                    objArgs.AllCommands = this.m_dicAllCommands;
                    objArgs.DownloadCommands = this.m_dicDownloadCommands;
                    objArgs.OperationType = this.m_eOperationType;
                    this.MultiFileCompleteEvent(MultiFileInstallStatus.criticalError, objArgs);
                }
                this.LogSessionHistory();
                this.m_eDownloadState = DownloadState.Ready;
                this.m_objExceptionHandler.LogMessage(objE, Resources.MultiUninstallItems, Dyn_PCMUpdateManagerBL.MulFFailed, ErrorSeverity.CriticalError);
            }
        }
        /// <summary>
        /// Runs only from Ready. It sorts commands into those already on disk and those to fetch,
        /// then starts downloads (finished later by OnDownloadCommandCompleted), installs at once
        /// when nothing needs fetching, or, for download-only with nothing to fetch, reports
        /// success immediately. The catalog and space checks raise their own completion events and
        /// return false; this method then just stops, leaving the state at Ready.
        /// </summary>
        public void MultiDownloadInstallItems(Boolean downloadOnly, Dictionary<Guid, MultiFileInstallManagerCommand> commands)
        {
            bool isInstallSpaceAvailable;
            try
            {
                if (this.m_eDownloadState == DownloadState.Ready)
                {
                    RegisterEvents(true);
                    this.m_dicAllCommands = commands;
                    this.m_eOperationType = (downloadOnly ? OperationType.downloadOnly : OperationType.downloadAndInstall);
                    m_dicDownloadCommands = new Dictionary<Guid, MultiFileDownloadCommand>();
                    // The reset takes the same lock as the increments, which happen on the worker
                    // thread.
                    lock (this.m_countLock)
                    {
                        this.m_iDownloadCompletedCount = 0;
                    }
                    m_ulTotalDownloadSize = 0;
                    NotifyProgress(Dyn_PCMUpdateManagerBL.VerifyAvailablePackages);
                    foreach (var objKey in this.m_dicAllCommands.Keys)
                    {
                        // For a non-retired item, CheckDownloadedFiles sets DownloadStatus to
                        // success only when its file must be fetched, so only those commands enter
                        // the download set and its size total. Example: three commands of 10, 20
                        // and 30 MB where only the 20 MB file is missing give one download and a
                        // 20 MB total.
                        this.CheckDownloadedFiles(this.m_dicAllCommands[objKey]);
                        if (this.m_dicAllCommands[objKey].DownloadCommand.DownloadStatus == MultiFileDownloadResult.success)
                        {
                           this.m_dicDownloadCommands.Add(objKey, this.m_dicAllCommands[objKey].DownloadCommand);
                            m_ulTotalDownloadSize += (ulong)this.m_dicAllCommands[objKey].DownloadCommand.UpdateItem.Size;
                        }
                    } // foreach

                    // The catalog and download-space checks run only when something must be
                    // fetched; when every package is already present, only install space is
                    // checked.
                    if (this.m_dicDownloadCommands.Count > 0)
                    {
                        // Starts true so that a download-only run, which skips the install-space
                        // check, still passes the combined test below.
                        isInstallSpaceAvailable = true;
                        NotifyProgress(Dyn_PCMUpdateManagerBL.MulFCheckDownloadSpace);
                        if (this.ValidateUpdateCatalog() == false)
                        {
                            return;
                        }
                        // Free space is measured on the drive root of SparedFilesLocation.
                        bool isDownloadSpaceAvailable = this.IsDownloadSpaceAvailable(m_ulTotalDownloadSize, m_currentConfiguration.SparedFilesLocation);
                        if (isDownloadSpaceAvailable)
                        {
                            NotifyProgress(Dyn_PCMUpdateManagerBL.MulFCheckInstallDiskSpace);
                            if (this.m_eOperationType != OperationType.downloadOnly)
                                isInstallSpaceAvailable = this.IsInstallSpaceAvailable(this.m_dicAllCommands, m_ulTotalDownloadSize, this.m_currentConfiguration.SparedFilesLocation);
                        }
                        if (isDownloadSpaceAvailable && isInstallSpaceAvailable)
                        {
                            // Switching to Download before MultiDownloadItems lets the progress
                            // thread start reporting and routes download completions to
                            // OnDownloadCommandCompleted.
                            this.m_eDownloadState = DownloadState.Download;
                            NotifyProgress(String.Format(Dyn_PCMUpdateManagerBL.MulFDownloading, 0));
                            if (this.MultiFileJobProgressEvent != null)
                            {
                                if (!this.m_IsAbortDownloadInstall)
                                {
                                    // An initial progress event with zero transfer and an unknown
                                    // speed, so a listener can show totals before the first
                                    // progress tick.
                                    MultiFileInstallManagerProgressEventArg objArgs = new MultiFileInstallManagerProgressEventArg();
                                    objArgs.CurrentDownloadSpeed = Dyn_PCMUpdateManagerBL.MsgSpeedUnknown;
                                    objArgs.TotalDownloadSizeInMB = m_ulTotalDownloadSize;
                                    objArgs.DownloadCompletedCount = this.m_iDownloadCompletedCount;
                                    objArgs.TotalTransferredInMB = 0;
                                    objArgs.DownloadProgress = 0;
                                    objArgs.AllCommands = m_dicAllCommands;
                                    MultiFileJobProgressEvent(objArgs);
                                }
                            }

                            // From here the run continues on other threads: completions are queued
                            // by DownloadManager_CommandCompleted and handled by the worker
                            // thread.
                            m_objDownloadMgr.MultiDownloadItems(m_dicDownloadCommands);
                        }
                    }
                    else if (this.m_eOperationType != OperationType.downloadOnly)
                    {
                        // Nothing needs fetching, so installation starts on this thread once
                        // install space alone is checked; the download size passed is zero because
                        // no command entered the download set.
                        NotifyProgress(Dyn_PCMUpdateManagerBL.MulFCheckInstallDiskSpace);
                        if (IsInstallSpaceAvailable(this.m_dicAllCommands, m_ulTotalDownloadSize, m_currentConfiguration.SparedFilesLocation) == true)
                        {
                            this.m_eDownloadState = DownloadState.Install;
                            StartInstallation();
                        }
                    }
                    else
                    {
                        // Download-only with every package already present or retired: the run
                        // ends in success without using either manager.
                        this.RegisterEvents(false);
                        NotifyProgress(Dyn_PCMUpdateManagerBL.MulFCompleted);
                        if (this.MultiFileCompleteEvent != null)
                        {
                            MultiFileInstallManagerCompletedEventArg objArgs = new MultiFileInstallManagerCompletedEventArg();
                            objArgs.OperationType = this.m_eOperationType;
                            objArgs.DownloadCommands = this.m_dicDownloadCommands;
                            objArgs.AllCommands = this.m_dicAllCommands;
                            this.MultiFileCompleteEvent(MultiFileInstallStatus.success, objArgs);
                        }
                        this.LogSessionHistory();
                        this.m_eDownloadState = DownloadState.Ready;
                    }
                }
            }
            catch (Exception objE)
            {
                // Any exception in the steps above ends the run here: events are removed,
                // criticalError is raised (this raise is not held back by an abort), and the state
                // returns to Ready so a new request is accepted.
                this.RegisterEvents(false);
                NotifyProgress(Dyn_PCMUpdateManagerBL.MulFFailed);
                if (this.MultiFileCompleteEvent != null)
                {
                    MultiFileInstallManagerCompletedEventArg objArgs = new MultiFileInstallManagerCompletedEventArg();
                    objArgs.OperationType = this.m_eOperationType;
                    objArgs.DownloadCommands = this.m_dicDownloadCommands;
                    objArgs.AllCommands = this.m_dicAllCommands;
                    this.MultiFileCompleteEvent(MultiFileInstallStatus.criticalError, objArgs);
                }
                this.LogSessionHistory();
                this.m_eDownloadState = DownloadState.Ready;
                m_objExceptionHandler.LogMessage(objE, Resources.MultiDownloadInstallItems, Dyn_PCMUpdateManagerBL.MulFFailed, ErrorSeverity.CriticalError);
            }

        }

        /// <summary>
        /// Asks both managers to stop, then blocks until the background thread sets
        /// m_bIsAbortAcknowledged on its next pass, so this can take up to about a second. If
        /// the flag is already set from an earlier abort that was never reset, this does nothing.
        /// While m_IsAbortDownloadInstall is true, every progress and completion event is
        /// suppressed.
        /// </summary>
        public void AbortDownloadInstall()
        {
            if (this.m_bIsAbortAcknowledged == false)
            {
                this.m_IsAbortDownloadInstall = true;
                m_objDownloadMgr.AbortDownload();
                m_objInstallMgr.AbortInstallation();

                // Monitor.Wait releases m_lockObj while blocked, so the worker thread can enter
                // its locked section and set the acknowledgement. Each wait returns after at most
                // 1000 ms, or sooner when a completion handler pulses, and the loop then re-reads
                // the flag.
                while (!this.m_bIsAbortAcknowledged) //wait for flagging...
                {
                    lock (this.m_lockObj)
                    {
                        Monitor.Wait(this.m_lockObj, 1000);
                    }
                }
            }
            return;
        }
        /// <summary>
        /// Clears both flags only after the abort was acknowledged; a pending, unacknowledged abort
        /// is left in place. Until this runs, events stay suppressed and AbortDownloadInstall does
        /// nothing.
        /// </summary>
        public void ResetAbort()
        {
            if (this.m_bIsAbortAcknowledged)
            {
                this.m_bIsAbortAcknowledged = false;
                this.m_IsAbortDownloadInstall = false;
            }
        }
        #endregion
        #region IDisposable variables
        /// <summary>
        /// Both loops test m_bStopBackgroundThread once per pass, and each pass waits up to 1000
        /// ms, so the joins return about a second after the flag is set, plus the time of any
        /// handler already running. It must not be called from a handler running on either thread,
        /// since that thread would then wait for itself.
        /// </summary>
        public void Dispose()
        {
            this.m_bStopBackgroundThread = true;
            this.m_objBackgroundThread.Join();
            this.m_objProgressThread.Join();
            return;
        }
        #endregion

        /// <summary>
        /// Runs on the caller thread. After uninstall-type commands are marked, the progress text
        /// shows the next item number, completed plus one. Example: 5 commands of which 2 are
        /// uninstall-type give item 3 of 5. If the marking step settled every command, the run ends
        /// here; otherwise the rest are queued and handling continues on the worker thread.
        /// </summary>
        private void StartUninstallation()
        {
            string strStatusMsg = string.Empty;

            if (m_eDownloadState == DownloadState.Uninstall)
            {
                // Reset before MarkUninstallCommands, which adds one for each uninstall-type
                // command.
                this.m_iInstallCompletedCount = 0;
                this.MarkUninstallCommands();
                strStatusMsg = Dyn_PCMUpdateManagerBL.UninstallationPreparation;
                if (this.m_dicAllCommands.Count > 0)
                {
                    strStatusMsg = String.Format(Dyn_PCMUpdateManagerBL.MulFUninstall,
                        this.m_iInstallCompletedCount + 1, this.m_dicAllCommands.Count);
                    NotifyProgress(strStatusMsg);
                }

                if (MultiFileJobProgressEvent != null)
                {
                    if (!this.m_IsAbortDownloadInstall)
                    {
                        MultiFileInstallManagerProgressEventArg objArgs = new MultiFileInstallManagerProgressEventArg();
                        objArgs.OperationType = OperationType.uninstallOnly;
                        objArgs.TotalInstallCommands = this.m_dicAllCommands.Count;
                        objArgs.AllCommands = this.m_dicAllCommands;
                        objArgs.InstallProgressText = strStatusMsg;
                        objArgs.InstallProgressValue = 0;

                        objArgs.InstallCompletedCount = this.m_iInstallCompletedCount;
                        MultiFileJobProgressEvent(objArgs);
                    }

                }

                // With an empty command set, the count 0 equals the total 0, and the run is
                // reported through the same completion handling as the background thread.
                if (this.m_iInstallCompletedCount == this.m_dicAllCommands.Count)
                {
                    // When every command was uninstall-type, MarkUninstallCommands has already
                    // marked each one success, so success is raised directly.
                    if (this.m_dicAllCommands.Count != 0)
                    {
                        this.RegisterEvents(false);
                        NotifyProgress(Dyn_PCMUpdateManagerBL.MulFCompleted);
                        if (this.MultiFileCompleteEvent != null)
                        {
                            if (!this.m_IsAbortDownloadInstall)
                            {
                                MultiFileInstallManagerCompletedEventArg objArgs = new MultiFileInstallManagerCompletedEventArg();
                                objArgs.AllCommands = this.m_dicAllCommands;
                                objArgs.OperationType = this.m_eOperationType;
                                objArgs.DownloadCommands = this.m_dicDownloadCommands;

                                this.MultiFileCompleteEvent(MultiFileInstallStatus.success, objArgs);
                            }
                        }
                        this.LogSessionHistory();
                        this.m_eDownloadState = DownloadState.Ready;
                        return;
                    }
                    // With zero commands, OnUninstallCommandCompleted(null) counts 0 successes out
                    // of 0, but its success branch needs a non-empty set, so the run ends with
                    // MulFFailed and criticalError.
                    this.OnUninstallCommandCompleted(null);
                    return;
                }

                // Queued commands are counted only as their completions come back through
                // InstallManager_CommandCompleted.
                this.QueueUninstallCommands();
            }
        }

        /// <summary>
        /// Works out which commands can be installed and reports the starting progress. It finishes
        /// at once when nothing remains, otherwise it queues the rest. Commands whose package is not
        /// on disk (retired, failed, cancelled or rejected downloads) are left out of the
        /// installable total.
        /// </summary>
        private void StartInstallation()
        {
            if (this.m_eDownloadState == DownloadState.Install)
            {
                this.m_iInstallCompletedCount = 0;
                // Skipped commands are those whose status is not alreadyDownloaded, for example
                // retired ones, which CheckDownloadedFiles set to invalidCommand.
                int iSkippedCommandsCount = (from x in this.m_dicAllCommands where x.Value.DownloadCommand.DownloadStatus != MultiFileDownloadResult.alreadyDownloaded select x).Count();

                // Counts MSI updates whose file is present; this seeds the item number and the
                // starting percentage. Example: four commands, three alreadyDownloaded, with two
                // MSI files present give an installable total of 3, the text for item 3 of 3 and a
                // starting value of 2 * 100 / 3 = 66.
                int iReplacedCommandsCount = (from x in this.m_dicAllCommands where ((x.Value.DownloadCommand.UpdateItem.Type == Configurations.UpdateType.MsiUpdate) && (System.IO.File.Exists(x.Value.MsiFilePath))) select x).Count();

                int iCurrentInstallableCommandsCount = this.m_dicAllCommands.Count - iSkippedCommandsCount;

                // Runs after the counts above and raises m_iInstallCompletedCount for commands
                // that need no install run; both completion checks below depend on that.
                PrepareInstallCommands();

                string strStatusMsg = Dyn_PCMUpdateManagerBL.InstallationPreparation;

                if (iCurrentInstallableCommandsCount > 0)
                {
                    strStatusMsg = String.Format(Dyn_PCMUpdateManagerBL.MulFInstall,
                                                     iReplacedCommandsCount + 1, iCurrentInstallableCommandsCount);
                    NotifyProgress(strStatusMsg);
                }
                if (MultiFileJobProgressEvent != null)
                {
                    if (!this.m_IsAbortDownloadInstall)
                    {
                        MultiFileInstallManagerProgressEventArg objArgs = new MultiFileInstallManagerProgressEventArg();
                        objArgs.OperationType = OperationType.downloadAndInstall;
                        objArgs.InstallCompletedCount = this.m_iInstallCompletedCount;
                        objArgs.InstallProgressText = strStatusMsg;
                        objArgs.AllCommands = this.m_dicAllCommands;
                        objArgs.TotalInstallCommands = this.m_dicAllCommands.Count;
                        objArgs.InstallProgressValue = iCurrentInstallableCommandsCount > 0 ? (iReplacedCommandsCount * 100 / iCurrentInstallableCommandsCount) : 0;
                        this.MultiFileJobProgressEvent(objArgs);
                    }
                }

                // This test uses the full command count, so it holds when PrepareInstallCommands
                // settled every command. With zero commands, OnInstallCommandCompleted(null) finds
                // 0 successes of 0 installable but needs a non-zero total for success, so the run
                // ends with MulFFailed and criticalError.
                if (this.m_iInstallCompletedCount == this.m_dicAllCommands.Count)//install completed or failed
                {
                    if (this.m_dicAllCommands.Count != 0)
                    {
                        this.RegisterEvents(false);
                        NotifyProgress(Dyn_PCMUpdateManagerBL.MulFCompleted);
                        if (this.MultiFileCompleteEvent != null)
                        {
                            if (!this.m_IsAbortDownloadInstall)
                            {
                                MultiFileInstallManagerCompletedEventArg objArgs = new MultiFileInstallManagerCompletedEventArg();
                                objArgs.OperationType = this.m_eOperationType;
                                objArgs.DownloadCommands = this.m_dicDownloadCommands;
                                objArgs.AllCommands = this.m_dicAllCommands;
                                this.MultiFileCompleteEvent(MultiFileInstallStatus.success, objArgs);
                            }
                        }
                        this.LogSessionHistory();
                        this.m_eDownloadState = DownloadState.Ready;
                        return;
                    }
                    this.OnInstallCommandCompleted(null);
                    return;
                }

                // Holds when at least one command is skipped and PrepareInstallCommands settled
                // all the others, leaving nothing to queue. Example: three commands, one not
                // alreadyDownloaded and two uninstall-type with files present give 3 == 1 + 2, so
                // the run ends with criticalError.
                if (iSkippedCommandsCount > 0 && this.m_dicAllCommands.Count == iSkippedCommandsCount + this.m_iInstallCompletedCount)
                {
                    this.RegisterEvents(false);
                    NotifyProgress(Dyn_PCMUpdateManagerBL.MulFFailed);
                    if (this.MultiFileCompleteEvent != null)
                    {
                        if (!this.m_IsAbortDownloadInstall)
                        {
                            MultiFileInstallManagerCompletedEventArg objArgs = new MultiFileInstallManagerCompletedEventArg();
                            objArgs.DownloadCommands = this.m_dicDownloadCommands;
                            objArgs.OperationType = this.m_eOperationType;
                            objArgs.AllCommands = this.m_dicAllCommands;
                            this.MultiFileCompleteEvent(MultiFileInstallStatus.criticalError, objArgs);
                        }
                    }

                    this.LogSessionHistory();
                    this.m_eDownloadState = DownloadState.Ready;
                    return;
                }
                // All remaining completions are handled by OnInstallCommandCompleted on the worker
                // thread.
                this.QueueInstallCommands();
            }
        }

        /// <summary>
        /// Only commands with something to run (not download-only) that do not need the Update
        /// Manager to restart itself are passed to the install manager. A failure on one item is logged,
        /// and the loop moves on to the next.
        /// </summary>
        private void QueueUninstallCommands()
        {
            foreach (var objKey in m_dicAllCommands.Keys)
            {
                // The try is per item, so a failing log-file deletion or hand-off is logged and
                // the next command is still queued.
                try
                {
                    if (!this.m_IsAbortDownloadInstall)
                    {
                        MultiFileInstallManagerCommand objCmd = m_dicAllCommands[objKey];


                        if (objCmd.InstallCommand != InstallCommands.DownloadOnly)
                        {
                            if (!objCmd.DownloadCommand.UpdateItem.IsAutoRestartOfUMRequired)
                            {
                                this.SetUninstallLogFile(objCmd);
                                m_objInstallMgr.AddForInstallation(objCmd);
                            }
                        }
                    }
                }
                catch (Exception objE)
                {
                    this.m_objExceptionHandler.LogMessage(objE, Resources.MultiInstallingThread, Resources.MulInstMsg, ErrorSeverity.CriticalError);
                }
            }
        }

        /// <summary>
        /// Only items whose package is on disk (already there or downloaded and checked) are
        /// considered. Among those, the same commands as for uninstall are queued, and items needing an Update
        /// Manager restart are not. Anything else is marked alreadyReplaced and never queued.
        /// </summary>
        private void QueueInstallCommands()
        {
            foreach (var objKey in this.m_dicAllCommands.Keys)
            {
                // As in QueueUninstallCommands, one failing item is logged and the loop goes on.
                try
                {
                    if (!this.m_IsAbortDownloadInstall)
                    {
                        MultiFileInstallManagerCommand objCmd = this.m_dicAllCommands[objKey];

                        if (objCmd.DownloadCommand.DownloadStatus == MultiFileDownloadResult.alreadyDownloaded)
                        {
                            if (objCmd.InstallCommand != InstallCommands.DownloadOnly)
                            {
                                if (!objCmd.DownloadCommand.UpdateItem.IsAutoRestartOfUMRequired)
                                {
                                    this.SetInstallLogFile(objCmd);
                                    this.m_objInstallMgr.AddForInstallation(objCmd);
                                }
                            }
                        }
                        else
                        {
                            // This overwrites a status that PrepareInstallCommands may have set,
                            // so a retired item whose file exists moves from invalidCommand to
                            // alreadyReplaced.
                            objCmd.InstallStatus = InstallResult.alreadyReplaced;
                        }

                    }
                }
                catch (Exception objE)
                {
                    this.m_objExceptionHandler.LogMessage(objE, Resources.MultiInstallingThread, Resources.MulInstMsg, ErrorSeverity.CriticalError);
                }
            }
        }

        /// <summary>
        /// Download-only commands (InstallCommands.uninstall) are settled here without the install
        /// manager. The package file is deleted, the command is marked success, and it is counted
        /// as done.
        /// </summary>
        private void MarkUninstallCommands()
        {
            foreach (var objKey in this.m_dicAllCommands.Keys)
            {
                if (!this.m_IsAbortDownloadInstall)
                {
                    MultiFileInstallManagerCommand objCmd = this.m_dicAllCommands[objKey];

                    if (objCmd.InstallCommand == InstallCommands.uninstall)
                    {
                        // There is no try here: a failed deletion throws out through
                        // StartUninstallation into MultiUninstallItems, which ends the whole run
                        // with criticalError.
                        if (System.IO.File.Exists(objCmd.MsiFilePath))
                        {
                            File.Delete(objCmd.MsiFilePath);
                        }

                        // The lock pairs with the increments made on the worker thread.
                        lock (this.m_countLock)
                        {
                            objCmd.InstallStatus = InstallResult.success;
                            this.m_iInstallCompletedCount += 1;
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Settles commands that need no install run, raising m_iInstallCompletedCount so the
        /// completion checks account for them. Download-only commands with an existing file count
        /// as done. Items that need an Update Manager restart count as done without a status
        /// change. Retired items are marked invalidCommand.
        /// </summary>
        private void PrepareInstallCommands()
        {
            foreach (var objKey in this.m_dicAllCommands.Keys)
            {
                if (!this.m_IsAbortDownloadInstall)
                {
                    MultiFileInstallManagerCommand objCmd = this.m_dicAllCommands[objKey];
                    if (objCmd.InstallCommand == InstallCommands.uninstall)
                    {
                        if (System.IO.File.Exists(objCmd.MsiFilePath))
                        {
                            lock (this.m_countLock)
                            {
                                objCmd.InstallStatus = InstallResult.success;
                                this.m_iInstallCompletedCount += 1;
                            }
                        }
                    }
                    else
                    {
                        if (objCmd.DownloadCommand.UpdateItem.IsAutoRestartOfUMRequired)
                        {
                            // Only an item whose file exists is counted here; one without its file
                            // is not counted and is marked alreadyReplaced by the check below.
                            if (System.IO.File.Exists(objCmd.MsiFilePath))
                            {
                                lock (this.m_countLock)
                                {
                                    this.m_iInstallCompletedCount += 1; // Dummy install counter for skipping install
                                }
                            }
                        }
                        else if (objCmd.DownloadCommand.UpdateItem.Retired)
                        {
                            objCmd.InstallStatus = InstallResult.invalidCommand;
                        }
                    }

                    // Runs last for every command, so a missing file overrides what the branches
                    // above set; for example, a retired item with no file ends as alreadyReplaced
                    // rather than invalidCommand.
                    if (!System.IO.File.Exists(objCmd.MsiFilePath))
                    {
                        objCmd.InstallStatus = InstallResult.alreadyReplaced;
                    }
                }
            }
        }

        /// <summary>
        /// Decides per command whether its package must be fetched and records that in
        /// DownloadStatus: invalidCommand for retired items, alreadyDownloaded when the file exists
        /// and its hash matches, and success when a fetch is needed. Progress is set to 100 for the
        /// first two. A missing download directory is created here and always means a fetch.
        /// </summary>
        private void CheckDownloadedFiles(MultiFileInstallManagerCommand objInstallCmd)
        {
            MultiFileDownloadCommand objCmd = objInstallCmd.DownloadCommand;
            string strFilePath = string.Empty;
            bool isDownloadRequired = false;

            bool isCreateDirectory = !Directory.Exists(objCmd.DownloadDirectory);
            if (isCreateDirectory == false)
            {
                // Only the first entry of DownloadFilesMap is examined, because the break ends the
                // loop after it. With an empty map and an existing directory, isDownloadRequired
                // stays false, so the item counts as already downloaded.
                foreach (string strKey in objCmd.DownloadFilesMap.Keys)
                {
                    if (System.IO.File.Exists(objCmd.DownloadFilesMap[strKey]))
                    {
                        strFilePath = objCmd.DownloadFilesMap[strKey];
                        isDownloadRequired = IsHashMismatch(objCmd, strFilePath);
                    }
                    else
                    {
                        isDownloadRequired = true;
                    }
                    break;
                }
            }
            else
            {
                isDownloadRequired = true;
                System.IO.Directory.CreateDirectory(objCmd.DownloadDirectory);
            }

            // Retired is tested first, so a retired item is never fetched, even when its file is
            // missing.
            if (objCmd.UpdateItem.Retired)
            {
                objCmd.DownloadStatus = MultiFileDownloadResult.invalidCommand;
                objCmd.Progress = 100;
            }

            else if (!isDownloadRequired)
            {
                objCmd.DownloadStatus = MultiFileDownloadResult.alreadyDownloaded;
                objCmd.Progress = 100;
            }
            else
            {
                try
                {
                    // strFilePath is set only when the first file existed, so this removes a file
                    // that failed the hash check; when the file was missing, the path is empty and
                    // File.Exists returns false.
                    if (System.IO.File.Exists(strFilePath))
                    {
                        System.IO.File.Delete(strFilePath);
                    }
                }
                catch
                {
                    //Do no nothing
                }
                objCmd.DownloadStatus = MultiFileDownloadResult.success;
            }
        }

        /// <summary>
        /// Hashes the whole file with SHA-256, formats each byte with Constants.Hex_Format_String
        /// and compares the result with InstallableHashCode, ignoring case. A failure to open or
        /// read the file yields true, and so does a null expected hash, so the package is fetched
        /// again.
        /// </summary>
        private bool IsHashMismatch(MultiFileDownloadCommand objCommand, string strFilePath)
        {
            try
            {
                string strHash = objCommand.UpdateItem.InstallableHashCode;

                using (FileStream objFileStream = File.OpenRead(strFilePath))
                {
                    SHA256 shaHasher = SHA256.Create();
                    objFileStream.Position = 0;

                    byte[] arrHash = shaHasher.ComputeHash(objFileStream);
                    StringBuilder objBuilder = new StringBuilder();


                    foreach (byte bt in arrHash)
                    {
                        objBuilder.Append(bt.ToString(Constants.Hex_Format_String));
                    }
                    return !string.Equals(strHash, objBuilder.ToString(), StringComparison.InvariantCultureIgnoreCase);
                }
            }
            catch
            {
                // Do nothing
            }
            return true;

        }

        /// <summary>
        /// The uninstall log goes to LogFilesLocation under a name built from UninstallLogFileName
        /// and the package's base name. An existing file of that name is deleted first; a deletion
        /// failure throws to the caller's per-item catch.
        /// </summary>
        private void SetUninstallLogFile(MultiFileInstallManagerCommand objCmd)
        {
            string logFileName = String.Format(Dyn_PCMUpdateManagerBL.UninstallLogFileName, Path.GetFileNameWithoutExtension(objCmd.MsiFilePath));
            string strLogFilePath = System.IO.Path.Combine(m_currentConfiguration.LogFilesLocation, logFileName);
            if (System.IO.File.Exists(strLogFilePath))
            {
                System.IO.File.Delete(strLogFilePath);
            }
            objCmd.MsiLogFile = strLogFilePath;
        }

        /// <summary>
        /// The install log sits in the command's download directory, or in
        /// OfflineInstallLogFilePath in offline mode. It is named after the package without its
        /// extension, plus Constants.PackageLogExtension, so a package Item.msi gets a log named
        /// Item followed by that extension.
        /// </summary>
        private void SetInstallLogFile(MultiFileInstallManagerCommand objCmd)
        {
            string strLogFilePath = System.IO.Path.Combine(objCmd.DownloadCommand.DownloadDirectory, System.IO.Path.GetFileNameWithoutExtension(objCmd.MsiFilePath) + Constants.PackageLogExtension);
            if (this.m_currentConfiguration.IsOfflineInstalltionMode)
            {
                strLogFilePath = System.IO.Path.Combine(m_currentConfiguration.OfflineInstallLogFilePath, System.IO.Path.GetFileNameWithoutExtension(objCmd.MsiFilePath) + Constants.PackageLogExtension);
            }
            if (System.IO.File.Exists(strLogFilePath))
            {
                System.IO.File.Delete(strLogFilePath);
            }
            objCmd.MsiLogFile = strLogFilePath;
        }


        /// <summary>
        /// Runs on whatever thread raises the download manager's event, so it only enqueues and
        /// pulses; all state changes happen later on the worker thread. Pulse wakes one thread
        /// waiting on m_lockObj.
        /// </summary>
        private void DownloadManager_CommandCompleted(MultiFileDownloadCommand objCmd)
        {
            try
            {
                lock (this.m_lockObj)
                {
                    this.m_notifyMsgsQue.Enqueue(objCmd);
                    Monitor.Pulse(m_lockObj);
                }
            }
            catch (Exception objE)
            {
                m_objExceptionHandler.LogMessage(objE, Resources.MultiFileInstallManager_CommandCompleted, Resources.MulIsmMsg + objCmd.UpdateItem.DownloadID.ToString(), ErrorSeverity.CriticalError);
            }
        }

        /// <summary>
        /// Same hand-off as for downloads, feeding the queue that the install and uninstall
        /// handlers read.
        /// </summary>
        private void InstallManager_CommandCompleted(MultiFileInstallManagerCommand objCmd)
        {
            try
            {
                lock (this.m_lockObj)
                {
                    this.m_installerNotifyMsgsQue_ForMultiInstall.Enqueue(objCmd);
                    Monitor.Pulse(m_lockObj);
                }
            }
            catch (Exception objE)
            {
                m_objExceptionHandler.LogMessage(objE, Resources.InstallManager_CommandCompleted, Resources.IsmMsg + objCmd.DownloadCommand.UpdateItem.DownloadID.ToString(), ErrorSeverity.CriticalError);
            }
        }



        /// <summary>
        /// The handlers it calls run here, outside m_lockObj, so a slow handler delays later
        /// completions but does not block the managers from enqueuing. An exception within a pass
        /// resets the state to Ready and the loop goes on; only an exception outside the loop ends
        /// the thread.
        /// </summary>
        private void BackgroundThreadWorker()
        {
            try
            {
                // Each pass takes at most one item from each queue, and only the one that matches
                // m_eDownloadState is handled.
                MultiFileDownloadCommand objDwnldCommand = null;
                MultiFileInstallManagerCommand objInstCommand = null;

                while (!this.m_bStopBackgroundThread) //true until Dispose method is called, since in dispose method, m_bStopBackgroundThread is made to true
                {
                    try
                    {
                        objDwnldCommand = null;
                        objInstCommand = null;
                        lock (m_lockObj)
                        {
                            // This is the other half of the handshake in AbortDownloadInstall.
                            // Setting m_bIsAbortAcknowledged here releases the caller waiting
                            // there, at the latest one wait period (1000 ms) after the abort flag
                            // was raised.
                            if (this.m_IsAbortDownloadInstall == true)
                            {
                                m_bIsAbortAcknowledged = true;
                            }

                            // With both queues empty, the thread waits up to c_iBackgroundWaitTime
                            // (1000 ms) or until a pulse, and continue then re-tests the stop flag
                            // and the abort flag.
                            if (this.m_notifyMsgsQue.Count == 0 && this.m_installerNotifyMsgsQue_ForMultiInstall.Count == 0)
                            {
                                Monitor.Wait(m_lockObj, c_iBackgroundWaitTime);
                                continue;
                            }
                            // In Ready the switch below has no matching case, so items taken while
                            // no run is active are discarded.
                            if (this.m_notifyMsgsQue.Count > 0)
                            {
                                objDwnldCommand = this.m_notifyMsgsQue.Dequeue();
                            }
                            if (this.m_installerNotifyMsgsQue_ForMultiInstall.Count > 0)
                            {
                                objInstCommand = this.m_installerNotifyMsgsQue_ForMultiInstall.Dequeue();
                            }
                        }

                        // The state is read after the lock is released, and a handler may change
                        // it itself, for example OnDownloadCommandCompleted moving to Install.
                        switch (this.m_eDownloadState)
                        {
                            case DownloadState.Download:
                                this.OnDownloadCommandCompleted(objDwnldCommand);
                                break;

                            case DownloadState.Install:
                                this.OnInstallCommandCompleted(objInstCommand);
                                break;

                            case DownloadState.Uninstall:
                                this.OnUninstallCommandCompleted(objInstCommand);
                                break;
                        }
                    }
                    catch (Exception objE)
                    {
                        this.m_eDownloadState = DownloadState.Ready;
                        m_objExceptionHandler.LogMessage(objE, Resources.MultiFileInstallManager_BackgroundThreadWorker, Resources.MsgComError, ErrorSeverity.CriticalError);
                    }
                }
            }
            catch (Exception objE)
            {
                this.m_eDownloadState = DownloadState.Ready;
                m_objExceptionHandler.LogMessage(objE, Resources.MultiFileInstallManager_BackgroundThreadWorker, Resources.MsgComError, ErrorSeverity.CriticalError);
            }
        }

        /// <summary>
        /// Returns false while any item is still downloading or waiting to download (status
        /// success), or while the completion of any item is not yet handled here: a download reads
        /// Done as soon as its job is completed, before its completion is taken from the queue. It also returns false when no download set exists yet, so completions
        /// that arrive before one is built are never taken as the end.
        /// </summary>
        private bool IsDownloadFinished()
        {
            // Example: with three downloads and a count of 3, it still returns false while any of
            // them reads downloading or success.
            if (this.m_dicDownloadCommands != null && this.m_iDownloadCompletedCount >= this.m_dicDownloadCommands.Count)
            {
                foreach (KeyValuePair<Guid, MultiFileDownloadCommand> objPair in this.m_dicDownloadCommands)
                {
                    if (objPair.Value.DownloadStatus == MultiFileDownloadResult.downloading || objPair.Value.DownloadStatus == MultiFileDownloadResult.success)
                    {
                        return false;
                    }
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Counts a completion when its UpdateItem.DownloadID is one of the download set's keys,
        /// which are the Guids of m_dicAllCommands. Once IsDownloadFinished holds, a
        /// download-and-install run switches to Install and starts installation on this worker
        /// thread without checking disk space again; a download-only run ends in success without
        /// looking at the individual download results.
        /// </summary>
        private void OnDownloadCommandCompleted(MultiFileDownloadCommand objCommand)
        {
            if (this.m_dicDownloadCommands.Keys.Contains(objCommand.UpdateItem.DownloadID))
            {
                lock (this.m_countLock)
                {
                    this.m_iDownloadCompletedCount++;
                }
            }


            if (this.IsDownloadFinished())
            {
                if (this.m_eOperationType != OperationType.downloadOnly)
                {
                    this.m_eDownloadState = DownloadState.Install;
                    StartInstallation();
                }
                else
                {

                    bool isEventHandlerAvailable = false;
                    this.RegisterEvents(false);
                    NotifyProgress(Dyn_PCMUpdateManagerBL.MulFCompleted);
                    // The handler is copied to a local, so a subscriber removed between the null
                    // check and the call cannot cause a null invocation.
                    MultiFileInstallCompleteEventHandler objHandler = this.MultiFileCompleteEvent;

                    if (objHandler != null)
                    {
                        isEventHandlerAvailable = true;
                    }

                    if (isEventHandlerAvailable)
                    {
                        if (!this.m_IsAbortDownloadInstall)
                        {
                            MultiFileInstallManagerCompletedEventArg objArgs = new MultiFileInstallManagerCompletedEventArg();
                            objArgs.AllCommands = this.m_dicAllCommands;
                            objArgs.OperationType = this.m_eOperationType;
                            objArgs.DownloadCommands = this.m_dicDownloadCommands;

                            objHandler(MultiFileInstallStatus.success, objArgs);
                        }
                    }
                    this.LogSessionHistory();
                    this.m_eDownloadState = DownloadState.Ready;
                }
            }
        }

        /// <summary>
        /// Handles one install-manager completion during an uninstall run, or only the final check
        /// when called with null. A known command has its file deleted through
        /// DeleteDownloadedFile, then the count rises and progress shows the next item. Example:
        /// after the 2nd of 4 completions the text shows item 3 of 4 and the value is 2 * 100 / 4 =
        /// 50; after the 4th the text is empty.
        /// </summary>
        private void OnUninstallCommandCompleted(MultiFileInstallManagerCommand objCmd)
        {
            if (objCmd != null)
            {
                if (this.m_dicAllCommands.ContainsKey(objCmd.CommandID))
                {
                    this.DeleteDownloadedFile(objCmd, false);

                    lock (this.m_countLock)
                    {
                        this.m_iInstallCompletedCount++;
                    }
                    string strStatusMsg = this.m_iInstallCompletedCount == this.m_dicAllCommands.Count ? string.Empty : String.Format(Dyn_PCMUpdateManagerBL.MulFUninstall, this.m_iInstallCompletedCount + 1, this.m_dicAllCommands.Count);
                    NotifyProgress(strStatusMsg);
                    if (this.MultiFileJobProgressEvent != null)
                    {
                        if (!this.m_IsAbortDownloadInstall)
                        {
                            MultiFileInstallManagerProgressEventArg objArgs = new MultiFileInstallManagerProgressEventArg();
                            objArgs.OperationType = OperationType.uninstallOnly;
                            objArgs.TotalInstallCommands = this.m_dicAllCommands.Count;
                            objArgs.AllCommands = this.m_dicAllCommands;
                            objArgs.InstallProgressText = strStatusMsg;
                            objArgs.InstallProgressValue = this.m_dicAllCommands.Count > 0 ? (this.m_iInstallCompletedCount * 100 / this.m_dicAllCommands.Count) : 0;
                            objArgs.InstallCompletedCount = this.m_iInstallCompletedCount;
                            MultiFileJobProgressEvent(objArgs);
                        }
                    }
                }
            }

            // A completion for a command not in the dictionary leaves the count unchanged, but
            // this check still runs for it. The run succeeds only if every command's InstallStatus
            // is success; otherwise it ends with MulFFailed and criticalError.
            if (this.m_iInstallCompletedCount == this.m_dicAllCommands.Count)//install completed or failed
            {
                uint iSuccessCount = 0;
                foreach (var objKey in m_dicAllCommands.Keys)
                {
                    if (m_dicAllCommands[objKey].InstallStatus == InstallResult.success)
                    {
                        iSuccessCount++;
                    }
                }
                this.RegisterEvents(false);
                if (iSuccessCount == this.m_dicAllCommands.Count)
                {
                    if (this.m_dicAllCommands.Count != 0)
                    {
                        NotifyProgress(Dyn_PCMUpdateManagerBL.MulFCompleted);
                        if (this.MultiFileCompleteEvent != null)
                        {
                            if (!this.m_IsAbortDownloadInstall)
                            {
                                MultiFileInstallManagerCompletedEventArg objArgs = new MultiFileInstallManagerCompletedEventArg();
                                objArgs.AllCommands = this.m_dicAllCommands;
                                objArgs.OperationType = this.m_eOperationType;
                                objArgs.DownloadCommands = this.m_dicDownloadCommands;

                                this.MultiFileCompleteEvent(MultiFileInstallStatus.success, objArgs);
                            }
                        }
                        this.LogSessionHistory();
                        this.m_eDownloadState = DownloadState.Ready;
                        return;
                    }
                }

                NotifyProgress(Dyn_PCMUpdateManagerBL.MulFFailed);
                if (this.MultiFileCompleteEvent != null)
                {
                    if (!this.m_IsAbortDownloadInstall)
                    {
                        MultiFileInstallManagerCompletedEventArg objArgs = new MultiFileInstallManagerCompletedEventArg();
                        objArgs.AllCommands = this.m_dicAllCommands;
                        objArgs.DownloadCommands = this.m_dicDownloadCommands;
                        objArgs.OperationType = this.m_eOperationType;

                        this.MultiFileCompleteEvent(MultiFileInstallStatus.criticalError, objArgs);
                    }

                }
                this.LogSessionHistory();
                this.m_eDownloadState = DownloadState.Ready;
            }
        }

        /// <summary>
        /// Removes the .msp files in the package's folder, with Extension compared
        /// case-sensitively. It then climbs upward, deleting each directory while it is empty and
        /// its parent is not SparedFilesLocation. Example: a root of C:\Spare\, trimmed to
        /// C:\Spare, and folder C:\Spare\A\B: B is deleted if empty, then A's parent equals
        /// C:\Spare, so A is kept. Exceptions propagate to DeleteDownloadedFile.
        /// </summary>
        private void DeleteEmptyFolders(string folderPath)
        {

                DirectoryInfo dirInfo = new DirectoryInfo(folderPath);
                string sparedFileslocation = this.m_currentConfiguration.SparedFilesLocation.TrimEnd(new char[] { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar });
                foreach (var file in dirInfo.GetFiles().Where(f => string.Equals(f.Extension, ".msp")).ToArray())
                {
                    // Attributes are reset to Normal first, so a read-only file can still be
                    // deleted.
                    file.Attributes = System.IO.FileAttributes.Normal;
                    System.IO.File.Delete(file.FullName);
                }

                while (dirInfo.Parent.FullName != sparedFileslocation && (!dirInfo.EnumerateFiles().Any() && !dirInfo.EnumerateDirectories().Any()))
                {
                    dirInfo.Delete();
                    dirInfo = dirInfo.Parent;
                }

        }

        /// <summary>
        /// Deletes the package file only when IsDeleteRequired allows it and the path is set and
        /// exists, then tidies its folders. Any exception is logged and does not reach the
        /// completion handler, so counting goes on.
        /// </summary>
        private void DeleteDownloadedFile(MultiFileInstallManagerCommand objCmd, bool isInstall)
        {
            try
            {
                if (this.IsDeleteRequired(objCmd, isInstall))
                {
                    if (!string.IsNullOrEmpty(objCmd.MsiFilePath))
                    {
                        if (System.IO.File.Exists(objCmd.MsiFilePath))
                        {
                            System.IO.File.Delete(objCmd.MsiFilePath);
                            DeleteEmptyFolders(Path.GetDirectoryName(objCmd.MsiFilePath));
                        }
                    }
                }
            }
            catch (Exception objE)
            {
                m_objExceptionHandler.LogMessage(objE, Resources.DeleteDownloadedFile, Resources.MsgDelMsi, ErrorSeverity.CriticalError);
            }
        }
        /// <summary>
        /// For an install, the deciding switch is DeleteInstalledPackages in the configuration; for
        /// an uninstall, it is the command not being uninstall-only. Either way, a file is removed
        /// only for a command whose InstallStatus is success.
        /// </summary>
        private bool IsDeleteRequired(MultiFileInstallManagerCommand objCmd, bool isInstall)
        {
            if ((isInstall && this.m_currentConfiguration.DeleteInstalledPackages) || (!isInstall && !objCmd.IsUninstallOnly))
            {
                return (objCmd.InstallStatus == InstallResult.success);
            }
            return false;
        }

        /// <summary>
        /// Only completions whose command was already downloaded advance the count. The run ends
        /// when the count reaches the installable total, which excludes skipped items.
        /// Download-only commands that were already downloaded count as successes for the final
        /// verdict.
        /// </summary>
        private void OnInstallCommandCompleted(MultiFileInstallManagerCommand objCmdCompleted)
        {
            // Recomputed on each call from the current download statuses, using the same rule that
            // StartInstallation applied.
            int iSkippedCommandsCount = (from x in this.m_dicAllCommands where x.Value.DownloadCommand.DownloadStatus != MultiFileDownloadResult.alreadyDownloaded select x).Count();
            int iCurrentInstallableCommandsCount = this.m_dicAllCommands.Count - iSkippedCommandsCount;
            string strStatusMsg = string.Empty;
            if (objCmdCompleted != null)
            {
                if (this.m_dicAllCommands.ContainsKey(objCmdCompleted.CommandID) && (this.m_dicAllCommands[objCmdCompleted.CommandID].DownloadCommand.DownloadStatus == MultiFileDownloadResult.alreadyDownloaded))
                {
                    this.DeleteDownloadedFile(objCmdCompleted, true);
                    lock (this.m_countLock)
                    {
                        this.m_iInstallCompletedCount++;
                    }
                    // Example: with an installable total of 3, the second completion shows the
                    // text for item 3 of 3 and the value 2 * 100 / 3 = 66; after the third the
                    // text is empty.
                    strStatusMsg = this.m_iInstallCompletedCount == iCurrentInstallableCommandsCount ? string.Empty : String.Format(Dyn_PCMUpdateManagerBL.MulFInstall, this.m_iInstallCompletedCount + 1, iCurrentInstallableCommandsCount);
                    NotifyProgress(strStatusMsg);
                    if (this.MultiFileJobProgressEvent != null)
                    {
                        if (!this.m_IsAbortDownloadInstall)
                        {
                            MultiFileInstallManagerProgressEventArg objArgs = new MultiFileInstallManagerProgressEventArg();
                            objArgs.OperationType = OperationType.downloadAndInstall;
                            objArgs.InstallCompletedCount = this.m_iInstallCompletedCount;
                            objArgs.InstallProgressText = strStatusMsg;
                            objArgs.AllCommands = this.m_dicAllCommands;
                            objArgs.TotalInstallCommands = this.m_dicAllCommands.Count;
                            objArgs.InstallProgressValue = iCurrentInstallableCommandsCount > 0 ? (this.m_iInstallCompletedCount * 100 / iCurrentInstallableCommandsCount) : 0;
                            this.MultiFileJobProgressEvent(objArgs);
                        }
                    }
                }
            }

            // PrepareInstallCommands already counted uninstall-type items whose file exists and
            // items that need a restart, so those count toward this total without a completion.
            if (this.m_iInstallCompletedCount == iCurrentInstallableCommandsCount)//install completed or failed
            {
                uint iSuccessCount = 0;
                foreach (var objKey in this.m_dicAllCommands.Keys)
                {
                    var objCmd = this.m_dicAllCommands[objKey];
                    if ((objCmd.InstallStatus == InstallResult.success) || ((objCmd.InstallCommand == InstallCommands.uninstall) && (objCmd.DownloadCommand.DownloadStatus == MultiFileDownloadResult.alreadyDownloaded)))
                    {
                        iSuccessCount++;
                    }
                }
                this.RegisterEvents(false);
                // Example: three alreadyDownloaded commands, one uninstall-type with its file
                // present (counted and marked success earlier) and two installs that both succeed:
                // the count of 3 meets the total of 3 and the 3 successes equal it, so success is
                // raised.
                if (iSuccessCount == iCurrentInstallableCommandsCount)
                {
                    if (iCurrentInstallableCommandsCount != 0)
                    {
                        NotifyProgress(Dyn_PCMUpdateManagerBL.MulFCompleted);
                        if (this.MultiFileCompleteEvent != null)
                        {
                            if (!this.m_IsAbortDownloadInstall)
                            {
                                MultiFileInstallManagerCompletedEventArg objArgs = new MultiFileInstallManagerCompletedEventArg();
                                objArgs.AllCommands = this.m_dicAllCommands;
                                objArgs.OperationType = this.m_eOperationType;
                                objArgs.DownloadCommands = this.m_dicDownloadCommands;

                                this.MultiFileCompleteEvent(MultiFileInstallStatus.success, objArgs);
                            }
                        }

                        this.LogSessionHistory();
                        this.m_eDownloadState = DownloadState.Ready;
                        return;
                    }
                }

                NotifyProgress(Dyn_PCMUpdateManagerBL.MulFFailed);
                if (this.MultiFileCompleteEvent != null)
                {
                    if (!this.m_IsAbortDownloadInstall)
                    {
                        MultiFileInstallManagerCompletedEventArg objArgs = new MultiFileInstallManagerCompletedEventArg();
                        objArgs.AllCommands = this.m_dicAllCommands;
                        objArgs.DownloadCommands = this.m_dicDownloadCommands;
                        objArgs.OperationType = this.m_eOperationType;

                        this.MultiFileCompleteEvent(MultiFileInstallStatus.criticalError, objArgs);
                    }
                }
                this.LogSessionHistory();
                this.m_eDownloadState = DownloadState.Ready;
            }
        }

        /// <summary>
        /// Adds or removes this instance's handlers on both managers' completion events. Removing
        /// with a new delegate works because delegates compare equal by target and method. Each add
        /// registers one more handler, so registering twice without removing would deliver each
        /// completion twice.
        /// </summary>
        private void RegisterEvents(bool shouldRegisterToEvent)
        {
            if (shouldRegisterToEvent)
            {
                m_objInstallMgr.CommandCompletedEvent += new InstallManager.CommandCompleted(InstallManager_CommandCompleted);
                m_objDownloadMgr.MutltiFileCompletedEvent += new MultiFileDownloadManager.MutltiFileCompletedEventHandler(DownloadManager_CommandCompleted);
            }
            else
            {
                m_objInstallMgr.CommandCompletedEvent -= new InstallManager.CommandCompleted(InstallManager_CommandCompleted);
                m_objDownloadMgr.MutltiFileCompletedEvent -= new MultiFileDownloadManager.MutltiFileCompletedEventHandler(DownloadManager_CommandCompleted);
            }

        }

        /// <summary>
        /// All plain status text goes through here, so an abort silences it in one place.
        /// </summary>
        private void NotifyProgress(string strStatusMsg)
        {
            if (this.MultiFileProgressEvent != null)
            {
                if (!this.m_IsAbortDownloadInstall)
                {
                    this.MultiFileProgressEvent(strStatusMsg);
                }
            }
        }
        /// <summary>
        /// Writes a summary of the run through FileLogger to LogFilesLocation: the totals, then
        /// each command's ID, type, statuses, package path and any exceptions, separated by a line
        /// of 100 dashes. It also deletes the downloaded files of any command whose InstallStatus
        /// is criticalError, so the next CheckDownloadedFiles finds them missing and fetches them
        /// again.
        /// </summary>
        private void LogSessionHistory()
        {
            try
            {
                FileLogger objLogger = new FileLogger();
                objLogger.LogFolder = this.m_currentConfiguration.LogFilesLocation;
                StringBuilder objMessage = new StringBuilder();


                if (m_dicAllCommands != null)
                {
                    objMessage.Append("FileHistory::");
                    objMessage.AppendLine(this.m_dicAllCommands.Count.ToString());
                    objMessage.Append("Download Completed :");
                    objMessage.AppendLine(this.m_iDownloadCompletedCount.ToString());
                    objMessage.Append("Install Status :");
                    objMessage.AppendLine(this.m_iInstallCompletedCount.ToString());
                    objMessage.AppendLine();
                    foreach (var objCmd in m_dicAllCommands.Values)
                    {

                        objMessage.Append("Command ID : ");
                        objMessage.Append(objCmd.CommandID);
                        objMessage.AppendLine();

                        objMessage.Append("Command Type : ");
                        objMessage.Append(objCmd.InstallCommand);
                        objMessage.AppendLine();

                        objMessage.Append("Install Status : ");
                        objMessage.Append(objCmd.InstallStatus);
                        objMessage.AppendLine();

                        objMessage.Append("Msi File Name");
                        objMessage.Append(objCmd.MsiFilePath);
                        objMessage.AppendLine();

                        if (objCmd.InstallException != null)
                        {
                            objMessage.Append("Install Exception : ");
                            objMessage.Append(objCmd.InstallException);
                            objMessage.AppendLine();
                        }

                        if (objCmd.DownloadCommand != null)
                        {
                            objMessage.Append("Download Command : ");
                            objMessage.Append(objCmd.DownloadCommand.DownloadStatus);
                            objMessage.AppendLine();
                            if (objCmd.DownloadCommand.DownloadException != null)
                            {
                                objMessage.Append("Download Exception : ");
                                objMessage.Append(objCmd.DownloadCommand.DownloadException);
                                objMessage.AppendLine();
                            }
                        }

                        objMessage.Append('-', 100);//appending n times.
                        objMessage.AppendLine();

                        if (objCmd.InstallStatus == InstallResult.criticalError)
                        {
                            if (objCmd.DownloadCommand.DownloadFilesMap != null)
                            {
                                foreach (string strKey in objCmd.DownloadCommand.DownloadFilesMap.Keys)
                                {
                                    String strDownloadFilePath = objCmd.DownloadCommand.DownloadFilesMap[strKey];
                                    try
                                    {
                                        if (System.IO.File.Exists(strDownloadFilePath))
                                        {
                                            System.IO.File.Delete(strDownloadFilePath);
                                        }
                                    }
                                    catch (Exception objE)
                                    {
                                        // A failed deletion is logged per file and the loop moves
                                        // on; any other exception falls to the outer catch and is
                                        // logged and swallowed.
                                        m_objExceptionHandler.LogMessage(objE, Resources.ErrorInDeleting, Resources.ErrorDownloadpath + strDownloadFilePath, ErrorSeverity.CriticalError);

                                    }
                                }//end of foreach
                            }//end of check if DownloadFilesMap is not null
                        }
                    }//end of foreach of m_dicAllCommands
                }
                objLogger.LogSessionMessage(objMessage.ToString());

            }
            catch (Exception objE)
            {
                m_objExceptionHandler.LogMessage(objE, Resources.ErrorInDeleting, Resources.MsgCmdMsg, ErrorSeverity.CriticalError);
            }
        }
        /// <summary>
        /// Returns true only when Helper.ValidateUpdateServerCatalog succeeds for the configured
        /// server and proxy settings. A false result or an exception ends the run here, before any
        /// download starts: the state goes to Ready, events are removed, MulFOffline is shown and
        /// criticalError is raised with IsUpdateManagerOffline set.
        /// </summary>
        private bool ValidateUpdateCatalog()
        {
            try
            {
                if (Helper.ValidateUpdateServerCatalog(m_currentConfiguration.ServerAddress, m_currentConfiguration.CurrentProxySetting, m_currentConfiguration.ProxyAddress))
                {
                    return true;
                }
            }
            catch (Exception objE)
            {
                m_objExceptionHandler.LogMessage(objE, "MultiFileInstallManager.validateUpdateCatalog", "Exception occurred while validating UpdateCatalog.", ErrorSeverity.CriticalError);
            }

            this.m_eDownloadState = DownloadState.Ready;
            this.RegisterEvents(false);
            NotifyProgress(Dyn_PCMUpdateManagerBL.MulFOffline);

            if (this.MultiFileCompleteEvent != null)
            {
                MultiFileInstallManagerCompletedEventArg objArgs = new MultiFileInstallManagerCompletedEventArg();
                objArgs.OperationType = this.m_eOperationType;
                objArgs.AllCommands = this.m_dicAllCommands;
                objArgs.DownloadCommands = this.m_dicDownloadCommands;
                objArgs.IsUpdateManagerOffline = true;

                this.MultiFileCompleteEvent(MultiFileInstallStatus.criticalError, objArgs);
            }


            this.LogSessionHistory();
            return false;
        }

        /// <summary>
        /// Needs strictly more free megabytes on the root of strInstallRoot than the download
        /// total; for example, 500 MB needed with exactly 500 MB free fails. On a shortfall it
        /// raises criticalError with IsDownloadSpaceUnAvailable, the required size and the drive.
        /// An exception returns false with no event.
        /// </summary>
        private bool IsDownloadSpaceAvailable(ulong ulNeededDownloadSpace, string strInstallRoot)
        {
            bool isSufficientDownloadSpace = false;
            try
            {
                string strPathRoot = Path.GetPathRoot(strInstallRoot);

                if (GetFreeSpaceInMB(strPathRoot) > (long)ulNeededDownloadSpace)
                {
                    isSufficientDownloadSpace = true;
                }
                else
                {
                    NotifyProgress(Dyn_PCMUpdateManagerBL.MulFDownloadSpaceUnAvailable);

                    RegisterEvents(false);
                    if (this.MultiFileCompleteEvent != null)
                    {
                        MultiFileInstallManagerCompletedEventArg objArgs = new MultiFileInstallManagerCompletedEventArg();
                        objArgs.OperationType = this.m_eOperationType;
                        objArgs.DownloadCommands = this.m_dicDownloadCommands;
                        objArgs.AllCommands = this.m_dicAllCommands;
                        objArgs.IsDownloadSpaceUnAvailable = true;
                        objArgs.DownloadSpaceRequired = (long)ulNeededDownloadSpace;
                        objArgs.DownloadDrive = strPathRoot;

                        this.MultiFileCompleteEvent(MultiFileInstallStatus.criticalError, objArgs);
                    }


                    this.LogSessionHistory();

                }

            }
            catch (Exception)
            {
                //Must enter into exception if source has no disk
            }
            return isSufficientDownloadSpace;
        }

        /// <summary>
        /// The packages are measured on the drive holding ApplicationData. The need is the size of
        /// the commands that install times Constants.Uncompressed_Size_Ratio. When the downloads land
        /// on that same drive, the download size is added as well. An exception returns false
        /// without any event.
        /// </summary>
        private bool IsInstallSpaceAvailable(Dictionary<Guid, MultiFileInstallManagerCommand> objAllCommands, ulong ulDownloadSpaceRequired, string strInstallRoot)
        {
            bool isSufficientInstallSpace = false;
            try
            {
                string strDownloadRoot = Path.GetPathRoot(System.Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData));
                string strInstallDrive = Path.GetPathRoot(strInstallRoot);
                long lInstallSpaceRequired = 0;
                foreach (Guid objKey in objAllCommands.Keys)
                {
                    if (objAllCommands[objKey].InstallCommand != InstallCommands.DownloadOnly)
                    {
                        lInstallSpaceRequired += objAllCommands[objKey].DownloadCommand.UpdateItem.Size;
                    }
                }

                // Example: install items of 100 and 50 MB give 150 times the ratio; when downloads
                // share the ApplicationData drive, a download total of 200 MB is added to that.
                lInstallSpaceRequired = (long)(lInstallSpaceRequired * Constants.Uncompressed_Size_Ratio);
                long lTotalSpaceRequired = lInstallSpaceRequired;
                if (strDownloadRoot == strInstallDrive)
                {
                    lTotalSpaceRequired += (long)ulDownloadSpaceRequired;
                }
                if (GetFreeSpaceInMB(strDownloadRoot) > lTotalSpaceRequired)
                {
                    isSufficientInstallSpace = true;
                }
                else
                {
                    NotifyProgress(Dyn_PCMUpdateManagerBL.MulFInstallSpaceUnAvailable);

                    RegisterEvents(false);
                    if (this.MultiFileCompleteEvent != null)
                    {
                        MultiFileInstallManagerCompletedEventArg objArgs = new MultiFileInstallManagerCompletedEventArg();
                        // InstallDrive carries the ApplicationData root that was measured, and
                        // DownloadDrive carries the root of strInstallRoot.
                        objArgs.InstallDrive = strDownloadRoot;
                        objArgs.DownloadDrive = strInstallDrive;
                        objArgs.OperationType = this.m_eOperationType;
                        objArgs.AllCommands = this.m_dicAllCommands;
                        objArgs.DownloadCommands = this.m_dicDownloadCommands;
                        objArgs.DownloadSpaceRequired = (long)ulDownloadSpaceRequired;
                        objArgs.InstallSpaceRequired = lInstallSpaceRequired;
                        objArgs.IsInstallSpaceUnAvailable = true;


                        this.MultiFileCompleteEvent(MultiFileInstallStatus.criticalError, objArgs);
                    }
                    this.LogSessionHistory();

                }
            }
            catch (Exception)
            {
                //Do  nothing
            }
            return isSufficientInstallSpace;

        }
        /// <summary>
        /// Finds the ready drive whose Name equals the given root exactly and returns its
        /// TotalFreeSpace in whole megabytes, rounded down; for example, 1,610,612,736 bytes gives
        /// 1536. A root with no ready match gives 0, and since both space checks need strictly more
        /// than the requirement, even a zero requirement fails then.
        /// </summary>
        private long GetFreeSpaceInMB(string strDriveName)
        {
            long lFreeSpace = 0;
            DriveInfo[] objSystemDrives = DriveInfo.GetDrives();
            for (int i = 0; i < objSystemDrives.Length; ++i)
            {
                DriveInfo objDrive = objSystemDrives[i];
                if (objDrive.IsReady)
                {
                    if (objDrive.Name == strDriveName)
                    {
                        lFreeSpace = objDrive.TotalFreeSpace / (1024 * 1024);
                        break;
                    }
                }
            }
            return lFreeSpace;
        }

        /// <summary>
        /// Runs about once a second while the state is Download, summing progress across the
        /// download set and raising progress events. objLock is local, so nothing pulses it and the
        /// wait acts as a one-second pause. No event is raised on a tick in which no job moved
        /// bytes.
        /// </summary>
        private void ProgressThreadWorker()
        {
            ulong ulIntervalBytes = 0, ulJobTransferredMB = 0;
            TimeSpan objTime = new TimeSpan();
            string strSpeed = string.Empty;
            try
            {
                object objLock = new object();
                while (!m_bStopBackgroundThread)
                {
                    try
                    {
                        lock (objLock)
                        {
                            Monitor.Wait(objLock, c_iProgressWaitTime);
                        }
                        if (this.m_eDownloadState == DownloadState.Download)
                        {
                            if (m_dicDownloadCommands != null)
                            {
                                if (m_dicDownloadCommands.Count > 0)
                                {
                                    // The total is rebuilt on each tick, leaving out items that
                                    // failed for disk space or are invalid.
                                    ulong ulCompletedMB = 0, ulTransferredBytes = 0; m_ulTotalDownloadSize = 0;

                                    // The keys are copied into a new list, so the loop does not
                                    // iterate the dictionary's live key collection.
                                    foreach (var objGuid in new List<Guid>(m_dicDownloadCommands.Keys))
                                    {
                                        MultiFileDownloadCommand objCommand = m_dicDownloadCommands[objGuid];

                                        if (objCommand.DownloadStatus != MultiFileDownloadResult.inadequateDiskSpace && objCommand.DownloadStatus != MultiFileDownloadResult.invalidCommand)
                                        {
                                            m_ulTotalDownloadSize += (ulong)objCommand.UpdateItem.Size;
                                        }
                                        // Items already downloaded add their full size to the
                                        // completed MB; a transferring job adds the bytes it has
                                        // so far, in whole megabytes.
                                        if (objCommand.DownloadStatus == MultiFileDownloadResult.alreadyDownloaded)
                                        {
                                            ulCompletedMB += (ulong)objCommand.UpdateItem.Size;
                                        }
                                        else if (objCommand.DownloadStatus == MultiFileDownloadResult.downloading && objCommand.DownloadJob.State == System.Net.BITS.JobState.Transferring)
                                        {
                                            ulong ulJobBytesTransferred = objCommand.DownloadJob.Progress.BytesTransferred;
                                            // The difference from LastBytesTransferred is what
                                            // this job moved since the previous tick, roughly one
                                            // second, so the summed interval bytes serve as bytes
                                            // per second.
                                            ulIntervalBytes = ulJobBytesTransferred - objCommand.LastBytesTransferred;
                                            ulJobTransferredMB = ulJobBytesTransferred / 1024 / 1024;
                                            ulTransferredBytes = ulTransferredBytes + ulIntervalBytes;
                                            objCommand.LastBytesTransferred = ulJobBytesTransferred;
                                            // Example: 30 MB of 120 MB transferred gives a
                                            // per-item Progress of 25.
                                            objCommand.Progress = (int)((ulJobBytesTransferred * 100) / objCommand.DownloadJob.Progress.BytesTotal);
                                            ulCompletedMB = ulCompletedMB + ulJobTransferredMB;
                                        }//end of else System.Net.BITS.JobState.Transferring
                                    }//end of foreach in m_dicDownloadCommands
                                    if (ulTransferredBytes > 0)
                                    {
                                        // Example: 150 MB completed of a 600 MB total gives 25.
                                        int iProgress = (int)((ulCompletedMB * 100) / m_ulTotalDownloadSize);
                                        string strType = Dyn_PCMUpdateManagerBL.MsgSpeedBytes;
                                        double dSpeed = Convert.ToDouble(ulTransferredBytes);


                                        // Below 1024 bytes the unit stays bytes; otherwise it
                                        // becomes KB, and above 1024 KB it becomes MB. Example:
                                        // 3,145,728 bytes gives 3072 KB and then 3 MB.
                                        if (ulTransferredBytes < 1024)
                                        {
                                            dSpeed = ulTransferredBytes;
                                        }
                                        else
                                        {
                                            dSpeed = ulTransferredBytes / 1024.0;
                                            strType = Dyn_PCMUpdateManagerBL.MsgSpeedKBytes;
                                            if (dSpeed > 1024)
                                            {
                                                dSpeed = dSpeed / 1024;
                                                strType = Dyn_PCMUpdateManagerBL.MsgSpeedMBytes;
                                            }
                                        }
                                        ulong ulRemainingMB = m_ulTotalDownloadSize - ulCompletedMB;
                                        double dSpeedInKB = (ulTransferredBytes / 1024.0);
                                        // Remaining seconds are the remaining KB divided by the KB
                                        // moved per tick. Example: 300 MB left at 3072 KB per tick
                                        // gives 307200 / 3072 = 100 seconds.
                                        double dTimeRemain = (ulRemainingMB * 1024) / dSpeedInKB;
                                        objTime = new TimeSpan(0, 0, (int)dTimeRemain);
                                        strSpeed = string.Format(" {0} {1}/s ", dSpeed, strType);
                                        if (strType == Dyn_PCMUpdateManagerBL.MsgSpeedKBytes)
                                        {
                                            strSpeed = string.Format(" {0} {1}/s ", dSpeed, strType);
                                        }
                                        else if (strType == Dyn_PCMUpdateManagerBL.MsgSpeedMBytes)
                                        {
                                            strSpeed = string.Format(" {0} {1}/s ", dSpeed, strType);
                                        }
                                        NotifyProgress(string.Format(Dyn_PCMUpdateManagerBL.MulFDownloading, iProgress));


                                        if (this.MultiFileJobProgressEvent != null)
                                        {
                                            if (!this.m_IsAbortDownloadInstall)
                                            {
                                                MultiFileInstallManagerProgressEventArg objArgs = new MultiFileInstallManagerProgressEventArg();
                                                objArgs.DownloadProgress = iProgress;
                                                objArgs.TotalDownloadSizeInMB = m_ulTotalDownloadSize;
                                                objArgs.TotalTransferredInMB = ulCompletedMB;
                                                objArgs.DownloadCompletedCount = this.m_iDownloadCompletedCount;
                                                objArgs.CurrentDownloadSpeed = strSpeed;
                                                objArgs.EstimatedDownloadTimeRemaining = objTime;
                                                objArgs.AllCommands = this.m_dicAllCommands;
                                                MultiFileJobProgressEvent(objArgs);
                                            }
                                        }
                                    }//end of check if successTransferredBytes > 0
                                }
                            }
                        }
                    }
                    catch (Exception objE)
                    {
                        // An exception in one tick is logged, and the next tick proceeds as usual.
                        this.m_objExceptionHandler.LogMessage(objE, Resources.MultiFileInstallManager_ProgTimerCallback, Resources.MulIsmPme, ErrorSeverity.CriticalError);
                    }
                }//end of while(!this.m_bStopBackgroundThread)
            }
            catch (Exception objE)
            {
                this.m_objExceptionHandler.LogMessage(objE, Resources.MultiFileInstallManager_ProgTimerCallback, Resources.MulIsmPme, ErrorSeverity.CriticalError);

            }
        }
    }
}
