using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using DRAVEVIO.PCM.UpdateManager.ExceptionHandler;
using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL.Configurations;
using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL.Utility;
using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerInterfaces;

namespace DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL
{
    /// <summary>
    /// Implements RecommendedUpdatesManager class that implements all the logic to manage the recommended software updates
    /// for installation.
    /// </summary>
    public class RecommendedUpdatesManager
    {
        /// <summary>
        /// Declares class constructor defined as public.
        /// </summary>
        /// <param name="installManager"></param>
        /// <param name="connectivityPackageManager"></param>
        /// <param name="currentConfiguration"></param>
        public RecommendedUpdatesManager(MultiFileInstallManager installManager,
            OnlineConnectivityPackageManager connectivityPackageManager,
            IUpdateManagerConfiguration currentConfiguration)
        {
            this.currentConfiguration = currentConfiguration;
            this.pcmExecutablesLocation = Path.Combine(this.currentConfiguration.SparedFilesLocation, "PCMConnPackExecutables");
            this.updateManagerUpdatesLocation = Path.Combine(this.currentConfiguration.SparedFilesLocation, "UpdateManagerUpdates");
            this.sabExecutablesLocation = Path.Combine(this.currentConfiguration.SparedFilesLocation, "SABExecutables");
            this.miscellaneousFilesLocation = Path.Combine(this.currentConfiguration.SparedFilesLocation, "MiscellaneousFiles");

            // All four working folders are created up front, so later downloads can write into
            // them without checking first. CreateDirectory also creates any missing parent
            // folders. If SparedFilesLocation is null or invalid, the constructor throws before
            // any field below is set.
            if (!Directory.Exists(this.pcmExecutablesLocation))
            {
                Directory.CreateDirectory(this.pcmExecutablesLocation);
            }

            if (!Directory.Exists(this.sabExecutablesLocation))
            {
                Directory.CreateDirectory(this.sabExecutablesLocation);
            }

            if (!Directory.Exists(this.updateManagerUpdatesLocation))
            {
                Directory.CreateDirectory(this.updateManagerUpdatesLocation);
            }

            if (!Directory.Exists(this.miscellaneousFilesLocation))
            {
                Directory.CreateDirectory(this.miscellaneousFilesLocation);
            }

            this.connectivityPackageManager = connectivityPackageManager;
            this.exceptionHandler = new ExceptionHandler.ExceptionHandler();
            // Log files go to the configured log folder, so failures in the event handlers are
            // recorded there rather than shown to the user.
            this.exceptionHandler.LogFolder = this.currentConfiguration.LogFilesLocation;
            this.multiFileInstallManager = installManager;
        }

        public event RecommendedUpdatesManagerFreezeMainUI RecommendedUpdatesManagerFreezeMainUIEvent;

        public event RecommendedUpdatesManagerProgressEventHandler RecommendedUpdatesManagerProgressEvent;

        public event RecommendedUpdatesManagerDownloadInstallCompeltedEventHandler
            RecommendedUpdatesManagerDownloadInstallCompletedEvent;

