using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using DRAVEVIO.PCM.UpdateManager.ExceptionHandler;
using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL;
using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL.Configurations;
using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL.Utility;
using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerInterfaces;

namespace DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerUI.UserControls
{
    /// <summary>
    /// ViewModel for the Update Manager Settings. Implements <see cref="INotifyPropertyChanged"/> and <see cref="IDataErrorInfo"/>
    /// </summary>
    public class UpdateManagerSettingsVM : INotifyPropertyChanged, IDataErrorInfo
    {
        #region Events

        /// <summary>
        /// PropertyChanged Event
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Event to handle when update manager settings is changed
        /// </summary>
        public event UCUpdateManagerSettings.UpdateManagerSettingsManager OnUpdateManagerSettingsChanged;
#endregion

#region Private Members

        /// <summary>
        /// The lowest valid proxy port
        /// </summary>
        private const int ProxyPortMin = 1;

        /// <summary>
        /// The highest valid proxy port
        /// </summary>
        private const int ProxyPortMax = 65535;

        /// <summary>
        /// The default proxy port
        /// </summary>
        private const int ProxyPortDefault = 80;

        private bool l_BasicMode;
        private bool l_AdvanceMode;
        private bool l_UpdateServer;
        private bool l_OtherSource;
        private bool l_NoProxy;
        private bool l_SetManually;
        private bool l_DetectAutomatically;
        private string l_DownloadsPath;
        private bool l_DeleteDFAfterInstallation;
        private string l_LogFileLocation;
        private bool l_MainTemplate;
        private string l_ServerAddress;
        private string l_ProxyAddress;
        private string l_ProxyPort;
        private string OfflinePath;

        /// <summary>
        /// The selected language add ons. To avoid binding problem with static list
        /// </summary>
        private ObservableCollection<CheckedListVM> l_LanguageAddOns = new ObservableCollection<CheckedListVM>();

        /// <summary>
        /// The selected pr configurations. To avoid binding problem with static list
        /// </summary>
        private ObservableCollection<CheckedListVM> PreConfigurations = new ObservableCollection<CheckedListVM>();

        /// <summary>
        /// The selected documentations. To avoid binding problem with static list
        /// </summary>
        private ObservableCollection<CheckedListVM> l_IEDDocumentation = new ObservableCollection<CheckedListVM>();

        /// <summary>
        /// The Exception handler methods
        /// </summary>
        private readonly ExceptionHandler.ExceptionHandler l_ExceptionHandler = new ExceptionHandler.ExceptionHandler();

        /// <summary>
        /// The view
        /// </summary>
        private readonly UCUpdateManagerSettings l_View;

        /// <summary>
        /// The update manager conifg serializer
        /// </summary>
        private readonly UpdateManagerXMLSerializer l_UpdateManagerXMLSerializer;

        /// <summary>
        /// Update manager updatefile configuration
        /// </summary>
        private UpdateManagerUpdateFilesConfiguration_v2 l_updateManagerUpdateFilesConfig;

        /// <summary>
        /// The inner update Manager configuration.
        /// </summary>
        private IUpdateManagerConfiguration l_UpdaterSettings;

        /// <summary>
        /// The is config changed
        /// </summary>
        private bool l_IsConfigChanged;

        /// <summary>
        /// Whether the user was already informed about the changed download folder
        /// </summary>
        private bool l_IsDownloadPathChangeNotified;

        /// <summary>
        /// The is add-on selection changed
        /// </summary>
        private bool l_IsAddOnSelectionChanged;
        #endregion

        #region  Constructor and Public Methods
        /// <summary>
        /// Initializes a new instance of the <see cref="UpdateManagerSettingsVM"/> class.
        /// </summary>
        /// <param name="updateManagerUpdateFilesConfiguration_V2">The update manager updatefiles configuration v2.</param>
        /// <param name="settings">The settings.</param>
        public UpdateManagerSettingsVM(UpdateManagerUpdateFilesConfiguration_v2 updateManagerUpdateFilesConfiguration_V2, UCUpdateManagerSettings settings)
        {
            l_updateManagerUpdateFilesConfig = updateManagerUpdateFilesConfiguration_V2;
            l_View = settings;
            l_UpdaterSettings = settings.UpdaterConfiguration;
            l_UpdateManagerXMLSerializer = new UpdateManagerXMLSerializer();
            LoadFromConfiguration();
        }

        /// <summary>
        /// Re Initializes configurations.
        /// </summary>
        /// <param name="updateFileConfiguration">The update file configuration.</param>
        /// <param name="updaterSettings">The updater settings.</param>
        public void ReInitialize(UpdateManagerUpdateFilesConfiguration_v2 updateFileConfiguration, IUpdateManagerConfiguration updaterSettings)
        {
            l_updateManagerUpdateFilesConfig = updateFileConfiguration;
            l_UpdaterSettings = updaterSettings;
            LoadFromConfiguration();
        }

