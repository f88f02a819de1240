using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DRAVEVIO.PCM.UpdateManager.ExceptionHandler;
using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL;
using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL.Configurations;
using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerInterfaces;
using WinForms = System.Windows.Forms;

namespace DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerUI.UserControls
{
    /// <summary>
    /// Interaction logic for UCRecommendedUpdatesMain.xaml
    /// </summary>
    public partial class UCRecommendedUpdatesMain : BaseUserControl, IDisposable
    {
        /// <summary>
        /// Gets the total size of the documentation items which are not installed and selected.
        /// </summary>
        /// <param name="documentationItems">all documentation items in connectivity pack.</param>
        /// <returns>total size in MB.</returns>
        private double GetTotalSizeOfDocumentationItems(IEDDocumentation[] documentationItems)
        {
            double iEDDocumentationItemsSize = 0;

            if ((documentationItems != null) && (SelectedDocumentationLanguages != null) && SelectedDocumentationLanguages.Count() > 0)
            {
                foreach (IEDDocumentation documentationItem in documentationItems)
                {
                    if (!documentationItem.IsInstalled)
                    {
                        if ((documentationItem.Documentation != null) &&
                            Helper.CheckIfDocumentationLanguageIsSelected(SelectedDocumentationLanguages, documentationItem) &&
                            (documentationItem.IsSelectedInRecommendedUpdates))
                        {
                            iEDDocumentationItemsSize = iEDDocumentationItemsSize + documentationItem.Documentation.Size;
                        }
                    }
                }
            }

            return iEDDocumentationItemsSize;
        }


        private double GetTotalPCMPackSize(IEDProducts products)
        {
            double productSize = 0;
            if (SelectedLanguages != null && SelectedLanguages.Count() > 0)
            {
                productSize = productSize + GetTotalSizeFromProductLanguages(products.Languages);
            }
            if (SelectedLanguages != null && SelectedLanguages.Count() > 0)
            {
                productSize = productSize + GetTotalSizeInsertedIEDConnItems(products.IEDConnPack);
            }
            if (SelectedDocumentationLanguages != null && SelectedDocumentationLanguages.Count() > 0)
            {
                productSize = productSize + GetTotalSizeOfDocumentationItems(products.DocumentationItems);
            }
            if (SelectedPreConfigurations != null && SelectedPreConfigurations.Count() > 0)
            {
                productSize = productSize + GetTotalSizeOfPreConfigurationItems(products.PreConfigurationItems);
            }
            if (IsACTTemplateSelected) { productSize = productSize + GetTotalSizeOfACTTemplateItems(products.ACTTemplateItems); }
            return productSize;
        }
        /// <summary>
        /// Gets the total size of the pre configuration items which are selected.
        /// </summary>
        /// <param name="preConfigurationItems">all pre configuration items in connectivity pack.</param>
        /// <returns>total size in MB.</returns>
        private double GetTotalSizeOfPreConfigurationItems(IEDPreConfiguration[] preConfigurationItems)
        {
            double iEDPreConfigurationItemsSize = 0;

            if ((preConfigurationItems != null) && (SelectedPreConfigurations != null))
            {
                foreach (IEDPreConfiguration item in preConfigurationItems)
                {
                    if ((item.PreConfiguration != null) && Helper.CheckIfPreConfigLanguageIsSelected(SelectedPreConfigurations, item) && (item.IsSelectedInRecommendedUpdates))
                    {
                        iEDPreConfigurationItemsSize = iEDPreConfigurationItemsSize + item.PreConfiguration.Size;
                    }
                }
            }

            return iEDPreConfigurationItemsSize;
        }

        /// <summary>
        /// Gets the total size of the ACT Template items which are selected.
        /// </summary>
        /// <param name="aCTTemplateItems">all ACT Template items in connectivity pack.</param>
        /// <returns>total size in MB.</returns>
        private double GetTotalSizeOfACTTemplateItems(DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL.Configurations.IEDACTTemplate[] aCTTemplateItems)
        {
            double sizeOfACTTemplateItems = 0;

            if (IsACTTemplateSelected)
            {
                if ((aCTTemplateItems != null) && (SelectedLanguages != null))
                {
                    foreach (DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL.Configurations.IEDACTTemplate item in aCTTemplateItems)
                    {
                        if ((item.ACTTemplate != null) && (IsACTTemplateSelected) && (item.IsSelectedInRecommendedUpdates))
                        {
                            sizeOfACTTemplateItems = sizeOfACTTemplateItems + item.ACTTemplate.Size;
                        }
                    }
                }
            }

            return sizeOfACTTemplateItems;
        }

