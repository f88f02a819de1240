/*
 * Part of DownloadInstallCommandUtility that turns an IED's connection-pack selections into
 * MultiFileInstallManagerCommand objects and answers whether any item in its documentation,
 * language, pre-configuration or ACT template lists is marked IsSelectedInConnPack. The three
 * command builders add their commands to a dictionary passed in by the caller and keyed by
 * CommandID; an ID already present is never overwritten, so the first command added for it is
 * kept. Each command's install directory is the given base directory joined with the pack's
 * Version. Language commands are delegated to the UpdateCommandIDLanguage and
 * UpdateCommandIDLanguages helpers, which receive the same dictionary.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL.Configurations;

namespace DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL.Utility
{
    /// <summary>
    /// Class for preparing IFMCommands.
    /// </summary>
    public partial class DownloadInstallCommandUtility
    {
        /// <summary>
        /// Checks if can restrict first TD download alone.
        /// </summary>
        /// <param name="ied"></param>
        /// <param name="isInstall"></param>
        /// <param name="isTD"></param>
        /// <returns></returns>
        private bool CanRestrictFirstTDDownloadAlone(Configurations.IEDHardware ied, bool isInstall, bool isTD)
        {
            // Returns true only for TD and only when at least one documentation, pre-configuration
            // or ACT template item is selected in the conn pack; otherwise, including when all
            // three lists are null, it returns false.
            if (isTD)
            {
                // The install and download branches test the same three lists, so isInstall does
                // not change the result.
                if (isInstall)
                {
                    if (ied.DocumentationItems != null && ied.DocumentationItems.Where(e => e.IsSelectedInConnPack).Count() > 0) return true;
                    if (ied.PreConfigurationItems != null && ied.PreConfigurationItems.Where(e => e.IsSelectedInConnPack).Count() > 0) return true;
                    if (ied.ACTTemplateItems != null && ied.ACTTemplateItems.Where(e => e.IsSelectedInConnPack).Count() > 0) return true;
                }
                else
                {
                    if (ied.DocumentationItems != null && ied.DocumentationItems.Where(e => e.IsSelectedInConnPack).Count() > 0) return true;
                    if (ied.PreConfigurationItems != null && ied.PreConfigurationItems.Where(e => e.IsSelectedInConnPack).Count() > 0) return true;
                    if (ied.ACTTemplateItems != null && ied.ACTTemplateItems.Where(e => e.IsSelectedInConnPack).Count() > 0) return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Checks if can restrict first td tool alone.
        /// </summary>
        /// <param name="ied"></param>
        /// <returns></returns>
        private bool CanRestrictFirstTDTULAlone(Configurations.IEDHardware ied)
        {
            return false;
        }

        /// <summary>
        /// Checks if can restrict first connpack download alone.
        /// </summary>
        /// <param name="ied"></param>
        /// <returns></returns>
        private bool CanRestrictFirstConnpackDownloadAlone(Configurations.IEDVariantsVersion ied)
        {
            // Stops at the first list that has a selection, in the order languages,
            // pre-configuration, ACT templates.
            if (IsAnyConnPackSelected(ied.Languages))
            {
                return true;
            }

            if (IsAnyConnPackSelected(ied.PreConfigurationItems))
            {
                return true;
            }

            if (IsAnyConnPackSelected(ied.ACTTemplateItems))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Checks if can restrict first connpack install alone.
        /// </summary>
        /// <param name="ied"></param>
        /// <param name="isInstall"></param>
        /// <returns></returns>
        private bool CanRestrictFirstConnpackInstallAlone(Configurations.IEDVariantsVersion ied, bool isInstall)
        {
            // Both branches test the same lists, so the result is the same for either value of
            // isInstall; a null list counts as having no selection.
            if (isInstall)
            {
                if (ied.Languages != null && ied.Languages.Where(e => e.IsSelectedInConnPack).Count() > 0) return true;
                if (ied.PreConfigurationItems != null && ied.PreConfigurationItems.Where(e => e.IsSelectedInConnPack).Count() > 0) return true;
                if (ied.ACTTemplateItems != null && ied.ACTTemplateItems.Where(e => e.IsSelectedInConnPack).Count() > 0) return true;
            }
            else
            {
                if (ied.Languages != null && ied.Languages.Where(e => e.IsSelectedInConnPack).Count() > 0) return true;
                if (ied.PreConfigurationItems != null && ied.PreConfigurationItems.Where(e => e.IsSelectedInConnPack).Count() > 0) return true;
                if (ied.ACTTemplateItems != null && ied.ACTTemplateItems.Where(e => e.IsSelectedInConnPack).Count() > 0) return true;
            }
            return false;
        }

        /// <summary>
        /// Gets IFMCommands for IED.
        /// </summary>
        /// <param name="e"></param>
        /// <param name="directory"></param>
        /// <param name="commands"></param>
        private void GetIFMCommandForIED(IEDProducts e, string directory, Dictionary<Guid, MultiFileInstallManagerCommand> commands)
        {
            // A product with no conn packs adds nothing to the dictionary.
            if (e.IEDConnPack != null)
            {
                IEDConnPack[] connpacks = e.IEDConnPack;
                for (int i = 0; i < connpacks.Length; i++)
                {
                    IEDConnPack pack = connpacks[i];
                    if (pack.IsSelectedInUninstall)
                    {
                        // Only a pack that is selected for uninstall, installed and marked as the
                        // latest gets an install command.
                        if (pack.IsInstalled && pack.IsLatestConnpack)
                        {
                            string localInstallDirectory = Path.Combine(directory, pack.Version);
                            MultiFileInstallManagerCommand ifmCommand = GetInstallCommand(pack.ConnPack, localInstallDirectory);
                            // The ContainsKey check keeps the first command for an ID, so the same
                            // pack reached through another product is not added twice.
                            if (!commands.ContainsKey(ifmCommand.CommandID)) commands.Add(ifmCommand.CommandID, ifmCommand);
                        }
                    }
                    // Runs for every pack, whether or not it got a command above.
                    if (pack.Languages != null) UpdateCommandIDLanguage(pack.Languages, directory, commands);
                }
            }
        }

        /// <summary>
        /// Gets IFM commands for IED in TD.
        /// </summary>
        /// <param name="e"></param>
        /// <param name="directory"></param>
        /// <param name="isUpdatePersonalised"></param>
        /// <param name="isTdOnlyOneDownload"></param>
        /// <param name="isMandatoryDownload"></param>
        /// <param name="ifmCommand"></param>
        private void GetIFMCommandForIEDInTD(IEDProducts e, string directory, bool isUpdatePersonalised, bool isTdOnlyOneDownload, bool isMandatoryDownload, Dictionary<Guid, MultiFileInstallManagerCommand> ifmCommand)
        {
            IEDConnPack[] connpacks = e.IEDConnPack;
            // SetIEDProductSelectedStatus receives the flag by ref and may change it; the new
            // value then controls the mandatory flag and the first-pack tracking below.
            if (!isTdOnlyOneDownload)
            {
                SetIEDProductSelectedStatus(connpacks, e, ref isTdOnlyOneDownload, isUpdatePersonalised);
            }
            bool isFirstConnPack = true;
            // Packs are taken in descending InstallOrder, so the highest order is the first pack.
            foreach (var pack in connpacks.OrderByDescending(c => c.InstallOrder))
            {
                if (pack.IsSupported)
                {
                    // The recommended selection is used for personalised updates and the conn-pack
                    // selection otherwise; installed packs are skipped in both cases.
                    if ((isUpdatePersonalised && pack.IsSelectedInRecommended && !pack.IsInstalled) || (!isUpdatePersonalised && pack.IsSelectedInConnPack && !pack.IsInstalled))
                    {
                        string localInstallDirectory = Path.Combine(directory, pack.Version);
                        // The third argument is false for the first command built and true for
                        // later ones. With three selected packs it is false, true, true, but in
                        // only-one-download mode isFirstConnPack is never cleared, so it is false,
                        // false, false.
                        MultiFileInstallManagerCommand command = GetInstallCommand(pack.ConnPack, localInstallDirectory, isFirstConnPack == false);
                        // Mandatory only when isMandatoryDownload is true and this is not
                        // only-one-download mode: true/false gives true, true/true gives false,
                        // and false with either value gives false.
                        command.DownloadCommand.IsMandatoryDownload = isMandatoryDownload ? (isTdOnlyOneDownload ? false : true) : false;
                        if (!ifmCommand.ContainsKey(command.CommandID)) ifmCommand.Add(command.CommandID, command);
                        if (isFirstConnPack)
                        {
                            if (!isTdOnlyOneDownload) isFirstConnPack = false;
                        }
                        if (pack.Languages != null) UpdateCommandIDLanguages(pack.Languages, directory, isUpdatePersonalised, isTdOnlyOneDownload, ifmCommand);
                    }
                }
                // Runs for every pack, including unsupported, unselected or installed ones, so
                // their languages are still handled.
                if (pack.Languages != null) UpdateCommandIDLanguages(pack.Languages, directory, isUpdatePersonalised, isTdOnlyOneDownload, ifmCommand);
            }
        }

        /// <summary>
        /// Gets Install commands for IED.
        /// </summary>
        /// <param name="e"></param>
        /// <param name="directory"></param>
        /// <param name="isUpdatePersonalised"></param>
        /// <param name="isConnPackOnlyOneDownload"></param>
        /// <param name="ifmCommand"></param>
        private void GetIFMCommandForIED(IEDProducts e, string directory, bool isUpdatePersonalised, bool isConnPackOnlyOneDownload, Dictionary<Guid, MultiFileInstallManagerCommand> ifmCommand)
        {
            if (e.Variants != null)
            {
                IEDVariants[] variants = e.Variants;
                for (int varIndex = 0; varIndex < variants.Length; varIndex++)
                {
                    IEDVariants variant = variants[varIndex];
                    // This if has no braces and governs the next if, so a variant is handled only
                    // when it integrates by ConnPack and has a ConnPack array.
                    if (variant.TypeDataIntegration == IEDTypeDataIntegrationType.ConnPack)
                    if (variant.ConnPack != null)
                    {
                        // isConnPackOnlyOneDownload is a parameter shared by all variants. Once
                        // SetIEDProductHWSelectedStatus sets it through ref, later variants skip
                        // this call and also keep only-one-download behaviour.
                        if (!isConnPackOnlyOneDownload)
                        {
                            SetIEDProductHWSelectedStatus(variant.ConnPack, variant, ref isConnPackOnlyOneDownload, isUpdatePersonalised);
                        }

                        // The empty list is replaced by one of the filtered lists below. They keep
                        // the array order and, unlike the TD path, are not sorted by InstallOrder.
                        List<IEDConnPack> connpacks = new List<IEDConnPack>();
                        if (isUpdatePersonalised)
                        {
                            connpacks = variant.ConnPack.Where(c => c.IsSelectedInRecommended).ToList();
                        }
                        else
                        {
                            connpacks = variant.ConnPack.Where(c => c.IsSelectedInConnPack).ToList();
                        }
                        // Reset for each variant, so each variant's first new pack gets false as
                        // the third GetInstallCommand argument.
                        bool isFirstConnPack = true;
                        foreach (var pack in connpacks)
                        {
                            // The lists were already filtered by the same selection flag, so only
                            // IsSupported and IsInstalled decide whether a pack gets a command
                            // here.
                            if (pack.IsSupported)
                            {
                                // Both branches check IsInstalled, so packs that are already
                                // installed are not prepared again.
                                if ((isUpdatePersonalised && pack.IsSelectedInRecommended && !pack.IsInstalled) || (!isUpdatePersonalised && pack.IsSelectedInConnPack && !pack.IsInstalled))
                                {
                                    string localInstallDirectory = Path.Combine(directory, pack.Version);
                                    MultiFileInstallManagerCommand command = GetInstallCommand(pack.ConnPack, localInstallDirectory, isFirstConnPack == false);
                                    if (!ifmCommand.ContainsKey(command.CommandID)) ifmCommand.Add(command.CommandID, command);
                                    if (isFirstConnPack)
                                    {
                                        // In only-one-download mode the flag stays true, so every
                                        // command in this variant is built as a first pack.
                                        if (!isConnPackOnlyOneDownload) isFirstConnPack = false;
                                    }
                                    // Unlike the TD path, the language call receives
                                    // isFirstConnPack == false, which is already true after the
                                    // first pack when the mode is not only-one-download.
                                    if (pack.Languages != null) UpdateCommandIDLanguages(pack.Languages, directory, isUpdatePersonalised, isFirstConnPack == false, ifmCommand);
                                }
                                // For personalised updates, a supported pack's languages are
                                // handled even when the pack is already installed and got no
                                // command.
                                if (pack.Languages != null && isUpdatePersonalised) UpdateCommandIDLanguages(pack.Languages, directory, isUpdatePersonalised, isFirstConnPack == false, ifmCommand);
                            }
                        }
                    }
                }
            }
        }
    }
}
