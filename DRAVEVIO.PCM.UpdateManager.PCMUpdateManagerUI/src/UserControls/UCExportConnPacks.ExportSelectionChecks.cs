/*
 * Private predicates on the export control, each answering whether at least one downloaded item of
 * one kind is marked for export. Most require both IsDownloaded and IsSelectedInExportUpdates to
 * be true. The language, documentation and preconfiguration checks also need a non-empty selection
 * list from the control and match items against it, either directly or through Helper methods.
 * Each check returns false when its input, the configuration it reads or the selection it depends
 * on is null or empty. They read shared control state (the Selected* lists, IsACTTemplateSelected
 * and two configuration fields) rather than taking it as arguments.
 */
using System;
using System.Linq;

using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL.Configurations;

namespace DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerUI.UserControls
{
    /// <summary>
    /// Interaction logic for UCExportConnPacks.xaml
    /// </summary>
    public partial class UCExportConnPacks : BaseUserControl, IDisposable
    {
        /// <summary>
        /// Product Has A Language Pack Update Checked
        /// </summary>
        /// <param name="product"></param>
        /// <returns></returns>
        private bool ProductHasALanguagePackUpdateChecked(DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL.Configurations.SABProducts product)
        {
            if (product.SABProductLanguageAddOns != null)
            {
                if (SelectedLanguages != null)
                {
                    if (SelectedLanguages.Any())
                    {
                        // An add-on counts only if its ProductLanguageAddOn appears in
                        // SelectedLanguages, so a downloaded and checked add-on for an unselected
                        // language is ignored.
                        return product.SABProductLanguageAddOns.Where(x => SelectedLanguages.Contains(x.ProductLanguageAddOn) && x.IsDownloaded == true && x.IsSelectedInExportUpdates == true).Any();
                    }
                }
            }
            // Reached when the product has no add-ons or the language selection is null or empty;
            // with no languages chosen, no add-on qualifies.
            return false;
        }

        private bool HotFixHasUpdateChecked(DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL.Configurations.SABProducts product)
        {
            if (product.SABProductHotFixes != null)
            {
                // Returns on the first qualifying hotfix, so the order of the array affects only
                // how soon the loop stops, not the result.
                for (int i = 0; i < product.SABProductHotFixes.Length; i++)
                {
                    SABProductHotFix hotfix = product.SABProductHotFixes[i];
                    // The hotfix itself is checked first; only if it does not qualify are its
                    // language add-on hotfixes examined.
                    if (hotfix.IsDownloaded == true && hotfix.IsSelectedInExportUpdates == true)
                    {
                        return true;
                    }
                    else
                    {
                        // Check whether the hotfix has updated language addons or not
                        if (hotfix.LangAddonHotFixes != null)
                        {
                            // Unlike the product add-ons above, these language add-on hotfixes are
                            // not filtered by SelectedLanguages; any downloaded, export-selected
                            // one makes the product count.
                            if (hotfix.LangAddonHotFixes.Where(x => x.IsDownloaded == true && x.IsSelectedInExportUpdates == true).Any())
                            {
                                return true;
                            }
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Check Update Manager Selection
        /// </summary>
        /// <returns></returns>
        private bool UpdateManagerIsChecked()
        {
            if (_updateManagerUpdatesConfiguration != null)
            {
                // Only the configuration object is null-checked here; any downloaded product in
                // Products_V2 with its export flag set makes this true.
                return _updateManagerUpdatesConfiguration.Products_V2.Where(x => x.IsDownloaded == true && x.IsSelectedInExportUpdates == true).Any();
            }
            return false;
        }

        /// <summary>
        /// Check Other Product Selection
        /// </summary>
        /// <returns></returns>
        private bool CheckIfOtherProductIsSelected()
        {
            if (_generalProductUpdatesConfiguration != null)
            {
                // General products use IsRecommended and IsSelected instead of
                // IsSelectedInExportUpdates, so a product must be downloaded, recommended and
                // selected all at once.
                return _generalProductUpdatesConfiguration.Products.Where(x => x.IsDownloaded == true && x.IsRecommended == true && x.IsSelected == true).Any();
            }
            return false;
        }

        private bool CheckIfIEDVariantsVersionForExportIsSelected(DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL.Configurations.IEDVersionLanguages[] iedVariantsVersion)
        {
            if (iedVariantsVersion != null)
            {
                if (SelectedLanguages != null)
                {
                    if (SelectedLanguages.Any())
                    {
                        // Whether a version's language matches the selection is decided by
                        // Helper.CheckIfIEDVersionLanguageIsSelected, not by a direct Contains as
                        // for add-ons.
                        return iedVariantsVersion.Where(x => x.IsSelectedInExportUpdates == true && x.IsDownloaded == true && DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL.Helper.CheckIfIEDVersionLanguageIsSelected(SelectedLanguages, x)).Any();
                    }
                }
            }
            return false;
        }

        private bool CheckIfDocumentationIsSelected(DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL.Configurations.IEDDocumentation[] Documentations)
        {
            if (Documentations != null)
            {
                if (SelectedDocumentationLanguages != null)
                {
                    if (SelectedDocumentationLanguages.Any())
                    {
                        // Documentation is matched against the separate
                        // SelectedDocumentationLanguages list, so it can qualify independently of
                        // the product language selection.
                        return Documentations.Where(x => x.IsDownloaded == true && x.IsSelectedInExportUpdates == true && DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL.Helper.CheckIfDocumentationLanguageIsSelected(SelectedDocumentationLanguages, x)).Any();
                    }
                }
            }
            return false;
        }


        private bool CheckIfPreConfigurationForExportIsSelected(DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL.Configurations.IEDPreConfiguration[] preConfigurations)
        {
            if (preConfigurations != null)
            {
                if (SelectedPreConfigurations != null)
                {
                    if (SelectedPreConfigurations.Any())
                    {
                        // Preconfigurations are matched against SelectedPreConfigurations through
                        // the Helper; an empty selection makes this false even if items are
                        // downloaded and checked.
                        return preConfigurations.Where(x => x.IsDownloaded == true && x.IsSelectedInExportUpdates == true && DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL.Helper.CheckIfPreConfigLanguageIsSelected(SelectedPreConfigurations, x)).Any();
                    }
                }
            }
            return false;
        }

        private bool CheckIfACTSertingsFilesSelected(DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL.Configurations.IEDACTTemplate[] ACTSettingsFiles)
        {
            if (ACTSettingsFiles != null)
            {
                // ACT settings files are gated by a single flag rather than a list; when
                // IsACTTemplateSelected is false, no file counts.
                if (IsACTTemplateSelected)
                {
                    return ACTSettingsFiles.Where(x => x.IsDownloaded == true && x.IsSelectedInExportUpdates == true).Any();
                }
            }
            return false;
        }
    }
}
