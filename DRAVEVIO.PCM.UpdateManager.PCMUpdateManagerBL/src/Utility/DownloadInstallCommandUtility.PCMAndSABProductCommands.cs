/*
 * Turns update configuration into install commands for items that are not yet installed: IEDACT
 * templates, PCM product hotfixes, language add-ons, language add-on hotfixes and add-ons, and SAB
 * product hotfixes. CreatePCMCommand and CreateSABCommand walk the installed products, build a
 * per-version folder and pass it to the per-item methods. Each per-item method filters on
 * IsInstalled and a selection flag, extends the folder with the item's own segment, calls
 * GetInstallCommand and stores the result in the caller's dictionary under its CommandID. The
 * shared state read here is currentConfiguration, which supplies ACTTemplateDownload and
 * SelectedLanguages.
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
        #region IEDACTTemplates

        /// <summary>
        /// Adds a command for each template that passes the filters. The dictionary is owned by the
        /// caller and may already hold commands, so duplicates are skipped instead of added again.
        /// </summary>
        private void CreateIEDACTTemplateCommand(IEDACTTemplate[] iedacttemplates, string parentpath, bool iscustomizedUpdate,
            bool isDownloadOnly, Dictionary<Guid, MultiFileInstallManagerCommand> disctioanry)
        {
            string path;
            MultiFileInstallManagerCommand command;

            foreach (var item in iedacttemplates)
            {              // only install when the ed act template is downloaded
                // The flag is read for every item, so when template download is off the loop runs
                // but adds nothing.
                if (currentConfiguration.ACTTemplateDownload)
                {
                    if (!item.IsInstalled) //already Installed or not
                    {
                        // For a customized update an item must be selected in recommended updates;
                        // otherwise this test passes and the next check decides.
                        if ((iscustomizedUpdate && item.IsSelectedInRecommendedUpdates) || !iscustomizedUpdate)
                        {
                            // For a non-customized update an item must be selected in the
                            // connection pack, or it is skipped.
                            if (!iscustomizedUpdate && !item.IsSelectedInConnPack)//this is updated only when elevation create the command
                            {
                                continue;
                            }
                            // The folder has two levels below the parent, for example parent "T",
                            // hardware version "V2" and language "en" give "T\V2\en".
                            path = Path.Combine(parentpath, item.HardwareVersion, item.Language);

                            command = GetInstallCommand(item.ACTTemplate, path, isDownloadOnly);

                            // This is the only method here that checks for an existing key before
                            // adding, so a repeated CommandID is silently ignored.
                            if (!disctioanry.ContainsKey(command.CommandID))
                            {
                                disctioanry.Add(command.CommandID, command);
                            }

                        }
                    }
                }
            }
        }
        /// <summary>
        /// Create hotfix and addon commands of the installed PCM products
        /// </summary>
        /// <param name="products"></param>
        /// <param name="parrentpath"></param>
        /// <param name="disctioanry"></param>
        private void CreatePCMCommand(PCMProductConfiguration products, string parrentpath, Dictionary<Guid, MultiFileInstallManagerCommand> disctioanry, bool isDownloadOnly)
        {
            // Products that are not installed get no commands at all. Each installed product uses
            // its Version as a subfolder that all four helpers below extend.
            foreach (var product in products.Products)
            {
                if (product.IsInstalled)
                {
                    var path = Path.Combine(parrentpath, product.Version);
                    //---PCM Hotfix Installation
                    CreatePCMProductHotFixCommand(product, path, disctioanry, isDownloadOnly);
                    // ---------PCM Language Addons installation
                    CreatePCMLanguageAddonCommand(product, path, disctioanry, isDownloadOnly);
                    // ---------PCM Language Addon Hotfixes installation
                    CreatePCMLanguageAddonHotFixCommand(product, path, disctioanry, isDownloadOnly);
                    // ---------PCM CCAE Addons installation
                    CreatePCMAddonCommand(product, path, disctioanry, isDownloadOnly);
                }
            }
        }
        /// <summary>
        /// Hotfix commands go under the version folder, one subfolder per hotfix, and carry the
        /// roll-up, registry and ordering data needed later.
        /// </summary>
        private void CreatePCMProductHotFixCommand(PCMProducts pcmProduct, string path, Dictionary<Guid, MultiFileInstallManagerCommand> disctioanry, bool isDownloadOnly)
        {
            MultiFileInstallManagerCommand command = null;
            if (pcmProduct.PCMProductHotFixes != null)
            {
                // Sorting by InstallOrder ascending means commands are created in that order for a
                // given product.
                foreach (var hotfix in pcmProduct.PCMProductHotFixes.OrderBy(hf => hf.InstallOrder))
                {
                    if (!hotfix.IsInstalled)
                    {
                        if (hotfix.IsSelected)
                        {
                            var hotfixpath = Path.Combine(path, hotfix.PCMProductHotFix);
                            command = GetInstallCommand(hotfix.PCMHotFix, hotfixpath, isDownloadOnly);
                            command.IsRollUp = hotfix.IsRollUp;
                            command.ContainsUMUpdate = hotfix.ContainsUMUpdate;
                            // A hotfix that contains an update-manager update takes the product's
                            // InstallOrder, for example 5; every other hotfix gets 0.
                            command.InstallOrder = (hotfix.ContainsUMUpdate) ? pcmProduct.InstallOrder : 0;//update manager should be isntalled first.
                            command.RollUpHotFixIDs = hotfix.RollUpHotFixIDs; // this will include the files in the rollup hotfix not in individual hotifx         
                            command.HotFixID = hotfix.HotFixID;
                            command.HotFixRegistryPath = pcmProduct.HotFixRegistryPath;
                            // Dictionary.Add throws ArgumentException if the CommandID is already
                            // present, so each generated ID must be unique across all commands in
                            // the dictionary.
                            disctioanry.Add(command.CommandID, command);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Create Commands for the PCM Language Add On hotfixes of the selected languages
        /// </summary>
        /// <param name="pcmProduct"></param>
        /// <param name="parentpath"></param>
        /// <param name="disctioanry"></param>
        private void CreatePCMLanguageAddonHotFixCommand(PCMProducts pcmProduct, string parentpath, Dictionary<Guid, MultiFileInstallManagerCommand> disctioanry, bool isDownloadOnly)
        {
            // Nothing is produced when the product has no hotfix list, even if language add-on
            // hotfixes are expected.
            if (pcmProduct.PCMProductHotFixes != null)
            {
                // OrderBy is lazy, so the sort runs again for every selected language in the loop
                // below.
                var hotfixes = pcmProduct.PCMProductHotFixes.OrderBy(hf => hf.InstallOrder);
                // With no selected languages, no language add-on hotfix command is created.
                if (currentConfiguration.SelectedLanguages.Count() > 0)
                {
                    foreach (var selectedLang in currentConfiguration.SelectedLanguages)
                    {
                        // Every hotfix is checked once per selected language, so the work grows
                        // with languages times hotfixes.
                        foreach (var hotfix in hotfixes)
                        {
                            // The hotfix folder is built before the null check, matching the
                            // product hotfix layout.
                            var path = Path.Combine(parentpath, hotfix.PCMProductHotFix);
                            if (hotfix.LangAddonHotFixes != null)
                            {
                                // The selected language is lower-cased before the comparison but
                                // PCMProductHotFixLanguageAddOn is not, so a name stored with any
                                // upper-case letter never matches.
                                var languageitems = hotfix.LangAddonHotFixes.Where(l =>
                                    l.PCMProductHotFixLanguageAddOn.Equals(selectedLang.ToLower()));
                                // Only the first matching entry is used; any further entries for
                                // the same language in this hotfix are ignored.
                                if (languageitems.Count() > 0)
                                {
                                    var item = languageitems.ElementAt(0);
                                    // Gives folder version\hotfix\language, for example
                                    // "P\3.0\HF1\de".
                                    var path1 = Path.Combine(path, item.PCMProductHotFixLanguageAddOn);
                                    if (!item.IsInstalled)
                                    {
                                        if (item.IsSelected)
                                        {
                                            var command = GetInstallCommand(item.LanguageAddOnHotFixItem, path1, isDownloadOnly);
                                            command.IsRollUp = item.IsRollUp;
                                            command.RollUpHotFixIDs = item.RollUpHotFixIDs;
                                            command.HotFixID = item.HotFixID;
                                            // The registry path comes from the language item
                                            // itself, unlike product hotfixes, which take it from
                                            // the product.
                                            command.HotFixRegistryPath = item.HotFixRegistryPath;
                                            // Add throws on a duplicate CommandID, as with product
                                            // hotfixes.
                                            disctioanry.Add(command.CommandID, command);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Create Commands for PCM Language Add On installation
        /// </summary>
        /// <param name="pcmproducts"></param>
        /// <param name="parentpath"></param>
        /// <param name="disctioanry"></param>
        private void CreatePCMLanguageAddonCommand(PCMProducts pcmproducts, string parentpath, Dictionary<Guid, MultiFileInstallManagerCommand> disctioanry, bool isDownloadOnly)
        {
            // A missing add-on list simply produces no commands.
            if (pcmproducts.PCMProductLanguageAddOns != null)
            {
                foreach (var pcmaddon in pcmproducts.PCMProductLanguageAddOns)
                {
                    if (!pcmaddon.IsInstalled)
                    {
                        if (pcmaddon.IsSelected)
                        {
                            // An add-on is included only when its name appears in
                            // SelectedLanguages, checked after IsInstalled and IsSelected. Unlike
                            // the hotfix method, no lower-casing is applied here.
                            if (currentConfiguration.SelectedLanguages.Contains(pcmaddon.PCMProductLanguageAddOn))
                            {
                                // Each add-on goes under its language name, for example
                                // "P\3.0\fr".
                                var path = Path.Combine(parentpath, pcmaddon.PCMProductLanguageAddOn);
                                var commandAddOnLanguage = GetInstallCommand(
                                    pcmaddon.LanguageAddOn,
                                    path, isDownloadOnly);
                                disctioanry.Add(
                                    commandAddOnLanguage.CommandID,
                                    commandAddOnLanguage);
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Create Commands for PCM Add On installation
        /// </summary>
        /// <param name="pcmproducts"></param>
        /// <param name="parentpath"></param>
        /// <param name="disctioanry"></param>
        private void CreatePCMAddonCommand(PCMProducts pcmproducts, string parentpath, Dictionary<Guid, MultiFileInstallManagerCommand> disctioanry, bool isDownloadOnly)
        {
            // A null add-on list yields no commands.
            if (pcmproducts.PCMProductAddOns != null)
            {
                foreach (var pcmaddon in pcmproducts.PCMProductAddOns)
                {
                    if (!pcmaddon.IsInstalled)
                    {
                        if (pcmaddon.IsSelected)
                        {
                            // The folder uses the add-on's ProductName as the subfolder under the
                            // version folder.
                            var path = Path.Combine(parentpath, pcmaddon.ProductName);
                            var commandAddOn = GetInstallCommand(pcmaddon.AddOn,
                                path, isDownloadOnly);
                            // No ordering or hotfix data is set on add-on commands; they keep
                            // whatever GetInstallCommand returns.
                            disctioanry.Add(commandAddOn.CommandID, commandAddOn);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Create Commands for the installed SAB Products
        /// </summary>
        /// <param name="products"></param>
        /// <param name="parrentpath"></param>
        /// <param name="disctioanry"></param>
        private void CreateSABCommand(SABProductConfiguration products, string parrentpath, Dictionary<Guid, MultiFileInstallManagerCommand> disctioanry, bool isDownloadOnly)
        {
            // As for PCM, only installed products are processed, and each product's Version
            // becomes the base folder for the three calls below.
            foreach (var product in products.Products)
            {
                if (product.IsInstalled)
                {
                    var path = Path.Combine(parrentpath, product.Version);
                    CreateSABProductHotFixCommand(product, path, disctioanry, isDownloadOnly);
                    GetProdLangAddOnsCommands(product, path, disctioanry, isDownloadOnly);
                    CreateSABLanguageAddonHotFixCommand(product, path, disctioanry, isDownloadOnly);
                }
            }
        }
        /// <summary>
        /// Create Command for SABProductHotFix
        /// </summary>
        /// <param name="sabProduct"></param>
        /// <param name="path"></param>
        /// <param name="disctioanry"></param>
        private void CreateSABProductHotFixCommand(SABProducts sabProduct, string path, Dictionary<Guid, MultiFileInstallManagerCommand> disctioanry, bool isDownloadOnly)
        {
            // This initial instance is replaced on every loop iteration that creates a command, so
            // it is never added to the dictionary.
            MultiFileInstallManagerCommand command = new MultiFileInstallManagerCommand();
            if (sabProduct.SABProductHotFixes != null)
            {
                // Hotfixes are visited in ascending InstallOrder, so commands are created in that
                // order.
                foreach (var hotfix in sabProduct.SABProductHotFixes.OrderBy(hf => hf.InstallOrder))
                {
                    if (!hotfix.IsInstalled)
                    {
                        if (hotfix.IsSelected)
                        {
                            // Each hotfix gets its own subfolder named by ProductHotFix below the
                            // version folder.
                            var hotfixpath = Path.Combine(path, hotfix.ProductHotFix);
                            command = GetInstallCommand(hotfix.SABHotFix, hotfixpath, isDownloadOnly);
                            command.HotFixRegistryPath = sabProduct.HotFixRegistryPath;
                            command.HotFixID = hotfix.HotFixID;
                            // The roll-up flag is derived from whether RollUpHotFixIDs is non-null
                            // rather than copied from a flag, and the ID list itself is not copied
                            // onto the command.
                            command.IsRollUp = hotfix.RollUpHotFixIDs != null;
                            // As with the other methods that use Add, a CommandID already in the
                            // dictionary makes this call throw.
                            disctioanry.Add(command.CommandID, command);
                        }
                    }
                }
            }
        }
        #endregion IEDActTemplates
    }
}
