/*
 * Runs update downloads as BITS jobs through one shared manager. Callers queue commands, and a
 * single background thread turns them into jobs, with at most ten active at a time. BITS callbacks
 * then report each finished, failed or cancelled job. The download queue is also the lock and
 * Monitor for the active map, so the thread and the callbacks pulse or wait on it when work
 * arrives or a slot opens. Each job's display name is a fixed prefix followed by the command's
 * GUID, and that is how the callbacks find the command again. A job that ends sets the command's
 * DownloadStatus, leaves the active map and raises MutltiFileCompletedEvent.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net.BITS;
using System.Threading;
using DRAVEVIO.PCM.UpdateManager.ExceptionHandler;
using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerInterfaces;

namespace DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL
{
    public partial class MultiFileDownloadManager : IDisposable
    {
        /// <summary>
        /// Created lazily by GetInstance; later calls return the same object and ignore their
        /// configuration argument.
        /// </summary>
        private static volatile MultiFileDownloadManager instance;

        /// <summary>
        /// Guards only the creation of the singleton, not the queues or maps.
        /// </summary>
        private static object syncRoot = new Object();
        /// <summary>
        /// Prefix of every BITS job name, followed directly by the download id; callbacks drop
        /// these 23 characters and parse the rest as the GUID.
        /// </summary>
        private const string DOWNLOAD_JOB_NAME = "Update Manager Download";

        /// <summary>
        /// Timeout in milliseconds for each Monitor.Wait, so waiting loops recheck their flags at
        /// least once a second even when nothing pulses the queue.
        /// </summary>
        private const int DOWNLOAD_QUEUE_MONITOR_WAIT_TIME_TILL_NEXT_TIMEOUT = 1000; // every second

        private const int DOWNLOAD_MONITOR_WAIT_INDEFENITE = 0;

        /// <summary>
        /// Upper bound on entries in the active map; beyond it the download thread leaves commands
        /// queued until a removal frees a slot.
        /// </summary>
        private const int MAX_CONCURRENT_DOWNLOADS = 10;

        /// <summary>
        /// Commands waiting for a job; also the lock object and Monitor that guard
        /// currentDownloadDictionary and the abort handshake.
        /// </summary>
        private Queue<MultiFileDownloadCommand> downloadingQueue;

        private Thread downloadThread;
        /// <summary>
        /// Loop condition of the download thread, cleared by Dispose and the finalizer.
        /// </summary>
        private bool continueProcessingDownloadQueue = true;
        private readonly System.Net.BITS.Manager myManager;

        /// <summary>
        /// Applied to every job created afterwards; emptied per batch by ClearAllProxyCredentials.
        /// </summary>
        private List<Credentials> proxyCredentials;

        /// <summary>
        /// Commands that were dequeued and hold a slot, keyed by DownloadID; callbacks look
        /// commands up here by the id parsed from the job name.
        /// </summary>
        private Dictionary<Guid, MultiFileDownloadCommand> currentDownloadDictionary;
        private IUpdateManagerConfiguration currentConfiguration;
        private ExceptionHandler.ExceptionHandler exceptionHandler;
        /// <summary>
        /// True while AbortDownload runs: no new commands are queued, and the transfer and
        /// modification callbacks ignore events.
        /// </summary>
        private bool isAllCancelDownload;
        /// <summary>
        /// Set by the download thread once it sees isAllCancelDownload, which releases
        /// AbortDownload's wait; stays true until ResetAbort, and while true further AbortDownload
        /// calls do nothing.
        /// </summary>
        private bool isAbortDownload;
        private bool isShutDownByRestartsManager = false;
        private MutltiFileCompletedEventHandler multiFileCompletedEvent;
        /// <summary>
        /// Ids the caller cancelled: such commands are skipped when dequeued, and a cancelled job
        /// whose id is here is reported as DownloadCancelledManually. Emptied only at the start of
        /// MultiDownloadItems.
        /// </summary>
        private Queue<Guid> cancelDownloadCommandQueue;
        private bool isBitsAccessible;
        private bool isCancelAllJobsOpeartionSelected;

        public bool IsBitsAccessible
        {
            get { return isBitsAccessible; }
        }

        public bool IsShutDownByRestartsManager
        {
            // When set, Dispose and the finalizer leave the BITS jobs open instead of closing
            // them.
            set { isShutDownByRestartsManager = value; }
        }

        public delegate void MutltiFileCompletedEventHandler(MultiFileDownloadCommand command);

        public event MutltiFileCompletedEventHandler MutltiFileCompletedEvent
        {
            add { multiFileCompletedEvent += value; }
            remove { multiFileCompletedEvent -= value; }
        }

        public bool IsCancelAllJobsOpeartionSelected
        {
            get { return isCancelAllJobsOpeartionSelected; }
            set { isCancelAllJobsOpeartionSelected = value; }
        }

        /// <summary>
        /// Takes the lock on every call so two first callers cannot both construct a manager; only
        /// the creating call's configuration is used.
        /// </summary>
        public static MultiFileDownloadManager GetInstance(IUpdateManagerConfiguration currentConfiguration)
        {
            lock (syncRoot)
            {
                if (instance == null)
                {
                    instance = new MultiFileDownloadManager(currentConfiguration);
                }
            }

            return instance;
        }

        public void MultiDownloadItems(Dictionary<Guid, MultiFileDownloadCommand> updateManagerCommands)
        {
            // Each batch starts with an empty cancel list, so ids cancelled in an earlier batch no
            // longer suppress downloads.
            if (cancelDownloadCommandQueue != null)
            {
                cancelDownloadCommandQueue.Clear();
            }

            foreach (var updateManagerCommandId in updateManagerCommands.Keys)
            {
                var updateManagerCommand = updateManagerCommands[updateManagerCommandId];

                // Only commands with status Null are queued; a command with any other status is
                // ignored.
                if (updateManagerCommand.DownloadStatus == MultiFileDownloadResult.Null)
                {
                    lock (downloadingQueue)
                    {
                        // During an abort, new commands are dropped rather than queued; the pulse
                        // wakes the download thread if it is waiting on an empty queue.
                        if (isAllCancelDownload == false)
                        {
                            downloadingQueue.Enqueue(updateManagerCommand);
                            Monitor.Pulse(downloadingQueue);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// This method is only to be called just before starting a DOWNLOAD BATCH
        /// </summary>
        public void ClearAllProxyCredentials()
        {
            // Stored credentials are applied to every job the thread creates later, so clearing
            // keeps them from carrying into the next batch.
            if (proxyCredentials.Count > 0)
            {
                proxyCredentials.Clear();
            }
        }

        public void CancelDownLoad(MultiFileDownloadCommand cancelDownload)
        {
            // Cancels the BITS job directly; the status, map entry and event are handled by
            // ManagerOnModfication if BITS reports the Cancelled state.
            cancelDownload.DownloadJob.Cancel();
        }

        public void EnqueueDownloadCancelCommand(Guid cancelDownloadCommandId)
        {
            // Duplicate ids are ignored. An id here only stops a command not yet started, or
            // changes how an already cancelled job is reported; a running job is not cancelled by
            // this call.
            lock (cancelDownloadCommandQueue)
            {
                if (cancelDownloadCommandQueue.Contains(cancelDownloadCommandId) == false)
                {
                    cancelDownloadCommandQueue.Enqueue(cancelDownloadCommandId);
                }
            }
        }

        public void AbortDownload()
        {
            // If an earlier abort was not followed by ResetAbort, this call does nothing.
            if (isAbortDownload == false)
            {
                lock (downloadingQueue)
                {
                    this.isAllCancelDownload = true;
                    // Commands still in the queue are dropped with no status change and no event.
                    this.downloadingQueue.Clear();
                }

                // Blocks until the download thread has seen isAllCancelDownload and set
                // isAbortDownload. Without BITS the download thread was never started and there is
                // nothing to wait for.
                while (IsBitsAccessible && !isAbortDownload)
                {
                    lock (downloadingQueue)
                    {
                        Monitor.Wait(downloadingQueue, DOWNLOAD_QUEUE_MONITOR_WAIT_TIME_TILL_NEXT_TIMEOUT);
                    }
                }

                // Iterates over a copy of the ids so the dictionary can change during the loop
                // without breaking the enumeration.
                var downloadItems = new List<Guid>(currentDownloadDictionary.Keys);

                foreach (var downloadItemId in downloadItems)
                {
                    var currentActiveDownload = currentDownloadDictionary[downloadItemId];

                    try
                    {
                        // The callbacks ignore events while isAllCancelDownload is true, so these
                        // cancels change no status, raise no event and leave the map entries in
                        // place.
                        currentActiveDownload.DownloadJob.Cancel();
                    }
                    catch (Exception exception)
                    {
                        // A failed cancel is logged and the loop goes on with the remaining jobs.
                        exceptionHandler.LogMessage(exception, "AbortDownload",
                            "Failed to cancel Peer Caching Download Job: " + downloadItemId, ErrorSeverity.Debug);
                    }
                }

                // Clearing the flag lets new batches be queued again; isAbortDownload stays set
                // until ResetAbort.
                isAllCancelDownload = false;
            }
        }

        public void ResetAbort()
        {
            // Must run after an abort before AbortDownload can act again.
            if (isAbortDownload)
            {
                isAbortDownload = false;
            }
        }

        public void Dispose()
        {
            if (myManager != null)
            {
                // Detaching with new delegate instances works because delegates compare equal by
                // target and method.
                myManager.OnTransferred -= new EventHandler<JobTransferredEventArgs>(ManagerOnTransferred);

                myManager.OnModfication -= new EventHandler<JobModificationEventArgs>(ManagerOnModfication);
                myManager.OnError -= new EventHandler<JobErrorEventArgs>(ManagerOnJobError);

                if (!isShutDownByRestartsManager)
                {
                    // Jobs are closed here unless IsShutDownByRestartsManager was set, in which
                    // case they stay in BITS.
                    myManager.Jobs.CloseAllJobs();
                }
            }

            // The thread sees the cleared flag at its next loop check, usually within the
            // one-second wait timeout, and Join waits for that.
            continueProcessingDownloadQueue = false;
            // This to ensure that the download thread is completely finished and all resources and locks are release so that we can perform the installation in a safe way
            // It was started only when BITS was accessible.
            if (IsBitsAccessible)
            {
                downloadThread.Join();
            }
            // Keeps the finalizer from repeating the unhooking and job closing.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Creates the collections before BITS is queried, so every method can use them even when
        /// BITS is unavailable. Callbacks and the thread are started only when BITS is accessible;
        /// otherwise queued commands are never taken off the queue.
        /// </summary>
        private MultiFileDownloadManager(IUpdateManagerConfiguration currentConfiguration)
        {
            downloadingQueue = new Queue<MultiFileDownloadCommand>();
            currentDownloadDictionary = new Dictionary<Guid, MultiFileDownloadCommand>();
            proxyCredentials = new List<Credentials>();
            cancelDownloadCommandQueue = new Queue<Guid>();

            continueProcessingDownloadQueue = true;
            isBitsAccessible = true;

            this.currentConfiguration = currentConfiguration;
            myManager = new System.Net.BITS.Manager();
            isBitsAccessible = myManager.IsBitsAccessible();
            exceptionHandler = new ExceptionHandler.ExceptionHandler();
            exceptionHandler.LogFolder = this.currentConfiguration.LogFilesLocation;
            downloadThread = new Thread(DequeueAndProcess);
            downloadThread.Name = "Peer Caching Download Monitor Thread";

            if (IsBitsAccessible)
            {
                myManager.OnTransferred += new EventHandler<JobTransferredEventArgs>(ManagerOnTransferred);
                myManager.OnError += new EventHandler<JobErrorEventArgs>(ManagerOnJobError);
                myManager.OnModfication += new EventHandler<JobModificationEventArgs>(ManagerOnModfication);

                myManager.Jobs.Update();
                continueProcessingDownloadQueue = true;

                downloadThread.Start();
            }
        }

        /// <summary>
        /// Body of the download thread. Each pass moves at most one command from the queue into the
        /// active map under the queue lock, then creates and starts its job outside the lock, so
        /// callers and callbacks are not blocked during job setup.
        /// </summary>
        private void DequeueAndProcess()
        {
            while (continueProcessingDownloadQueue)
            {
                MultiFileDownloadCommand downloadCommand = null;

                try
                {
                    lock (this.downloadingQueue)
                    {
                        // Acknowledges an abort in progress; AbortDownload waits for this flag
                        // before cancelling jobs.
                        if (isAllCancelDownload)
                        {
                            isAbortDownload = true;
                        }
                        // Example: with 10 active downloads the thread waits even with commands
                        // queued, until a removal pulses the queue or the timeout lets it check
                        // again; continue leaves the lock.
                        if (downloadingQueue.Count == 0 || currentDownloadDictionary.Count >= MAX_CONCURRENT_DOWNLOADS)
                        {
                            Monitor.Wait(downloadingQueue, DOWNLOAD_QUEUE_MONITOR_WAIT_TIME_TILL_NEXT_TIMEOUT);
                            continue;
                        }
                        downloadCommand = downloadingQueue.Dequeue();

                        if (cancelDownloadCommandQueue != null && cancelDownloadCommandQueue.Count > 0)
                        {
                            // Skips queued commands whose ids were cancelled, e.g. queue [A, B, C]
                            // with A and B cancelled yields C; if every remaining one is cancelled
                            // the result is null. Skipped commands get no status change or event.
                            while (downloadCommand != null && cancelDownloadCommandQueue.Contains(downloadCommand.UpdateItem.DownloadID))
                            {
                                downloadCommand = (downloadingQueue.Count > 0)
                                    ? downloadingQueue.Dequeue()
                                    : null;
                            }
                        }

                        if (downloadCommand != null)
                        {
                            // Adding before the job exists reserves the slot and lets callbacks
                            // find the command as soon as the job runs. A duplicate DownloadID
                            // makes Add throw into the catch block.
                            currentDownloadDictionary.Add(downloadCommand.UpdateItem.DownloadID, downloadCommand);
                        }
                    }
                    // Checking the cancel list again here stops a command whose id was cancelled
                    // after the dequeue.
                    if (downloadCommand != null)
                        if (downloadCommand.DownloadStatus == MultiFileDownloadResult.Null)
                            if (cancelDownloadCommandQueue.Contains(downloadCommand.UpdateItem.DownloadID) == false)
                            {
                                // Only Mandatory Download should be Downloaded
                                if (isCancelAllJobsOpeartionSelected == false
                                    || downloadCommand.IsMandatoryDownload == true)
                                {
                                    // The job name embeds the DownloadID so the callbacks can map
                                    // the job back to this command.
                                    downloadCommand.DownloadJob = CreateDownloadJob(downloadCommand);

                                    myManager.Jobs.Update();
                                    myManager.Jobs.Add(downloadCommand.DownloadJob);
                                    downloadCommand.DownloadJob.Activate();

                                    // Every stored credential is applied to the job, in list
                                    // order.
                                    if (proxyCredentials.Count > 0)
                                    {
                                        foreach (Credentials credential in proxyCredentials)
                                        {
                                            downloadCommand.DownloadJob.SetCredentials(credential);
                                        }
                                    }

                                    // The status becomes Downloading before Resume: the job may
                                    // be transferred and reported Done on a BITS thread before
                                    // Resume returns. A failure in any step goes to the catch
                                    // block, which marks the command as Error.
                                    downloadCommand.DownloadStatus = MultiFileDownloadResult.Downloading;
                                    downloadCommand.DownloadJob.Resume();
                                }
                            }

                    // A dequeued command that got no job (cancelled or skipped) leaves the active
                    // map, so it holds no slot under the cap and an abort finds no job-less entry.
                    if (downloadCommand != null && downloadCommand.DownloadJob == null)
                    {
                        RemoveSItemFromMaps(downloadCommand.UpdateItem.DownloadID);
                    }
                }
                catch (Exception currentException)
                {
                    // Any failure while taking or starting a command ends as Error with the
                    // exception attached, and the slot is released.
                    var downloadId = string.Empty;
                    try
                    {
                        if (downloadCommand != null)
                        {
                            downloadId = downloadCommand.UpdateItem.DownloadID.ToString();
                            downloadCommand.DownloadStatus = MultiFileDownloadResult.Error;
                            downloadCommand.DownloadException = currentException;
                            RemoveSItemFromMaps(downloadCommand.UpdateItem.DownloadID);
                        }

                        // If the failure came before a command was dequeued, subscribers are
                        // called with null.
                        if (multiFileCompletedEvent != null)
                        {
                            multiFileCompletedEvent(downloadCommand);
                        }
                    }
                    catch (Exception exception)
                    {
                        // Failures in cleanup or in subscribers are only logged, so the loop keeps
                        // running.
                        exceptionHandler.LogMessage(exception, "DequeueAndProcess",
                            "Check for downloaded image updates failed to Downlaod :" + downloadId, ErrorSeverity.Debug);
                    }
                }
            }
        }

        /// <summary>
        /// Removing an id that is not in the map does nothing. The pulse wakes the download thread
        /// so it can fill the freed slot at once instead of at the next timeout.
        /// </summary>
        private void RemoveSItemFromMaps(Guid downloadId)
        {
            lock (downloadingQueue)
            {
                currentDownloadDictionary.Remove(downloadId);
                Monitor.Pulse(downloadingQueue);
            }
        }

        /// <summary>
        /// Builds one BITS download job per command, with one file per key of DownloadFilesMap;
        /// each key is a path relative to ServerAddress and its value is the local destination.
        /// </summary>
        private Job CreateDownloadJob(MultiFileDownloadCommand downLoadCommand)
        {
            string sourceFilePath;

            JobProxySettings jobProxySettings = null;

            Job currentDownloadJob = new Job(DOWNLOAD_JOB_NAME + downLoadCommand.UpdateItem.DownloadID,
                JobType.Download);

            foreach (string downloadFileURL in downLoadCommand.DownloadFilesMap.Keys)
            {
                sourceFilePath = Path.Combine(currentConfiguration.ServerAddress, downloadFileURL);
                sourceFilePath = sourceFilePath.Replace(@"\", @"/");

                currentDownloadJob.Files.Add(new System.Net.BITS.File(sourceFilePath,
                    downLoadCommand.DownloadFilesMap[downloadFileURL]));
            }

            currentDownloadJob.EventsEnabled = true;
            // AutoComplete is off, so transferred files are committed only when ManagerOnTransferred
            // calls Complete.
            currentDownloadJob.AutoComplete = false;

            currentDownloadJob.Priority = downLoadCommand.DownloadPriority;

            // Check default Proxy setting
            if (currentConfiguration.CurrentProxySetting == ProxySettings.AutoDetect)
            {
                // Only AutoDetect and SetManually assign proxy settings; any other setting leaves
                // the job's defaults. The manual case overrides with the configured ProxyAddress.
                jobProxySettings = new JobProxySettings(ProxyUsage.AutoDetect, null, null);
                currentDownloadJob.ProxySettings = jobProxySettings;
            }
            else if (currentConfiguration.CurrentProxySetting == ProxySettings.SetManually)
            {
                jobProxySettings = new JobProxySettings(ProxyUsage.Override, currentConfiguration.ProxyAddress, null);
                currentDownloadJob.ProxySettings = jobProxySettings;
            }

            return currentDownloadJob;
        }

        /// <summary>
        /// Reports a job's end from the BITS side. It cancels the job if BITS still allows it, then
        /// in every case sets a cancelled status, frees the slot and raises the event. An id no
        /// longer in the map makes the call do nothing.
        /// </summary>
        private void CancelDownlaod(Guid downloadID)
        {
            // BITS calls this on its own threads while the download thread adds to the map, so the
            // map is read under the queue lock that guards its changes.
            MultiFileDownloadCommand currentDownloadCommand;
            lock (downloadingQueue)
                currentDownloadDictionary.TryGetValue(downloadID, out currentDownloadCommand);
            if (currentDownloadCommand != null)
            {
                try
                {
                    // The finally block runs even if Cancel throws, so the command is still
                    // reported and removed before the exception reaches the caller.
                    if (currentDownloadCommand.DownloadJob.CanCancel)
                    {
                        currentDownloadCommand.DownloadJob.Cancel();
                    }
                }
                finally
                {
                    // An id in the cancel list marks a cancel the caller asked for; any other
                    // cancellation, including errors routed here, becomes DownloadCancelled.
                    if ((cancelDownloadCommandQueue != null)
                        && (cancelDownloadCommandQueue.Contains(currentDownloadCommand.UpdateItem.DownloadID)))
                    {
                        currentDownloadCommand.DownloadStatus = MultiFileDownloadResult.DownloadCancelledManually;
                    }
                    else
                    {
                        currentDownloadCommand.DownloadStatus = MultiFileDownloadResult.DownloadCancelled;
                    }
                    RemoveSItemFromMaps(currentDownloadCommand.UpdateItem.DownloadID);

                    if (multiFileCompletedEvent != null)
                    {
                        multiFileCompletedEvent(currentDownloadCommand);
                    }
                }
            }
        }

        /// <summary>
        /// Treats a job in Error state with error details, Cancelled or Acknowledged as ended and
        /// passes it to CancelDownlaod. Acknowledged is reached after Complete; if
        /// ManagerOnTransferred has already removed the id, CancelDownlaod finds nothing and does
        /// nothing.
        /// </summary>
        private void ManagerOnModfication(object sender, JobModificationEventArgs e)
        {
            try
            {
                if (isAllCancelDownload == false)
                {
                    if ((e.Job.State == JobState.Error && e.Job.Error != null)
                        || e.Job.State == JobState.Cancelled
                        || e.Job.State == JobState.Acknowledged)
                    {
                        // Jobs whose names lack the prefix are ignored.
                        if (e.Job.DisplayName.StartsWith(DOWNLOAD_JOB_NAME))
                        {
                            Guid currentId = new Guid(e.Job.DisplayName.Substring(DOWNLOAD_JOB_NAME.Length));

                            CancelDownlaod(currentId);


                            // Only a debug message is written; the outcome was already reported by
                            // CancelDownlaod.
                            if (e.Error == null)
                            {
                                var message = string.Format(CultureInfo.CurrentCulture,
                                    "Peer Caching managerOnTransferred was triggered for {0}",
                                    e.Job.DisplayName);

                                exceptionHandler.NewDebugMessage(message);
                            }
                            else
                            {
                                var message = string.Format(CultureInfo.CurrentCulture,
                                    "Peer Caching managerOnTransferred Failed with Error: {0} with Code: {1} for {2}",
                                    e.Error.ContextDescription, e.Error.HResult, e.Job.DisplayName);

                                exceptionHandler.NewDebugMessage(message);
                            }
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                // Exceptions, such as a failed cancel or a name suffix that is not a GUID, are
                // only logged.
                exceptionHandler.LogMessage(exception, "ManagerOnModfication", "Job Name := " + e.Job.DisplayName,
                    ErrorSeverity.Debug);
            }
        }
        /// <summary>
        /// Runs when BITS has transferred all files of a job: Complete commits them, the command
        /// becomes Done, its slot is freed and subscribers are told. Ids not in the map are
        /// ignored.
        /// </summary>
        private void ManagerOnTransferred(object sender, JobTransferredEventArgs e)
        {
            try
            {
                if (isAllCancelDownload == false)
                {
                    if (e.Job.DisplayName.StartsWith(DOWNLOAD_JOB_NAME))
                    {
                        Guid currentId = new Guid(e.Job.DisplayName.Substring(DOWNLOAD_JOB_NAME.Length));

                        MultiFileDownloadCommand currentdownload;
                        lock (downloadingQueue)
                            currentDownloadDictionary.TryGetValue(currentId, out currentdownload);
                        if (currentdownload != null)
                        {
                            currentdownload.DownloadJob.Complete();
                            currentdownload.DownloadStatus = MultiFileDownloadResult.Done;
                            RemoveSItemFromMaps(currentdownload.UpdateItem.DownloadID);
                            if (multiFileCompletedEvent != null)
                            {
                                multiFileCompletedEvent(currentdownload);
                            }
                        }
                    }
                }
            }
            catch (Exception currentException)
            {
                exceptionHandler.LogMessage(currentException, "managerOnTransferred", "Job Name := " + e.Job.DisplayName,
                    ErrorSeverity.Debug);
            }
        }
        /// <summary>
        /// Gives a failing job one retry at Foreground priority. Example: a job at Normal priority
        /// fails, is raised to Foreground and resumed; a second failure at Foreground goes to
        /// CancelDownlaod.
        /// </summary>
        private void ManagerOnJobError(object sender, JobErrorEventArgs e)
        {
            if (e.Job.Priority != JobPriority.Foreground)
            {
                e.Job.Priority = JobPriority.Foreground;
                e.Job.Resume();
            }
            else
            {
                Guid currentId = new Guid(e.Job.DisplayName.Substring(DOWNLOAD_JOB_NAME.Length));
                CancelDownlaod(currentId);
            }
        }

        // Use C# destructor to release resources.
        ~MultiFileDownloadManager()
        {
            // Unlike Dispose, the finalizer does not wait for the download thread; it only clears
            // the loop flag.
            continueProcessingDownloadQueue = false;
            if (myManager != null)
            {
                myManager.OnTransferred -= new EventHandler<JobTransferredEventArgs>(ManagerOnTransferred);

                myManager.OnModfication -= new EventHandler<JobModificationEventArgs>(ManagerOnModfication);
                myManager.OnError -= new EventHandler<JobErrorEventArgs>(ManagerOnJobError);

                if (!isShutDownByRestartsManager)
                {
                    myManager.Jobs.CloseAllJobs();
                }
            }
        }
    }
}
