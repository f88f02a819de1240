/*
 * Item container for MultiColumnTreeView. Each item keeps a reference to the owning tree, takes
 * its style from the tree's resource dictionary, and binds expansion, checkbox, text, visibility
 * and disabled-style properties to data paths the tree names. Child containers are created through
 * GetContainerForItemOverride with this item as parent node, which gives Level its depth. When the
 * item's generator has produced child containers, or an item's selection changes, sibling
 * containers recompute IsLastVisibleItem so the style can drop the root-node line of the last
 * visible sibling. Keyboard, expand and collapse actions are forwarded to commands on the checkbox
 * or the tree, and Dispose detaches the generator handlers.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerUI.UserControls;

namespace DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerUI
{
    public class MultiColumnTreeViewItem : TreeViewItem, IDisposable
    {
        #region Variables

        /// <summary>
        /// Owning tree. It supplies the style dictionary, binding paths, expand and collapse
        /// commands and row colouring, and is passed on to every child container.
        /// </summary>
        MultiColumnTreeView _tree;
        bool _disposed = false;
        /// <summary>
        /// Cached depth; -1 means it has not been computed yet.
        /// </summary>
        private int _levelNumber = -1;
        MultiColumnTreeViewItem _parentNode;

        #endregion

        #region Properties
        public bool? IsChecked
        {
            get { return (bool?)this.GetValue(IsCheckedProperty); }
            set { this.SetValue(IsCheckedProperty, value); }
        }

        public Visibility CheckBoxVisibility
        {
            get { return (Visibility)this.GetValue(CheckBoxVisibilityProperty); }
            set { this.SetValue(CheckBoxVisibilityProperty, value); }
        }

        public bool CheckBoxEnabled
        {
            get { return (bool)this.GetValue(CheckBoxEnabledProperty); }
            set { this.SetValue(CheckBoxEnabledProperty, value); }
        }

        public string Text
        {
            get { return (string)this.GetValue(TextProperty); }
            set { this.SetValue(TextProperty, value); }
        }

        /// <summary>
        /// Outside code can only read this value. Writes go through the private key, so only this
        /// class and subclasses can set it.
        /// </summary>
        public bool IsLastVisibleItem
        {
            get { return (bool)this.GetValue(IsLastVisibleItemProperty); }
            protected set { this.SetValue(IsLastVisibleItemPropertyKey, value); }
        }

        public bool DisabledStyle
        {
            get { return (bool)this.GetValue(DisabledStyleProperty); }
            set { this.SetValue(DisabledStyleProperty, value); }
        }

        public int Level
        {
            get
            {
                // Computed on first read and then cached. A root item (no parent node) gets 0, its
                // child 1, a grandchild 2, each by one recursive read up the parent chain.
                if (_levelNumber == -1)
                {
                    _levelNumber = (ParentNode == null) ? 0 : (ParentNode.Level + 1);
                }

                return _levelNumber;
            }
        }
        public MultiColumnTreeViewItem ParentNode
        {
            get { return _parentNode; }
            private set
            {
                _parentNode = value;
            }
        }
        #endregion

        #region Dependency Properties

        public static readonly DependencyProperty IsCheckedProperty;
        public static readonly DependencyProperty CheckBoxVisibilityProperty;
        public static readonly DependencyProperty CheckBoxEnabledProperty;
        public static readonly DependencyProperty TextProperty;
        public static readonly DependencyProperty DisabledStyleProperty;

        // Dependency Property for readonly values, because we must change the values of them from the C# Side
        private static readonly DependencyPropertyKey IsLastVisibleItemPropertyKey;
        public static readonly DependencyProperty IsLastVisibleItemProperty;

        #endregion

        #region Constructors
        /// <summary>
        /// Root-level container: it has no parent node, so Level is 0.
        /// </summary>
        public MultiColumnTreeViewItem(MultiColumnTreeView tree)
        {
            setupMultiColumnTreeViewItem(tree);
        }

        /// <summary>
        /// Child container: node becomes ParentNode and determines Level.
        /// </summary>
        public MultiColumnTreeViewItem(MultiColumnTreeView tree, MultiColumnTreeViewItem node)
        {
            setupMultiColumnTreeViewItem(tree, node);
        }
        /// <summary>
        /// The finalizer calls Dispose(false), which skips detaching the generator handlers and
        /// only marks the item as disposed.
        /// </summary>
        ~MultiColumnTreeViewItem()
        {
            Dispose(false);
        }

        #endregion

        #region Public Functions

        /// <summary>
        /// Helper function to change some property from outside, 
        /// and ensure, that the TreeViewItem will refresh the new property.
        /// The Problem was the TreeViewItem doesn't refresh the settings, when we change it
        /// from the outside
        /// </summary>
        public void RefreshTreeItemProperties()
        {
            // Only IsLastVisibleItem is recomputed, and only for this item.
            setVisibilityForLastRootNode();
        }

        #endregion

        static MultiColumnTreeViewItem()
        {
            // Defaults are: checked, checkbox visible and enabled, empty text, disabled style off.
            // SetUpBindings replaces any of them for which the tree names a path.
            IsCheckedProperty = DependencyProperty.Register("IsChecked", typeof(bool?), typeof(MultiColumnTreeViewItem), new PropertyMetadata(true));
            CheckBoxVisibilityProperty = DependencyProperty.Register("CheckBoxVisibility", typeof(Visibility), typeof(MultiColumnTreeViewItem), new PropertyMetadata(Visibility.Visible));
            CheckBoxEnabledProperty = DependencyProperty.Register("CheckBoxEnabled", typeof(bool), typeof(MultiColumnTreeViewItem), new PropertyMetadata(true));
            TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(MultiColumnTreeViewItem), new PropertyMetadata(""));
            DisabledStyleProperty = DependencyProperty.Register("DisabledStyle", typeof(bool), typeof(MultiColumnTreeViewItem), new PropertyMetadata(false));
            IsLastVisibleItemPropertyKey = DependencyProperty.RegisterReadOnly("IsLastVisibleItem", typeof(bool), typeof(MultiColumnTreeViewItem), new PropertyMetadata(false));
            // The public property is taken from the key, so styles and triggers can read it while
            // only the holder of the key can write it.
            IsLastVisibleItemProperty = IsLastVisibleItemPropertyKey.DependencyProperty;

            // Theme style lookup uses this type as its key; the instance setup then sets Style
            // explicitly from the tree's dictionary.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(MultiColumnTreeViewItem), new FrameworkPropertyMetadata(typeof(MultiColumnTreeViewItem)));
        }

        #region IDisposable

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this); ;
        }

        protected virtual void Dispose(bool disposing)
        {
            // A second Dispose call does nothing.
            if (_disposed)
                return;

            if (disposing)
            {
                detachEvents();
            }

            _disposed = true;
        }

        #endregion

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            // Only IsSelected changes are handled, matched by property name.
            if (e.Property.Name == "IsSelected")
            {

                // The parent items control is the tree for a root item, or the parent item for a
                // child. The method returns early while this container is not inside one.
                var itemsControl = ItemsControlFromItemContainer(this);
                if (itemsControl == null)
                    return;

                // Every sibling, this one included, recomputes its last-visible flag. Items that
                // have no generated container of this type are skipped.
                foreach (var item in itemsControl.Items)
                {
                    if (!(itemsControl.ItemContainerGenerator.ContainerFromItem(item) is MultiColumnTreeViewItem
                     itemContainer))
                        continue;
                    itemContainer.setVisibilityForLastRootNode();
                }

                // After that, the owning tree recolours its alternating rows.
                _tree.SetUpRowAlternationColor();
            }
        }

        /// <summary>
        /// Children get containers of this class bound to the same tree, with this item as parent,
        /// so the tree settings and the depth carry down each level. Without a tree this throws.
        /// </summary>
        protected override DependencyObject GetContainerForItemOverride()
        {
            if (_tree != null)
                return new MultiColumnTreeViewItem(_tree, this);
            else
                throw new ArgumentNullException("parameter _tree is null!");
        }

        /// <summary>
        /// Data items that already are containers of this type are used as they are.
        /// </summary>
        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is MultiColumnTreeViewItem;
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);

            //If the TreeItem is checkable and the user has used 
            //the keyboard to check or uncheck the treeitem, check or uncheck it.
            //If the item has child nodes, they are also checked/unchecked as well.

            var cb = MultiColumnTreeViewHelpers.GetVisualChild<CheckBox>(this);

            // Space toggles the checkbox found in the visual tree: null becomes true, otherwise
            // the value is inverted, e.g. true becomes false. The checkbox's command then runs
            // with the checkbox's DataContext. A hidden or disabled checkbox is not toggled. When
            // the checkbox has no command, the method returns before marking the key handled; in
            // every other Space case the key is marked handled.
            if (e.Key == Key.Space)
            {
                if (cb != null && CheckBoxVisibility == Visibility.Visible)
                    if (CheckBoxEnabled)
                    {
                        var cmd = cb.Command;
                        if (cmd == null)
                            return;

                        cb.IsChecked = (cb.IsChecked == null ? true : !cb.IsChecked);

                        // Setting IsChecked from code does not run the checkbox's command, so it
                        // is executed here explicitly.
                        cmd.Execute(cb.DataContext);
                    }

                e.Handled = true;
            }
            else if (e.Key == Key.Enter)
            {
                // Enter toggles expansion. When an expansion path is bound, the TwoWay binding
                // writes the new state back to the data item.
                IsExpanded = !IsExpanded;
                e.Handled = true;
            }
        }

        protected override void OnExpanded(RoutedEventArgs e)
        {
            base.OnExpanded(e);

            // Passes the expanded row's data item to the tree's RowExpanded command without
            // consulting CanExecute.
            _tree.RowExpanded.Execute(this.DataContext);
        }

        protected override void OnCollapsed(RoutedEventArgs e)
        {
            base.OnCollapsed(e);

            // Same as expansion: the data item goes to RowCollapsed without a CanExecute check.
            _tree.RowCollapsed.Execute(this.DataContext);
        }

        #region Private Functions

        /// <summary>
        /// This function checks for every generated child TreeViewItem if it is the last visible one,
        /// because the last "visible" TreeViewItem should not show a RootNode Line.
        /// </summary>
        private void updateTreeItemLastVisible(ItemContainerGenerator container)
        {
            //check if the child items are generated
            if (container?.Items?.Count > 0)
            {
                // Walks all data items of the generator. Items without a generated container of
                // this type are skipped.
                foreach (var item in container.Items)
                {
                    var treeViewItem = container.ContainerFromItem(item) as MultiColumnTreeViewItem;
                    if (treeViewItem == null)
                        continue;
                    treeViewItem.setVisibilityForLastRootNode();
                }
            }
        }
        private void setupMultiColumnTreeViewItem(MultiColumnTreeView tree, MultiColumnTreeViewItem node = null)
        {
            _tree = tree;

            // The tree must be non-null here, because its dictionary and binding paths are read
            // straight away.
            Style = _tree.ResourceDictionary["MultiColumnTreeViewItemStyle"] as Style;

            // Both generator events lead to the same last-visible update. They are subscribed here
            // and removed again in detachEvents.
            this.ItemContainerGenerator.ItemsChanged += ItemContainerGenerator_ItemsChanged;
            ParentNode = node;
            SetUpBindings();

            this.ItemContainerGenerator.StatusChanged += itemContainerGenerator_StatusChangedHandler;
        }

        private void itemContainerGenerator_StatusChangedHandler(object sender, EventArgs e)
        {
            // Only the ContainersGenerated status triggers the update, because the child
            // containers are looked up from the generator.
            switch (this.ItemContainerGenerator.Status)
            {
                case GeneratorStatus.ContainersGenerated:
                    updateTreeItemLastVisible(this.ItemContainerGenerator);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// This event is triggered when a child Item is generated
        /// 
        /// We need this event to check if the TreeViewItem(this) is the last visible item
        /// </summary>
        private void ItemContainerGenerator_ItemsChanged(object sender, ItemsChangedEventArgs args)
        {
            switch (this.ItemContainerGenerator.Status)
            {
                case GeneratorStatus.ContainersGenerated:
                    updateTreeItemLastVisible(this.ItemContainerGenerator);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// This function updates the value of the dependency Property "IsLastVisibleItem".
        /// This dependency property has an effect on the style.
        /// When not the last visible the RootNode Line has an style or else not.
        /// </summary>
        private void setVisibilityForLastRootNode()
        {
            int index = default;
            int i = default;

            // Example: siblings A, B and C, with C collapsed. For B, index 1 is not the last index
            // (2), so the loop checks C, finds it not visible, and runs out, which leaves B as the
            // last visible item (true). For A, the next sibling B is visible, so A gets false. A
            // hidden item always gets false.
            if (this.Visibility == Visibility.Visible) //Check if the TreeViewItem is visible
            {
                //Get the ItemsControl from that TreeViewItem
                var itemsControl = ItemsControlFromItemContainer(this);

                //Get the Index of this TreeViewItem
                index = itemsControl.ItemContainerGenerator.IndexFromContainer(this);

                //If the TreeViewItem is the last child => IsLastVisibleItem = true
                if (index == itemsControl.Items.Count - 1)
                {
                    //Set the flag, that this TreeViewItem is last visible Item
                    IsLastVisibleItem = true;
                    return;
                }

                //Try to find the next visible TreeViewItem
                i = index + 1;
                // Siblings without a generated container are skipped, not counted as visible.
                while (i < itemsControl.Items.Count)
                {
                    var nextSibling = itemsControl.ItemContainerGenerator.ContainerFromItem(itemsControl.Items[i])
                        as MultiColumnTreeViewItem;

                    if (nextSibling == null)
                    {
                        i += 1;
                        continue;
                    }

                    if (nextSibling.Visibility == Visibility.Visible)
                    {
                        //next Item is visible que is not last visible item
                        //turn the flag "IsLastVisible" => false
                        IsLastVisibleItem = false;
                        return;
                    }

                    i += 1;
                }

                //If not found, then this TreeViewItem is last visible Item on that Level
                IsLastVisibleItem = true;
            }
            else
            {
                IsLastVisibleItem = false;
            }
        }


        /// <summary>
        /// A binding is added only when the tree provides a non-blank path. Each path is resolved
        /// against this item's DataContext, and every binding is TwoWay. Without a path, the
        /// property keeps its registered default.
        /// </summary>
        private void SetUpBindings()
        {
            if (!String.IsNullOrWhiteSpace(_tree.TreeItemExpandedPath))
            {
                SetBinding(TreeViewItem.IsExpandedProperty,
                    new Binding(_tree.TreeItemExpandedPath)
                    { Mode = BindingMode.TwoWay }
                    );
            }

            if (!String.IsNullOrWhiteSpace(_tree.TreeItemCheckBoxVisibilityPath))
            {
                SetBinding(MultiColumnTreeViewItem.CheckBoxVisibilityProperty,
                    new Binding(_tree.TreeItemCheckBoxVisibilityPath)
                    { Mode = BindingMode.TwoWay }
                    );
            }

            if (!String.IsNullOrWhiteSpace(_tree.TreeItemCheckBoxEnabledPath))
            {
                SetBinding(MultiColumnTreeViewItem.CheckBoxEnabledProperty,
                    new Binding(_tree.TreeItemCheckBoxEnabledPath)
                    { Mode = BindingMode.TwoWay }
                    );
            }

            if (!String.IsNullOrWhiteSpace(_tree.TreeItemCheckBoxCheckedPath))
            {
                SetBinding(MultiColumnTreeViewItem.IsCheckedProperty,
                    new Binding(_tree.TreeItemCheckBoxCheckedPath)
                    { Mode = BindingMode.TwoWay }
                );
            }

            if (!String.IsNullOrWhiteSpace(_tree.TextPropertyPath))
            {
                SetBinding(MultiColumnTreeViewItem.TextProperty,
                    new Binding(_tree.TextPropertyPath)
                    { Mode = BindingMode.TwoWay }
                    );
            }

            if (!String.IsNullOrWhiteSpace(_tree.TreeItemVisiblePath))
            {
                // Binding Visibility lets the data hide rows, and the last-visible calculation
                // reads that visibility.
                SetBinding(TreeViewItem.VisibilityProperty,
                    new Binding(_tree.TreeItemVisiblePath)
                    { Mode = BindingMode.TwoWay }
                    );
            }
            if (!String.IsNullOrWhiteSpace(_tree.TreeItemDisabledStylePath))
            {
                SetBinding(MultiColumnTreeViewItem.DisabledStyleProperty,
                    new Binding(_tree.TreeItemDisabledStylePath)
                    { Mode = BindingMode.TwoWay }
                    );
            }

        }

        private void detachEvents()
        {
            // Only the generator events are removed; the bindings set in SetUpBindings stay in
            // place.
            if (this.ItemContainerGenerator != null)
            {
                this.ItemContainerGenerator.ItemsChanged -= ItemContainerGenerator_ItemsChanged;
                this.ItemContainerGenerator.StatusChanged -= itemContainerGenerator_StatusChangedHandler;
            }
        }

        #endregion
    }
}
