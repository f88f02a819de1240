/*
 * Works out, from the product configurations held in this control's fields, how many update items
 * are marked for export and whether a checkbox should start out checked. The counting methods walk
 * SAB products (hotfixes, their language hotfixes, add-ons and language add-ons), general products
 * and update-manager products, and each returns 0 when its configuration or product collection is
 * null. The preselection path starts at ShouldPreSelectCheckBox and fans out by category into
 * nested checks over products, hotfixes, conn packs, variants, hardware and variant versions. It
 * returns true at the first item that qualifies and false only when every branch reports nothing.
 * SelectedLanguages is read by both paths and limits which language add-ons are considered.
 */
using System;
using System.Linq;
using System.Windows;
using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL;
using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL.Configurations;
using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerUI.UserControls;
using System.Windows.Controls;

namespace DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerUI.UserControls
{
    public partial class UCExportConnPacks : BaseUserControl
    {
        #region Methods
        /// <summary>
        /// Totals the items marked for export across every SAB product: hotfixes and language
        /// hotfixes from the hotfix helper, selected add-ons, and selected language add-ons whose
        /// language is in SelectedLanguages. Example: a product with 2 selected hotfixes, 1
        /// selected add-on and 2 selected language add-ons, only one of them in a selected
        /// language, gives 2 + 1 + 1 = 4.
        /// </summary>
        private int GetSelectedExportUpdatesCountSABProducts()
        {
            int totalExportUpdatesSelected = 0;
            if (_sabProductConfiguration != null && _sabProductConfiguration.Products != null)
            {
                SABProducts[] sABProducts = _sabProductConfiguration.Products;
                for (int iSABProductIndex = 0; iSABProductIndex < sABProducts.Length; iSABProductIndex++)
                {
                    SABProducts selectedSabProducts = sABProducts[iSABProductIndex];
                    // Hotfixes are counted first through the helper. A null add-on or language
                    // add-on array is skipped rather than counted, so a product without add-ons
                    // still contributes its hotfixes.
                    totalExportUpdatesSelected = totalExportUpdatesSelected + GetSelectedExportUpdatesCountSABProductHotfix(selectedSabProducts);
                    if (selectedSabProducts.SABProductAddOns != null)
                    {
                        for (int iSABProductAddOnIndex = 0; iSABProductAddOnIndex < selectedSabProducts.SABProductAddOns.Length; iSABProductAddOnIndex++)
                        {
                            SABProductAddOn sABProductAddOn = selectedSabProducts.SABProductAddOns[iSABProductAddOnIndex];
                            if (sABProductAddOn.IsSelectedInExportUpdates)
                            {
                                totalExportUpdatesSelected = totalExportUpdatesSelected + 1;
                            }
                        }
                    }
                    if (selectedSabProducts.SABProductLanguageAddOns != null)
                    {
                        for (int iSABProductLanguageAddOnIndex = 0; iSABProductLanguageAddOnIndex < selectedSabProducts.SABProductLanguageAddOns.Length; iSABProductLanguageAddOnIndex++)
                        {
                            SABProductLanguageAddOn sABProductLanguageAddOn = selectedSabProducts.SABProductLanguageAddOns[iSABProductLanguageAddOnIndex];
                            // A language add-on counts only when its language is in
                            // SelectedLanguages and it is also marked for export, so a selected
                            // add-on in an unselected language adds nothing.
                            if (SelectedLanguages.Contains(sABProductLanguageAddOn.ProductLanguageAddOn))
                            {
                                if (sABProductLanguageAddOn.IsSelectedInExportUpdates)
                                {
                                    totalExportUpdatesSelected = totalExportUpdatesSelected + 1;
                                }
                            }
                        }
                    }
                }
            }
            return totalExportUpdatesSelected;
        }

