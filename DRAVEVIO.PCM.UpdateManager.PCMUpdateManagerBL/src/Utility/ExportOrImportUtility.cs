/*
 * Collects the local update files a user picked for export or import, checks a package against its
 * checksum catalog, builds keyed download and install commands for the picked updates, and copies
 * the files on a background thread while raising events. The product configurations passed to a
 * GetSelectedItems entry point are kept in fields, and the private selection helpers read them
 * together with selectedScreenInUM. They fill the shared updateFilesList, size and item counters
 * through AddFilesToExportFilesList. ValidateExportAndImportPath must succeed before listing,
 * because it sets SourceFolderPath, which the listing and CopyFiles both read. Export and
 * ImportAndInstall chain validation, listing and copying inside RunExportOrImport.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using DRAVEVIO.PCM.UpdateManager.ExceptionHandler;
using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL.Configurations;
using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerInterfaces;

namespace DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL.Utility
{
    /// <summary>
    /// This class is used for doing the export and import updates operation.
    /// </summary>
    public class ExportOrImportUtility
    {
        /// <summary>
        /// Relative to SparedFilesLocation. The resulting destinationImagesDir is the root under
        /// which GetConnPackDownloadInstallCommands places each IED product's commands, in a
        /// sub-folder named after its IEDType. The constructor does not create this folder; only
        /// paths below it are computed.
        /// </summary>
        private const string NewsImagesRelativeDir = @"NewsUpdates\Images";

        #region Private Variables

        /// <summary>
        /// Set through the property or by a successful ValidateExportAndImportPath, which stores
        /// the destination it checked.
        /// </summary>
        private string destinationFolderPath;

        /// <summary>
        /// The five configuration fields below are replaced on every GetSelectedItems entry call
        /// and read by the private selection helpers. A null configuration, or a null Products
        /// array in it, makes the matching helper return without adding anything.
        /// </summary>
        private PCMProductConfiguration pcmProductUpdatesInformation;
        private SABProductConfiguration sabProductUpdatesInformation;
        private PCMConnPackDependencyMatrixConfiguration connPackAndIEDProductsUpdatesInformation;
        private GeneralProductUpdatesConfiguration productUpdatesInformation;
        private IUpdateManagerConfiguration updateManagerConfiguration;
        private UpdateManagerUpdatesConfiguration updatesInformation;
        /// <summary>
        /// A new list is created by each GetSelectedItems entry call and returned to the caller.
        /// Until the first such call it is null, and AddFilesToExportFilesList then adds nothing.
        /// </summary>
        private List<string> updateFilesList;
        /// <summary>
        /// Both counters are reset to zero by each GetSelectedItems entry call and grown only by
        /// AddFilesToExportFilesList. Files taken in by a whole-directory listing, such as the
        /// installer folders, are not counted.
        /// </summary>
        private long sizeOfSelectedFilesToExportOrImport;
        private int numberOfItemsToBeImportedOrExported = 0;
        /// <summary>
        /// The four command directories below are fixed in the constructor, each under
        /// SparedFilesLocation. GetExportDownloadInstallCommands uses them as the root path of each
        /// product group's commands.
        /// </summary>
        private string generalCommandsDir;
        private string destinationImagesDir;
        private string sabCommandsDir;
        private string umUpdateCommandsDir;
        private ExceptionHandler.ExceptionHandler exceptionHandler;
        /// <summary>
        /// ValidateExportAndImportPath overwrites this on success. GetSelectedItemsToExport and
        /// GetSelectedItemsToImport list installer and image folders below it, and CopyFiles strips
        /// it from each file path to keep the file's relative place.
        /// </summary>
        private string sourceFolderPath;
        /// <summary>
        /// This field picks which selection flag counts during file listing. Expert reads
        /// IsSelectedInExportUpdates, Recommended reads IsSelected or the recommended flags, and CP
        /// reads the conn pack flags. The command-building methods do not read it; they test only
        /// IsSelectedInExportUpdates.
        /// </summary>
        private SelectedScreen selectedScreenInUM;

        #endregion

        /// <summary>
        /// Gets the download destination folder path.
        /// </summary>
        /// <value>The download destination folder path.</value>
        public string DestinationFolderPath
        {
            get { return destinationFolderPath; }
            set { destinationFolderPath = value; }
        }

        /// <summary>
        /// Gets the source folder path.
        /// </summary>
        /// <value>The source folder path.</value>
        public string SourceFolderPath
        {
            get { return sourceFolderPath; }
            set { sourceFolderPath = value; }
        }

        /// <summary>
        /// Gets or sets the selected screen in UM.
        /// </summary>
        /// <value>The selected screen in UM.</value>
        public SelectedScreen SelectedScreenInUM
        {
            get
            {
                return selectedScreenInUM;
            }
            set
            {
                selectedScreenInUM = value;
            }
        }
        /// <summary>
        /// Gets the size of selected files to export or import.
        /// </summary>
        /// <value>The size of selected files to export or import.</value>
        public long SelectedExportOrImportFilesSize
        {
            // This holds only the bytes of files added through AddFilesToExportFilesList.
            // RunExportOrImport computes its own total over every listed file for the disk space
            // check.
            get { return sizeOfSelectedFilesToExportOrImport; }
            set { sizeOfSelectedFilesToExportOrImport = value; }
        }

        /// <summary>
        /// Gets the number of Items to be exported or imported.
        /// </summary>
        /// <value>The number of items to be imported or exported.</value>
        public int NumberOfItemsToBeExportedOrImported
        {
            get { return numberOfItemsToBeImportedOrExported; }
            set { numberOfItemsToBeImportedOrExported = value; }
        }

        /// <summary>
        /// The constructor replaces this with SparedFilesLocation combined with
        /// Constants.ExportPackageCacheFile. GetExportDownloadInstallCommands then uses it as the
        /// root path for the PCM product commands.
        /// </summary>
        private string pcmCommandsDir = string.Empty;

        /// <summary>
        /// Initializes a new instance of the <see cref="ExportOrImportUtility"/> class.
        /// </summary>
        /// <param name="currentConfiguration">The current configuration.</param>
        public ExportOrImportUtility(IUpdateManagerConfiguration currentConfiguration)
        {
            // The configuration is kept for the later reads of SelectedLanguages, the
            // documentation and pre-configuration selections, ACTTemplateDownload and the offline
            // installation mode flag.
            updateManagerConfiguration = currentConfiguration;

            // The command folders are all derived from SparedFilesLocation. If that property is
            // null, Path.Combine throws here and no instance is created.
            destinationImagesDir = Path.Combine(currentConfiguration.SparedFilesLocation, NewsImagesRelativeDir);
            sabCommandsDir = Path.Combine(currentConfiguration.SparedFilesLocation, Constants.UMPackageFolder);
            generalCommandsDir = Path.Combine(currentConfiguration.SparedFilesLocation, Constants.UMCommandsFolder);
            umUpdateCommandsDir = Path.Combine(currentConfiguration.SparedFilesLocation, Constants.ExportPackageCacheFolder);
            pcmCommandsDir = Path.Combine(currentConfiguration.SparedFilesLocation, Constants.ExportPackageCacheFile);

            exceptionHandler = new ExceptionHandler.ExceptionHandler();
            // Every failure that this class catches and logs is written into the configured log
            // folder.
            exceptionHandler.LogFolder = updateManagerConfiguration.LogFilesLocation;

            // pcmCommandsDir is created as a directory and is later used as the folder for PCM
            // commands.
            if (!Directory.Exists(pcmCommandsDir)) Directory.CreateDirectory(pcmCommandsDir);
            if (!Directory.Exists(sabCommandsDir)) Directory.CreateDirectory(sabCommandsDir);
            if (!Directory.Exists(generalCommandsDir)) Directory.CreateDirectory(generalCommandsDir);
            if (!Directory.Exists(umUpdateCommandsDir)) Directory.CreateDirectory(umUpdateCommandsDir);
            // Export copies the update XML files and the checksum file into this ExportPackage
            // folder. File.Copy does not create missing folders, so the folder has to exist before
            // any export starts.
            if (!Directory.Exists(currentConfiguration.SparedFilesLocation + @"\ExportPackage")) Directory.CreateDirectory(currentConfiguration.SparedFilesLocation + @"\ExportPackage");
        }

        /// <summary>
        /// Gets the selected items to export.
        /// </summary>
        /// <param name="pcmProducts">The PCM products.</param>
        /// <param name="sabProducts">The sab products.</param>
        /// <param name="iedProducts">The ied products.</param>
        /// <param name="generalUpdates">The general updates.</param>
        /// <param name="umUpdates">The um updates.</param>
        /// <returns></returns>
        public List<string> GetSelectedItemsToExport(PCMProductConfiguration pcmProducts, SABProductConfiguration sabProducts, PCMConnPackDependencyMatrixConfiguration iedProducts, GeneralProductUpdatesConfiguration generalUpdates, UpdateManagerUpdatesConfiguration umUpdates)
        {
            // A fresh list is used each time, so a list returned by an earlier call is not changed
            // by this one. The counters are reset below for the same reason.
            updateFilesList = new List<string>();
            connPackAndIEDProductsUpdatesInformation = iedProducts;
            sabProductUpdatesInformation = sabProducts;
            pcmProductUpdatesInformation = pcmProducts;

            numberOfItemsToBeImportedOrExported = 0;
            productUpdatesInformation = generalUpdates;
            sizeOfSelectedFilesToExportOrImport = 0;

            updatesInformation = umUpdates;
            // The helpers run in a fixed order: PCM, SAB, general products, update manager
            // updates, then IED. An exception in any of them skips the ones after it and is logged
            // below, and the partly filled list is still returned. The IED helper catches and logs
            // its own failures.
            try
            {
                // Every file in ProductInstallers is added directly and is not counted in the size
                // or item count.
                if (Directory.Exists(SourceFolderPath + @"\ProductInstallers")) updateFilesList.AddRange(Directory.GetFiles(SourceFolderPath + @"\ProductInstallers", @"*", System.IO.SearchOption.AllDirectories));
                if (Directory.Exists(SourceFolderPath + @"\SABProductInstallers")) updateFilesList.AddRange(Directory.GetFiles(SourceFolderPath + @"\SABProductInstallers", @"*", System.IO.SearchOption.AllDirectories));
                // AddFilesToExportFilesList skips paths that are already in the list. A selected
                // item whose DownloadPath is the same string as one of the installer files listed
                // above is therefore neither added again nor counted.
                GetSelectedPCMProductItemsToExport();
                GetSelectedSABProductItemsToExport();
                GetSelectedProductUpdateItemsToExport();
                GetSelectedUpdateManagerUpdateItemsToExport();
                GetSelectedIEDProductItemsToExport();
            }
            catch (Exception ex)
            {
                exceptionHandler.LogMessage(ex, "Export Error", "Failed to get update files list", ErrorSeverity.High);
            }
            return updateFilesList;
        }

        /// <summary>
        /// Gets the selected items to import.
        /// </summary>
        /// <param name="pcmProducts">The PCM products.</param>
        /// <param name="sabProducts">The sab products.</param>
        /// <param name="iedProducts">The ied products.</param>
        /// <param name="generalUpdates">The general updates.</param>
        /// <returns></returns>
        public List<string> GetSelectedItemsToImport(PCMProductConfiguration pcmProducts, SABProductConfiguration sabProducts, PCMConnPackDependencyMatrixConfiguration iedProducts, GeneralProductUpdatesConfiguration generalUpdates)
        {
            // This follows the same flow as the export list but has no update manager updates. The
            // UM helper is not called, so whatever updatesInformation still holds is not read.
            updateFilesList = new List<string>();
            try
            {
                sizeOfSelectedFilesToExportOrImport = 0;
                connPackAndIEDProductsUpdatesInformation = iedProducts;
                pcmProductUpdatesInformation = pcmProducts;
                numberOfItemsToBeImportedOrExported = 0;
                sabProductUpdatesInformation = sabProducts;
                productUpdatesInformation = generalUpdates;
                if (Directory.Exists(SourceFolderPath + @"\ProductInstallers")) updateFilesList.AddRange(Directory.GetFiles(SourceFolderPath + @"\ProductInstallers", @"*.*", System.IO.SearchOption.AllDirectories));
                // The package's image folder is copied along with the rest, so the files below it
                // reach the destination at the same relative place.
                if (Directory.Exists(SourceFolderPath + @"\ExportPackage\Images"))
                {
                    updateFilesList.AddRange(Directory.GetFiles(SourceFolderPath + @"\ExportPackage\Images", @"*.*", System.IO.SearchOption.AllDirectories));
                }
                // The helpers named ToExport are reused here. They choose files by each item's
                // DownloadPath and the screen flags, so what is imported depends on the paths the
                // passed configurations carry.
                GetSelectedPCMProductItemsToExport();
                GetSelectedSABProductItemsToExport();
                GetSelectedProductUpdateItemsToExport();
                GetSelectedIEDProductItemsToExport();
            }
            catch (Exception ex)
            {
                exceptionHandler.LogMessage(ex, "Import Error", "Failed to get update files list", ErrorSeverity.High);
            }

            return updateFilesList;
        }

        /// <summary>
        /// Gets the selected items to import.
        /// </summary>
        /// <param name="iedProducts">The ied products.</param>
        /// <returns></returns>
        public List<string> GetSelectedItemsToImport(PCMConnPackDependencyMatrixConfiguration iedProducts)
        {
            updateFilesList = new List<string>();
            // The other configurations are cleared, so after this call the instance refers only to
            // the IED configuration. Only the IED helper runs below.
            connPackAndIEDProductsUpdatesInformation = iedProducts;
            numberOfItemsToBeImportedOrExported = 0;
            sizeOfSelectedFilesToExportOrImport = 0;
            pcmProductUpdatesInformation = null;
            productUpdatesInformation = null;
            sabProductUpdatesInformation = null;

            try
            {
                // There is no existence check on this folder. A missing ExportPackage folder
                // throws DirectoryNotFoundException; the catch logs it and an empty list is
                // returned. Only .xml files are taken, from every sub-folder.
                updateFilesList.AddRange(Directory.GetFiles(SourceFolderPath + @"\ExportPackage", @"*.xml", System.IO.SearchOption.AllDirectories));
                if (Directory.Exists(SourceFolderPath + @"\ExportPackage\Images")) updateFilesList.AddRange(Directory.GetFiles(SourceFolderPath + @"\ExportPackage\Images", @"*.xml", System.IO.SearchOption.AllDirectories));
                GetSelectedIEDProductItemsToExport();
            }
            catch (Exception ex)
            {
                exceptionHandler.LogMessage(ex, "Import Error", "Failed to get cache files list", ErrorSeverity.High);
            }
            return updateFilesList;
        }

        /// <summary>
        /// Returns true only when the destination exists and the source package holds the download
        /// file, and every conn pack and update file that file names exists and passes the catalog
        /// check. On success it stores both paths. Every other false result shows an error message,
        /// except a missing destination. Exceptions are logged and rethrown after the message.
        /// </summary>
        internal bool ValidateExportAndImportPath(string destinationPath, string downloadSourcePath)
        {
            string downloadFile;
            UpdateManagerUpdateFilesConfiguration_v2 updateFilesInformation = null;
            UpdateManagerXMLSerializer xmlSerializar = null;
            CryptCatalogInfo catalogHandler = null;
            bool result = false;

            try
            {
                // A missing destination returns false at once, without the integrity message that
                // the other failures show.
                if (!Directory.Exists(destinationPath)) return result;

                // When the source has no ExportPackage folder, or that folder has no download
                // file, result stays false and the integrity message is shown below.
                if (Directory.Exists(downloadSourcePath + @"\ExportPackage"))
                {
                    xmlSerializar = new UpdateManagerXMLSerializer();

                    // The catalog is read from downloadSourcePath\ExportPackage. The same handler
                    // is used to deserialize the download file and to check every file that file
                    // names.
                    catalogHandler = new CryptCatalogInfo(Path.Combine(downloadSourcePath, ExportPackageFolder, Constants.UpdateCheckSumFile));

                    downloadFile = downloadSourcePath + @"\ExportPackage" + Path.DirectorySeparatorChar + Constants.DownloadUpdateFile;
                    if (File.Exists(downloadFile))
                    {
                        updateFilesInformation = xmlSerializar.DeserializeUpdateFile_v2InformationConfig(downloadFile, catalogHandler);
                        // The conn pack files are checked first. Because || short-circuits, the
                        // update files are not checked at all once a conn pack file is missing or
                        // invalid.
                        if (!IsDownloadSourceContainsMatchingConnPackUpdateFilesNames(updateFilesInformation, catalogHandler, downloadSourcePath) || !IsDownloadSourceContainsMatchingUpdateFilesNames(updateFilesInformation, catalogHandler, downloadSourcePath))
                        {
                            result = false;
                        }
                        else
                        {
                            result = true;
                        }
                    }
                }
                if (!result)
                {
                    NotifyIntegrityCheckFailure();
                    return result;
                }

                // These assignments happen only after every check has passed.
                // GetSelectedItemsToExport and CopyFiles rely on SourceFolderPath holding the
                // validated source, so a run must validate before it lists or copies.
                destinationFolderPath = destinationPath;
                SourceFolderPath = downloadSourcePath;
                result = true;
            }
            catch (Exception ex)
            {
                NotifyIntegrityCheckFailure();
                exceptionHandler.LogMessage(ex, "Validate ExportImport Path Error", "Failed to validate export path", ErrorSeverity.High);
                // The exception is rethrown after the message and the log. Inside Export and
                // ImportAndInstall, the catch in RunExportOrImport receives it and the run ends
                // unsuccessfully.
                throw;
            }
            return result;
        }
        /// <summary>
        /// Notifies the integrity check failure.
        /// </summary>
        private void NotifyIntegrityCheckFailure()
        {
            // Offline installation mode shows a different message text. MessageBox.Show is modal
            // and blocks the calling thread. During Export or ImportAndInstall that is the worker
            // thread, so the completed event waits until the user closes the box.
            if (updateManagerConfiguration.IsOfflineInstalltionMode)
            {
                MessageBox.Show(Dyn_PCMUpdateManagerBL.XMLMISSINGOFFLINEPATH, Dyn_PCMUpdateManagerBL.EXPORTTITLE, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            MessageBox.Show(Dyn_PCMUpdateManagerBL.XMLMISSING, Dyn_PCMUpdateManagerBL.EXPORTTITLE, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        /// <summary>
        /// Ises the download source contains matching conn pack to check sum name.
        /// </summary>
        /// <param name="updateCheckSumInformation">The update check sum information.</param>
        /// <param name="catalog">The catalog.</param>
        /// <param name="packagePath">The package path.</param>
        /// <returns></returns>
        private bool IsDownloadSourceContainsMatchingConnPackUpdateFilesNames(UpdateManagerUpdateFilesConfiguration_v2 updateCheckSumInformation, CryptCatalogInfo catalog, string packagePath)
        {
            // A null list means there is nothing to check and counts as a match. An empty list
            // also ends in true, because the loop never runs.
            if (updateCheckSumInformation.ConnPackUpdateFiles == null) return true;
            // Each name is resolved below packagePath\ExportPackage. The first file that is
            // missing or fails catalog.IsValidXml ends the check with false.
            foreach (string connPackFile in updateCheckSumInformation.ConnPackUpdateFiles.Select(file => file.Name))
            {
                string fileToCheck = packagePath + @"\ExportPackage" + Path.DirectorySeparatorChar + connPackFile;
                if (!File.Exists(fileToCheck) || !catalog.IsValidXml(fileToCheck))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Ises the download source contains matching update to check sum files names.
        /// </summary>
        /// <param name="updateCheckSumInformation">The update check sum information.</param>
        /// <param name="catalog">The catalog.</param>
        /// <param name="packagePath">The package path.</param>
        /// <returns></returns>
        private bool IsDownloadSourceContainsMatchingUpdateFilesNames(UpdateManagerUpdateFilesConfiguration_v2 updateCheckSumInformation, CryptCatalogInfo catalog, string packagePath)
        {
            // This applies the same rule to UpdateFiles: a null or empty list passes, and the
            // first missing or invalid file fails the whole check.
            if (updateCheckSumInformation.UpdateFiles == null) return true;
            foreach (string updateFile in updateCheckSumInformation.UpdateFiles.Select(file => file.Name))
            {
                string fileToCheck = packagePath + @"\ExportPackage" + Path.DirectorySeparatorChar + updateFile;
                if (!File.Exists(fileToCheck) || !catalog.IsValidXml(fileToCheck))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Gets the selected PCM product items to export.
        /// </summary>
        private void GetSelectedPCMProductItemsToExport()
        {
            if (pcmProductUpdatesInformation == null) return;
            if (pcmProductUpdatesInformation.Products == null) return;
            foreach (PCMProducts pcmProductItems in pcmProductUpdatesInformation.Products)
            {
                if (pcmProductItems.PCMProductHotFixes != null)
                {
                    // Hotfixes are visited in InstallOrder. The list order is also the copy order,
                    // so hotfix files reach the destination in install order.
                    foreach (ProductHotFix productHotFix in pcmProductItems.PCMProductHotFixes.OrderBy(e=>e.InstallOrder))
                    {
                        // On the Expert screen the export flag counts; on the Recommended screen
                        // IsSelected counts. Any other screen, CP included, adds no PCM hotfix
                        // file.
                        if (((selectedScreenInUM == SelectedScreen.Expert) && productHotFix.IsSelectedInExportUpdates) || ((selectedScreenInUM == SelectedScreen.Recommended) && productHotFix.IsSelected))
                        {
                            AddFilesToExportFilesList(productHotFix.DownloadPath, productHotFix.IsDownloaded);
                        }
                        // Language hotfixes are visited whether or not their parent hotfix was
                        // added. Each one is judged by its own flags.
                        GetSelectedPCMProductHotFixLanguageItemsToExport(productHotFix);
                    }
                }
                GetSelectedPCMProductLanguageItemsToExport(pcmProductItems);
                GetSelectedPCMAddOnItemsToExport(pcmProductItems);
            }
        }
        private void GetSelectedPCMProductHotFixLanguageItemsToExport(ProductHotFix productHotFix)
        {
            if (productHotFix.LangAddonHotFixes == null) return;
            foreach (LanguageAddOnHotFix productHotFixLang in productHotFix.LangAddonHotFixes)
            {
                // Language hotfixes for languages missing from the configured SelectedLanguages
                // are skipped before their flags are read.
                if (!updateManagerConfiguration.SelectedLanguages.Contains(productHotFixLang.PCMProductHotFixLanguageAddOn))
                    continue;
                if (((selectedScreenInUM == SelectedScreen.Expert) && productHotFixLang.IsSelectedInExportUpdates) || ((selectedScreenInUM == SelectedScreen.Recommended) && productHotFixLang.IsSelected))
                {
                    AddFilesToExportFilesList(productHotFixLang.DownloadPath, productHotFixLang.IsDownloaded);
                }
            }
        }


        /// <summary>
        /// Gets the selected PCM add on items to export.
        /// </summary>
        private void GetSelectedPCMAddOnItemsToExport(PCMProducts pcmProductItems)
        {
            if (pcmProductItems.PCMProductAddOns == null) return;
            foreach (ProductAddOn pcmAddOnItem in pcmProductItems.PCMProductAddOns)
            {
                // Add-ons have no language filter. They follow only the screen rule shared with
                // the hotfixes.
                if (((selectedScreenInUM == SelectedScreen.Expert) && pcmAddOnItem.IsSelectedInExportUpdates) || ((selectedScreenInUM == SelectedScreen.Recommended) && pcmAddOnItem.IsSelected))
                {
                    AddFilesToExportFilesList(pcmAddOnItem.DownloadPath, pcmAddOnItem.IsDownloaded);
                }
            }
        }

        /// <summary>
        /// Gets the selected PCM product language items to export.
        /// </summary>
        /// <param name="pcmProductItems">The PCM product items.</param>
        private void GetSelectedPCMProductLanguageItemsToExport(PCMProducts pcmProductItems)
        {
            if (pcmProductItems.PCMProductLanguageAddOns == null) return;
            foreach (ProductLanguageAddOn pcmLanguage in pcmProductItems.PCMProductLanguageAddOns)
            {
                // A language add-on counts only when its language code is in SelectedLanguages.
                // Then the Expert or Recommended flag decides, as for hotfixes.
                if (!updateManagerConfiguration.SelectedLanguages.Contains(pcmLanguage.PCMProductLanguageAddOn))
                    continue;
                if (((selectedScreenInUM == SelectedScreen.Expert) && pcmLanguage.IsSelectedInExportUpdates) || ((selectedScreenInUM == SelectedScreen.Recommended) && pcmLanguage.IsSelected))
                {
                    AddFilesToExportFilesList(pcmLanguage.DownloadPath, pcmLanguage.IsDownloaded);
                }
            }
        }

        /// <summary>
        /// Gets the selected SAB product items to export.
        /// </summary>
        private void GetSelectedSABProductItemsToExport()
        {
            if (sabProductUpdatesInformation == null) return;
            if (sabProductUpdatesInformation.Products == null) return;
            // This mirrors the PCM pass for SAB products: hotfixes in InstallOrder, their language
            // hotfixes, then the language add-ons and the add-ons of each product.
            foreach (SABProducts sabProductItem in sabProductUpdatesInformation.Products)
            {
                if (sabProductItem.SABProductHotFixes != null)
                {
                    foreach (SABProductHotFix productHotFix in sabProductItem.SABProductHotFixes.OrderBy(e => e.InstallOrder))
                    {
                        if (((selectedScreenInUM == SelectedScreen.Expert) && productHotFix.IsSelectedInExportUpdates) || ((selectedScreenInUM == SelectedScreen.Recommended) && productHotFix.IsSelected))
                        {
                            AddFilesToExportFilesList(productHotFix.DownloadPath, productHotFix.IsDownloaded);
                        }
                        GetSelectedSABProductHotFixLanguageItemsToExport(productHotFix);
                    }
                }
                GetSelectedSABProductLanguageItemsToExport(sabProductItem);
                GetSelectedSABAddOnItemsToExport(sabProductItem);
            }
        }
        private void GetSelectedSABProductHotFixLanguageItemsToExport(SABProductHotFix productHotFix)
        {
            if (productHotFix.LangAddonHotFixes == null) return;
            foreach (SABLanguageAddOnHotFix productHotFixLang in productHotFix.LangAddonHotFixes)
            {
                if (!updateManagerConfiguration.SelectedLanguages.Contains(productHotFixLang.SABProductHotFixLanguageAddOn))
                    continue;
                if (((selectedScreenInUM == SelectedScreen.Expert) && productHotFixLang.IsSelectedInExportUpdates) || ((selectedScreenInUM == SelectedScreen.Recommended) && productHotFixLang.IsSelected))
                {
                    AddFilesToExportFilesList(productHotFixLang.DownloadPath, productHotFixLang.IsDownloaded);
                }
            }
        }

        /// <summary>
        /// Gets the selected SAB add on items to export.
        /// </summary>
        private void GetSelectedSABAddOnItemsToExport(SABProducts sabProductItem)
        {
            if (sabProductItem.SABProductAddOns == null) return;
            foreach (SABProductAddOn sabAddOnItem in sabProductItem.SABProductAddOns)
            {
                if (((selectedScreenInUM == SelectedScreen.Expert) && sabAddOnItem.IsSelectedInExportUpdates) || ((selectedScreenInUM == SelectedScreen.Recommended) && sabAddOnItem.IsSelected))
                {
                    AddFilesToExportFilesList(sabAddOnItem.DownloadPath, sabAddOnItem.IsDownloaded);
                }
            }
        }

        /// <summary>
        /// Gets the selected SAB product language items to export.
        /// </summary>
        /// <param name="sabProductItem">The SAB product item.</param>
        private void GetSelectedSABProductLanguageItemsToExport(SABProducts sabProductItem)
        {
            if (sabProductItem.SABProductLanguageAddOns == null) return;
            foreach (SABProductLanguageAddOn sabLanguage in sabProductItem.SABProductLanguageAddOns)
            {
                // SAB language add-ons carry their code in ProductLanguageAddOn, and that value is
                // matched against SelectedLanguages.
                if (!updateManagerConfiguration.SelectedLanguages.Contains(sabLanguage.ProductLanguageAddOn))
                    continue;
                if (((selectedScreenInUM == SelectedScreen.Expert) && sabLanguage.IsSelectedInExportUpdates) || ((selectedScreenInUM == SelectedScreen.Recommended) && sabLanguage.IsSelected))
                {
                    AddFilesToExportFilesList(sabLanguage.DownloadPath, sabLanguage.IsDownloaded);
                }
            }
        }

        /// <summary>
        /// Gets the selected product update items to export.
        /// </summary>
        private void GetSelectedProductUpdateItemsToExport()
        {
            try
            {
                if (productUpdatesInformation == null) return;
                if (productUpdatesInformation.Products == null) return;

                foreach (OtherProducts otherProductItem in productUpdatesInformation.Products)
                {
                    // General product updates are taken only on the Expert screen and only when
                    // export-selected. The Recommended and CP screens add none of them.
                    if (!otherProductItem.IsSelectedInExportUpdates) continue;
                    if ((selectedScreenInUM != SelectedScreen.Expert)) continue;
                    if (!otherProductItem.IsSelectedInExportUpdates) continue;
                    AddFilesToExportFilesList(otherProductItem.DownloadPath, otherProductItem.IsDownloaded);
                }
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// Gets the selected update manager update items to export.
        /// </summary>
        private void GetSelectedUpdateManagerUpdateItemsToExport()
        {
            try
            {
                if (updatesInformation == null) return;
                if (updatesInformation.Products_V2 == null) return;
                foreach (UMUpdate_V2 item in updatesInformation.Products_V2)
                {
                    // Update manager updates are likewise taken only on the Expert screen; the
                    // other screens add none.
                    if ((selectedScreenInUM != SelectedScreen.Expert)) continue;
                    if (!item.IsSelectedInExportUpdates) continue;
                    AddFilesToExportFilesList(item.DownloadPath, item.IsDownloaded);
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Gets the selected ied product items to export.
        /// </summary>
        private void GetSelectedIEDProductItemsToExport()
        {
            try
            {
                if (connPackAndIEDProductsUpdatesInformation == null) return;
                if (connPackAndIEDProductsUpdatesInformation.Products == null) return;
                foreach (IEDProducts iedProduct in connPackAndIEDProductsUpdatesInformation.Products)
                {
                    // A product counts on the Expert screen by its export flag, on the CP screen
                    // by IsCPProductSelected, and on the Recommended screen by
                    // IsRecommendedProductSelected.
                    if (((selectedScreenInUM == SelectedScreen.Expert) && iedProduct.IsSelectedInExportUpdates) ||
                    ((selectedScreenInUM == SelectedScreen.CP) && iedProduct.IsCPProductSelected) ||
                    ((selectedScreenInUM == SelectedScreen.Recommended) && iedProduct.IsRecommendedProductSelected))
                    {
                        IEDTypeDataIntegrationType productType = iedProduct.TypeDataIntegrationType;
                        // IEDVariant products add their variant files, and ConnectivityPackge
                        // products add their conn packs and variants. A selected product of any
                        // other type adds no file of its own.
                        if (productType == IEDTypeDataIntegrationType.IEDVariant)
                            AddIedProductFilesToExportFilesList(iedProduct);
                        else if (productType == IEDTypeDataIntegrationType.ConnectivityPackge)
                            GetSelectedIEDTypeItemsToExport(iedProduct);
                    }
                    // Product-level languages, documents, pre-configurations and ACT templates are
                    // visited even when the product itself is not selected. Each item passes or
                    // fails by its own flags.
                    if (iedProduct.Languages != null) GetLanguagesItemsToExport(iedProduct.Languages);
                    if (iedProduct.DocumentationItems != null) GetDocumentationItemsToExport(iedProduct.DocumentationItems);
                    if (iedProduct.PreConfigurationItems != null) GetPreConfigurationItemsToExport(iedProduct.PreConfigurationItems);
                    if (iedProduct.ACTTemplateItems != null) GetActTemplateItemsToExport(iedProduct.ACTTemplateItems);
                }
            }
            catch (Exception ex)
            {
                // The failure is logged and swallowed, so the caller carries on with the files
                // added so far. Whatever remains of the IED products is skipped.
                exceptionHandler.LogMessage(ex, "Export Error", "Failed to get IEDProduct files list", ErrorSeverity.High);
            }
        }

        /// <summary>
        /// Adds the ied product files to export files list.
        /// </summary>
        /// <param name="iedProductItem">The ied product item.</param>
        private void AddIedProductFilesToExportFilesList(IEDProducts iedProductItem)
        {
            try
            {
                if (iedProductItem.Variants != null)
                {
                    // Null variants and variants without hardware versions are skipped.
                    // VariantVersions, however, must be non-null: a null there throws and ends the
                    // whole IED pass through the catch in GetSelectedIEDProductItemsToExport.
                    foreach (var variant in iedProductItem.Variants.Where((IEDVariants iedVariant) => iedVariant != null))
                    {
                        if (variant.HardwareVersion == null) continue;
                        foreach (IEDHardware hwItem in variant.HardwareVersion)
                        {
                            foreach (IEDVariantsVersion iedVariant in hwItem.VariantVersions)
                            {
                                if (((selectedScreenInUM == SelectedScreen.Expert) && iedVariant.IsSelectedInExportUpdates) || ((selectedScreenInUM == SelectedScreen.CP) && iedVariant.IsCPVariantSelected) || ((selectedScreenInUM == SelectedScreen.Recommended) && iedVariant.IsRecommendedVariantVersionSelected))
                                {
                                    AddFilesToExportFilesList(iedVariant.DownloadPath, iedVariant.IsDownloaded);
                                }
                                if (iedVariant.Languages != null)
                                {
                                    // Variant languages follow the three-way screen rule without
                                    // the SelectedLanguages check used elsewhere. They are visited
                                    // whether or not their variant version was added.
                                    foreach (var variant_lang in iedVariant.Languages.Where(e => ((selectedScreenInUM == SelectedScreen.Expert) && e.IsSelectedInExportUpdates) || ((selectedScreenInUM == SelectedScreen.CP) && e.IsSelectedInConnPack) || ((selectedScreenInUM == SelectedScreen.Recommended) && e.IsSelectedInRecommendedUpdates)))
                                    {
                                        AddFilesToExportFilesList(variant_lang.DownloadPath, variant_lang.IsDownloaded);
                                    }
                                }
                            }
                            // Documents, pre-configurations and ACT templates hang off each
                            // hardware version. Each helper applies its own language or download
                            // setting and the screen flags.
                            if (hwItem.DocumentationItems != null) GetDocumentationItemsToExport(hwItem.DocumentationItems);
                            if (hwItem.PreConfigurationItems != null) GetPreConfigurationItemsToExport(hwItem.PreConfigurationItems);
                            if (hwItem.ACTTemplateItems != null) GetActTemplateItemsToExport(hwItem.ACTTemplateItems);
                        }
                    }
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Adds the ied conn pack files to export files list.
        /// </summary>
        /// <param name="iedProduct">The ied product.</param>
        private void AddIedConnPackFilesToExportFilesList(IEDProducts iedProduct)
        {
            // filterCondition snapshots the screen for the switch. The lambdas below read the
            // field itself, and they do so whenever the sequence is enumerated.
            SelectedScreen filterCondition = selectedScreenInUM;

            try
            {
                if (iedProduct.IEDConnPack == null) return;
                // The Expert filter is the default, and the switch replaces it for Recommended and
                // CP. Any other screen value keeps the default, which then matches nothing.
                IEnumerable<IEDConnPack> iedConnPackItems = iedProduct.IEDConnPack.Where(e => (selectedScreenInUM == SelectedScreen.Expert) && e.IsSelectedInExportUpdates);
                switch (filterCondition)
                {
                    case SelectedScreen.Recommended:
                        iedConnPackItems = iedProduct.IEDConnPack.Where(e => e.IsSelectedInRecommended);
                        break;
                    case SelectedScreen.CP:
                        iedConnPackItems = iedProduct.IEDConnPack.Where(e => e.IsSelectedInConnPack);
                        break;
                }
                // Where is lazy, so Count() runs the filter once and the foreach runs it again
                // over the same conn packs.
                if (iedConnPackItems.Count() > 0)
                {
                    foreach (IEDConnPack iedConnPackItem in iedConnPackItems)
                    {
                        if (!string.IsNullOrEmpty(iedConnPackItem.DownloadPath))
                        {
                            if (File.Exists(iedConnPackItem.DownloadPath))
                            {
                                AddFilesToExportFilesList(iedConnPackItem.DownloadPath, iedConnPackItem.IsDownloaded);
                            }
                        }
                        // The languages of a selected conn pack go through
                        // GetLanguagesItemsToExport, which applies both SelectedLanguages and the
                        // screen flags.
                        if (iedConnPackItem.Languages != null) GetLanguagesItemsToExport(iedConnPackItem.Languages);
                    }
                }

                // In Expert mode this second pass adds every export-selected language file of
                // every conn pack. It applies whether or not the pack was selected, and without
                // the SelectedLanguages check. Duplicates are dropped by
                // AddFilesToExportFilesList.
                if (selectedScreenInUM == SelectedScreen.Expert)
                {
                    foreach (IEDConnPack iedConnPackItem in iedProduct.IEDConnPack)
                    {
                        if (iedConnPackItem.Languages != null)
                        {
                            foreach (var conn_lang in iedConnPackItem.Languages)
                            {
                                if (!conn_lang.IsSelectedInExportUpdates) continue;
                                if (!string.IsNullOrEmpty(conn_lang.DownloadPath))
                                {
                                    if (File.Exists(conn_lang.DownloadPath))
                                    {
                                        AddFilesToExportFilesList(conn_lang.DownloadPath, conn_lang.IsDownloaded);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
                throw;
            }
        }
        private void GetSelectedProductUpdatItems(GeneralProductUpdatesConfiguration packageData, string packagePath, Dictionary<Guid, MultiFileInstallManagerCommand> commandList, bool isCommandPackage)
        {
            // packageData itself must not be null; only its Products array is checked. Each
            // export-selected item becomes one command rooted at packagePath\ProductTypeName.
            if (packageData.Products == null) return;

            foreach (OtherProducts otherProductItem in packageData.Products)
            {
                if (otherProductItem.IsSelectedInExportUpdates)
                {
                    string productUpdatePath = Path.Combine(packagePath, otherProductItem.ProductTypeName);
                    MultiFileInstallManagerCommand command = GetInstallManagerCommand(otherProductItem.Product, productUpdatePath);
                    // Dictionary.Add throws ArgumentException when an item's CommandID is already
                    // in the list. That failure ends the whole command build in
                    // GetExportDownloadInstallCommands.
                    commandList.Add(command.CommandID, command);
                }
            }
        }
        private void GetSelectedUmUpdate_v2Items(UpdateManagerUpdatesConfiguration packageData, string packagePath, Dictionary<Guid, MultiFileInstallManagerCommand> commandList, bool isCommandPackage)
        {
            // A null configuration or a null Products_V2 adds nothing. Each export-selected update
            // keeps its own InstallOrder on the command.
            if (packageData != null)
            {
                if (packageData.Products_V2 != null)
                {
                    UMUpdate_V2[] umUpdates = packageData.Products_V2;
                    for (int counter = 0; counter < umUpdates.Length; counter++)
                    {
                        UMUpdate_V2 umUpdate = umUpdates[counter];
                        if (umUpdate.IsSelectedInExportUpdates)
                        {
                            string productUpdatePath = Path.Combine(packagePath, umUpdate.ProductTypeName);

                            MultiFileInstallManagerCommand command = GetInstallManagerCommand(umUpdate.Product, productUpdatePath);
                            command.InstallOrder = umUpdate.InstallOrder;
                            commandList.Add(command.CommandID, command);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Gets the install manager command.
        /// </summary>
        /// <param name="updateItem">The update item.</param>
        /// <param name="InstallDirectory">The install directory.</param>
        /// <returns></returns>
        private MultiFileInstallManagerCommand GetInstallManagerCommand(UpdateManagerDownloadItem updateItem, string InstallDirectory)
        {
            MultiFileInstallManagerCommand command = new MultiFileInstallManagerCommand();
            MultiFileDownloadCommand downloadCommand = new MultiFileDownloadCommand();
            downloadCommand.UpdateItem = updateItem;
            downloadCommand.DownloadFilesMap = new Dictionary<string, string>();
            // Each item downloads into its own folder named after the installable without its
            // extension. With an InstallDirectory of C:\Cache\X and setup.msi, downloadDirectory
            // becomes C:\Cache\X\setup and the target becomes C:\Cache\X\setup\setup.msi.
            string downloadDirectory = Path.Combine(InstallDirectory, Path.GetFileNameWithoutExtension(updateItem.InstallableFileName));
            downloadCommand.DownloadDirectory = downloadDirectory;
            string downloadSourcePath = Path.Combine(updateItem.RemoteFilePath, updateItem.InstallableFileName);
            string installablePath = Path.Combine(downloadDirectory, updateItem.InstallableFileName);
            // Every Constants.ForewardSlash in the combined remote path is replaced by
            // Constants.BackwardSlash. This gives each map key a single separator style.
            downloadSourcePath = downloadSourcePath.Replace(Constants.ForewardSlash, Constants.BackwardSlash);

            // DownloadFilesMap maps each remote source to its local target. Adding a key twice
            // throws ArgumentException, so an additional file with the same name as the
            // installable, or listed twice, ends the command build.
            downloadCommand.DownloadFilesMap.Add(downloadSourcePath, installablePath);
            if (updateItem.AdditionalFiles != null)
            {
                foreach (string additionalFile in updateItem.AdditionalFiles)
                {
                    // Null or empty entries in AdditionalFiles are skipped. Each remaining one is
                    // fetched into the same download directory as the installable.
                    if (additionalFile != null && additionalFile.Length > 0)
                    {
                        downloadSourcePath = Path.Combine(updateItem.RemoteFilePath, additionalFile);
                        installablePath = Path.Combine(downloadDirectory, additionalFile);
                        downloadSourcePath = downloadSourcePath.Replace(Constants.ForewardSlash, Constants.BackwardSlash);
                        downloadCommand.DownloadFilesMap.Add(downloadSourcePath, installablePath);
                    }
                }
            }

            // DownloadID becomes the dictionary key of the command, so two items sharing a
            // DownloadID collide in every commandList.
            command.CommandID = updateItem.DownloadID;
            command.DownloadCommand = downloadCommand;
            // MsiFilePath is the same path as the installable's download target, so the installer
            // is run from where it was downloaded.
            command.MsiFilePath = Path.Combine(downloadDirectory, updateItem.InstallableFileName);
            command.Parameters = updateItem.InstallOptionalParameters;
            command.InstallCommand = InstallCommands.None;

            return command;

        }
        private void GetSelectedPCMProductItems(PCMProductConfiguration packageData, string packagePath, Dictionary<Guid, MultiFileInstallManagerCommand> commandList, bool isCommandPackage)
        {
            string productPath = string.Empty;
            List<string> selectedLanguages = null;
            try
            {
                // packageData and its Products must not be null here. Each product's commands go
                // under packagePath\Version. The hotfix, language add-on, language hotfix and
                // add-on helpers then run in that order.
                foreach (PCMProducts pcmProductItems in packageData.Products)
                {
                    productPath = Path.Combine(packagePath, pcmProductItems.Version);
                    selectedLanguages = null;
                    // The list is replaced with the language codes whose language hotfixes are
                    // export-selected. The hotfix and language add-on helpers below both read it.
                    GetProductInstallItem(pcmProductItems, ref selectedLanguages);
                    GetSelectedPCMProductHotFixItem(pcmProductItems, productPath, commandList, isCommandPackage, selectedLanguages);
                    GetSelectedPCMProductLanguageItem(pcmProductItems, productPath, commandList, isCommandPackage, selectedLanguages);
                    GetSelectedPCMProductHotFixLanguageItem(pcmProductItems, productPath, commandList, isCommandPackage);
                    GetSelectedPCMAddOnItem(pcmProductItems, productPath, commandList, isCommandPackage);
                }
            }
            catch
            {
                throw;
            }
        }
        private void GetSelectedPCMProductHotFixItem(PCMProducts pcmProductItems, string packagePath, Dictionary<Guid, MultiFileInstallManagerCommand> commandList, bool isCommandPackage, List<string> availableAddOnHotFixes)
        {
            try
            {
                if (pcmProductItems.PCMProductHotFixes == null) return;
                var hotFixes = pcmProductItems.PCMProductHotFixes.OrderBy(e => e.InstallOrder);
                foreach (ProductHotFix productHotFix in hotFixes)
                {
                    // A hotfix is included when it is export-selected or when any language hotfix
                    // of the same product is. If one language hotfix is picked, for example, every
                    // hotfix of that product gets a command.
                    if ((productHotFix.IsSelectedInExportUpdates) || (!productHotFix.IsSelectedInExportUpdates && availableAddOnHotFixes.Count > 0))
                    {
                        string productHotFixPath = Path.Combine(packagePath, productHotFix.PCMProductHotFix);

                        MultiFileInstallManagerCommand hotfixCommand = GetInstallManagerCommand(productHotFix.PCMHotFix, productHotFixPath);
                        hotfixCommand.ContainsUMUpdate = productHotFix.ContainsUMUpdate;
                        // Only hotfixes that carry an update manager update take the product's
                        // InstallOrder; all others get 0.
                        hotfixCommand.InstallOrder = productHotFix.ContainsUMUpdate ? pcmProductItems.InstallOrder : 0;
                        hotfixCommand.IsRollUp = productHotFix.IsRollUp;
                        hotfixCommand.RollUpHotFixIDs = productHotFix.RollUpHotFixIDs;
                        hotfixCommand.HotFixID = productHotFix.HotFixID;
                        hotfixCommand.HotFixRegistryPath = pcmProductItems.HotFixRegistryPath;
                        if (!commandList.ContainsKey(hotfixCommand.CommandID))
                        {
                            commandList.Add(hotfixCommand.CommandID, hotfixCommand);
                        }

                    }
                }
            }
            catch
            {
                throw;
            }
        }
        private void GetSelectedPCMProductHotFixLanguageItem(PCMProducts pcmProductItems, string packagePath, Dictionary<Guid, MultiFileInstallManagerCommand> commandList, bool isCommandPackage)
        {
            try
            {
                if (pcmProductItems.PCMProductHotFixes == null) return;
                var hotFixes = pcmProductItems.PCMProductHotFixes.OrderBy(e => e.InstallOrder);
                // With no selected languages nothing is added. SelectedLanguages must not be null,
                // because Count() throws on a null source.
                if (updateManagerConfiguration.SelectedLanguages.Count() <= 0) return;
                string[] selectedLanguages = updateManagerConfiguration.SelectedLanguages;
                for (int counter = 0; counter < selectedLanguages.Length; counter++)
                {
                    string selectedLang = selectedLanguages[counter];
                    foreach (ProductHotFix productHotFix in hotFixes)
                    {
                        string productHotFixPath = Path.Combine(packagePath, productHotFix.PCMProductHotFix);
                        if (productHotFix.LangAddonHotFixes == null) continue;
                        var addon = productHotFix.LangAddonHotFixes.Where(e => e.PCMProductHotFixLanguageAddOn == selectedLang);
                        if (addon.Count() > 0)
                        {
                            // Only the first language hotfix that matches the language is used for
                            // each hotfix. Later entries with the same code are ignored.
                            var hotfix = addon.ElementAt(0);
                            string productHotFixLangPath = Path.Combine(productHotFixPath, hotfix.PCMProductHotFixLanguageAddOn);
                            // Language hotfixes are never pulled in by another selection; only
                            // their own export flag adds them.
                            if (hotfix.IsSelectedInExportUpdates)
                            {
                                MultiFileInstallManagerCommand hotFixLangCommand = GetInstallManagerCommand(hotfix.LanguageAddOnHotFixItem, productHotFixLangPath);
                                hotFixLangCommand.IsRollUp = hotfix.IsRollUp;
                                hotFixLangCommand.RollUpHotFixIDs = hotfix.RollUpHotFixIDs;
                                hotFixLangCommand.HotFixID = hotfix.HotFixID;
                                hotFixLangCommand.HotFixRegistryPath = hotfix.HotFixRegistryPath;
                                if (!commandList.ContainsKey(hotFixLangCommand.CommandID))
                                {
                                    commandList.Add(hotFixLangCommand.CommandID, hotFixLangCommand);
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
                throw;
            }
        }
        private void GetSelectedPCMProductLanguageItem(PCMProducts pcmProductItems, string packagePath, Dictionary<Guid, MultiFileInstallManagerCommand> commandList, bool isCommandPackage, List<string> availableAddOnHotFixes)
        {
            ProductLanguageAddOn[] languageAddOns = null;
            try
            {
                if (pcmProductItems.PCMProductLanguageAddOns != null)
                {
                    languageAddOns = pcmProductItems.PCMProductLanguageAddOns;
                    foreach (ProductLanguageAddOn language in languageAddOns)
                    {
                        // A language add-on is taken when it is export-selected and its language
                        // is selected. It is also taken when it is not selected but its language
                        // has an export-selected language hotfix. Picking a language hotfix for a
                        // language therefore brings along that language's base add-on.
                        if ((language.IsSelectedInExportUpdates && updateManagerConfiguration.SelectedLanguages.Contains(language.PCMProductLanguageAddOn)) ||
                            (!language.IsSelectedInExportUpdates && availableAddOnHotFixes.Contains(language.PCMProductLanguageAddOn)))
                        {
                            string productLanguagePath = Path.Combine(packagePath, language.PCMProductLanguageAddOn);
                            MultiFileInstallManagerCommand command = GetInstallManagerCommand(language.LanguageAddOn, productLanguagePath);
                            if (!commandList.ContainsKey(command.CommandID))
                            {
                                commandList.Add(command.CommandID, command);
                            }
                        }
                    }
                }
            }
            catch
            {
                throw;
            }
        }
        private void GetSelectedPCMAddOnItem(PCMProducts pcmProductItems, string packagePath, Dictionary<Guid, MultiFileInstallManagerCommand> commandList, bool isCommandPackage)
        {
            ProductAddOn[] addons = null;
            try
            {
                if (pcmProductItems.PCMProductAddOns != null)
                {
                    addons = pcmProductItems.PCMProductAddOns;
                    foreach (ProductAddOn addon in addons)
                    {
                        // Add-ons need only their export flag; no language check applies. Each one
                        // goes under packagePath\ProductName.
                        if (addon.IsSelectedInExportUpdates)
                        {
                            string productPath = Path.Combine(packagePath, addon.ProductName);
                            MultiFileInstallManagerCommand command = GetInstallManagerCommand(addon.AddOn, productPath);
                            if (!commandList.ContainsKey(command.CommandID))
                            {
                                commandList.Add(command.CommandID, command);
                            }
                        }
                    }
                }
            }
            catch
            {
                throw;
            }
        }
        private void GetSelectedSABProductItems(SABProductConfiguration packageData, string packagePath, Dictionary<Guid, MultiFileInstallManagerCommand> commandList, bool isCommandPackage)
        {
            string productPath = string.Empty;
            try
            {
                // packageData and its Products must not be null here. For each product, the
                // hotfix, language hotfix and language add-on commands are added under
                // packagePath\Version in that order.
                foreach (SABProducts sabProduct in packageData.Products)
                {
                    productPath = Path.Combine(packagePath, sabProduct.Version);
                    GetSelectedSABProductHotFixItem(sabProduct, productPath, commandList, isCommandPackage);
                    GetSelectedSABProductHotFixLanguageItem(sabProduct, productPath, commandList, isCommandPackage);
                    GetSelectedSABProductLanguageItem(sabProduct, productPath, commandList, isCommandPackage);
                }
            }
            catch
            {
                throw;
            }
        }
        private void GetSelectedSABProductHotFixItem(SABProducts sabProduct, string packagePath, Dictionary<Guid, MultiFileInstallManagerCommand> commandList, bool isCommandPackage)
        {
            if ((sabProduct.SABProductHotFixes != null))
            {
                foreach (SABProductHotFix productHotFix in (from e in sabProduct.SABProductHotFixes orderby e.InstallOrder select e))
                {
                    if (productHotFix.IsSelectedInExportUpdates)
                    {
                        string productHotFixPath = Path.Combine(packagePath, productHotFix.ProductHotFix);
                        MultiFileInstallManagerCommand command = GetInstallManagerCommand(productHotFix.SABHotFix, productHotFixPath);
                        // SAB hotfix commands are never marked as roll-ups. Their registry path
                        // comes from the product rather than the hotfix.
                        command.IsRollUp = false;
                        command.HotFixID = productHotFix.HotFixID;
                        command.HotFixRegistryPath = sabProduct.HotFixRegistryPath;
                        // Here there is no ContainsKey guard, so a repeated CommandID throws.
                        // GetExportDownloadInstallCommands then skips every later group.
                        commandList.Add(command.CommandID, command);
                    }
                }
            }
        }
        private void GetSelectedSABProductHotFixLanguageItem(SABProducts sabProductItems, string packagePath, Dictionary<Guid, MultiFileInstallManagerCommand> commandList, bool isCommandPackage)
        {
            try
            {
                if (sabProductItems.SABProductHotFixes == null) return;
                var hotFixes = sabProductItems.SABProductHotFixes.OrderBy(e => e.InstallOrder);
                if (updateManagerConfiguration.SelectedLanguages.Count() <= 0) return;
                string[] selectedLanguages = updateManagerConfiguration.SelectedLanguages;
                for (int counter = 0; counter < selectedLanguages.Length; counter++)
                {
                    string selectedLang = selectedLanguages[counter];
                    foreach (SABProductHotFix productHotFix in hotFixes)
                    {
                        string productHotFixPath = Path.Combine(packagePath, productHotFix.ProductHotFix);
                        if (productHotFix.LangAddonHotFixes == null) continue;
                        var addon = productHotFix.LangAddonHotFixes.Where(e => e.SABProductHotFixLanguageAddOn == selectedLang);
                        if (addon.Count() > 0)
                        {
                            var hotfix = addon.ElementAt(0);
                            string productHotFixLangPath = Path.Combine(productHotFixPath, hotfix.SABProductHotFixLanguageAddOn);
                            // Only the first matching language hotfix per hotfix counts. It is
                            // added with Add, so a repeated CommandID throws as in the hotfix
                            // pass.
                            if (hotfix.IsSelectedInExportUpdates)
                            {
                                MultiFileInstallManagerCommand hotFixLangCommand = GetInstallManagerCommand(hotfix.LanguageAddOnHotFixItem, productHotFixLangPath);
                                hotFixLangCommand.IsRollUp = hotfix.IsRollUp;
                                hotFixLangCommand.RollUpHotFixIDs = hotfix.RollUpHotFixIDs;
                                hotFixLangCommand.HotFixID = hotfix.HotFixID;
                                hotFixLangCommand.HotFixRegistryPath = hotfix.HotFixRegistryPath;
                                commandList.Add(hotFixLangCommand.CommandID, hotFixLangCommand);
                            }
                        }
                    }
                }
            }
            catch
            {
                throw;
            }
        }
        private void GetSelectedSABProductLanguageItem(SABProducts sabProduct, string packagePath, Dictionary<Guid, MultiFileInstallManagerCommand> commandList, bool isCommandPackage)
        {
            SABProductLanguageAddOn[] languageAddOns = null;
            try
            {
                if (sabProduct.SABProductLanguageAddOns != null)
                {
                    languageAddOns = sabProduct.SABProductLanguageAddOns;
                    foreach (SABProductLanguageAddOn language in languageAddOns)
                    {
                        if (language.IsSelectedInExportUpdates)
                        {
                            // SAB language add-ons need both their export flag and a selected
                            // language. No language hotfix pulls them in.
                            if (updateManagerConfiguration.SelectedLanguages.Contains(language.ProductLanguageAddOn))
                            {
                                string productLanguagePath = Path.Combine(packagePath, language.ProductLanguageAddOn);
                                MultiFileInstallManagerCommand command = GetInstallManagerCommand(language.LanguageAddOn, productLanguagePath);
                                commandList.Add(command.CommandID, command);
                            }
                        }
                    }
                }

            }
            catch
            {
                throw;
            }
        }

        private void GetVariantsItemForCommand(IEDProducts iedProduct, string packagePath, Dictionary<Guid, MultiFileInstallManagerCommand> commandList)
        {
            string variantType = string.Empty;
            string variantPath = string.Empty;
            if (iedProduct.Variants == null) return;
            foreach (IEDVariants variantItem in iedProduct.Variants)
            {
                // String.Replace changes each occurrence of Variant, so a VariantType of
                // ABCVariant gives the folder name ABCVariants.
                variantType = variantItem.VariantType.Replace("Variant", "Variants");
                variantPath = Path.Combine(packagePath, variantType);
                if (variantItem.HardwareVersion == null) continue;
                foreach (IEDHardware hwItem in variantItem.HardwareVersion)
                {
                    // Variant commands go under packagePath\variant type folder\HardwareVersion,
                    // and the hardware-level extras share that folder.
                    string hardwarePath = Path.Combine(variantPath, hwItem.HardwareVersion);
                    if (hwItem.VariantVersions != null)
                    {
                        foreach (IEDVariantsVersion item in hwItem.VariantVersions)
                        {
                            GetVariantVersionForCommand(item, hardwarePath, commandList);
                        }
                    }
                    if (hwItem.DocumentationItems != null) GetDocumentationForCommand(hwItem.DocumentationItems, hardwarePath, commandList);
                    if (hwItem.PreConfigurationItems != null) GetPreConfigurationForCommand(hwItem.PreConfigurationItems, hardwarePath, commandList);
                    if (hwItem.ACTTemplateItems != null) GetActTemplateForCommand(hwItem.ACTTemplateItems, hardwarePath, commandList);
                }
            }
        }

        private void GetVariantVersionForCommand(IEDVariantsVersion item, string packagePath, Dictionary<Guid, MultiFileInstallManagerCommand> commandList)
        {
            if (item.IsSelectedInExportUpdates)
            {
                // The module command is added with Add and has no ContainsKey guard, so a variant
                // version whose CommandID is already present throws.
                MultiFileInstallManagerCommand command = GetInstallManagerCommand(item.IEDModule, packagePath);
                if (command.DownloadCommand != null)
                {
                    commandList.Add(command.CommandID, command);
                }
            }
            // Version-level languages, pre-configurations and ACT templates go into the hardware
            // folder, next to the module.
            if (item.Languages != null) GetLanguagesForCommand(item.Languages, packagePath, commandList);
            if (item.PreConfigurationItems != null) GetPreConfigurationForCommand(item.PreConfigurationItems, packagePath, commandList);
            if (item.ACTTemplateItems != null) GetActTemplateForCommand(item.ACTTemplateItems, packagePath, commandList);
        }

        private void GetIEDConnectivityPackageCommand(IEDProducts iedProduct, string packagePath, Dictionary<Guid, MultiFileInstallManagerCommand> commandList)
        {
            string versionPath = string.Empty;
            MultiFileInstallManagerCommand command = null;
            // IEDConnPack must not be null for a conn pack product. It is enumerated without a
            // check.
            foreach (IEDConnPack item in iedProduct.IEDConnPack)
            {
                if (item.IsSelectedInExportUpdates)
                {
                    // A selected conn pack's installable goes under packagePath\Version, while its
                    // languages go directly under packagePath.
                    versionPath = Path.Combine(packagePath, item.Version);
                    command = GetInstallManagerCommand(item.ConnPack, versionPath);
                    if (!commandList.ContainsKey(command.CommandID))
                    {
                        commandList.Add(command.CommandID, command);
                    }
                    if (item.Languages != null) GetLanguagesForCommand(item.Languages, packagePath, commandList);
                }
                // For a selected pack this second call adds nothing new, because
                // GetLanguagesForCommand skips CommandIDs that are already listed. For an
                // unselected pack it is the only call.
                if (item.Languages != null) GetLanguagesForCommand(item.Languages, packagePath, commandList);
            }
        }

        private void GetLanguagesForCommand(IEDVersionLanguages[] items, string packagePath, Dictionary<Guid, MultiFileInstallManagerCommand> commandList)
        {
            try
            {
                int counter = 0;
                for (counter = 0; counter < items.Length; counter++)
                {
                    IEDVersionLanguages item = items[counter];
                    if (!item.IsSelectedInExportUpdates)
                        continue;

                    // The folder name comes from Helper.GetDirectoryNameForAddOn. A command is
                    // made only for an export-selected language that Helper reports as selected in
                    // the configured SelectedLanguages.
                    string languagePath = Path.Combine(packagePath, Helper.GetDirectoryNameForAddOn(item.Language));
                    if (Helper.CheckIfIEDVersionLanguageIsSelected(updateManagerConfiguration.SelectedLanguages, item))
                    {
                        MultiFileInstallManagerCommand command = GetInstallManagerCommand(item.LanguageAddOn, languagePath);
                        if (commandList.ContainsKey(command.CommandID))
                        {
                            continue;
                        }
                        commandList.Add(command.CommandID, command);
                    }
                }
            }
            catch
            {
                throw;
            }
        }

        private void GetDocumentationForCommand(IEDDocumentation[] items, string packagePath, Dictionary<Guid, MultiFileInstallManagerCommand> commandList)
        {
            string docPath = string.Empty;
            MultiFileInstallManagerCommand command = null;
            try
            {
                int counter = 0;
                for (counter = 0; counter < items.Length; counter++)
                {
                    IEDDocumentation item = items[counter];
                    // When no documentation languages are configured, no documentation command is
                    // made.
                    if (updateManagerConfiguration.SelectedDocumentationLanguages != null)
                    {
                        if (Helper.CheckIfDocumentationLanguageIsSelected(updateManagerConfiguration.SelectedDocumentationLanguages, item))
                        {
                            if (item.IsSelectedInExportUpdates)
                            {
                                docPath = Path.Combine(packagePath, Helper.GetDirectoryNameForAddOn(item.Language));
                                command = GetInstallManagerCommand(item.Documentation, docPath);
                                if (commandList.ContainsKey(command.CommandID))
                                {
                                    continue;
                                }
                                commandList.Add(command.CommandID, command);
                            }
                        }
                    }
                }
            }
            catch
            {
                throw;
            }
        }

        private void GetProductDocumentationForCommand(IEDDocumentation[] items, string packagePath, Dictionary<Guid, MultiFileInstallManagerCommand> commandList)
        {
            string docPath = string.Empty;
            MultiFileInstallManagerCommand command = null;
            try
            {
                int counter = 0;
                for (counter = 0; counter < items.Length; counter++)
                {
                    IEDDocumentation item = items[counter];
                    if (updateManagerConfiguration.SelectedDocumentationLanguages != null)
                    {
                        if (Helper.CheckIfDocumentationLanguageIsSelected(updateManagerConfiguration.SelectedDocumentationLanguages, item))
                        {
                            if (item.IsSelectedInExportUpdates)
                            {
                                // Product-level documents carry their own HardwareVersion, so they
                                // go one level deeper than documents found under a hardware
                                // version.
                                docPath = Path.Combine(packagePath, item.HardwareVersion, Helper.GetDirectoryNameForAddOn(item.Language));
                                command = GetInstallManagerCommand(item.Documentation, docPath);
                                if (commandList.ContainsKey(command.CommandID))
                                {
                                    continue;
                                }
                                commandList.Add(command.CommandID, command);
                            }
                        }
                    }
                }
            }
            catch
            {
                throw;
            }
        }

        private void GetPreConfigurationForCommand(IEDPreConfiguration[] items, string packagePath, Dictionary<Guid, MultiFileInstallManagerCommand> commandList)
        {
            MultiFileInstallManagerCommand command = null;
            string prePath = string.Empty;
            try
            {
                int counter = 0;
                for (counter = 0; counter < items.Length; counter++)
                {
                    IEDPreConfiguration item = items[counter];
                    // When no pre-configurations are configured, no pre-configuration command is
                    // made; otherwise Helper decides by language.
                    if (updateManagerConfiguration.SelectedPreConfigurations != null)
                    {
                        if (Helper.CheckIfPreConfigLanguageIsSelected(updateManagerConfiguration.SelectedPreConfigurations, item))
                        {
                            if (item.IsSelectedInExportUpdates)
                            {
                                prePath = Path.Combine(packagePath, Helper.GetDirectoryNameForAddOn(item.Language));
                                command = GetInstallManagerCommand(item.PreConfiguration, prePath);
                                if (commandList.ContainsKey(command.CommandID))
                                {
                                    continue;
                                }
                                commandList.Add(command.CommandID, command);
                            }
                        }
                    }
                }
            }
            catch
            {
                throw;
            }
        }

        private void GetProductPreConfigurationForCommand(IEDPreConfiguration[] items, string packagePath, Dictionary<Guid, MultiFileInstallManagerCommand> commandList)
        {
            MultiFileInstallManagerCommand command = null;
            string prePath = string.Empty;
            try
            {
                int counter = 0;
                for (counter = 0; counter < items.Length; counter++)
                {
                    IEDPreConfiguration item = items[counter];
                    if (updateManagerConfiguration.SelectedPreConfigurations != null)
                    {
                        if (Helper.CheckIfPreConfigLanguageIsSelected(updateManagerConfiguration.SelectedPreConfigurations, item))
                        {
                            if (item.IsSelectedInExportUpdates)
                            {
                                // As with product documents, the item's HardwareVersion adds one
                                // folder level below packagePath.
                                prePath = Path.Combine(packagePath, item.HardwareVersion, Helper.GetDirectoryNameForAddOn(item.Language));
                                command = GetInstallManagerCommand(item.PreConfiguration, prePath);
                                if (commandList.ContainsKey(command.CommandID))
                                {
                                    continue;
                                }
                                commandList.Add(command.CommandID, command);
                            }
                        }
                    }
                }
            }
            catch
            {
                throw;
            }
        }

        private void GetProductActTemplateForCommand(IEDACTTemplate[] items, string packagePath, Dictionary<Guid, MultiFileInstallManagerCommand> commandList)
        {
            MultiFileInstallManagerCommand command = null;
            string acttempPath = string.Empty;
            try
            {
                int counter = 0;
                for (counter = 0; counter < items.Length; counter++)
                {
                    IEDACTTemplate item = items[counter];
                    // With ACTTemplateDownload off, no ACT template command is made.
                    if (updateManagerConfiguration.ACTTemplateDownload)
                    {
                        if (item.IsSelectedInExportUpdates)
                        {
                            // The Language value is used as the folder name as it stands, not
                            // passed through Helper.GetDirectoryNameForAddOn as the other item
                            // types are.
                            acttempPath = Path.Combine(packagePath, item.HardwareVersion, item.Language);
                            command = GetInstallManagerCommand(item.ACTTemplate, acttempPath);
                            if (commandList.ContainsKey(command.CommandID))
                            {
                                continue;
                            }
                            commandList.Add(command.CommandID, command);
                        }
                    }
                }
            }
            catch
            {
                throw;
            }
        }


        private void GetActTemplateForCommand(IEDACTTemplate[] items, string packagePath, Dictionary<Guid, MultiFileInstallManagerCommand> commandList)
        {
            // Besides the download setting and the export flag, templates already installed are
            // skipped here. The product-level variant above does not make this check.
            if (!updateManagerConfiguration.ACTTemplateDownload) return;
            string acttempPath = string.Empty;
            try
            {
                foreach (var item in items)
                {
                    if (item.IsInstalled) continue;
                    if (!item.IsSelectedInExportUpdates) continue;
                    acttempPath = Path.Combine(packagePath, item.Language);
                    var command = GetInstallManagerCommand(item.ACTTemplate, acttempPath);
                    if (!commandList.ContainsKey(command.CommandID))
                    {
                        commandList.Add(command.CommandID, command);
                    }
                }
            }
            catch
            {
                throw;
            }
        }

        private void GetProductInstallItem(PCMProducts pcmProductItems, ref List<string> selectedAddOnHotFixes)
        {
            // The ref list is always replaced, even on the early returns, so callers get an empty
            // list rather than null. A code is added once for each hotfix that has that language
            // selected. Two hotfixes with a selected "de" language hotfix give ["de", "de"].
            selectedAddOnHotFixes = new List<string>();
            if (pcmProductItems.PCMProductHotFixes == null) return;
            var hotFixes = pcmProductItems.PCMProductHotFixes.OrderBy(e => e.InstallOrder);
            if (updateManagerConfiguration.SelectedLanguages.Count() <= 0) return;
            string[] selectedLanguages = updateManagerConfiguration.SelectedLanguages;
            for (int counter = 0; counter < selectedLanguages.Length; counter++)
            {
                string selectedLang = selectedLanguages[counter];
                foreach (ProductHotFix productHotFix in hotFixes)
                {
                    if (productHotFix.LangAddonHotFixes == null) continue;
                    var addon = productHotFix.LangAddonHotFixes.Where(e => e.PCMProductHotFixLanguageAddOn == selectedLang);
                    if (addon.Count() > 0)
                    {
                        var hotfix = addon.ElementAt(0);
                        if (hotfix.IsSelectedInExportUpdates)
                        {
                            selectedAddOnHotFixes.Add(hotfix.PCMProductHotFixLanguageAddOn);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Ises the current user selected screen.
        /// </summary>
        /// <param name="iEDVariantsVersion">The i ed variants version.</param>
        /// <returns></returns>
        private bool IsCurrentUserSelectedScreen(IEDVariantsVersion iEDVariantsVersion)
        {
            // This is the same three-way screen rule used for variant versions in
            // AddIedProductFilesToExportFilesList: Expert export flag, CP variant flag,
            // Recommended variant flag.
            return ((selectedScreenInUM == SelectedScreen.Expert && iEDVariantsVersion.IsSelectedInExportUpdates) || (selectedScreenInUM == SelectedScreen.CP && iEDVariantsVersion.IsCPVariantSelected) || (selectedScreenInUM == SelectedScreen.Recommended && iEDVariantsVersion.IsRecommendedVariantVersionSelected));
        }

        /// <summary>
        /// Gets the selected connectivity package and variant items to export.
        /// </summary>
        /// <param name="iedProduct">The ied product.</param>
        private void GetSelectedIEDTypeItemsToExport(IEDProducts iedProduct)
        {
            try
            {
                // The conn pack files are added before the variant files, so they come first in
                // the list and in the copy order.
                AddIedConnPackFilesToExportFilesList(iedProduct);
                if (iedProduct.Variants != null)
                {
                    foreach (IEDVariants variantItem in iedProduct.Variants.Where(e => e != null))
                    {
                        if (variantItem.HardwareVersion != null)
                        {
                            foreach (var item in variantItem.HardwareVersion)
                            {
                                // VariantVersions must be non-null for each hardware item. A null
                                // throws, and the IED pass is ended by its catch.
                                foreach (IEDVariantsVersion variantVersion in item.VariantVersions.Where(e => IsCurrentUserSelectedScreen(e)))
                                {
                                    if (!string.IsNullOrEmpty(variantVersion.DownloadPath))
                                    {
                                        if (System.IO.File.Exists(variantVersion.DownloadPath))
                                        {
                                            AddFilesToExportFilesList(variantVersion.DownloadPath, variantVersion.IsDownloaded);
                                        }
                                    }
                                }
                                if (item.DocumentationItems != null) GetDocumentationItemsToExport(item.DocumentationItems);
                                if (item.PreConfigurationItems != null) GetPreConfigurationItemsToExport(item.PreConfigurationItems);
                                if (item.ACTTemplateItems != null) GetActTemplateItemsToExport(item.ACTTemplateItems);
                            }
                        }
                    }
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Gets the selected languages items to export.
        /// </summary>
        /// <param name="iedVariantsLangItems">The ied variants lang items.</param>
        private void GetLanguagesItemsToExport(IEDVersionLanguages[] iedVariantsLangItems)
        {
            try
            {
                foreach (IEDVersionLanguages lang in iedVariantsLangItems)
                {
                    // The language must be selected in the configuration as Helper reports it, and
                    // its screen flag must be set. Only then is an existing file added.
                    if (!Helper.CheckIfIEDVersionLanguageIsSelected(updateManagerConfiguration.SelectedLanguages, lang)) continue;

                    if (((selectedScreenInUM == SelectedScreen.Expert) && lang.IsSelectedInExportUpdates) ||
                        ((selectedScreenInUM == SelectedScreen.CP) && lang.IsSelectedInConnPack) ||
                        ((selectedScreenInUM == SelectedScreen.Recommended) && lang.IsSelectedInRecommendedUpdates)
                          )
                    {
                        if (!string.IsNullOrEmpty(lang.DownloadPath))
                        {
                            if (File.Exists(lang.DownloadPath))
                            {
                                AddFilesToExportFilesList(lang.DownloadPath, lang.IsDownloaded);
                            }
                        }
                    }
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Gets the selected documentation items to export.
        /// </summary>
        /// <param name="iedDocumentationItems">The ied documentation items.</param>
        private void GetDocumentationItemsToExport(IEDDocumentation[] iedDocumentationItems)
        {
            try
            {
                foreach (IEDDocumentation documents in iedDocumentationItems)
                {
                    // Helper decides whether the document's language is among the configured
                    // documentation languages. The screen flags then decide the rest.
                    if (!Helper.CheckIfDocumentationLanguageIsSelected(updateManagerConfiguration.SelectedDocumentationLanguages, documents)) continue;
                    if (((selectedScreenInUM == SelectedScreen.Expert) && documents.IsSelectedInExportUpdates) ||
                        ((selectedScreenInUM == SelectedScreen.CP) && documents.IsSelectedInConnPack) ||
                        ((selectedScreenInUM == SelectedScreen.Recommended) && documents.IsSelectedInRecommendedUpdates)
                        )
                    {
                        AddFilesToExportFilesList(documents.DownloadPath, documents.IsDownloaded);
                    }
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Gets the selected pre configuration items to export.
        /// </summary>
        /// <param name="iedPreConfigurationItems">The ied pre configuration items.</param>
        private void GetPreConfigurationItemsToExport(IEDPreConfiguration[] iedPreConfigurationItems)
        {
            try
            {
                foreach (IEDPreConfiguration preConfig in iedPreConfigurationItems)
                {
                    // Helper decides by the configured pre-configurations. A selected item whose
                    // file path is empty or missing adds nothing.
                    if (!Helper.CheckIfPreConfigLanguageIsSelected(updateManagerConfiguration.SelectedPreConfigurations, preConfig)) continue;
                    if (((selectedScreenInUM == SelectedScreen.Expert) && preConfig.IsSelectedInExportUpdates) ||
                        ((selectedScreenInUM == SelectedScreen.CP) && preConfig.IsSelectedInConnPack) ||
                        ((selectedScreenInUM == SelectedScreen.Recommended) && preConfig.IsSelectedInRecommendedUpdates)
                        )
                    {
                        if(!string.IsNullOrEmpty(preConfig.DownloadPath))
                        {
                            if(File.Exists(preConfig.DownloadPath))
                            {
                                AddFilesToExportFilesList(preConfig.DownloadPath, preConfig.IsDownloaded);
                            }
                        }
                    }
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Gets the selected act template items to export.
        /// </summary>
        /// <param name="iedActTemplateItems">The ied act template items.</param>
        private void GetActTemplateItemsToExport(IEDACTTemplate[] iedActTemplateItems)
        {
            try
            {
                foreach (IEDACTTemplate actTemplate in iedActTemplateItems)
                {
                    // With ACTTemplateDownload off, every template is skipped. The setting is read
                    // again for each item.
                    if (!updateManagerConfiguration.ACTTemplateDownload) continue;
                    if (((selectedScreenInUM == SelectedScreen.Expert) && actTemplate.IsSelectedInExportUpdates) ||
                        ((selectedScreenInUM == SelectedScreen.CP) && actTemplate.IsSelectedInConnPack) ||
                        ((selectedScreenInUM == SelectedScreen.Recommended) && actTemplate.IsSelectedInRecommendedUpdates)
                        )
                    {
                        if (!string.IsNullOrEmpty(actTemplate.DownloadPath))
                        {
                            if (File.Exists(actTemplate.DownloadPath))
                            {
                                AddFilesToExportFilesList(actTemplate.DownloadPath, actTemplate.IsDownloaded);
                            }
                        }
                    }
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Adds the files to export files list.
        /// </summary>
        /// <param name="filePath">The file path.</param>
        /// <param name="IsDownloaded">if set to <c>true</c> [is downloaded].</param>
        private void AddFilesToExportFilesList(string filePath, bool IsDownloaded)
        {
            try
            {
                // Empty paths, missing files and calls made before any entry point has created the
                // list are ignored without an error.
                if (string.IsNullOrEmpty(filePath)) return;
                if (!File.Exists(filePath)) return;
                if (updateManagerConfiguration == null) return;
                if (updateFilesList == null) return;

                // Offline installation mode takes only items flagged as downloaded; otherwise
                // every existing file is taken.
                bool isToBeExported = !updateManagerConfiguration.IsOfflineInstalltionMode || (updateManagerConfiguration.IsOfflineInstalltionMode && IsDownloaded);

                if (isToBeExported)
                {
                    // List.Contains compares strings exactly, so the same file written with
                    // different letter case would be added and counted twice. Each file that is
                    // added grows the total by its size and the item count by one.
                    if (!updateFilesList.Contains(filePath))
                    {
                        updateFilesList.Add(filePath);
                        sizeOfSelectedFilesToExportOrImport += GetFileSize(filePath);
                        numberOfItemsToBeImportedOrExported += 1;
                    }
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Gets the size of the file.
        /// </summary>
        /// <param name="filePath">The file path.</param>
        /// <returns></returns>
        private long GetFileSize(string filePath)
        {
            long fileSize = 0;
            // A file that is gone by now counts as 0 bytes instead of throwing.
            if (File.Exists(filePath))
            {
                FileInfo info = new FileInfo(filePath);
                fileSize = info.Length;
            }
            return fileSize;
        }

        /// <summary>
        /// Formats the file size.
        /// </summary>
        /// <param name="size">The size.</param>
        /// <returns></returns>
        private string FormatFileSize(long size)
        {
            String[] suffix = { "bytes", "KB", "MB", "GB", "TB", "PB", "EB" };
            // Zero is handled here because Math.Log of 0 is negative infinity and would give no
            // valid suffix index.
            if (size == 0) return "0 " + suffix[0];
            long bytes = Math.Abs(size);
            // The suffix index is the whole number of 1024 steps. For 1536 bytes, log base 1024 is
            // about 1.06, so the place is 1 and the value is 1.5, giving "1.5KB".
            int place = Convert.ToInt32(Math.Floor(Math.Log(bytes, 1024)));
            double num = Math.Round(bytes / Math.Pow(1024, place), 1);
            // Only the zero case has a space before its suffix, so 500 bytes gives "500bytes". The
            // number is printed in the current culture's format.
            return (Math.Sign(size) * num).ToString() + suffix[place];
        }

        /// <summary>
        /// Gets the export download install commands.
        /// </summary>
        /// <param name="pcmProducts">The PCM products.</param>
        /// <param name="sabProducts">The sab products.</param>
        /// <param name="iedProducts">The ied products.</param>
        /// <param name="generalUpdates">The general updates.</param>
        /// <param name="umUpdates">The um updates.</param>
        /// <param name="allCommands">All commands.</param>
        public void GetExportDownloadInstallCommands(PCMProductConfiguration pcmProducts, SABProductConfiguration sabProducts, PCMConnPackDependencyMatrixConfiguration iedProducts, GeneralProductUpdatesConfiguration generalUpdates, UpdateManagerUpdatesConfiguration umUpdates, Dictionary<Guid, MultiFileInstallManagerCommand> allCommands)
        {
            try
            {
                // The groups run in order: PCM, SAB, general products, update manager updates,
                // then IED. An exception in one is logged and skips the rest, and commands already
                // added stay in allCommands. The PCM, SAB and general configurations must not be
                // null.
                GetSelectedPCMProductItems(pcmProducts, pcmCommandsDir, allCommands, true);
                GetSelectedSABProductItems(sabProducts, sabCommandsDir, allCommands, true);
                GetSelectedProductUpdatItems(generalUpdates, generalCommandsDir, allCommands, true);
                GetSelectedUmUpdate_v2Items(umUpdates, umUpdateCommandsDir, allCommands, true);
                GetConnPackDownloadInstallCommands(iedProducts, false, true, allCommands);
            }
            catch (Exception ex)
            {
                exceptionHandler.LogMessage(ex, "Export Error", "Failed to create files commands", ErrorSeverity.High);
            }
        }

        /// <summary>
        /// Gets the ConnPackge download install commands.
        /// </summary>
        /// <param name="iedProducts">The ied products.</param>
        /// <param name="isRecommededInstallationMode">if set to <c>true</c> [is recommeded installation mode].</param>
        /// <param name="isdownloadOnly">if set to <c>true</c> [isdownload only].</param>
        /// <param name="allCommands">All commands.</param>
        public void GetConnPackDownloadInstallCommands(PCMConnPackDependencyMatrixConfiguration iedProducts, bool isRecommededInstallationMode, bool isdownloadOnly, Dictionary<Guid, MultiFileInstallManagerCommand> allCommands)
        {
            string productCommandsDir = string.Empty;
            // iedProducts and its Products must not be null. Each product's commands go under
            // destinationImagesDir\IEDType. There is no catch here, so failures reach the caller.
            foreach (IEDProducts iedProduct in iedProducts.Products)
            {
                productCommandsDir = Path.Combine(destinationImagesDir, iedProduct.IEDType);
                if (iedProduct.TypeDataIntegrationType == IEDTypeDataIntegrationType.ConnectivityPackge)
                {
                    GetIEDConnectivityPackageCommand(iedProduct, productCommandsDir, allCommands);
                }
                // Variants are collected for every product type, not only for IEDVariant products.
                GetVariantsItemForCommand(iedProduct, productCommandsDir, allCommands);

                if (iedProduct.Languages != null) GetLanguagesForCommand(iedProduct.Languages, productCommandsDir, allCommands);
                if (iedProduct.DocumentationItems != null) GetProductDocumentationForCommand(iedProduct.DocumentationItems, productCommandsDir, allCommands);
                if (iedProduct.PreConfigurationItems != null) GetProductPreConfigurationForCommand(iedProduct.PreConfigurationItems, productCommandsDir, allCommands);
                if (iedProduct.ACTTemplateItems != null) GetProductActTemplateForCommand(iedProduct.ACTTemplateItems, productCommandsDir, allCommands);
            }
        }

        #region Export and import

        /// <summary>
        /// Folder of a package (and of the download folder) holding the update files and their
        /// catalog; the local update files are kept in "Update Files".
        /// </summary>
        private const string ExportPackageFolder = "ExportPackage";
        private const string UpdateFilesFolder = "Update Files";

        /// <summary>
        /// Only the two-argument constructor sets this field. With the one-argument constructor it
        /// stays null, and the after-success step of ImportAndInstall throws. RunExportOrImport
        /// then logs that.
        /// </summary>
        private RecommendedUpdatesManager recommendedUpdatesManager;

        /// <summary>
        /// Raised on the worker thread when the copying starts, with the files to copy, the number
        /// of installables among them and the destination folder.
        /// </summary>
        public event Action<List<string>, int, string> ExportOrImportStartedEvent;

        /// <summary>
        /// Raised on the worker thread after each file copied.
        /// </summary>
        public event Action<ExportImportManagerEventArgs> ExportOrImportProgressEvent;

        /// <summary>
        /// Raised on the worker thread once an export or import has ended, also when the package
        /// was refused.
        /// </summary>
        public event Action<ExportOrImportEventArgs> ExportOrImportCompletedEvent;

        /// <summary>
        /// Initializes a new instance that installs what it imports through the given manager.
        /// </summary>
        /// <param name="currentConfiguration">The current configuration.</param>
        /// <param name="recommendedUpdatesManager">Downloads and installs the imported updates.</param>
        public ExportOrImportUtility(IUpdateManagerConfiguration currentConfiguration, RecommendedUpdatesManager recommendedUpdatesManager)
            : this(currentConfiguration)
        {
            this.recommendedUpdatesManager = recommendedUpdatesManager;
        }

        /// <summary>
        /// Exports the selected downloads of SparedFilesLocation to DestinationFolderPath on a
        /// background thread. The local update files and their catalog are put in the package's
        /// ExportPackage folder first, and the export is refused when they do not match the
        /// catalog; the files keep their place relative to SparedFilesLocation. The update files
        /// go along in "Update Files", so that the package is also an offline source.
        /// </summary>
        public void Export(PCMProductConfiguration pcmProducts, SABProductConfiguration sabProducts, PCMConnPackDependencyMatrixConfiguration iedProducts, GeneralProductUpdatesConfiguration generalUpdates, UpdateManagerUpdatesConfiguration umUpdates)
        {
            // Both paths are captured now, so a later change to DestinationFolderPath does not
            // affect a run already started.
            string sourcePath = updateManagerConfiguration.SparedFilesLocation;
            string destinationPath = DestinationFolderPath;
            RunExportOrImport(ProgressMode.Export, destinationPath, () =>
            {
                string packagePath = Path.Combine(sourcePath, ExportPackageFolder);
                string updateFilesPath = Path.Combine(sourcePath, UpdateFilesFolder);
                // The top-level XML files of Update Files and the checksum file are copied into
                // SparedFilesLocation\ExportPackage, overwriting older copies. A missing checksum
                // file throws, and the run ends unsuccessfully.
                foreach (string updateFile in Directory.GetFiles(updateFilesPath, "*.xml").Concat(new[] { Path.Combine(updateFilesPath, Constants.UpdateCheckSumFile) }))
                {
                    File.Copy(updateFile, Path.Combine(packagePath, Path.GetFileName(updateFile)), true);
                }
                // Validation has to come after that copy, because it reads the catalog and
                // download file from sourcePath\ExportPackage. It also sets SourceFolderPath to
                // sourcePath, which the listing and CopyFiles use.
                if (!ValidateExportAndImportPath(destinationPath, sourcePath)) return null;

                List<string> files = GetSelectedItemsToExport(pcmProducts, sabProducts, iedProducts, generalUpdates, umUpdates);
                // The whole package folder is copied, sub-folders included, but only the top level
                // of Update Files. These entries bypass the item count and are not checked for
                // duplicates.
                files.AddRange(Directory.GetFiles(packagePath, "*", SearchOption.AllDirectories));
                files.AddRange(Directory.GetFiles(updateFilesPath));
                return files;
            });
        }

        /// <summary>
        /// Imports the selected updates of the package in SourceFolderPath into
        /// DestinationFolderPath on a background thread and, when the package passes the integrity
        /// check, installs them through the recommended updates manager (its events tell the
        /// progress of the installation).
        /// </summary>
        public void ImportAndInstall(PCMProductConfiguration pcmProducts, SABProductConfiguration sabProducts, PCMConnPackDependencyMatrixConfiguration iedProducts, GeneralProductUpdatesConfiguration generalUpdates, UpdateManagerUpdatesConfiguration umUpdates)
        {
            string sourcePath = SourceFolderPath;
            string destinationPath = DestinationFolderPath;
            RunExportOrImport(ProgressMode.Import, destinationPath, () =>
            {
                // On an unsuccessful validation the run ends with nothing copied. umUpdates is not
                // used for listing and is passed only to the installation step.
                if (!ValidateExportAndImportPath(destinationPath, sourcePath)) return null;
                return GetSelectedItemsToImport(pcmProducts, sabProducts, iedProducts, generalUpdates);
            }, () => recommendedUpdatesManager.DownloadAndInstall(false, pcmProducts, sabProducts, iedProducts, generalUpdates, umUpdates));
        }

        /// <summary>
        /// Runs one export or import on a background thread: lists the files (null when the
        /// package is refused), copies them below the destination in the place they have below the
        /// source, raises the events, and runs afterSuccess when every file was copied.
        /// </summary>
        private void RunExportOrImport(ProgressMode mode, string destinationPath, Func<List<string>> listFiles, Action afterSuccess = null)
        {
            // Runs on one instance share updateFilesList, the counters and SourceFolderPath. A
            // second run started before the first has listed its files resets them.
            Thread worker = new Thread(() =>
            {
                ExportOrImportEventArgs result = new ExportOrImportEventArgs();
                result.ProgressType = mode;
                result.FailedItems = new List<ExportManagerSelectedItem>();
                // ExportOrImportDrive is the root of the destination, such as "E:\". When the
                // destination is missing it is the raw path instead, but validation then refuses
                // the run before DriveInfo is built.
                result.IsValidExportPath = Directory.Exists(destinationPath);
                result.ExportOrImportDrive = result.IsValidExportPath ? Path.GetPathRoot(Path.GetFullPath(destinationPath)) : destinationPath;
                // Both space flags start as true, so a run refused during listing does not report
                // a shortage of disk space.
                result.IsDiscSpaceAvailableForExport = result.IsDiscSpaceAvailableForImport = true;
                try
                {
                    List<string> files = listFiles();
                    if (files != null)
                    {
                        // The total covers every listed file, including installers, package files
                        // and any path listed twice. It is therefore at least the value kept in
                        // sizeOfSelectedFilesToExportOrImport.
                        result.SelectedFilesSize = files.Sum(file => GetFileSize(file));
                        // This is the count from AddFilesToExportFilesList. It excludes the files
                        // taken in by whole-folder listings.
                        result.NumberOfInstallables = numberOfItemsToBeImportedOrExported;
                        // The free space must be strictly greater than the total; equal space
                        // refuses the copy. The export and import flags always get the same value.
                        result.IsDiscSpaceAvailableForExport = result.IsDiscSpaceAvailableForImport = new DriveInfo(result.ExportOrImportDrive).AvailableFreeSpace > result.SelectedFilesSize;
                        if (result.IsDiscSpaceAvailableForExport)
                        {
                            CopyFiles(files, mode, destinationPath, result);
                            // The run counts as successful once the copy loop finishes, even with
                            // failed items. Those are reported in FailedItems instead.
                            result.IsExportOrImportSuccessful = true;
                        }
                    }
                }
                catch (Exception ex)
                {
                    exceptionHandler.LogMessage(ex, mode + " Error", "Failed to copy the update files", ErrorSeverity.High);
                }

                try
                {
                    ExportOrImportCompletedEvent?.Invoke(result);
                    // The completed event is raised before the after-success step. A handler that
                    // throws skips that step, because both share this try.
                    if (result.IsExportOrImportSuccessful && result.FailedItems.Count == 0 && afterSuccess != null)
                    {
                        afterSuccess();
                    }
                }
                catch (Exception ex)
                {
                    // Nothing may escape the worker thread.
                    exceptionHandler.LogMessage(ex, mode + " Error", "Failed to complete the export or import", ErrorSeverity.High);
                }
            });
            // A background thread does not keep the process alive, so closing the application ends
            // an unfinished copy.
            worker.IsBackground = true;
            worker.Start();
        }

        /// <summary>
        /// Copies the files below destinationPath, each in the place it has below SourceFolderPath
        /// (a file from elsewhere goes to destinationPath itself), and reports the progress. A file
        /// that cannot be copied is added to the failed items.
        /// </summary>
        private void CopyFiles(List<string> files, ProgressMode mode, string destinationPath, ExportOrImportEventArgs result)
        {
            // Trailing separators are removed so that stripping this prefix leaves a clean
            // relative path.
            string sourcePath = SourceFolderPath.TrimEnd('\\', '/');
            // Listeners learn the file list, the installable count and the destination before the
            // first copy starts.
            ExportOrImportStartedEvent?.Invoke(files, result.NumberOfInstallables, destinationPath);
            DateTime start = DateTime.Now;
            long copiedSize = 0;
            for (int index = 0; index < files.Count; index++)
            {
                string file = files[index];
                // The prefix match ignores case. With source D:\Spared, the file
                // D:\Spared\ExportPackage\a.xml becomes ExportPackage\a.xml below the destination.
                // Files from elsewhere land directly in the destination by name, and overwrite one
                // another when names repeat.
                string relativePath = file.StartsWith(sourcePath, StringComparison.OrdinalIgnoreCase) ? file.Substring(sourcePath.Length).TrimStart('\\', '/') : Path.GetFileName(file);
                string target = Path.Combine(destinationPath, relativePath);
                try
                {
                    // Missing folders of the target are created first, because File.Copy does not
                    // create them. An existing target is overwritten.
                    Directory.CreateDirectory(Path.GetDirectoryName(target));
                    File.Copy(file, target, true);
                }
                catch (Exception ex)
                {
                    // A failed file does not stop the loop. Its error text and target path are
                    // kept for the completed event.
                    result.FailedItems.Add(new ExportManagerSelectedItem { IsExportSuccess = false, Error = ex.Message, ExportedPath = target });
                }
                // The source size is counted even when the copy failed, so the remaining estimate
                // still reaches zero at the end.
                copiedSize += GetFileSize(file);

                ExportImportManagerEventArgs progress = new ExportImportManagerEventArgs();
                progress.ProgressMode = mode;
                progress.Progress = index + 1;
                progress.TotalFilesCount = files.Count;
                progress.TotalExportedFilesSize = FormatFileSize(result.SelectedFilesSize);
                progress.DestinationFolderPath = destinationPath;
                TimeSpan elapsed = DateTime.Now - start;
                // The remaining time is the elapsed time multiplied by the ratio of bytes left to
                // bytes done. After 10 seconds with 100 of 400 MB done, that is 10 × 300 / 100 =
                // 30 seconds, shown as "00:00:30". The hh field holds only the hours part, so
                // whole days are not shown.
                progress.TimeRemaining = TimeSpan.FromTicks(copiedSize == 0 ? 0 : (long)(elapsed.Ticks * ((double)(result.SelectedFilesSize - copiedSize) / copiedSize))).ToString(@"hh\:mm\:ss");
                ExportOrImportProgressEvent?.Invoke(progress);
            }
        }

        #endregion
    }
}
