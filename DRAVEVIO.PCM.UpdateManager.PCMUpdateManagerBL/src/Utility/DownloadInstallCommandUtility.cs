/*
 * Builds the install, download and uninstall commands for the update manager and collects them
 * into a dictionary, keyed by command ID, that the caller supplies. The constructor derives four
 * cache folders under the configured shared-files location and creates any that are missing.
 * GetDownloadInstallCommands runs the tool, SAB, general, connectivity-package and update-manager
 * steps in that order. The two connectivity-package methods walk each product, decide from its
 * selection flags which commands it needs, and set the shared temporary download folder before
 * building any command. Private helpers read the selection flags of variants, hardware versions,
 * languages, documents, preconfigurations and ACT templates for recommended, custom and uninstall
 * modes.
 */
using DRAVEVIO.PCM.UpdateManager.ExceptionHandler;
using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL.Configurations;
using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerInterfaces;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Integration = DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL.Configurations.IEDTypeDataIntegrationType;

namespace DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL.Utility
{
    public partial class DownloadInstallCommandUtility
    {
        /// <summary>
        /// Configuration given to the constructor; every folder below is derived from its
        /// SparedFilesLocation, or from its OfflineServerPath in offline mode.
        /// </summary>
        private IUpdateManagerConfiguration currentConfiguration;
        /// <summary>
        /// The four cache folders are fixed by the constructor and exist on disk once it returns.
        /// </summary>
        private string iedPackagePath;
        private string resourcePath;
        private string documentationPath;
        private string langaugePath;
        /// <summary>
        /// Set at the start of GetConnPackUninstallCommands and GetConnPackDownloadInstallCommands,
        /// so it is only meaningful after one of them has run.
        /// </summary>
        private string tempDwnldLocation;
        /// <summary>
        /// Written only by GetConnPackUninstallCommands, which stores its flag here for the rest of
        /// the class.
        /// </summary>
        private bool isUninstallOnly;
        /// <summary>
        /// Created per instance, with its log folder taken from the configuration's
        /// LogFilesLocation.
        /// </summary>
        private ExceptionHandler.ExceptionHandler exceptionHandler;