        /// <summary>
        /// Counts one product's selected hotfixes plus the selected language hotfixes under each of
        /// them. Nested entries are counted whether or not their parent hotfix is selected, and no
        /// language filter applies here. Example: hotfix A is selected and has 1 of 3 language
        /// hotfixes selected, and hotfix B is unselected with 2 selected, giving 1 + 1 + 0 + 2 = 4.
        /// </summary>
        private int GetSelectedExportUpdatesCountSABProductHotfix(SABProducts selectedSabProducts)
        {
            int totalExportUpdatesSelected = 0;
            if (selectedSabProducts.SABProductHotFixes != null)
            {
                SABProductHotFix[] sABProductHotFixes = selectedSabProducts.SABProductHotFixes;
                for (int iSABProductHotFix = 0; iSABProductHotFix < sABProductHotFixes.Length; iSABProductHotFix++)
                {
                    SABProductHotFix sABProductHotFix = sABProductHotFixes[iSABProductHotFix];
                    if (sABProductHotFix.IsSelectedInExportUpdates)
                    {
                        totalExportUpdatesSelected = totalExportUpdatesSelected + 1;
                    }
                    if (sABProductHotFix.LangAddonHotFixes != null)
                    {
                        SABLanguageAddOnHotFix[] sABLanguageAddOnHotFixes = sABProductHotFix.LangAddonHotFixes;
                        for (int iSABLanguageAddOnHotFix = 0; iSABLanguageAddOnHotFix < sABLanguageAddOnHotFixes.Length; iSABLanguageAddOnHotFix++)
                        {
                            SABLanguageAddOnHotFix sABLanguageAddOnHotFix = sABLanguageAddOnHotFixes[iSABLanguageAddOnHotFix];
                            if (sABLanguageAddOnHotFix.IsSelectedInExportUpdates)
                            {
                                totalExportUpdatesSelected = totalExportUpdatesSelected + 1;
                            }
                        }
                    }
                }
            }

            return totalExportUpdatesSelected;
        }

        /// <summary>
        /// Counts the general products flagged for export. A null configuration or a null Products
        /// collection yields 0.
        /// </summary>
        private int GetSelectedExportUpdatesCountOtherProducts()
        {
            int totalExportUpdatesSelected = 0;
            if (_generalProductUpdatesConfiguration != null)
            {
                if (_generalProductUpdatesConfiguration.Products != null)
                {
                    totalExportUpdatesSelected = totalExportUpdatesSelected + _generalProductUpdatesConfiguration.Products.Where(x => x.IsSelectedInExportUpdates).Count();
                }
            }
            return totalExportUpdatesSelected;
        }

        /// <summary>
        /// Gives the same tally for the update-manager configuration, but reads its Products_V2
        /// collection instead of Products.
        /// </summary>
        private int GetSelectedExportUpdatesCountUpdateManager()
        {
            int totalExportUpdatesSelected = 0;
            if (_updateManagerUpdatesConfiguration != null)
            {
                if (_updateManagerUpdatesConfiguration.Products_V2 != null)
                {
                    totalExportUpdatesSelected = totalExportUpdatesSelected + _updateManagerUpdatesConfiguration.Products_V2.Where(x => x.IsSelectedInExportUpdates).Count();
                }
            }
            return totalExportUpdatesSelected;
        }

        /// <summary>
        /// Returns true as soon as one of the five category checks reports an item to preselect,
        /// trying PCM, SAB, other products, core system and IED in that order. Evaluation stops at
        /// the first true.
        /// </summary>
        private bool ShouldPreSelectCheckBox()
        {
            if (ShouldSetCheckBoxIfRequiredForPreselectForPCMProducts())
                return true;
            if (ShouldSetCheckBoxIfRequiredForPreselectForSABProducts())
                return true;
            if (ShouldSetCheckBoxIfRequiredForPreselectForOtherProducts())
                return true;
            if (ShouldSetCheckBoxIfRequiredForPreselectForCoreSystem())
                return true;
            if (ShouldSetCheckBoxIfRequiredForPreselectForIEDProducts())
                return true;
            return false;
        }

