using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using DRAVEVIO.PCM.UpdateManager.ExceptionHandler;
using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL;
using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL.Configurations;
using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerInterfaces;

namespace DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerUI
{
    public class InstallConnpacksFromPCM : IDisposable
    {
        #region Variables

        private IUpdateManagerBL objUMBL;

        private bool HasWriteAccessToAppFolders;
        private bool mIsSecondTimeOpening;
        private int mExitCode;

        /// <summary>
        /// ExceptionHandler instance
        /// </summary>
        private ExceptionHandler.ExceptionHandler objExceptionHandler;

        /// <summary>
        /// Serializer instance
        /// </summary>
        private UpdateManagerXMLSerializer objSerializer;

        /// <summary>
        /// For UMUI -> UM communication
        /// </summary>
        private UpdateXMLFileManager objUmuiOumCommunicator;
        private MultiFileInstallManager muitifileInstallManager;
        private InstallManager objInstallManager;
        private MultiFileDownloadManager multifileDownloadManager;

        private OnlineConnectivityPackageManager onlineConnectivityPackageManager;

        private PCMProductConfiguration mPCMProductConfiguration;
        private IUpdateManagerConfiguration objConfiguration;

        /// <summary>Progress Form</summary>
        DownloadAndInstallProgressWindow mProgressForm;
        private PCMConnPackDependencyMatrixConfiguration objPCMConnPackDependencyMatrix;
        private bool mIsFailed;
        private string mOfflineFilesDir;
        private string mSparedFilesDir;

        /// <summary>
        /// A Mutex to be used to ensure a single instance of UM can run 
        /// </summary>        
        private System.Threading.Mutex objMutex;

        /// <summary>
        /// The name of the mutex a running update manager holds, silent or interactive (the main
        /// window); UpdateManager.exe checks it before it starts a mode.
        /// </summary>
        public const string UpdateManagerMutexName = "Global\\{2F899E9D-0F42-4fca-6E8D-7CAB656C6B4E}";

        private IList<string> mstringConnpacksToBeInstalled;
        private IList<string> mstringConnpacksTobeActivated;
        private System.Collections.Generic.List<UpdateManagerItem> lstItemsToBeInstalled;
        private System.Collections.Generic.List<UpdateManagerItem> lstItemsToBeActivated;
        private string mPCMVersion;
        private string mInputFilePath;

        private String strUpdateManagerCaptionForSuccess;
        private String strUpdateManagerCaptionForFailed;

        private const String strUpdateManagerCaptionForUpdateFilesTab = "Update Files";
        private const String strUpdateManagerCaptionForLogging = "InstallFromPCM Log";
        private const String strUpdateManagerCaptionForSuccessEnd = "Success";
        private const String strUpdateManagerCaptionForFailedEnd = "Failed";

        #endregion Variables

        #region Properties

        public bool IsSecondTimeOpening => mIsSecondTimeOpening;

        public int ExitCode => mExitCode;
        public DownloadAndInstallProgressWindow ProgressForm => mProgressForm;

        #endregion Properties


