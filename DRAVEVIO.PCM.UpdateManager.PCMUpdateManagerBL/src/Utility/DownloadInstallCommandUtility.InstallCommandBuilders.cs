/*
 * Turns update selections from currentConfiguration and the passed product configurations into
 * MultiFileInstallManagerCommand objects, which are added to a caller-owned dictionary keyed by
 * CommandID. Each builder filters items by selection flags, installed state or selected languages
 * and computes a target directory. It then hands the item to the three-argument GetInstallCommand,
 * which fills the download file map and maps UpdateType to an install command. The two-argument
 * overload builds uninstall commands and reads the class field isUninstallOnly. The Chk predicates
 * combine a per-item connection-pack or recommended-updates flag with configured selections, and
 * any exception counts as not selected.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL.Configurations;
using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerInterfaces;

namespace DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL.Utility
{
    public partial class DownloadInstallCommandUtility
    {
        /// <summary>
        /// Adds one command for each pairing of a hotfix and a selected language where the hotfix
        /// lists an add-on for that language that is selected and not yet installed. Nothing is
        /// added when the product has no hotfixes or no languages are selected. The layout is
        /// productInstallDir, then the hotfix folder, then the language folder. GetInstallCommand
        /// adds a folder named after the installable file beneath that.
        /// </summary>
        private void CreateSABLanguageAddonHotFixCommand(SABProducts product, string productInstallDir, Dictionary<Guid, MultiFileInstallManagerCommand> downloadInstallCommands, Boolean isDownloadOnly)
        {

            if(product.SABProductHotFixes!=null)
            {
                // OrderBy is stable, so hotfixes are handled in InstallOrder and ties keep their
                // configured order.
                var productHotFixes = product.SABProductHotFixes.OrderBy(x => x.InstallOrder);

                // This check only short-circuits the work, because an empty selection would leave
                // the loop below with nothing to do anyway.
                if (this.currentConfiguration.SelectedLanguages.Count() > 0)
                {
                    // Languages are the outer loop, so commands are added grouped by language and,
                    // within a language, in hotfix InstallOrder. productHotFixes is a deferred
                    // query and is sorted again on each pass.
                    foreach (string language in this.currentConfiguration.SelectedLanguages)
                    {
                        foreach (SABProductHotFix item in productHotFixes)
                        {
                            // Example: productInstallDir "C:\P" and ProductHotFix "HF1" give
                            // "C:\P\HF1". For language "X", the add-on directory on the lines
                            // below becomes "C:\P\HF1\X".
                            string hotFixDir = Path.Combine(productInstallDir, item.ProductHotFix);
                            if (item.LangAddonHotFixes != null)
                            {
                                // Only add-ons tied to the selected language pass this filter.
                                var languageAddOnHotFix = item.LangAddonHotFixes.Where(x => x.SABProductHotFixLanguageAddOn == language);
                                if (languageAddOnHotFix.Count() > 0)
                                {
                                    // Only the first add-on that matches the language is used, and
                                    // further entries for the same language on this hotfix are
                                    // ignored. Because of the filter, its
                                    // SABProductHotFixLanguageAddOn equals the loop language, so
                                    // the next line uses the language as the folder name.
                                    SABLanguageAddOnHotFix languageHotFixItem = languageAddOnHotFix.ElementAt(0);
                                    string languageAddOnHotFixDir = Path.Combine(hotFixDir, languageHotFixItem.SABProductHotFixLanguageAddOn);
                                    if (!languageHotFixItem.IsInstalled && languageHotFixItem.IsSelected)
                                    {
                                        // GetInstallCommand supplies the download map, CommandID
                                        // and install type. The hotfix identity fields below are
                                        // set only in this builder, so commands from the other
                                        // builders keep their default values for them.
                                        MultiFileInstallManagerCommand languageAddOnHotFixCommand = this.GetInstallCommand(languageHotFixItem.LanguageAddOnHotFixItem, languageAddOnHotFixDir, isDownloadOnly);
                                        languageAddOnHotFixCommand.RollUpHotFixIDs = languageHotFixItem.RollUpHotFixIDs;
                                        languageAddOnHotFixCommand.HotFixID = languageHotFixItem.HotFixID;
                                        languageAddOnHotFixCommand.IsRollUp = languageHotFixItem.IsRollUp;
                                        languageAddOnHotFixCommand.HotFixRegistryPath=languageHotFixItem.HotFixRegistryPath;
                                        // Dictionary.Add throws ArgumentException when CommandID
                                        // is already a key. The DownloadID of each add-on hotfix
                                        // must therefore differ from every other command collected
                                        // into the same dictionary, including those from the other
                                        // builders.
                                        downloadInstallCommands.Add(languageAddOnHotFixCommand.CommandID, languageAddOnHotFixCommand);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Adds a command for each language add-on that is selected, not installed, and whose
        /// ProductLanguageAddOn is among the selected languages. The files go under
        /// productInstallDir\&lt;ProductLanguageAddOn&gt;\&lt;installable file name without
        /// extension&gt;.
        /// </summary>
        private void GetProdLangAddOnsCommands(SABProducts sabProduct, string productInstallDir, Dictionary<Guid, MultiFileInstallManagerCommand> downloadInstallCommands, Boolean isDownloadOnly)
        {
            if (sabProduct.SABProductLanguageAddOns != null)
            {
                foreach (SABProductLanguageAddOn prodLanguageAddOn in sabProduct.SABProductLanguageAddOns)
                {
                    if (!prodLanguageAddOn.IsInstalled && prodLanguageAddOn.IsSelected)
                    {
                        // The language is checked after the flags, so an add-on for a language
                        // that is not selected is skipped even when its IsSelected is true.
                        if (this.currentConfiguration.SelectedLanguages.Contains(prodLanguageAddOn.ProductLanguageAddOn))
                        {
                            string languageAddOnDir = Path.Combine(productInstallDir, prodLanguageAddOn.ProductLanguageAddOn);
                            MultiFileInstallManagerCommand languageAddOnCommand = this.GetInstallCommand(prodLanguageAddOn.LanguageAddOn, languageAddOnDir, isDownloadOnly);
                            downloadInstallCommands.Add(languageAddOnCommand.CommandID, languageAddOnCommand);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Adds a command for every selected entry in Products, placed under
        /// productDirPath\&lt;ProductTypeName&gt;. Only Products is null-checked, so
        /// generalProductUpdatesConfig itself must be non-null. Unlike the language add-on
        /// builders, no installed-state or language filter applies here.
        /// </summary>
        private void GetOtherProductsCommands(GeneralProductUpdatesConfiguration generalProductUpdatesConfig, string productDirPath, Dictionary<Guid, MultiFileInstallManagerCommand> downloadInstallCommands, Boolean isDownloadOnly)
        {
            if (generalProductUpdatesConfig.Products != null)
            {
                foreach (OtherProducts otherProduct in generalProductUpdatesConfig.Products)
                {
                    if (otherProduct.IsSelected)
                    {
                        string otherProductDir = Path.Combine(productDirPath, otherProduct.ProductTypeName);

                        MultiFileInstallManagerCommand otherProductCommand = this.GetInstallCommand(otherProduct.Product, otherProductDir, isDownloadOnly);
                        downloadInstallCommands.Add(otherProductCommand.CommandID, otherProductCommand);
                    }
                }
            }
        }

        /// <summary>
        /// Works like GetOtherProductsCommands, but reads Products_V2, accepts a null configuration
        /// and selects by IsSelectedInSoftwareUpdates. Each command is marked as a mandatory
        /// download and carries the item's InstallOrder, which no other builder here sets.
        /// </summary>
        private void GetUMCommands(UpdateManagerUpdatesConfiguration updateManagerUpdatesConfig, string productDirPath, Dictionary<Guid, MultiFileInstallManagerCommand> downloadInstallCommands, Boolean isDownloadOnly)
        {

            if (updateManagerUpdatesConfig != null)
            {
                if (updateManagerUpdatesConfig.Products_V2 != null)
                {
                    foreach (UMUpdate_V2 umproduct in updateManagerUpdatesConfig.Products_V2)
                    {
                        if (umproduct.IsSelectedInSoftwareUpdates == true)
                        {
                            string otherProductDir = Path.Combine(productDirPath, umproduct.ProductTypeName);
                            MultiFileInstallManagerCommand umUpdateCommand = this.GetInstallCommand(umproduct.Product, otherProductDir, isDownloadOnly);
                            // GetInstallCommand assigns DownloadCommand only for a non-null
                            // product, so umproduct.Product must not be null or this line throws
                            // NullReferenceException.
                            umUpdateCommand.DownloadCommand.IsMandatoryDownload = true;
                            umUpdateCommand.InstallOrder = umproduct.InstallOrder;
                            downloadInstallCommands.Add(umUpdateCommand.CommandID, umUpdateCommand);
                        }
                    }
                }

            }
        }

        /// <summary>
        /// Builds the download-and-install command for one item. The download directory is
        /// productDir plus the installable file's name without its extension. The main file and
        /// each non-empty additional file are mapped from RemoteFilePath into that directory. For a
        /// null product, the new command keeps only its default values and DownloadCommand stays
        /// unset.
        /// </summary>
        private MultiFileInstallManagerCommand GetInstallCommand(UpdateManagerDownloadItem product, string productDir, Boolean isDownloadOnly)
        {
            MultiFileInstallManagerCommand multiFileInstallManagerCommand = new MultiFileInstallManagerCommand();
            MultiFileDownloadCommand multiFileDownloadCommand = new MultiFileDownloadCommand();

            if (product != null)
            {
                multiFileDownloadCommand.UpdateItem = product;

                // Example: productDir "D:\U\Tool" with InstallableFileName "setup.msi" gives the
                // download directory "D:\U\Tool\setup" and the destination
                // "D:\U\Tool\setup\setup.msi". The source is RemoteFilePath combined with
                // "setup.msi".
                string fileNameWithoutExtension = Path.GetFileNameWithoutExtension(product.InstallableFileName);
                string productDownloadDir = Path.Combine(productDir, fileNameWithoutExtension);
                string downloadSourcePath = Path.Combine(product.RemoteFilePath, product.InstallableFileName);
                // One character is replaced throughout the source path before it becomes a map
                // key. The same replacement is repeated for each additional file, and destination
                // paths are left unchanged.
                downloadSourcePath = downloadSourcePath.Replace(("" + (char)(59)), ("" + (char)(57)));
                string downloadDestinationPath = Path.Combine(productDownloadDir, product.InstallableFileName);

                //To download multiple files
                multiFileDownloadCommand.DownloadFilesMap = new Dictionary<string, string>();
                // The map is keyed by source path, so Add throws if an additional file resolves to
                // the same source path as the main file or as another additional file.
                multiFileDownloadCommand.DownloadFilesMap.Add(downloadSourcePath, downloadDestinationPath);

                multiFileDownloadCommand.DownloadDirectory = productDownloadDir;

                multiFileInstallManagerCommand.CommandID = product.DownloadID;

                if (product.AdditionalFiles != null)
                {
                    foreach (string additionalFile in product.AdditionalFiles)
                    {
                        // Null or empty names are skipped, so they never add an entry whose source
                        // and destination would be only the bare directories.
                        if ((additionalFile != null) && (additionalFile.Length > 0))
                        {
                            downloadSourcePath = Path.Combine(product.RemoteFilePath, additionalFile);
                            downloadDestinationPath = Path.Combine(productDownloadDir, additionalFile);
                            downloadSourcePath = downloadSourcePath.Replace(("" + (char)(59)), ("" + (char)(57)));
                            multiFileDownloadCommand.DownloadFilesMap.Add(downloadSourcePath, downloadDestinationPath);
                        }
                    }
                }
                // DownloadCommand must be assigned before the switch, because the update type is
                // read back through DownloadCommand.UpdateItem.
                multiFileInstallManagerCommand.DownloadCommand = multiFileDownloadCommand;

                // Parameters is copied straight from InstallOptionalParameters for every update
                // type.
                multiFileInstallManagerCommand.Parameters = product.InstallOptionalParameters;
                UpdateType type = multiFileInstallManagerCommand.DownloadCommand.UpdateItem.Type;
                // MsiFilePath is set for every update type, not only MSI. It always equals the
                // main file's destination path in the download map.
                multiFileInstallManagerCommand.MsiFilePath = Path.Combine(productDownloadDir, product.InstallableFileName);
                switch (type)
                {
                    case UpdateType.Msi:
                        multiFileInstallManagerCommand.InstallCommand = InstallCommands.MsiInstall;
                        // The doubled braces in the format string are escapes, so MsiPackageID
                        // "ABC" becomes "{ABC}".
                        multiFileInstallManagerCommand.MsiProductCode = string.Format("{{{0}}}", product.MsiPackageID);
                        break;
                    case UpdateType.Hotfix:
                        multiFileInstallManagerCommand.InstallCommand = InstallCommands.HotfixInstall;
                        break;
                    case UpdateType.DownloadOnly:
                        multiFileInstallManagerCommand.InstallCommand = InstallCommands.NoInstall;
                        break;
                    case UpdateType.EXE:
                        multiFileInstallManagerCommand.InstallCommand = InstallCommands.ExeInstall;
                        break;
                    case UpdateType.MsiUpdate:
                        multiFileInstallManagerCommand.InstallCommand = InstallCommands.MsiPatch;
                        break;
                    // An UpdateType not listed above gets a command that downloads the files
                    // without installing them.
                    default:
                        multiFileInstallManagerCommand.InstallCommand = InstallCommands.NoInstall;
                        break;
                }
                // When isDownloadOnly is true, the install is always suppressed after the type is
                // chosen. Only the download is kept, while MsiProductCode is still set for MSI
                // packages.
                if (isDownloadOnly == true)
                {
                    multiFileInstallManagerCommand.InstallCommand = InstallCommands.NoInstall;
                }
            }

            return multiFileInstallManagerCommand;
        }

        /// <summary>
        /// The uninstall builder: MSI and EXE packages get Uninstall and UninstallEXE (msiexec /x
        /// with the product code). This overload leaves the download map empty and sets no
        /// DownloadDirectory. It maps Hotfix to NoInstall, unlike the three-argument overload. It also copies the class-level
        /// isUninstallOnly flag. Unlike the other overload, it does not check product for null, so
        /// a null product throws here.
        /// </summary>
        private MultiFileInstallManagerCommand GetInstallCommand(UpdateManagerDownloadItem product, string productDir)
        {

            MultiFileInstallManagerCommand multiFileInstallManagerCommand = new MultiFileInstallManagerCommand();
            MultiFileDownloadCommand multiFileDownloadCommand = new MultiFileDownloadCommand();
            // MsiFilePath is computed in the same layout the three-argument overload uses, so the
            // command points to where a matching install would have put the file, even though
            // nothing is downloaded.
            string fileNameWithoutExtension = Path.GetFileNameWithoutExtension(product.InstallableFileName);
            string productDownloadDir = Path.Combine(productDir, fileNameWithoutExtension);
            multiFileDownloadCommand = new MultiFileDownloadCommand();
            multiFileDownloadCommand.DownloadFilesMap = new Dictionary<string, string>();
            multiFileDownloadCommand.UpdateItem = product;
            multiFileInstallManagerCommand.CommandID = product.DownloadID;
            multiFileInstallManagerCommand.DownloadCommand = multiFileDownloadCommand;
            multiFileInstallManagerCommand.MsiFilePath = Path.Combine(productDownloadDir, product.InstallableFileName);
            // The value comes from the class field rather than a parameter, so the command
            // reflects whatever isUninstallOnly holds when this overload is called.
            multiFileInstallManagerCommand.IsUninstallOnly = isUninstallOnly;
            UpdateType type = multiFileInstallManagerCommand.DownloadCommand.UpdateItem.Type;
            if (type == Configurations.UpdateType.Msi)
            {
                multiFileInstallManagerCommand.InstallCommand = InstallCommands.Uninstall;
                multiFileInstallManagerCommand.MsiProductCode = string.Format("{{{0}}}", product.MsiPackageID);
            }
            else if (type == Configurations.UpdateType.Hotfix)
            {
                multiFileInstallManagerCommand.InstallCommand = InstallCommands.NoInstall;
            }
            else if (type == Configurations.UpdateType.EXE)
            {
                multiFileInstallManagerCommand.InstallCommand = InstallCommands.UninstallEXE;
                // EXE packages also get a braced product code here, while the install overload
                // sets MsiProductCode only for MSI.
                multiFileInstallManagerCommand.MsiProductCode = string.Format("{{{0}}}", product.MsiPackageID);
            }
            else if (type == Configurations.UpdateType.DownloadOnly)
            {
                multiFileInstallManagerCommand.InstallCommand = InstallCommands.NoInstall;

            }
            else
            {
                multiFileInstallManagerCommand.InstallCommand = InstallCommands.NoInstall;
            }

            return multiFileInstallManagerCommand;
        }

        /// <summary>
        /// Returns true only when the version is flagged for the connection pack and Helper accepts
        /// it against SelectedLanguages. Any exception, including one caused by a null version,
        /// gives false.
        /// </summary>
        private bool ChkIEDVersnsConnPack(IEDVersionLanguages version)
        {
            try
            {
                if (version.IsSelectedInConnPack)
                {
                    return Helper.CheckIfIEDVersionLanguageIsSelected(this.currentConfiguration.SelectedLanguages, version);
                }
                return false;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// Tests IsSelectedInConnPack rather than a software-updates flag, so it returns exactly
        /// what ChkIEDVersnsConnPack returns for the same input.
        /// </summary>
        private bool ChkIEDVersnsSoftwareUpdates(IEDVersionLanguages version)
        {
            try
            {
                if (version.IsSelectedInConnPack)
                {
                    return Helper.CheckIfIEDVersionLanguageIsSelected(this.currentConfiguration.SelectedLanguages, version);
                }
                return false;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// Uses the connection-pack flag and SelectedDocumentationLanguages, so it matches
        /// ChkIEDDocConnPack result for result.
        /// </summary>
        private bool ChkIEDDocSoftwareUpdates(IEDDocumentation iedDocItem)
        {
            try
            {
                if (iedDocItem.IsSelectedInConnPack)
                {
                    return Helper.CheckIfDocumentationLanguageIsSelected(this.currentConfiguration.SelectedDocumentationLanguages, iedDocItem);
                }
                return false;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// Uses the connection-pack flag and SelectedPreConfigurations, so it matches
        /// ChkIEDPreConfigConnPack result for result.
        /// </summary>
        private bool ChkIEDPreConfigSoftwareUpdates(IEDPreConfiguration iedPreConfigItem)
        {
            try
            {
                if (iedPreConfigItem.IsSelectedInConnPack)
                {
                    return Helper.CheckIfPreConfigLanguageIsSelected(this.currentConfiguration.SelectedPreConfigurations, iedPreConfigItem);
                }
                return false;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// For a flagged template, the result is the global ACTTemplateDownload switch with no
        /// language check. It uses the same connection-pack flag as ChkIEDACTTConnPack.
        /// </summary>
        private bool ChkIEDACTTSoftwareUpdates(IEDACTTemplate iedACTTItem)
        {
            try
            {
                if (iedACTTItem.IsSelectedInConnPack)
                {
                    return this.currentConfiguration.ACTTemplateDownload;
                }
                return false;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// The recommended-updates counterpart of ChkIEDVersnsConnPack: it is gated by
        /// IsSelectedInRecommendedUpdates and then checked against SelectedLanguages.
        /// </summary>
        private bool ChkIEDVersnRecUpdates(IEDVersionLanguages version)
        {
            try
            {
                if (version.IsSelectedInRecommendedUpdates)
                {
                    return Helper.CheckIfIEDVersionLanguageIsSelected(this.currentConfiguration.SelectedLanguages, version);
                }
                return false;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// Documentation is matched against SelectedDocumentationLanguages, not against the product
        /// SelectedLanguages.
        /// </summary>
        private bool ChkIEDDocRecUpdates(IEDDocumentation iedDocItem)
        {
            try
            {
                if (iedDocItem.IsSelectedInRecommendedUpdates)
                {
                    return Helper.CheckIfDocumentationLanguageIsSelected(this.currentConfiguration.SelectedDocumentationLanguages, iedDocItem);
                }
                return false;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// Preconfigurations are matched against SelectedPreConfigurations, and only once the
        /// recommended-updates flag is set.
        /// </summary>
        private bool ChkIEDPreConfigRecUpdates(IEDPreConfiguration iedPreConfigItem)
        {
            try
            {
                if (iedPreConfigItem.IsSelectedInRecommendedUpdates)
                {
                    return Helper.CheckIfPreConfigLanguageIsSelected(this.currentConfiguration.SelectedPreConfigurations, iedPreConfigItem);
                }
                return false;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// ACTTemplateDownload matters only for templates flagged for recommended updates. Any
        /// other template gives false whatever the switch holds.
        /// </summary>
        private bool ChkIEDACTTRecUpdates(IEDACTTemplate iedACTTItem)
        {
            try
            {
                if (iedACTTItem.IsSelectedInRecommendedUpdates)
                {
                    return this.currentConfiguration.ACTTemplateDownload;
                }
                return false;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// Uses the same flag and the same language check as ChkIEDVersnRecUpdates, so both return
        /// the same result.
        /// </summary>
        private bool ChkIEDVersnComputerSecurityUpdates(IEDVersionLanguages version)
        {
            try
            {
                if (version.IsSelectedInRecommendedUpdates)
                {
                    return Helper.CheckIfIEDVersionLanguageIsSelected(this.currentConfiguration.SelectedLanguages, version);
                }
                return false;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// Also identical in logic to ChkIEDVersnRecUpdates: the recommended-updates flag, then the
        /// SelectedLanguages check.
        /// </summary>
        private bool ChkIEDVersnComputerSecSetPackage(IEDVersionLanguages version)
        {
            try
            {
                if (version.IsSelectedInRecommendedUpdates)
                {
                    return Helper.CheckIfIEDVersionLanguageIsSelected(this.currentConfiguration.SelectedLanguages, version);
                }
                return false;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// Gated by the connection-pack flag, then checked against SelectedDocumentationLanguages.
        /// An exception from Helper gives false.
        /// </summary>
        private bool ChkIEDDocConnPack(IEDDocumentation iedDocItem)
        {
            try
            {
                if (iedDocItem.IsSelectedInConnPack)
                {
                    return Helper.CheckIfDocumentationLanguageIsSelected(this.currentConfiguration.SelectedDocumentationLanguages, iedDocItem);
                }
                return false;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// Gated by the connection-pack flag, then checked against SelectedPreConfigurations.
        /// </summary>
        private bool ChkIEDPreConfigConnPack(IEDPreConfiguration iedPreConfigItem)
        {
            try
            {
                if (iedPreConfigItem.IsSelectedInConnPack)
                {
                    return Helper.CheckIfPreConfigLanguageIsSelected(this.currentConfiguration.SelectedPreConfigurations, iedPreConfigItem);
                }
                return false;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// Returns ACTTemplateDownload for templates flagged for the connection pack, with no
        /// language or preconfiguration check.
        /// </summary>
        private bool ChkIEDACTTConnPack(IEDACTTemplate iedACTTItem)
        {
            try
            {
                if (iedACTTItem.IsSelectedInConnPack)
                {
                    return this.currentConfiguration.ACTTemplateDownload;
                }
                return false;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// Same flag and check as ChkIEDDocRecUpdates, so both give the same result for the same
        /// item.
        /// </summary>
        private bool ChkIEDDocRecPreConfigUpdates(IEDDocumentation iedDocItem)
        {
            try
            {
                if (iedDocItem.IsSelectedInRecommendedUpdates)
                {
                    return Helper.CheckIfDocumentationLanguageIsSelected(this.currentConfiguration.SelectedDocumentationLanguages, iedDocItem);
                }
                return false;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// Same flag and check as ChkIEDPreConfigRecUpdates, so both give the same result for the
        /// same item.
        /// </summary>
        private bool ChkIEDPreConfigRecPreConfigUpdates(IEDPreConfiguration iedPreConfigItem)
        {
            try
            {
                if (iedPreConfigItem.IsSelectedInRecommendedUpdates)
                {
                    return Helper.CheckIfPreConfigLanguageIsSelected(this.currentConfiguration.SelectedPreConfigurations, iedPreConfigItem);
                }
                return false;
            }
            catch
            {
                return false;
            }
        }
    }
}
