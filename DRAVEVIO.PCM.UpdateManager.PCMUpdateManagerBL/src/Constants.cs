namespace DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL
{
    /// <summary>
    /// Fixed names the update manager's parts share: folders, file names and placeholders.
    /// </summary>
    public static class Constants
    {
        #region Silent install (PCMUpdateManagerUI's ArgumentsManager, InstallConnpacksFromPCM)
        /// <summary>
        /// The markers UpdateManager.exe routes a silent install by: both are removed from the
        /// argument list, and the token after FromPcm600 is the tool's registry version
        /// ("-e PCM600 REF615").
        /// </summary>
        public const string ConnpackManifestParameter = "-e";
        public const string ConnpackManifestArgument = "-Silent";
        public const string FromPcm600 = ConnpackManifestParameter;
        /// <summary>
        /// Text the version token holds: the tool's key name under Definitions.ProductsPath.
        /// </summary>
        public const string PCMVersion = PCMUpdateManagerInterfaces.Definitions.ProductName;
        /// <summary>
        /// Patterns stripped from names before they are compared, the same as the connpack
        /// selection (CommandSelectionManager) strips, so both pick the same products.
        /// </summary>
        public const string TextAndUnderscore = RegexPattern.ProtAndCtrl;
        public const string TextAndNumbersAndUnderscore = RegexPattern.ProtAndCtrl;
        public const string TextLargerThanOneNumbersUnderscore = RegexPattern.Dra;
        /// <summary>
        /// Under a connpack root key: the hotfix subkey, which is no connpack; and the values of a
        /// version key holding the installed version and marking a copy installed elsewhere.
        /// </summary>
        public const string HotfixValue = "HotFix";
        public const string InstalledCPVersionValue = PCMUpdateManagerInterfaces.Definitions.ProductVersion;
        public const string InstalledInCustomerLocationValue = "InstalledInCustomerLocation";
        /// <summary>
        /// Log texts and the message box caption of the silent install.
        /// </summary>
        public const string SuccessfullyProcessedArguments = "Arguments received";
        public const string ArgumentsManagerDeserialiseException = "Reading the connpacks to install failed";
        public const string ArgumentsManagerDeserialiseExceptionXml = "Reading the request file failed";
        public const string strUpdateManagerCaption = "PCM Update Manager";
        #endregion

        #region News
        /// <summary>
        /// Folder, under the news images folder, holding images cached for offline display. A
        /// cached image is named media type + NewsImageFilePath + news counter + ".jpg".
        /// </summary>
        public const string NewsImagesFolder = "Cache";
        public const string NewsImageFilePath = "_";
        /// <summary>
        /// Placeholder in a news item's media tag that is replaced by the media link.
        /// </summary>
        public const string ImageSourceParameter = "{source}";
        #endregion

        #region Export and import
        /// <summary>
        /// Folders under SparedFilesLocation that hold the download-only commands of an export:
        /// PCM products, SAB products, general products and update manager updates.
        /// </summary>
        public const string ExportPackageCacheFile = "ExportPackageCache";
        public const string UMPackageFolder = "UMPackages";
        public const string UMCommandsFolder = "UMCommands";
        public const string ExportPackageCacheFolder = "ExportPackageCacheUMUpdates";
        /// <summary>
        /// The catalog and the update file list in a package's ExportPackage folder: the same files
        /// as in the local "Update Files" folder, under the same names.
        /// </summary>
        public const string UpdateCheckSumFile = PCMUpdateManagerInterfaces.Definitions.UpdateCatalogFileName;
        public const string DownloadUpdateFile = "UpdateManagerFileVersion.xml";
        /// <summary>
        /// Separators of remote paths: a remote file path is written with backward slashes.
        /// </summary>
        public const string ForewardSlash = "/";
        public const string BackwardSlash = @"\";
        #endregion

        #region Download and install
        /// <summary>
        /// Windows Installer property that names a package's response file.
        /// </summary>
        public const string ResponseFile = "RESPONSEFILE";
        /// <summary>
        /// Format of one byte of a package's SHA-256 hash as the update files write it.
        /// </summary>
        public const string Hex_Format_String = "x2";
        /// <summary>
        /// Extension of the installer log written beside a package.
        /// </summary>
        public const string PackageLogExtension = ".log";
        /// <summary>
        /// Disk space an installed package takes, as a multiple of its download size.
        /// </summary>
        public const double Uncompressed_Size_Ratio = 3;
        /// <summary>
        /// A variant's folder is its VariantType with ApplicationPathSeparator replaced by
        /// OverallPathSeparator, for install as for uninstall ("BaseVariant" gives "Base_").
        /// </summary>
        public const string ApplicationPathSeparator = "Variant";
        public const string OverallPathSeparator = "_";
        #endregion
    }
}