        /// <summary>
        /// Scans every IED product in the dependency matrix and returns true for the first product
        /// that yields a match. A null configuration or product list gives false.
        /// </summary>
        private bool ShouldSetCheckBoxIfRequiredForPreselectForIEDProducts()
        {
            if (_pcmConnPackDependencyMatrixConfiguration != null)
            {
                if (_pcmConnPackDependencyMatrixConfiguration.Products != null)
                {
                    foreach (IEDProducts selectedIedProduct in _pcmConnPackDependencyMatrixConfiguration.Products)
                    {
                        // The product's own languages, documentation, preconfiguration and ACT
                        // template items are considered only when the product is selected for
                        // export or its installed status is anything other than Download. Conn
                        // packs and variants below are checked for every product regardless.
                        if (selectedIedProduct.IsSelectedInExportUpdates == true ||
                            selectedIedProduct.ProductInstalledStatus != InstalledStatus.Download)
                        {
                            if (ShouldPreSelectIEDLanguage(selectedIedProduct))
                                return true;
                        }
                        if (ShouldSetCheckBoxForPreselectIfRequiredForIEDConnPack(selectedIedProduct))
                            return true;
                        if (ShouldSetCheckBoxForPreselectIfRequiredForIEDVariant(selectedIedProduct))
                            return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Returns true when any conn pack of the product is selected for export. Otherwise it
        /// passes each conn pack's Languages collection to ShouldPreSelectIEDProductLanguage in
        /// turn. A null IEDConnPack array gives false.
        /// </summary>
        private bool ShouldSetCheckBoxForPreselectIfRequiredForIEDConnPack(IEDProducts selectedIedProduct)
        {
            if (selectedIedProduct.IEDConnPack != null)
            {
                if (selectedIedProduct.IEDConnPack.Where(x => x.IsSelectedInExportUpdates == true).Any())
                {
                    return true;
                }
                foreach (IEDConnPack selectedIEDConnPack in selectedIedProduct.IEDConnPack)
                {
                    if (ShouldPreSelectIEDProductLanguage(selectedIEDConnPack.Languages))
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Walks the variants, then each variant's hardware versions. For each hardware entry it
        /// checks the variant versions first and then the hardware's own documentation,
        /// preconfiguration and ACT template items, returning at the first match. Null Variants or
        /// HardwareVersion collections are skipped.
        /// </summary>
        private bool ShouldSetCheckBoxForPreselectIfRequiredForIEDVariant(IEDProducts selectedIedProduct)
        {
            if (selectedIedProduct.Variants != null)
            {
                foreach (IEDVariants selectedIEDVariant in selectedIedProduct.Variants)
                {
                    if (selectedIEDVariant.HardwareVersion != null)
                    {
                        foreach (IEDHardware selectedIEDHardware in selectedIEDVariant.HardwareVersion)
                        {
                            if (ShouldSetCheckBoxForPreselectIfRequiredForIEDVariantsVersion(selectedIEDHardware))
                                return true;
                            if (ShouldSetCheckBoxForPreselectIfRequiredForIEDHardware(selectedIEDHardware))
                                return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Returns true if any variant version under this hardware is selected for export, and
        /// otherwise if the current version's languages qualify. The Any test covers the whole
        /// VariantVersions collection, so a selected version anywhere returns true on the first
        /// pass. An empty collection never enters the loop and yields false.
        /// </summary>
        private bool ShouldSetCheckBoxForPreselectIfRequiredForIEDVariantsVersion(IEDHardware selectedIEDHardware)
        {
            if (selectedIEDHardware.VariantVersions != null)
            {
                foreach (IEDVariantsVersion selectedIEDVariantsVersion in selectedIEDHardware.VariantVersions)
                {
                    if (selectedIEDHardware.VariantVersions.Where(x => x.IsSelectedInExportUpdates == true).Any())
                    {
                        return true;
                    }
                    if (ShouldPreSelectIEDProductLanguage(selectedIEDVariantsVersion.Languages))
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Checks the product-level collections in the order languages, documentation,
        /// preconfiguration and ACT templates, and stops at the first one that reports a
        /// preselection.
        /// </summary>
        private bool ShouldPreSelectIEDLanguage(IEDProducts selectedIedProduct)
        {
            if (ShouldPreSelectIEDProductLanguage(selectedIedProduct.Languages)) return true;
            if (ShouldPreSelectDocumentationItems(selectedIedProduct.DocumentationItems)) return true;
            if (ShouldPreSelectPreConfigurationItems(selectedIedProduct.PreConfigurationItems)) return true;
            if (ShouldPreSelectACTTemplateItems(selectedIedProduct.ACTTemplateItems)) return true;

            return false;
        }

        /// <summary>
        /// Applies the product-level documentation, preconfiguration and ACT template checks to a
        /// single hardware entry. Languages are not checked at this level.
        /// </summary>
        private bool ShouldSetCheckBoxForPreselectIfRequiredForIEDHardware(IEDHardware selectedIEDHardware)
        {
            if (ShouldPreSelectDocumentationItems(selectedIEDHardware.DocumentationItems)) return true;
            if (ShouldPreSelectPreConfigurationItems(selectedIEDHardware.PreConfigurationItems)) return true;
            if (ShouldPreSelectACTTemplateItems(selectedIEDHardware.ACTTemplateItems)) return true;

            return false;
        }

        /// <summary>
        /// Returns true for the first PCM product that has a qualifying hotfix, a selected language
        /// add-on in a selected language, or a selected add-on, checked in that order. A null
        /// configuration or product list gives false.
        /// </summary>
        private bool ShouldSetCheckBoxIfRequiredForPreselectForPCMProducts()
        {
            if (_pcmProductConfiguration != null)
            {
                if (_pcmProductConfiguration.Products != null)
                {
                    foreach (PCMProducts selectedPcmProduct in _pcmProductConfiguration.Products)
                    {
                        if (ShouldSetCheckBoxForPreselectForPCMHotfix(selectedPcmProduct))
                            return true;
                        if (ShouldSetCheckBoxForPreselectForPCMProductLanguageAddOn(selectedPcmProduct))
                            return true;
                        // Plain add-ons only need the export flag; neither language nor download
                        // state is consulted.
                        if (selectedPcmProduct.PCMProductAddOns != null)
                            if (selectedPcmProduct.PCMProductAddOns.Where(x => x.IsSelectedInExportUpdates == true).Any())
                                return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Returns false when SelectedLanguages is null or empty, even if add-ons are selected.
        /// Otherwise it needs an add-on whose PCMProductLanguageAddOn value is in SelectedLanguages
        /// and that is also marked for export.
        /// </summary>
        private bool ShouldSetCheckBoxForPreselectForPCMProductLanguageAddOn(PCMProducts selectedPcmProducts)
        {
            if (selectedPcmProducts.PCMProductLanguageAddOns != null)
            {
                if (SelectedLanguages != null && SelectedLanguages.Any())
                    if (selectedPcmProducts.PCMProductLanguageAddOns.Where(x => SelectedLanguages.Contains(x.PCMProductLanguageAddOn)).Where(x => x.IsSelectedInExportUpdates == true).Any())
                    {
                        return true;
                    }
            }
            return false;
        }
        /// <summary>
        /// Static because it reads only its argument. A hotfix qualifies only when it is not yet
        /// downloaded and is selected. Example: a downloaded, selected hotfix with no selected
        /// language hotfixes does not trigger preselection.
        /// </summary>
        private static bool ShouldSetCheckBoxForPreselectForPCMHotfix(PCMProducts selectedPcmProducts)
        {
            if (selectedPcmProducts.PCMProductHotFixes != null)
            {
                ProductHotFix[] pcmProductHotFixes = selectedPcmProducts.PCMProductHotFixes;

                for (int iPCMProductHotFix = 0; iPCMProductHotFix < pcmProductHotFixes.Length; iPCMProductHotFix++)
                {
                    ProductHotFix pcmProductHotFix = pcmProductHotFixes[iPCMProductHotFix];

                    //Pre-select HotFix if exists and Hotfix is not Downloaded.
                    if (pcmProductHotFix.IsDownloaded == false)
                    {
                        if (pcmProductHotFix.IsSelectedInExportUpdates)
                        {
                            return true;
                        }
                    }

                    // Language hotfixes are checked for every hotfix, downloaded or not, and one
                    // selected entry is enough.
                    if (pcmProductHotFix.LangAddonHotFixes != null)
                        if (pcmProductHotFix.LangAddonHotFixes.Where(x => x.IsSelectedInExportUpdates == true).Any())
                            return true;
                }
            }
            return false;
        }

        /// <summary>
        /// For each SAB product in turn, checks hotfixes, then selected add-ons, then language
        /// add-ons, and returns true at the first hit. A null configuration or product array yields
        /// false.
        /// </summary>
        private bool ShouldSetCheckBoxIfRequiredForPreselectForSABProducts()
        {
            if (_sabProductConfiguration != null)
            {
                if (_sabProductConfiguration.Products != null)
                {
                    SABProducts[] sABProducts = _sabProductConfiguration.Products;
                    for (int iSABProductIndex = 0; iSABProductIndex < sABProducts.Length; iSABProductIndex++)
                    {
                        SABProducts selectedSabProducts = sABProducts[iSABProductIndex];
                        if (ShouldSetCheckBoxForPreselectForSABProductHotfix(selectedSabProducts))
                            return true;
                        // As with PCM add-ons, the export flag alone decides here, without any
                        // language filter.
                        if (selectedSabProducts.SABProductAddOns != null)
                            if (selectedSabProducts.SABProductAddOns.Where(x => x.IsSelectedInExportUpdates == true).Any())
                                return true;
                        if (ShouldSetCheckBoxForPreselectForSABProductLanguageAddOn(selectedSabProducts))
                            return true;
                    }
                }
            }
            return false;
        }

        #endregion
    }
}
