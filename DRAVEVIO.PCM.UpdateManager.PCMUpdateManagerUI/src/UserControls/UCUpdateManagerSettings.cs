namespace DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerUI.UserControls
{
  using System;
  using System.Diagnostics;
  using System.IO;
  using System.Windows;
  using System.Windows.Controls;
  using System.Windows.Input;

  using DRAVEVIO.PCM.UpdateManager.ExceptionHandler;
  using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL.Configurations;
  using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerInterfaces;
  using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerUI.Controls.WPF;

  using System.Windows.Forms;

  using Button = System.Windows.Controls.Button;
  using CheckBox = System.Windows.Controls.CheckBox;
  using RadioButton = System.Windows.Controls.RadioButton;
  using TextBox = System.Windows.Controls.TextBox;

  /// <summary>
  ///   Interaction logic for UCUpdateManagerSettings.xaml
  /// </summary>
  public partial class UCUpdateManagerSettings
  {
    #region Fields

    /// <summary>
    ///   The update manager settings.
    /// </summary>
    private IUpdateManagerConfiguration updateManagerSettings;

    /// <summary>
    ///   The update manager.
    /// </summary>
    private UpdateManager updateMgr;

    /// <summary>
    ///   The _viewModel.
    /// </summary>
    private UpdateManagerSettingsVM _viewModel;

    /// <summary>
    ///   Sources, texts and captions of the errors this screen logs or shows.
    /// </summary>
    private const string exSet_btnOpenDownloadsFolder_Click = "UCUpdateManagerSettings.DisplayDownloadsFolderOnFileExplorer";
    private const string exSet_btnOpenDownloadsFolder_Title = "Opening the downloads folder failed.";
    private const string exSetDowload = "UCUpdateManagerSettings.DownloadsFolderPathBrowseButtonClick";
    private const string exSetDowload_t = "Choosing the downloads folder failed.";
    private const string exSetLog = "UCUpdateManagerSettings.DisplayLogFolderOnFileExplorer";
    private const string exSetLog_t = "Opening the log folder failed.";
    private const string exSetDefaultServerURL = "UCUpdateManagerSettings.DisplayServerFolderOnFileExplorer";
    private const string exSetDefaultServerURL_t = "Restoring the default update server address failed.";
    private const string exSetOfflineSerLoc = "UCUpdateManagerSettings.DisplayServerFolderOnFileExplorerButtonOnClick";
    private const string exSetOfflineSerLoc_t = "Choosing the offline source folder failed.";
    private const string exSetOfflineSer = "UCUpdateManagerSettings.DisplayServerFolderOnFileExplorerButtonOnClick1";
    private const string exSetOfflineSer_t = "Opening the offline source folder failed.";
    private const string exSetRestoreSetMessage = "Restore Settings";
    private const string exSetRestoreSet = "UCUpdateManagerSettings.DisplaySettingsOnRestoreSettingsButtonClick";
    private const string exSetRestoreSet_t = "Restoring the settings failed.";
    private const string exSetLogfile = "UCUpdateManagerSettings.LogFolderPathBrowseButtonClick";
    private const string exSetLogfile_t = "Choosing the log folder failed.";
    private const string exSetEnterProxyAddress = "Proxy Settings";
    private const string exValSaveConfig = "Save Settings";
    private const string exValSaveConfigMessage = "UCUpdateManagerSettings.ValidateAndSaveConfiguration";
    private const string exValSaveConfigMsg = "Validating and saving the settings failed.";

    #endregion

    #region Constructors and Destructors

    /// <summary>
    /// Initializes a new instance of the <see cref="UCUpdateManagerSettings"/> class.
    /// </summary>
    /// <param name="updateManagerSettings">
    /// The update manager settings.
    /// </param>
    /// <param name="updateFileInformation">
    /// The update file information.
    /// </param>
    /// <param name="updateMgr">
    /// The update Manager.
    /// </param>
    public UCUpdateManagerSettings(IUpdateManagerConfiguration updateManagerSettings, UpdateManagerUpdateFilesConfiguration_v2 updateFileInformation, UpdateManager updateMgr)
    {
      // The view model is assigned and DataContext set before InitializeComponent. The
      // SettingsViewModel setter raises no change notification, so the XAML bindings must find it
      // already in place.
      this.updateManagerSettings = updateManagerSettings;
      this.updateMgr = updateMgr;
      this.SettingsViewModel = new UpdateManagerSettingsVM(updateFileInformation, this);
      this.DataContext = this;
      this.InitializeComponent();
    }

    #endregion

    #region Properties

    /// <summary>
    /// Gets SettingsViewModel.
    /// </summary>
    public UpdateManagerSettingsVM SettingsViewModel
    {
      get
      {
        return this._viewModel;
      }

      private set
      {
        this._viewModel = value;
      }
    }

    /// <summary>
    ///   Gets the updater configuration.
    /// </summary>
    public IUpdateManagerConfiguration UpdaterConfiguration
    {
      get
      {
        return this.updateManagerSettings;
      }
    }

    #endregion

    #region Methods
    private readonly ExceptionHandler ExceptionHandler = new ExceptionHandler();
    /// <summary>
    /// Resets the update manager configuration.
    /// </summary>
    /// <param name="updateFileInformation"> The update file information.</param>
    /// <param name="updateManagerSettings"> The update manager settings.</param>
    public void ResetUpdateManagerConfiguration(UpdateManagerUpdateFilesConfiguration_v2 updateFileInformation, IUpdateManagerConfiguration updateManagerSettings)
    {
      // While FreezeUI is true, both the stored configuration and the view model keep their old
      // values.
      if (updateMgr.FreezeUI == false)
      {
        this.updateManagerSettings = updateManagerSettings;
        this.SettingsViewModel.ReInitialize(updateFileInformation, updateManagerSettings);
      }

    }

    /// <summary>
    /// The display downloads folder on file explorer.
    /// </summary>
    /// <param name="sender">
    /// The sender.
    /// </param>
    /// <param name="e">
    /// The e.
    /// </param>
    private void DisplayDownloadsFolderOnFileExplorer(object sender, RoutedEventArgs e)
    {
      try
      {
        // A missing folder is silently ignored; Explorer opens only for an existing path.
        if (Directory.Exists(this.txtDownloadsLocation.Text))
        {
          Process.Start("explorer.exe", this.txtDownloadsLocation.Text);
        }
      }
      catch (Exception ex)
      {
        ExceptionHandler.LogMessage(ex, exSet_btnOpenDownloadsFolder_Click, exSet_btnOpenDownloadsFolder_Title, ErrorSeverity.Severe);

      }
    }

    /// <summary>
    /// The downloads folder path browse button_ click.
    /// </summary>
    /// <param name="sender">
    /// The sender.
    /// </param>
    /// <param name="e">
    /// The e.
    /// </param>
    private void DownloadsFolderPathBrowseButtonClick(object sender, RoutedEventArgs e)
    {
      try
      {
        var folderBrowserDialog = new FolderBrowserDialog();
        // The dialog starts in the current folder only if that folder exists; otherwise it opens
        // at its default location.
        if (Directory.Exists(this.txtDownloadsLocation.Text))
        {
          folderBrowserDialog.SelectedPath = this.txtDownloadsLocation.Text;
        }

        // The dialog result is not read. On cancel, SelectedPath keeps the preset path, so the
        // property is rewritten with the value it already holds. It stays empty only when nothing
        // was preset and nothing was picked, which the check below ignores.
        folderBrowserDialog.ShowDialog();

        if (folderBrowserDialog.SelectedPath != null)
        {
          if (!folderBrowserDialog.SelectedPath.Equals(string.Empty))
          {
            this.SettingsViewModel.DownloadsPath = folderBrowserDialog.SelectedPath;
          }
        }
      }
      catch (Exception ex)
      {
        ExceptionHandler.LogMessage(ex, exSetDowload, exSetDowload_t, ErrorSeverity.Severe);

      }
    }

    /// <summary>The display log folder on file explorer.</summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The e.</param>
    private void DisplayLogFolderOnFileExplorer(object sender, RoutedEventArgs e)
    {
      try
      {
        if (Directory.Exists(this.txtLocationForLogFiles.Text))
        {
          Process.Start("explorer.exe", this.txtLocationForLogFiles.Text);
        }
      }
      catch (Exception ex)
      {
        ExceptionHandler.LogMessage(ex, exSetLog, exSetLog_t, ErrorSeverity.Severe);

      }
    }

    /// <summary>Restores the default update server address.</summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The e.</param>
    private void DisplayServerFolderOnFileExplorer(object sender, RoutedEventArgs e)
    {
      try
      {
        // Does nothing when no configuration was supplied.
        if (updateManagerSettings != null)
        {
          this.SettingsViewModel.ServerAddress = updateManagerSettings.DefaultServerAddress;
        }
      }
      catch (Exception ex)
      {
        ExceptionHandler.LogMessage(ex, exSetDefaultServerURL, exSetDefaultServerURL_t, ErrorSeverity.Severe);

      }
    }

    /// <summary>Browses for the offline server folder.</summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The e.</param>
    private void DisplayServerFolderOnFileExplorerButtonOnClick(object sender, RoutedEventArgs e)
    {
      try
      {
        var folderBrowserDialog = new FolderBrowserDialog();
        if (Directory.Exists(this.txtOfflinePath.Text))
        {
          folderBrowserDialog.SelectedPath = this.txtOfflinePath.Text;
        }

        folderBrowserDialog.ShowDialog();
        if (folderBrowserDialog.SelectedPath != null)
        {
          if (!folderBrowserDialog.SelectedPath.Equals(string.Empty))
          {
            this.SettingsViewModel.OfflinePathAddress = folderBrowserDialog.SelectedPath;
          }
        }
      }
      catch (Exception ex)
      {
        ExceptionHandler.LogMessage(ex, exSetOfflineSerLoc, exSetOfflineSerLoc_t, ErrorSeverity.Severe);
      }
    }

    /// <summary>The display server folder on file explorer button on click 1.</summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The e.</param>
    private void DisplayServerFolderOnFileExplorerButtonOnClick1(object sender, RoutedEventArgs e)
    {
      try
      {
        if (Directory.Exists(this.txtOfflinePath.Text))
        {
          Process.Start("explorer.exe", this.txtOfflinePath.Text);
        }
      }
      catch (Exception ex)
      {
        ExceptionHandler.LogMessage(ex, exSetOfflineSer, exSetOfflineSer_t, ErrorSeverity.Severe);
      }
    }

    /// <summary>
    /// The display settings on restore settings button click.
    /// </summary>
    /// <param name="sender">
    /// The sender.
    /// </param>
    /// <param name="routedEventArgs">
    /// The routed event args.
    /// </param>
    private void DisplaySettingsOnRestoreSettingsButtonClick(object sender, RoutedEventArgs routedEventArgs)
    {
      try
      {
        // This reloads from the file information and configuration currently held by the update
        // manager. Unlike ResetUpdateManagerConfiguration, it runs whatever FreezeUI is.
        this.SettingsViewModel.ReInitialize(this.updateMgr.XMlFileManager.UpdateFileInformation, this.UpdaterConfiguration);
      }
      catch (Exception ex)
      {
        // The user sees the message before the error is logged.
        System.Windows.MessageBox.Show(Dyn_UpdateManagerUI.ErrResSettings, exSetRestoreSetMessage);
        ExceptionHandler.LogMessage(ex, exSetRestoreSet, exSetRestoreSet_t, ErrorSeverity.Severe);
      }
    }

    /// <summary>
    /// log folder path browse button_ click.
    /// </summary>
    /// <param name="sender">
    /// The sender.
    /// </param>
    /// <param name="e">
    /// The e.
    /// </param>
    private void LogFolderPathBrowseButtonClick(object sender, RoutedEventArgs e)
    {
      try
      {
        var folderBrowserDialog = new FolderBrowserDialog();
        if (Directory.Exists(this.txtLocationForLogFiles.Text))
        {
          folderBrowserDialog.SelectedPath = this.txtLocationForLogFiles.Text;
        }

        folderBrowserDialog.ShowDialog();
        if (folderBrowserDialog.SelectedPath != null)
        {
          if (!folderBrowserDialog.SelectedPath.Equals(string.Empty))
          {
            this.SettingsViewModel.LogFileLocation = folderBrowserDialog.SelectedPath;
          }
        }
      }
      catch (Exception ex)
      {
        ExceptionHandler.LogMessage(ex, exSetLogfile, exSetLogfile_t, ErrorSeverity.Severe);

      }
    }

    /// <summary>
    /// The simple radio button_checked.
    /// </summary>
    /// <param name="sender">
    /// The sender.
    /// </param>
    /// <param name="e">
    /// The e.
    /// </param>
    private void SimpleRadioButtonChecked(object sender, RoutedEventArgs e)
    {
      // Wired to the Basic radio button, it hides the uninstall tab.
      this.updateMgr.SetUninstallTabVisibility(false);
    }
    public delegate void UpdateManagerSettingsManager(UpdateManagerSettingsChangedEventArg settingsEArgs);

    /// <summary>
    /// The simple radio button_ checked.
    /// </summary>
    /// <param name="sender">
    /// The sender.
    /// </param>
    /// <param name="e">
    /// The e.
    /// </param>
    private void SimpleRadioButton_Checked(object sender, RoutedEventArgs e)
    {
      // Wired to the Advanced radio button, it shows the uninstall tab.
      this.updateMgr.SetUninstallTabVisibility(true);
    }

    /// <summary>
    /// The txt proxy port_ preview text input.
    /// </summary>
    /// <param name="sender">
    /// The sender.
    /// </param>
    /// <param name="e">
    /// The e.
    /// </param>
    private void TxtProxyPortPreviewTextInput(object sender, TextCompositionEventArgs e)
    {
      // A blank or whitespace-only proxy address blocks every typed character and shows the
      // message on each keystroke.
      if (this.txtProxyAddress.Text.TrimEnd() == string.Empty)
      {
        e.Handled = true;
        System.Windows.MessageBox.Show(Dyn_UpdateManagerUI.mEnterProxyAddress, exSetEnterProxyAddress);
      }

      // Each typed fragment must parse as an int on its own, so digits pass while letters, spaces
      // and a lone sign are rejected.
      if (!int.TryParse(e.Text, out int _))
      {
        e.Handled = true;
      }
    }

    #endregion

    /// <summary>
    /// The as ask to create directory .
    /// </summary>
    /// <param name="directoryPath">
    /// The directory path.
    /// </param>
    public bool AsktoCreateDirectory(string directoryPath)
    {
      // Returns true only for Yes; any other answer means the folder is not to be created.
      return
        System.Windows.MessageBox.Show(
          string.Format(Dyn_UpdateManagerUI.mDirectoryNotExistCreateNew, directoryPath),
          Dyn_UpdateManagerUI.tInformation,
          MessageBoxButton.YesNo) == MessageBoxResult.Yes;
    }

    /// <summary>
    /// The validate and save configuration.
    /// </summary>
    /// <returns>
    /// The <see cref="bool"/>.
    /// </returns>
    public bool ValidateAndSaveConfiguration()
    {
      bool saveConfigurationResult;
      string validationAlert = "";
      try
      {
        Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;
        // With no configuration supplied, every check is skipped and Save still runs.
        if (this.updateManagerSettings != null)
        {
          this.SettingsViewModel.UpdateValidationMessages();

          // Checks run in this order: update server, offline path, proxy port, downloads folder,
          // log folder. The first failure selects the tab holding that box, focuses it and returns
          // false without saving, so later checks never run.
          if (!this.ValidateUpdateServerAddressAndCatalog())
          {
            this.settingsTabControl.SelectedItem = this.tabPageDataSoruce;
            // Focus is queued on the dispatcher so it runs after the tab switch above takes
            // effect. A box on a tab that is not yet shown may not accept focus at once.
            this.Dispatcher.BeginInvoke((Action)(() => this.txtServerAddress.Focus()));
            return false;
          }

          if (!this.SettingsViewModel.GetOfflineServerPathValidationMessage(false, ref validationAlert))
          {
            this.settingsTabControl.SelectedItem = this.tabPageDataSoruce;
            this.Dispatcher.BeginInvoke((Action)(() => this.txtOfflinePath.Focus()));
            return false;
          }

          if (!this.SettingsViewModel.ValidatePort())
          {
            this.settingsTabControl.SelectedItem = this.tabPageDataSoruce;
            this.Dispatcher.BeginInvoke((Action)(() => this.txtProxyPort.Focus()));
            return false;
          }

          if (!this.SettingsViewModel.ValidateDownloadPathAddress(ref validationAlert))
          {
            this.settingsTabControl.SelectedItem = this.tabPageGeneral;
            this.Dispatcher.BeginInvoke((Action)(() => this.txtDownloadsLocation.Focus()));
            return false;
          }

          if (!this.SettingsViewModel.ValidateLogFileAddress())
          {
            this.settingsTabControl.SelectedItem = this.tabPageGeneral;
            this.Dispatcher.BeginInvoke((Action)(() => this.txtLocationForLogFiles.Focus()));
            return false;
          }
        }

        saveConfigurationResult = this.SettingsViewModel.Save();
      }
      catch (Exception ex)
      {
        System.Windows.MessageBox.Show(Dyn_UpdateManagerUI.ErrAppSettings, exValSaveConfig);
        ExceptionHandler.LogMessage(ex, exValSaveConfigMessage, exValSaveConfigMsg, ErrorSeverity.Severe);
        // Any exception during checks or save is reported to the user, logged, and counted as a
        // failed save.
        saveConfigurationResult = false;
      }
      finally
      {
        // The cursor reset sits in finally so it also runs on each early return from a failed
        // check, not only after Save.
        Mouse.OverrideCursor = null;
      }

      return saveConfigurationResult;
    }

    /// <summary>
    /// Validates the update server address and the update server catalog.
    /// </summary>
    /// <returns>
    /// The <see cref="bool"/>.
    /// </returns>
    private bool ValidateUpdateServerAddressAndCatalog()
    {
      bool validationResult = false;
      // Returns true only when both the address and the catalog checks pass. The warning is shown
      // only for a catalog failure; an address failure shows nothing here.
      if (this.SettingsViewModel.ValidateUpdateServerAddress())
      {
        if (this.SettingsViewModel.ValidateUpdateServerCatalog())
        {
          validationResult = true;
        }
        else
        {
          System.Windows.MessageBox.Show(
            Dyn_UpdateManagerUI.SettingsUpdateServerAddressInvalidMessage,
            Dyn_UpdateManagerUI.SettingsUpdateServerAddressInvalidCaption,
            MessageBoxButton.OK,
            MessageBoxImage.Warning);
        }
      }

      return validationResult;
    }
  }
}
