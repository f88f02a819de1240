/*
 * Builds the tree rows for the documentation and pre-configuration items of one IED hardware,
 * keeping only items whose hardware version matches and whose language is among
 * SelectedDocumentationLanguages or SelectedPreConfigurations. Each kind comes in two shapes: the
 * offline overloads return a flat list, and the online overloads attach rows as children of a
 * given parent and skip retired items. For every matching item, the row builder checks the disk
 * under IedConnPackDownloadLocation and writes IsDownloaded and DownloadPath back onto the item.
 * The Add helpers then read those values into a by-ref flag and add the row when one was built.
 * Hardware-level item lists take precedence over product-level lists, and product-level rows are
 * marked to be left out of the parent's size.
 */
using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL;
using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL.Configurations;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.IO;

namespace DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerUI.UserControls
{
    public partial class UCDownloadAndInstallIEDProducts : BaseUserControl
    {
        #region Private Methods

        #region Documentation rows

        /// <summary>
        /// Get Documentation List by comparing Selected Documentation Languages 
        /// of IED Products view/project selected while creating Offline Operations
        /// </summary>
        /// <param name="iedProducts"></param>
        /// <param name="hardware"></param>
        /// <param name="item"></param>
        /// <param name="isSelectedLang"></param>
        /// <returns></returns>
        private List<DownloadAndInstallViewModel> GetDocumentationList(IEDProducts iedProducts, IEDHardware hardware, IEDVariants item, ref bool isSelectedLang)
        {
            // Holds only rows that passed the version and language checks; it is returned empty,
            // never null, when no language is selected, the hardware is unsupported or neither
            // item list exists.
            List<DownloadAndInstallViewModel> documentationList = new List<DownloadAndInstallViewModel>();

            string variantType = item.VariantType.Replace(VariantFolder.Binaries, VariantFolder.Binaries);
            // Relative variant folder under the IED type; only the hardware-level branch uses it,
            // while the product-level branch below builds its path from the IED type alone.
            string downloadPath = System.IO.Path.Combine(iedProducts.IEDType, variantType);

            // A null selection and an empty selection both produce no rows and leave
            // isSelectedLang unchanged.
            if (SelectedDocumentationLanguages != null)
            {
                if (SelectedDocumentationLanguages.Count() > 0)
                {
                    if (hardware.IsSupported)
                    {
                        // Hardware-level documents win: the product's list is read only when this
                        // hardware has no list of its own, so the two lists never mix for one
                        // hardware.
                        if (hardware.DocumentationItems != null)
                        {
                            // Unlike the online overload, this loop does not skip retired
                            // documents, so they still get rows and can still set isSelectedLang.
                            foreach (IEDDocumentation document in hardware.DocumentationItems)
                            {
                                // Example: with download location D, IED type T, variant folder V
                                // and document hardware version 2.0, the folder is D/T/V/2.0 plus
                                // the folder GetDirectoryNameForAddOn returns for the language.
                                string documentDownloadPath = Path.Combine(IedConnPackDownloadLocation, downloadPath,
                                document.HardwareVersion, Helper.GetDirectoryNameForAddOn(document.Language));

                                // Must run before AddDocumentToDocList, because it refreshes
                                // document.IsDownloaded from disk and that method reads the value;
                                // false keeps these hardware-level rows in the parent's size.
                                DownloadAndInstallViewModel docLangView = GetDocumentDownloadAndInstallViewModel(iedProducts, hardware, item, document, documentDownloadPath, false);

                                //Checking if SelectedDocumentationLanguages contains selected Documentation Language
                                AddDocumentToDocList(document, docLangView, documentationList, ref isSelectedLang);
                            }
                        }
                        else if (iedProducts.DocumentationItems != null)
                        {
                            foreach (IEDDocumentation document in iedProducts.DocumentationItems)
                            {
                                // Product-level path has no variant folder: with the same values
                                // it is D/T/2.0 plus the language folder.
                                string documentDownloadPath = Path.Combine(IedConnPackDownloadLocation, iedProducts.IEDType,
                                document.HardwareVersion, Helper.GetDirectoryNameForAddOn(document.Language));

                                // true sets IgnoreSizeForParent, so these product-level rows are
                                // not counted toward the parent's size.
                                DownloadAndInstallViewModel docLangView = GetDocumentDownloadAndInstallViewModel(iedProducts, hardware, item, document, documentDownloadPath, true);

                                //Checking if SelectedDocumentationLanguages contains selected Documentation Language
                                AddDocumentToDocList(document, docLangView, documentationList, ref isSelectedLang);
                            }
                        }
                    }
                }
            }
            return documentationList;
        }