        public DownloadInstallCommandUtility(IUpdateManagerConfiguration currentConfiguration)
        {
            this.currentConfiguration = currentConfiguration;
            exceptionHandler = new ExceptionHandler.ExceptionHandler();
            exceptionHandler.LogFolder = this.currentConfiguration.LogFilesLocation;           
            // Each folder name is joined to SparedFilesLocation, so with a location of root the
            // package cache is root\PCM_IEDPackages.
            iedPackagePath = Path.Combine(currentConfiguration.SparedFilesLocation, "PCM_IEDPackages");
            resourcePath = Path.Combine(currentConfiguration.SparedFilesLocation, "PCM_IEDResources");
            documentationPath = Path.Combine(currentConfiguration.SparedFilesLocation, "PCM_IEDDocs");
            langaugePath = Path.Combine(currentConfiguration.SparedFilesLocation, "PCM_IEDLangs");

            // Creating the folders here means later commands can point into them without checking
            // first; a directory that cannot be created makes the constructor throw.
            if (!Directory.Exists(iedPackagePath))
                Directory.CreateDirectory(iedPackagePath);

            if (!Directory.Exists(resourcePath))
                Directory.CreateDirectory(resourcePath);

            if (!Directory.Exists(documentationPath))
                Directory.CreateDirectory(documentationPath);

            if (!Directory.Exists(langaugePath))
                Directory.CreateDirectory(langaugePath);

        }
        /// <summary>
        /// Adds commands to allCommands in a fixed order, so a command ID already added by an
        /// earlier step is visible to later ones.
        /// </summary>
        public void GetDownloadInstallCommands(bool isDownloadOnly, bool isRecommededInstallationMode, PCMProductConfiguration pcmProducts, SABProductConfiguration sabProducts, PCMConnPackDependencyMatrixConfiguration iedProducts, GeneralProductUpdatesConfiguration generalUpdates, UpdateManagerUpdatesConfiguration umUpdates, Dictionary<Guid, MultiFileInstallManagerCommand> allCommands)
        {
            
            // Online with SparedFilesLocation root, this gives root\PCM_IEDPackages,
            // root\PCM_IEDResources, root\PCM_IEDDocs and root\PCM_IEDLangs. In offline mode the
            // second and third entries become OfflineServerPath\PCM_IEDDocs and
            // OfflineServerPath\PCM_IEDLangs.
            string[] downloadLocations = GetDownloadLocations(currentConfiguration);
            string pcmDownloadLocation = downloadLocations[0];
            string sabDownloadLocation = downloadLocations[1];
            string generalDownloadLocation = downloadLocations[2];
            string umDownloadLocation = downloadLocations[3];
            try
            {
                CreatePCMCommand(pcmProducts, pcmDownloadLocation,
                    allCommands, isDownloadOnly);
                CreateSABCommand(sabProducts, sabDownloadLocation,
                    allCommands, isDownloadOnly);
                GetOtherProductsCommands(generalUpdates, generalDownloadLocation,
                    allCommands, isDownloadOnly);
                // The connectivity-package step takes no entry from downloadLocations; it builds
                // its own per-product folder under PCM_IEDTempDwnld.
                GetConnPackDownloadInstallCommands(iedProducts, isRecommededInstallationMode, isDownloadOnly, allCommands);
                GetUMCommands(umUpdates, umDownloadLocation,
                    allCommands, isDownloadOnly);
            }
            catch (Exception)
            {
                // Rethrows the exception unchanged, so a failure stops the later steps while
                // commands already added stay in allCommands.
                throw;
            }
        }

        /// <summary>
        /// The folders of the tool (PCM), SAB, general and update-manager packages, in that order.
        /// In offline mode, packages are read from the server share instead of the local cache
        /// folders, where the SAB, general and update-manager folders have other names.
        /// </summary>
        public static string[] GetDownloadLocations(IUpdateManagerConfiguration configuration)
        {
            if (configuration.IsOfflineInstalltionMode)
            {
                // Both branches return four paths in the order the caller unpacks them, indexes 0
                // to 3; only the order of the last three folder names differs between the
                // branches.
                return new[] { "PCM_IEDPackages", "PCM_IEDDocs", "PCM_IEDLangs", "PCM_IEDResources" }.Select(f => Path.Combine(configuration.OfflineServerPath, f)).ToArray();
            }
            return new[] { "PCM_IEDPackages", "PCM_IEDResources", "PCM_IEDDocs", "PCM_IEDLangs" }.Select(f => Path.Combine(configuration.SparedFilesLocation, f)).ToArray();
        }

