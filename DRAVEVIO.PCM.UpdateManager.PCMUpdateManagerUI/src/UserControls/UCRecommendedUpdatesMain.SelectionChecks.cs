/*
 * These checks decide whether the user has picked anything to update, across IED products
 * (variants, hardware, languages, documentation, preconfigurations, ACT templates), PCM products,
 * SAB products, updater products and general products. Each check walks its configuration in order
 * and returns true at the first selected item, or false once nothing matches. Null collections are
 * mostly skipped rather than treated as selections. The checks read the control's configuration
 * fields and its selection state (SelectedLanguages, SelectedDocumentationLanguages,
 * SelectedPreConfigurations, IsACTTemplateSelected), so those must be filled before the checks
 * give meaningful answers.
 */
namespace DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerUI.UserControls
{
    using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL;
    using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL.Configurations;
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Linq;
    using System.Windows.Interop;
    using System.Data;
    using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerUI.UserControls;
    using System.Windows.Controls.Primitives;


    public partial class UCRecommendedUpdatesMain : BaseUserControl, IDisposable
    {
        #region Check configuration Is Not Null

        /// <summary>
        /// Walks variants, then hardware versions, then variant versions, and returns true as soon
        /// as a variant version passes IsHardwareVariantCountChecked or a hardware entry reports
        /// selected content. A null Variants, HardwareVersion or VariantVersions list is skipped,
        /// so a product with no variants yields false.
        /// </summary>
        private bool IsIEDProductsConfigurationNotNull(IEDProducts iedProduct)
        {
            if (iedProduct.Variants != null)
            {
                foreach (IEDVariants iEDVariants in iedProduct.Variants)
                {
                    if (iEDVariants.HardwareVersion != null)
                    {
                        foreach (IEDHardware iEDHardware in iEDVariants.HardwareVersion)
                        {
                            if (iEDHardware.VariantVersions != null)
                            {
                                foreach (IEDVariantsVersion iEDVariantsVersion in iEDHardware.VariantVersions)
                                {
                                    // The first test inside IsHardwareVariantCountChecked scans
                                    // every VariantVersions entry of the hardware, not just the
                                    // one passed in, so when it passes, the first iteration
                                    // already returns true.
                                    if (IsHardwareVariantCountChecked(iEDHardware, iEDVariantsVersion))
                                    {
                                        return true;
                                    }
                                }
                            }
                            // Runs for every hardware entry, including one whose VariantVersions
                            // is null, so selected documentation, preconfigurations or ACT
                            // templates of the hardware alone report a selection.
                            if (IsHardwareContentSelected(iEDHardware))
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
        /// Two routes give true: the hardware has some variant version with multi-valued Tag and
        /// Values, or the given version carries a language entry whose Language is set while
        /// SelectedLanguages exists.
        /// </summary>
        private bool IsHardwareVariantCountChecked(IEDHardware iEDHardware, IEDVariantsVersion iEDVariantsVersion)
        {
            // Keeps entries whose Tag and Values each have more than one element; for example, Tag
            // with 2 elements and Values with 3 qualifies, while Tag with 1 element does not,
            // whatever Values holds.
            var AttributeCount = from iEDVariantsAttributes in iEDHardware.VariantVersions where (iEDVariantsAttributes.Tag.Count() > 1 && iEDVariantsAttributes.Values.Count() > 1) select iEDVariantsAttributes;
            if (AttributeCount.Count() > 0)
            {
                return true;
            }
            if (iEDVariantsVersion.Languages != null)
            {
                // Only the presence of SelectedLanguages gates this step; its contents are not
                // consulted, and any version language with a non-null Language counts.
                if (SelectedLanguages != null)
                {
                    var languages = from language in iEDVariantsVersion.Languages where language.Language != null select language;
                    if (languages.Count() > 0)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// When _pcmProductConfiguration is null, no PCM item can count. Each product is tested for hotfixes, then
        /// language add-ons, then add-ons, and the first match ends the scan.
        /// </summary>
        private bool IsAnyPCMUpdateSelected()
        {
            if (_pcmProductConfiguration != null)
            {
                foreach (PCMProducts pcmProduct in _pcmProductConfiguration.Products)
                {
                    // A null hotfix list is skipped here because IsPCMHotfixesSelected enumerates
                    // the list without checking it.
                    if(pcmProduct.PCMProductHotFixes != null)
                    {
                        if (IsPCMHotfixesSelected(pcmProduct))
                        {
                            return true;
                        }
                    }
                    if(pcmProduct.PCMProductLanguageAddOns != null)
                    {
                        if (IsAnyPCMLanguageAddOnSelected(pcmProduct))
                        {
                            return true;
                        }
                    }
                    if(pcmProduct.PCMProductAddOns!= null)
                    {
                        if (IsAnyPCMAddOnSelected(pcmProduct))
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// A hotfix counts only when it is not yet downloaded, is recommended and is selected. Its
        /// language add-on hotfixes count on IsSelected alone, even when the parent hotfix itself
        /// does not qualify.
        /// </summary>
        private static bool IsPCMHotfixesSelected(PCMProducts pcmProduct)
        {
            foreach (ProductHotFix productHotFix in pcmProduct.PCMProductHotFixes)
            {
                // Example: IsDownloaded false, IsRecommended true and IsSelected true returns
                // true; if IsDownloaded were true, the loop falls through to the language add-on
                // hotfixes of the same entry.
                if ((!productHotFix.IsDownloaded && productHotFix.IsRecommended) && productHotFix.IsSelected)
                {
                    return true;
                }
                if (productHotFix.LangAddonHotFixes != null)
                {
                    var count = from pcmhotfixes in productHotFix.LangAddonHotFixes where pcmhotfixes.IsSelected select pcmhotfixes;
                    if (count.Count() > 0)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// True when at least one language add-on of the product has IsSelected set; download and
        /// recommendation state are not looked at.
        /// </summary>
        private static bool IsAnyPCMLanguageAddOnSelected(PCMProducts pcmProduct)
        {
            var count = from pcmAddonsProduct in pcmProduct.PCMProductLanguageAddOns where pcmAddonsProduct.IsSelected select pcmAddonsProduct;
            if (count.Count() > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// True when at least one add-on of the product has IsSelected set.
        /// </summary>
        private static bool IsAnyPCMAddOnSelected(PCMProducts pcmProduct)
        {
            var count = from pcmProdAddOns in pcmProduct.PCMProductAddOns where pcmProdAddOns.IsSelected select pcmProdAddOns;
            if (count.Count() > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// SAB products are tested for hotfixes, add-ons, then language add-ons. The order differs
        /// from the PCM scan, but the result is the same because any match returns true. A null
        /// Products list yields false.
        /// </summary>
        private bool IsAnySABUpdateSelected()
        {
            if (_sabProductConfiguration.Products != null)
            {
                foreach (SABProducts sabProduct in _sabProductConfiguration.Products)
                {
                    if (sabProduct.SABProductHotFixes != null)
                    {
                        if (GetSABHotfixesSelected(sabProduct))
                        {
                            return true;
                        }
                    }
                    if(sabProduct.SABProductAddOns != null)
                    {
                        if (IsAnySABAddOnSelected(sabProduct))
                        {
                            return true;
                        }
                    }
                    if(sabProduct.SABProductLanguageAddOns != null)
                    {
                        if (IsAnySABLanguageAddOnSelected(sabProduct))
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Same rule as the PCM hotfix check: a not-downloaded, recommended, selected hotfix
        /// counts, as does any selected language add-on hotfix under it.
        /// </summary>
        private static bool GetSABHotfixesSelected(SABProducts sabProduct)
        {
            foreach (SABProductHotFix sabProductHotFix in sabProduct.SABProductHotFixes)
            {
                if ((!sabProductHotFix.IsDownloaded && sabProductHotFix.IsRecommended) && sabProductHotFix.IsSelected)
                {
                    return true;
                }
                if (sabProductHotFix.LangAddonHotFixes != null)
                {
                    var count = from sabLangAddonProduct in sabProductHotFix.LangAddonHotFixes where sabLangAddonProduct.IsSelected select sabLangAddonProduct;
                    if (count.Count() > 0)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// True when any SAB add-on of the product is selected.
        /// </summary>
        private static bool IsAnySABAddOnSelected(SABProducts sabProduct)
        {
            var count = from sabAddonProduct in sabProduct.SABProductAddOns where sabAddonProduct.IsSelected select sabAddonProduct;
            if (count.Count() > 0)
            {
               return true;
            }
            return false;
        }

        /// <summary>
        /// True when any SAB language add-on of the product is selected.
        /// </summary>
        private static bool IsAnySABLanguageAddOnSelected(SABProducts sabProduct)
        {
            var count = from sabLangAddonProduct in sabProduct.SABProductLanguageAddOns where sabLangAddonProduct.IsSelected select sabLangAddonProduct;
            if (count.Count() > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// A missing updater configuration or a null Products_V2 list both yield false.
        /// </summary>
        private bool IsAnyUpdateManagerUpdateSelected()
        {
            if (_updateManagerUpdatesConfiguration != null)
            {
                if (_updateManagerUpdatesConfiguration.Products_V2 != null)
                {
                    // Updater products are judged by IsSelectedInSoftwareUpdates rather than IsSelected.
                    var count = from umAddonProduct in _updateManagerUpdatesConfiguration.Products_V2 where umAddonProduct.IsSelectedInSoftwareUpdates select umAddonProduct;
                    if (count.Count() > 0)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// True when any general product has IsSelected set; a null configuration yields false.
        /// </summary>
        private bool IsAnyGeneralUpdateSelected()
        {
            if (_generalProductUpdatesConfiguration != null)
            {
                var count = from otherProducts in _generalProductUpdatesConfiguration.Products where otherProducts.IsSelected select otherProducts;
                if (count.Count() > 0)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Product-level items are checked in the order languages, documentation,
        /// preconfigurations, ACT templates. The first one that reports a selection ends the check.
        /// </summary>
        private bool IsIEDProductItemsSelected(IEDProducts iedProduct)
        {
            if (IsIEDLanguagesSelected(iedProduct))
            {
                return true;
            }
            if (IsIEDDocumentationSelected(iedProduct))
            {
                return true;
            }
            if (IsIEDPreConfigurationSelected(iedProduct))
            {
                return true;
            }
            if (IsIEDACTTemplateSelected(iedProduct))
            {
                return true;
            }
            return false;
        }

        private bool IsIEDLanguagesSelected(IEDProducts iedProduct)
        {
            if (iedProduct.Languages != null)
            {
                // An empty SelectedLanguages gives false before any language is tested, even if
                // the product lists languages.
                if (SelectedLanguages != null && SelectedLanguages.Count() > 0)
                {
                    // Each language is judged by IsLocaleStatusSelectedCheckPassed, and one
                    // passing entry is enough.
                    var count = iedProduct.Languages.Where(IsLocaleStatusSelectedCheckPassed);
                    if (count.Count() > 0)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        private bool IsIEDDocumentationSelected(IEDProducts iedProduct)
        {
            if (iedProduct.DocumentationItems != null)
            {
                // Documentation items are only tested when at least one documentation language is
                // selected.
                if (SelectedDocumentationLanguages != null && SelectedDocumentationLanguages.Count() > 0)
                {
                    var count = iedProduct.DocumentationItems.Where(IsMLStatusNotInstalledCheckPassed);
                    if (count.Count() > 0)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Unlike the product overload, this hardware overload is not gated on
        /// SelectedDocumentationLanguages, and it expects DocumentationItems to be non-null. Any
        /// item passing IsMLStatusNotInstalledCheckPassed counts.
        /// </summary>
        private bool IsIEDDocumentationSelected(IEDHardware iEDHardware)
        {
            var count = iEDHardware.DocumentationItems.Where(IsMLStatusNotInstalledCheckPassed);
            if (count.Count() > 0)
            {
                return true;
            }
            return false;
        }

        private bool IsIEDPreConfigurationSelected(IEDProducts iedProduct)
        {
            if (iedProduct.PreConfigurationItems != null)
            {
                // Preconfiguration items are only tested when at least one preconfiguration is
                // selected.
                if (SelectedPreConfigurations != null && SelectedPreConfigurations.Count() > 0)
                {
                    var count = iedProduct.PreConfigurationItems.Where(IsPreConfigurationStatusNotInstalledCheckPassed);
                    if (count.Count() > 0)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// The hardware overload skips the SelectedPreConfigurations gate and enumerates
        /// PreConfigurationItems directly, so the list must not be null.
        /// </summary>
        private bool IsIEDPreConfigurationSelected(IEDHardware iEDHardware)
        {
            var count = iEDHardware.PreConfigurationItems.Where(IsPreConfigurationStatusNotInstalledCheckPassed);
            if (count.Count() > 0)
            {
                return true;
            }
            return false;
        }

        private bool IsIEDACTTemplateSelected(IEDProducts iedProduct)
        {
            if (iedProduct.ACTTemplateItems != null)
            {
                // The IsACTTemplateSelected flag must be set before any template item is tested.
                // Each item is then judged by IsACTTemplateItemSelected, and one match returns
                // true.
                if (IsACTTemplateSelected)
                {
                    var count = iedProduct.ACTTemplateItems.Where(IsACTTemplateItemSelected);
                    if (count.Count() > 0)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        #endregion Check configuration Is Not Null
    }
}
