/*
 * Loads, repairs and saves the Update Manager settings, which are kept as an XML file under the
 * user's local application data folder. The constructor reads them once through
 * LoadUpdateManagerSettingsConfiguration. That method either creates the file with defaults or
 * deserializes it, normalizes the server, folder and proxy values, and writes it back when
 * anything was changed or repaired. The Configuration property returns the cached settings object,
 * and assigning it replaces the cache and rewrites the same file. Offline installation mode is
 * kept on load only when the offline folder passes IsValidOfflineConfiguration, which checks each
 * package file listed in its ConnPackage.Xml against a catalog. Failures while reading or writing
 * the file are reported through the shared exception handler instead of being thrown.
 */
using System;
using System.IO;
using System.Linq;
using DRAVEVIO.PCM.UpdateManager.ExceptionHandler;
using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL.Configurations;
using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL.Utility;
using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerInterfaces;

namespace DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL
{
  public class UpdateManagerBL : IUpdateManagerBL, IDisposable
  {
    #region class member variables

    /// <summary>
    /// DefaultServerAddress is forced to this value on every load, and it also fills empty
    /// ServerAddress values and replaces one older stored address.
    /// </summary>
    private const string OnlineProductionServerAddress = "https://toolupdate.example";
    private const string OfflineProductionServerAddress = "http://toolupdate.example";

    /// <summary>
    /// Used when a stored form width or height is zero, and on reset to defaults; both are set
    /// together even when only one of them is zero.
    /// </summary>
    private const int FormWidthDefaultValue = 660;
    private const int FormHeightDefaultValue = 1036;

    private ConfigurationManager _ConfigTool;
    /// <summary>
    /// Cached settings shared by the getter and setter; the getter reloads from disk only when this
    /// is null.
    /// </summary>
    private UpdateManagerSettingConfiguration _UMSettingsConfig;

    private ExceptionHandler.ExceptionHandler _exceptionHandler;
    #endregion class member variables

    #region class constructor and destructor

    public UpdateManagerBL()
    {
      _ConfigTool = new ConfigurationManager(); 
      _exceptionHandler = new ExceptionHandler.ExceptionHandler();
      _UMSettingsConfig = LoadUpdateManagerSettingsConfiguration();
      // LogFolder is set only after loading, so messages raised during the first load go through
      // the handler before it points at the configured log folder.
      _exceptionHandler.LogFolder = _UMSettingsConfig.LogFilesLocation;
    }
    #endregion class constructor and destructor

    #region Public Methods and Properties

    public IUpdateManagerConfiguration Configuration
    {
      set
      {
        // Null, or a value of any other IUpdateManagerConfiguration type, fails the as-cast and is
        // ignored without a message.
        UpdateManagerSettingConfiguration newUpdateManagerSettingsCofiguration = value as UpdateManagerSettingConfiguration;
        if (newUpdateManagerSettingsCofiguration != null)
        {
          // The cache is replaced before the write, so if saving fails the new settings still
          // apply for this run while the file keeps the old ones.
          _UMSettingsConfig = newUpdateManagerSettingsCofiguration;

          string configFilePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), Definitions.UPDATEMANAGERCONFIGFILENAME);

          try
          {
            UpdateManagerXMLSerializer xMLSerializer = new UpdateManagerXMLSerializer();
            xMLSerializer.SerializeUpdateManagerSettingsConfig(newUpdateManagerSettingsCofiguration, configFilePath);
          }
          catch (Exception e)
          {
            // The log folder is switched to the new settings' location first, so the failure is
            // logged where the new settings say logs go.
            _exceptionHandler.LogFolder = newUpdateManagerSettingsCofiguration.LogFilesLocation;
            _exceptionHandler.NewMessage(e, "Common Error Message", Dyn_PCMUpdateManagerBL.mWriteUpdateManagerConfigurationFailed, ErrorSeverity.Critical, true, true);
          }
        }
      }

