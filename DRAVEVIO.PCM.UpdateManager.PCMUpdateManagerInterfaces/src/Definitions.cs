using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerInterfaces
{
    /// <summary>
    /// Centralizes the definition of constants.
    /// Do not bloat this class with more definitions. Create new classes for the other definitions.
    /// </summary>
    [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Earlier approved.")]
    public static class Definitions
    {
        /// <summary>
        /// This is a relative path ending in a delimiter, so it can be prefixed directly. For
        /// example, ConfigurationFile becomes DRAVEVIO\UpdateManager\configuration.xml.
        /// </summary>
        public const string AppDataPath = @"DRAVEVIO\UpdateManager\";
        public const string DefaultLogFolderName = "Log";
        public const string DefaultDataFolderName = "Downloads";
        public const string DefaultOfflineInstallFolder = "Offline Install Log";
        /// <summary>
        /// No trailing delimiter here, unlike AppDataPath. Add PathDelimiter before appending a
        /// file name.
        /// </summary>
        public const string LogFolderPath = @"DRAVEVIO\UpdateManager\" + Definitions.DefaultLogFolderName;
        public const string ConnpackListFile = Definitions.AppDataPath + @"ConnPackList.xml";
        public const string ConfigurationFile = Definitions.AppDataPath + "configuration.xml";
        public const string UpdateManagerMutexName = @"COM.DRAVEVIO.PCM.UPDATEMANAGER";
        public const string UpdateManagerInstallMissingConnpacksMutexName = @"DRAVEVIO.PCM.UPDATEMANAGER.INSTALLMISSINGCPS";
        public const string UMUpdateEngineSemaphoreName = "DRAVEVIO.PCM.UpdateManager.SolleLix";
        /// <summary>
        /// ProductList.Serialize and Deserialize lock on this name. Every process that touches the
        /// file must use the same value.
        /// </summary>
        public const string SerializationMutexName = @"COM.DRAVEVIO.PCM.UPDATEMANAGER.SETACTIVECONNPACKLIST";

        /// <summary> Settings applicable to a single product. </summary>
        public const string ProductName = "PCM600";

        public const string UpdateManagerExeName = "UpdateManager.exe";
        public const string UpdateManagerUpdateEngineExeName = "SolleLix.exe";
        public const string UpdateManagerRegistryKeyPath = @"Software\DRAVEVIO\Products\UPDATE_MANAGER";
        /// <summary>
        /// The leading delimiter means this is appended to a base folder that has no trailing
        /// delimiter.
        /// </summary>
        public const string UpdateManagerInstallationDirPath = @"\DRAVEVIO\UpdateManager_2\UpdateManager.exe";
        public const string CONPACKSDIRKEY = @"Software\DRAVEVIO\Products\SA Connectivity Packages";
        public const string ApplicationName = "Update Manager";

        /// <summary> Settings applicable to the entire company. </summary>
        public const string CompanyName = "DRAVEVIO";
        public const string ProductsPath = @"Software\DRAVEVIO\Products";
        public const string HelpFilePath = @".\Help\Update Manager.chm";
        /// <summary>
        /// This value equals UpdateFilesLocation + PathDelimiter + UpdateMasterFileName. Keep the
        /// three in step if one changes.
        /// </summary>
        public const string MasterFileLocationV2 = @"\Update Files\UpdateManagerFileVersion_v2.xml";
        public const string UpdateFilesLocation = @"\Update Files";
        public const string RegUninstallPath = @"Software\Microsoft\Windows\CurrentVersion\Uninstall";
        public const string RegistryEntryOf650 = @"REx 650";
        public const string RegistryEntryOf670 = @"REx 670";
        public const string IEDConnectivityPackageDir = "IEDConnPack";
        public const string SAB600ProductName = "SAB600";
        public const string ConnPackVersionIEDTypeFileName = "ConnPackVersionIEDTypeMapping.xml";
        public const string UpdateMasterFileName = "UpdateManagerFileVersion_v2.xml";
        public const string SupportsUpdateManager = "UpdateManagerSupported";
        public const string UpdateXMLDirPathKey = "UpdateXMLFileDirectory";
        /// <summary>
        /// This is a verbatim literal, so each doubled backslash stays as two characters in the
        /// value.
        /// </summary>
        public const string UpdateManagerRegisteryPath = @"Software\\DRAVEVIO\\Products\\Update_Manager";
        public const string JobNamePrefix = "DRAVEVIO_";
        public const string TestConnectionFileName = "Test.txt";
        public const string UpdateCatalogFileName = "UpdateManagerXML.cat";
        public const string PathDelimiter = @"\";
        public const string DRAVEVIOLegalName = "CN=DRAVEVIO Example Systems Ltd";
        public const string DRAVEVIOTestCertName = "CN=ABBPCM600TEST";
        /// <summary>
        /// The reference is readonly but the list can still be modified. Its single entry has the
        /// same value as CONPACKSDIRKEY.
        /// </summary>
        public static readonly List<string> connPacksRegistryKeyPaths = new List<string>{@"Software\DRAVEVIO\Products\SA Connectivity Packages" };

        #region Connectivity package configuration
        /// <summary>
        /// The connpack list (a ProductList) under the machine-wide application data folder. The
        /// connectivity package manager reads and writes the same file.
        /// </summary>
        public const string CONFIGFILENAME = @"DRAVEVIO\Power_Systems\ConnectivityPackages\PCM\ConnectivityPackageManagerLists.xml";
        /// <summary>
        /// The update manager settings file under the user's local application data folder; the
        /// one file UpdateManagerBL loads and saves.
        /// </summary>
        public const string UPDATEMANAGERCONFIGFILENAME = Definitions.AppDataPath + "UpdateManager.xml";
        public const string CONNPACK_IED_TYPE_MAPPING_FILE_PATH_RELATIVE = Definitions.ConnPackVersionIEDTypeFileName;
        public const string CATALOG_FILE_PATH_RELATIVE = Definitions.UpdateCatalogFileName;
        /// <summary>
        /// Installed tools are the subkeys of this key that hold an Installed value of "1"; web
        /// tools sit one level deeper, under webConfigurationToolReg.
        /// </summary>
        public const string toolsRegistryKeyPath = Definitions.ProductsPath;
        public const string webConfigurationToolReg = "WebConfigurationTools";
        public const string CimToolUpdateDirectory = @"DRAVEVIO\Power_Systems\ConnectivityPackages\CIMTool";
        public const string backSlash = Definitions.PathDelimiter;
        public const string UpdateManagerName = Definitions.ApplicationName;

        /// <summary> Value names of a tool key. </summary>
        public const string activatedValueName = "Activated";
        public const string autoActivationValueName = "SetLatestConnectivityPackages";
        public const string toolHardActivationOverride = "HardActivationOverride";

        /// <summary> Key and value names under a connectivity package version key. </summary>
        public const string details = "Details";
        public const string toBeActivated = "ToBeActivated";
        public const string alreadyActivated = "AlreadyActivated";
        public const string ProductVersion = "ProductVersion";
        public const string Description = "Description";
        public const string Status = "Status";
        public const string BuildNumber = "BuildNumber";
        public const string IsInvisible = "IsInvisible";
        public const string ConnPackString = "ConnPackString";
        public const string connPackTypeValue = Definitions.ConnPackString;
        public const string WebToolVersion = "WebToolVersion";
        public const string Is64BitComp = "Is64BitComp";
        public const string Is64BitCompatibleValueName = "Is64BitCompatible";
        public const string IsDigitalSigned = "IsDigitallySigned";
        public const string ComponentName = "ComponentName";
        public const string IED_REL_VERSION_REGKEY = "ReleaseVersion";
        public const string IED_DISPLAY_NAME_REGKEY = "DisplayName";

        /// <summary> Packages whose versions carry the mapped library versions. </summary>
        public const string IEC_LIBRARY = "IEC61850_Library";
        public const string ARCH = "ARCH";
        public const string None = "None";
        /// <summary> Appended to a variant name that groups several variants. </summary>
        public const string treeViewGroupingExtension = "*";

        /// <summary>
        /// Registry values compared with these: the "on" value is also the default of the
        /// auto-activation value; yesValue is compared with an upper-cased value and zeroValue
        /// with a lower-cased one.
        /// </summary>
        public const string setLatestConnectivityPackagesValue = "1";
        public const string isInvisibleValue = "1";
        public const string nullValue = "";
        public const string yesValue = "YES";
        public const string zeroValue = "0";

        /// <summary> Keys of the activation status lists its caller hands in. </summary>
        public const string NOTDEPLOYED = "not-installed-list";
        public const string DPLOYED = "active-list";
        #endregion

    }
}
