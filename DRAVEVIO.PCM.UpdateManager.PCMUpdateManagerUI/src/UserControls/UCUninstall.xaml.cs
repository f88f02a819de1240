/*
 * Builds a tree from the dependency matrix: product nodes, under them connectivity packages (with
 * their language add-ons as a third level), then the product's languages, documentation,
 * preconfigurations and ACT templates, keeping only entries whose ShowInUninstallTab is set. On a
 * button click the tick state of every node is written back onto the matrix entry in its Tag, and
 * the same matrix is then handed to the online connectivity package manager together with which
 * button was pressed.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL.Configurations;

namespace DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerUI.UserControls
{
    /// <summary>
    /// The uninstall screen: lists the installed connectivity packages and add-ons of each IED
    /// product that can be removed silently, and uninstalls the ticked ones, with or without
    /// deleting their downloaded files.
    /// </summary>
    public partial class UCUninstall : BaseUserControl
    {
        #region Member Variables

        private PCMConnPackDependencyMatrixConfiguration mDependencyMatrix;

        #endregion

        #region Constructor

        public UCUninstall(PCMConnPackDependencyMatrixConfiguration dependencyMatrix, UpdateManager inputUpdateManager) : base(inputUpdateManager)
        {
            // The collection exists before InitializeComponent and the DataContext assignment, and
            // Initialize only clears and refills it, so the tree stays bound to this one instance.
            this.UninstallItems = new ObservableCollection<DataGridTreeViewModel>();
            this.InitializeComponent();
            this.TvUpdateManager.DataContext = this;
            this.Initialize(dependencyMatrix);
        }

        #endregion

        #region Public Properties

        public ObservableCollection<DataGridTreeViewModel> UninstallItems { get; private set; }

        #endregion

        #region Methods

        /// <summary>
        /// Builds the list again from the dependency matrix, whose items know whether they are
        /// installed.
        /// </summary>
        public void Initialize(PCMConnPackDependencyMatrixConfiguration dependencyMatrix)
        {
            // Stored even when null, because UninstallClick passes this field on unchanged.
            this.mDependencyMatrix = dependencyMatrix;
            // Clearing before the null check means a null matrix or product list leaves an empty
            // list, not the previous one.
            this.UninstallItems.Clear();
            if (dependencyMatrix == null || dependencyMatrix.Products == null)
            {
                return;
            }

            foreach (IEDProducts product in dependencyMatrix.Products)
            {
                DataGridTreeViewModel productNode = new DataGridTreeViewModel { Text = product.IEDType, Tag = product };
                // A null pack array counts as empty; a pack without ConnPack is shown by its
                // Version text instead.
                foreach (IEDConnPack connPack in (product.IEDConnPack ?? new IEDConnPack[0]).Where(pack => pack.ShowInUninstallTab))
                {
                    DataGridTreeViewModel connPackNode = AddItem(productNode, connPack, connPack.ConnPack?.Name ?? connPack.Version);
                    AddItems(connPackNode, connPack.Languages, language => language.ShowInUninstallTab, language => language.LanguageAddOn.Name);
                }

                AddItems(productNode, product.Languages, language => language.ShowInUninstallTab, language => language.LanguageAddOn.Name);
                AddItems(productNode, product.DocumentationItems, documentation => documentation.ShowInUninstallTab, documentation => documentation.Documentation.Name);
                AddItems(productNode, product.PreConfigurationItems, preConfiguration => preConfiguration.ShowInUninstallTab, preConfiguration => preConfiguration.PreConfiguration.Name);
                AddItems(productNode, product.ACTTemplateItems, actTemplate => actTemplate.ShowInUninstallTab, actTemplate => actTemplate.ACTTemplate.Name);
                // A product whose entries all have ShowInUninstallTab false ends up with zero
                // children and is not listed at all.
                if (productNode.Children.Count > 0)
                {
                    this.UninstallItems.Add(productNode);
                }
            }
        }

        private static DataGridTreeViewModel AddItem(DataGridTreeViewModel parentNode, object item, string text)
        {
            DataGridTreeViewModel node = new DataGridTreeViewModel { Text = text, Tag = item };
            parentNode.AddChild(node);
            return node;
        }

        private static void AddItems<T>(DataGridTreeViewModel parentNode, IEnumerable<T> items, System.Func<T, bool> isShown, System.Func<T, string> text)
        {
            // A null sequence counts as empty, and only items passing isShown become child nodes.
            foreach (T item in (items ?? Enumerable.Empty<T>()).Where(isShown))
            {
                AddItem(parentNode, item, text(item));
            }
        }

        /// <summary>
        /// Marks each listed item for uninstall when it is ticked, and unmarks it otherwise.
        /// </summary>
        private static void MarkForUninstall(DataGridTreeViewModel node)
        {
            // Comparing with true makes every state other than true, such as a null one, count as
            // unticked.
            bool isSelected = node.IsChecked == true;
            // Product nodes carry IEDProducts, which matches no case, so they are only walked
            // through. Unticked items are set to false, clearing marks left by an earlier click.
            switch (node.Tag)
            {
                case IEDConnPack connPack:
                    connPack.IsSelectedInUninstall = isSelected;
                    break;
                case IEDVersionLanguages language:
                    language.IsSelectedInUninstall = isSelected;
                    break;
                case IEDDocumentation documentation:
                    documentation.IsSelectedInUnInstall = isSelected;
                    break;
                case IEDPreConfiguration preConfiguration:
                    preConfiguration.IsSelectedInUnInstall = isSelected;
                    break;
                case IEDACTTemplate actTemplate:
                    actTemplate.IsSelectedInUnInstall = isSelected;
                    break;
            }

            // Recursion reaches the language nodes that sit below a package node.
            foreach (DataGridTreeViewModel childNode in node.Children)
            {
                MarkForUninstall(childNode);
            }
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Uninstall keeps the downloaded files; Uninstall &amp; Delete removes them too.
        /// </summary>
        private void UninstallClick(object sender, RoutedEventArgs e)
        {
            foreach (DataGridTreeViewModel productNode in this.UninstallItems)
            {
                MarkForUninstall(productNode);
            }

            // The matrix now carries the selections just written. The flag is true only when the
            // sender is btnUninstall; any other sender passes false.
            this.UpdateMangerMainForm.OnlineConnPackManager.UninstallAndDelete(this.mDependencyMatrix, sender == this.btnUninstall);
        }

        #endregion
    }
}