        /// <summary>
        /// Products and each product's Variants must be non-null; IEDConnPack and the item
        /// collections may be null.
        /// </summary>
        public void GetConnPackUninstallCommands(PCMConnPackDependencyMatrixConfiguration iedProducts,
          Dictionary<Guid, MultiFileInstallManagerCommand> allCommands, bool isUninstallOnly)
        {
            tempDwnldLocation = Path.Combine(currentConfiguration.SparedFilesLocation, "PCM_IEDTempDwnld");
            this.isUninstallOnly = isUninstallOnly;
            foreach (var iedProduct in iedProducts.Products)
            {
                // Each product gets its own subfolder named by its IEDType, for example
                // root\PCM_IEDTempDwnld\typeA.
                string downloadlocation = Path.Combine(tempDwnldLocation, iedProduct.IEDType);
                bool isAnyVariantSelectedForUninstall = iedProduct.Variants.Where(e => e.IsUninstallVariantSelected).Any();
                bool isResourcesSelected = getAllResourcesSelected(iedProduct);
                bool isIedConnPacksSelected = false;
                if (iedProduct.IEDConnPack != null)
                    isIedConnPacksSelected = iedProduct.IEDConnPack.Where(e => e.IsSelectedInUninstall).Any();
                // Variant and IFM commands are added only when a variant, a hardware or variant
                // version, or a connectivity package of this product is ticked for uninstall.
                if (isAnyVariantSelectedForUninstall || isResourcesSelected || isIedConnPacksSelected)
                {
                    UpdateCommandIDListIEDVariant(iedProduct,downloadlocation, allCommands);
                    GetIFMCommandForIED(iedProduct, downloadlocation, allCommands);
                }
                // Languages, documentation, preconfigurations and ACT templates are handed on
                // whenever they are present, with no gate on this product's other selections.
                if (iedProduct.Languages != null)
                    UpdateCommandIDLanguage(iedProduct.Languages, downloadlocation, allCommands);

                if (iedProduct.DocumentationItems != null)
                    UpdateCommandIDListIEDDocumentation(iedProduct.DocumentationItems, downloadlocation, allCommands);

                if (iedProduct.PreConfigurationItems != null)
                    GetIEDPreConfigurationUnInstallAllCommands(iedProduct.PreConfigurationItems, downloadlocation, allCommands);

                if (iedProduct.ACTTemplateItems != null)
                    GetIEDACTTemplateUnInstallAllCommands(iedProduct.ACTTemplateItems, downloadlocation, allCommands);

            }
        }

        /// <summary>
        /// Selection flags are read per product: Variants must be non-null, and IEDConnPack and the
        /// item collections may be null.
        /// </summary>
        public void GetConnPackDownloadInstallCommands(PCMConnPackDependencyMatrixConfiguration iedProducts,
            bool isRecommededInstallationMode, bool isdownloadOnly,
            Dictionary<Guid, MultiFileInstallManagerCommand> allCommands)
        {

            tempDwnldLocation = Path.Combine(currentConfiguration.SparedFilesLocation, "PCM_IEDTempDwnld");
            foreach (var iedProduct in iedProducts.Products)
            {
                bool isCPVariantSelected = iedProduct.Variants.Where(e => e.IsCPVariantSelected).Count() > 0;
                bool isRecommendedVariantSelected = iedProduct.Variants.Where(e => e.IsRecommendedVariantSelected).Count() > 0;
                bool isIedConnPacksSelected = false;
                if (iedProduct.IEDConnPack != null)
                    isIedConnPacksSelected = iedProduct.IEDConnPack.Where(e => e.IsSelectedInConnPack).Count() > 0;
                // isResourcesSelected follows the current mode, while the next two lines compute
                // both modes so that isMandatoryDownload can choose between them.
                bool isResourcesSelected = isItemSelected(iedProduct, isRecommededInstallationMode);
                bool isRecommendedItemChosen = isItemSelected(iedProduct, true);
                bool isCustomItemChosen = isItemSelected(iedProduct, false);
                // In recommended mode, a recommended variant or a recommended item makes the
                // download mandatory; in custom mode, a connectivity-package variant or a custom
                // item does. For example, in recommended mode with no variant selected but a
                // recommended language chosen, the result is true.
                var isMandatoryDownload = isRecommededInstallationMode
                    ? isRecommendedItemChosen || isRecommendedVariantSelected
                    : isCPVariantSelected || isCustomItemChosen;
                var downloadlocation = Path.Combine(tempDwnldLocation, iedProduct.IEDType);
                // Offline, the product folder moves to OfflineServerPath\PCM_IEDTempDwnld\IEDType,
                // so packages are read from the server share.
                if(currentConfiguration.IsOfflineInstalltionMode)
                {
                    downloadlocation = Path.Combine(currentConfiguration.OfflineServerPath, "PCM_IEDTempDwnld", iedProduct.IEDType);
                }
                // Recommended mode or download-only mode lets every product through this gate;
                // otherwise the product needs a selected variant, connectivity package or item.
                if (isCPVariantSelected || isIedConnPacksSelected || isResourcesSelected || isRecommededInstallationMode || isdownloadOnly)
                {
                    // Type1 products get a type-data IFM command that also receives
                    // isMandatoryDownload, and Type2 products get product commands; any other
                    // integration type gets only the general IFM command added below.
                    if(iedProduct.TypeDataIntegrationType == Integration.Type1)
                        GetIFMCommandForIEDInTD(iedProduct, downloadlocation, isRecommededInstallationMode, isdownloadOnly, isMandatoryDownload, allCommands);
                    else if(iedProduct.TypeDataIntegrationType == Integration.Type2)
                        UpdateCommandIDListIEDProduct(iedProduct, downloadlocation, isRecommededInstallationMode, isdownloadOnly, allCommands);

                    GetIFMCommandForIED(iedProduct, downloadlocation,
                                   isRecommededInstallationMode, isdownloadOnly, allCommands);
                }
                // As in the uninstall path, the item collections are processed whenever present,
                // even when the gate above was not passed.
                if (iedProduct.Languages != null)
                    UpdateCommandIDLanguages(iedProduct.Languages, downloadlocation, isRecommededInstallationMode, isdownloadOnly, allCommands);
                
                if (iedProduct.DocumentationItems != null)
                    GetIEDDocumentationDownloadCommands(iedProduct.DocumentationItems, downloadlocation, isRecommededInstallationMode, isdownloadOnly, allCommands);
                
                if (iedProduct.PreConfigurationItems != null)
                    GetIEDPreConfigurationDownloadAllCommands(iedProduct.PreConfigurationItems, downloadlocation, isRecommededInstallationMode, isdownloadOnly, allCommands);
                
                if (iedProduct.ACTTemplateItems != null)
                    GetIEDACTTemplateDownloadCommands(iedProduct.ACTTemplateItems, downloadlocation, isRecommededInstallationMode, isdownloadOnly, allCommands);
            }
        }

