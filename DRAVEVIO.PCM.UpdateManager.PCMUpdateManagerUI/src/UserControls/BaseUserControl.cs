/*
 * Keeps a snapshot of the update manager's current selections and derived package folders so that
 * derived controls can tell whether the user's settings differ from the live configuration. The
 * constructor stores the main form. Reinitialize copies flags and lists from it through
 * LoadPropertiesFromUpdateManagerMainForm, and InitializeDirectoryPath derives the package folders
 * from the offline server path or the spared files location. HasSettingsChanged compares the
 * snapshot with the main form's live values; if everything matches, it checks whether the derived
 * IED download folder has moved. Reinitialize must run before HasSettingsChanged, because the
 * snapshot lists start out null. ButtonEnabled raises PropertyChanged for bound views.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using DRAVEVIO.PCM.UpdateManager.ExceptionHandler;
using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL.Configurations;
using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerUI.Controls.WPF;
using System.IO;

namespace DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerUI.UserControls
{
    public class BaseUserControl : PcmUserControl, INotifyPropertyChanged
    {
        #region Member Variables
        protected const int DefaultButtonPanelHeight = 38;
        protected const int ImportButtonPanelHeight = 42;
        protected const double OFFLINECOLUMNWIDTHPERCENTAGE = 0.98;
        protected const double SCROLLBARBUFFERWIDTH = 2.0;
        /// <summary>
        /// Copied from the configuration in Reinitialize and compared in HasSettingsChanged, so a
        /// switch between offline and online installation counts as a change.
        /// </summary>
        private bool isOfflineInstalltionMode;
        private bool builtInOfflineMode;
        private bool isButtonEnabled;
        /// <summary>
        /// Each control gets its own handler; LoadPropertiesFromUpdateManagerMainForm points its
        /// LogFolder at the configured log location when that folder exists.
        /// </summary>
        private ExceptionHandler.ExceptionHandler errorHandler = new ExceptionHandler.ExceptionHandler();
        /// <summary>
        /// Set by InitializeDirectoryPath; HasOfflinePathChanged compares against it to detect
        /// whether the base folder moved since that call.
        /// </summary>
        private string iedConnPackDownloadLocation = string.Empty;
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        #region Public Properties
        public bool ReBuildModel { get; set; }

        public bool ButtonEnabled
        {
            get
            {
                return this.isButtonEnabled;
            }

            set
            {
                // Notification is raised on every assignment, even when the value is unchanged, so
                // bound controls refresh each time.
                this.isButtonEnabled = value;
                this.NotifyPropertyChanged("ButtonEnabled");
            }
        }

        #endregion

        #region Constructors
        public BaseUserControl()
        {
        }

        /// <summary>
        /// The parameterless constructor leaves UpdateMangerMainForm null, and the settings and
        /// path methods below read it, so they need this constructor.
        /// </summary>
        public BaseUserControl(UpdateManager inputUpdateManager)
        {
            //Justification:  This is used across various classes in the UI, so having an extra method to validate everywhere is not ideal
            if (inputUpdateManager == null)
            {
                throw new ArgumentNullException("inputUpdateManager");
            }

            this.UpdateMangerMainForm = inputUpdateManager;
        }

        #endregion

        #region Protected Properties
        protected bool IsOfflineInstalltionMode 
        {
            get
            {
                return this.isOfflineInstalltionMode;
            }
            
            set
            {
                this.isOfflineInstalltionMode = value;
            }
        }

        protected bool BuiltInOfflineMode
        {
            get
            {
                return this.builtInOfflineMode;
            }

            set
            {
                this.builtInOfflineMode = value;
            }
        }

        protected string IedConnPackDownloadLocation
        {
            get
            {
                return this.iedConnPackDownloadLocation;
            }

            set
            {
                this.iedConnPackDownloadLocation = value;
            }
        }

        protected ExceptionHandler.ExceptionHandler ErrorHandler { get => errorHandler; set => errorHandler = value; }

        protected UpdateManager UpdateMangerMainForm { get; private set; }

        protected List<UpdateManagerConfiguration> AllConfigurations { get; set; }

        protected List<string> SelectedLanguages { get; private set; }
        protected List<string> SelectedPreConfigurations { get; private set; }
        protected List<string> SelectedDocumentationLanguages { get; private set; }

        protected bool IsDocumentationSelected { get; private set; }
        protected bool IsPreConfigSelected { get; private set; }
        protected bool IsACTTemplateSelected { get; private set; }
        protected UpdateManagerViewSettings SelectedViewInSettings { get; set; }

        protected string Pcm600PackagePath { get; private set; }
        protected string Sab600PackagePath { get; private set; }

        protected string GeneralPackagePath { get; private set; }

        protected string UMUpdatePath { get; private set; }

        #endregion

        #region Methods
        public bool HasSettingsChanged(List<UpdateManagerConfiguration> configurationList)
        {
            // Reports a change if the snapshot differs from the main form, if no list is passed,
            // or if the passed list differs from AllConfigurations in count, order or element
            // equality. The null check comes first, so a null list never reaches SequenceEqual.
            if (this.HasSettingsChanged() || configurationList == null || !configurationList.SequenceEqual(this.AllConfigurations))
            {
                return true;
            }

            return false;
        }

        public bool HasSettingsChanged()
        {
            // Each list comparison depends on order: a snapshot of ["en","de"] against ["de","en"]
            // counts as changed. A null live list is compared as empty, which matches how
            // LoadPropertiesFromUpdateManagerMainForm stores null as an empty list. The snapshot
            // lists must already be loaded, or SequenceEqual receives null and throws.
            if (this.IsDocumentationSelected == this.UpdateMangerMainForm.IsDocumentationSelected
                        && this.IsACTTemplateSelected == this.UpdateMangerMainForm.UpdateManagerConfiguration.ACTTemplateDownload
                        && this.SelectedLanguages.SequenceEqual(this.UpdateMangerMainForm.UpdateManagerConfiguration.SelectedLanguages ?? Enumerable.Empty<string>())
                        && this.SelectedViewInSettings == this.UpdateMangerMainForm.UMSettings
                        && this.IsPreConfigSelected == this.UpdateMangerMainForm.UpdateManagerConfiguration.PreConfigurationDownload
                        && this.SelectedPreConfigurations.SequenceEqual(this.UpdateMangerMainForm.UpdateManagerConfiguration.SelectedPreConfigurations ?? Enumerable.Empty<string>())
                        && this.SelectedDocumentationLanguages.SequenceEqual(this.UpdateMangerMainForm.UpdateManagerConfiguration.SelectedDocumentationLanguages ?? Enumerable.Empty<string>())
                        && this.IsOfflineInstalltionMode == this.UpdateMangerMainForm.UpdateManagerConfiguration.IsOfflineInstalltionMode)
            {
                // Only when every flag and list matches does the result depend on the IED download
                // folder.
                return this.HasOfflinePathChanged();
            }

            return true;
        }

        public void InitializeDirectoryPath()
        {
            // Offline mode uses the offline server path, otherwise the spared files location. For
            // example, a base of D:\Offline gives D:\Offline\General, D:\Offline\PCM600 and
            // D:\Offline\PCM\UMUpdate. Path.Combine throws if the chosen base is null.
            string mainDirectoryPath = this.UpdateMangerMainForm.UpdateManagerConfiguration.IsOfflineInstalltionMode ? this.UpdateMangerMainForm.UpdateManagerConfiguration.OfflineServerPath : this.UpdateMangerMainForm.UpdateManagerConfiguration.SparedFilesLocation;
            this.GeneralPackagePath = Path.Combine(mainDirectoryPath, "General");
            this.Pcm600PackagePath = Path.Combine(mainDirectoryPath, "PCM600");
            // IED packages lie where the connpack download commands put them.
            this.IedConnPackDownloadLocation = Path.Combine(mainDirectoryPath, "PCM_IEDTempDwnld");
            this.Sab600PackagePath = Path.Combine(mainDirectoryPath, "SAB600");
            this.UMUpdatePath = Path.Combine(mainDirectoryPath, @"PCM\UMUpdate");
        }

        public virtual void Reinitialize(List<UpdateManagerConfiguration> configurationList = null)
        {
            // This class only sets the flag; it is left for derived controls to act on.
            this.ReBuildModel = true;
            // Stored as given, including null; HasSettingsChanged(list) later compares against
            // this list.
            this.AllConfigurations = configurationList;
            this.IsOfflineInstalltionMode = this.UpdateMangerMainForm.UpdateManagerConfiguration.IsOfflineInstalltionMode;
            this.LoadPropertiesFromUpdateManagerMainForm();
        }

        protected void LoadPropertiesFromUpdateManagerMainForm()
        {
            this.IsDocumentationSelected = this.UpdateMangerMainForm.IsDocumentationSelected;
            this.IsACTTemplateSelected = this.UpdateMangerMainForm.UpdateManagerConfiguration.ACTTemplateDownload;
            this.IsPreConfigSelected = this.UpdateMangerMainForm.UpdateManagerConfiguration.PreConfigurationDownload;
            // ToList makes a separate copy, so later edits to the configuration's lists do not
            // alter the snapshot; a null list becomes an empty one.
            this.SelectedLanguages = this.UpdateMangerMainForm.UpdateManagerConfiguration.SelectedLanguages == null ? new List<string>() : this.UpdateMangerMainForm.UpdateManagerConfiguration.SelectedLanguages.ToList();
            this.SelectedPreConfigurations = this.UpdateMangerMainForm.UpdateManagerConfiguration.SelectedPreConfigurations == null ? new List<string>() : this.UpdateMangerMainForm.UpdateManagerConfiguration.SelectedPreConfigurations.ToList();
            this.SelectedDocumentationLanguages = this.UpdateMangerMainForm.UpdateManagerConfiguration.SelectedDocumentationLanguages == null ? new List<string>() : this.UpdateMangerMainForm.UpdateManagerConfiguration.SelectedDocumentationLanguages.ToList();
            this.SelectedViewInSettings = this.UpdateMangerMainForm.UMSettings;

            if (this.UpdateMangerMainForm.UpdateManagerConfiguration.LogFilesLocation != null)
            {
                // Log Files Location needs to be same even if Exception thrown while Update Manager Loading.
                if (Directory.Exists(this.UpdateMangerMainForm.UpdateManagerConfiguration.LogFilesLocation))
                {    
                    this.ErrorHandler.LogFolder = this.UpdateMangerMainForm.UpdateManagerConfiguration.LogFilesLocation;
                }
            }
        }

        /// <summary>
        /// CallerMemberName supplies the name only when the caller omits it; ButtonEnabled passes
        /// it explicitly.
        /// </summary>
        protected virtual void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private bool HasOfflinePathChanged()
        {
            // Rebuilds the path exactly as InitializeDirectoryPath does, so a switch between
            // offline and spared location, or an edited base path, shows up as a difference. The
            // string comparison is ordinal and case-sensitive.
            string currentPath = Path.Combine(this.UpdateMangerMainForm.UpdateManagerConfiguration.IsOfflineInstalltionMode ? this.UpdateMangerMainForm.UpdateManagerConfiguration.OfflineServerPath : this.UpdateMangerMainForm.UpdateManagerConfiguration.SparedFilesLocation, "PCM_IEDTempDwnld");

            if (currentPath == this.IedConnPackDownloadLocation)
            {
                return false;
            }

            return true;
        }
        #endregion
    }
}