        public InstallConnpacksFromPCM(string[] args)
        {
            this.objExceptionHandler = new ExceptionHandler.ExceptionHandler();
            strUpdateManagerCaptionForSuccess = Dyn_UpdateManagerUI.StartingInstallation;
            strUpdateManagerCaptionForFailed = Dyn_UpdateManagerUI.StartingInstallation;
            mIsFailed = true;
            try
            {

                bool createdNew;
                // The mutex is requested with initial ownership, so only the first process gets
                // createdNew true and holds it until mProgressForm_FormClosing releases it. The
                // name carries the "Global\" prefix, so the check spans all sessions on the
                // machine, not just the current one.
                objMutex = new System.Threading.Mutex(true, UpdateManagerMutexName, out createdNew);

                // The order of the steps below matters. Logging must exist before anything logs.
                // CommunicateWithUMInstaller fills the dependency matrix and product configuration
                // that DoDependencyCheck and ReadCurrentMachineSetting read. mInputFilePath must
                // be set before DoDependencyCheck chooses its parsing mode.
                if (true == createdNew)
                {
                    this.objUMBL = new UpdateManagerBL();
                    this.objConfiguration = this.objUMBL.Configuration;
                    this.objSerializer = new UpdateManagerXMLSerializer();
                    this.multifileDownloadManager = MultiFileDownloadManager.GetInstance(this.objUMBL.Configuration);
                    this.objUmuiOumCommunicator = new UpdateXMLFileManager(this.objConfiguration, this.multifileDownloadManager);
                    InitializeLogging();
                    CommunicateWithUMInstaller();

                    // Request-file mode is used only when there is exactly one argument and it
                    // names an existing file. Any other argument list, including a single argument
                    // that is not a file, is parsed as a plain argument list.
                    if (args.Length == 1)
                    {
                        if (File.Exists(args[0]))
                        {
                            mInputFilePath = args[0];
                        }
                    }
                    DoDependencyCheck(args);
                    new ReadCurrentMachineConfiguration().ReadCurrentMachineSetting(mPCMProductConfiguration, null, null,
                        null, this.objPCMConnPackDependencyMatrix, this.objConfiguration);

                    this.objInstallManager = InstallManager.GetInstance();
                    this.muitifileInstallManager = new DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL.MultiFileInstallManager(objInstallManager, multifileDownloadManager, this.objUMBL.Configuration);
                    this.onlineConnectivityPackageManager = new DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL.OnlineConnectivityPackageManager(muitifileInstallManager, this.objUMBL.Configuration);

                    // These subscriptions are removed in Dispose(bool). Keep both sides in step
                    // when adding or removing a handler.
                    onlineConnectivityPackageManager.NoInstallersToInstall += new Action<string, bool>(OnNoInstallersToInstall);
                    this.onlineConnectivityPackageManager.OnlineConnectivityPackageManagerDownloadInstallCompletedEvent
                        += new OnlineConnectivityPackageManager.OnlineConnectivityPackageManagerDownloadInstallCompeltedEventHandler(ClientMachineDownloadInstallCompleted);
                    this.onlineConnectivityPackageManager.OnlineConnectivityPackageManagerJobProgressEvent += new OnlineConnectivityPackageManager.OnlineConnectivityPackageManagerJobProgressEventHandler(ConnectivityManagerJobProgressHandler);
                }
                else
                {
                    // A second instance initializes nothing else; the caller is expected to check
                    // IsSecondTimeOpening and stop before calling
                    // DownloadInstallAndActivateConnpacks.
                    this.mIsSecondTimeOpening = true;
                }
            }
            catch (Exception ex)
            {
                // A failure during setup is logged and passed on, so no half-built object is used
                // and the caller reports the run as failed.
                this.objExceptionHandler.LogMessage(ex, ex.Message, "Error while initializing connpack installation", ErrorSeverity.High);
                throw;
            }
        }

        #region Methods

        /// <summary>
        /// Handles operations related with download, install and activation.
        /// </summary>
        public void DownloadInstallAndActivateConnpacks()
        {
            try
            {
                List<string> lstItemsToInstall = mstringConnpacksToBeInstalled?.ToList();
                // In request-file mode the names come from the UpdateManagerItem list read from
                // the file, and the plain string list from arguments is ignored.
                if (mInputFilePath != null)
                {
                    lstItemsToInstall = lstItemsToBeInstalled.Select(i => i.Name).ToList();
                }

                if (lstItemsToInstall.Count > 0)
                {
                    this.objExceptionHandler.LogMessage(null, "Selected connpacks for installation are : ", string.Join(", ", lstItemsToInstall), ErrorSeverity.Info);

                    CommandSelectionManager cmdSelectionManager = new CommandSelectionManager(this.objUMBL, objPCMConnPackDependencyMatrix);
                    // In request-file mode the request file is rewritten before the download
                    // starts, so it holds the full item list from the outset.
                    if (mInputFilePath != null)
                    {
                        cmdSelectionManager.SetSelectedConnpacks(this.lstItemsToBeInstalled, mPCMVersion);
                        PackageItemsToBeActivated();
                    }
                    else
                    {
                        cmdSelectionManager.SetSelectedConnpacks(this.mstringConnpacksToBeInstalled, mPCMVersion);
                    }


                    this.objExceptionHandler.LogMessage(null, "", "Queue for installation created", ErrorSeverity.Info);

                    // The progress form must exist before DownloadAndInstall starts.
                    // ConnectivityManagerJobProgressHandler drops progress events while
                    // ProgressForm is null.
                    CreateProgressForm();

                    onlineConnectivityPackageManager.DownloadAndInstall(false, false, this.objPCMConnPackDependencyMatrix);
                }
                else
                {
                    if (mInputFilePath != null)
                    {
                        PackageItemsToBeActivated();
                    }

                    // With nothing to install, the closing path is run directly to release
                    // resources and activate packages, as a completed run (ExitCode 0).
                    mProgressForm_FormClosing(true, false);
                }
            }
            catch (Exception ex)
            {
                this.objExceptionHandler.LogMessage(ex, "EXCEPTION", ex.StackTrace, ErrorSeverity.High);
            }
        }