        public event RecommendedUpdatesManagerJobProgressEventHandler RecommendedUpdatesManagerJobProgressEvent;
        /// <summary>
        /// Method implements the functionality to initiate the download and installation of recommended software updates 
        /// configured in UpgradeMatrix.xml
        /// </summary>
        /// <param name="isDownloadOnly"></param>
        /// <param name="pcmProducts"></param>
        /// <param name="sabProducts"></param>
        /// <param name="iedProducts"></param>
        /// <param name="umUpdates"></param>
        public void DownloadAndInstall(bool isDownloadOnly, PCMProductConfiguration pcmProducts,
            SABProductConfiguration sabProducts, PCMConnPackDependencyMatrixConfiguration iedProducts, GeneralProductUpdatesConfiguration generalUpdates, UpdateManagerUpdatesConfiguration umUpdates)
        {
            var multiFileInstallCommands = new Dictionary<Guid, MultiFileInstallManagerCommand>();

            var commandUtility = new Utility.DownloadInstallCommandUtility(currentConfiguration);
            // This is stored for the whole run; a second call made before completion overwrites
            // it.
            this.isDownloadOnly = isDownloadOnly;

            // The utility fills multiFileInstallCommands in place, keyed by Guid. Any of the
            // product configurations may yield no commands, and an empty dictionary ends the call
            // without any further action. The connectivity package items are those selected in
            // the recommended (software) updates.
            commandUtility.GetDownloadInstallCommands(isDownloadOnly, true, pcmProducts,
                sabProducts, iedProducts, generalUpdates, umUpdates, multiFileInstallCommands);

            if (multiFileInstallCommands.Count > 0)
            {
                // Order commands by install order for ensuring that applications are installed in correct order
                var orderedCommands =
                    multiFileInstallCommands.OrderBy(e => e.Value.InstallOrder).ToDictionary(e => e.Key, e => e.Value);

                var freeze = !isDownloadOnly;
                // The main UI is frozen only for a run that also installs. A download-only run
                // sends false and leaves the UI usable.
                RecommendedUpdatesManagerFreezeMainUIEvent?.Invoke(freeze);

                // Handlers are attached only when there is at least one command, so an empty run
                // leaves the install manager untouched and never raises the completed event. The
                // UI is also never frozen in that case, so nothing is left waiting for an
                // unfreeze.
                multiFileInstallManager.MultiFileCompleteEvent += this.HandleUpgradeDownloadInstallCompletedType;
                multiFileInstallManager.MultiFileProgressEvent += this.HandleRecommendedUpdatesDownloadProgress;
                multiFileInstallManager.MultiFileJobProgressEvent += this.HandleUpdateManagerUpdatesDownloadInstallJobProgress;

                multiFileInstallManager.MultiDownloadInstallItems(isDownloadOnly, orderedCommands);
            }
        }

        /// <summary>
        /// Method implements the event handler for the mti file install manager complete message
        /// indicating that the download and install process is completed.
        /// </summary>
        /// <param name="status"></param>
        /// <param name="argument"></param>
        private void HandleUpgradeDownloadInstallCompletedType(MultiFileInstallStatus status,
            MultiFileInstallManagerCompletedEventArg argument)
        {
            try
            {
                var freeze = false;

                // Completion always unfreezes the UI, whatever the status, because a failed run
                // must not leave the main window frozen.
                RecommendedUpdatesManagerFreezeMainUIEvent?.Invoke(freeze);

                // Success is reported as true only for MultiFileInstallStatus.Success. Every other
                // status, including any partial result, reaches subscribers as a failure, with the
                // argument passed on unchanged.
                RecommendedUpdatesManagerDownloadInstallCompletedEvent?.Invoke(status == MultiFileInstallStatus.Success,
                    argument);
            }
            catch (Exception ex)
            {
                // Exceptions thrown by UI subscribers are logged and swallowed, so a faulty
                // subscriber cannot stop the install manager from finishing or prevent the
                // unsubscribe below.
                this.exceptionHandler.LogMessage(ex, "PCMUpdateManagerBL.RecommendedUpdatesManager.HandleDownloadInstallCompletedType", "Exception Occured", ErrorSeverity.Reporting);
            }

            // Unsubscribing here keeps a later DownloadAndInstall call from adding a second set of
            // handlers on the shared install manager. Without it, every completion and progress
            // message of the next run would be raised once per earlier run. These lines sit
            // outside the try so they run even when a UI handler throws.
            this.multiFileInstallManager.MultiFileCompleteEvent -= this.HandleUpgradeDownloadInstallCompletedType;
            this.multiFileInstallManager.MultiFileProgressEvent -= this.HandleRecommendedUpdatesDownloadProgress;
            this.multiFileInstallManager.MultiFileJobProgressEvent -= this.HandleUpdateManagerUpdatesDownloadInstallJobProgress;
        }

