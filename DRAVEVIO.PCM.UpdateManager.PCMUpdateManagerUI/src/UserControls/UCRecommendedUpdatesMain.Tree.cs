/*
 * Builds the screen's tree of recommended updates from five kinds of configuration objects, and
 * writes the user's ticks back into selection flags on those same objects. Reinitialize keeps the
 * first configuration of each kind. LoadTreeView then clears the old rows and adds one root per
 * installed PCM600 or SAB600 product, followed by groups for connectivity packages, general
 * updates and update manager updates. A final pass over every row restores ticks and sizes and
 * subscribes to row changes. The selection helpers switch on a row's Tag to set the matching flag,
 * and the count and size helpers read those flags back for the bottom summary. The download call
 * receives the same five objects, so it sees what the tree marked.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL;
using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL.Configurations;

namespace DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerUI.UserControls
{
    /// <summary>
    /// Software updates screen: the configurations it shows, its construction and the tree of the
    /// updates that are recommended and not yet installed. A ticked row marks its update selected
    /// in the configuration, which is what the download and install reads.
    /// </summary>
    public partial class UCRecommendedUpdatesMain
    {
        #region Member Variables

        /// <summary>
        /// Menu keys of the split button. SplitButton names each menu entry by its key and passes
        /// that name on as the sender, so the keys are element names; SplitBtnGetSWUpdates_ItemSelected switches
        /// on the same two names.
        /// </summary>
        private readonly string DownloadAndInstallMenuKey = "DownloadAndInstall";
        private readonly string DownloadMenuKey = "Download";

        private static bool sk;

        /// <summary>
        /// Set by Reinitialize to the first configuration of each type in its list, or to null when
        /// the list has none of that type. The tree builders, the counts and the download call all
        /// read these fields.
        /// </summary>
        private PCMConnPackDependencyMatrixConfiguration _pcmConnPackDependencyMatrixConfiguration;
        private PCMProductConfiguration _pcmProductConfiguration;
        private SABProductConfiguration _sabProductConfiguration;
        private GeneralProductUpdatesConfiguration _generalProductUpdatesConfiguration;
        private UpdateManagerUpdatesConfiguration _updateManagerUpdatesConfiguration;

        /// <summary>
        /// Set at the end of Dispose, so a second call returns at once instead of unhooking the
        /// handlers and disposing the tree view twice.
        /// </summary>
        private bool mDisposed;

        #endregion

        #region Public Properties

        /// <summary>
        /// Top-level rows: one per installed PCM600 and SAB600 version with updates, then the
        /// connectivity packages, the general updates and the update manager updates.
        /// </summary>
        public ObservableCollection<DownloadAndInstallViewModel> SoftwareUpdates { get; } = new ObservableCollection<DownloadAndInstallViewModel>();

        #endregion

        #region Constructors

        /// <summary>
        /// The base class receives the update manager first. The split button and tree view events
        /// are hooked before Reinitialize runs, so the very first tree build already works with its
        /// handlers attached. Later rebuilds go through Reinitialize as well.
        /// </summary>
        public UCRecommendedUpdatesMain(List<UpdateManagerConfiguration> builderConfigurations, UpdateManager inputUpdateManager) : base(inputUpdateManager)
        {
            InitializeComponent();
            // In WPF, setting DataContext to this control lets the tree view's bindings resolve
            // against properties here, such as SoftwareUpdates.
            TvUpdateManager.DataContext = this;
            // The split button starts without a menu dictionary, and DisplayOutputMessages clears it.
            splitBtnGetSWUpdates.SplitBtnListBox = new Dictionary<string, string>();
            // Each subscription made here is removed again in Dispose; any subscription added here
            // needs a matching removal there.
            splitBtnGetSWUpdates.SplitBtnClick += SplitBtnGetSWUpdates_Click;
            splitBtnGetSWUpdates.SplitBtnItemSelected += SplitBtnGetSWUpdates_ItemSelected;
            TvUpdateManager.RowCheckChanged += TvUpdateManager_RowCheckChanged;
            Reinitialize(builderConfigurations);
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Takes the configurations apart by type and builds the tree again from them.
        /// </summary>
        public override void Reinitialize(List<UpdateManagerConfiguration> configurationList = null)
        {
            // The base class gets the list first. The directory setup runs before LoadTreeView,
            // because the connectivity package rows build their file paths from
            // IedConnPackDownloadLocation.
            base.Reinitialize(configurationList);
            InitializeDirectoryPath();
            // A null list is treated as empty. All five fields then become null, the tree gets no
            // rows, and the bottom size text is cleared.
            IEnumerable<UpdateManagerConfiguration> configurations = configurationList ?? new List<UpdateManagerConfiguration>();
            // Only the first configuration of each type is used; any further ones of the same type
            // are ignored. A type missing from the list resets its field to null, which drops its
            // group from the tree.
            _pcmProductConfiguration = configurations.OfType<PCMProductConfiguration>().FirstOrDefault();
            _sabProductConfiguration = configurations.OfType<SABProductConfiguration>().FirstOrDefault();
            _pcmConnPackDependencyMatrixConfiguration = configurations.OfType<PCMConnPackDependencyMatrixConfiguration>().FirstOrDefault();
            _generalProductUpdatesConfiguration = configurations.OfType<GeneralProductUpdatesConfiguration>().FirstOrDefault();
            _updateManagerUpdatesConfiguration = configurations.OfType<UpdateManagerUpdatesConfiguration>().FirstOrDefault();
            LoadTreeView();
        }

        /// <summary>
        /// The languages or add-ons chosen in the settings changed: the tree is built again.
        /// </summary>
        public void UpdateManagerOptionsChanged()
        {
            // Ticks survive this rebuild because they live in the configuration objects, not in
            // the rows. InitializeRow reads them back, and expanded states come back from the
            // configuration the same way.
            Reinitialize(AllConfigurations);
        }

        public void Dispose()
        {
            if (mDisposed)
            {
                return;
            }

            // ClearTree runs first, while the rows are still reachable through SoftwareUpdates, so
            // every row loses its PropertyChanged handler before the collection is emptied.
            ClearTree();
            splitBtnGetSWUpdates.SplitBtnClick -= SplitBtnGetSWUpdates_Click;
            splitBtnGetSWUpdates.SplitBtnItemSelected -= SplitBtnGetSWUpdates_ItemSelected;
            TvUpdateManager.RowCheckChanged -= TvUpdateManager_RowCheckChanged;
            // The tree view is disposed only after its RowCheckChanged handler has been removed.
            TvUpdateManager.Dispose();
            mDisposed = true;
        }

        #endregion

        #region Tree

        /// <summary>
        /// The order of the blocks fixes the root order: PCM600 products, SAB600 products, then the
        /// connectivity package, general and update manager groups. Each block is skipped when its
        /// configuration or its product list is null.
        /// </summary>
        private void LoadTreeView()
        {
            // Unhooks and removes the previous rows, so a rebuild never leaves handlers on rows
            // that are no longer shown.
            ClearTree();
            if (_pcmProductConfiguration != null && _pcmProductConfiguration.Products != null)
            {
                // Updates are offered only for the versions installed here.
                foreach (PCMProducts product in _pcmProductConfiguration.Products.Where(p => p.IsInstalled))
                {
                    AddRootNode(GetPCMProductNode(product));
                }
            }

            if (_sabProductConfiguration != null && _sabProductConfiguration.Products != null)
            {
                // Uses the same filter as the PCM600 loop: only installed SAB600 versions get a
                // row.
                foreach (SABProducts product in _sabProductConfiguration.Products.Where(p => p.IsInstalled))
                {
                    AddRootNode(GetSABProductNode(product));
                }
            }

            if (_pcmConnPackDependencyMatrixConfiguration != null && _pcmConnPackDependencyMatrixConfiguration.Products != null)
            {
                // The group row has no Tag. The selection helpers and OnExpandedChanged switch on
                // Tag, so they find no case for this row.
                var connPacksNode = new DownloadAndInstallViewModel { Text = Dyn_UpdateManagerUI.LblConnectivityPackages };
                foreach (IEDProducts product in _pcmConnPackDependencyMatrixConfiguration.Products)
                {
                    // The total is zeroed before the product's node is built.
                    // CalculateTotalSizeToParent only ever adds to it, so without this reset each
                    // rebuild would add onto the old sum.
                    product.TotalIEDConnPackLangAddOnSize = 0;
                    DownloadAndInstallViewModel productNode = GetIEDProductNode(product);
                    // A product with no listed item below it is dropped. If no product is left,
                    // AddRootNode drops the whole group too.
                    if (productNode.Children.Count > 0)
                    {
                        connPacksNode.AddChild(productNode);
                    }
                }

                AddRootNode(connPacksNode);
            }

            if (_generalProductUpdatesConfiguration != null && _generalProductUpdatesConfiguration.Products != null)
            {
                var generalNode = new DownloadAndInstallViewModel { Text = Dyn_UpdateManagerUI.LblGeneralUpdates };
                // General updates appear only while recommended and not installed. Each row
                // carries its OtherProducts object as Tag.
                foreach (OtherProducts product in _generalProductUpdatesConfiguration.Products.Where(p => p.IsRecommended && !p.IsInstalled))
                {
                    AddItem(generalNode, product.Product, product, product.IsDownloaded);
                }

                AddRootNode(generalNode);
            }

            if (_updateManagerUpdatesConfiguration != null && _updateManagerUpdatesConfiguration.Products_V2 != null)
            {
                var updateManagerNode = new DownloadAndInstallViewModel { Text = Dyn_UpdateManagerUI.LblUMUpdates };
                foreach (UMUpdate_V2 update in _updateManagerUpdatesConfiguration.Products_V2.Where(p => p.IsRecommended && !p.IsInstalled))
                {
                    AddItem(updateManagerNode, update.Product, update, update.IsDownloaded);
                }

                AddRootNode(updateManagerNode);
            }

            // This is a separate pass, run once all roots are in SoftwareUpdates. Rows discarded
            // by AddRootNode or by the empty-product check are therefore never subscribed, and
            // ClearTree never needs to reach them.
            foreach (DownloadAndInstallViewModel rootNode in SoftwareUpdates)
            {
                rootNode.ForEachRow(InitializeRow);
            }

            // Null stands for no single changed row; the size shown is summed over the whole tree.
            UpdateSWUpdatesSizeInBottom(null);
        }

        /// <summary>
        /// Ticks an item row as its update is selected in the configuration, marks a row above
        /// (reached after its rows) as their ticks give, sizes the connectivity package rows and
        /// starts following the row's changes.
        /// </summary>
        private void InitializeRow(DownloadAndInstallViewModel row)
        {
            // Only leaf rows take a tick from the configuration; nothing is set here for a row
            // that has children.
            if (row.Children.Count == 0)
            {
                row.IsChecked = IsRecommendedItemSelected(row.Tag);
            }

            UpdateRowItemSize(row);
            // IsChecked is set before this subscription. Restoring a tick from the configuration
            // therefore does not pass through Row_PropertyChanged for the row itself.
            row.PropertyChanged += Row_PropertyChanged;
        }

        private void ClearTree()
        {
            foreach (DownloadAndInstallViewModel rootNode in SoftwareUpdates)
            {
                // Handlers are removed from the same rows InitializeRow subscribed. After Clear,
                // those rows could no longer be reached to unhook them.
                rootNode.ForEachRow(row => row.PropertyChanged -= Row_PropertyChanged);
            }

            SoftwareUpdates.Clear();
        }

        /// <summary>
        /// A group without any update is left out.
        /// </summary>
        private void AddRootNode(DownloadAndInstallViewModel node)
        {
            // For example, a PCM600 version whose hotfixes and add-ons are all installed yields a
            // node with zero children, so it gets no root row.
            if (node.Children.Count > 0)
            {
                SoftwareUpdates.Add(node);
            }
        }

        /// <summary>
        /// Adds the row of one update below its parent: its name, size, download status and help
        /// links.
        /// </summary>
        private DownloadAndInstallViewModel AddItem(DownloadAndInstallViewModel parent, UpdateManagerDownloadItem item, object tag, bool isDownloaded, bool ignoreSizeForParent = false)
        {
            // SizeInMB comes straight from item.Size. IgnoreSizeForParent is passed as true for
            // the product-level connectivity package, language, documentation and preconfiguration
            // rows.
            var row = new DownloadAndInstallViewModel
            {
                Text = item.Name,
                Tag = tag,
                SizeInMB = item.Size,
                IgnoreSizeForParent = ignoreSizeForParent
            };
            // The checkbox status is set from the download state while the row is not yet attached
            // to its parent.
            SetCheckBoxStatusForMaterial(row, isDownloaded);
            row.AddLinks(item.HelpLinkList);
            parent.AddChild(row);
            return row;
        }

        /// <summary>
        /// Recommended hotfixes, language hotfixes and add-ons of the selected languages, and
        /// add-ons, each while not installed.
        /// </summary>
        private DownloadAndInstallViewModel GetPCMProductNode(PCMProducts product)
        {
            var productNode = new DownloadAndInstallViewModel { Text = string.Format(Dyn_UpdateManagerUI.LblPCMVersion, product.Version), Tag = product };
            // Null arrays in the configuration are read as empty, here and in every builder below,
            // so a product with no hotfixes simply adds no rows. Rows are added in this order:
            // hotfixes, language hotfixes, language add-ons, add-ons.
            foreach (ProductHotFix hotFix in (product.PCMProductHotFixes ?? new ProductHotFix[0]).Where(h => h.IsRecommended && !h.IsInstalled))
            {
                AddItem(productNode, hotFix.PCMHotFix, hotFix, hotFix.IsDownloaded);
            }

            // Language hotfixes are gathered from every hotfix, including installed or not
            // recommended ones, and then filtered by their own flags and by SelectedLanguages. A
            // language hotfix can therefore be listed even when its parent hotfix is not.
            foreach (LanguageAddOnHotFix languageHotFix in (product.PCMProductHotFixes ?? new ProductHotFix[0]).SelectMany(h => h.LangAddonHotFixes ?? new LanguageAddOnHotFix[0])
                .Where(h => h.IsRecommended && !h.IsInstalled && SelectedLanguages.Contains(h.PCMProductHotFixLanguageAddOn)))
            {
                AddItem(productNode, languageHotFix.LanguageAddOnHotFixItem, languageHotFix, languageHotFix.IsDownloaded);
            }

            foreach (ProductLanguageAddOn languageAddOn in (product.PCMProductLanguageAddOns ?? new ProductLanguageAddOn[0])
                .Where(a => a.IsRecommended && !a.IsInstalled && SelectedLanguages.Contains(a.PCMProductLanguageAddOn)))
            {
                AddItem(productNode, languageAddOn.LanguageAddOn, languageAddOn, languageAddOn.IsDownloaded);
            }

            foreach (ProductAddOn addOn in (product.PCMProductAddOns ?? new ProductAddOn[0]).Where(a => a.IsRecommended && !a.IsInstalled))
            {
                AddItem(productNode, addOn.AddOn, addOn, addOn.IsDownloaded);
            }

            // The expanded state is read from the product, where OnExpandedChanged stores it, so
            // the rebuilt row opens as the user left it.
            productNode.IsExpanded = product.IsExpanded;
            return productNode;
        }

        private DownloadAndInstallViewModel GetSABProductNode(SABProducts product)
        {
            // Makes the same four passes as GetPCMProductNode over the SAB600 types. The language
            // add-on filter here reads ProductLanguageAddOn where the PCM600 builder reads
            // PCMProductLanguageAddOn.
            var productNode = new DownloadAndInstallViewModel { Text = string.Format(Dyn_UpdateManagerUI.LblSABVersionMgr, product.Version), Tag = product };
            foreach (SABProductHotFix hotFix in (product.SABProductHotFixes ?? new SABProductHotFix[0]).Where(h => h.IsRecommended && !h.IsInstalled))
            {
                AddItem(productNode, hotFix.SABHotFix, hotFix, hotFix.IsDownloaded);
            }

            foreach (SABLanguageAddOnHotFix languageHotFix in (product.SABProductHotFixes ?? new SABProductHotFix[0]).SelectMany(h => h.LangAddonHotFixes ?? new SABLanguageAddOnHotFix[0])
                .Where(h => h.IsRecommended && !h.IsInstalled && SelectedLanguages.Contains(h.SABProductHotFixLanguageAddOn)))
            {
                AddItem(productNode, languageHotFix.LanguageAddOnHotFixItem, languageHotFix, languageHotFix.IsDownloaded);
            }

            foreach (SABProductLanguageAddOn languageAddOn in (product.SABProductLanguageAddOns ?? new SABProductLanguageAddOn[0])
                .Where(a => a.IsRecommended && !a.IsInstalled && SelectedLanguages.Contains(a.ProductLanguageAddOn)))
            {
                AddItem(productNode, languageAddOn.LanguageAddOn, languageAddOn, languageAddOn.IsDownloaded);
            }

            foreach (SABProductAddOn addOn in (product.SABProductAddOns ?? new SABProductAddOn[0]).Where(a => a.IsRecommended && !a.IsInstalled))
            {
                AddItem(productNode, addOn.AddOn, addOn, addOn.IsDownloaded);
            }

            productNode.IsExpanded = product.IsExpanded;
            return productNode;
        }

        /// <summary>
        /// Product-level updates (connectivity packages, languages, documentation and
        /// preconfigurations) sit directly below the product; their size is the product row's
        /// own. Each supported hardware version of each variant lists its recommended modules,
        /// its documentation and preconfigurations, the other languages and the ACT templates.
        /// </summary>
        private DownloadAndInstallViewModel GetIEDProductNode(IEDProducts product)
        {
            var productNode = new DownloadAndInstallViewModel { Text = product.IEDType, Tag = product };
            bool isUpdateRequired = false;
            bool isLanguageDownloaded = false;
            // True when the product's type data comes as a connectivity package. The language row
            // helpers receive this value for each language row.
            bool isCSA40 = product.TypeDataIntegrationType == IEDTypeDataIntegrationType.ConnectivityPackage;

            // A package gets a row only if it is supported, recommended, not installed and has a
            // download item. Passing true for ignoreSizeForParent treats it like the other
            // product-level items.
            foreach (IEDConnPack connPack in (product.IEDConnPack ?? new IEDConnPack[0]).Where(c => c.IsSupported && c.IsRecommended && !c.IsInstalled && c.ConnPack != null))
            {
                AddItem(productNode, connPack.ConnPack, connPack, connPack.IsDownloaded, true);
            }

            // Languages of unsupported packages are left out before they are merged with the
            // product's own languages. For example, two languages of the product's own plus one
            // from a supported package give three candidates for the filter below.
            IEnumerable<IEDVersionLanguages> connPackLanguages = (product.IEDConnPack ?? new IEDConnPack[0]).Where(c => c.IsSupported).SelectMany(c => c.Languages ?? new IEDVersionLanguages[0]);
            foreach (IEDVersionLanguages language in (product.Languages ?? new IEDVersionLanguages[0]).Concat(connPackLanguages)
                .Where(l => l.IsRecommended && !l.IsInstalled && l.LanguageAddOn != null && Helper.CheckIfIEDVersionLanguageIsSelected(SelectedLanguages, l)))
            {
                // The folder is the download location, then the IED type, then the language's
                // add-on directory, then the installable's name without its extension. For an
                // installable named Pack.msi, the folder ends in \Pack and DownloadPath in
                // \Pack\Pack.msi.
                string fileDownloadPath = Path.Combine(IedConnPackDownloadLocation, product.IEDType, Helper.GetDirectoryNameForAddOn(language.Language), Path.GetFileNameWithoutExtension(language.LanguageAddOn.InstallableFileName));
                // IsDownloaded and DownloadPath are written back into the configuration on every
                // build, so they reflect what IsIEDModuleDownloaded reports at that moment.
                language.IsDownloaded = IsIEDModuleDownloaded(fileDownloadPath, language.LanguageAddOn.InstallableFileName);
                language.DownloadPath = Path.Combine(fileDownloadPath, language.LanguageAddOn.InstallableFileName);
                DownloadAndInstallViewModel languageRow = SetDownloadAndInstallViewModelLanguageProperties(language.HardwareVersion, language, isCSA40, ref isLanguageDownloaded);
                SetDownloadAndInstallViewModelLanguageForecastIsSelected(language, languageRow, isCSA40);
                // Set after the helper has made the row, overriding any value the helper gave it.
                languageRow.IgnoreSizeForParent = true;
                productNode.AddChild(languageRow);
            }

            // The product-level call passes true for ignoreSizeForParent; the per-hardware call
            // below passes false.
            AddDocumentationAndPreConfigurations(productNode, product.DocumentationItems, product.PreConfigurationItems, true);

            foreach (IEDVariants variant in product.Variants ?? new IEDVariants[0])
            {
                var variantNode = new DownloadAndInstallViewModel { Text = variant.VariantType, Tag = variant };
                // The variant total is zeroed on every build before its hardware is filled.
                // CalculateTotalSizeToParent only ever adds to it.
                variant.TotalVariantSize = 0;
                // Hardware that is not supported gets no row, and its modules are not checked for
                // download.
                foreach (IEDHardware hardware in (variant.HardwareVersion ?? new IEDHardware[0]).Where(h => h.IsSupported))
                {
                    var hardwareNode = new DownloadAndInstallViewModel { Text = hardware.HardwareVersion, Tag = hardware };
                    // Every ".0" is removed from the variant type. For example, variant "1.0" with
                    // hardware "A" gives the download location, then the IED type, then \1\A.
                    string downloadFolder = Path.Combine(IedConnPackDownloadLocation, product.IEDType, variant.VariantType.Replace(@".0", string.Empty), hardware.HardwareVersion);
                    foreach (IEDVariantsVersion version in (hardware.VariantVersions ?? new IEDVariantsVersion[0]).Where(v => v.IsRecommended && !v.IsInstalled && v.IEDModule != null))
                    {
                        // Runs before AddItem, so any change it makes to version.IsDownloaded is
                        // what the row shows.
                        CheckForFileDownloadstatus(variant, hardware, version, downloadFolder);
                        AddItem(hardwareNode, version.IEDModule, version, version.IsDownloaded);
                    }

                    AddDocumentationAndPreConfigurations(hardwareNode, hardware.DocumentationItems, hardware.PreConfigurationItems, false);
                    FillAllOtherLanguages(product, variant, hardware, hardwareNode, ref isUpdateRequired);
                    FillACTTemplatesDetails(product, hardware, variant, hardwareNode, ref isUpdateRequired);
                    // A hardware row with no items is dropped, and a variant left with no hardware
                    // rows is dropped the same way. Both take their expanded state from the
                    // configuration.
                    if (hardwareNode.Children.Count > 0)
                    {
                        hardwareNode.IsExpanded = hardware.IsRecommendedHardwareExpanded;
                        variantNode.AddChild(hardwareNode);
                    }
                }

                if (variantNode.Children.Count > 0)
                {
                    variantNode.IsExpanded = variant.IsRecommendedVariantExpanded;
                    productNode.AddChild(variantNode);
                }
            }

            // The other languages of the connectivity packages are the same for every variant;
            // they are listed once, below the product.
            if (product.Variants != null && product.Variants.Length > 0)
            {
                // Only the first variant is passed. A product with a null or empty variant list
                // skips this call.
                FillAllOtherPackages(product, product.Variants[0], productNode, ref isUpdateRequired);
            }

            productNode.IsExpanded = product.IsRecommendedProductExpanded;
            return productNode;
        }

        /// <summary>
        /// Documentation and preconfigurations in the languages chosen in the settings, while not
        /// installed and not retired.
        /// </summary>
        private void AddDocumentationAndPreConfigurations(DownloadAndInstallViewModel parent, IEDDocumentation[] documentationItems, IEDPreConfiguration[] preConfigurationItems, bool ignoreSizeForParent)
        {
            // Retired items, and items whose language is not chosen, stay hidden. Unlike the other
            // lists, this filter does not check IsRecommended.
            foreach (IEDDocumentation documentation in (documentationItems ?? new IEDDocumentation[0])
                .Where(d => !d.IsInstalled && d.Documentation != null && !d.Documentation.Retired && Helper.CheckIfDocumentationLanguageIsSelected(SelectedDocumentationLanguages, d)))
            {
                AddItem(parent, documentation.Documentation, documentation, documentation.IsDownloaded, ignoreSizeForParent);
            }

            // Preconfigurations are matched against SelectedPreConfigurations rather than against
            // a language list.
            foreach (IEDPreConfiguration preConfiguration in (preConfigurationItems ?? new IEDPreConfiguration[0])
                .Where(p => !p.IsInstalled && p.PreConfiguration != null && !p.PreConfiguration.Retired && Helper.CheckIfPreConfigLanguageIsSelected(SelectedPreConfigurations, p)))
            {
                AddItem(parent, preConfiguration.PreConfiguration, preConfiguration, preConfiguration.IsDownloaded, ignoreSizeForParent);
            }
        }

        #endregion

        #region Selection

        /// <summary>
        /// Whether the update a row holds is selected in the configuration; rows of other kinds
        /// are not.
        /// </summary>
        private static bool IsRecommendedItemSelected(object item)
        {
            // The type patterns are tried in order. Product, variant, hardware and group rows
            // match no case and fall to default, so they report false.
            switch (item)
            {
                case ProductHotFix hotFix: return hotFix.IsSelected;
                case LanguageAddOnHotFix languageHotFix: return languageHotFix.IsSelected;
                case ProductLanguageAddOn languageAddOn: return languageAddOn.IsSelected;
                case ProductAddOn addOn: return addOn.IsSelected;
                case SABProductHotFix sabHotFix: return sabHotFix.IsSelected;
                case SABLanguageAddOnHotFix sabLanguageHotFix: return sabLanguageHotFix.IsSelected;
                case SABProductLanguageAddOn sabLanguageAddOn: return sabLanguageAddOn.IsSelected;
                case SABProductAddOn sabAddOn: return sabAddOn.IsSelected;
                case IEDConnPack connPack: return connPack.IsSelectedInRecommended;
                case IEDVariantsVersion version: return version.IsRecommendedVariantVersionSelected;
                case IEDVersionLanguages language: return language.IsSelectedInRecommendedUpdates;
                case IEDDocumentation documentation: return documentation.IsSelectedInRecommendedUpdates;
                case IEDPreConfiguration preConfiguration: return preConfiguration.IsSelectedInRecommendedUpdates;
                case IEDACTTemplate actTemplate: return actTemplate.IsSelectedInRecommendedUpdates;
                case OtherProducts otherProduct: return otherProduct.IsSelected;
                case UMUpdate update: return update.IsSelectedInSoftwareUpdates;
                default: return false;
            }
        }

        /// <summary>
        /// Marks the PCM600 update of the row; false when the row holds none. The size of a PCM600
        /// row follows its ticked rows by itself.
        /// </summary>
        private bool TryMarkPCMProductSelection(DownloadAndInstallViewModel rowData)
        {
            // Anything other than false counts as selected, so a row in a partly ticked state
            // still marks its update.
            bool isSelected = rowData.IsChecked != false;
            switch (rowData.Tag)
            {
                case ProductHotFix hotFix: hotFix.IsSelected = isSelected; return true;
                case LanguageAddOnHotFix languageHotFix: languageHotFix.IsSelected = isSelected; return true;
                case ProductLanguageAddOn languageAddOn: languageAddOn.IsSelected = isSelected; return true;
                case ProductAddOn addOn: addOn.IsSelected = isSelected; return true;
                // A product row holds no update of its own; it still returns true because it
                // belongs to this product kind.
                default: return rowData.Tag is PCMProducts;
            }
        }

        private bool TryMarkSABProductSelection(DownloadAndInstallViewModel rowData)
        {
            bool isSelected = rowData.IsChecked != false;
            switch (rowData.Tag)
            {
                case SABProductHotFix hotFix: hotFix.IsSelected = isSelected; return true;
                case SABLanguageAddOnHotFix languageHotFix: languageHotFix.IsSelected = isSelected; return true;
                case SABProductLanguageAddOn languageAddOn: languageAddOn.IsSelected = isSelected; return true;
                case SABProductAddOn addOn: addOn.IsSelected = isSelected; return true;
                default: return rowData.Tag is SABProducts;
            }
        }

        /// <summary>
        /// Marks the connectivity package item of the row; a product, variant or hardware counts
        /// as selected while any row below it is ticked. A product row's size is then summed
        /// again from its selected product-level items.
        /// </summary>
        private bool TryUpdateConnectivityPackItemSize(DownloadAndInstallViewModel rowData)
        {
            bool isSelected = rowData.IsChecked != false;
            switch (rowData.Tag)
            {
                // Only a product row has its size summed again here. Variant and hardware rows
                // just store their flag.
                case IEDProducts product: product.IsRecommendedProductSelected = isSelected; UpdateConnectivityPackItemSize(rowData); return true;
                case IEDVariants variant: variant.IsRecommendedVariantSelected = isSelected; return true;
                case IEDHardware hardware: hardware.IsSelectedInRecommended = isSelected; return true;
                case IEDVariantsVersion version: version.IsRecommendedVariantVersionSelected = isSelected; return true;
                case IEDConnPack connPack: connPack.IsSelectedInRecommended = isSelected; return true;
                case IEDVersionLanguages language: language.IsSelectedInRecommendedUpdates = isSelected; return true;
                case IEDDocumentation documentation: documentation.IsSelectedInRecommendedUpdates = isSelected; return true;
                case IEDPreConfiguration preConfiguration: preConfiguration.IsSelectedInRecommendedUpdates = isSelected; return true;
                case IEDACTTemplate actTemplate: actTemplate.IsSelectedInRecommendedUpdates = isSelected; return true;
                // Any other Tag, including null on group rows, leaves the configuration unchanged
                // and reports false.
                default: return false;
            }
        }

        private bool TryMarkGeneralUpdateSelection(DownloadAndInstallViewModel rowData)
        {
            if (rowData.Tag is OtherProducts otherProduct)
            {
                // Follows the same rule as the other helpers: only an explicit false clears the
                // flag.
                otherProduct.IsSelected = rowData.IsChecked != false;
                return true;
            }

            return false;
        }

        private void MarkUpdateManagerUpdateSelection(DownloadAndInstallViewModel rowData)
        {
            // A row with any other Tag leaves every configuration unchanged.
            if (rowData.Tag is UMUpdate update)
            {
                update.IsSelectedInSoftwareUpdates = rowData.IsChecked != false;
            }
        }

        /// <summary>
        /// Shows the size of all ticked updates below the tree and what the button will do with
        /// how many of them.
        /// </summary>
        private void UpdateSWUpdatesSizeInBottom(DownloadAndInstallViewModel rowItem)
        {
            // This fresh row is used only for ConvertSizeToString; it is never added to the tree.
            var sizeRow = new DownloadAndInstallViewModel();
            // Sums CalculateSizeInMB over the roots. An empty tree gives 0, which clears the text
            // instead of showing a zero size.
            double totalSize = SoftwareUpdates.Sum(rootNode => rootNode.CalculateSizeInMB());
            tbSWUpdates.Text = totalSize > 0 ? string.Format("{0}: {1}", Dyn_UpdateManagerUI.tSize, sizeRow.ConvertSizeToString(totalSize)) : string.Empty;
            // Runs on every load as well as on changes, so the message is refreshed even when a
            // rebuild leaves nothing selected.
            DisplayOutputMessages(InitializeTotalVisibleSelectedItems());
        }

        /// <summary>
        /// Keeps the expanded state in the configuration, so a rebuilt tree opens the same rows.
        /// </summary>
        private void OnExpandedChanged(DownloadAndInstallViewModel row, bool isExpanded)
        {
            // Only product, variant and hardware rows keep their state. Item rows and group rows
            // match no case, so group rows start in their default state after a rebuild.
            switch (row.Tag)
            {
                case PCMProducts product: product.IsExpanded = isExpanded; break;
                case SABProducts product: product.IsExpanded = isExpanded; break;
                case IEDProducts product: product.IsRecommendedProductExpanded = isExpanded; break;
                case IEDVariants variant: variant.IsRecommendedVariantExpanded = isExpanded; break;
                case IEDHardware hardware: hardware.IsRecommendedHardwareExpanded = isExpanded; break;
            }
        }

        /// <summary>
        /// Downloads the selected updates, and installs them unless only a download is asked for;
        /// the main window follows the job.
        /// </summary>
        private void DownloadProductUpdates(bool isDownloadOnly)
        {
            // Passes the same five objects the tree writes its flags into. A null configuration is
            // passed on as null.
            UpdateMangerMainForm.RecommendedUpdatesManager.DownloadAndInstall(isDownloadOnly, _pcmProductConfiguration, _sabProductConfiguration, _pcmConnPackDependencyMatrixConfiguration, _generalProductUpdatesConfiguration, _updateManagerUpdatesConfiguration);
        }

        /// <summary>
        /// The categories map onto kinds of updates: software packages are PCM600 updates, hot
        /// fixes are SAB600 updates, languages are those of the IED products, and prerequisites are
        /// the general and update manager updates.
        /// </summary>
        private bool GetIsSoftwarePackagesSelected()
        {
            return IsAnyPCMUpdateSelected();
        }

        private bool GetIsHotFixesSelected()
        {
            // Unlike the PCM600 check, this one tests for a missing configuration before asking.
            return _sabProductConfiguration != null && IsAnySABUpdateSelected();
        }

        private bool GetIsSelectedLanguages()
        {
            // Any stops at the first product with a selected language. A missing configuration or
            // product list gives false.
            return _pcmConnPackDependencyMatrixConfiguration != null && _pcmConnPackDependencyMatrixConfiguration.Products != null && _pcmConnPackDependencyMatrixConfiguration.Products.Any(IsIEDLanguagesSelected);
        }

        private bool GetIsPrerequisitesSelected()
        {
            return IsAnyGeneralUpdateSelected() || IsAnyUpdateManagerUpdateSelected();
        }

        private bool IsProductUpdateSelected(IEDProducts iedProduct)
        {
            return IsIEDProductItemsSelected(iedProduct);
        }

        /// <summary>
        /// True when a module or a documentation, preconfiguration or ACT template item of any
        /// hardware of the product is selected.
        /// </summary>
        private bool IsAnyVariantUpdateSelected(IEDProducts iedProduct)
        {
            // Hardware without a list is skipped. A module counts only while it is not installed;
            // all other content is judged by IsHardwareContentSelected.
            return iedProduct.Variants.Where(v => v.HardwareVersion != null).SelectMany(v => v.HardwareVersion)
                .Any(h => IsHardwareContentSelected(h) || (h.VariantVersions != null && h.VariantVersions.Any(v => v.IsRecommendedVariantVersionSelected && !v.IsInstalled)));
        }

        private bool IsACTTemplateItemSelected(IEDACTTemplate actTemplate)
        {
            // An installed template never counts, whatever its selection flag says.
            return !actTemplate.IsInstalled && actTemplate.IsSelectedInRecommendedUpdates;
        }

        #endregion

        #region Sizes and counts

        private double GetTotalSizeFromProductLanguages(IEDVersionLanguages[] languages)
        {
            // Only languages that pass IsLocaleStatusSelectedCheckPassed count. For example, two
            // passing add-ons of 10 and 15 give 25.
            return (languages ?? new IEDVersionLanguages[0]).Where(IsLocaleStatusSelectedCheckPassed).Sum(l => (double)l.LanguageAddOn.Size);
        }

        /// <summary>
        /// The selected connectivity packages and the selected languages that come with them.
        /// </summary>
        private double GetTotalSizeInsertedIEDConnItems(IEDConnPack[] connPacks)
        {
            // For example, a selected, uninstalled package of 40 whose languages give 25 adds 65.
            // An installed package adds only its 25 of languages, since those are summed
            // separately.
            return (connPacks ?? new IEDConnPack[0]).Sum(c => (c.IsSelectedInRecommended && !c.IsInstalled && c.ConnPack != null ? c.ConnPack.Size : 0) + GetTotalSizeFromProductLanguages(c.Languages));
        }

        /// <summary>
        /// Adds the size of a template listed with a hardware to its variant's total.
        /// </summary>
        private void CalculateTotalSizeToParent(IEDVariants variant, IEDACTTemplate actTemplate, DownloadAndInstallViewModel viewModel)
        {
            // A template row marked IgnoreSizeForParent leaves the variant total unchanged.
            if (!viewModel.IgnoreSizeForParent)
            {
                variant.TotalVariantSize += actTemplate.ACTTemplate.Size;
            }
        }

        /// <summary>
        /// Adds the size of a language add-on to the product's total when it comes with the
        /// complete installer, and to its variant's total otherwise.
        /// </summary>
        private void CalculateTotalSizeToParent(IEDProducts product, IEDVariants variant, IEDVersionLanguages language, DownloadAndInstallViewModel viewModel, bool isCompletePackage)
        {
            // Each language is added to exactly one of the two totals, never to both.
            if (isCompletePackage)
            {
                product.TotalIEDConnPackLangAddOnSize += language.LanguageAddOn.Size;
            }
            else
            {
                variant.TotalVariantSize += language.LanguageAddOn.Size;
            }
        }

        /// <summary>
        /// The complete installer is needed while no connectivity package of the product is
        /// installed, or, for one hardware, while none of it is.
        /// </summary>
        private bool GetCompleteInstallerRequired(IEDProducts product, IEDHardware hardware)
        {
            // When a hardware is given, the product's packages are not consulted: a hardware
            // neither installed nor partly installed needs the complete installer. Without a
            // hardware, a null package list or a list with no installed package means it is
            // needed.
            if (hardware != null)
            {
                return !hardware.IsInstalled && !hardware.IsPartlyInstalled;
            }

            return product.IEDConnPack == null || !product.IEDConnPack.Any(c => c.IsInstalled);
        }

        private void CreateDownloadAndInstallViewModel(DownloadAndInstallViewModel downloadAndInstallViewModel, bool isDownloaded, bool isCompletePackage)
        {
            // Forwards both flags unchanged; isCompletePackage tells the checkbox setup that the
            // row stands for the complete installer.
            SetCheckBoxStatusForMaterial(downloadAndInstallViewModel, isDownloaded, isCompletePackage);
        }

        private void SetCSAProductDownloadStatus(IEDProducts iedProduct, ref bool isDownloaded)
        {
            // The earlier value is overwritten, not combined with the new result.
            isDownloaded = IsAnyConnPackDownloadedNotInstalled(iedProduct);
        }

        /// <summary>
        /// A module of the hardware is downloaded and not yet installed.
        /// </summary>
        private void SetTDSVariantDownloadStatus(IEDHardware iedHardware, ref bool isDownloaded)
        {
            // Overwrites the earlier value. A module that is downloaded but already installed does
            // not count.
            isDownloaded = iedHardware.VariantVersions.Any(v => v.IsDownloaded && !v.IsInstalled);
        }

        /// <summary>
        /// Selected connectivity packages, modules and languages of the IED product.
        /// </summary>
        private int GetIncludesSelectedCount(IEDProducts product)
        {
            // For example, one selected uninstalled package, two selected modules of which one is
            // installed, and three passing languages give 1 + 1 + 3 = 5.
            IEnumerable<IEDConnPack> connPacks = product.IEDConnPack ?? new IEDConnPack[0];
            IEnumerable<IEDVariantsVersion> versions = GetHardware(product).SelectMany(h => h.VariantVersions ?? new IEDVariantsVersion[0]);
            return connPacks.Count(c => c.IsSelectedInRecommended && !c.IsInstalled)
                + versions.Count(v => v.IsRecommendedVariantVersionSelected && !v.IsInstalled)
                + (product.Languages ?? new IEDVersionLanguages[0]).Concat(connPacks.SelectMany(c => c.Languages ?? new IEDVersionLanguages[0])).Count(IsLocaleStatusSelectedCheckPassed);
        }

        private int GetpreConfigurationSelectedCount(IEDProducts product)
        {
            // Counts the product's own preconfigurations plus those of every hardware of every
            // variant, as long as they pass IsPreConfigurationStatusNotInstalledCheckPassed.
            return (product.PreConfigurationItems ?? new IEDPreConfiguration[0]).Concat(GetHardware(product).SelectMany(h => h.PreConfigurationItems ?? new IEDPreConfiguration[0]))
                .Count(IsPreConfigurationStatusNotInstalledCheckPassed);
        }

        private int GetACTTemplateSelectedCount(IEDProducts product)
        {
            // While IsACTTemplateSelected is false, the count is 0 whatever the items say.
            return !IsACTTemplateSelected ? 0 : (product.ACTTemplateItems ?? new IEDACTTemplate[0]).Concat(GetHardware(product).SelectMany(h => h.ACTTemplateItems ?? new IEDACTTemplate[0]))
                .Count(IsACTTemplateItemSelected);
        }

        private static IEnumerable<IEDHardware> GetHardware(IEDProducts product)
        {
            // Flattens the hardware of all variants, reading null lists as empty. Hardware is
            // included whether supported or not.
            return (product.Variants ?? new IEDVariants[0]).SelectMany(v => v.HardwareVersion ?? new IEDHardware[0]);
        }

        /// <summary>
        /// Selected documentation of the IED products.
        /// </summary>
        int MaterialSelectedcount
        {
            get
            {
                // Covers the product-level and per-hardware documentation of every product; a
                // missing configuration or list gives 0.
                return _pcmConnPackDependencyMatrixConfiguration == null || _pcmConnPackDependencyMatrixConfiguration.Products == null ? 0 : _pcmConnPackDependencyMatrixConfiguration.Products
                    .SelectMany(p => (p.DocumentationItems ?? new IEDDocumentation[0]).Concat(GetHardware(p).SelectMany(h => h.DocumentationItems ?? new IEDDocumentation[0])))
                    .Count(IsMLStatusNotInstalledCheckPassed);
            }
        }

        /// <summary>
        /// Selected general updates and update manager updates.
        /// </summary>
        int ConveniencePackageSelectedcount
        {
            get
            {
                // Each half is 0 when its configuration or list is missing. For example, two
                // selected uninstalled general updates and one such update manager update give 3.
                return (_generalProductUpdatesConfiguration == null || _generalProductUpdatesConfiguration.Products == null ? 0 : _generalProductUpdatesConfiguration.Products.Count(p => p.IsSelected && !p.IsInstalled))
                    + (_updateManagerUpdatesConfiguration == null || _updateManagerUpdatesConfiguration.Products_V2 == null ? 0 : _updateManagerUpdatesConfiguration.Products_V2.Count(p => p.IsSelectedInSoftwareUpdates && !p.IsInstalled));
            }
        }

        /// <summary>
        /// Selected hotfixes, language hotfixes, language add-ons and add-ons of SAB600.
        /// </summary>
        int AddOnSelectedcount
        {
            get
            {
                if (_sabProductConfiguration == null || _sabProductConfiguration.Products == null)
                {
                    return 0;
                }

                // Counts over every product in the configuration, and each item only while it is
                // selected and not installed. For example, one hotfix and two add-ons selected
                // give 3.
                return _sabProductConfiguration.Products.Sum(p => (p.SABProductHotFixes ?? new SABProductHotFix[0]).Count(h => h.IsSelected && !h.IsInstalled)
                    + (p.SABProductHotFixes ?? new SABProductHotFix[0]).SelectMany(h => h.LangAddonHotFixes ?? new SABLanguageAddOnHotFix[0]).Count(h => h.IsSelected && !h.IsInstalled)
                    + (p.SABProductLanguageAddOns ?? new SABProductLanguageAddOn[0]).Count(a => a.IsSelected && !a.IsInstalled && SelectedLanguages.Contains(a.ProductLanguageAddOn))
                    + (p.SABProductAddOns ?? new SABProductAddOn[0]).Count(a => a.IsSelected && !a.IsInstalled));
            }
        }

        #endregion
    }
}