      get
      {
        if (_UMSettingsConfig == null)
        {
          _UMSettingsConfig = LoadUpdateManagerSettingsConfiguration();
        }

        return _UMSettingsConfig;
      }
    }

    #endregion Public Methods and Properties

    #region Methods

    private UpdateManagerSettingConfiguration LoadUpdateManagerSettingsConfiguration()
    {
      UpdateManagerSettingConfiguration UMSettingsConfig = new UpdateManagerSettingConfiguration();

      string configFilePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), Definitions.UPDATEMANAGERCONFIGFILENAME);

      try
      {
        // First run: no file exists yet, so defaults are written out in full; the folder is
        // created first because the settings file is written into it.
        if (!File.Exists(configFilePath))
        {
          string UMConfigDir = Path.GetDirectoryName(configFilePath);
          if (!Directory.Exists(UMConfigDir))
          {
            Directory.CreateDirectory(UMConfigDir);
          }

          //Set default values to all members of UMSettingsConfig and serialize it to config file so that from next onwards, info about all members 
          //will be available in the config file.
          SetDefaultUpdateManagerSettingsConfiguration(UMSettingsConfig);

          UpdateManagerXMLSerializer xMLSerializer = new UpdateManagerXMLSerializer();
          xMLSerializer.SerializeUpdateManagerSettingsConfig(UMSettingsConfig, configFilePath);
        }
        else
        {
          UpdateManagerXMLSerializer xMLSerializer = new UpdateManagerXMLSerializer();
          try
          {
            UMSettingsConfig = xMLSerializer.DeserializeUpdateManagerSettingsConfig(configFilePath);

            // Offline mode is dropped and its path cleared when the stored folder fails
            // validation. This change alone does not mark the file as changed, so the file can
            // keep the old values and the check runs again on every load.
            if (UMSettingsConfig.IsOfflineInstalltionMode)
            {
              if (!IsValidServerAddressConfiguration(UMSettingsConfig))
              {
                UMSettingsConfig.IsOfflineInstalltionMode = false;
                UMSettingsConfig.OfflineServerPath = string.Empty;
              }
            }

            bool isUpdateManagerConfigFIleChanged = false;
            //Update the Server addresses as new addresses are introduced.
            if (!string.Equals(UMSettingsConfig.DefaultServerAddress, OnlineProductionServerAddress))
            {
              UMSettingsConfig.DefaultServerAddress = OnlineProductionServerAddress;
              isUpdateManagerConfigFIleChanged = true;
            }

            // Only this one older ServerAddress value is replaced by the production constant; any
            // other user-chosen address is kept.
            if (string.Equals(UMSettingsConfig.ServerAddress, "https://toolupdate.example/ToolDev"))
            {
              UMSettingsConfig.ServerAddress = OnlineProductionServerAddress;
              isUpdateManagerConfigFIleChanged = true;
            }

            //This code is for the first time initialization. After first time initialization, 
            // LogFilesLocation will get the default value fro the definition of UpdateManagerSettingsConfiguration class.

            if (UMSettingsConfig.LogFilesLocation == null)
            {
              // Only null is handled here, and an empty location is left to RepairEmptySettings
              // below. Both folders are reset together, so a custom download folder is replaced
              // whenever the log folder is null.
              string communPCMFolderName = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"DRAVEVIO\PCM\");

              UMSettingsConfig.SparedFilesLocation = Path.Combine(communPCMFolderName, "DownloadedFiles");
              UMSettingsConfig.LogFilesLocation = Path.Combine(communPCMFolderName, "UpdateManager");
              isUpdateManagerConfigFIleChanged = true;
            }

            // A stored proxy choice of None is derived from the other proxy fields: the AutoDetect
            // flag wins, then a non-empty ProxyAddress gives Manual, and otherwise Default
            // applies. For example, ProxyAutoDetect false with ProxyAddress set gives Manual.
            if (UMSettingsConfig.CurrentProxySetting == ProxySettings.None)
            {
              if (UMSettingsConfig.ProxyAutoDetect)
              {
                UMSettingsConfig.CurrentProxySetting = ProxySettings.AutoDetect;
              }
              else
              {
                if (!string.IsNullOrEmpty(UMSettingsConfig.ProxyAddress))
                {
                  UMSettingsConfig.CurrentProxySetting = ProxySettings.Manual;
                }
                else
                {
                  UMSettingsConfig.CurrentProxySetting = ProxySettings.Default;
                }
              }

              isUpdateManagerConfigFIleChanged = true;
            }

            // One write covers all the corrections above; nothing is written when the stored file
            // needed none of them.
            if (isUpdateManagerConfigFIleChanged)
            {
              xMLSerializer.SerializeUpdateManagerSettingsConfig(UMSettingsConfig, configFilePath);
            }

            // This size correction comes after the save, so it reaches disk only if
            // RepairEmptySettings later triggers a save or the settings are assigned through the
            // Configuration setter.
            if (UMSettingsConfig.FormWidth == 0 || UMSettingsConfig.FormHeight == 0)
            {
              UMSettingsConfig.FormHeight = FormHeightDefaultValue;
              UMSettingsConfig.FormWidth = FormWidthDefaultValue;
            }

            // Recomputed on every load from LogFilesLocation, so any stored value is never used.
            // An empty LogFilesLocation yields the relative path OfflineInstall until the repair
            // below rebuilds both.
            UMSettingsConfig.OfflineInstallLogFilePath = Path.Combine(UMSettingsConfig.LogFilesLocation, "OfflineInstall");

            // A repair is saved and reported as damaged settings. RepairEmptySettings also creates
            // the working folders, which can throw into the catch below.
            bool wasRepaired = RepairEmptySettings(UMSettingsConfig);
            if (wasRepaired)
            {
              xMLSerializer.SerializeUpdateManagerSettingsConfig(UMSettingsConfig, configFilePath);
              _exceptionHandler.NewMessage(null, "Common Error Message", Dyn_PCMUpdateManagerBL.mReadDamagedUMConfiguration, ErrorSeverity.Critical, true, true);
            }

            CorrectNocullDataForActivatedUMCollectionsList(UMSettingsConfig);
          }
          catch (Exception e)
          {
            // Any failure after the file exists, including one that cannot be deserialized, resets
            // the settings to defaults and overwrites the file. If deserialization succeeded, the
            // defaults are written onto the loaded object, so non-null selection lists keep their
            // read values.
            _exceptionHandler.NewMessage(e, "Common Error Message", Dyn_PCMUpdateManagerBL.mReadUMConfiguration, ErrorSeverity.Critical, true, true);
            SetDefaultUpdateManagerSettingsConfiguration(UMSettingsConfig);
            xMLSerializer.SerializeUpdateManagerSettingsConfig(UMSettingsConfig, configFilePath);
          }
        }
      }
      catch (Exception e)
      {
        // Reached when creating the folder, writing the file, or the recovery write above fails;
        // the object returned may then be only partly initialized.
        _exceptionHandler.NewMessage(e, "Common Error Message", Dyn_PCMUpdateManagerBL.mReadWriteUpdateManagerConfiguration, ErrorSeverity.Critical, true, true);
      }

      return UMSettingsConfig;
    }

    /// <summary>
    /// Returns false for an empty path or a folder that does not exist; otherwise the result comes
    /// from IsValidOfflineConfiguration.
    /// </summary>
    private bool IsValidServerAddressConfiguration(UpdateManagerSettingConfiguration umSettingConfig)
    {
      if(string.IsNullOrEmpty(umSettingConfig.OfflineServerPath))
      {
        return false;
      }

      if(!string.IsNullOrEmpty(umSettingConfig.OfflineServerPath)&&(!Directory.Exists(umSettingConfig.OfflineServerPath)))
      {
        return false;
      }

      if(!string.IsNullOrEmpty(umSettingConfig.OfflineServerPath))
      {
        return IsValidOfflineConfiguration(umSettingConfig);
      }

      return true;
    }

    /// <summary>
    /// Each package named in ConnPackUpdateFiles must exist under the comptool subfolder of the
    /// offline path and pass the catalog's IsValidXml check, and the first failure returns false. A
    /// null configuration or list counts as valid. For example, with names a and b where b is
    /// missing, the loop returns false on b.
    /// </summary>
    private bool IsValidConnPackUpdateFiles(UpdateManagerUpdateFilesConfiguration_v2 updateFilesConfig, UpdateManagerSettingConfiguration umSettingConfig, CryptCatalogInfo catalog)
    {
      if((updateFilesConfig != null)
        &&(updateFilesConfig.ConnPackUpdateFiles != null))
      {
        foreach(string connPackageName in updateFilesConfig.ConnPackUpdateFiles.Select(s => s.Name))
        {
          string connPackageFile = umSettingConfig.OfflineServerPath + @"\comptool" + Path.DirectorySeparatorChar + connPackageName;

          if (!File.Exists(connPackageFile)||(!catalog.IsValidXml(connPackageFile)))
          {
            return false;
          }
        }
      }

      return true;
    }

    /// <summary>
    /// Same check as IsValidConnPackUpdateFiles, applied to UpdateFiles and the guitool subfolder.
    /// </summary>
    private bool IsValidUpdateFiles(UpdateManagerUpdateFilesConfiguration_v2 updateFilesConfig, UpdateManagerSettingConfiguration umSettingConfig, CryptCatalogInfo catalog)
    {
      if ((updateFilesConfig != null)
        && (updateFilesConfig.UpdateFiles != null))
      {
        foreach (string connPackageName in updateFilesConfig.UpdateFiles.Select(s => s.Name))
        {
          string connPackageFile = umSettingConfig.OfflineServerPath + @"\guitool" + Path.DirectorySeparatorChar + connPackageName;

          if (!File.Exists(connPackageFile) || (!catalog.IsValidXml(connPackageFile)))
          {
            return false;
          }
        }
      }

      return true;
    }


    private bool IsValidOfflineConfiguration(UpdateManagerSettingConfiguration umSettingConfig)
    {
      try
      {
        if (Directory.Exists(umSettingConfig.OfflineServerPath + @"\comptool"))
        {
          UpdateManagerXMLSerializer UMXmlSerializerObj = new UpdateManagerXMLSerializer();
          // The catalog file lives in the comptool subfolder and is used both to read
          // ConnPackage.Xml and to check every listed package file.
          CryptCatalogInfo catalog = new CryptCatalogInfo(Path.Combine(umSettingConfig.OfflineServerPath + @"\comptool", ApplicationDataInformation.LocalCatalaogueFileName));
          // Without ConnPackage.Xml at the root of the offline path there is no list to check, so
          // the folder is rejected.
          if (File.Exists(umSettingConfig.OfflineServerPath + @"\ConnPackage.Xml"))
          {
            var updateFilesConfig = UMXmlSerializerObj.DeserializeUpdateFile_v2InformationConfig(umSettingConfig.OfflineServerPath + @"\ConnPackage.Xml", catalog);
            if (IsValidConnPackUpdateFiles(updateFilesConfig, umSettingConfig, catalog))
            {
              if (IsValidUpdateFiles(updateFilesConfig, umSettingConfig, catalog))
              {
                return true;
              }
            }

            return false;
          }
          else
          {
            return false;
          }
        }
      }
      catch (Exception e)
      {
        // Any exception, such as an unreadable catalog or package list, is logged and the folder
        // is treated as invalid.
        _exceptionHandler.NewMessage(e, "Common Error Message", "IsValidOfflineConfiguration failed...", ErrorSeverity.Critical, false, true);
        return false;
      }

      return true;
    }

    /// <summary>
    /// Overwrites every setting with its default, including the user's server and proxy choices
    /// (a missing selection list becomes an empty one), and makes sure the working folders exist.
    /// </summary>
    private void SetDefaultUpdateManagerSettingsConfiguration(UpdateManagerSettingConfiguration UMSettingsConfig)
    {
      UMSettingsConfig.AutomaticUpdates = false;
      UMSettingsConfig.FormWidth = FormWidthDefaultValue;
      UMSettingsConfig.FormHeight = FormHeightDefaultValue;
      UMSettingsConfig.IsMaximized = false;

      UMSettingsConfig.DefaultServerAddress = OnlineProductionServerAddress;
      UMSettingsConfig.ServerAddress = OnlineProductionServerAddress;
      UMSettingsConfig.SpareDownloadedFiles = true;
      UMSettingsConfig.LatestProductName = string.Empty;

      string communPCMFolderName = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"DRAVEVIO\PCM\");

      UMSettingsConfig.SparedFilesLocation = Path.Combine(communPCMFolderName, "DownloadedFiles");
      UMSettingsConfig.LogFilesLocation = Path.Combine(communPCMFolderName, "UpdateManager");
      UMSettingsConfig.OfflineInstallLogFilePath = Path.Combine(UMSettingsConfig.LogFilesLocation, "OfflineInstall");
      UMSettingsConfig.OfflineServerPath = string.Empty;
      UMSettingsConfig.IsOfflineInstalltionMode = false;

      UMSettingsConfig.CurrentProxySetting = ProxySettings.Default;
      CorrectNocullDataForActivatedUMCollectionsList(UMSettingsConfig);

      CreateUMDependentFolders(UMSettingsConfig);
    }

    /// <summary>
    /// checks for empty settings in the Update Manager configuration and sets with default values accordingly
    /// </summary>
    /// <param name="configurations"> Update Manager configuration</param>
    private bool RepairEmptySettings(UpdateManagerSettingConfiguration configurations)
    {
      // Only the ServerAddress, log folder and download folder repairs set the flag. An empty
      // DefaultServerAddress is filled without causing a save or message.
      bool configNeedsRepair = false;

      if (configurations.DefaultServerAddress == null || configurations.DefaultServerAddress == string.Empty)
      {
        configurations.DefaultServerAddress = OnlineProductionServerAddress;
      }

      if (configurations.ServerAddress == null || configurations.ServerAddress == string.Empty)
      {
        configurations.ServerAddress = OnlineProductionServerAddress;

        // Both addresses end up equal to the production constant.
        configurations.DefaultServerAddress = configurations.ServerAddress;
        configNeedsRepair = true;
      }

      if (configurations.LogFilesLocation == null || configurations.LogFilesLocation == string.Empty)
      {
        string communPCMFolderName = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"DRAVEVIO\PCM\");

        configurations.LogFilesLocation = Path.Combine(communPCMFolderName, "UpdateManager");
        // The offline install log path is rebuilt together with the log folder because it is
        // derived from it.
        configurations.OfflineInstallLogFilePath = Path.Combine(configurations.LogFilesLocation, "OfflineInstall");
        configNeedsRepair = true;
      }

      if (configurations.SparedFilesLocation == null || configurations.SparedFilesLocation == string.Empty)
      {
        string communPCMFolderName = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"DRAVEVIO\PCM\");

        configurations.SparedFilesLocation = Path.Combine(communPCMFolderName, "DownloadedFiles");
        configNeedsRepair = true;
      }

      // Runs even when nothing was repaired, so loading recreates deleted working folders each
      // time.
      CreateUMDependentFolders(configurations);

      return configNeedsRepair;
    }

    /// <summary>
    /// Creates the log, download and offline-install log folders if missing.
    /// Directory.CreateDirectory builds any missing parent folders too, and throws on a null or
    /// empty path, which callers leave to their catch blocks.
    /// </summary>
    private void CreateUMDependentFolders(UpdateManagerSettingConfiguration UMSettingsConfig)
    {
      if (!Directory.Exists(UMSettingsConfig.LogFilesLocation))
      {
        Directory.CreateDirectory(UMSettingsConfig.LogFilesLocation);
      }
      if (!Directory.Exists(UMSettingsConfig.SparedFilesLocation))
      {
        Directory.CreateDirectory(UMSettingsConfig.SparedFilesLocation);
      }
      if (!Directory.Exists(UMSettingsConfig.OfflineInstallLogFilePath))
      {
        Directory.CreateDirectory(UMSettingsConfig.OfflineInstallLogFilePath);
      }
    }

    /// <summary>
    /// Replaces each null selection list with an empty array and leaves non-null lists untouched,
    /// so readers of the settings get empty arrays instead of null.
    /// </summary>
    private void CorrectNocullDataForActivatedUMCollectionsList(UpdateManagerSettingConfiguration UMSettingsConfig)
    {
      if (UMSettingsConfig.SelectedDocumentationLanguages == null)
      {
        UMSettingsConfig.SelectedDocumentationLanguages = new string[0];
      }

      if (UMSettingsConfig.SelectedLanguages == null)
      {
        UMSettingsConfig.SelectedLanguages = new string[0];
      }

      if (UMSettingsConfig.SelectedPreConfigurations == null)
      {
        UMSettingsConfig.SelectedPreConfigurations = new string[0];
      }
    }
    #endregion Methods

    #region IDisposable Members

    /// <summary>
    /// Public implementation of Dispose pattern callable by consumers. 
    /// </summary>
    public void Dispose()
    {
    }
    #endregion
  }
}
