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

    }
}