        /// <summary>
        /// Get Documentation List by comparing Selected Documentation Languages 
        /// of IED Type selected while creating Online Operations
        /// </summary>
        /// <param name="iedProducts"></param>
        /// <param name="hardware"></param>
        /// <param name="item"></param>
        /// <param name="parent"></param>
        /// <param name="isSelectedLang"></param>
        private void GetDocumentationList(IEDProducts iedProducts, IEDHardware hardware, IEDVariants item, DownloadAndInstallViewModel parent, ref bool isSelectedLang)
        {
            // Same path scheme as the offline overload, but the rows go under parent through
            // AddDocumentToDocList rather than being returned.
            string variantType = item.VariantType.Replace(VariantFolder.Binaries, VariantFolder.Binaries);
            string downloadPath = System.IO.Path.Combine(iedProducts.IEDType, variantType);

            if (SelectedDocumentationLanguages != null)
            {
                if (SelectedDocumentationLanguages.Count() > 0)
                {
                    if (hardware.IsSupported)
                    {
                        // Same precedence as offline: product-level documents are used only when
                        // the hardware has no documentation list.
                        if (hardware.DocumentationItems != null)
                        {
                            foreach (IEDDocumentation document in hardware.DocumentationItems)
                            {
                                //Ignore retired documentation files
                                if (!document.Documentation.Retired)
                                {
                                    // Folder is the download location, the variant path, the
                                    // document's hardware version and the language folder, in that
                                    // order.
                                    string documentDownloadPath = Path.Combine(IedConnPackDownloadLocation, downloadPath,
                                                               document.HardwareVersion, Helper.GetDirectoryNameForAddOn(document.Language));

                                    // Uses the default ignoreSize of false, so hardware-level rows
                                    // count toward the parent's size.
                                    DownloadAndInstallViewModel docLangView = GetDocumentDownloadAndInstallViewModel(iedProducts, hardware, item, document, documentDownloadPath);

                                    //Checking if SelectedDocumentationLanguages contains selected Documentation Language
                                    AddDocumentToDocList(document, docLangView, parent, ref isSelectedLang);
                                }
                            }
                        }
                        else if (iedProducts.DocumentationItems != null)
                        {
                            // Retired product-level documents are also skipped, so they neither
                            // get a row nor change isSelectedLang.
                            foreach (IEDDocumentation document in iedProducts.DocumentationItems)
                            {
                                //Ignore retired documentation files
                                if (!document.Documentation.Retired)
                                {
                                    string documentDownloadPath = Path.Combine(IedConnPackDownloadLocation, iedProducts.IEDType,
                                                               document.HardwareVersion, Helper.GetDirectoryNameForAddOn(document.Language));

                                    // Product-level rows pass true and are left out of the
                                    // parent's size.
                                    DownloadAndInstallViewModel docLangView = GetDocumentDownloadAndInstallViewModel(iedProducts, hardware, item, document, documentDownloadPath, true);

                                    //Checking if SelectedDocumentationLanguages contains selected Documentation Language
                                    AddDocumentToDocList(document, docLangView, parent, ref isSelectedLang);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Add Document to Documentation List (Traverse through child items to add)
        /// </summary>
        /// <param name="document"></param>
        /// <param name="docLangView"></param>
        /// <param name="documentationList"></param>
        /// <param name="isSelectedLang"></param>
        private void AddDocumentToDocList(IEDDocumentation document, DownloadAndInstallViewModel docLangView, List<DownloadAndInstallViewModel> documentationList, ref bool isSelectedLang)
        {
            // Setting isSelected variable to flase if Retired checkbox item(UpdateType.REP) is checked
            if (!isSelectedLang && document.Documentation.Type != UpdateType.REP)
                isSelectedLang = document.IsDownloaded && !document.IsInstalled ? true : false;

            // The flag is sticky: it is only assigned while still false, so once one counted
            // document is downloaded but not installed it stays true. It is evaluated even when
            // docLangView is null, using whatever IsDownloaded and IsInstalled the document
            // already carries.
            if (docLangView != null)
                documentationList.Add(docLangView);
        }

        /// <summary>
        /// Add Document to Documentation List (Traverse through child items to add)
        /// </summary>
        /// <param name="document"></param>
        /// <param name="docLangView"></param>
        /// <param name="parent"></param>
        /// <param name="isSelectedLang"></param>
        private void AddDocumentToDocList(IEDDocumentation document, DownloadAndInstallViewModel docLangView, DownloadAndInstallViewModel parent, ref bool isSelectedLang)
        {
            // Setting isSelected variable to flase if Retired checkbox item(UpdateType.REP) is checked
            if (!isSelectedLang && document.Documentation.Type != UpdateType.REP)
                isSelectedLang = document.IsDownloaded && !document.IsInstalled ? true : false;

            // Same flag rule as the list overload; the row is attached to parent with AddChild
            // instead of being appended to a list.
            if (docLangView != null)
                parent.AddChild(docLangView);
        }


        /// <summary>
        /// Contruct Document for Orderless IED Products
        /// </summary>
        /// <param name="iedProducts"></param>
        /// <param name="hardware"></param>
        /// <param name="item"></param>
        /// <param name="iedDocumentation"></param>
        /// <param name="downloadPath"></param>
        /// <param name="ignoreSize"></param>
        /// <returns></returns>
        private DownloadAndInstallViewModel GetDocumentDownloadAndInstallViewModel(IEDProducts iedProducts, IEDHardware hardware, IEDVariants item, IEDDocumentation iedDocumentation, string downloadPath, bool ignoreSize = false)
        {
            // Stays null, and the caller adds no row, when the document's hardware version differs
            // from the hardware's or its language is not in SelectedDocumentationLanguages.
            DownloadAndInstallViewModel documentVM = null;
            if (iedDocumentation.HardwareVersion == hardware.HardwareVersion)
            {
                if (Helper.CheckIfDocumentationLanguageIsSelected(SelectedDocumentationLanguages, iedDocumentation))
                {
                    // Each file gets its own folder named after the file without its extension.
                    // For InstallableFileName "Manual.zip" under folder F, the check looks for
                    // Manual.zip in F/Manual, and DownloadPath becomes F/Manual/Manual.zip.
                    string documentFileName = Path.GetFileNameWithoutExtension(iedDocumentation.Documentation.InstallableFileName);
                    downloadPath = Path.Combine(downloadPath, documentFileName);
                    // Writes the disk result back onto the IEDDocumentation object itself, which
                    // is what the Add helpers read when they update isSelectedLang.
                    iedDocumentation.IsDownloaded = IsFileExists(downloadPath, iedDocumentation.Documentation.InstallableFileName);

                    iedDocumentation.DownloadPath = Path.Combine(downloadPath, iedDocumentation.Documentation.InstallableFileName);

                    documentVM = new DownloadAndInstallViewModel();
                    // A document without a language shows its plain name; otherwise the name and
                    // the language go through the WithLanguageSuffix format resource.
                    documentVM.Text = string.IsNullOrEmpty(iedDocumentation.Language) ? iedDocumentation.Documentation.Name : string.Format(Dyn_UpdateManagerUI.WithLanguageSuffix, iedDocumentation.Documentation.Name, iedDocumentation.Language);
                    documentVM.SizeInMB = iedDocumentation.Documentation.Size;
                    documentVM.IgnoreSizeForParent = ignoreSize;
                    // Tag keeps the source IEDDocumentation with the row, together with the
                    // IsDownloaded and DownloadPath set above.
                    documentVM.Tag = iedDocumentation;

                    // One settings check per row decides two things: the inverted flag given to
                    // SetUpdatedStatus and the value handed to SetDocumentationLocalAvailability.
                    var isDocumentationSettingsExist = IsSettingsExist(iedProducts, hardware);
                    SetUpdatedStatus(documentVM, iedDocumentation.IsDownloaded, !isDocumentationSettingsExist);

                    // Order matters here: Installed replaces whatever SetUpdatedStatus just set.
                    // The pre-configuration builder does it the other way round and calls
                    // SetUpdatedStatus only while the status is still empty.
                    documentVM.Status = iedDocumentation.IsInstalled ? Dyn_UpdateManagerUI.Installed : documentVM.Status;
                    // Installed documents get a hidden checkbox; all others show one.
                    documentVM.CheckBoxVisibility = iedDocumentation.IsInstalled ? Visibility.Hidden : Visibility.Visible;

                    // Called after Status and CheckBoxVisibility are final, with the same settings
                    // result used for the status.
                    SetDocumentationLocalAvailability(item, iedDocumentation, documentVM, isDocumentationSettingsExist);
                }
            }
            return documentVM;
        }
        #endregion

        #region Pre-configuration rows

        /// <summary>
        /// Get PreConfiguration List by comparing Selected PreConfig Languages 
        /// of IED Products view/project selected while creating Offline Operations
        /// </summary>
        /// <param name="iedProducts"></param>
        /// <param name="hardware"></param>
        /// <param name="item"></param>
        /// <param name="isSelectedLang"></param>
        /// <returns></returns>
        private List<DownloadAndInstallViewModel> GetPreConfigsList(IEDProducts iedProducts, IEDHardware hardware, IEDVariants item, ref bool isSelectedLang)
        {
            // As with documentation, the list is empty rather than null whenever a guard below
            // fails.
            List<DownloadAndInstallViewModel> preConfigList = new List<DownloadAndInstallViewModel>();

            // Pre-configurations use their own variant folder, formed by replacing
            // VariantFolder.Binaries in the variant type with VariantFolder.PreConfigurations.
            string variantType = item.VariantType.Replace(VariantFolder.Binaries, VariantFolder.PreConfigurations);
            string downloadPath = System.IO.Path.Combine(iedProducts.IEDType, variantType);

            // A null or empty pre-configuration selection yields no rows and leaves isSelectedLang
            // unchanged.
            if (SelectedPreConfigurations != null)
            {
                if (SelectedPreConfigurations.Count() > 0)
                {
                    if (hardware.IsSupported)
                    {
                        // Hardware-level pre-configurations take precedence; the product's list is
                        // used only when this one is null.
                        if (hardware.PreConfigurationItems != null)
                        {
                            // The offline overload does not filter retired pre-configurations.
                            foreach (IEDPreConfiguration preConfig in hardware.PreConfigurationItems)
                            {
                                string preConfigDownloadPath = Path.Combine(IedConnPackDownloadLocation, downloadPath,
                                preConfig.HardwareVersion, Helper.GetDirectoryNameForAddOn(preConfig.Language));

                                // Must precede the Add call because it refreshes
                                // preConfig.IsDownloaded. The Add call below passes isParent true,
                                // so IED_BASEPRODUCT items found on the hardware never set the
                                // flag.
                                DownloadAndInstallViewModel preConfigLangView = GetPreConfigDownloadAndInstallViewModel(iedProducts, hardware, item, preConfig, preConfigDownloadPath);

                                //Checking if SelectedPreConfigurations contains selected PreConfig Language
                                AddPreConfigToPreConfigList(preConfig, preConfigLangView, preConfigList, ref isSelectedLang, true);
                            }
                        }
                        else if (iedProducts.PreConfigurationItems != null)
                        {
                            foreach (IEDPreConfiguration preConfig in iedProducts.PreConfigurationItems)
                            {
                                string preConfigDownloadPath = Path.Combine(IedConnPackDownloadLocation, iedProducts.IEDType,
                                preConfig.HardwareVersion, Helper.GetDirectoryNameForAddOn(preConfig.Language));

                                // Product-level rows pass ignoreSize true. The Add call below uses
                                // isParent false, so every product-level item counts for the flag,
                                // IED_BASEPRODUCT included.
                                DownloadAndInstallViewModel preConfigLangView = GetPreConfigDownloadAndInstallViewModel(iedProducts, hardware, item, preConfig, preConfigDownloadPath, true);

                                //Checking if SelectedPreConfigurations contains selected PreConfig Language
                                AddPreConfigToPreConfigList(preConfig, preConfigLangView, preConfigList, ref isSelectedLang);
                            }
                        }
                    }
                }
            }
            return preConfigList;
        }

        /// <summary>
        /// Get PreConfiguration List by comparing Selected PreConfig Languages 
        /// of IED Type selected while creating Online Operations
        /// </summary>
        /// <param name="iedProducts"></param>
        /// <param name="hardware"></param>
        /// <param name="item"></param>
        /// <param name="parent"></param>
        /// <param name="isSelectedLang"></param>
        private void GetPreConfigsList(IEDProducts iedProducts, IEDHardware hardware, IEDVariants item, DownloadAndInstallViewModel parent, ref bool isSelectedLang)
        {
            // Same variant-folder replacement as the offline overload; the rows are attached under
            // parent instead of being returned.
            string variantType = item.VariantType.Replace(VariantFolder.Binaries, VariantFolder.PreConfigurations);
            string downloadPath = System.IO.Path.Combine(iedProducts.IEDType, variantType);

            if (SelectedPreConfigurations != null)
            {
                if (SelectedPreConfigurations.Count() > 0)
                {
                    if (hardware.IsSupported)
                    {
                        // Same precedence between hardware-level and product-level lists as in the
                        // offline overload.
                        if (hardware.PreConfigurationItems != null)
                        {
                            foreach (IEDPreConfiguration preConfig in hardware.PreConfigurationItems)
                            {
                                //Ignore retired PreConfiguration files
                                if (!preConfig.PreConfiguration.Retired)
                                {
                                    // Folder is the download location, the pre-configuration
                                    // variant path, the hardware version and the language folder.
                                    string preConfigDownloadPath = Path.Combine(IedConnPackDownloadLocation, downloadPath,
                                                               preConfig.HardwareVersion, Helper.GetDirectoryNameForAddOn(preConfig.Language));

                                    // Hardware-level rows keep the default ignoreSize of false;
                                    // the Add call passes isParent true to exclude IED_BASEPRODUCT
                                    // items from the flag.
                                    DownloadAndInstallViewModel preConfigLangView = GetPreConfigDownloadAndInstallViewModel(iedProducts, hardware, item, preConfig, preConfigDownloadPath);

                                    //Checking if SelectedPreConfigurations contains selected PreConfig Language
                                    AddPreConfigToPreConfigList(preConfig, preConfigLangView, parent, ref isSelectedLang, true);
                                }
                            }
                        }
                        else if (iedProducts.PreConfigurationItems != null)
                        {
                            // Retired product-level pre-configurations are skipped entirely.
                            foreach (IEDPreConfiguration preConfig in iedProducts.PreConfigurationItems)
                            {
                                //Ignore retired PreConfiguration files
                                if (!preConfig.PreConfiguration.Retired)
                                {
                                    string preConfigDownloadPath = Path.Combine(IedConnPackDownloadLocation, iedProducts.IEDType,
                                                               preConfig.HardwareVersion, Helper.GetDirectoryNameForAddOn(preConfig.Language));

                                    // Product-level rows pass true and are left out of the
                                    // parent's size; the Add call uses isParent false.
                                    DownloadAndInstallViewModel preConfigLangView = GetPreConfigDownloadAndInstallViewModel(iedProducts, hardware, item, preConfig, preConfigDownloadPath, true);

                                    //Checking if SelectedPreConfigurations contains selected PreConfig Language
                                    AddPreConfigToPreConfigList(preConfig, preConfigLangView, parent, ref isSelectedLang);
                                }
                            }
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Add PreConfiguration to PreConfigList (Traverse through child items to add)
        /// </summary>
        /// <param name="preConfig"></param>
        /// <param name="preConfigLangView"></param>
        /// <param name="preConfigList"></param>
        /// <param name="isSelectedLang"></param>
        private void AddPreConfigToPreConfigList(IEDPreConfiguration preConfig, DownloadAndInstallViewModel preConfigLangView, List<DownloadAndInstallViewModel> preConfigList, ref bool isSelectedLang, bool isParent = false)
        {
            // The flag is sticky: once true it is never reset, so any single counted item that is
            // downloaded but not installed is enough. With isParent true and an IED_BASEPRODUCT
            // item, the flag keeps its false value.
            if (!isSelectedLang)
            {
                if (isParent)
                {
                    // Not considering size of IEDProduct since it's huge length
                    if (preConfig.PreConfiguration.Type != UpdateType.IED_BASEPRODUCT)
                      isSelectedLang = preConfig.IsDownloaded && !preConfig.IsInstalled ? true : false;
                }
                else
                    isSelectedLang = preConfig.IsDownloaded && !preConfig.IsInstalled ? true : false;

            }

            // The row is added only when it was built, but the flag above is evaluated either way,
            // from the item's current IsDownloaded and IsInstalled.
            if (preConfigLangView != null)
                preConfigList.Add(preConfigLangView);
        }
        /// <summary>
        /// Add PreConfiguration to Child List (Traverse through child items to add)
        /// </summary>
        /// <param name="preConfig"></param>
        /// <param name="preConfigLangView"></param>
        /// <param name="parent"></param>
        /// <param name="isSelectedLang"></param>
        private void AddPreConfigToPreConfigList(IEDPreConfiguration preConfig, DownloadAndInstallViewModel preConfigLangView, DownloadAndInstallViewModel parent, ref bool isSelectedLang, bool isParent = false)
        {
            // Same sticky flag rule and IED_BASEPRODUCT exclusion as the list overload.
            if (!isSelectedLang)
            {
                if(isParent)
                {
                    // Not considering size of IEDProduct since it's huge length
                    if (preConfig.PreConfiguration.Type != UpdateType.IED_BASEPRODUCT)
                        isSelectedLang = preConfig.IsDownloaded && !preConfig.IsInstalled ? true : false;
                }
                else
                    isSelectedLang = preConfig.IsDownloaded && !preConfig.IsInstalled ? true : false;
            }

            // The row becomes a child of parent; a null row adds nothing.
            if (preConfigLangView != null)
                parent.AddChild(preConfigLangView);
        }


        /// <summary>
        /// Contruct PreConfig for Orderless IED Products
        /// </summary>
        /// <param name="iedProducts"></param>
        /// <param name="hardware"></param>
        /// <param name="item"></param>
        /// <param name="iedPreConfig"></param>
        /// <param name="downloadPath"></param>
        /// <param name="ignoreSize"></param>
        /// <returns></returns>
        private DownloadAndInstallViewModel GetPreConfigDownloadAndInstallViewModel(IEDProducts iedProducts, IEDHardware hardware, IEDVariants item, IEDPreConfiguration iedPreConfig, string downloadPath, bool ignoreSize = false)
        {
            // Stays null when the hardware versions differ or the language is not in
            // SelectedPreConfigurations.
            DownloadAndInstallViewModel preConfigVM = null;
            if (iedPreConfig.HardwareVersion == hardware.HardwareVersion)
            {
                if (Helper.CheckIfPreConfigLanguageIsSelected(SelectedPreConfigurations, iedPreConfig))
                {
                    // Same per-file folder scheme as documentation: "Config.zip" under F is looked
                    // for in F/Config, and DownloadPath becomes F/Config/Config.zip.
                    string preConfigFileName = Path.GetFileNameWithoutExtension(iedPreConfig.PreConfiguration.InstallableFileName);
                    downloadPath = Path.Combine(downloadPath, preConfigFileName);
                    // Written back onto the item so the Add helpers see the fresh disk state.
                    iedPreConfig.IsDownloaded = IsFileExists(downloadPath, iedPreConfig.PreConfiguration.InstallableFileName);

                    iedPreConfig.DownloadPath = Path.Combine(downloadPath, iedPreConfig.PreConfiguration.InstallableFileName);

                    preConfigVM = new DownloadAndInstallViewModel();
                    // The name gets the language suffix only when a language is set.
                    preConfigVM.Text = string.IsNullOrEmpty(iedPreConfig.Language) ? iedPreConfig.PreConfiguration.Name : string.Format(Dyn_UpdateManagerUI.WithLanguageSuffix, iedPreConfig.PreConfiguration.Name, iedPreConfig.Language);
                    preConfigVM.SizeInMB = iedPreConfig.PreConfiguration.Size;
                    preConfigVM.IgnoreSizeForParent = ignoreSize;
                    preConfigVM.Tag = iedPreConfig;

                    // Example: when IsInstalled is true, Status is Installed and SetUpdatedStatus
                    // is skipped. When it is false, Status starts empty and SetUpdatedStatus fills
                    // it from IsDownloaded and the inverted settings result.
                    preConfigVM.Status = iedPreConfig.IsInstalled ? Dyn_UpdateManagerUI.Installed : string.Empty;
                    // Computed even for installed items, because SetPreConfigLocalAvailability
                    // below needs it too.
                    var isPreConfigSettingsExist = IsSettingsExist(iedProducts, hardware);
                    if (string.IsNullOrEmpty(preConfigVM.Status))
                        SetUpdatedStatus(preConfigVM, iedPreConfig.IsDownloaded, !isPreConfigSettingsExist);

                    // Installed pre-configurations get a hidden checkbox.
                    preConfigVM.CheckBoxVisibility = iedPreConfig.IsInstalled ? Visibility.Hidden : Visibility.Visible;
                    SetPreConfigLocalAvailability(item, iedPreConfig, preConfigVM, isPreConfigSettingsExist);
                    // Only pre-configuration rows receive help links, taken from the item's
                    // HelpLinkList.
                    preConfigVM.AddLinks(iedPreConfig.PreConfiguration.HelpLinkList);
                }
            }
            return preConfigVM;
        }
        #endregion

        #endregion Private Methods
    }
}