        /// <summary>
        /// Returns true at the first hardware version that has a variant version with
        /// IsRecommendedVariantVersionSelected set; returns false when nothing is flagged or there
        /// are no variants. The flag read does not depend on the mode argument.
        /// </summary>
        private bool getAllIedSelectedVersion(IEDProducts iedProduct, bool isRecommededInstallationMode )
        {
            var iedVariants = iedProduct.Variants;
            var isIedVersionSelected = false;
            foreach (var iedvariant in iedVariants)
            {
                var iedHardwares = iedvariant.HardwareVersion;
                foreach(var iedHardware in iedHardwares)
                {
                    var variantVersions = iedHardware.VariantVersions;
                    isIedVersionSelected = variantVersions.Where(e => e.IsRecommendedVariantVersionSelected).Count() > 0;
                    if (isIedVersionSelected)
                        return true;
                }
               
            }
            return isIedVersionSelected;
        }

        /// <summary>
        /// Picks the recommended-updates checks or the connectivity-package checks according to the
        /// mode flag.
        /// </summary>
        private bool isItemSelected(IEDProducts iedProduct, bool isRecommededInstallationMode)
        {
            if (isRecommededInstallationMode)
                return isRecommendedItemSelected(iedProduct, isRecommededInstallationMode);
            else
                return isCustomItemSelected(iedProduct, isRecommededInstallationMode);
        }

