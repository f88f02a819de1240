/*
 * Builds Guid-keyed dictionaries of MultiFileInstallManagerCommand objects for an IED product and
 * marks which connectivity package is selected. The removal side walks variant, hardware version
 * and variant version, adding commands for installed items flagged for uninstall. The download
 * side walks the same tree, adding commands for items flagged for download. Each level extends a
 * folder path that is passed down to its children. The caller owns the dictionary and fills it
 * across calls, so duplicate IDs matter: some methods check ContainsKey and skip a repeat, while
 * others call Add directly, which throws on a repeated key. UpdateCommandIDLanguages also reads
 * the currentConfiguration field shared with the rest of the class.
 */
using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL.Configurations;
using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerInterfaces;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL.Utility
{
    public partial class DownloadInstallCommandUtility
    {
        /// <summary>
        /// Sets a selection flag on the first connectivity package whose ConnPack is non-null.
        /// Outside recommended mode it sets IsSelectedInConnPack. In recommended mode it sets
        /// IsSelectedInRecommended, but only when a recommended hardware variant, language or
        /// documentation choice exists.
        /// </summary>
        private void SetIEDProductSelectedStatus(IEDConnPack[] connpacks, IEDProducts iedProduct, ref bool isOnlyOneDownload, bool isRecommendedSelection)
        {
            bool isHardware = false;
            bool isLanguage = false;
            bool isDocumentation = false;
            if (connpacks != null)
            {
                if (connpacks.Where(i => i.ConnPack != null).Count() > 0)
                {
                    // Only the first connectivity package with a ConnPack download item is
                    // examined. If that one is already installed, nothing is marked, even when
                    // later packages are not installed.
                    if (connpacks.Where(i => i.ConnPack != null).ElementAt(0).IsInstalled == false)
                    {
                        // Outside recommended-variant mode, that first package is marked
                        // for the connectivity-pack selection unconditionally, without checking
                        // hardware, language or documentation choices.
                        if ((isRecommendedSelection == false) && (connpacks.Where(i => i.ConnPack != null).Count() > 0))
                        {
                            connpacks.Where(i => i.ConnPack != null).ElementAt(0).IsSelectedInConnPack = true;
                        }
                        else
                        {
                            // Any variant flagged IsRecommendedVariantSelected counts as a
                            // hardware choice. For example, with no such variant but
                            // CheckIfLanguageIsSelected returning true, the package is still
                            // marked, because the three results are OR-ed below.
                            if (iedProduct.Variants.Where(i => i.IsRecommendedVariantSelected == true).Count() > 0)
                            {
                                isHardware = true;
                            }
                            isLanguage = CheckIfLanguageIsSelected(iedProduct, isRecommendedSelection);
                            isDocumentation = CheckIfDocumentationIsSelected(iedProduct, isRecommendedSelection);
                            if ((connpacks.Where(i => i.ConnPack != null).Count() > 0) && (isHardware || isLanguage || isDocumentation))
                            {
                                connpacks.Where(i => i.ConnPack != null).ElementAt(0).IsSelectedInRecommended = true;
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Marks the first entry of connpack when any hardware version of the variant carries the
        /// flag for the current mode: IsSelectedInRecommended in recommended mode,
        /// IsSelectedInConnPack otherwise. It returns as soon as it has marked the entry.
        /// </summary>
        private void SetIEDProductHWSelectedStatus(IEDConnPack[] connpack, IEDVariants iedvariant, ref bool isOnlyOneDownload, bool isRecommendedSelection)
        {
            if (connpack != null)
            {
                // Unlike SetIEDProductSelectedStatus, this keeps every entry, including those
                // whose ConnPack is null, so the first array element is the one marked.
                var conpacks = connpack.Where(i => true);
                if (isRecommendedSelection == true)
                {
                    // The non-short-circuit & evaluates both sides, so HardwareVersion is
                    // enumerated even when the array is empty and must be non-null here.
                    if (conpacks.Count() > 0 & iedvariant.HardwareVersion.Where(i => i.IsSelectedInRecommended == true).Count() > 0)
                    {
                        conpacks.ElementAt(0).IsSelectedInRecommended = true;
                        return;
                    }
                }
                else
                {
                    if (conpacks.Count() > 0 & iedvariant.HardwareVersion.Where(i => i.IsSelectedInConnPack == true).Count() > 0)
                    {
                        conpacks.ElementAt(0).IsSelectedInConnPack = true;
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Collects the removal-side commands for one product by descending variant, then hardware
        /// version, then the items under each hardware version, and adds them to the caller's
        /// dictionary.
        /// </summary>
        private void UpdateCommandIDListIEDVariant(IEDProducts iedProduct, string productPath, Dictionary<Guid, MultiFileInstallManagerCommand> commands)
        {
            string variantPath, hardwarePath;
            if (iedProduct.Variants != null)
            {
                foreach (var variant in iedProduct.Variants)
                {
                    // Replaces every occurrence of "Variant" in the type name, so a type of
                    // "XVariantY" gives the folder "X_Y".
                    variantPath = variant.VariantType.Replace("Variant", "_");
                    string IEDProductPath = Path.Combine(productPath, variantPath);

                    if (variant.HardwareVersion != null)
                    {
                        foreach (var hardware in variant.HardwareVersion)
                        {
                            // Each hardware version becomes a subfolder, so product "P", variant
                            // folder "X_Y" and hardware "H1" give P\X_Y\H1 on Windows.
                            hardwarePath = Path.Combine(IEDProductPath, hardware.HardwareVersion);

                            if (hardware.VariantVersions != null)
                            {
                                foreach (var variantV in hardware.VariantVersions)
                                {
                                    UpdateCommandIDInstallerTypeVariant(variantV, hardwarePath, commands);
                                }
                            }

                            if (hardware.DocumentationItems != null)
                            {
                                UpdateCommandIDListIEDDocumentation(hardware.DocumentationItems, hardwarePath, commands);
                            }

                            if (hardware.PreConfigurationItems != null)
                            {
                                GetIEDPreConfigurationUnInstallAllCommands(hardware.PreConfigurationItems, hardwarePath, commands);
                            }

                            if (hardware.ACTTemplateItems != null)
                            {
                                GetIEDACTTemplateUnInstallAllCommands(hardware.ACTTemplateItems, hardwarePath, commands);
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Download-side counterpart of UpdateCommandIDListIEDVariant. It walks the same variant
        /// and hardware tree, and passes the update mode and simple-mode flag down to every command
        /// builder.
        /// </summary>
        private void UpdateCommandIDListIEDProduct(IEDProducts iedProduct, string productPath, bool IsAdvancedUpdate, bool isSimpleMode, Dictionary<Guid, MultiFileInstallManagerCommand> commands)
        {
            string variantPath;
            string basePath;
            if (iedProduct.Variants != null)
            {
                foreach (var variant in iedProduct.Variants)
                {
                    // The shared constants give the same folder the removal path builds.
                    variantPath = variant.VariantType.Replace(Constants.ApplicationPathSeparator, Constants.OverallPathSeparator);
                    basePath = Path.Combine(productPath, variantPath);

                    if (variant.HardwareVersion != null)
                    {
                        foreach (var hardware in variant.HardwareVersion)
                        {
                            string hardwarePath = Path.Combine(basePath, hardware.HardwareVersion);

                            if (hardware.VariantVersions != null)
                            {
                                // The hardware selection is computed once per hardware version and
                                // shared by all its variant versions. The last argument is true
                                // only for integration type Type1.
                                bool isHardwareSelected = CheckIfHardwareIsSelected(hardware, IsAdvancedUpdate, iedProduct.TypeDataIntegrationType == IEDTypeDataIntegrationType.Type1);

                                foreach (var variantV in hardware.VariantVersions)
                                {
                                    UpdateCommandIDInstallerType(variantV, isHardwareSelected, hardwarePath, IsAdvancedUpdate, isSimpleMode, commands);
                                }
                            }

                            if (hardware.DocumentationItems != null)
                            {
                                GetIEDDocumentationDownloadCommands(hardware.DocumentationItems, hardwarePath, IsAdvancedUpdate, isSimpleMode, commands);
                            }

                            if (hardware.PreConfigurationItems != null)
                            {
                                GetIEDPreConfigurationDownloadAllCommands(hardware.PreConfigurationItems, hardwarePath, IsAdvancedUpdate, isSimpleMode, commands);
                            }

                            if (hardware.ACTTemplateItems != null)
                            {
                                GetIEDACTTemplateDownloadCommands(hardware.ACTTemplateItems, hardwarePath, IsAdvancedUpdate, isSimpleMode, commands);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Adds a command for the variant version itself only when it is installed and flagged for
        /// uninstall. Its languages, pre-configuration items and ACT templates are processed either
        /// way, so they can be removed while the variant stays.
        /// </summary>
        private void UpdateCommandIDInstallerTypeVariant(IEDVariantsVersion variantVersion, string basePath, Dictionary<Guid, MultiFileInstallManagerCommand> commands)
        {
            if (variantVersion.IsInstalled == true)
            {
                if (variantVersion.IsUninstallVariantSelected == true)
                {
                    MultiFileInstallManagerCommand multicommandVariant = GetInstallCommand(variantVersion.IEDModule, basePath);

                    // A command without a DownloadCommand is dropped. One that is kept goes in
                    // through Add, so a CommandID already in the dictionary raises an
                    // ArgumentException.
                    if (multicommandVariant.DownloadCommand != null)
                    {
                        commands.Add(multicommandVariant.CommandID, multicommandVariant);
                    }
                }
            }
            // Languages go in the same hardware folder, each under its own add-on subfolder built
            // by UpdateCommandIDLanguage.
            if (variantVersion.Languages != null)
            {
                UpdateCommandIDLanguage(variantVersion.Languages, basePath, commands);
            }

            if (variantVersion.PreConfigurationItems != null)
            {
                GetIEDPreConfigurationUnInstallAllCommands(variantVersion.PreConfigurationItems, basePath, commands);
            }

            if (variantVersion.ACTTemplateItems != null)
            {
                GetIEDACTTemplateUnInstallAllCommands(variantVersion.ACTTemplateItems, basePath, commands);
            }
        }

        /// <summary>
        /// Queues a package that is not installed and is selected for the current mode:
        /// IsSelectedInRecommended for an advanced update, IsSelectedInConnPack otherwise.
        /// SetIEDProductSelectedStatus and SetIEDProductHWSelectedStatus set these flags.
        /// </summary>
        private void UpdateCommandIDListIEDConnPack(IEDConnPack connpack, string basePath, bool IsAdvancedUpdate, bool isSimpleMode, Dictionary<Guid, MultiFileInstallManagerCommand> commands)
        {
            if (connpack.IsInstalled == false &&
                ((IsAdvancedUpdate == true && connpack.IsSelectedInRecommended == true) || (IsAdvancedUpdate == false && connpack.IsSelectedInConnPack == true)))
            {
                MultiFileInstallManagerCommand multicommand = GetInstallCommand(connpack.ConnPack, basePath, isSimpleMode);

                if (multicommand.DownloadCommand != null)
                {
                    commands.Add(multicommand.CommandID, multicommand);

                    // The package's languages are added only after the package's own command was
                    // accepted. A package whose command has no DownloadCommand brings none of its
                    // languages.
                    if (connpack.Languages != null)
                    {
                        UpdateCommandIDLanguages(connpack.Languages, basePath, IsAdvancedUpdate, isSimpleMode, commands);
                    }
                }
            }
        }
        /// <summary>
        /// Removal-side language pass: for each installed language flagged IsSelectedInUninstall,
        /// it builds a command in the language's add-on folder under basePath. Languages must be
        /// non-null, as every caller checks.
        /// </summary>
        private void UpdateCommandIDLanguage(IEDVersionLanguages[] Languages, string basePath, Dictionary<Guid, MultiFileInstallManagerCommand> commands)
        {
            string langPath = string.Empty;
            MultiFileInstallManagerCommand multicommand = null;
            foreach (var lang in Languages)
            {
                if (lang.IsInstalled == true)
                {
                    if (lang.IsSelectedInUninstall == true)
                    {
                        langPath = Path.Combine(basePath, Helper.GetDirectoryNameForAddOn(lang.Language));
                        multicommand = GetInstallCommand(lang.LanguageAddOn, langPath);

                        // The same language can be reached from several variant versions or
                        // packages. Checking the key first keeps one command per ID instead of
                        // throwing.
                        if (commands.ContainsKey(multicommand.CommandID) == false)
                        {
                            commands.Add(multicommand.CommandID, multicommand);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Download-side language pass. It uses the same mode split as the connectivity package,
        /// but the advanced flag here is IsSelectedInRecommendedUpdates rather than
        /// IsSelectedInRecommended.
        /// </summary>
        private void UpdateCommandIDLanguages(IEDVersionLanguages[] Languages, string basePath, bool IsAdvancedUpdate, bool isSimpleMode, Dictionary<Guid, MultiFileInstallManagerCommand> commands)
        {

            foreach (var lang in Languages)
            {
                if (lang.IsInstalled == false &&
                    ((IsAdvancedUpdate == true && lang.IsSelectedInRecommendedUpdates == true) || (IsAdvancedUpdate == false && lang.IsSelectedInConnPack == true)))
                {
                    string langPath = Path.Combine(basePath, Helper.GetDirectoryNameForAddOn(lang.Language));
                    // Passing the flag check is not enough. The language must also appear in
                    // currentConfiguration.SelectedLanguages, or no command is built.
                    if (Helper.CheckIfIEDVersionLanguageIsSelected(currentConfiguration.SelectedLanguages, lang))
                    {
                        MultiFileInstallManagerCommand multicommand = GetInstallCommand(lang.LanguageAddOn, langPath, isSimpleMode);

                        if (commands.ContainsKey(multicommand.CommandID) == false)
                        {
                            commands.Add(multicommand.CommandID, multicommand);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Removal-side documentation pass. Each installed item flagged IsSelectedInUnInstall gets
        /// a command in a folder named for its language under the hardware path, and repeated
        /// command IDs are skipped.
        /// </summary>
        private void UpdateCommandIDListIEDDocumentation(IEDDocumentation[] documentations, string basePath, Dictionary<Guid, MultiFileInstallManagerCommand> commands)
        {
            MultiFileInstallManagerCommand multicommand = null;
            string documentationPath;
            foreach (var documentation in documentations)
            {
                if (documentation.IsInstalled == true)
                {
                    if (documentation.IsSelectedInUnInstall == true)
                    {
                        documentationPath = Path.Combine(basePath, Helper.GetDirectoryNameForAddOn(documentation.Language));
                        multicommand = GetInstallCommand(documentation.Documentation, documentationPath);

                        if (commands.ContainsKey(multicommand.CommandID) == false)
                        {
                            commands.Add(multicommand.CommandID, multicommand);
                        }
                    }
                }
            }
        }
    }
}
