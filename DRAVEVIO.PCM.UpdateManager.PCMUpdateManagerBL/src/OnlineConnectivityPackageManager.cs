/*
 * Runs connectivity-package download, install and uninstall jobs through a shared
 * MultiFileInstallManager and relays their progress and results to UI listeners. Each public
 * operation asks DownloadInstallCommandUtility to fill a Guid-keyed command dictionary. If the
 * dictionary is empty, it raises NoInstallersToInstall. Otherwise it raises the freeze event,
 * subscribes three handlers to the install manager and starts the job. The completion handler
 * unfreezes the UI, reports the outcome and removes those handlers, so each subscription lasts for
 * one job.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using DRAVEVIO.PCM.UpdateManager.ExceptionHandler;
using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL.Configurations;
using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL.Properties;
using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL.Utility;
using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerInterfaces;

namespace DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL
{
    public class OnlineConnectivityPackageManager
    {
        private const string DownloadFolderName = "PCMFrame";
        private MultiFileInstallManager installManager;
        private IUpdateManagerConfiguration updateManagerConfiguration;
        private string filesDownloadLocation;
        /// <summary>
        /// Set on each DownloadAndInstall call and read only there, to decide whether the UI gets
        /// frozen.
        /// </summary>
        private bool isDownloadOnly;
        private ExceptionHandler.ExceptionHandler exceptionHandler;
        public delegate void OnlineConnectivityPackageManagerFreezeMainUI(bool freeze);
        public event OnlineConnectivityPackageManagerFreezeMainUI OnlineConnectivityPackageManagerFreezeMainUIEvent;
        public delegate void OnlineConnectivityPackageManagerProgressEventHandler(string statusMessage);
        public event OnlineConnectivityPackageManagerProgressEventHandler OnlineConnectivityPackageManagerProgressEvent;
        public delegate void OnlineConnectivityPackageManagerDownloadInstallCompeltedEventHandler(bool success, MultiFileInstallManagerCompletedEventArg e);
        public event OnlineConnectivityPackageManagerDownloadInstallCompeltedEventHandler OnlineConnectivityPackageManagerDownloadInstallCompletedEvent;
        public delegate void OnlineConnectivityPackageManagerJobProgressEventHandler(MultiFileInstallManagerProgressEventArg e);
        public event OnlineConnectivityPackageManagerJobProgressEventHandler OnlineConnectivityPackageManagerJobProgressEvent;

        /// <summary>
        /// Carries a status message and a flag: false when raised from DownloadAndInstall, true
        /// when raised from UninstallAndDelete.
        /// </summary>
        public event Action<string, bool> NoInstallersToInstall;
        /// <summary>
        /// Constructor
        /// </summary>
        public OnlineConnectivityPackageManager(MultiFileInstallManager installManager, IUpdateManagerConfiguration currentConfiguration)
        {
            this.installManager = installManager;

            this.updateManagerConfiguration = currentConfiguration;

            // The working folder is a PCMFrame subfolder under the configured spare-files
            // location.
            filesDownloadLocation = Path.Combine(updateManagerConfiguration.SparedFilesLocation, OnlineConnectivityPackageManager.DownloadFolderName);

            if (!Directory.Exists(filesDownloadLocation))
                Directory.CreateDirectory(filesDownloadLocation);

            exceptionHandler = new ExceptionHandler.ExceptionHandler();
            // Exceptions thrown by listeners in the relay handlers are written to the configured
            // log folder.
            exceptionHandler.LogFolder = updateManagerConfiguration.LogFilesLocation;

        }
        /// <summary>
        /// Function to Downlaod all updates and install
        /// </summary>
        public void DownloadAndInstall(bool isdownloadOnly, bool isRecommededInstall, PCMConnPackDependencyMatrixConfiguration iedProducts)
        {
            isDownloadOnly = isdownloadOnly;

            DownloadInstallCommandUtility downloadInstallCommandUtility = new DownloadInstallCommandUtility(updateManagerConfiguration);
            Dictionary<Guid, MultiFileInstallManagerCommand> multifileInstallCommands = new Dictionary<Guid, MultiFileInstallManagerCommand>();

            // The utility fills the dictionary passed in; its count decides whether any job starts
            // at all.
            downloadInstallCommandUtility.GetConnPackDownloadInstallCommands(iedProducts, isRecommededInstall, isdownloadOnly, multifileInstallCommands);

            if (multifileInstallCommands.Count > 0)
            {
                // The UI is frozen only for a real install; a download-only run still raises the
                // event, but with false.
                bool freeze = !isDownloadOnly;

                if (null != OnlineConnectivityPackageManagerFreezeMainUIEvent)
                    OnlineConnectivityPackageManagerFreezeMainUIEvent(freeze);

                // Every call adds one subscription per handler. They are removed only in
                // installManager_MultiFileCompleteEvent, so they stay attached until this job
                // reports completion.
                installManager.MultiFileCompleteEvent += installManager_MultiFileCompleteEvent;
                installManager.MultiFileProgressEvent += installManager_MultiFileProgressEventHandler;
                installManager.MultiFileJobProgressEvent += installManager_MultiFileJobProgressEvent;
                installManager.MultiDownloadInstallItems(isdownloadOnly, multifileInstallCommands);
            }
            else
            {
                if(null != NoInstallersToInstall)
                {
                    NoInstallersToInstall(Dyn_PCMUpdateManagerBL.FilesNotFound, false);
                }
            }
        }

        /// <summary>
        /// Forwards text status from the install manager. A listener exception is logged as
        /// Critical instead of going back into the install manager.
        /// </summary>
        void installManager_MultiFileProgressEventHandler(string e)
        {
            try
            {
                if (null != OnlineConnectivityPackageManagerProgressEvent)
                    OnlineConnectivityPackageManagerProgressEvent(e);
            }
            catch (Exception ex)
            {
                exceptionHandler.LogMessage(ex, "ProgressStatus Error", "", ErrorSeverity.Critical);
            }

        }

        /// <summary>
        /// Forwards structured job progress, with the same log-and-continue handling as the text
        /// relay.
        /// </summary>
        void installManager_MultiFileJobProgressEvent(MultiFileInstallManagerProgressEventArg e)
        {
            try
            {
                if (null != OnlineConnectivityPackageManagerJobProgressEvent)
                    OnlineConnectivityPackageManagerJobProgressEvent(e);
            }
            catch (Exception ex)
            {
                exceptionHandler.LogMessage(ex, "ProgressStatus Error", "", ErrorSeverity.Critical);
            }
        }

        /// <summary>
        /// The inner try makes sure the three unsubscriptions still run when a listener throws. The
        /// outer try logs any failure during unsubscription.
        /// </summary>
        void installManager_MultiFileCompleteEvent(MultiFileInstallStatus e, MultiFileInstallManagerCompletedEventArg args)
        {
            try
            {
                try
                {
                    // Unfreezing happens on every completion, success or not, undoing the freeze
                    // from either public operation.
                    bool freeze = false;
                    if (null != OnlineConnectivityPackageManagerFreezeMainUIEvent)
                        OnlineConnectivityPackageManagerFreezeMainUIEvent(freeze);

                    if (null != OnlineConnectivityPackageManagerDownloadInstallCompletedEvent)
                    {
                        // Only MultiFileInstallStatus.Success maps to true; every other status
                        // value is reported as false.
                        bool status = e == MultiFileInstallStatus.Success ? true : false;
                        OnlineConnectivityPackageManagerDownloadInstallCompletedEvent(status, args);
                    }

                }
                catch (Exception ex)
                {
                    exceptionHandler.LogMessage(ex, "Install Complete Error", "", ErrorSeverity.Critical);
                }

                // After this, a later DownloadAndInstall or UninstallAndDelete call must subscribe
                // again before it gets any events.
                installManager.MultiFileCompleteEvent -= installManager_MultiFileCompleteEvent;
                installManager.MultiFileProgressEvent -= installManager_MultiFileProgressEventHandler;
                installManager.MultiFileJobProgressEvent -= installManager_MultiFileJobProgressEvent;
            }
            catch (Exception exp)
            {
                exceptionHandler.LogMessage(exp, "Install Error", "", ErrorSeverity.Critical);
            }
        }        


        /// <summary>
        /// Function to Uninstall and Delete the files
        /// </summary>
        public void UninstallAndDelete(PCMConnPackDependencyMatrixConfiguration iedProducts, bool isUninstallOnly)
        {
            DownloadInstallCommandUtility DownloadInstallCommandUtility = new DownloadInstallCommandUtility(updateManagerConfiguration);
            Dictionary<Guid, MultiFileInstallManagerCommand> multifileUnInstallCommands = new Dictionary<Guid, MultiFileInstallManagerCommand>();

            DownloadInstallCommandUtility.GetConnPackUninstallCommands(iedProducts, multifileUnInstallCommands, isUninstallOnly);

            if (multifileUnInstallCommands.Count > 0)
            {
                // When the process named by the PCMExecutableFile resource is running, the user is
                // asked to confirm. Cancel returns before freezing or subscribing, so no
                // completion event will arrive to unfreeze anything; OK continues with the
                // uninstall.
                if (Helper.IsProcessOpen(Resources.PCMExecutableFile))
                {
                    if (DialogResult.Cancel == MessageBox.Show(Dyn_PCMUpdateManagerBL.PCMOpenDuringUninstallMessage, Resources.PCMOpenDuringUninstallCaption, MessageBoxButtons.OKCancel, MessageBoxIcon.Error))
                        return;
                }
                // Unlike the download path, an uninstall always freezes the UI.
                bool freeze = true;
                if (null != OnlineConnectivityPackageManagerFreezeMainUIEvent)
                    OnlineConnectivityPackageManagerFreezeMainUIEvent(freeze);

                installManager.MultiFileCompleteEvent += installManager_MultiFileCompleteEvent;
                installManager.MultiFileProgressEvent += installManager_MultiFileProgressEventHandler;
                installManager.MultiFileJobProgressEvent += installManager_MultiFileJobProgressEvent;
                // Uses the same three handlers as DownloadAndInstall, so completion is reported
                // through the same download/install completed event.
                installManager.MultiUninstallItems(multifileUnInstallCommands);
            }
            else
            {
                if (null != NoInstallersToInstall)
                {
                    // The true flag tells listeners the empty result came from the uninstall path.
                    NoInstallersToInstall(Dyn_PCMUpdateManagerBL.FilesNotFound, true);
                }
            }
        }
    }
}
