using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using DRAVEVIO.PCM.UpdateManager.ExceptionHandler;
using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL;
using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL.Configurations;
using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL.Utility;
using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerInterfaces;
using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerUI.Controls.WPF;
using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerUI.UIBuilders;
using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerUI.UserControls;

namespace DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerUI
{
    /// <summary>
    /// The main window of the interactive update manager. It holds the settings and the business
    /// objects, checks the update source when it opens and shows one screen at a time in
    /// MainContent, each built by the UIBuilderFactory.
    /// </summary>
    public partial class UpdateManager : PcmWindow
    {
        #region Member Variables

        /// <summary>
        /// The help keyword of the troubleshooting box shown when the update server is not reached.
        /// </summary>
        private const string UpdateServerHelpKeyword = "Update Server";

        private Mutex mSingleInstanceMutex;
        private UpdateManagerBL mUpdateManagerBL;
        private MultiFileDownloadManager mDownloadManager;
        private InstallManager mInstallManager;
        private MultiFileInstallManager mMultiFileInstallManager;
        private RecommendedUpdatesManager mRecommendedUpdatesManager;
        private UIBuilderOptions mCurrentScreen = UIBuilderOptions.Home;

        /// <summary>
        /// The progress window of the running job; made on the job's first report, let go at its
        /// end (it stays open for the user), so that the next job gets a new one.
        /// </summary>
        private DownloadAndInstallProgressWindow mProgressWindow;

        /// <summary>
        /// SoftwareUpdatesBuilder can pass an option change on only once it has built its screen.
        /// </summary>
        private bool mIsSoftwareUpdatesBuilt;
        private readonly ExceptionHandler.ExceptionHandler mExceptionHandler = new ExceptionHandler.ExceptionHandler();

        #endregion

        #region Constructor

