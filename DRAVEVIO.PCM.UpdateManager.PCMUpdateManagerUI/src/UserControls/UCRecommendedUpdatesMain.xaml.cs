namespace DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerUI.UserControls
{
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;

    using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL;
    using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL.Configurations;

    /// <summary>
    /// Interaction logic for UCRecommendedUpdatesMain.xaml
    /// </summary>
    public partial class UCRecommendedUpdatesMain
    {
        /// <summary>
        /// Validates and Fills the installed version list
        /// </summary>
        /// <param name="pProduct">Product</param>
        /// <param name="pHardware">Hardware</param>
        /// <param name="pVariant">Variantdata</param>
        /// <param name="pDownloadAndInstallViewModel">Download and Install grid viewmodel</param>
        /// <param name="pIsUpdateRequired">Flag to indicate whether an update is required</param>
        private void FillACTTemplatesDetails(IEDProducts pProduct, IEDHardware pHardware, IEDVariants pVariant, DownloadAndInstallViewModel pDownloadAndInstallViewModel, ref bool pIsUpdateRequired)
        {
            string iedDirectory;
            string variantDirectory;
            string downloadPath;
            var hardwareList = new List<string>();

            iedDirectory = pProduct.IEDType;
            // Every ".0" in the variant type is removed, not only a trailing one: "3.0" becomes
            // "3" and "10.05" becomes "105". The folder name must match the one used when packages
            // were stored, so change this only together with that layout.
            variantDirectory = pVariant.VariantType.Replace(@".0", string.Empty);
            downloadPath = Path.Combine(iedDirectory, variantDirectory);
            if (IsACTTemplateSelected)
            {
                #region All ACTTemplate
                if (pHardware.ACTTemplateItems != null)
                {
                    IEDACTTemplate[] actTemplateItems = pHardware.ACTTemplateItems;
                    foreach (var data in actTemplateItems)
                    {
                        if (data.ACTTemplate.Retired != true)
                        {
                            // Hardware templates are stored under download location, IED type,
                            // variant, hardware version and language, in that order.
                            string directoryPath = Path.Combine(IedConnPackDownloadLocation, downloadPath, data.HardwareVersion, data.Language);
                            DownloadAndInstallViewModel childDownloadAndInstallViewModel = GetACTDetails(pProduct, pHardware, pVariant, data, directoryPath, false);
                            ACTTemplateItemsToViewModelActTemplate(data, childDownloadAndInstallViewModel, pDownloadAndInstallViewModel, ref pIsUpdateRequired, true);
                        }
                    }
                }

                // If ACT is selected other actemplates inside IEDAct to be displayed as child
                #region Others

                if (pProduct.ACTTemplateItems != null)
                {
                    IEDACTTemplate[] actTemplateItems = pProduct.ACTTemplateItems;
                    foreach (var data in actTemplateItems)
                    {
                        // Recommended product templates are skipped here. Retired templates are
                        // skipped in both loops.
                        if (data.IsRecommended == false &&
                            data.ACTTemplate.Retired != true)
                        {
                            // Product-level templates leave out the variant folder, so their path
                            // is download location, IED type, hardware version and language.
                            string directoryPath = Path.Combine(IedConnPackDownloadLocation, iedDirectory, data.HardwareVersion, data.Language);

                            DownloadAndInstallViewModel childDownloadAndInstallViewModel = GetACTDetails(pProduct, pHardware, pVariant, data, directoryPath, true);

                            ACTTemplateItemsToViewModelActTemplate(data, childDownloadAndInstallViewModel, pDownloadAndInstallViewModel, ref pIsUpdateRequired, false);
                        }
                    }
                }

                #endregion Others
                #endregion All ACTTemplate
            }
        }

        /// <summary>
        /// Updates the update required flag for the act template and adds its view model to the parent.
        /// </summary>
        /// <param name="actTemplate">The act template.</param>
        /// <param name="childDownloadAndInstallViewModel">The view model of the act template.</param>
        /// <param name="parentDownloadAndInstallViewModel">The parent view model.</param>
        /// <param name="isUpdateRequired">if set to <c>true</c> [is update required].</param>
        /// <param name="isHardwareTemplate">flag to indicate the act template belongs to the hardware</param>
        private void ACTTemplateItemsToViewModelActTemplate(IEDACTTemplate actTemplate, DownloadAndInstallViewModel childDownloadAndInstallViewModel, DownloadAndInstallViewModel parentDownloadAndInstallViewModel, ref bool isUpdateRequired, bool isHardwareTemplate)
        {
            // The flag is only ever raised here, never cleared. Once an earlier item has set it to
            // true, later items cannot reset it.
            if (!isUpdateRequired)
            {
                // Optional templates that belong to the hardware never raise the flag. Every other
                // hardware template raises it when it is neither downloaded nor installed.
                if (isHardwareTemplate)
                {
                    if (actTemplate.ACTTemplate.Type != UpdateType.Optional)
                    {
                        isUpdateRequired = (actTemplate.IsDownloaded || actTemplate.IsInstalled) ? false : true;
                    }
                }
                else
                {
                    // A product-level template raises the flag whenever it is neither downloaded
                    // nor installed, whatever its type.
                    isUpdateRequired = (actTemplate.IsDownloaded || actTemplate.IsInstalled) ? false : true;
                }
            }

            // GetACTDetails returns null when the template's hardware version differs from the
            // hardware's. Such a template still counts towards the flag above but is not added as
            // a child.
            if (childDownloadAndInstallViewModel != null)
            {
                parentDownloadAndInstallViewModel.AddChild(childDownloadAndInstallViewModel);
            }
        }

        /// <summary>
        /// Gets the act details.
        /// </summary>
        /// <param name="product"></param>
        /// <param name="hardware"></param>
        /// <param name="variant"></param>
        /// <param name="actTemplate">The act template.</param>
        /// <param name="downloadPath">The download path.</param>
        /// <param name="ignoreSizeForParent">flag to supress the update the total size to parent summary</param>
        /// <returns></returns>
        private DownloadAndInstallViewModel GetACTDetails(IEDProducts product, IEDHardware hardware, IEDVariants variant, IEDACTTemplate actTemplate,
                                                          string downloadPath, bool ignoreSizeForParent = false)
        {
            DownloadAndInstallViewModel childDownloadAndInstallViewModel = null;
            // Only a template built for this hardware version gets a view model. Otherwise null is
            // returned and IsDownloaded and DownloadPath stay unchanged.
            if (actTemplate.HardwareVersion == hardware.HardwareVersion)
            {
                var nameWithoutExtension = Path.GetFileNameWithoutExtension(actTemplate.ACTTemplate.InstallableFileName);

                // Each installable gets its own folder named after the file without its extension.
                // For "Pack.zip" the file is expected at downloadPath\Pack\Pack.zip.
                string downloadFolder = Path.Combine(downloadPath, nameWithoutExtension);
                // IsDownloaded is set before the view model is built, because the update-required
                // check in the caller reads it afterwards.
                actTemplate.IsDownloaded = IsIEDModuleDownloaded(downloadFolder, actTemplate.ACTTemplate.InstallableFileName);
                actTemplate.DownloadPath = Path.Combine(downloadFolder, actTemplate.ACTTemplate.InstallableFileName);
                childDownloadAndInstallViewModel = new DownloadAndInstallViewModel
                {
                    Text = string.IsNullOrEmpty(actTemplate.ACTTemplate.Name) ? string.Format(Dyn_UpdateManagerUI.ACTName, actTemplate.HardwareVersion) : actTemplate.ACTTemplate.Name,
                    Tag = actTemplate,
                    SizeInMB = actTemplate.ACTTemplate.Size,
                    CheckBoxVisibility = actTemplate.IsInstalled ? Visibility.Hidden : Visibility.Visible,
                    IgnoreSizeForParent = ignoreSizeForParent
                };
                CalculateTotalSizeToParent(variant, actTemplate, childDownloadAndInstallViewModel);
            }

            return childDownloadAndInstallViewModel;
        }

        /// <summary>
        /// Fills the other language add ons related to variant.
        /// </summary>
        /// <param name="pProduct">The product.</param>
        /// <param name="pVariant">The variant.</param>
        /// <param name="pDownloadAndInstallViewModel">The download and install view model.</param>
        /// <param name="pIsUpdateRequired">if set to <c>true</c> [is update required].</param>
        private void FillAllOtherLanguages(IEDProducts pProduct, IEDVariants pVariant, IEDHardware pHardware, DownloadAndInstallViewModel pDownloadAndInstallViewModel, ref bool pIsUpdateRequired)
        {
            string iedDirectory;
            string downloadPath;
            string fileDownloadPath;
            string directoryPath;
            string nameWithoutExtension;
            iedDirectory = pProduct.IEDType;

            // When no language is selected, no other language add-ons are listed at all.
            if (SelectedLanguages != null && SelectedLanguages.Count() > 0)
            {
                //  Already selected language should not be populated
                if (pProduct.Languages != null)
                {
                    bool isCompletePackage = false;
                    foreach (var data in pProduct.Languages)
                    {
                        // Languages that are already selected are left out, so they do not appear
                        // twice.
                        if (!Helper.CheckIfIEDVersionLanguageIsSelected(SelectedLanguages, data))
                        {
                            // Only add-ons for this hardware version are listed.
                            // FillAllOtherPackages has no such hardware version filter.
                            if (data.IsRecommended == false &&
                                data.IsInstalled == false &&
                                data.HardwareVersion == pHardware.HardwareVersion &&
                                data.LanguageAddOn.Retired != true)
                            {
                                downloadPath = Path.Combine(IedConnPackDownloadLocation, iedDirectory, Helper.GetDirectoryNameForAddOn(data.Language));
                                nameWithoutExtension = Path.GetFileNameWithoutExtension(data.LanguageAddOn.InstallableFileName);
                                fileDownloadPath = Path.Combine(downloadPath, nameWithoutExtension);
                                directoryPath = Path.Combine(fileDownloadPath, data.LanguageAddOn.InstallableFileName);
                                data.IsDownloaded = IsIEDModuleDownloaded(fileDownloadPath, data.LanguageAddOn.InstallableFileName);
                                data.DownloadPath = directoryPath;
                                // This is evaluated again for every add-on with the same
                                // arguments. The last result is the one left in isCompletePackage.
                                isCompletePackage = GetCompleteInstallerRequired(pProduct, null);
                                var childDownloadAndInstallViewModel = GetIEDAddDetail(pHardware.HardwareVersion, data, isCompletePackage, ref pIsUpdateRequired);
                                CalculateTotalSizeToParent(pProduct, pVariant, data, childDownloadAndInstallViewModel,
                                                           isCompletePackage);
                                // This is set after CalculateTotalSizeToParent has already run, so
                                // it affects only later size totals, not the one just made.
                                childDownloadAndInstallViewModel.IgnoreSizeForParent = true;

                                pDownloadAndInstallViewModel.AddChild(childDownloadAndInstallViewModel);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gets the add on detail.
        /// </summary>
        /// <param name="hardwareVerison">The hardware verison.</param>
        /// <param name="iedLanguage">The added data.</param>
        /// <param name="isCompletePackage">if set to <c>true</c> [is complete package].</param>
        /// <param name="IsUpdateRequired">if set to <c>true</c> [is update required].</param>
        /// <returns>Returns DownloadAndInstallViewModel</returns>
        private DownloadAndInstallViewModel GetIEDAddDetail(string hardwareVerison, IEDVersionLanguages iedLanguage, bool isCompletePackage, ref bool IsUpdateRequired)
        {
            var downloadAndInstallViewModel = new DownloadAndInstallViewModel();
            // The ref flag is only raised, never cleared. It becomes true when this add-on is
            // neither downloaded nor installed.
            if (!IsUpdateRequired)
                IsUpdateRequired = (iedLanguage.IsDownloaded || iedLanguage.IsInstalled) ? false : true;
            downloadAndInstallViewModel.SizeInMB = iedLanguage.LanguageAddOn.Size;
            downloadAndInstallViewModel.Text = Helper.GetDisplayTextForLanguageAddOn(hardwareVerison, iedLanguage);
            downloadAndInstallViewModel.Tag = iedLanguage;
            // The download state and complete-package flag are passed on before CheckBoxVisibility
            // is set.
            CreateDownloadAndInstallViewModel(downloadAndInstallViewModel, iedLanguage.IsDownloaded, isCompletePackage);
            downloadAndInstallViewModel.CheckBoxVisibility = iedLanguage.IsInstalled ? Visibility.Hidden : Visibility.Visible;
            return downloadAndInstallViewModel;
        }

        /// <summary>
        /// Fills the other complete packages related to variant.
        /// </summary>
        ///<param name="product"> productvalue.</param>
        ///<param name="variant"> variantvalue. </param>
        /// <param name="downloadAndInstallViewModel">The download and install view model.</param>
        /// <param name="isUpdateRequired">if set to <c>true</c> [is update required].</param>
        private void FillAllOtherPackages(IEDProducts product, IEDVariants variant, DownloadAndInstallViewModel downloadAndInstallViewModel, ref bool isUpdateRequired)
        {
            string iedDirectory;
            string downloadPath;
            string fileDownloadPath;
            string directoryPath;
            string nameWithoutExtension;
            var hardwareList = new List<string>();

            bool isCompletePackage = false;

            iedDirectory = product.IEDType;
            if (SelectedLanguages != null && SelectedLanguages.Count() > 0)
            {
                //  Already selected language should not be populated
                if (product.IEDConnPack != null)
                {
                    foreach (var data in product.IEDConnPack)
                    {
                        if (data.Languages != null)
                        {
                            foreach (var IEDLang in data.Languages)
                            {
                                if (!Helper.CheckIfIEDVersionLanguageIsSelected(SelectedLanguages, IEDLang))
                                {
                                    // Unlike FillAllOtherLanguages, there is no hardware version
                                    // check here, so add-ons from every connectivity pack of the
                                    // product are listed.
                                    if (IEDLang.IsRecommended == false &&
                                    IEDLang.IsInstalled == false &&
                                    IEDLang.LanguageAddOn.Retired != true)
                                    {
                                        downloadPath = Path.Combine(IedConnPackDownloadLocation, iedDirectory, Helper.GetDirectoryNameForAddOn(IEDLang.Language));
                                        nameWithoutExtension = Path.GetFileNameWithoutExtension(IEDLang.LanguageAddOn.InstallableFileName);
                                        fileDownloadPath = Path.Combine(downloadPath, nameWithoutExtension);
                                        directoryPath = Path.Combine(fileDownloadPath, IEDLang.LanguageAddOn.InstallableFileName);
                                        IEDLang.IsDownloaded = IsIEDModuleDownloaded(fileDownloadPath, IEDLang.LanguageAddOn.InstallableFileName);
                                        IEDLang.DownloadPath = directoryPath;
                                        isCompletePackage = GetCompleteInstallerRequired(product, null);
                                        // The connectivity pack's version is passed where the
                                        // hardware version is expected, so the display text is
                                        // built from the pack version.
                                        var childDownloadAndInstallViewModel = GetIEDAddDetail(data.Version, IEDLang, isCompletePackage, ref isUpdateRequired);
                                        CalculateTotalSizeToParent(product, variant, IEDLang, childDownloadAndInstallViewModel,
                                                                   isCompletePackage);
                                        childDownloadAndInstallViewModel.IgnoreSizeForParent = true;

                                        downloadAndInstallViewModel.AddChild(childDownloadAndInstallViewModel);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        #region DisplayOutputMessages

        /// <summary>
        /// Displays the output messages.
        /// </summary>
        /// <param name="countOfItems">The count of items.</param>
        private void DisplayOutputMessages(int countOfItems)
        {
            // Clear existing items
            this.splitBtnGetSWUpdates.SplitBtnListBox.Clear();
            splitBtnGetSWUpdates.ToolTip = null;
            // Zero or a negative count both show the "no items" state with the button disabled.
            if (countOfItems <= 0)
            {
                DisplayNoItemsSelectedMessage();
            }
            else
            {
                DisplayMessageBasedOnCount(countOfItems);
            }
        }

        /// <summary>
        /// Displays the message based on count.
        /// </summary>
        /// <param name="countOfItems">The count of items.</param>
        private void DisplayMessageBasedOnCount(int countOfItems)
        {
            string textToDisplay;
            string downloadText;
            bool isAnyUpdateSelected;
            // The button starts enabled and as a drop-down, and the checks below only narrow it
            // down.
            ButtonEnabled = true;
            this.splitBtnGetSWUpdates.IsDropDownButton = true;
            isAnyUpdateSelected = IsAnyUpdateSelected();
            textToDisplay = string.Format(Dyn_UpdateManagerUI.DownloadAndInstallCountText, countOfItems);
            downloadText = string.Format(Dyn_UpdateManagerUI.DownloadCountText, countOfItems);

            // Non-admin users can only download, so the drop-down with the install choice is
            // turned off.
            if (!UpdateMangerMainForm.IsInAdminMode)
            {
                this.splitBtnGetSWUpdates.IsDropDownButton = false; // disable Install option
                textToDisplay = string.Format(Dyn_UpdateManagerUI.DownloadCountText, countOfItems);
                // In offline mode a non-admin user sees the install text, but the button is then
                // disabled below.
                if (UpdateMangerMainForm.UpdateManagerConfiguration.IsOfflineInstalltionMode)
                {
                    textToDisplay = string.Format(Dyn_UpdateManagerUI.InstallCountText, countOfItems);
                }

                // Without offline mode, a non-admin user still cannot use the button when BITS is
                // not accessible.
                if (UpdateMangerMainForm.UpdateManagerConfiguration.IsOfflineInstalltionMode || !UpdateMangerMainForm.IsBitsAccessible)
                {
                    ButtonEnabled = false;
                }
            }
            else
            {
                if (UpdateMangerMainForm.UpdateManagerConfiguration.IsOfflineInstalltionMode)
                {
                    this.splitBtnGetSWUpdates.IsDropDownButton = false; // disable Install option
                    textToDisplay = string.Format(Dyn_UpdateManagerUI.InstallCountText, countOfItems);
                }
                else if (!isAnyUpdateSelected)
                {
                    this.splitBtnGetSWUpdates.IsDropDownButton = false; // disable Install option
                    textToDisplay = string.Format(Dyn_UpdateManagerUI.InstallCountText, countOfItems);
                }
            }

            this.splitBtnGetSWUpdates.Text = textToDisplay;
            //Items need to be added to the listbox for display.. but should not be visible
            this.splitBtnGetSWUpdates.SplitBtnListBox.Add(this.DownloadAndInstallMenuKey, textToDisplay);
            // The download entry is added only when items are selected. The empty state adds only
            // the DownloadAndInstallMenuKey entry.
            this.splitBtnGetSWUpdates.SplitBtnListBox.Add(this.DownloadMenuKey, downloadText);
        }

        /// <summary>
        /// Displays the no items selected message.
        /// </summary>
        private void DisplayNoItemsSelectedMessage()
        {
            ButtonEnabled = false;
            splitBtnGetSWUpdates.Text = Dyn_UpdateManagerUI.DownloadAndInstallText;

            // Offline mode or missing BITS access wins over the non-admin check. In that case the
            // text is tInstall with no drop-down, even for non-admin users.
            if (UpdateMangerMainForm.UpdateManagerConfiguration.IsOfflineInstalltionMode || !UpdateMangerMainForm.IsBitsAccessible)
            {
                splitBtnGetSWUpdates.Text = Dyn_UpdateManagerUI.tInstall;
                splitBtnGetSWUpdates.IsDropDownButton = false;
            }
            else if (!UpdateMangerMainForm.IsInAdminMode)
            {
                splitBtnGetSWUpdates.Text = Dyn_UpdateManagerUI.DownloadText;
            }

            // Items need to be added to the listbox for display.. but should not be visible
            splitBtnGetSWUpdates.SplitBtnListBox.Add(this.DownloadAndInstallMenuKey, Dyn_UpdateManagerUI.DownloadAndInstallText);
        }
        #endregion

        #region helper method for Offline deployement prereq
        private bool IsAnyUpdateSelected()
        {
            // Checks run in this order and stop at the first hit. The dependency-matrix scan runs
            // only when _pcmConnPackDependencyMatrixConfiguration and its product list exist.
            return GetIsSoftwarePackagesSelected() ||
                GetIsHotFixesSelected() ||
                GetIsSelectedLanguages() ||
                GetIsPrerequisitesSelected() ||
                (_pcmConnPackDependencyMatrixConfiguration != null && _pcmConnPackDependencyMatrixConfiguration.Products != null && IsAnyDependencyMatrixProductSelected());
        }

        /// <summary>
        /// Determines whether any product of the dependency matrix is selected for update.
        /// </summary>
        /// <returns><c>true</c> if any product is selected; otherwise, <c>false</c>.</returns>
        private bool IsAnyDependencyMatrixProductSelected()
        {
            foreach (IEDProducts iedProduct in _pcmConnPackDependencyMatrixConfiguration.Products)
            {
                // A product counts only when it is either chosen as a connectivity product or has
                // any status other than NotInstalled, and an update of it is selected.
                if ((iedProduct.IsCPProductSelected || iedProduct.ProductInstalledStatus != InstalledStatus.NotInstalled) &&
                    IsProductUpdateSelected(iedProduct))
                {
                    return true;
                }

                // Connectivity packs and variants are checked even when the product itself does
                // not qualify.
                if (iedProduct.IEDConnPack != null && IsAnyConnPackSelected(iedProduct))
                {
                    return true;
                }

                if (iedProduct.Variants != null && IsAnyVariantUpdateSelected(iedProduct))
                {
                    return true;
                }
            }

            // This returns false when no product has any selection.
            return false;
        }

        /// <summary>
        /// Determines whether any connectivity package of the product or any of its languages is selected.
        /// </summary>
        /// <param name="iedProduct">The product.</param>
        /// <returns><c>true</c> if any connectivity package is selected; otherwise, <c>false</c>.</returns>
        private bool IsAnyConnPackSelected(IEDProducts iedProduct)
        {
            // Any selected pack is enough, so language checks run only when no pack is selected.
            if (iedProduct.IEDConnPack.Count(connPack => connPack.IsSelectedInRecommended) > 0)
            {
                return true;
            }

            foreach (IEDConnPack connPack in iedProduct.IEDConnPack)
            {
                // Languages are checked only when both the pack's list and the selected languages
                // exist. Otherwise the pack adds nothing.
                if (connPack.Languages != null && SelectedLanguages != null)
                {
                    if (connPack.Languages.Count(IsLocaleStatusSelectedCheckPassed) > 0)
                    {
                        return true;
                    }
                }
            }

            return false;
        }
        #endregion
    }
}