        /// <summary>
        /// Hands the updates that need the update manager to restart, which the install manager
        /// leaves out, to the update manager's update engine once a download and install job has
        /// ended: SolleLix.exe, beside the running update manager, is started with the paths of
        /// their downloaded installers and installs them once the update manager has closed.
        /// </summary>
        /// <param name="argument">The ended job's commands</param>
        /// <returns>The started engine, after which the update manager is to close; null when the
        /// job only downloaded or has no such installer on disk.</returns>
        public Process StartUpdateManagerUpdateEngine(MultiFileInstallManagerCompletedEventArg argument)
        {
            string[] installers = argument.AllCommands.Values.Where(command => command.DownloadCommand.UpdateItem.IsAutoRestartOfUMRequired && File.Exists(command.MsiFilePath))
                .Select(command => "\"" + command.MsiFilePath + "\"").ToArray();
            if (this.isDownloadOnly || installers.Length == 0)
            {
                return null;
            }

            return Process.Start(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Definitions.UpdateManagerUpdateEngineExeName), string.Join(" ", installers));
        }

        /// <summary>
        /// Implements the event handler to handle individual items progress event
        /// </summary>
        /// <param name="statusMessage"></param>
        private void HandleRecommendedUpdatesDownloadProgress(string statusMessage)
        {
            try
            {
                this.RecommendedUpdatesManagerProgressEvent?.Invoke(statusMessage);
            }
            catch (Exception ex)
            {
                // A failure in a progress subscriber is logged and the run goes on; progress text
                // is not passed on again.
                this.exceptionHandler.LogMessage(ex, "PCMUpdateManagerBL.RecommendedUpdatesManager.HandleDownloadProgress", "Exception Occured", ErrorSeverity.Reporting);
            }
        }

        /// <summary>
        /// Method implements the event handler to handle overall progress event
        /// </summary>
        /// <param name="e"></param>
        private void HandleUpdateManagerUpdatesDownloadInstallJobProgress(MultiFileInstallManagerProgressEventArg e)
        {
            try
            {
                this.RecommendedUpdatesManagerJobProgressEvent?.Invoke(e);
            }
            catch (Exception ex)
            {
                this.exceptionHandler.LogMessage(ex, "PCMUpdateManagerBL.RecommendedUpdatesManager.HandleDownloadJobProgress", "Exception Occured", ErrorSeverity.Reporting);
            }
        }

        public delegate void RecommendedUpdatesManagerFreezeMainUI(bool freeze);

        public delegate void RecommendedUpdatesManagerProgressEventHandler(string statusMessage);

        public delegate void RecommendedUpdatesManagerDownloadInstallCompeltedEventHandler(bool success,
            MultiFileInstallManagerCompletedEventArg e);

        public delegate void RecommendedUpdatesManagerJobProgressEventHandler(MultiFileInstallManagerProgressEventArg e);

        public const string PCM600PackageDir = "PCM600";

        public const string SAB600PackageDir = "SAB600";

        public const string GeneralPackageDir = "General";

        public const string UMUpdateDir = "UpdateManager Updates";
        #region Private Attributes
        // This directory will have connectivity package installers
        private string pcmExecutablesLocation;
        
        // This directory will have sab package installers
        private string sabExecutablesLocation;
        
        // This directory will have updates of update manager
        private string updateManagerUpdatesLocation;

        // This directory will have the miscellaneous files to be downloaded.
        private string miscellaneousFilesLocation;
        
        // Current user configuration for PCM UM 
        private IUpdateManagerConfiguration currentConfiguration;
        // Install manager object for managing download and install of the update packages
        private MultiFileInstallManager multiFileInstallManager;

        
        // Indicates if the command to be executed is to download or install
        private bool isDownloadOnly;
        // Online connectivity manager
        private OnlineConnectivityPackageManager connectivityPackageManager;
        // Exception handler object
        private ExceptionHandler.ExceptionHandler exceptionHandler;

        #endregion
    }
}
