using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using DRAVEVIO.PCM.UpdateManager.ExceptionHandler;
using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL;
using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL.Configurations;

namespace DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerUI.UserControls
{
    /// <summary>
    /// The IED connectivity package screen: the tree of the connectivity packages, modules and
    /// add-ons of each IED product that are not yet installed, and the download (and install) of
    /// the ticked ones through the main window's connectivity package manager.
    /// </summary>
    public partial class UCDownloadAndInstallIEDProducts
    {
        #region Member Variables

        /// <summary>
        /// Folder name fragments of the variant folders that hold the binaries and the
        /// preconfigurations of a variant.
        /// </summary>
        private static class VariantFolder
        {
            internal const string Binaries = "Binaries";
            internal const string PreConfigurations = "PreConfigurations";
        }

        private PCMConnPackDependencyMatrixConfiguration mDependencyMatrix;
        private bool mDisposed;

        #endregion

        #region Constructors

        public UCDownloadAndInstallIEDProducts(PCMConnPackDependencyMatrixConfiguration dependencyMatrix, UpdateManager inputUpdateManager) : base(inputUpdateManager)
        {
            InitializeComponent();
            DataContext = this;
            Reinitialize(dependencyMatrix);
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// One row per IED product with something to download.
        /// </summary>
        public ObservableCollection<DownloadAndInstallViewModel> ConnectivityPackages { get; } = new ObservableCollection<DownloadAndInstallViewModel>();

        /// <summary>
        /// In emergency mode the installed items are offered again; the screen runs in the
        /// normal mode, which offers what is not installed.
        /// </summary>
        private bool UseToolEmergency { get; set; }

        #endregion

        #region Public Methods

        /// <summary>
        /// Takes the settings again and builds the tree from the dependency matrix.
        /// </summary>
        public void Reinitialize(PCMConnPackDependencyMatrixConfiguration dependencyMatrix)
        {
            base.Reinitialize();
            InitializeDirectoryPath();
            mDependencyMatrix = dependencyMatrix;
            LoadTreeView();
        }

        /// <summary>
        /// The settings are unchanged: the rows are built again, so they show what is downloaded
        /// and installed now.
        /// </summary>
        public void RefreshUI()
        {
            LoadTreeView();
        }

        public void Dispose()
        {
            if (mDisposed)
            {
                return;
            }

            ClearTree();
            TvUpdateManager.Dispose();
            mDisposed = true;
        }

        #endregion

        #region Tree

        private void LoadTreeView()
        {
            ClearTree();
            if (mDependencyMatrix != null && mDependencyMatrix.Products != null)
            {
                foreach (IEDProducts product in mDependencyMatrix.Products)
                {
                    DownloadAndInstallViewModel productNode = GetProductNode(product);
                    if (productNode.Children.Count > 0)
                    {
                        ConnectivityPackages.Add(productNode);
                    }
                }
            }

            foreach (DownloadAndInstallViewModel productNode in ConnectivityPackages)
            {
                productNode.ForEachRow(InitializeRow);
            }

            UpdateButton();
        }

        /// <summary>
        /// The product's connectivity packages and their languages, then per variant and
        /// supported hardware version its modules, languages, documentation, preconfigurations
        /// and ACT templates.
        /// </summary>
        private DownloadAndInstallViewModel GetProductNode(IEDProducts product)
        {
            var productNode = new DownloadAndInstallViewModel { Text = product.IEDType, Tag = product };
            foreach (IEDConnPack connPack in (product.IEDConnPack ?? new IEDConnPack[0]).Where(c => c.IsSupported && c.ConnPack != null && c.IsInstalled == UseToolEmergency))
            {
                AddRow(productNode, connPack.ConnPack, connPack, connPack.IsDownloaded);
                foreach (IEDVersionLanguages language in (connPack.Languages ?? new IEDVersionLanguages[0])
                    .Where(l => !l.IsInstalled && l.LanguageAddOn != null && Helper.CheckIfIEDVersionLanguageIsSelected(SelectedLanguages, l)))
                {
                    AddRow(productNode, language.LanguageAddOn, language, language.IsDownloaded);
                }
            }

            foreach (IEDVariants variant in product.Variants ?? new IEDVariants[0])
            {
                var variantNode = new DownloadAndInstallViewModel { Text = variant.VariantType, Tag = variant };
                foreach (IEDHardware hardware in (variant.HardwareVersion ?? new IEDHardware[0]).Where(h => h.IsSupported))
                {
                    DownloadAndInstallViewModel hardwareNode = GetHardwareNode(product, variant, hardware);
                    if (hardwareNode.Children.Count > 0)
                    {
                        variantNode.AddChild(hardwareNode);
                    }
                }

                if (variantNode.Children.Count > 0)
                {
                    variantNode.IsExpanded = variant.IsCPVariantExpanded;
                    productNode.AddChild(variantNode);
                }
            }

            productNode.IsExpanded = product.IsCPProductExpanded;
            return productNode;
        }

        private DownloadAndInstallViewModel GetHardwareNode(IEDProducts product, IEDVariants variant, IEDHardware hardware)
        {
            var hardwareNode = new DownloadAndInstallViewModel { Text = hardware.HardwareVersion, Tag = hardware };
            string hardwarePath = Path.Combine(IedConnPackDownloadLocation, product.IEDType, variant.VariantType, hardware.HardwareVersion);
            foreach (IEDVariantsVersion version in (hardware.VariantVersions ?? new IEDVariantsVersion[0]).Where(v => v.IEDModule != null && EmegencyFilter(v)))
            {
                string moduleFolder = Path.Combine(hardwarePath, Path.GetFileNameWithoutExtension(version.IEDModule.InstallableFileName));
                version.IsDownloaded = IsFileExists(moduleFolder, version.IEDModule.InstallableFileName);
                version.DownloadPath = Path.Combine(moduleFolder, version.IEDModule.InstallableFileName);
                AddRow(hardwareNode, version.IEDModule, version, version.IsDownloaded);
            }

            foreach (IEDVersionLanguages language in (product.Languages ?? new IEDVersionLanguages[0]).Where(l => VersionLanguageForIEDFilter(l, hardware) && !l.IsInstalled && l.LanguageAddOn != null))
            {
                AddRow(hardwareNode, language.LanguageAddOn, language, language.IsDownloaded);
            }

            // Offline, the documentation and preconfigurations come from the offline source as
            // lists; online they are added to the hardware row directly.
            bool isSelectedLang = false;
            if (IsOfflineInstalltionMode)
            {
                hardwareNode.AddChildren(GetDocumentationList(product, hardware, variant, ref isSelectedLang));
                hardwareNode.AddChildren(GetPreConfigsList(product, hardware, variant, ref isSelectedLang));
            }
            else
            {
                GetDocumentationList(product, hardware, variant, hardwareNode, ref isSelectedLang);
                GetPreConfigsList(product, hardware, variant, hardwareNode, ref isSelectedLang);
            }

            foreach (IEDACTTemplate actTemplate in (hardware.ACTTemplateItems ?? product.ACTTemplateItems ?? new IEDACTTemplate[0])
                .Where(t => IsACTTemplateSelected && TemplateForIEDFilter(t, hardware) && !t.IsInstalled && t.ACTTemplate != null && !t.ACTTemplate.Retired))
            {
                AddRow(hardwareNode, actTemplate.ACTTemplate, actTemplate, actTemplate.IsDownloaded);
            }

            hardwareNode.IsExpanded = hardware.IsCPHardwareExpanded;
            return hardwareNode;
        }

        private void AddRow(DownloadAndInstallViewModel parent, UpdateManagerDownloadItem item, object tag, bool isDownloaded)
        {
            var row = new DownloadAndInstallViewModel { Text = item.Name, Tag = tag, SizeInMB = item.Size };
            SetUpdatedStatus(row, isDownloaded, false);
            row.AddLinks(item.HelpLinkList);
            parent.AddChild(row);
        }

        /// <summary>
        /// Ticks an item row as its item is selected for the connectivity packages, marks the
        /// rows above as their ticks give and follows the rows' changes.
        /// </summary>
        private void InitializeRow(DownloadAndInstallViewModel row)
        {
            if (row.Children.Count == 0)
            {
                row.IsChecked = IsSelectedInConnPack(row.Tag);
            }

            MarkSelection(row);
            row.PropertyChanged += Row_PropertyChanged;
        }

        private void ClearTree()
        {
            foreach (DownloadAndInstallViewModel productNode in ConnectivityPackages)
            {
                productNode.ForEachRow(row => row.PropertyChanged -= Row_PropertyChanged);
            }

            ConnectivityPackages.Clear();
        }

        #endregion

        #region Selection and status

        private static bool IsSelectedInConnPack(object item)
        {
            switch (item)
            {
                case IEDConnPack connPack: return connPack.IsSelectedInConnPack;
                case IEDVariantsVersion version: return version.IsCPVariantSelected;
                case IEDVersionLanguages language: return language.IsSelectedInConnPack;
                case IEDDocumentation documentation: return documentation.IsSelectedInConnPack;
                case IEDPreConfiguration preConfiguration: return preConfiguration.IsSelectedInConnPack;
                case IEDACTTemplate actTemplate: return actTemplate.IsSelectedInConnPack;
                default: return false;
            }
        }

        /// <summary>
        /// Marks the row's item selected for the connectivity packages while the row is ticked; a
        /// product, variant or hardware while any row below it is.
        /// </summary>
        private static void MarkSelection(DownloadAndInstallViewModel row)
        {
            bool isSelected = row.IsChecked != false;
            switch (row.Tag)
            {
                case IEDProducts product: product.IsCPProductSelected = isSelected; break;
                case IEDVariants variant: variant.IsCPVariantSelected = isSelected; break;
                case IEDHardware hardware: hardware.IsSelectedInConnPack = isSelected; break;
                case IEDConnPack connPack: connPack.IsSelectedInConnPack = isSelected; break;
                case IEDVariantsVersion version: version.IsCPVariantSelected = isSelected; break;
                case IEDVersionLanguages language: language.IsSelectedInConnPack = isSelected; break;
                case IEDDocumentation documentation: documentation.IsSelectedInConnPack = isSelected; break;
                case IEDPreConfiguration preConfiguration: preConfiguration.IsSelectedInConnPack = isSelected; break;
                case IEDACTTemplate actTemplate: actTemplate.IsSelectedInConnPack = isSelected; break;
            }
        }

        /// <summary>
        /// Without administrator rights the packages can only be downloaded, which needs BITS and
        /// the update server; offline they are installed from the offline source.
        /// </summary>
        private void UpdateButton()
        {
            bool isOffline = UpdateMangerMainForm.UpdateManagerConfiguration.IsOfflineInstalltionMode;
            btnDownloadAndInstall.Content = isOffline ? Dyn_UpdateManagerUI.tInstall : UpdateMangerMainForm.IsInAdminMode ? Dyn_UpdateManagerUI.DownloadAndInstallText : Dyn_UpdateManagerUI.DownloadText;
            ButtonEnabled = ConnectivityPackages.Any(row => row.IsChecked != false)
                && (UpdateMangerMainForm.IsInAdminMode ? isOffline || UpdateMangerMainForm.IsBitsAccessible : !isOffline && UpdateMangerMainForm.IsBitsAccessible);
        }

        private bool IsFileExists(string downloadPath, string installableFileName)
        {
            return File.Exists(Path.Combine(downloadPath, installableFileName));
        }

        /// <summary>
        /// The IED's connectivity package, which its documentation and preconfigurations need, is
        /// installed on this hardware or for the product.
        /// </summary>
        private bool IsSettingsExist(IEDProducts iedProducts, IEDHardware hardware)
        {
            return hardware.IsInstalled || hardware.IsPartlyInstalled || (iedProducts.IEDConnPack != null && iedProducts.IEDConnPack.Any(c => c.IsInstalled));
        }

        /// <summary>
        /// Downloaded files show as downloaded online and as available offline, where a file whose
        /// connectivity package is missing cannot be installed; offline, a missing file shows as
        /// not available.
        /// </summary>
        private void SetUpdatedStatus(DownloadAndInstallViewModel viewModel, bool isDownloaded, bool isConnPackNotInstalled)
        {
            bool isOffline = UpdateMangerMainForm.UpdateManagerConfiguration.IsOfflineInstalltionMode;
            if (isDownloaded)
            {
                viewModel.Status = !isOffline ? Dyn_UpdateManagerUI.Downloaded : isConnPackNotInstalled ? Dyn_UpdateManagerUI.ConnpackNotInstalled : Dyn_UpdateManagerUI.FileAvailable;
            }
            else if (isOffline)
            {
                viewModel.Status = Dyn_UpdateManagerUI.FileNotAvailable;
            }
        }

        /// <summary>
        /// Offline, or without BITS, nothing can be fetched: only a file that is on this machine,
        /// whose connectivity package is installed, can be chosen.
        /// </summary>
        private void SetDocumentationLocalAvailability(IEDVariants variant, IEDDocumentation documentation, DownloadAndInstallViewModel viewModel, bool isSettingsExist)
        {
            SetLocalAvailability(viewModel, documentation.IsDownloaded && isSettingsExist);
        }

        private void SetPreConfigLocalAvailability(IEDVariants variant, IEDPreConfiguration preConfiguration, DownloadAndInstallViewModel viewModel, bool isSettingsExist)
        {
            SetLocalAvailability(viewModel, preConfiguration.IsDownloaded && isSettingsExist);
        }

        private void SetLocalAvailability(DownloadAndInstallViewModel viewModel, bool isAvailable)
        {
            if (UpdateMangerMainForm.UpdateManagerConfiguration.IsOfflineInstalltionMode || !UpdateMangerMainForm.IsBitsAccessible)
            {
                viewModel.CheckBoxEnabled = isAvailable;
                viewModel.DisabledStyle = !isAvailable;
            }
        }

        #endregion

        #region Event Handlers

        private void Row_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var row = (DownloadAndInstallViewModel)sender;
            if (e.PropertyName == "IsChecked")
            {
                MarkSelection(row);
                UpdateButton();
            }
            else if (e.PropertyName == "IsExpanded")
            {
                switch (row.Tag)
                {
                    case IEDProducts product: product.IsCPProductExpanded = row.IsExpanded; break;
                    case IEDVariants variant: variant.IsCPVariantExpanded = row.IsExpanded; break;
                    case IEDHardware hardware: hardware.IsCPHardwareExpanded = row.IsExpanded; break;
                }
            }
        }

        /// <summary>
        /// Downloads the ticked packages and, with administrator rights, installs them, as the
        /// silent install does; the main window follows the job.
        /// </summary>
        private void BtnDownloadAndInstallClick(object sender, RoutedEventArgs e)
        {
            try
            {
                UpdateMangerMainForm.OnlineConnPackManager.DownloadAndInstall(!UpdateMangerMainForm.IsInAdminMode, false, mDependencyMatrix);
            }
            catch (Exception ex)
            {
                MessageBox.Show(Window.GetWindow(this), Dyn_UpdateManagerUI.ErrDowConnPack);
                ErrorHandler.LogMessage(ex, this.Name, "Error in BtnDownloadAndInstallClick", ErrorSeverity.Error);
            }
        }

        #endregion
    }
}
