/*
 * Builds the export tree from up to five update configurations and lets the user tick which
 * downloaded packages go to a folder for an offline installation. Reinitialize sorts the
 * configurations into fields by type and calls LoadTreeView. LoadTreeView lays out the rows and
 * ticks each leaf row from its item's IsSelectedInExportUpdates flag. From then on, each tick
 * change is written back into that flag and the export button is re-enabled while any root row is
 * ticked. The export hands the same configuration objects, carrying those flags, to the main
 * window's shared import and export manager.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using DRAVEVIO.PCM.UpdateManager.ExceptionHandler;
using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL;
using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL.Configurations;
using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL.Utility;
using WinForms = System.Windows.Forms;

namespace DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerUI.UserControls
{
    /// <summary>
    /// The export screen: the downloaded packages of every product, of which the ticked ones are
    /// exported to a folder for an offline installation.
    /// </summary>
    public partial class UCExportConnPacks
    {
        #region Member Variables

        /// <summary>
        /// The configuration fields are replaced on every Reinitialize and read by both
        /// LoadTreeView and the export; a null field means that kind of configuration was not in
        /// the list.
        /// </summary>
        private PCMProductConfiguration _pcmProductConfiguration;
        private SABProductConfiguration _sabProductConfiguration;
        private PCMConnPackDependencyMatrixConfiguration _pcmConnPackDependencyMatrixConfiguration;
        private GeneralProductUpdatesConfiguration _generalProductUpdatesConfiguration;
        private UpdateManagerUpdatesConfiguration _updateManagerUpdatesConfiguration;
        /// <summary>
        /// Set by the first Dispose so later calls return at once.
        /// </summary>
        private bool _disposed;

        #endregion

        #region Constructors

        /// <summary>
        /// DataContext is the control itself so the tree can bind to ExportItems, and the first
        /// Reinitialize builds the rows straight away.
        /// </summary>
        public UCExportConnPacks(List<UpdateManagerConfiguration> builderConfigurations, UpdateManager inputUpdateManager) : base(inputUpdateManager)
        {
            InitializeComponent();
            DataContext = this;
            Reinitialize(builderConfigurations);
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// One row per product with downloaded packages, then the general updates and the update
        /// manager updates.
        /// </summary>
        public ObservableCollection<DownloadAndInstallViewModel> ExportItems { get; } = new ObservableCollection<DownloadAndInstallViewModel>();

        #endregion

        #region Public Methods

        /// <summary>
        /// Takes the configurations apart by type and builds the tree again from them.
        /// </summary>
        public override void Reinitialize(List<UpdateManagerConfiguration> configurationList = null)
        {
            base.Reinitialize(configurationList);
            InitializeDirectoryPath();
            // A null list is treated as empty, which leaves all five fields null and makes
            // LoadTreeView produce no root rows, because the general and update manager roots are
            // dropped when they have no children.
            IEnumerable<UpdateManagerConfiguration> configurations = configurationList ?? new List<UpdateManagerConfiguration>();
            // OfType with FirstOrDefault keeps only the first configuration of each type, so a
            // second PCM product configuration in the list, for example, is ignored.
            _pcmProductConfiguration = configurations.OfType<PCMProductConfiguration>().FirstOrDefault();
            _sabProductConfiguration = configurations.OfType<SABProductConfiguration>().FirstOrDefault();
            _pcmConnPackDependencyMatrixConfiguration = configurations.OfType<PCMConnPackDependencyMatrixConfiguration>().FirstOrDefault();
            _generalProductUpdatesConfiguration = configurations.OfType<GeneralProductUpdatesConfiguration>().FirstOrDefault();
            _updateManagerUpdatesConfiguration = configurations.OfType<UpdateManagerUpdatesConfiguration>().FirstOrDefault();
            // The fields are assigned before the rebuild so the new tree reflects this list, not
            // the previous one.
            LoadTreeView();
        }

        /// <summary>
        /// The settings are unchanged: the rows are built again, so they show what is downloaded
        /// now.
        /// </summary>
        public void RefreshUI()
        {
            // Rebuilding re-reads each item's IsDownloaded flag, so a package downloaded since the
            // last build now gets a row.
            LoadTreeView();
        }

        /// <summary>
        /// ClearTree runs first so the rows let go of this control's handler before the tree is
        /// disposed.
        /// </summary>
        public void Dispose()
        {
            if (_disposed)
            {
                return;
            }

            ClearTree();
            TvUpdateManager.Dispose();
            _disposed = true;
        }

        #endregion

        #region Tree

        /// <summary>
        /// Root rows appear in this order: PCM products, SAB products, IED products, general
        /// updates, then update manager updates. Any root that ends up with no downloaded children
        /// is left out.
        /// </summary>
        private void LoadTreeView()
        {
            ClearTree();
            // Hotfix, language hotfix, language add-on and add-on rows all sit directly under the
            // product row. A language hotfix follows its hotfix rather than nesting under it. The
            // PCMProducts tag has no case in MarkSelection, so ticking the product row writes no
            // flag for the product itself.
            foreach (PCMProducts product in _pcmProductConfiguration?.Products ?? new PCMProducts[0])
            {
                var productNode = new DownloadAndInstallViewModel { Text = string.Format(Dyn_UpdateManagerUI.LblPCMVersion, product.Version), Tag = product };
                foreach (ProductHotFix hotFix in product.PCMProductHotFixes ?? new ProductHotFix[0])
                {
                    AddRow(productNode, hotFix.PCMHotFix, hotFix, hotFix.IsDownloaded);
                    foreach (LanguageAddOnHotFix languageHotFix in hotFix.LangAddonHotFixes ?? new LanguageAddOnHotFix[0])
                    {
                        AddRow(productNode, languageHotFix.LanguageAddOnHotFixItem, languageHotFix, languageHotFix.IsDownloaded);
                    }
                }

                // A language add-on gets a row only when its language is among SelectedLanguages.
                // Hotfixes and plain add-ons are not filtered by language.
                foreach (ProductLanguageAddOn languageAddOn in (product.PCMProductLanguageAddOns ?? new ProductLanguageAddOn[0]).Where(a => SelectedLanguages.Contains(a.PCMProductLanguageAddOn)))
                {
                    AddRow(productNode, languageAddOn.LanguageAddOn, languageAddOn, languageAddOn.IsDownloaded);
                }

                foreach (ProductAddOn addOn in product.PCMProductAddOns ?? new ProductAddOn[0])
                {
                    AddRow(productNode, addOn.AddOn, addOn, addOn.IsDownloaded);
                }

                // Because AddRow skips packages that are not downloaded, a product with nothing
                // downloaded never reaches the tree.
                AddRootNode(productNode);
            }

            // SAB products are laid out the same way as PCM products, but with their own hotfix,
            // language and add-on types.
            foreach (SABProducts product in _sabProductConfiguration?.Products ?? new SABProducts[0])
            {
                var productNode = new DownloadAndInstallViewModel { Text = string.Format(Dyn_UpdateManagerUI.LblSABVersionMgr, product.Version), Tag = product };
                foreach (SABProductHotFix hotFix in product.SABProductHotFixes ?? new SABProductHotFix[0])
                {
                    AddRow(productNode, hotFix.SABHotFix, hotFix, hotFix.IsDownloaded);
                    foreach (SABLanguageAddOnHotFix languageHotFix in hotFix.LangAddonHotFixes ?? new SABLanguageAddOnHotFix[0])
                    {
                        AddRow(productNode, languageHotFix.LanguageAddOnHotFixItem, languageHotFix, languageHotFix.IsDownloaded);
                    }
                }

                foreach (SABProductLanguageAddOn languageAddOn in (product.SABProductLanguageAddOns ?? new SABProductLanguageAddOn[0]).Where(a => SelectedLanguages.Contains(a.ProductLanguageAddOn)))
                {
                    AddRow(productNode, languageAddOn.LanguageAddOn, languageAddOn, languageAddOn.IsDownloaded);
                }

                foreach (SABProductAddOn addOn in product.SABProductAddOns ?? new SABProductAddOn[0])
                {
                    AddRow(productNode, addOn.AddOn, addOn, addOn.IsDownloaded);
                }

                AddRootNode(productNode);
            }

            // An IED product is flattened into a single level by GetIEDProductNode, unlike the
            // variant and hardware levels of the download screen.
            foreach (IEDProducts product in _pcmConnPackDependencyMatrixConfiguration?.Products ?? new List<IEDProducts>())
            {
                AddRootNode(GetIEDProductNode(product));
            }

            // The general and update manager roots have no Tag, so MarkSelection writes nothing
            // for them. Their tick state only matters for enabling the button.
            var generalNode = new DownloadAndInstallViewModel { Text = Dyn_UpdateManagerUI.LblGeneralUpdates };
            foreach (OtherProducts product in _generalProductUpdatesConfiguration?.Products ?? new OtherProducts[0])
            {
                AddRow(generalNode, product.Product, product, product.IsDownloaded);
            }

            AddRootNode(generalNode);
            var updateManagerNode = new DownloadAndInstallViewModel { Text = Dyn_UpdateManagerUI.LblUMUpdates };
            foreach (UMUpdate_V2 update in _updateManagerUpdatesConfiguration?.Products_V2 ?? new UMUpdate_V2[0])
            {
                AddRow(updateManagerNode, update.Product, update, update.IsDownloaded);
            }

            AddRootNode(updateManagerNode);
            // Rows are initialised only after every root is in ExportItems. ForEachRow applies
            // InitializeRow to the rows under each root.
            foreach (DownloadAndInstallViewModel rootNode in ExportItems)
            {
                rootNode.ForEachRow(InitializeRow);
            }

            // This is the button's initial state. Afterwards Row_PropertyChanged recomputes it on
            // every tick change. Any IsChecked value other than false counts as ticked.
            ButtonEnabled = ExportItems.Any(row => row.IsChecked != false);
        }

        /// <summary>
        /// The product's downloaded connectivity packages, modules and add-ons in the languages
        /// chosen in the settings, all directly below the product.
        /// </summary>
        private DownloadAndInstallViewModel GetIEDProductNode(IEDProducts product)
        {
            var productNode = new DownloadAndInstallViewModel { Text = product.IEDType, Tag = product };
            // SelectMany pulls the hardware versions of every variant, and then their module
            // versions, into flat sequences. A missing array at any level adds nothing.
            IEnumerable<IEDHardware> hardwareVersions = (product.Variants ?? new IEDVariants[0]).SelectMany(v => v.HardwareVersion ?? new IEDHardware[0]);
            IEnumerable<IEDVariantsVersion> versions = hardwareVersions.SelectMany(h => h.VariantVersions ?? new IEDVariantsVersion[0]);
            // Connectivity packages are not filtered by installed state or support here; AddRow's
            // downloaded check is the only gate.
            foreach (IEDConnPack connPack in (product.IEDConnPack ?? new IEDConnPack[0]).Where(c => c.ConnPack != null))
            {
                AddRow(productNode, connPack.ConnPack, connPack, connPack.IsDownloaded);
            }

            foreach (IEDVariantsVersion version in versions.Where(v => v.IEDModule != null))
            {
                AddRow(productNode, version.IEDModule, version, version.IsDownloaded);
            }

            // Languages are gathered from the product, its connectivity packages and its module
            // versions. Concat keeps repeats, so an object listed in more than one of these places
            // gets one row per listing.
            IEnumerable<IEDVersionLanguages> languages = (product.Languages ?? new IEDVersionLanguages[0])
                .Concat((product.IEDConnPack ?? new IEDConnPack[0]).SelectMany(c => c.Languages ?? new IEDVersionLanguages[0]))
                .Concat(versions.SelectMany(v => v.Languages ?? new IEDVersionLanguages[0]));
            foreach (IEDVersionLanguages language in languages.Where(l => l.LanguageAddOn != null && Helper.CheckIfIEDVersionLanguageIsSelected(SelectedLanguages, l)))
            {
                AddRow(productNode, language.LanguageAddOn, language, language.IsDownloaded);
            }

            // Documentation comes from the product and from each hardware version, and is kept
            // only when its language is among the selected documentation languages.
            foreach (IEDDocumentation documentation in (product.DocumentationItems ?? new IEDDocumentation[0]).Concat(hardwareVersions.SelectMany(h => h.DocumentationItems ?? new IEDDocumentation[0]))
                .Where(d => d.Documentation != null && Helper.CheckIfDocumentationLanguageIsSelected(SelectedDocumentationLanguages, d)))
            {
                AddRow(productNode, documentation.Documentation, documentation, documentation.IsDownloaded);
            }

            // Preconfigurations are gathered and filtered the same way, against
            // SelectedPreConfigurations.
            foreach (IEDPreConfiguration preConfiguration in (product.PreConfigurationItems ?? new IEDPreConfiguration[0]).Concat(hardwareVersions.SelectMany(h => h.PreConfigurationItems ?? new IEDPreConfiguration[0]))
                .Where(p => p.PreConfiguration != null && Helper.CheckIfPreConfigLanguageIsSelected(SelectedPreConfigurations, p)))
            {
                AddRow(productNode, preConfiguration.PreConfiguration, preConfiguration, preConfiguration.IsDownloaded);
            }

            // When IsACTTemplateSelected is false, no ACT template row is added at all, whatever
            // the templates' own flags say.
            foreach (IEDACTTemplate actTemplate in (product.ACTTemplateItems ?? new IEDACTTemplate[0]).Concat(hardwareVersions.SelectMany(h => h.ACTTemplateItems ?? new IEDACTTemplate[0]))
                .Where(t => t.ACTTemplate != null && IsACTTemplateSelected))
            {
                AddRow(productNode, actTemplate.ACTTemplate, actTemplate, actTemplate.IsDownloaded);
            }

            return productNode;
        }

        /// <summary>
        /// Only a downloaded package can be exported; others get no row.
        /// </summary>
        private static void AddRow(DownloadAndInstallViewModel parent, UpdateManagerDownloadItem item, object tag, bool isDownloaded)
        {
            // A row is added only for a downloaded package with a non-null item. So every row on
            // this screen shows the Downloaded status and has a file in the download folder to
            // export.
            if (isDownloaded && item != null)
            {
                var row = new DownloadAndInstallViewModel { Text = item.Name, Tag = tag, SizeInMB = item.Size, Status = Dyn_UpdateManagerUI.Downloaded };
                parent.AddChild(row);
            }
        }

        private void AddRootNode(DownloadAndInstallViewModel node)
        {
            // Empty roots are dropped, so ExportItems only ever holds roots that have at least one
            // package row.
            if (node.Children.Count > 0)
            {
                ExportItems.Add(node);
            }
        }

        /// <summary>
        /// Ticks a package row as it is selected for export, marks the product rows as their
        /// ticks give and follows the rows' changes.
        /// </summary>
        private void InitializeRow(DownloadAndInstallViewModel row)
        {
            // Only leaf rows take their tick from the item's flag; parent rows are not ticked
            // here. For example, a leaf tagged with a ProductAddOn whose IsSelectedInExportUpdates
            // is true starts ticked.
            if (row.Children.Count == 0)
            {
                row.IsChecked = IsSelectedInExportUpdates(row.Tag);
            }

            // MarkSelection runs once by hand because the handler is attached only after IsChecked
            // has been set. Building the tree therefore raises no per-row handler calls, yet
            // parent items such as IEDProducts still get their flag written.
            MarkSelection(row);
            row.PropertyChanged += Row_PropertyChanged;
        }

        private void ClearTree()
        {
            // Handlers are detached before the rows are dropped. Otherwise a discarded row could
            // still write selection flags or change the button state.
            foreach (DownloadAndInstallViewModel rootNode in ExportItems)
            {
                rootNode.ForEachRow(row => row.PropertyChanged -= Row_PropertyChanged);
            }

            ExportItems.Clear();
        }

        #endregion

        #region Selection

        /// <summary>
        /// Untagged rows and tags of any other type read as not selected, so such leaves start
        /// unticked.
        /// </summary>
        private static bool IsSelectedInExportUpdates(object item)
        {
            switch (item)
            {
                case ProductHotFix hotFix: return hotFix.IsSelectedInExportUpdates;
                case LanguageAddOnHotFix languageHotFix: return languageHotFix.IsSelectedInExportUpdates;
                case ProductLanguageAddOn languageAddOn: return languageAddOn.IsSelectedInExportUpdates;
                case ProductAddOn addOn: return addOn.IsSelectedInExportUpdates;
                case SABProductHotFix sabHotFix: return sabHotFix.IsSelectedInExportUpdates;
                case SABLanguageAddOnHotFix sabLanguageHotFix: return sabLanguageHotFix.IsSelectedInExportUpdates;
                case SABProductLanguageAddOn sabLanguageAddOn: return sabLanguageAddOn.IsSelectedInExportUpdates;
                case SABProductAddOn sabAddOn: return sabAddOn.IsSelectedInExportUpdates;
                case IEDConnPack connPack: return connPack.IsSelectedInExportUpdates;
                case IEDVariantsVersion version: return version.IsSelectedInExportUpdates;
                case IEDVersionLanguages language: return language.IsSelectedInExportUpdates;
                case IEDDocumentation documentation: return documentation.IsSelectedInExportUpdates;
                case IEDPreConfiguration preConfiguration: return preConfiguration.IsSelectedInExportUpdates;
                case IEDACTTemplate actTemplate: return actTemplate.IsSelectedInExportUpdates;
                case OtherProducts otherProduct: return otherProduct.IsSelectedInExportUpdates;
                case UMUpdate update: return update.IsSelectedInExportUpdates;
                default: return false;
            }
        }

        /// <summary>
        /// Marks the row's package for export while the row is ticked; an IED product while any
        /// of its packages is.
        /// </summary>
        private static void MarkSelection(DownloadAndInstallViewModel row)
        {
            // A parent whose IsChecked is anything other than false marks its item as selected.
            bool isSelected = row.IsChecked != false;
            switch (row.Tag)
            {
                case ProductHotFix hotFix: hotFix.IsSelectedInExportUpdates = isSelected; break;
                case LanguageAddOnHotFix languageHotFix: languageHotFix.IsSelectedInExportUpdates = isSelected; break;
                case ProductLanguageAddOn languageAddOn: languageAddOn.IsSelectedInExportUpdates = isSelected; break;
                case ProductAddOn addOn: addOn.IsSelectedInExportUpdates = isSelected; break;
                case SABProductHotFix sabHotFix: sabHotFix.IsSelectedInExportUpdates = isSelected; break;
                case SABLanguageAddOnHotFix sabLanguageHotFix: sabLanguageHotFix.IsSelectedInExportUpdates = isSelected; break;
                case SABProductLanguageAddOn sabLanguageAddOn: sabLanguageAddOn.IsSelectedInExportUpdates = isSelected; break;
                case SABProductAddOn sabAddOn: sabAddOn.IsSelectedInExportUpdates = isSelected; break;
                case IEDProducts product: product.IsSelectedInExportUpdates = isSelected; break;
                case IEDConnPack connPack: connPack.IsSelectedInExportUpdates = isSelected; break;
                case IEDVariantsVersion version: version.IsSelectedInExportUpdates = isSelected; break;
                case IEDVersionLanguages language: language.IsSelectedInExportUpdates = isSelected; break;
                case IEDDocumentation documentation: documentation.IsSelectedInExportUpdates = isSelected; break;
                case IEDPreConfiguration preConfiguration: preConfiguration.IsSelectedInExportUpdates = isSelected; break;
                case IEDACTTemplate actTemplate: actTemplate.IsSelectedInExportUpdates = isSelected; break;
                case OtherProducts otherProduct: otherProduct.IsSelectedInExportUpdates = isSelected; break;
                case UMUpdate update: update.IsSelectedInExportUpdates = isSelected; break;
            }
        }

        /// <summary>
        /// True when any general product is flagged for export; false when the configuration or its
        /// product array is null.
        /// </summary>
        private bool ShouldSetCheckBoxIfRequiredForPreselectForOtherProducts()
        {
            return _generalProductUpdatesConfiguration != null && _generalProductUpdatesConfiguration.Products != null
                && _generalProductUpdatesConfiguration.Products.Any(x => x.IsSelectedInExportUpdates);
        }

        /// <summary>
        /// The core system is the update manager itself.
        /// </summary>
        private bool ShouldSetCheckBoxIfRequiredForPreselectForCoreSystem()
        {
            // True when any update manager update in Products_V2 is flagged for export; false when
            // the configuration or the array is null.
            return _updateManagerUpdatesConfiguration != null && _updateManagerUpdatesConfiguration.Products_V2 != null
                && _updateManagerUpdatesConfiguration.Products_V2.Any(x => x.IsSelectedInExportUpdates);
        }

        /// <summary>
        /// With no selected languages, language add-ons never cause pre-selection.
        /// </summary>
        private bool ShouldPreSelectIEDProductLanguage(IEDVersionLanguages[] languages)
        {
            // An item counts only if it is both flagged and in a selected language. For example,
            // one flagged add-on in a language missing from a non-empty SelectedLanguages gives
            // false.
            return languages != null && SelectedLanguages != null && SelectedLanguages.Any()
                && languages.Any(x => x.IsSelectedInExportUpdates && Helper.CheckIfIEDVersionLanguageIsSelected(SelectedLanguages, x));
        }

        private bool ShouldPreSelectDocumentationItems(IEDDocumentation[] documentationItems)
        {
            // This follows the same rule as the language check, using documentation items and the
            // selected documentation languages.
            return documentationItems != null && SelectedDocumentationLanguages != null && SelectedDocumentationLanguages.Any()
                && documentationItems.Any(x => x.IsSelectedInExportUpdates && Helper.CheckIfDocumentationLanguageIsSelected(SelectedDocumentationLanguages, x));
        }

        private bool ShouldPreSelectPreConfigurationItems(IEDPreConfiguration[] preConfigurationItems)
        {
            // This follows the same rule, using preconfiguration items and
            // SelectedPreConfigurations.
            return preConfigurationItems != null && SelectedPreConfigurations != null && SelectedPreConfigurations.Any()
                && preConfigurationItems.Any(x => x.IsSelectedInExportUpdates && Helper.CheckIfPreConfigLanguageIsSelected(SelectedPreConfigurations, x));
        }

        /// <summary>
        /// Templates count only while ACT templates are chosen in the settings.
        /// </summary>
        private bool ShouldPreSelectACTTemplateItems(IEDACTTemplate[] actTemplateItems)
        {
            // Null items, or ACT templates not chosen in the settings, give false before any flag
            // is read.
            return actTemplateItems != null && IsACTTemplateSelected && actTemplateItems.Any(x => x.IsSelectedInExportUpdates);
        }

        /// <summary>
        /// As for PCM600: a hotfix not yet downloaded, or any of its language hotfixes.
        /// </summary>
        private static bool ShouldSetCheckBoxForPreselectForSABProductHotfix(SABProducts selectedSabProducts)
        {
            // A downloaded hotfix counts only through its language hotfixes. For example, a
            // flagged but downloaded hotfix with no flagged language hotfix gives false, while the
            // same hotfix not yet downloaded gives true.
            return selectedSabProducts.SABProductHotFixes != null && selectedSabProducts.SABProductHotFixes.Any(hotFix => (!hotFix.IsDownloaded && hotFix.IsSelectedInExportUpdates)
                || (hotFix.LangAddonHotFixes != null && hotFix.LangAddonHotFixes.Any(x => x.IsSelectedInExportUpdates)));
        }

        private bool ShouldSetCheckBoxForPreselectForSABProductLanguageAddOn(SABProducts selectedSabProducts)
        {
            // A language add-on counts only if it is flagged and its language is in a non-empty
            // SelectedLanguages; a null SelectedLanguages gives false.
            return selectedSabProducts.SABProductLanguageAddOns != null && SelectedLanguages != null && SelectedLanguages.Any()
                && selectedSabProducts.SABProductLanguageAddOns.Any(x => SelectedLanguages.Contains(x.ProductLanguageAddOn) && x.IsSelectedInExportUpdates);
        }

        #endregion

        #region Event Handlers

        private void Row_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only tick changes matter on this screen. Expand and collapse are not stored back
            // into the items.
            if (e.PropertyName == "IsChecked")
            {
                MarkSelection((DownloadAndInstallViewModel)sender);
                // The button is recomputed from the root rows after the item's flag has been
                // written.
                ButtonEnabled = ExportItems.Any(row => row.IsChecked != false);
            }
        }

        private void BtnBrowseClick(object sender, RoutedEventArgs e)
        {
            using (var folderBrowserDialog = new WinForms.FolderBrowserDialog())
            {
                // The dialog opens at the folder currently typed in, and the text changes only
                // when the user confirms with OK.
                folderBrowserDialog.SelectedPath = txtExportLocation.Text;
                if (folderBrowserDialog.ShowDialog() == WinForms.DialogResult.OK)
                {
                    txtExportLocation.Text = folderBrowserDialog.SelectedPath;
                }
            }
        }

        /// <summary>
        /// Exports the ticked packages from the download folder to the chosen folder; the export
        /// runs in the background and reports through the export manager's events.
        /// </summary>
        private void BtnExportClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // Surrounding spaces are trimmed so a path typed with a stray space still matches
                // an existing folder.
                string exportLocation = txtExportLocation.Text.Trim();
                // An empty path or a folder that does not exist shows a warning and returns before
                // the export manager is touched.
                if (exportLocation.Length == 0 || !Directory.Exists(exportLocation))
                {
                    MessageBox.Show(Window.GetWindow(this), Dyn_UpdateManagerUI.ExportPathInvalid, Dyn_UpdateManagerUI.EXPORT, MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }

                // The manager is shared through the main window, so its source, destination and
                // screen are set on every export before Export is called. The source is the
                // download folder that holds the files the rows were built from.
                ExportOrImportUtility exportManager = UpdateMangerMainForm.ImportAndInstallManager;
                exportManager.SourceFolderPath = UpdateMangerMainForm.UpdateManagerConfiguration.SparedFilesLocation;
                exportManager.DestinationFolderPath = exportLocation;
                exportManager.SelectedScreenInUM = SelectedScreen.Expert;
                // Export receives the same configuration objects whose IsSelectedInExportUpdates
                // flags the tree has been writing, so the ticks decide what gets exported. Any of
                // these configurations may be null.
                exportManager.Export(_pcmProductConfiguration, _sabProductConfiguration, _pcmConnPackDependencyMatrixConfiguration, _generalProductUpdatesConfiguration, _updateManagerUpdatesConfiguration);
            }
            catch (Exception ex)
            {
                // A failure while preparing or starting the export shows a generic error to the
                // user and logs the exception with this control's name.
                MessageBox.Show(Window.GetWindow(this), Dyn_UpdateManagerUI.ERRORINEXPORT);
                ErrorHandler.LogMessage(ex, this.Name, "Error in BtnExportClick", ErrorSeverity.Error);
            }
        }

        #endregion
    }
}