        /// <summary>
        /// Updates the item size of the Connectivity pack.
        /// </summary>
        /// <param name="rowData">The selected row data.</param>
        private void UpdateConnectivityPackItemSize(DownloadAndInstallViewModel rowData)
        {
            if (_pcmConnPackDependencyMatrixConfiguration != null)
            {
                if (_pcmConnPackDependencyMatrixConfiguration.Products != null)
                {
                    foreach (IEDProducts item in _pcmConnPackDependencyMatrixConfiguration.Products)
                    {
                        if (rowData.Tag == item)
                        {
                            rowData.SizeInMB = GetTotalPCMPackSize(item);
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Updates the size of the given row.
        /// </summary>
        /// <param name="rowData">The row data.</param>
        private void UpdateRowItemSize(DownloadAndInstallViewModel rowData)
        {
            if (TryMarkPCMProductSelection(rowData))
                return;

            if (TryMarkSABProductSelection(rowData))
                return;

            if (TryUpdateConnectivityPackItemSize(rowData))
                return;

            if (TryMarkGeneralUpdateSelection(rowData))
                return;

            MarkUpdateManagerUpdateSelection(rowData);
        }

        private bool IsNotInstalledItemDeselected(ProductLanguageAddOn p)
        {
            if (SelectedLanguages.Contains(p.PCMProductLanguageAddOn) && !p.IsDownloaded && p.IsRecommended)
                return p.IsSelected;

            return false;
        }

        /// <summary>
        /// Verifies whether the locale status of the input <see cref="SABProductLanguageAddOn" />  object can be deselected.
        /// </summary>
        /// <param name="p">Input <see cref="SABProductLanguageAddOn" />  object.</param>
        /// <returns>
        /// True, if locale status of the Input <see cref="SABProductLanguageAddOn" />  object can be deselected, otherwise <code>False</code>.
        /// </returns>
        private bool IsInstalledSABItemDeselected(SABProductLanguageAddOn p)
        {
            if (SelectedLanguages.Contains(p.ProductLanguageAddOn) && p.IsRecommended && !p.IsDownloaded)
                return p.IsSelected;

            return false;
        }
        /// <summary>
        /// Verifies whether the input <see cref="IEDVersionLanguages" /> object is selected and not downloaded.
        /// </summary>
        /// <param name="iIEDVersionLanguages">Input <see cref="IEDVersionLanguages" />  object.</param>
        /// <returns>True, if the object is selected and not downloaded, otherwise <code>False</code>.</returns>
        private bool IsInstalledItemSelected(IEDVersionLanguages iIEDVersionLanguages)
        {
            if (Helper.CheckIfIEDVersionLanguageIsSelected(SelectedLanguages, iIEDVersionLanguages))

                if (!iIEDVersionLanguages.IsDownloaded)
                    return iIEDVersionLanguages.IsSelectedInRecommendedUpdates;

            return false;
        }

        /// <summary>
        /// Verifies whether the locale status of the input <see cref="IEDVersionLanguages" />  object can be selected.
        /// </summary>
        /// <param name="iIEDVersionLanguages">Input <see cref="IEDVersionLanguages" />  object.</param>
        /// <returns>True, if locale status of the Input <see cref="IEDVersionLanguages" />  object can be selected, otherwise <code>False</code>.</returns>
        private bool IsNotInstalledItemSelected(IEDVersionLanguages iIEDVersionLanguages)
        {
            if (iIEDVersionLanguages.IsSelectedInRecommendedUpdates)
                if (!iIEDVersionLanguages.IsDownloaded)

                    return Helper.CheckIfIEDVersionLanguageIsSelected(SelectedLanguages, iIEDVersionLanguages);

            return false;
        }

        /// <summary>
        /// Verifies whether the input <see cref="IEDVersionLanguages" /> object is not downloaded and selected.
        /// </summary>
        /// <param name="iIEDVersionLanguages">Input <see cref="IEDVersionLanguages" />  object.</param>
        /// <returns>True, if the object is not downloaded and selected, otherwise <code>False</code>.</returns>
        private bool IsLocaleStatusDeSelectedCheckPassed(IEDVersionLanguages iIEDVersionLanguages)
        {
            return ((iIEDVersionLanguages.IsDownloaded == false) && iIEDVersionLanguages.IsSelectedInRecommendedUpdates && Helper.CheckIfIEDVersionLanguageIsSelected(SelectedLanguages, iIEDVersionLanguages));
        }

        /// <summary>
        /// Verifies whether the locale status of the input <see cref="IEDVersionLanguages" />  object is suitable for Installation.
        /// </summary>
        /// <param name="iIEDVersionLanguages">Input <see cref="IEDVersionLanguages" />  object.</param>
        /// <returns>True, if locale status of the Input <see cref="IEDVersionLanguages" />  object is suitable for Installation, otherwise <code>False</code>.</returns>
        private bool IsLocaleStatusSelectedCheckPassed(IEDVersionLanguages iIEDVersionLanguages)
        {
            return ((iIEDVersionLanguages.IsInstalled == false) && iIEDVersionLanguages.IsSelectedInRecommendedUpdates && Helper.CheckIfIEDVersionLanguageIsSelected(SelectedLanguages, iIEDVersionLanguages));
        }

        /// <summary>
        /// Verifies whether the input <see cref="IEDDocumentation" /> object is not downloaded and selected.
        /// </summary>
        /// <param name="iIEDDocumentation">Input <see cref="IEDDocumentation" />  object.</param>
        /// <returns>True, if the object is not downloaded and selected, otherwise <code>False</code>.</returns>
        private bool IsMLStatusSelectedCheckPassed(IEDDocumentation iIEDDocumentation)
        {
            return ((iIEDDocumentation.IsDownloaded == false) && iIEDDocumentation.IsSelectedInRecommendedUpdates && Helper.CheckIfDocumentationLanguageIsSelected(SelectedDocumentationLanguages, iIEDDocumentation));
        }

        /// <summary>
        /// Verifies whether the ML status of the input <see cref="IEDDocumentation" />  object is suitable for action.
        /// </summary>
        /// <param name="iIEDDocumentation">Input <see cref="IEDDocumentation" />  object.</param>
        /// <returns>True, if ML status of the Input <see cref="IEDDocumentation" />  object is suitable for action, otherwise <code>False</code>.</returns>
        private bool IsMLStatusDeSelectedCheckPassed(IEDDocumentation iIEDDocumentation)
        {
            return ((iIEDDocumentation.IsDownloaded == false) && Helper.CheckIfDocumentationLanguageIsSelected(SelectedDocumentationLanguages, iIEDDocumentation) && iIEDDocumentation.IsSelectedInRecommendedUpdates);
        }

        /// <summary>
        /// Verifies whether the ML status of the input <see cref="IEDPreConfiguration" />  object is suitable for Preconfiguration.
        /// </summary>
        /// <param name="iIEDPreConfiguration">Input <see cref="IEDPreConfiguration" />  object.</param>
        /// <returns>True, if ML status of the Input <see cref="IEDPreConfiguration" />  is suitable for Preconfiguration, otherwise <code>False</code>.</returns>
        private bool IsPreConfigurationStatusSelectedCheckPassed(IEDPreConfiguration iIEDPreConfiguration)
        {
            return ((iIEDPreConfiguration.IsDownloaded == false) && iIEDPreConfiguration.IsSelectedInRecommendedUpdates && Helper.CheckIfPreConfigLanguageIsSelected(SelectedPreConfigurations, iIEDPreConfiguration));
        }

        /// <summary>
        /// Verifies whether the ML status of the input <see cref="IEDPreConfiguration" />  object is suitable for non Preconfiguration.
        /// </summary>
        /// <param name="iIEDPreConfiguration">Input <see cref="IEDPreConfiguration" />  object.</param>
        /// <returns>True, if ML status of the Input <see cref="IEDPreConfiguration" />  is suitable for non Preconfiguration, otherwise <code>False</code>.</returns>
        private bool IsPreConfigurationStatusDeSelectedCheckPassed(IEDPreConfiguration iIEDPreConfiguration)
        {
            return ((iIEDPreConfiguration.IsDownloaded == false) && Helper.CheckIfPreConfigLanguageIsSelected(SelectedPreConfigurations, iIEDPreConfiguration) && iIEDPreConfiguration.IsSelectedInRecommendedUpdates);
        }

        /// <summary>
        /// Verifies whether the input <see cref="DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL.Configurations.IEDACTTemplate" /> object is suitable
        /// for ACT template installation.
        /// </summary>
        /// <param name="item">Input <see cref="DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL.Configurations.IEDACTTemplate" /> object</param>
        /// <returns>True, if input object is suitable for ACT template installation, otherwise false.</returns>
        private bool IsACTTemplateStatusSelectedCheckPassed(DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL.Configurations.IEDACTTemplate item)
        {
            return ((item.IsDownloaded == false) && item.IsSelectedInRecommendedUpdates && IsACTTemplateSelected);
        }

        /// <summary>
        /// Verifies whether the input <see cref="IEDDocumentation" /> object is not installed and selected.
        /// </summary>
        /// <param name="iIEDDocumentation">Input <see cref="IEDDocumentation" />  object.</param>
        /// <returns>True, if the object is not installed and selected, otherwise <code>False</code>.</returns>
        private bool IsMLStatusNotInstalledCheckPassed(IEDDocumentation iIEDDocumentation)
        {
            return ((iIEDDocumentation.IsInstalled == false) && iIEDDocumentation.IsSelectedInRecommendedUpdates && Helper.CheckIfDocumentationLanguageIsSelected(SelectedDocumentationLanguages, iIEDDocumentation));
        }

        /// <summary>
        /// Verifies whether the input <see cref="IEDPreConfiguration" /> object is not installed and selected.
        /// </summary>
        /// <param name="iIEDPreConfiguration">Input <see cref="IEDPreConfiguration" />  object.</param>
        /// <returns>True, if the object is not installed and selected, otherwise <code>False</code>.</returns>
        private bool IsPreConfigurationStatusNotInstalledCheckPassed(IEDPreConfiguration iIEDPreConfiguration)
        {
            return ((iIEDPreConfiguration.IsInstalled == false) && Helper.CheckIfPreConfigLanguageIsSelected(SelectedPreConfigurations, iIEDPreConfiguration) && iIEDPreConfiguration.IsSelectedInRecommendedUpdates);
        }

        /// <summary>
        /// Handles the RowCheckChanged event of the TvUpdateManager tree.
        /// </summary>
        /// <param name="sender">
        /// The source of the event.
        /// </param>
        /// <param name="e">
        /// The <see cref="RowInteractedEventArgs"/> instance containing the event data.
        /// </param>
        private void TvUpdateManager_RowCheckChanged(object sender, RowInteractedEventArgs e)
        {
            DownloadAndInstallViewModel rowItem = e.DataItem as DownloadAndInstallViewModel;
            if (rowItem == null)
                return;

            UpdateSWUpdatesSizeInBottom(rowItem);
        }

        /// <summary>
        /// Handles the PropertyChanged event of a row of the tree.
        /// </summary>
        /// <param name="sender">
        /// The source of the event.
        /// </param>
        /// <param name="e">
        /// The <see cref="PropertyChangedEventArgs"/> instance containing the event data.
        /// </param>
        private void Row_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            try
            {
                DownloadAndInstallViewModel row = sender as DownloadAndInstallViewModel;
                if (e.PropertyName == "IsExpanded")
                {
                    OnExpandedChanged(row, row.IsExpanded);
                }
                else if (e.PropertyName == "IsChecked")
                {
                    UpdateRowItemSize(row);
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.LogMessage(ex, this.Name, "Error in InstallationUpdate_PropertyChanged", ErrorSeverity.Error);
            }
        }

        /// <summary>
        /// Handles the SplitBtnClick event of the splitBtnGetSWUpdates control.
        /// </summary>
        /// <param name="sender">
        /// The source of the event.
        /// </param>
        /// <param name="e">
        /// The <see cref="EventArgs"/> instance containing the event data.
        /// </param>
        private void SplitBtnGetSWUpdates_Click(object sender, EventArgs e)
        {
            try
            {
                bool isForcedUpdate = false;
                if (!UpdateMangerMainForm.IsInAdminMode)
                    isForcedUpdate = true;

                if (IsOfflineInstalltionMode)
                    UpdateSelectedSWUpdatesInForceUpdateMode();
                else
                    DownloadProductUpdates(isForcedUpdate);
            }
            catch (Exception ex)
            {
                MessageBox.Show(Window.GetWindow(this), Dyn_UpdateManagerUI.ErrDowSoftUpdates);

                ErrorHandler.LogMessage(ex, this.Name, "Error in BtnUpdateGeneralUpdates_Click", ErrorSeverity.Error);
            }
        }

        /// <summary>
        /// Handles the SplitBtnItemSelected event of the splitBtnGetSWUpdates control.
        /// </summary>
        /// <param name="sender">
        /// The source of the event.
        /// </param>
        /// <param name="e">
        /// The <see cref="EventArgs"/> instance containing the event data.
        /// </param>
        private void SplitBtnGetSWUpdates_ItemSelected(object sender, EventArgs e)
        {
            string toolStripText = sender.ToString();
            switch (toolStripText)
            {
                case "DownloadAndInstall":
                    UpdateSelectedSWUpdatesInNormalMode();
                    break;

                case "Download":
                    DownloadProductUpdates(true);
                    break;
            }
        }

        /// <summary>
        /// Updates the selected software updates in normal mode.
        /// </summary>
        private void UpdateSelectedSWUpdatesInNormalMode()
        {
            try
            {
                bool isForcedUpdate = false;
                if (!UpdateMangerMainForm.IsInAdminMode)
                    isForcedUpdate = true;

                DownloadProductUpdates(isForcedUpdate);
            }
            catch (Exception ex)
            {
                MessageBox.Show(Window.GetWindow(this), Dyn_UpdateManagerUI.ErrIndSoftUpdates);
                ErrorHandler.LogMessage(ex, this.Name, "Error in UpdateSelectedSWUpdatesInNormalMode", ErrorSeverity.Error);
            }
        }

        /// <summary>
        /// Imports and installs the software updates from the offline location.
        /// </summary>
        private void UpdateSelectedSWUpdatesInForceUpdateMode()
        {
            try
            {
                if (!UpdateMangerMainForm.UpdateManagerConfiguration.IsOfflineInstalltionMode)
                {
                    return;
                }

                bool userAgrees = false;
                LicenseAgreementForm licenseDialog = new LicenseAgreementForm(UpdateMangerMainForm);
                licenseDialog.ShowDialog();
                userAgrees = licenseDialog.UserAgrees;
                licenseDialog.Dispose();
                if (!userAgrees)
                    return;

                UpdateMangerMainForm.ImportAndInstallManager.DestinationFolderPath = UpdateMangerMainForm.UpdateManagerConfiguration.SparedFilesLocation;
                UpdateMangerMainForm.ImportAndInstallManager.SourceFolderPath = UpdateMangerMainForm.UpdateManagerConfiguration.OfflineServerPath;
                UpdateMangerMainForm.ImportAndInstallManager.SelectedScreenInUM = SelectedScreen.RecommendedUpdates;
                UpdateMangerMainForm.ImportAndInstallManager.ImportAndInstall(
                    _pcmProductConfiguration,
                    _sabProductConfiguration,
                    _pcmConnPackDependencyMatrixConfiguration,
                    _generalProductUpdatesConfiguration,
                    _updateManagerUpdatesConfiguration);
            }
            catch (Exception ex)
            {
                MessageBox.Show(Window.GetWindow(this), Dyn_UpdateManagerUI.ErrIndSoftUpdates);
                ErrorHandler.LogMessage(ex, this.Name, "Error in UpdateSelectedSWUpdatesInForceUpdateMode - Offline Update", ErrorSeverity.Error);
            }
        }

        static UCRecommendedUpdatesMain()
        {
            sk = true;
        }
    }
}