        /// <summary>
        /// Scans every variant's hardware versions and returns true at the first hardware version
        /// ticked for uninstall, or at the first of its variant versions ticked for uninstall;
        /// otherwise it returns false.
        /// </summary>
        private bool getAllResourcesSelected(IEDProducts iedProduct)
        {
            var iedVariants = iedProduct.Variants;
            foreach (var iedvariant in iedVariants)
            {
                var iedHardwares = iedvariant.HardwareVersion;
                foreach (var iedHardware in iedHardwares)
                {
                    if (isHardwareSelectedInUninstall(iedHardware))
                        return true;
                    var variantVersions = iedHardware.VariantVersions;
                    foreach(var variantVersion in variantVersions)
                    {
                        if (isVariantSelectedInUninstall(variantVersion))
                            return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// A null array counts as nothing selected; otherwise any element flagged for uninstall
        /// makes the result true. The three helpers that follow apply the same rule to documents,
        /// preconfigurations and ACT templates.
        /// </summary>
        private bool isLangaugeSelectedInUninstall(IEDVersionLanguages[] iedLangauges)
        {
            if (iedLangauges != null)
            {
                return iedLangauges.Any(se => se.IsSelectedInUninstall);
            }
            return false;
        }

        private bool isDocumentSelectedInUninstall(IEDDocumentation[] iedDocuments)
        {
            if (iedDocuments != null)
            {
                return iedDocuments.Any(se => se.IsSelectedInUnInstall);
            }
            return false;
        }

        private bool isPreSelectedInUninstall(IEDPreConfiguration[] iedDocuments)
        {
            if (iedDocuments != null)
            {
                return iedDocuments.Any(se => se.IsSelectedInUnInstall);
            }
            return false;
        }

        private bool isTemplateSelectedInUninstall(IEDACTTemplate[] iedDocuments)
        {
            if (iedDocuments != null)
            {
                return iedDocuments.Any(se => se.IsSelectedInUnInstall);
            }
            return false;
        }

        #region Selection checks

        /// <summary>
        /// True when a product-level language, documentation, preconfiguration or ACT template
        /// item is chosen under recommended updates and matches the selected languages.
        /// </summary>
        private bool isRecommendedItemSelected(IEDProducts iedProduct, bool isRecommededInstallationMode)
        {
            // Either check is enough, and the documentation check runs only when no language
            // matches.
            return CheckIfLanguageIsSelected(iedProduct, true) || CheckIfDocumentationIsSelected(iedProduct, true);
        }

        /// <summary>
        /// Same as isRecommendedItemSelected, for the items chosen on the connectivity package screen.
        /// </summary>
        private bool isCustomItemSelected(IEDProducts iedProduct, bool isRecommededInstallationMode)
        {
            return CheckIfLanguageIsSelected(iedProduct, false) || CheckIfDocumentationIsSelected(iedProduct, false);
        }

        private bool CheckIfLanguageIsSelected(IEDProducts iedProduct, bool isRecommended)
        {
            // A null Languages collection gives false; otherwise each language is tested with the
            // recommended-updates predicate or the connectivity-package predicate, chosen by
            // isRecommended.
            return iedProduct.Languages != null && iedProduct.Languages.Any(e => isRecommended ? ChkIEDVersnRecUpdates(e) : ChkIEDVersnsConnPack(e));
        }

        /// <summary>
        /// Documentation here covers the product's documents, preconfigurations and ACT templates.
        /// </summary>
        private bool CheckIfDocumentationIsSelected(IEDProducts iedProduct, bool isRecommended)
        {
            // The three collections are tried in turn, null ones are skipped, and the first match
            // ends the check.
            return (iedProduct.DocumentationItems != null && iedProduct.DocumentationItems.Any(e => isRecommended ? ChkIEDDocRecUpdates(e) : ChkIEDDocConnPack(e)))
                || (iedProduct.PreConfigurationItems != null && iedProduct.PreConfigurationItems.Any(e => isRecommended ? ChkIEDPreConfigRecUpdates(e) : ChkIEDPreConfigConnPack(e)))
                || (iedProduct.ACTTemplateItems != null && iedProduct.ACTTemplateItems.Any(e => isRecommended ? ChkIEDACTTRecUpdates(e) : ChkIEDACTTConnPack(e)));
        }

        /// <summary>
        /// A hardware version counts as selected when it is ticked in the current mode, or when an
        /// item under it is chosen for a product whose connectivity packages come with it (TD).
        /// </summary>
        private bool CheckIfHardwareIsSelected(IEDHardware hardware, bool isAdvancedUpdate, bool isTD)
        {
            // The mode flag chooses which hardware tick counts, and
            // CanRestrictFirstTDDownloadAlone is consulted only when that tick is not set.
            return (isAdvancedUpdate ? hardware.IsSelectedInRecommended : hardware.IsSelectedInConnPack)
                || CanRestrictFirstTDDownloadAlone(hardware, true, isTD);
        }

        /// <summary>
        /// Each overload treats a null array as having no connectivity-package selection.
        /// </summary>
        private bool IsAnyConnPackSelected(IEDVersionLanguages[] items)
        {
            return items != null && items.Any(e => e.IsSelectedInConnPack);
        }

        private bool IsAnyConnPackSelected(IEDPreConfiguration[] items)
        {
            return items != null && items.Any(e => e.IsSelectedInConnPack);
        }

        private bool IsAnyConnPackSelected(IEDACTTemplate[] items)
        {
            return items != null && items.Any(e => e.IsSelectedInConnPack);
        }

        /// <summary>
        /// Reads the hardware's uninstall tick for getAllResourcesSelected.
        /// </summary>
        private bool isHardwareSelectedInUninstall(IEDHardware iedHardware)
        {
            return iedHardware.IsSelectedInUninstall;
        }

        /// <summary>
        /// Reads the variant version's uninstall tick for getAllResourcesSelected.
        /// </summary>
        private bool isVariantSelectedInUninstall(IEDVariantsVersion variantVersion)
        {
            return variantVersion.IsUninstallVariantSelected;
        }

        #endregion

        /// <summary>
        /// The install counterpart of UpdateCommandIDInstallerTypeVariant: a variant version that
        /// is not installed gets a command when its hardware or itself is selected in the current
        /// mode; its languages, preconfigurations and templates follow their own flags.
        /// </summary>
        private void UpdateCommandIDInstallerType(IEDVariantsVersion variantVersion, bool isHardwareSelected, string basePath, bool isAdvancedUpdate, bool isSimpleMode, Dictionary<Guid, MultiFileInstallManagerCommand> commands)
        {
            // Recommended mode reads the recommended tick and custom mode reads the
            // connectivity-package tick, so the same variant version can be selected in one mode
            // and not in the other.
            bool isSelected = isAdvancedUpdate ? variantVersion.IsRecommendedVariantVersionSelected : variantVersion.IsCPVariantSelected;
            // An installed variant version, or one with no IEDModule, gets no install command even
            // when it is ticked.
            if (!variantVersion.IsInstalled && variantVersion.IEDModule != null && (isHardwareSelected || isSelected))
            {
                MultiFileInstallManagerCommand command = GetInstallCommand(variantVersion.IEDModule, basePath, isSimpleMode);
                // The same module can be reached through several hardware versions; only the first
                // command with a given CommandID is kept, and Dictionary.Add never sees a
                // duplicate key.
                if (!commands.ContainsKey(command.CommandID))
                {
                    commands.Add(command.CommandID, command);
                }
            }

            // The variant version's languages, preconfigurations and templates are passed on even
            // when no install command was created above, so their own flags decide.
            if (variantVersion.Languages != null)
            {
                UpdateCommandIDLanguages(variantVersion.Languages, basePath, isAdvancedUpdate, isSimpleMode, commands);
            }

            if (variantVersion.PreConfigurationItems != null)
            {
                GetIEDPreConfigurationDownloadAllCommands(variantVersion.PreConfigurationItems, basePath, isAdvancedUpdate, isSimpleMode, commands);
            }

            if (variantVersion.ACTTemplateItems != null)
            {
                GetIEDACTTemplateDownloadCommands(variantVersion.ACTTemplateItems, basePath, isAdvancedUpdate, isSimpleMode, commands);
            }
        }
    }
}