        #region Private Methods
        /// <summary>
        /// Activation runs only when a tool version is known and at least one item name is given.
        /// Otherwise the method returns silently.
        /// </summary>
        private void ActivateLatestConnpacks(List<string> connpacksToActivate)
        {
            try
            {
                Dictionary<string, List<string>> lstConnPackIndicators = new Dictionary<string, List<string>>();
                lstConnPackIndicators.Add(Definitions.NOTDEPLOYED, new List<string>());
                lstConnPackIndicators.Add(Definitions.DPLOYED, new List<string>());

                if (!String.IsNullOrEmpty(mPCMVersion))
                {
                    if (connpacksToActivate != null && connpacksToActivate.Count > 0)
                    {
                        ConfigurationManager config = new ConfigurationManager();
                        // SetLatestConnPacks is called before ActivateLatestConnPacks for the same
                        // version. ActivateLatestConnPacks fills the two indicator lists passed
                        // in.
                        config.SetLatestConnPacks(mPCMVersion);

                        config.ActivateLatestConnPacks(mPCMVersion, connpacksToActivate, lstConnPackIndicators);
                        if (mInputFilePath != null)
                        {
                            // Name matching here ignores case. Names with no matching activation
                            // item are skipped, and only IsActivated is changed.
                            foreach (string item in lstConnPackIndicators[Definitions.DPLOYED])
                            {
                                UpdateManagerItem itemActivate = lstItemsToBeActivated.Where(i => i.Name.ToString().ToLower() == item.ToLower()).FirstOrDefault();
                                if (itemActivate != null)
                                {
                                    itemActivate.IsActivated = true;
                                }
                            }
                            // The caller reads the activation back from the request file.
                            PackageItemsToBeActivated();
                        }
                        else if (lstConnPackIndicators[Definitions.DPLOYED].Count > 0)
                        {
                            MessageBox.Show(GetMessageForActiveConnpacks(lstConnPackIndicators[Definitions.DPLOYED]),
                                            Constants.strUpdateManagerCaption,
                                            MessageBoxButtons.OK,
                                            MessageBoxIcon.Information);
                        }
                        else
                        {
                            MessageBox.Show(string.Format(Dyn_UpdateManagerUI.ConnpackActivatationError, string.Join(", ", lstConnPackIndicators[Definitions.NOTDEPLOYED])),
                                           Constants.strUpdateManagerCaption,
                                           MessageBoxButtons.OK,
                                           MessageBoxIcon.Error);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                this.objExceptionHandler.LogMessage(ex, "EXCEPTION", ex.StackTrace, ErrorSeverity.High);
                MessageBox.Show("Error while activating Connpacks", Constants.strUpdateManagerCaption, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Returns an empty string when the list is null or empty, and also when formatting fails.
        /// </summary>
        private string GetMessageForActiveConnpacks(List<string> activeList)
        {
            string message = string.Empty;

            try
            {
                StringBuilder csvBuilder = new StringBuilder();

                if ((activeList != null) && (activeList.Count > 0))
                {
                    message = string.Format(Dyn_UpdateManagerUI.ConnpackActivated, string.Join(", ", activeList));
                }

            }
            catch (Exception ex)
            {
                this.objExceptionHandler.LogMessage(ex, "EXCEPTION", ex.StackTrace, ErrorSeverity.High);
            }
            return message;
        }


        /// <summary>
        /// Creates the progress form, if it is not already available, and subscribes to its events.
        /// </summary>
        private void CreateProgressForm()
        {
            try
            {
                // An existing, undisposed form is reused untouched, so the captions and flags
                // below apply only to a newly created form.
                if ((null == mProgressForm) || (true == mProgressForm.IsDisposed))
                {
                    mProgressForm = new DownloadAndInstallProgressWindow(this.objUMBL.Configuration);
                    mProgressForm.IsCancelButtonVisible = true;
                    mProgressForm.IsCancelButtonEnabled = true;
                    mProgressForm.IsExternalCall = true;

                    mProgressForm.DownloadCancelEvent += new DownloadAndInstallProgressWindow.DownloadCancelEventHandler(CancelDownLoadHandler);
                    mProgressForm.EnqueueDownloadCancelCommandEvent += new DownloadAndInstallProgressWindow.EnqueueDownloadCancelCommandsEventHandler(EnqueueDownloadCancelCommandsHandler);
                    mProgressForm.ProgressClosing += new Action<bool, bool>(mProgressForm_FormClosing);

                    // These captions may already have been replaced by OnNoInstallersToInstall
                    // if it ran before the form was created.
                    mProgressForm.Text = strUpdateManagerCaptionForSuccess;

                    this.mProgressForm.SetFormControls(strUpdateManagerCaptionForFailed, true, mIsFailed);

                    this.objExceptionHandler.LogMessage(null, "", "DownloadAndInstallProgressWindow is not loaded", ErrorSeverity.Info);
                }
            }
            catch (Exception ex)
            {
                this.objExceptionHandler.LogMessage(ex, "EXCEPTION", ex.StackTrace, ErrorSeverity.High);
            }
        }

        /// <summary>
        /// Called both by the progress form's ProgressClosing event, with whether every command
        /// completed, and directly when there is nothing to install. A run closed before every
        /// command completed (cancelled or failed) sets ExitCode to 1; a completed one to 0.
        /// </summary>
        private void mProgressForm_FormClosing(bool isCompleted, bool hasUpdates)
        {
            try
            {
                this.objExceptionHandler.LogMessage(null, "", "hasUpdates =", ErrorSeverity.Info);
                this.mExitCode = isCompleted == true ? 0 : 1;
                if (hasUpdates)
                {
                    // Any running download or install is aborted before the managers that run it
                    // are disposed.
                    this.muitifileInstallManager.AbortDownloadInstall();
                }

                this.objExceptionHandler.LogMessage(null, "", "objInstallManager", ErrorSeverity.Info);

                if (this.objInstallManager != null)
                {
                    this.objInstallManager.Dispose();
                }

                this.objExceptionHandler.LogMessage(null, "", "objInstallManager dispose", ErrorSeverity.Info);
                if (this.muitifileInstallManager != null)
                {
                    this.muitifileInstallManager.Dispose();
                }

                this.objExceptionHandler.LogMessage(null, "", "muitifileInstallManager dispose", ErrorSeverity.Info);
                if (this.multifileDownloadManager != null)
                {
                    this.multifileDownloadManager.Dispose();
                }
                if (this.objMutex != null)
                {
                    // ReleaseMutex succeeds only on the thread that owns the mutex, which is the
                    // thread that ran the constructor. Setting the field to null makes a repeated
                    // call skip this block.
                    this.objMutex.ReleaseMutex();
                    this.objMutex.Dispose();
                    this.objMutex = null;
                }
                this.objExceptionHandler.LogMessage(null, "", "Release instance", ErrorSeverity.Info);

                this.objUmuiOumCommunicator.Dispose();
                // Activation happens only after every manager is disposed and the mutex is
                // released. It covers the packages listed for activation, not the ones just
                // installed.
                List<string> connpacksToActivate = mstringConnpacksTobeActivated?.ToList();
                if (mInputFilePath != null)
                {
                    // In request-file mode the activation names are taken from the file items,
                    // whose IsActivated flags ActivateLatestConnpacks then updates.
                    connpacksToActivate = lstItemsToBeActivated.Select(i => i.Name).ToList();
                }
                this.objExceptionHandler.LogMessage(null, "Selected connpacks for activation are : ", string.Join(", ", connpacksToActivate), ErrorSeverity.Info);
                ActivateLatestConnpacks(connpacksToActivate);
                return;
            }
            catch (Exception ex)
            {
                this.objExceptionHandler.LogMessage(ex, "EXCEPTION", ex.StackTrace, ErrorSeverity.High);
            }
            finally
            {
                // The end markers are written even when closing throws, so every log run is closed
                // off.
                this.objExceptionHandler.LogMessage(null, "", "***********************LOG END***********************", ErrorSeverity.Info);
                this.objExceptionHandler.LogMessage(null, "", "*****************************************************", ErrorSeverity.Info);
            }
        }

        /// <summary>
        /// This function is implemented to get the parameters from the arguments that are passed from UMInstaller.
        /// </summary>
        /// <param name="args">Array of arguments</param>
        private void DoDependencyCheck(string[] args)
        {
            try
            {
                ArgumentsManager objArguments = null;
                // The file path wins over the raw arguments. Only the pair of lists that matches
                // the chosen mode is filled, and the other pair stays null.
                if (mInputFilePath != null)
                {
                    objArguments = new ArgumentsManager(mInputFilePath, this.objExceptionHandler, this.objPCMConnPackDependencyMatrix);
                    this.lstItemsToBeActivated = objArguments.ListOfItemsToBeActivated;
                    this.lstItemsToBeInstalled = objArguments.ListOfItemsToBeInstalled;
                }
                else
                {
                    objArguments = new ArgumentsManager(args, this.objExceptionHandler, this.objPCMConnPackDependencyMatrix);
                    this.mstringConnpacksTobeActivated = objArguments.ConnpacksToBeActivated;
                    this.mstringConnpacksToBeInstalled = objArguments.ConnpacksToBeInstalled;
                }
                // An empty or missing version later disables activation in
                // ActivateLatestConnpacks.
                this.mPCMVersion = objArguments.PCMVersion;

            }
            catch (Exception ex)
            {
                this.objExceptionHandler.LogMessage(ex, "EXCEPTION", ex.StackTrace, ErrorSeverity.High);
            }
        }

        /// <summary>
        /// Checks latest update files and Product config file on the server
        /// and reads the dependency matrix and the product configuration.
        /// </summary>
        private void CommunicateWithUMInstaller()
        {
            // This must run after InitializeLogging and before DoDependencyCheck, which passes the
            // dependency matrix it fills to ArgumentsManager.
            this.objUmuiOumCommunicator.CheckServerForUpdates();
            this.objPCMConnPackDependencyMatrix = objUmuiOumCommunicator.PCMConnPackDependecyMatrix;
            this.mPCMProductConfiguration = objUmuiOumCommunicator.PCMProduct;
        }

        /// <summary>
        /// Reads the configuration file for Spared path and Log Path saved in UM's folder.
        /// Creates a folder as well to save log file.
        /// </summary>
        private void InitializeLogging()
        {
            try
            {
                this.HasWriteAccessToAppFolders = this.CheckIfHasWriteAccessToAppFolders(this.objUMBL.Configuration);
                // Missing rights are only reported. Startup continues and may then fail when the
                // folders below are created.
                if (this.HasWriteAccessToAppFolders == false)
                {
                    MessageBox.Show(string.Format(Dyn_UpdateManagerUI.ErrNoRightsToDownloadLogFolder, this.objUMBL.Configuration.SparedFilesLocation, this.objUMBL.Configuration.LogFilesLocation), "Error");
                }

                if (this.objUMBL.Configuration != null)
                {
                    // The UI log subfolder is created only when the configured log location
                    // already exists; otherwise LogFolder keeps its previous value.
                    if (Directory.Exists(this.objUMBL.Configuration.LogFilesLocation))
                    {
                        ////Create a folder with logs foleder name inside update manager folder 
                        this.objExceptionHandler.LogFolder = Path.Combine(this.objUMBL.Configuration.LogFilesLocation, "UpdateManagerUI Logging");
                        if (false == Directory.Exists(this.objExceptionHandler.LogFolder))
                        {
                            Directory.CreateDirectory(this.objExceptionHandler.LogFolder);
                        }
                    }
                }
                this.mSparedFilesDir = Path.Combine(this.objUMBL.Configuration.SparedFilesLocation, "Update Files");
                if (Directory.Exists(this.mSparedFilesDir) == false)
                {
                    Directory.CreateDirectory(this.mSparedFilesDir);
                }

                this.objExceptionHandler.LogMessage(null, "InitializeLogging", "***********************LOG START***********************", ErrorSeverity.Info);
                this.objExceptionHandler.LogMessage(null, "", Dyn_UpdateManagerUI.Welcome, ErrorSeverity.Info);
                this.mOfflineFilesDir = Helper.GetOfflineDirectoryPath();
            }
            catch
            {
                // Errors are rethrown to the constructor, which logs them and passes them on to its
                // caller.
                throw;
            }
        }
        
        /// <summary>
        /// Overwrites the request file with the activation items followed by the install items,
        /// tagged with the tool version. The caller reads the updated status from this file.
        /// </summary>
        private void PackageItemsToBeActivated()
        {
            UpdateManagerItems UpdateManagerPackageItems = new UpdateManagerItems();
            UpdateManagerPackageItems.PCMVersion = mPCMVersion;
            if ((lstItemsToBeActivated != null) && (lstItemsToBeActivated.Count > 0))
            {
                UpdateManagerPackageItems.UMItems.AddRange(lstItemsToBeActivated);
            }

            if ((lstItemsToBeInstalled != null) && (lstItemsToBeInstalled.Count > 0))
            {
                UpdateManagerPackageItems.UMItems.AddRange(lstItemsToBeInstalled);
            }
            UpdateManagerPackageItems.SerializeUmItemsInfo(UpdateManagerPackageItems, this.mInputFilePath);
        }


        /// <summary>
        /// This function is implemented to update the UM items status based on the UMProvider item download and install progress.
        /// Updates the item upto the sub item using recursion. 
        /// </summary>
        /// <param name="umItem">Item whose status need to be updated</param>
        /// <param name="allCommands">Dictionary having all download install commands</param>
        /// <param name="hasInstalledSomething">Flag to tell whether any item status is updated or not</param>
        /// <returns>true if the item and all its sub items are done</returns>
        private bool UpdateUMItem(UpdateManagerItem umItem, Dictionary<Guid, MultiFileInstallManagerCommand> allCommands, ref bool hasInstalledSomething)
        {
            // A command that is found and not Completed means the item is not done. A missing
            // command gives a default pair whose Value is null and does not block the item.
            if (umItem.DownloadID != Guid.Empty)
            {
                var command = allCommands.Where(d => d.Key == umItem.DownloadID).FirstOrDefault();
                if (command.Value != null && command.Value.InstallStatus != InstallResult.Completed)
                {
                    return false;
                }
            }

            if ((umItem.SubItems != null) && (umItem.SubItems.Count > 0))
            {
                // Sub items are processed depth first and processing stops at the first unfinished
                // one. Earlier sub items are still marked. For example, with sub items A (done), B
                // (pending) and C, only A is marked and the parent is reported as not done.
                foreach (UpdateManagerItem subItem in umItem.SubItems)
                {
                    if (UpdateUMItem(subItem, allCommands, ref hasInstalledSomething))
                    {
                        // hasInstalledSomething is set as soon as any sub item is marked, even
                        // when its parent later turns out not to be done.
                        subItem.IsDownloaded = subItem.IsInstalled = true;
                        hasInstalledSomething = true;
                        continue;
                    }
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// This function is implemented to update the UM Items list status based on the UMProvider items download and install progress.
        /// Once any item is done completed with selected action (Download/Install) status is written to serialized files in UMProviderGUI project. 
        /// 
        /// </summary>
        /// <param name="allCommands">Dictionary having all download install commands</param>
        private void UpdateListUmItems(Dictionary<Guid, MultiFileInstallManagerCommand> allCommands)
        {
            bool hasInstalledSomething = false;

            // Only install items are examined. Activation items keep their flags from the request
            // file and ActivateLatestConnpacks.
            foreach (UpdateManagerItem umItem in this.lstItemsToBeInstalled)
            {
                if (!UpdateUMItem(umItem, allCommands, ref hasInstalledSomething))
                {
                    continue;
                }
                umItem.IsDownloaded = umItem.IsInstalled = true;
                hasInstalledSomething = true;
            }
            // The request file is rewritten only when some status changed, not on every progress
            // event.
            if (hasInstalledSomething)
            {
                PackageItemsToBeActivated();
            }
        }



        /// <summary>
        /// Method for update and refreshing the progress form on each event raised from admin lib
        /// </summary>
        /// <param name="eventArg">event argument which contains file info</param>
        private void ConnectivityManagerJobProgressHandler(MultiFileInstallManagerProgressEventArg eventArg)
        {
            if (null != this.ProgressForm)
            {
                // Item status is written on each progress event before the form sees the data, so
                // the file keeps up with what the window shows.
                if (mInputFilePath != null)
                {
                    UpdateListUmItems(eventArg.AllCommands);
                }
                this.ProgressForm.ReceiveData(eventArg);
            }
        }



        /// <summary>
        /// Event handler to handle the cancel of downloading from the progress form
        /// </summary>
        /// <param name="mode">progressmode</param>
        /// <param name="commandToCancel">multifile download command</param>
        private void CancelDownLoadHandler(ProgressMode mode, MultiFileDownloadCommand commandToCancel)
        {
            this.multifileDownloadManager.CancelDownLoad(commandToCancel);
        }

        /// <summary>
        /// Event handler to handle the cancel of downloading all files from the progress form
        /// </summary>
        private void EnqueueDownloadCancelCommandsHandler(Guid commandID)
        {
            this.multifileDownloadManager.EnqueueDownloadCancelCommand(commandID);
        }

        /// <summary>
        /// handler for event fired when client machine donwload and install completed
        /// </summary>
        /// <param name="isCancelled">if the process cancelled</param>
        /// <param name="eventArg">event arg, containing completed command</param>
        private void ClientMachineDownloadInstallCompleted(bool isCancelled, MultiFileInstallManagerCompletedEventArg eventArg)
        {
            try
            {
                this.objExceptionHandler.LogMessage(null, "", "Client Download Install completed", ErrorSeverity.Info);

                // The offline message is shown only for runs that finished without a cancel; the
                // progress form is notified in either case.
                if (isCancelled != true && eventArg.IsUpdateManagerOffline)
                {
                    MessageBox.Show(string.Format(Dyn_UpdateManagerUI.FailedDuringDownloadAndInstallMessage, Dyn_UpdateManagerUI.More), Dyn_UpdateManagerUI.FailedDuringDownloadAndInstallCaption, MessageBoxButtons.OK, MessageBoxIcon.Information);
                }

                // The form may already be closed and disposed by the time the completion event
                // arrives.
                if (this.mProgressForm != null && !this.mProgressForm.IsDisposed)
                {
                    this.mProgressForm.DownloadInstallCompleted(eventArg);
                }
            }
            catch (Exception ex)
            {
                this.objExceptionHandler.LogMessage(ex, "EXCEPTION", ex.StackTrace, ErrorSeverity.High);
            }
        }

        /// <summary>
        /// To check whether UM has access to read and write in the spared and log foler
        /// </summary>
        /// <param name="configuration">IUpdateManagerConfiguration instance </param>
        /// <returns>true if UM has access to spared and log folder else false</returns>
        private bool CheckIfHasWriteAccessToAppFolders(IUpdateManagerConfiguration configuration)
        {
            // Access is probed by reading each folder's ACL. Any exception, including a missing
            // folder, counts as no access; where the platform has no ACLs (Mono) nothing is known.
            bool hasFolderAccess = true;

            try
            {
                System.IO.Directory.GetAccessControl(configuration.SparedFilesLocation);
            }
            catch (PlatformNotSupportedException) { }

            catch (Exception ex)
            {
                this.objExceptionHandler.LogMessage(ex, ex.Message, "Login Id : ", ErrorSeverity.High);
                hasFolderAccess = false;
            }

            // The log folder is checked only when the spared folder passed, so one failure is
            // logged at most.
            if (hasFolderAccess == true)
            {
                try
                {
                    System.IO.Directory.GetAccessControl(configuration.LogFilesLocation);
                }
                catch (PlatformNotSupportedException) { }

                catch (Exception ex)
                {
                    this.objExceptionHandler.LogMessage(ex, ex.Message, "Login Id : ", ErrorSeverity.High);
                    hasFolderAccess = false;
                }
            }

            return hasFolderAccess;
        }
        #endregion Private Methods

        #endregion Methods

        #region IDisposable Members
        /// <summary>
        /// Releases the resources and suppresses finalization.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion IDisposable Members

        /// <summary>
        /// dispose method managed and unmanaged resource.
        /// </summary>
        /// <param name="isDispose"></param>
        protected virtual void Dispose(bool isDispose)
        {
            if (isDispose)
            {
                if (this.onlineConnectivityPackageManager != null)
                {
                    // Removing a newly created delegate works because delegates compare equal by
                    // target and method.
                    this.onlineConnectivityPackageManager.NoInstallersToInstall -= new Action<string, bool>(OnNoInstallersToInstall);
                    this.onlineConnectivityPackageManager.OnlineConnectivityPackageManagerDownloadInstallCompletedEvent
                    -= new OnlineConnectivityPackageManager.OnlineConnectivityPackageManagerDownloadInstallCompeltedEventHandler(ClientMachineDownloadInstallCompleted);
                    this.onlineConnectivityPackageManager.OnlineConnectivityPackageManagerJobProgressEvent
                        -= new OnlineConnectivityPackageManager.OnlineConnectivityPackageManagerJobProgressEventHandler(ConnectivityManagerJobProgressHandler);

                    // The form's handlers are removed only inside this branch, so they stay
                    // attached when the package manager was never created.
                    if (this.mProgressForm != null)
                    {
                        this.mProgressForm.DownloadCancelEvent -= new DownloadAndInstallProgressWindow.DownloadCancelEventHandler(CancelDownLoadHandler);
                        this.mProgressForm.EnqueueDownloadCancelCommandEvent -= new DownloadAndInstallProgressWindow.EnqueueDownloadCancelCommandsEventHandler(EnqueueDownloadCancelCommandsHandler);
                        this.mProgressForm.ProgressClosing -= new Action<bool, bool>(mProgressForm_FormClosing);
                    }
                }
            }
        }

        ///<summary>
        ///Destructor
        ///</summary>
        ~InstallConnpacksFromPCM()
        {
            // The finalizer path does nothing, since every cleanup step above needs isDispose to
            // be true.
            Dispose(false);
        }

        /// <summary>
        /// Event handler to handle the NoInstallersToInstall event, if there is no data to install.
        /// </summary>
        /// <param name="message">the message the manager sends</param>
        /// <param name="isUninstall">the manager's flag: set for an empty uninstall, clear for an empty install</param>
        private void OnNoInstallersToInstall(string message, bool isUninstall)
        {
            this.objExceptionHandler.LogMessage(null, "", "No connpacks to install", ErrorSeverity.Info);
            // This handler switches the window into its non-failed finishing state and sets the
            // message as the final caption, with Close enabled so the message can be
            // dismissed. If the form does not exist yet, CreateProgressForm applies these values
            // later.
            this.strUpdateManagerCaptionForSuccess = Dyn_UpdateManagerUI.completedWithErrors;
            this.strUpdateManagerCaptionForFailed = message;
            this.mIsFailed = false;
            if (this.mProgressForm != null)
            {
                this.mProgressForm.SetFormControls(message, true, this.mIsFailed);
            }
            // This exit code is set before any close; mProgressForm_FormClosing overwrites it
            // later from whether every command completed.
            this.mExitCode = 0;
        }

    }
}