        /// <summary>
        /// Creates the window and the business objects; a second update manager only sets
        /// IsSecondTimeOpening and builds nothing.
        /// </summary>
        /// <param name="isRunAsAdmin">True when the process runs elevated.</param>
        public UpdateManager(bool isRunAsAdmin)
        {
            this.mSingleInstanceMutex = new Mutex(true, InstallConnpacksFromPCM.UpdateManagerMutexName, out bool isFirstInstance);
            this.IsSecondTimeOpening = !isFirstInstance;
            if (this.IsSecondTimeOpening)
            {
                return;
            }

            this.IsInAdminMode = isRunAsAdmin;
            this.InitializeComponent();

            this.mUpdateManagerBL = new UpdateManagerBL();
            this.mExceptionHandler.LogFolder = this.UpdateManagerConfiguration.LogFilesLocation;
            this.UMSettings = this.UpdateManagerConfiguration.AdvancedMode ? UpdateManagerViewSettings.AdvanceSettingView : UpdateManagerViewSettings.BasicSettingView;
            this.SetUninstallTabVisibility(this.UMSettings == UpdateManagerViewSettings.AdvanceSettingView);

            this.mDownloadManager = MultiFileDownloadManager.GetInstance(this.UpdateManagerConfiguration);
            this.mInstallManager = InstallManager.GetInstance();
            this.mMultiFileInstallManager = new MultiFileInstallManager(this.mInstallManager, this.mDownloadManager, this.UpdateManagerConfiguration);
            this.OnlineConnPackManager = new OnlineConnectivityPackageManager(this.mMultiFileInstallManager, this.UpdateManagerConfiguration);
            this.mRecommendedUpdatesManager = new RecommendedUpdatesManager(this.mMultiFileInstallManager, this.OnlineConnPackManager, this.UpdateManagerConfiguration);
            this.ImportAndInstallManager = new ExportOrImportUtility(this.UpdateManagerConfiguration, this.mRecommendedUpdatesManager);
            this.XMlFileManager = new UpdateXMLFileManager(this.UpdateManagerConfiguration, this.mDownloadManager);
            this.ConnPackManager = new ConnectivityPackageManager();

            this.XMlFileManager.UpdateXMlFileUpdateManagerStatusEvent += this.UpdateFilesChecked;
            this.XMlFileManager.UpdateXMlFileFreezeMainUIEvent += this.FreezeMainUI;
            this.XMlFileManager.UpdateXMlFileStatusReportEvent += this.ShowStatus;
            this.OnlineConnPackManager.OnlineConnectivityPackageManagerFreezeMainUIEvent += this.FreezeMainUI;
            this.OnlineConnPackManager.OnlineConnectivityPackageManagerProgressEvent += this.ShowStatus;
            this.OnlineConnPackManager.OnlineConnectivityPackageManagerDownloadInstallCompletedEvent += this.DownloadInstallCompleted;
            this.OnlineConnPackManager.OnlineConnectivityPackageManagerJobProgressEvent += e => this.ShowProgress(window => window.ReceiveData(e));
            this.OnlineConnPackManager.NoInstallersToInstall += (message, isUninstall) => this.ShowStatus(message);
            this.mRecommendedUpdatesManager.RecommendedUpdatesManagerFreezeMainUIEvent += this.FreezeMainUI;
            this.mRecommendedUpdatesManager.RecommendedUpdatesManagerProgressEvent += this.ShowStatus;
            this.mRecommendedUpdatesManager.RecommendedUpdatesManagerDownloadInstallCompletedEvent += this.DownloadInstallCompleted;
            this.mRecommendedUpdatesManager.RecommendedUpdatesManagerJobProgressEvent += e => this.ShowProgress(window => window.ReceiveData(e));
            this.ImportAndInstallManager.ExportOrImportStartedEvent += (files, installables, location) => this.ShowProgress(window => window.ResetControlsForExportProgress(files, installables, location));
            this.ImportAndInstallManager.ExportOrImportProgressEvent += e => this.ShowProgress(window => window.ReceiveExportProgress(e));
            this.ImportAndInstallManager.ExportOrImportCompletedEvent += this.ExportOrImportCompleted;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// True when another update manager holds the mutex; the window is then not to be shown.
        /// </summary>
        public bool IsSecondTimeOpening { get; private set; }

        public bool IsInAdminMode { get; private set; }

        /// <summary>
        /// The user's settings, as UpdateManagerBL loads and saves them.
        /// </summary>
        public IUpdateManagerConfiguration UpdateManagerConfiguration
        {
            get { return this.mUpdateManagerBL.Configuration; }
        }

        public ConnectivityPackageManager ConnPackManager { get; private set; }

        /// <summary>
        /// Exports and imports packages; an import installs through the recommended updates
        /// manager.
        /// </summary>
        public ExportOrImportUtility ImportAndInstallManager { get; private set; }

        public UpdateXMLFileManager XMlFileManager { get; private set; }

        /// <summary>
        /// Downloads, installs and uninstalls connectivity packages through the window's install
        /// manager.
        /// </summary>
        internal OnlineConnectivityPackageManager OnlineConnPackManager { get; private set; }

        /// <summary>
        /// Downloads and installs the software updates chosen on the software updates screen.
        /// </summary>
        internal RecommendedUpdatesManager RecommendedUpdatesManager
        {
            get { return this.mRecommendedUpdatesManager; }
        }

        public bool IsBitsAccessible
        {
            get { return this.mDownloadManager.IsBitsAccessible; }
        }

        public bool IsDocumentationSelected
        {
            get { return this.UpdateManagerConfiguration.InstallDocumentation; }
        }

        public UpdateManagerViewSettings UMSettings { get; private set; }

        /// <summary>
        /// True while a check for updates or an installation runs; the screens are locked then.
        /// </summary>
        public bool FreezeUI { get; private set; }

        public bool IsCheckingForUpdates { get; private set; }

        public RefreshStatus OnlineStatus { get; private set; }

        public RefreshStatus OfflineStatus { get; private set; }

        #endregion

        #region Methods

        /// <summary>
        /// Shows the uninstall screen's button in the advanced view only.
        /// </summary>
        public void SetUninstallTabVisibility(bool isVisible)
        {
            this.btnUninstall.Visibility = isVisible ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Loads the update files of the configured source: the offline folder or the update
        /// server. The result comes back through UpdateFilesChecked.
        /// </summary>
        private void CheckForUpdates()
        {
            this.IsCheckingForUpdates = true;
            this.SetFreeze(true);
            if (this.UpdateManagerConfiguration.IsOfflineInstalltionMode)
            {
                this.XMlFileManager.CheckOfflineUpdates(false);
            }
            else
            {
                this.XMlFileManager.AsynchCheckServerForUpdates();
            }
        }

        /// <summary>
        /// Builds the screen through its builder and shows it in MainContent.
        /// </summary>
        private void ShowScreen(UIBuilderOptions screen)
        {
            try
            {
                UIBuilder builder = UIBuilderFactory.GetBuilderFactoryInstance().GetUIBuilder(screen);
                UserControl control;
                switch (screen)
                {
                    case UIBuilderOptions.Home:
                        UCHomeScreen homeScreen = (UCHomeScreen)builder.BuildUserControl(this.XMlFileManager.NewsUpdateConfig, this);
                        homeScreen.RefreshNetwork += this.CheckForUpdates;
                        control = homeScreen;
                        break;
                    case UIBuilderOptions.SoftwareUpdates:
                    case UIBuilderOptions.ExportConnectivityPackage:
                        // The same order as the import, download and export calls take them.
                        control = builder.BuildUserControl(new List<UpdateManagerConfiguration> { this.XMlFileManager.PCMProduct, this.XMlFileManager.SABProductConfiguration, this.XMlFileManager.PCMConnPackDependecyMatrix, this.XMlFileManager.GeneralProductUpdates, this.XMlFileManager.UpdateManagerUpdates }, this);
                        this.mIsSoftwareUpdatesBuilt |= screen == UIBuilderOptions.SoftwareUpdates;
                        break;
                    case UIBuilderOptions.ConnPackManager:
                        control = builder.BuildUserControl(this.ConnPackManager.PCMConnPackConfiguration, this);
                        break;
                    case UIBuilderOptions.UpdateManagerSettings:
                        UCUpdateManagerSettings settingsScreen = (UCUpdateManagerSettings)builder.BuildUserControl(new UpdateManagerSettingConfiguration(this.UpdateManagerConfiguration), this);
                        settingsScreen.SettingsViewModel.OnUpdateManagerSettingsChanged += this.UpdateManagerSettingsChanged;
                        control = settingsScreen;
                        break;
                    default:
                        control = builder.BuildUserControl(this.XMlFileManager.PCMConnPackDependecyMatrix, this);
                        break;
                }

                this.mCurrentScreen = screen;
                this.MainContent.Child = control;
                this.btnApply.Visibility = (screen == UIBuilderOptions.ConnPackManager || screen == UIBuilderOptions.UpdateManagerSettings) ? Visibility.Visible : Visibility.Collapsed;
            }
            catch (Exception ex)
            {
                this.mExceptionHandler.LogMessage(ex, "UpdateManager.ShowScreen", "Building the screen " + screen + " failed.", ErrorSeverity.High);
                this.ShowStatus(Dyn_UpdateManagerUI.mPopulatingConfigItemsFailed);
            }
        }

        /// <summary>
        /// Reads what this machine holds: the installed items of the update files, for the
        /// screens, and the connectivity packages installed and active, for the connpack manager.
        /// </summary>
        private void ReadCurrentInstallation()
        {
            new ReadCurrentMachineConfiguration().ReadCurrentMachineSetting(this.XMlFileManager.PCMProduct, this.XMlFileManager.SABProductConfiguration, this.XMlFileManager.GeneralProductUpdates, this.XMlFileManager.UpdateManagerUpdates, this.XMlFileManager.PCMConnPackDependecyMatrix, this.UpdateManagerConfiguration);
            this.ConnPackManager.ConnpackVerIEDTypeMapping = this.XMlFileManager.ConnpackVerIEDTypeMapping;
            this.ConnPackManager.ReadCurrentInstallation(this.XMlFileManager.ConnPackGroupVersionMap, this.XMlFileManager.PCMConnPackDependecyMatrix, Dyn_UpdateManagerUI.LblNone);
        }

        /// <summary>
        /// Passes a report of the running job to its progress window, made and shown on the first
        /// one; the window's download cancels go to the download manager, as in the silent
        /// install. The window may close during the job (cancelling every download closes it),
        /// but shows no Cancel button: closing it does not stop the job. A window the user has
        /// closed gets no more reports of its job.
        /// </summary>
        private void ShowProgress(Action<DownloadAndInstallProgressWindow> report)
        {
            this.Dispatcher.BeginInvoke((Action)(() =>
            {
                if (this.mProgressWindow == null)
                {
                    this.mProgressWindow = new DownloadAndInstallProgressWindow(this.UpdateManagerConfiguration) { IsCancelButtonEnabled = true };
                    this.mProgressWindow.DownloadCancelEvent += (mode, command) => this.mDownloadManager.CancelDownLoad(command);
                    this.mProgressWindow.EnqueueDownloadCancelCommandEvent += this.mDownloadManager.EnqueueDownloadCancelCommand;
                    this.mProgressWindow.Show();
                }

                if (!this.mProgressWindow.IsDisposed)
                {
                    report(this.mProgressWindow);
                }
            }));
        }

        /// <summary>
        /// Passes the end of the job to its progress window, if one is open, and lets the window go.
        /// </summary>
        private void EndProgress(Action<DownloadAndInstallProgressWindow> complete)
        {
            if (this.mProgressWindow != null && !this.mProgressWindow.IsDisposed)
            {
                complete(this.mProgressWindow);
            }

            this.mProgressWindow = null;
        }

        private void SetFreeze(bool freeze)
        {
            this.FreezeUI = freeze;
            this.NavigationPanel.IsEnabled = !freeze;
            this.MainContent.IsEnabled = !freeze;
            this.btnApply.IsEnabled = !freeze;
        }

        #endregion

        #region Event Handlers

        private void WindowLoaded(object sender, RoutedEventArgs e)
        {
            this.ShowScreen(UIBuilderOptions.Home);
            this.CheckForUpdates();
        }

        private void ScreenButtonClick(object sender, RoutedEventArgs e)
        {
            this.ShowScreen((UIBuilderOptions)Enum.Parse(typeof(UIBuilderOptions), (string)((Button)sender).Tag));
        }

        /// <summary>
        /// Saves the screen shown: the settings, or the active connectivity packages chosen.
        /// </summary>
        private void ApplyClick(object sender, RoutedEventArgs e)
        {
            if (this.MainContent.Child is UCUpdateManagerSettings settingsScreen)
            {
                settingsScreen.ValidateAndSaveConfiguration();
            }
            else if (this.MainContent.Child is UCConnPackManagerMain connPackManagerScreen && connPackManagerScreen.UpdateConnPackList())
            {
                this.ReadCurrentInstallation();
                this.ShowScreen(UIBuilderOptions.ConnPackManager);
            }
        }

        /// <summary>
        /// Raised on a worker thread once the update files are loaded, or could not be.
        /// </summary>
        private void UpdateFilesChecked(UpdateXMLFileManagerStatusEventArgs status)
        {
            this.Dispatcher.BeginInvoke((Action)(() =>
            {
                if (status.IsOnline)
                {
                    this.OnlineStatus = status.OnlineStatus == UpdateManagerOnlineStatus.Online ? RefreshStatus.Success : RefreshStatus.Failure;
                }
                else
                {
                    this.OnlineStatus = RefreshStatus.FailureInvalidSource;
                    this.OfflineStatus = status.OfflineStatus == UpdateManagerOfflineStatus.OfflineFileSourceInvalid ? RefreshStatus.FailureInvalidSource : RefreshStatus.Success;
                }

                this.IsCheckingForUpdates = false;
                this.SetFreeze(false);
                this.ReadCurrentInstallation();
                this.ShowScreen(this.mCurrentScreen);
                if (this.OnlineStatus == RefreshStatus.Failure)
                {
                    new TroubleShootMessageBox(this, Dyn_UpdateManagerUI.MsgUnableToConnectToServer, UpdateServerHelpKeyword).ShowDialog();
                }
            }));
        }

        private void FreezeMainUI(bool freeze)
        {
            this.Dispatcher.BeginInvoke((Action)(() => this.SetFreeze(freeze)));
        }

        private void ShowStatus(string message)
        {
            this.Dispatcher.BeginInvoke((Action)(() => this.tbStatus.Text = message));
        }

        /// <summary>
        /// After a download, installation or uninstallation the progress window shows each item's
        /// result, the failed items are reported, and the screen is built again from the
        /// machine's new state; after an installation that downloaded updates of the update
        /// manager itself, its update engine is started with them and the window closes.
        /// </summary>
        private void DownloadInstallCompleted(bool success, MultiFileInstallManagerCompletedEventArg e)
        {
            this.Dispatcher.BeginInvoke((Action)(() =>
            {
                this.EndProgress(window => window.DownloadInstallCompleted(e));
                if (!success && e != null)
                {
                    InstallationReport report = new InstallationReport(this);
                    report.SaveSelectedUpdatesData(e);
                    report.ShowDialog();
                }

                // Updates of the update manager itself are installed by its update engine once
                // this window has closed and its files can be replaced.
                if (this.mRecommendedUpdatesManager.StartUpdateManagerUpdateEngine(e) != null)
                {
                    this.Close();
                    return;
                }

                this.ReadCurrentInstallation();
                this.ShowScreen(this.mCurrentScreen);
            }));
        }

        /// <summary>
        /// Tells how an export or an import (before its installation) ended, in the status and
        /// in the progress window.
        /// </summary>
        private void ExportOrImportCompleted(ExportOrImportEventArgs result)
        {
            this.Dispatcher.BeginInvoke((Action)(() => this.EndProgress(window => window.ExportCompleted(result))));
            bool isExport = result.ProgressType == ProgressMode.Export;
            if (result.IsExportOrImportSuccessful && result.FailedItems.Count == 0)
            {
                this.ShowStatus(isExport ? Dyn_UpdateManagerUI.EXPORTSUCCESSFUL : Dyn_UpdateManagerUI.IMPORTSUCCESSFUL);
            }
            else
            {
                this.ShowStatus(isExport ? Dyn_UpdateManagerUI.EXPORTFAILED : Dyn_UpdateManagerUI.IMPORTFAILED);
            }
        }

        /// <summary>
        /// A saved settings change: the view mode, the screens that show add-ons, and the update
        /// source follow it.
        /// </summary>
        private void UpdateManagerSettingsChanged(UpdateManagerSettingsChangedEventArg settingsEArgs)
        {
            this.UMSettings = settingsEArgs.ViewSettings;
            this.SetUninstallTabVisibility(this.UMSettings == UpdateManagerViewSettings.AdvanceSettingView);
            if (settingsEArgs.IsAnyAddOnSelectionChanged && this.mIsSoftwareUpdatesBuilt)
            {
                UIBuilderFactory.GetBuilderFactoryInstance().GetUIBuilder(UIBuilderOptions.SoftwareUpdates).UpdateMangerOptionsChanged();
            }

            if (settingsEArgs.ServerAddressChanged)
            {
                this.CheckForUpdates();
            }
        }

        /// <summary>
        /// Closing while an installation runs asks first; the running job is then stopped.
        /// </summary>
        private void WindowClosing(object sender, CancelEventArgs e)
        {
            if (this.FreezeUI && MessageBox.Show(Dyn_UpdateManagerUI.MsgCancelUpdatesMessage, Dyn_UpdateManagerUI.tWarning, MessageBoxButton.YesNo, MessageBoxImage.Warning) != MessageBoxResult.Yes)
            {
                e.Cancel = true;
                return;
            }

            if (this.FreezeUI)
            {
                this.mMultiFileInstallManager.AbortDownloadInstall();
            }

            this.mMultiFileInstallManager.Dispose();
            this.mInstallManager.Dispose();
            this.XMlFileManager.Dispose();
            this.mDownloadManager.Dispose();
            this.mUpdateManagerBL.Dispose();
            this.mSingleInstanceMutex.ReleaseMutex();
            this.mSingleInstanceMutex.Dispose();
        }

        #endregion
    }
}