        /// <summary>
        /// Gets or sets the basic mode.
        /// </summary>
        /// <value>
        /// The basic mode.
        /// </value>
        public bool BasicMode
        {
            get { return l_BasicMode; }
            set
            {
                if (l_BasicMode != value)
                {
                    IsConfigChanged = true;
                    l_BasicMode = value;
                    NotifyPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets the advance mode.
        /// </summary>
        /// <value>
        /// The advance mode.
        /// </value>
        public bool AdvanceMode
        {
            get { return l_AdvanceMode; }
            set
            {
                if (l_AdvanceMode != value)
                {
                    l_AdvanceMode = value;
                    NotifyPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets the downloads path.
        /// </summary>
        /// <value>
        /// The downloads path.
        /// </value>
        public string DownloadsPath
        {
            get { return l_DownloadsPath; }
            set
            {
                if (l_DownloadsPath != value)
                {
                    IsConfigChanged = true;
                    l_DownloadsPath = value;
                    NotifyPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [delete download file after installation].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [delete download file after installation]; otherwise, <c>false</c>.
        /// </value>
        public bool DeleteDownloadFileAfterInstallation
        {
            get { return l_DeleteDFAfterInstallation; }
            set
            {
                if (l_DeleteDFAfterInstallation != value)
                {
                    IsConfigChanged = true;
                    l_DeleteDFAfterInstallation = value;
                    NotifyPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets the log file location.
        /// </summary>
        /// <value>
        /// The log file location.
        /// </value>
        public string LogFileLocation
        {
            get { return l_LogFileLocation; }
            set
            {
                if (l_LogFileLocation != value)
                {
                    IsConfigChanged = true;
                    l_LogFileLocation = value;
                    NotifyPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets the language add ons.
        /// </summary>
        /// <value>
        /// The language add ons.
        /// </value>
        public ObservableCollection<CheckedListVM> LanguageAddOns
        {
            get { return l_LanguageAddOns; }
            private set
            {
                if (l_LanguageAddOns != value)
                {
                    l_LanguageAddOns = value;
                    NotifyPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets the pr configurations.
        /// </summary>
        /// <value>
        /// The pr configurations.
        /// </value>
        public ObservableCollection<CheckedListVM> PreConfiguration
        {
            get { return PreConfigurations; }
            private set
            {
                if (PreConfigurations != value)
                {
                    PreConfigurations = value;
                    NotifyPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets the i ed documentation.
        /// </summary>
        /// <value>
        /// The i ed documentation.
        /// </value>
        public ObservableCollection<CheckedListVM> IEDDocumentation
        {
            get { return l_IEDDocumentation; }
            private set
            {
                if (l_IEDDocumentation != value)
                {
                    l_IEDDocumentation = value;
                    NotifyPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [main template].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [main template]; otherwise, <c>false</c>.
        /// </value>
        public bool MainTemplate
        {
            get { return l_MainTemplate; }
            set
            {
                if (l_MainTemplate != value)
                {
                    IsConfigChanged = true;
                    l_MainTemplate = value;
                    NotifyPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [update server].
        /// </summary>
        /// <value>
        /// <c>true</c> if [update server]; otherwise, <c>false</c>.
        /// </value>
        public bool UpdateServer
        {
            get { return l_UpdateServer; }
            // Selecting the update server always passes CanChangeUpdateServer; deselecting it is
            // refused unless the server address or the offline path is valid.
            set
            {
                if (l_UpdateServer != value)
                {
                    if (CanChangeUpdateServer(value))
                    {
                        l_UpdateServer = value;
                        IsConfigChanged = true;
                    }
                    else
                    {
                        l_OtherSource = !l_UpdateServer;
                        NotifyPropertyChanged("OtherSource");
                    }

                    NotifyPropertyChanged("OtherSource");
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [other source].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [other source]; otherwise, <c>false</c>.
        /// </value>
        public bool OtherSource
        {
            get { return l_OtherSource; }
            // Selecting the other source needs a valid server address and a valid proxy port;
            // deselecting it also needs the offline path to pass its check.
            set
            {
                if (l_OtherSource != value)
                {
                    if (CanChangeOtherSource(value))
                    {
                        IsConfigChanged = true;
                        l_OtherSource = value;
                    }
                    else
                    {
                        l_UpdateServer = !l_OtherSource;
                        NotifyPropertyChanged("UpdateServer");
                    }

                    NotifyPropertyChanged("UpdateServer");
                    NotifyPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets the server address.
        /// </summary>
        /// <value>
        /// The server address.
        /// </value>
        public string ServerAddress
        {
            get { return l_ServerAddress; }
            set
            {
                if (l_ServerAddress != value)
                {
                    IsConfigChanged = true;
                    l_ServerAddress = value;
                    NotifyPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [no proxy].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [no proxy]; otherwise, <c>false</c>.
        /// </value>
        public bool NoProxy
        {
            get { return l_NoProxy; }
            set
            {
                // While the proxy port text is invalid this choice is ignored, so the user must
                // correct the port first.
                if (l_NoProxy != value && ValidatePort())
                {
                    IsConfigChanged = true;
                    l_NoProxy = value;
                    NotifyPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [detect automatically].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [detect automatically]; otherwise, <c>false</c>.
        /// </value>
        public bool DetectAutomatically
        {
            get { return l_DetectAutomatically; }
            set
            {
                // Same rule as NoProxy: ignored while the proxy port text is invalid.
                if (l_DetectAutomatically != value && ValidatePort())
                {
                    IsConfigChanged = true;
                    l_DetectAutomatically = value;
                    NotifyPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [set manually].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [set manually]; otherwise, <c>false</c>.
        /// </value>
        public bool SetManually
        {
            get { return l_SetManually; }
            set
            {
                if (l_SetManually != value)
                {
                    IsConfigChanged = true;
                    l_SetManually = value;
                    NotifyPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets the proxy address.
        /// </summary>
        /// <value>
        /// The proxy address.
        /// </value>
        public string ProxyAddress
        {
            get { return l_ProxyAddress; }
            set
            {
                if (l_ProxyAddress != value)
                {
                    IsConfigChanged = true;
                    l_ProxyAddress = value;
                    NotifyPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets the proxy port.
        /// </summary>
        /// <value>
        /// The proxy port.
        /// </value>
        public string ProxyPort
        {
            get { return l_ProxyPort; }
            set
            {
                if (l_ProxyPort != value)
                {
                    IsConfigChanged = true;
                    l_ProxyPort = value;
                    NotifyPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets the offline path address.
        /// </summary>
        /// <value>
        /// The offline path address.
        /// </value>
        public string OfflinePathAddress
        {
            get { return OfflinePath; }
            set
            {
                if (OfflinePath != value)
                {
                    IsConfigChanged = true;
                    OfflinePath = value;
                    NotifyPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is configuration changed.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is configuration changed; otherwise, <c>false</c>.
        /// </value>
        public bool IsConfigChanged
        {
            get { return l_IsConfigChanged; }
            // Raises PropertyChanged on every assignment, even when the value is unchanged.
            private set
            {
                l_IsConfigChanged = value;
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Gets the error.
        /// </summary>
        /// <value>
        /// The error.
        /// </value>
        public string Error
        {
            // No object-level error; the form gets its errors per property from the indexer.
            get { return null; }
        }

        /// <summary>
        /// Gets the <see cref="System.String"/> with the specified column name.
        /// </summary>
        /// <value>
        /// The <see cref="System.String"/>.
        /// </value>
        /// <param name="columnName">Name of the column.</param>
        /// <returns></returns>
        public string this[string columnName]
        {
            get
            {
                var result = string.Empty;

                switch (columnName)
                {
                    // Validating the download path may ask the user to create the folder, create
                    // it, and show the changed-folder message, so this lookup has side effects.
                    case "DownloadsPath":
                        ValidateDownloadPathAddress(ref result);
                        return result;

                    // May also ask to create the log folder and create it.
                    case "LogFileLocation":
                        return ValidateLogFileAddress() ? null : Dyn_UpdateManagerUI.ErrSettingsChooseDiffDirectory;

                    case "ServerAddress":
                        return ValidateUpdateServerAddress() ? null : Dyn_UpdateManagerUI.ErrSettingsInvalidServerAddress;

                    // An empty offline path yields a message here even though the check itself
                    // returns true.
                    case "OfflinePathAddress":
                        GetOfflineServerPathValidationMessage(true, ref result);
                        return result;

                    case "ProxyAddress":
                        // The port error is reported on the address field; the message is filled
                        // with the range, for example 1 and 65535.
                        return ValidatePort() ? null : string.Format(Dyn_UpdateManagerUI.ErrSettingsInvalidProxyPortAddress, ProxyPortMin, ProxyPortMax);
                    default:
                        return null;
                }
            }
        }

#endregion
#region Private Methods

        /// <summary>
        /// Set Inner configuration settings to its corresponding member
        /// </summary>
        private void LoadFromConfiguration()
        {
            BasicMode = !l_UpdaterSettings.AdvancedMode;
            AdvanceMode = l_UpdaterSettings.AdvancedMode;
            DownloadsPath = l_UpdaterSettings.SparedFilesLocation;
            LogFileLocation = l_UpdaterSettings.LogFilesLocation;
            // UpdateServer is assigned before ServerAddress, so CanChangeUpdateServer sees the
            // previous address; selecting the update server is always allowed, so loading it never
            // fails.
            UpdateServer = !l_UpdaterSettings.IsOfflineInstalltionMode;
            ServerAddress = l_UpdaterSettings.ServerAddress;
            // CanChangeOtherSource checks the server address and the proxy port as they stand at
            // this point, so ServerAddress must already be assigned; the port is only assigned
            // later by SetProxySettings.
            OtherSource = l_UpdaterSettings.IsOfflineInstalltionMode;
            OfflinePathAddress = l_UpdaterSettings.OfflineServerPath;
            MainTemplate = l_UpdaterSettings.ACTTemplateDownload;
            DeleteDownloadFileAfterInstallation = l_UpdaterSettings.DeleteInstalledPackages;
            SetProxySettings(l_UpdaterSettings);

            // Without an update files configuration the three add-on lists keep their previous
            // items.
            if (l_updateManagerUpdateFilesConfig != null)
            {
                CreateSelectedListLanguageAddons(l_updateManagerUpdateFilesConfig.SupportedLanguages, l_UpdaterSettings.SelectedLanguages);
                CreateSelectedListPreConfigurations(l_updateManagerUpdateFilesConfig.SupportedPreConfigurations, l_UpdaterSettings.SelectedPreConfigurations);
                CreateSelectedListDocumentation(l_updateManagerUpdateFilesConfig.SupportedDocumentationLanguages, l_UpdaterSettings.SelectedDocumentationLanguages);
            }

            // Reset last, after every assignment above has set the flag.
            IsConfigChanged = false;
        }

        /// <summary>
        /// Sets the proxy settings.
        /// </summary>
        /// <param name="updateManagerActualConfiguration">The update manager actual configuration.</param>
        private void SetProxySettings(IUpdateManagerConfiguration updateManagerActualConfiguration)
        {
            ProxySettings proxySetting = updateManagerActualConfiguration.CurrentProxySetting;

            // Any value other than automatic detection or manual setting is shown as no proxy.
            switch (proxySetting)
            {
                case ProxySettings.DetectOurProxy:
                    DetectAutomatically = true;
                    break;

                case ProxySettings.UseManual:
                    SetManually = true;
                    break;

                default:
                    NoProxy = true;
                    break;
            }

            if (updateManagerActualConfiguration.ProxyAddress != null)
            {
                // Splits at the last colon, so "proxyhost:8080" gives address "proxyhost" and port
                // "8080".
                var proxyPortSeperator = updateManagerActualConfiguration.ProxyAddress.LastIndexOf(':');
                if (proxyPortSeperator > -1)
                {
                    ProxyAddress = updateManagerActualConfiguration.ProxyAddress.Substring(0, proxyPortSeperator);
                    ProxyPort = updateManagerActualConfiguration.ProxyAddress.Substring(proxyPortSeperator + 1);
                }
                else
                {
                    // No colon means no port was stored; ProxyPortDefault (80) is used.
                    ProxyAddress = updateManagerActualConfiguration.ProxyAddress;
                    ProxyPort = ProxyPortDefault.ToString(CultureInfo.InvariantCulture);
                }
            }
            else
            {
                // A stored null address leaves both fields empty rather than null, so ValidatePort
                // treats the port as valid.
                ProxyAddress = ProxyPort = string.Empty;
            }
        }

        /// <summary>
        /// Creates the selected list language addons.
        /// </summary>
        /// <param name="languageAList">The language a list.</param>
        /// <param name="languageBList">The language b list.</param>
        private void CreateSelectedListLanguageAddons(string[] languageAList, string[] languageBList)
        {
            // A new collection is built on every load; each item's PropertyChanged is hooked so
            // ticking a box marks the settings as changed.
            LanguageAddOns = new ObservableCollection<CheckedListVM>();
            foreach (string add in languageAList)
            {
                // An entry is ticked only when its exact name is in the selected list; comparison
                // is case-sensitive.
                CheckedListVM checkedListVM = new CheckedListVM(Array.Exists(languageBList, element => element == add), add);
                checkedListVM.PropertyChanged += CheckedListProperty_Changed;
                LanguageAddOns.Add(checkedListVM);
            }
        }

        /// <summary>
        /// Creates the selected list <see cref="UpdateManagerSettingsVM.IEDDocumentation"/> .
        /// </summary>
        /// <param name="Arr_Documentationlanguages">The Arr_ documentationlanguages.</param>
        /// <param name="languageBList">The language b list.</param>
        private void CreateSelectedListDocumentation(string[] Arr_Documentationlanguages, string[] languageBList)
        {
            IEDDocumentation = new ObservableCollection<CheckedListVM>();
            foreach (string lang in Arr_Documentationlanguages)
            {
                CheckedListVM checkedListVM = new CheckedListVM(Array.Exists(languageBList, element => element == lang), lang);
                checkedListVM.PropertyChanged += CheckedListProperty_Changed;
                IEDDocumentation.Add(checkedListVM);
            }
        }

        /// <summary>
        /// Creates the selected list of <see cref="UpdateManagerSettingsVM.PreConfiguration"/> .
        /// </summary>
        /// <param name="ArrPreConfigNames">The arr pre configuration names</param>
        /// <param name="ResourceFileNames">The resource file names.</param>
        private void CreateSelectedListPreConfigurations(string[] ArrPreConfigNames, string[] ResourceFileNames)
        {
            PreConfiguration = new ObservableCollection<CheckedListVM>();
            foreach (var preConfig in ArrPreConfigNames)
            {
                // Same rule as the language list: ticked only on an exact name match.
                CheckedListVM checkedListVM = new CheckedListVM(Array.Exists(ResourceFileNames, element => element == preConfig), preConfig);
                checkedListVM.PropertyChanged += CheckedListProperty_Changed;
                PreConfiguration.Add(checkedListVM);
            }
        }

        /// <summary>
        /// Applies the proxy settings to the configuration.
        /// </summary>
        /// <param name="updateManagerActualConfiguration">The update manager actual configuration.</param>
        /// <param name="proxyAddress">The proxy address.</param>
        /// <param name="proxyPort">The proxy port.</param>
        private void ApplyProxySettings(IUpdateManagerConfiguration updateManagerActualConfiguration, string proxyAddress, int proxyPort)
        {
            // Checked in order no proxy, automatic, manual; if none is set the stored proxy
            // setting is left as it was.
            if (NoProxy)
            {
                updateManagerActualConfiguration.CurrentProxySetting = ProxySettings.NoProxy;
            }
            else if (DetectAutomatically)
            {
                updateManagerActualConfiguration.CurrentProxySetting = ProxySettings.DetectOurProxy;
            }
            else if (SetManually)
            {
                updateManagerActualConfiguration.CurrentProxySetting = ProxySettings.UseManual;
            }

            // The address is stored as "address:port", for example "proxyhost" and 8080 give
            // "proxyhost:8080"; an empty address clears the stored value to null.
            if (proxyAddress != string.Empty)
            {
                updateManagerActualConfiguration.ProxyAddress = string.Format("{0}:{1}", proxyAddress, proxyPort);
            }
            else
            {
                updateManagerActualConfiguration.ProxyAddress = null;
            }
        }

        /// <summary>
        /// Downloads the path modified.To alert the user when changing the current path.
        /// </summary>
        /// <param name="newPath">The new path.</param>
        private void DownloadPathModified(string newPath)
        {
            // The message is shown at most once per instance of this view model, however often the
            // path is validated.
            if (!l_UpdaterSettings.SparedFilesLocation.Equals(newPath) && !l_IsDownloadPathChangeNotified)
            {
                MessageBox.Show(Dyn_UpdateManagerUI.mDownloadFolderChanged, Dyn_UpdateManagerUI.tInformation, MessageBoxButtons.OK, MessageBoxIcon.Information);
                l_IsDownloadPathChangeNotified = true;
            }
        }

        /// <summary>
        /// Checks whether the other source selection may be changed.
        /// </summary>
        /// <param name="isOtherSource">if set to <c>true</c> the other source is being selected.</param>
        /// <returns>true if the server address and the proxy port are valid and, when the other source is being deselected, the offline path is valid</returns>
        private bool CanChangeOtherSource(bool isOtherSource)
        {
            // All conditions are evaluated against the current state, before the new selection is
            // applied.
            var message = string.Empty;
            if (ValidateUpdateServerAddress() && ValidatePort() && (isOtherSource || GetOfflineServerPathValidationMessage(true, ref message)))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Checks whether the update server selection may be changed.
        /// </summary>
        /// <param name="isUpdateServer">if set to <c>true</c> the update server is being selected.</param>
        /// <returns>true if the update server is being selected, the server address is valid or the offline path is valid</returns>
        private bool CanChangeUpdateServer(bool isUpdateServer)
        {
            var message = string.Empty;
            // Selecting the update server is always allowed; deselecting it needs a valid server
            // address or an offline path that passes its check.
            if (isUpdateServer || ValidateUpdateServerAddress() || GetOfflineServerPathValidationMessage(true, ref message))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Creates the recursive directory.
        /// </summary>
        /// <param name="createRecursiveDir">The create recursive dir.</param>
        /// <returns></returns>
        private bool CreateRecursiveDirectory(string createRecursiveDir)
        {
            try
            {
                Directory.CreateDirectory(createRecursiveDir);
                return true;
            }
            catch (Exception exception)
            {
                l_ExceptionHandler.LogMessage(exception, "CreateRecursiveDirectory", "Error occurred while creating the directory: " + createRecursiveDir, ErrorSeverity.Exception);
            }

            return false;
        }

        /// <summary>
        /// Saves this instance.
        /// </summary>
        /// <returns></returns>
        internal bool Save()
        {
            string proxyAddress;
            ProxySettings proxySetting;
            bool isOfflineInstalltionMode;
            string offlinePath;

            string serverAddress = l_UpdaterSettings.ServerAddress;
            proxyAddress = l_UpdaterSettings.ProxyAddress;
            proxySetting = l_UpdaterSettings.CurrentProxySetting;
            isOfflineInstalltionMode = l_UpdaterSettings.IsOfflineInstalltionMode;
            offlinePath = l_UpdaterSettings.OfflineServerPath;

            if (SaveUMSettings())
            {
                // Runs before ClearSettingsAttribute, because the event argument reads the add-on
                // changed flag that is reset there.
                UpdateManagerSettingsHasChanged(serverAddress, proxyAddress, proxySetting, isOfflineInstalltionMode, offlinePath);
                ClearSettingsAttribute();

                //create the directory of the offline installation log.
                if (!Directory.Exists(Path.GetDirectoryName(l_UpdaterSettings.OfflineInstallLogFilePath)))
                {
                    CreateRecursiveDirectory(Path.GetDirectoryName(l_UpdaterSettings.OfflineInstallLogFilePath));
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Saves the UM settings.
        /// </summary>
        /// <returns>to find the settings has been saved successfully or not</returns>
        internal bool SaveUMSettings()
        {
            try
            {
                l_UpdaterSettings.IsOfflineInstalltionMode = OtherSource;
                l_UpdaterSettings.ServerAddress = ServerAddress;
                l_UpdaterSettings.SparedFilesLocation = DownloadsPath;
                l_UpdaterSettings.OfflineServerPath = OfflinePathAddress;
                l_UpdaterSettings.DeleteInstalledPackages = DeleteDownloadFileAfterInstallation;
                l_UpdaterSettings.AdvancedMode = AdvanceMode;
                l_UpdaterSettings.LogFilesLocation = LogFileLocation;
                // Derived path, for example a log location of C:\Logs gives
                // C:\Logs\OfflineInstallation.log.
                l_UpdaterSettings.OfflineInstallLogFilePath = Path.Combine(l_UpdaterSettings.LogFilesLocation, "OfflineInstallation.log");
                l_UpdaterSettings.ACTTemplateDownload = MainTemplate;

                var checkedListLanguageVM = new List<string>();
                foreach (var addOns in LanguageAddOns)
                {
                    if (addOns.IsChecked)
                    {
                        checkedListLanguageVM.Add(addOns.Name.ToString());
                    }
                }

                l_UpdaterSettings.SelectedLanguages = checkedListLanguageVM.ToArray();
                // The install flag follows the ticked count: true when at least one language is
                // ticked.
                l_UpdaterSettings.InstallLanguageAddOns = checkedListLanguageVM.Count > 0;

                var checkedListDocumentationsVM = new List<string>();
                foreach (var documentation in IEDDocumentation)
                {
                    if (documentation.IsChecked)
                    {
                        checkedListDocumentationsVM.Add(documentation.Name.ToString());
                    }
                }

                l_UpdaterSettings.SelectedDocumentationLanguages = checkedListDocumentationsVM.ToArray();
                // True when at least one documentation language is ticked.
                l_UpdaterSettings.InstallDocumentation = checkedListDocumentationsVM.Count > 0;

                var checkedListPreConfigurationVM = new List<string>();
                foreach (var preConfiguration in PreConfiguration)
                {
                    if (preConfiguration.IsChecked)
                    {
                        checkedListPreConfigurationVM.Add(preConfiguration.Name.ToString());
                    }
                }

                l_UpdaterSettings.SelectedPreConfigurations = checkedListPreConfigurationVM.ToArray();
                // True when at least one pre-configuration is ticked.
                l_UpdaterSettings.PreConfigurationDownload = checkedListPreConfigurationVM.Count > 0;

                // An empty or unparsable port is saved as 80.
                ApplyProxySettings(l_UpdaterSettings, ProxyAddress, int.TryParse(ProxyPort, out int proxyPort) ? proxyPort : ProxyPortDefault);

                // The settings file UpdateManagerBL reads, in the user's local application data folder.
                string updateManagerConfigFilePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), Definitions.UPDATEMANAGERCONFIGFILENAME);
                // The cast throws if the configuration is of another type; the exception is caught
                // below and the save reports false.
                l_UpdateManagerXMLSerializer.SerializeUpdateManagerSettingsConfig((UpdateManagerSettingConfiguration)l_UpdaterSettings, updateManagerConfigFilePath);

                // l_UpdaterSettings is already updated at this point even if a later caller step
                // fails.
                return true;
            }
            catch (Exception ex)
            {
                l_ExceptionHandler.LogMessage(ex, "SaveUMSettings", "Error occured while saving UM settings", ErrorSeverity.Exception);
                return false;
            }
        }

        /// <summary>
        /// Notify the modified settings.
        /// </summary>
        private void UpdateManagerSettingsHasChanged(string serverAddress, string proxyAddress, ProxySettings proxySetting, bool isOfflineInstalltionMode, string offlinePath)
        {
            bool isServerAddressChanged = false;
            // Without a subscriber nothing is compared or raised.
            if (OnUpdateManagerSettingsChanged != null)
            {
                // Any change of server, proxy or source counts as a server address change for the
                // subscriber.
                if (serverAddress != l_UpdaterSettings.ServerAddress || proxyAddress != l_UpdaterSettings.ProxyAddress || proxySetting != l_UpdaterSettings.CurrentProxySetting || isOfflineInstalltionMode != l_UpdaterSettings.IsOfflineInstalltionMode || offlinePath != l_UpdaterSettings.OfflineServerPath)
                {
                    isServerAddressChanged = true;
                }

                var args = new UpdateManagerSettingsChangedEventArg { ViewSettings = AdvanceMode ? UpdateManagerViewSettings.AdvanceSettingView : UpdateManagerViewSettings.BasicSettingView, IsAnyAddOnSelectionChanged = l_IsAddOnSelectionChanged, ServerAddressChanged = isServerAddressChanged };
                OnUpdateManagerSettingsChanged(args);
            }
        }

        /// <summary>
        /// Clears the settings attribute.
        /// </summary>
        private void ClearSettingsAttribute()
        {
            // Called only after a successful save, so a failed save keeps the changed flags.
            l_IsAddOnSelectionChanged = false;
            IsConfigChanged = false;
        }

        /// <summary>
        /// Events the handler of the <see cref="UpdateManagerSettingsVM.LanguageAddOns"/> items IsChecked properties
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="PropertyChangedEventArgs"/> instance containing the event data.</param>
        private void CheckedListProperty_Changed(object sender, PropertyChangedEventArgs e)
        {
            // Any property change of an item marks the settings changed, not only IsChecked.
            IsConfigChanged = true;
            l_IsAddOnSelectionChanged = true;
        }

        /// <summary>
        /// Updates the validation messages.  
        /// </summary>
        public void UpdateValidationMessages()
        {
            // Announcing "Error" makes the binding re-query the validation messages.
            NotifyPropertyChanged("Error");
        }

        /// <summary>
        /// This method validate the change of the offline server path .
        /// </summary>
        /// <param name="allowNullPath">if set to <c>true</c> [allow null path] , This flag decides whether Invalid source should be thrown upon null path in offline server path</param>
        ///   <param name="errMessage">validation message for the offline source.</param>
        /// <returns>true if all cases fulfilled or offline source is not used</returns>
        public bool GetOfflineServerPathValidationMessage(bool allowNullPath, ref string errMessage)
        {
            // When the offline source is not used there is nothing to check and no message.
            if (!OtherSource)
            {
                errMessage = null;
                return true;
            }

            if (allowNullPath)
            {
                // An empty path is reported with a message but still returns true, so switching
                // the source is not blocked by it.
                if (string.IsNullOrEmpty(OfflinePathAddress))
                {
                    errMessage = Dyn_UpdateManagerUI.ErrSettingsInvalidOfflineSource;
                    return true;
                }
            }

            // Checks run in this order; the first failing one decides the message.
            if (!Directory.Exists(OfflinePathAddress))
            {
                errMessage = Dyn_UpdateManagerUI.ErrSettingsInvalidOfflineSource;
                return false;
            }

            // The offline folder may not be the download folder; comparison is an exact string
            // match.
            if (CheckDownloadPathAndOfflinePathAreSame())
            {
                errMessage = Dyn_UpdateManagerUI.ValidatePathMessage;
                return false;
            }

            if (!ValidateCatalogPermission(OfflinePathAddress))
            {
                errMessage = Dyn_UpdateManagerUI.ErrSettingsInvalidOfflineSourcePath;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Validates the log file address.
        /// </summary>
        /// <returns></returns>
        public bool ValidateLogFileAddress()
        {
            // Empty or whitespace is invalid without prompting.
            if (string.IsNullOrWhiteSpace(LogFileLocation))
            {
                return false;
            }

            try
            {
                // GetFullPath throws for malformed paths; that is caught below and reported as
                // invalid.
                var path = (Path.GetFullPath(LogFileLocation));
                if (Directory.Exists(path))
                {
                    return true;
                }
 
                // A missing folder is valid only if the user agrees and the folder can be created.
                if (l_View.AsktoCreateDirectory(path.TrimEnd()))
                {
                    return CreateRecursiveDirectory(path);
                }
            }
            catch (Exception ex)
            {
                l_ExceptionHandler.LogMessage(ex, "ValidateLogFileAddress", "Error occurred while Validating LogFileLocation", ErrorSeverity.Exception);
                return false;
            }

            return false;
        }

        /// <summary>
        /// Validates the download path address.
        /// </summary>
        /// <param name="errMessage">The error message to be displayed</param>
        /// <returns></returns>
        public bool ValidateDownloadPathAddress(ref string errMessage)
        {
            // Empty or whitespace is reported without prompting.
            if (string.IsNullOrWhiteSpace(DownloadsPath))
            {
                errMessage = Dyn_UpdateManagerUI.ErrSettingsChooseDiffDirectory;
                return false;
            }

            bool flag = true;
            try
            {
                var downloadPath = (Path.GetFullPath(DownloadsPath));
                if (!Directory.Exists(downloadPath))
                {
                    // Declining to create the folder is reported as an error at once.
                    if (l_View.AsktoCreateDirectory(downloadPath.TrimEnd()))
                    {
                        // If creation fails flag stays false and no message is set here.
                        flag = CreateRecursiveDirectory(downloadPath);
                    }
                    else
                    {
                        errMessage = Dyn_UpdateManagerUI.ErrSettingsChooseDiffDirectory;
                        return false;
                    }
                }

                if (flag)
                {
                    flag = !CheckDownloadPathAndOfflinePathAreSame();
                    if (!flag)
                    {
                        errMessage = Dyn_UpdateManagerUI.ValidatePathMessage;
                    }
                }

                // The changed-folder message is shown only once the path has passed every check.
                if (flag)
                {
                    DownloadPathModified(downloadPath);
                }
            }
            catch (Exception exception)
            {
                l_ExceptionHandler.LogMessage(exception, "ValidateDownloadPathAddress", "Error occured while Validating DownloadsPath", ErrorSeverity.Exception);
                return false;
            }

            return flag;
        }

        /// <summary>
        /// Before deleting Packages and modifying  existing packages , need to validate the applocation contains catalog 
        /// </summary>
        /// <param name="catalogPath">The catalog path</param>
        /// <returns>true if the catalog can be accessed</returns>
        private bool ValidateCatalogPermission(string catalogPath)
        {
            try
            {
                // For example D:\Offline gives D:\Offline\FileDownloader.
                if (Directory.Exists(Path.Combine(catalogPath, "FileDownloader")))
                {
                    UpdateManagerUpdateFilesConfiguration_v2 updateManagerUpdateFilesConfiguration_v2 = null;
                    if (File.Exists(Path.Combine(catalogPath, "UpdateManagerUpdateFile.xml")))
                    {
                        UpdateManagerXMLSerializer updateManagerXMLSerializer = new UpdateManagerXMLSerializer();
                        string updateFileConfigFilePath = Path.Combine(catalogPath, "FileDownloader", "UpdateFilesConfiguration.xml");

                        if (File.Exists(updateFileConfigFilePath))
                        {
                            CryptCatalogInfo cryptCatalogInfo = new CryptCatalogInfo(updateFileConfigFilePath);
                            updateManagerUpdateFilesConfiguration_v2 = updateManagerXMLSerializer.DeserializeUpdateFile_v2InformationConfig(Path.Combine(catalogPath, "UpdateManagerUpdateFile.xml"), cryptCatalogInfo);
                            // Both file lists must be present and valid; a null configuration
                            // passes both checks.
                            if (VerifyConnPackUpdateFiles(updateManagerUpdateFilesConfiguration_v2, catalogPath, cryptCatalogInfo) && VerifyUpdateFiles(updateManagerUpdateFilesConfiguration_v2, catalogPath, cryptCatalogInfo))
                            {
                                return true;
                            }
                        }
                    }

                    // Missing catalog files mean the folder is not accepted as an offline source.
                    return false;
                }

                return false;
            }
            catch (Exception exception)
            {
                l_ExceptionHandler.LogMessage(exception, "ValidateCatalogPermission", "Error Occured While Validating Catalog Permission", ErrorSeverity.Exception);
                return false;
            }
        }

        /// <summary>
        /// Verifies the conn pack update files.
        /// </summary>
        /// <param name="updateManagerUpdateFilesConfiguration_v2">The update manager update files configuration v2.</param>
        /// <param name="catalogPath">The catalog path.</param>
        /// <param name="cryptCatalogInfo">The crypt catalog information.</param>
        /// <returns></returns>
        private bool VerifyConnPackUpdateFiles(UpdateManagerUpdateFilesConfiguration_v2 updateManagerUpdateFilesConfiguration_v2, string catalogPath, CryptCatalogInfo cryptCatalogInfo)
        {
            // A null configuration or list is treated as nothing to verify and passes.
            if (updateManagerUpdateFilesConfiguration_v2 != null && updateManagerUpdateFilesConfiguration_v2.ConnPackUpdateFiles != null)
            {
                foreach (string fileName in updateManagerUpdateFilesConfiguration_v2.ConnPackUpdateFiles.Select(k => k.Name))
                {
                    string UpdatedownloadedFilePath = Path.Combine(catalogPath, "FileDownloader", fileName);
                    // One missing or invalid file fails the whole check.
                    if (!File.Exists(UpdatedownloadedFilePath) || !cryptCatalogInfo.IsValidXml(UpdatedownloadedFilePath))
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Verifies the update files.
        /// </summary>
        /// <param name="updateManagerUpdateFilesConfiguration_v2">The update manager update files configuration v2.</param>
        /// <param name="catalogPath">The catalog path.</param>
        /// <param name="cryptCatalogInfo">The crypt catalog information.</param>
        /// <returns></returns>
        private bool VerifyUpdateFiles(UpdateManagerUpdateFilesConfiguration_v2 updateManagerUpdateFilesConfiguration_v2, string catalogPath, CryptCatalogInfo cryptCatalogInfo)
        {
            if (updateManagerUpdateFilesConfiguration_v2 != null && updateManagerUpdateFilesConfiguration_v2.UpdateFiles != null)
            {
                foreach (string fileName in updateManagerUpdateFilesConfiguration_v2.UpdateFiles.Select(k => k.Name))
                {
                    string UpdatedownloadedFilePath = Path.Combine(catalogPath, "FileDownloader", fileName);
                    if (!File.Exists(UpdatedownloadedFilePath) || !cryptCatalogInfo.IsValidXml(UpdatedownloadedFilePath))
                    {
                        return false;
                    }
                }
            }

            return true;
        }      

        /// <summary>
        /// Validates the proxy port.
        /// </summary>
        /// <returns></returns>
        public bool ValidatePort()
        {
            var flag = true;
            // An empty port counts as valid; otherwise it must be an integer from 1 to 65535, so
            // "0", "70000" or "abc" fail.
            if (!string.IsNullOrEmpty(ProxyPort))
            {
                if (int.TryParse(ProxyPort, out int port))
                {
                    if ((port < ProxyPortMin) || (port > ProxyPortMax))
                    {
                        flag = false;
                    }
                }
                else
                {
                    flag = false;
                }
            }

            return flag;
        }

        /// <summary>
        /// Validates Download Path And Offline Path Are Same .
        /// </summary>
        /// <returns>True if path are same</returns>
        public bool CheckDownloadPathAndOfflinePathAreSame()
        {
            // Exact, case-sensitive string comparison; two spellings of the same folder are not
            // detected as equal.
            return string.Equals(DownloadsPath, OfflinePathAddress);
        }

        /// <summary>
        /// Validates the update server address.
        /// </summary>
        /// <returns></returns>
        public bool ValidateUpdateServerAddress()
        {
            bool isServerAddressValid = true;
            if (!Uri.IsWellFormedUriString(ServerAddress, UriKind.Absolute) || !ServerAddress.StartsWith("https://"))
            {
                isServerAddressValid = false;
            }

            return isServerAddressValid;
        }

        /// <summary>
        /// Validates the update server catalog.
        /// </summary>
        /// <returns></returns>
        public bool ValidateUpdateServerCatalog()
        {
            try
            {
                // The catalog is only fetched when the update server is used and its source,
                // address or proxy really changed.
                if (!UpdateServer || !IsProxySettingChanged())
                {
                    return true;
                }

                ProxySettings proxySetting = ProxySettings.NoProxy;
                string proxyServerAndPort = string.Empty;

                if (DetectAutomatically)
                {
                    proxySetting = ProxySettings.DetectOurProxy;
                }
                else if (SetManually)
                {
                    proxySetting = ProxySettings.UseManual;

                    // The manual proxy is passed only when both address and port are filled;
                    // otherwise an empty string goes to the helper.
                    if (!string.IsNullOrEmpty(ProxyAddress) && !string.IsNullOrEmpty(ProxyPort))
                    {
                        proxyServerAndPort = ProxyAddress + ":" + ProxyPort;
                    }
                }

                return Helper.ValidateUpdateServerCatalog(ServerAddress, proxySetting, proxyServerAndPort);
            }
            catch (Exception exception)
            {
                l_ExceptionHandler.LogMessage(exception, "ValidateUpdateServerCatalog", "Error Occurred while validating the server catalog", ErrorSeverity.Exception);
            }

            // Reached only after an exception, which counts as an invalid catalog.
            return false;
        }

        /// <summary>
        /// Check Proxy Setting is really changed.when user directly switch to offline installation and closes the update manager before saving the settings
        /// </summary>
        /// <returns>return true if the proxy setting is really changed by the user</returns>
        private bool IsProxySettingChanged()
        {
            // either the source or the server address changed then validate the catalog
            if (l_UpdaterSettings.IsOfflineInstalltionMode == UpdateServer || l_UpdaterSettings.ServerAddress != ServerAddress)
            {
                return true;
            }

            ProxySettings proxySetting = l_UpdaterSettings.CurrentProxySetting;

            switch (proxySetting)
            {
                // no proxy setting
                case ProxySettings.NoProxy:
                    // Each case returns true when the chosen proxy mode differs from the stored
                    // one.
                    return !NoProxy;

                // detect automatically
                case ProxySettings.DetectOurProxy:
                    return !DetectAutomatically;

                // manully
                case ProxySettings.UseManual:
                    if (SetManually)
                    {
                        string proxyAddress = l_UpdaterSettings.ProxyAddress;
                        // The stored value is compared with "address:port", for example stored
                        // "proxyhost:8080" against address "proxyhost" and port "8080" is
                        // unchanged.
                        return proxyAddress != (string.Concat(ProxyAddress ?? string.Empty, ":", ProxyPort ?? string.Empty));
                    }

                    return true;
            }

            // Unknown stored proxy settings are treated as unchanged.
            return false;
        }

        /// <summary>
        /// Called when [property changed].
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        protected virtual void NotifyPropertyChanged([CallerMemberName] String propertyName = "")
        {
            // Copied to a local so a handler removed between the check and the call cannot cause a
            // null call.
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
        }
#endregion
    }
}
