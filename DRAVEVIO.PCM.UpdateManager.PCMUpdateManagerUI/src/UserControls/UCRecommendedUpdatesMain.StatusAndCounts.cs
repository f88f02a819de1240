/*
 * Decides, for the recommended-updates view, whether hardware and product content counts as
 * selected, gives each download-and-install row a status from the offline-installation flag and
 * the file's download state, checks on disk whether an IED module file is present, and sums the
 * selected items for the selection counts. The selection checks read lists and flags shared across
 * the control: the selected documentation languages, pre-configurations and languages, and the ACT
 * template flag. The two IsContentSelected overloads call Count() on these lists directly, so the
 * lists must be non-null first. The counts walk the product configuration and the
 * connectivity-package dependency matrix, and a null configuration or product list gives zero.
 */
using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL;
using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL.Configurations;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.IO;
using Dyn_UpdateManagerUI = DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerUI.Dyn_UpdateManagerUI;
using System.Windows.Forms.Integration;
using System.Windows.Forms;

namespace DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerUI.UserControls
{
    /// <summary>
    /// UCRecommendedUpdatesMain.xaml Code Behind
    /// </summary>
    public partial class UCRecommendedUpdatesMain : BaseUserControl
    {
        #region Private Methods
        private bool CheckActTemplatesAvailable(IEDHardware iedHWItem)
        {
            // True when at least one ACT template on the hardware is supported, that is built for
            // its hardware version. A null ACTTemplateItems would throw here, so callers check it
            // first.
            if (iedHWItem.ACTTemplateItems.Where(p => p.HardwareVersion == iedHWItem.HardwareVersion).Count() > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Checks if any hardware associated content is selected
        /// </summary>
        /// <param name="iedHWItem"></param>
        /// <returns></returns>
        private bool IsHardwareContentSelected(IEDHardware iedHWItem)
        {
            // Each check guards its own item list and selection list against null before calling
            // its helper. Hardware without documentation, pre-configuration or ACT template items
            // therefore falls through to the next check instead of throwing, and returns false
            // when no check matches.
            if (iedHWItem.DocumentationItems != null && SelectedDocumentationLanguages != null && IsIEDDocumentationSelected(iedHWItem) == true)
            {
                return true;
            }

            if (iedHWItem.PreConfigurationItems != null && SelectedPreConfigurations != null && IsIEDPreConfigurationSelected(iedHWItem) == true)
            {
                return true;
            }

            // ACT templates need both the control-wide ACT template flag and at least one template
            // matching the hardware version. The null test on ACTTemplateItems is what keeps
            // CheckActTemplatesAvailable from reading a null list.
            if (iedHWItem.ACTTemplateItems != null && IsACTTemplateSelected == true && CheckActTemplatesAvailable(iedHWItem) == true)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Checks if any content is selected
        /// </summary>
        /// <param name="isProductModuleSelected"></param>
        /// <param name="isHardwareDocumentationSelected"></param>
        /// <param name="isHardwarePreCongigurationSelected"></param>
        /// <param name="isProductDocumentationSelected"></param>
        /// <param name="isHardwareACTTemplateSelected"></param>
        /// <param name="isProductPreCongigurationSelected"></param>
        /// <param name="isProductACTTemplateSelected"></param>
        /// <returns></returns>
        private bool IsContentSelected(bool isProductModuleSelected,
                                        bool isHardwareDocumentationSelected,
                                        bool isHardwarePreCongigurationSelected,
                                        bool isProductDocumentationSelected,
                                        bool isHardwareACTTemplateSelected,
                                        bool isProductPreCongigurationSelected,
                                        bool isProductACTTemplateSelected)
        {
            // A product module selection is enough on its own. Every other flag counts only when
            // its selection list is non-empty. For example, with no selected documentation
            // languages, the hardware documentation flag is ignored.
            if (isProductModuleSelected
                            || IsContentDocumentationSelected(isHardwareDocumentationSelected)
                            || IsContentPreConfigurationSelected(isHardwarePreCongigurationSelected)
                            || IsContentProductDocumentationSelected(isProductDocumentationSelected)
                            || (IsACTTemplateSelected && isHardwareACTTemplateSelected)
                            || (SelectedPreConfigurations.Count() > 0 && isProductPreCongigurationSelected))
            {
                return true;
            }

            return IsACTTemplateSelected && isProductACTTemplateSelected;
        }

        /// <summary>
        /// Each of these three helpers pairs a flag with a non-empty check of one shared selection
        /// list. Documentation languages gate both hardware and product documentation, so an empty
        /// language list clears both at once.
        /// </summary>
        private bool IsContentDocumentationSelected(bool isHardwareDocumentationSelected)
        {
            return (SelectedDocumentationLanguages.Count() > 0 && isHardwareDocumentationSelected);
        }

        private bool IsContentPreConfigurationSelected(bool isHardwarePreCongigurationSelected)
        {
            return SelectedPreConfigurations.Count() > 0 && isHardwarePreCongigurationSelected;
        }

        private bool IsContentProductDocumentationSelected(bool isProductDocumentationSelected)
        {
            return SelectedDocumentationLanguages.Count() > 0 && isProductDocumentationSelected;
        }

        /// <summary>
        /// Overload for products that also carry language add-ons. The language add-on flag counts
        /// only when at least one language is selected, and the ACT template flag counts only when
        /// the control-wide ACT template option is on.
        /// </summary>
        private bool IsContentSelected(bool isProductModuleSelected,
                                        bool isLanguageAddOnSelected,
                                        bool isDocumentationSelected,
                                        bool isPreConfigurationSelected,
                                        bool isACTTemplateSelected)
        {
            if (isProductModuleSelected
                            || (SelectedLanguages.Count() > 0 && isLanguageAddOnSelected)
                            || (SelectedDocumentationLanguages.Count() > 0 && isDocumentationSelected)
                            || (SelectedPreConfigurations.Count() > 0 && isPreConfigurationSelected))
            {
                return true;
            }

            // Reached only when none of the earlier conditions hold. For example, with
            // isProductModuleSelected false and all three lists empty, the result is still true if
            // IsACTTemplateSelected and isACTTemplateSelected are both true.
            return IsACTTemplateSelected && isACTTemplateSelected;
        }

        /// <summary>
        /// Online and downloaded gives Downloaded. Offline and downloaded gives
        /// ConnpackNotInstalled when isCSA40 is true, or FileAvailable otherwise. Offline and not
        /// downloaded gives FileNotAvailable. Online and not downloaded matches no branch, so
        /// Status keeps whatever value it already had.
        /// </summary>
        private void SetCheckBoxStatusForMaterial(DownloadAndInstallViewModel item, bool isFileDownloaded, bool isCSA40 = false)
        {
            if (UpdateMangerMainForm.UpdateManagerConfiguration.IsOfflineInstalltionMode == false
                   && isFileDownloaded)
            {
                item.Status = Dyn_UpdateManagerUI.Downloaded;
            }
            else if (UpdateMangerMainForm.UpdateManagerConfiguration.IsOfflineInstalltionMode == true
                    && isFileDownloaded == true && isCSA40)
            {
                // This branch must stay before the plain offline-downloaded branch, because an
                // offline downloaded file matches both and only the first match in the chain is
                // applied.
                item.Status = Dyn_UpdateManagerUI.ConnpackNotInstalled;
            }
            else if (UpdateMangerMainForm.UpdateManagerConfiguration.IsOfflineInstalltionMode == true
                   && isFileDownloaded)
            {
                item.Status = Dyn_UpdateManagerUI.FileAvailable;
            }
            else if (UpdateMangerMainForm.UpdateManagerConfiguration.IsOfflineInstalltionMode
                       && isFileDownloaded == false)
            {
                item.Status = Dyn_UpdateManagerUI.FileNotAvailable;
            }
        }

        /// <summary>
        /// True when at least one supported connectivity package is downloaded but not installed.
        /// Unsupported packages are skipped, and a null package array gives false.
        /// </summary>
        private bool IsAnyConnPackDownloadedNotInstalled(IEDProducts iedProductItem)
        {
            var isConnPackDownloaded = false;
            if (iedProductItem.IEDConnPack != null)
            {
                var IEDConnPacks = iedProductItem.IEDConnPack;
                for (int i = 0; i < IEDConnPacks.Length; i++)
                {
                    var item = IEDConnPacks[i];
                    if (item.IsSupported == false)
                    {
                        continue;
                    }
                    // Once a package sets the flag, later packages no longer change it. The loop
                    // still runs to the end rather than stopping at the first match.
                    if (isConnPackDownloaded == false)
                    {
                        isConnPackDownloaded = item.IsDownloaded && item.IsInstalled == false;
                    }
                }
            }
            return isConnPackDownloaded;
        }

        /// <summary>
        /// Two kinds of product are checked: connectivity-package products that have packages, and
        /// CompactSA type-data products whose hardware has at least one variant version. Every
        /// other combination, including a null iedHWItem for a type-data product, returns false.
        /// Otherwise the result is whatever the ref flag holds after the matching Set call.
        /// </summary>
        private bool IsSelectedProductContentDownloaded(IEDProducts iedProductItem, IEDHardware iedHWItem = null)
        {
            bool isProductHardwareDownloaded = false;
            if (iedProductItem.IEDConnPack != null
                && iedProductItem.TypeDataIntegrationType == IEDTypeDataIntegrationType.ConnectivityPackage)
            {
                SetCSAProductDownloadStatus(iedProductItem, ref isProductHardwareDownloaded);
            }
            else if (iedProductItem.TypeDataIntegrationType == IEDTypeDataIntegrationType.CompactSATypeDataPackage)
            {
                if (iedHWItem != null && iedHWItem.VariantVersions != null && iedHWItem.VariantVersions.Count() > 0)
                {
                    SetTDSVariantDownloadStatus(iedHWItem, ref isProductHardwareDownloaded);
                }
            }
            return isProductHardwareDownloaded;
        }

        /// <summary>
        /// The module is looked for in a subfolder of downloadFolder named after the installable
        /// file without its extension. For example, file pkg.exe and folder D give D\pkg\pkg.exe.
        /// Both IsDownloaded and DownloadPath are written to the variant, while iedVariant and
        /// iedHW are not read.
        /// </summary>
        private void CheckForFileDownloadstatus(IEDVariants iedVariant, IEDHardware iedHW, IEDVariantsVersion variant, string downloadFolder)
        {
            var IEDModuleNameWithoutExtension = Path.GetFileNameWithoutExtension(variant.IEDModule.InstallableFileName);
            var path = Path.Combine(downloadFolder, IEDModuleNameWithoutExtension);
            variant.IsDownloaded = IsIEDModuleDownloaded(path, variant.IEDModule.InstallableFileName);
            variant.DownloadPath = Path.Combine(path, variant.IEDModule.InstallableFileName);
        }

        private bool IsIEDModuleDownloaded(string variantDownloadedPath, string InstallableFileName)
        {
            // Only the file's existence is tested; its size and content are not checked.
            if (File.Exists(Path.Combine(variantDownloadedPath, InstallableFileName)))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// isDownloaded is shared across calls through ref and only moves from false to true. Over
        /// several languages it ends true if any one of them is downloaded and not installed.
        /// </summary>
        private DownloadAndInstallViewModel SetDownloadAndInstallViewModelLanguageProperties(string hardwareProductFileName, IEDVersionLanguages language, bool isCSA40, ref bool isDownloaded)
        {
            if (isDownloaded == false)
            {
                isDownloaded = language.IsDownloaded && language.IsInstalled == false;
            }
            var downloadAndInstallViewModel = new DownloadAndInstallViewModel
            {
                Text = Helper.GetDisplayTextForLanguageAddOn(hardwareProductFileName, language),
                Tag = language,
                SizeInMB = language.LanguageAddOn.Size
            };
            // isCSA40 is inverted when passed on. An offline, downloaded language therefore gets
            // ConnpackNotInstalled only when this method receives isCSA40 as false, and
            // FileAvailable when it is true.
            SetCheckBoxStatusForMaterial(downloadAndInstallViewModel, language.IsDownloaded, isCSA40 == false);
            return downloadAndInstallViewModel;
        }

        private void SetDownloadAndInstallViewModelLanguageForecastIsSelected(IEDVersionLanguages language, DownloadAndInstallViewModel downloadAndInstallViewModel, bool isCSA40)
        {
            // Online with IsBitsAccessible true, the checkbox shows only for languages not yet
            // installed. It starts checked when the language was selected in recommended updates
            // and is not installed.
            downloadAndInstallViewModel.CheckBoxVisibility = language.IsInstalled == true ? System.Windows.Visibility.Collapsed : System.Windows.Visibility.Visible;
            downloadAndInstallViewModel.IsChecked = language.IsSelectedInRecommendedUpdates && language.IsInstalled == false;
            if (UpdateMangerMainForm.UpdateManagerConfiguration.IsOfflineInstalltionMode == true
                || UpdateMangerMainForm.IsBitsAccessible == false)
            {
                // Offline or with IsBitsAccessible false, this overrides the visibility set above:
                // the checkbox shows only for a downloaded, not installed language when isCSA40 is
                // true. DisabledStyle is true for a language that is neither downloaded nor
                // installed, and otherwise true exactly when isCSA40 is false.
                downloadAndInstallViewModel.CheckBoxVisibility = ((language.IsDownloaded && language.IsInstalled == false) && isCSA40) == true ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
                downloadAndInstallViewModel.DisabledStyle = ((language.IsDownloaded == false) && language.IsInstalled == false) ? true : isCSA40 == false;
            }
        }

        private bool IsTDSVariantAlreadyStagedOrInstalled(IEDHardware iedHW)
        {
            // Returns true as soon as any variant version is installed or recommended. Null
            // hardware, or a null variant list, gives false.
            bool IsAlreadyInstalled = false;
            if (iedHW != null)
            {
                if (iedHW.VariantVersions != null)
                {
                    var variants = iedHW.VariantVersions;
                    for (var i = 0; i < variants.Length; i++)
                    {
                        var item = variants[i];
                        if (item.IsInstalled == false && item.IsRecommended == false)
                        {
                            continue;
                        }
                        else
                        {
                            IsAlreadyInstalled = true;
                            break;
                        }
                    }
                }
            }

            return IsAlreadyInstalled;
        }


        /// <summary>
        /// This method returns the parent content of include items.
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        private string GetParentContent(DownloadAndInstallViewModel item)
        {
            // The item's own Tag is never tested; the walk starts at its parent and climbs until
            // it reaches a row whose Tag is an IEDVariants, then returns that row's Text. For
            // example, an include two levels below a variant row returns the variant row's text.
            // With no parent, or no variant row among the ancestors, the result is an empty
            // string.
            var parent = item.Parent as DownloadAndInstallViewModel;
            if (parent != null)
            {
                while (parent != null && !(parent.Tag is IEDVariants))
                {
                    parent = parent.Parent as DownloadAndInstallViewModel;
                }
                if (parent != null && parent.Tag is IEDVariants)
                    return parent.Text;
            }
            return string.Empty;
        }
        #endregion

        #region SAB Selection Status Count

        /// <summary>
        /// Initializes Total Visible Selected Items
        /// </summary>
        /// <returns></returns>
        private int InitializeTotalVisibleSelectedItems()
        {
            // ModuleSelectedcount and DeviceSelectedcount walk their whole configuration again on
            // every read, so each call to this sum repeats those passes.
            return this.ModuleSelectedcount
                + this.DeviceSelectedcount
                + this.MaterialSelectedcount
                + this.ConveniencePackageSelectedcount
                + this.AddOnSelectedcount;

        }


        /// <summary>
        /// To get the count of Modules that is selected
        /// </summary>
        /// <returns>The count of Modules selected</returns>
        int ModuleSelectedcount
        {
            get
            {
                var selectedItems = 0;
                if (_pcmProductConfiguration != null && _pcmProductConfiguration.Products != null)
                {
                    foreach (var product in _pcmProductConfiguration.Products)
                    {
                        // For each product, this adds its selected hot fixes together with their
                        // language hot fixes, its selected add-ons and its selected language
                        // add-ons.
                        selectedItems += GetIncludeSelectedCount(product)
                            + GetAddOnsSelectedCount(product)
                            + GetLanguageAddOnSelectedCount(product);
                    }
                }

                return selectedItems;
            }
        }

        private int GetIncludeSelectedCount(PCMProducts product)
        {
            int selectedItems = 0;
            if (product.PCMProductHotFixes != null)
            {
                foreach (var hotFixItem in product.PCMProductHotFixes)
                {
                    // A hot fix counts only when it is recommended, selected and not yet
                    // installed. Its language hot fixes are still checked even when the hot fix
                    // itself does not count.
                    if (hotFixItem.IsInstalled == false && hotFixItem.IsRecommended == true && hotFixItem.IsSelected == true)
                    {
                        selectedItems++;
                    }

                    if (hotFixItem.LangAddonHotFixes != null)
                    {
                        foreach (var hotFixlangItem in hotFixItem.LangAddonHotFixes)
                        {
                            // A language hot fix needs only to be selected and recommended;
                            // IsInstalled is not tested for it.
                            if (hotFixlangItem.IsSelected == true && hotFixlangItem.IsRecommended == true)
                            {
                                selectedItems++;
                            }
                        }
                    }
                }
            }
            return selectedItems;
        }

        private int GetLanguageAddOnSelectedCount(PCMProducts product)
        {
            int selectedItems = 0;
            if (product.PCMProductLanguageAddOns != null)
            {
                foreach (var langItem in product.PCMProductLanguageAddOns)
                {
                    // A language add-on counts only if its language is in SelectedLanguages and it
                    // is also recommended, selected and not installed. Clearing a language
                    // therefore drops its add-ons from the count even while they stay selected.
                    if (SelectedLanguages.Contains(langItem.PCMProductLanguageAddOn) == true
                        && langItem.IsRecommended == true
                        && langItem.IsInstalled == false
                        && langItem.IsSelected == true)
                    {
                        selectedItems++;
                    }
                }
            }

            return selectedItems;
        }

        private int GetAddOnsSelectedCount(PCMProducts product)
        {
            int selectedItems = 0;
            if (product.PCMProductAddOns != null)
            {
                foreach (var addOnItem in product.PCMProductAddOns)
                {
                    // Same rule as for hot fixes: recommended, selected and not installed. A null
                    // add-on list gives 0.
                    if (addOnItem.IsInstalled == false
                        && addOnItem.IsRecommended == true
                        && addOnItem.IsSelected == true)
                    {
                        selectedItems++;
                    }
                }
            }

            return selectedItems;
        }


        /// <summary>
        /// To get the count of Devices that is selected
        /// </summary>
        /// <returns>The count of Devices selected</returns>
        int DeviceSelectedcount
        {
            get
            {
                var selectedItems = 0;
                if (_pcmConnPackDependencyMatrixConfiguration != null && _pcmConnPackDependencyMatrixConfiguration.Products != null)
                {
                    foreach (var product in _pcmConnPackDependencyMatrixConfiguration.Products)
                    {
                        // Device count is the sum, over the IED products, of selected includes,
                        // pre-configurations and ACT templates. A null display object or product
                        // list gives 0.
                        selectedItems += GetIncludesSelectedCount(product)
                            + GetpreConfigurationSelectedCount(product)
                            + GetACTTemplateSelectedCount(product);
                    }
                }

                return selectedItems;
            }
        }
        #endregion
    }
}
