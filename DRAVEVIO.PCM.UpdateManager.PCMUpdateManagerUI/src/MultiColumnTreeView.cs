/*
 * A WPF TreeView subclass that lines its rows up under a shared GridViewColumnCollection and takes
 * its look from a XAML resource dictionary in its own assembly. Its item containers are
 * MultiColumnTreeViewItem instances. When container generation completes, rows are re-striped and
 * each top-level container refreshes its properties. Commands for check, expand, collapse and
 * combo-box changes raise the control's events, and expand or collapse also re-stripes the rows.
 * After Loaded, the header scroll viewer follows the body's horizontal offset and viewport width,
 * columns scale with the control's width, and Dispose unhooks those handlers.
 */
using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerInterfaces;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Threading;

namespace DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerUI.UserControls
{
    /// <summary>
    /// TreeView control. Minimum implementation of a grid control
    /// </summary>
    public class MultiColumnTreeView : TreeView, IDisposable
    {
        #region Declration
        /// <summary>
        /// Defaults to true and has no change callback, so this class does nothing itself when the
        /// value changes.
        /// </summary>
        public static readonly DependencyProperty ShowCheckBoxProperty =
            DependencyProperty.Register("ShowCheckBox", typeof(bool), typeof(MultiColumnTreeView)
            , new PropertyMetadata(true));

        public static readonly DependencyProperty ShowLinesProperty =
            DependencyProperty.Register("ShowLines", typeof(bool), typeof(MultiColumnTreeView)
            , new PropertyMetadata(true));

        public static readonly DependencyProperty CellBorderThicknessProperty =
            DependencyProperty
            .Register(
                "CellBorderThickness",
                typeof(Thickness),
                typeof(MultiColumnTreeView),
                new PropertyMetadata(new Thickness(0)));

        public static readonly DependencyProperty CellBorderBrushProperty =
            DependencyProperty
            .Register(
                "CellBorderBrush",
                typeof(Brush),
                typeof(MultiColumnTreeView),
                new PropertyMetadata(Brushes.Transparent)
                );

        /// <summary>
        /// Even rows always get Brushes.White, so with this default of White no striping shows
        /// until another brush is set; a change re-stripes through AlternationColorChanged.
        /// </summary>
        public static readonly DependencyProperty AlternationColorProperty =
          DependencyProperty
          .Register(
              "AlternationColor",
              typeof(Brush),
              typeof(MultiColumnTreeView),
              new PropertyMetadata(Brushes.White, AlternationColorChanged)
              );

        /// <summary>
        /// Created on first read of Columns and reused after that.
        /// </summary>
        private GridViewColumnCollection _columns;
        /// <summary>
        /// Found by name in the visual tree on Loaded; stays null until then, or if the template
        /// has no element with that name.
        /// </summary>
        private ScrollViewer _headerScrollViewer;
        private ScrollViewer _bodyScrollViewer;
        /// <summary>
        /// Makes Dispose(bool) run its work at most once.
        /// </summary>
        private bool _isdisposed = false;
        /// <summary>
        /// Loaded in the constructor; the as-cast yields null if the XAML root is not a
        /// ResourceDictionary, and the Style lookup that follows would then throw.
        /// </summary>
        private readonly ResourceDictionary _resourceDictionary;
        public ResourceDictionary ResourceDictionary { get => _resourceDictionary; }
        #endregion Declration

        #region Properties
        public bool ShowLines
        {
            get => (bool)GetValue(ShowLinesProperty);
            set => SetValue(ShowLinesProperty, value);
        }
        public bool ShowCheckBox
        {
            get => (bool)GetValue(ShowCheckBoxProperty);
            set => SetValue(ShowCheckBoxProperty, value);
        }
        /// <summary>
        /// A plain CLR property, not a dependency property, so it cannot be the target of a binding
        /// or a style setter.
        /// </summary>
        private string _treeItemExpandedPath;
        public string TreeItemExpandedPath { get => _treeItemExpandedPath; set => _treeItemExpandedPath = value; }

        private string _treeItemDisabledStylePath;
        public string TreeItemDisabledStylePath { get => _treeItemDisabledStylePath; set => _treeItemDisabledStylePath = value; }

        private string _treeItemCheckBoxVisibilityPath;
        public string TreeItemCheckBoxVisibilityPath { get => _treeItemCheckBoxVisibilityPath; set => _treeItemCheckBoxVisibilityPath = value; }

        private string _treeItemCheckBoxEnabledPath;
        public string TreeItemCheckBoxEnabledPath { get => _treeItemCheckBoxEnabledPath; set => _treeItemCheckBoxEnabledPath = value; }

        private string _treeItemCheckBoxCheckedPath;
        public string TreeItemCheckBoxCheckedPath { get => _treeItemCheckBoxCheckedPath; set => _treeItemCheckBoxCheckedPath = value; }

        private string _textPropertyPath;
        public string TextPropertyPath { get => _textPropertyPath; set => _textPropertyPath = value; }

        private string _treeItemVisiblePath;
        public string TreeItemVisiblePath { get => _treeItemVisiblePath; set => _treeItemVisiblePath = value; }

        /// <summary>
        /// Has no setter, so callers add columns to the returned instance; an empty collection is
        /// created on first access.
        /// </summary>
        public GridViewColumnCollection Columns
        {
            get
            {
                if (this._columns == null)
                {
                    this._columns = new GridViewColumnCollection();
                }
                return this._columns;
            }
        }
        /// <summary>
        /// Assigned once in the constructor; the private setter keeps outside code from replacing
        /// it.
        /// </summary>
        private TreeViewItemCommand _rowInteractiveCheck;
        public TreeViewItemCommand RowInteractiveCheck { get => _rowInteractiveCheck; private set => _rowInteractiveCheck = value; }

        private TreeViewItemCommand _rowExpanded;
        public TreeViewItemCommand RowExpanded { get => _rowExpanded; private set => _rowExpanded = value; }

        private TreeViewItemCommand _rowCollapsed;
        public TreeViewItemCommand RowCollapsed { get => _rowCollapsed; private set => _rowCollapsed = value; }

        private TreeViewItemCommand _comboBoxSelectionChanged;
        public TreeViewItemCommand ComboBoxSelectionChanged { get => _comboBoxSelectionChanged; private set => _comboBoxSelectionChanged = value; }
        #endregion Properties

        #region Events
        /// <summary>
        /// The event args wrap whatever parameter the matching command was executed with.
        /// </summary>
        public event EventHandler<RowInteractedEventArgs> RowCheckChanged;
        public event EventHandler<RowInteractedEventArgs> RowExpanedOrCollapsed;
        public event EventHandler<RowInteractedEventArgs> ComboboxSelectionChanged;
        #endregion Events

        public Thickness CellBorderThickness
        {
            get => (Thickness)GetValue(CellBorderThicknessProperty);
            set => SetValue(CellBorderThicknessProperty, value);
        }
        public Brush CellBorderBrush
        {
            get => (Brush)GetValue(CellBorderBrushProperty);
            set => SetValue(CellBorderBrushProperty, value);
        }
        public Brush AlternationColor
        {
            get => (Brush)GetValue(AlternationColorProperty);
            set => SetValue(AlternationColorProperty, value);
        }

        /// <summary>
        /// The dictionary must be loaded before Style is read from it, and the command objects
        /// exist before any template can bind to them.
        /// </summary>
        public MultiColumnTreeView()
        {
            RowInteractiveCheck = new TreeViewItemCommand(x =>
            {
                RowCheckChanged?.Invoke(this, new RowInteractedEventArgs(x));
            });
            RowExpanded = new TreeViewItemCommand(x => ExppandedCollapsed(x));
            RowCollapsed = new TreeViewItemCommand(x => ExppandedCollapsed(x));
            ComboBoxSelectionChanged = new TreeViewItemCommand(x =>
            {
                ComboboxSelectionChanged?.Invoke(this, new RowInteractedEventArgs(x));
            });
            this.SetValue(VirtualizingStackPanel.IsVirtualizingProperty, true);
            // Builds a relative pack URI of the form "/AssemblyName;component/path", which
            // resolves the XAML inside the assembly that holds this code.
            Uri resourceLocater =
                new Uri("/"
                + System.Reflection.Assembly.GetExecutingAssembly().GetName().Name
                + ";component/"
                + "Styles/MultiColumnTreeViewStyles/MultiColumnTreeViewStyle.xaml",
                    UriKind.Relative);
            _resourceDictionary = System.Windows.Application.LoadComponent(resourceLocater) as ResourceDictionary;
            this.Style = ResourceDictionary["MultiColumnTreeViewStyle"] as Style;
            // Subscribed here and removed in DetachEventHandlers, so a disposed control no
            // longer restripes.
            this.ItemContainerGenerator.StatusChanged += ItemContainerGenerator_StatusChanged;
            this.SetValue(VirtualizingStackPanel.VirtualizationModeProperty, VirtualizationMode.Recycling);
            this.Loaded += OnLoaded;
        }

        /// <summary>
        /// Works even if Loaded never fired, because the body scroll viewer is null-checked before
        /// it is unsubscribed.
        /// </summary>
        private void DetachEventHandlers()
        {
            this.Loaded -= OnLoaded;
            if (this.ItemContainerGenerator != null)
                this.ItemContainerGenerator.StatusChanged -= ItemContainerGenerator_StatusChanged;
            if (_bodyScrollViewer != null)
                _bodyScrollViewer.ScrollChanged -= ScrollViewerBodyScrollChanged;
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// The finalizer passes false, so handlers are detached only on an explicit Dispose; later
        /// calls return at the flag check.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (this._isdisposed)
                return;
            if (disposing)
            {
                this.DetachEventHandlers();
            }
            _isdisposed = true;
        }
        ~MultiColumnTreeView()
        {
            Dispose(false);
        }
        /// <summary>
        /// Runs on every generator status change but acts only on ContainersGenerated. Striping is
        /// queued on the dispatcher, while RefreshTreeItemProperties runs at once, and only for
        /// top-level containers of this control's own generator.
        /// </summary>
        private void ItemContainerGenerator_StatusChanged(object sender, EventArgs e)
        {
            if (ItemContainerGenerator.Status == GeneratorStatus.ContainersGenerated)
            {
                SetUpRowAlternationColor();

                foreach (var item in ItemContainerGenerator.Items)
                {
                    var treeItem = ItemContainerGenerator.ContainerFromItem(item) as MultiColumnTreeViewItem;
                    if (treeItem == null) continue;
                    treeItem.RefreshTreeItemProperties();
                }
            }
        }
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            FindAndSetHeaderAndBodyScrollViewer();
        }

        /// <summary>
        /// Subscribes only when both viewers are found; if either is missing, the header does not
        /// follow the body's scrolling.
        /// </summary>
        private void FindAndSetHeaderAndBodyScrollViewer()
        {
            _headerScrollViewer = MultiColumnTreeViewHelpers.GetVisualChild<ScrollViewer>(this, "TreeGridViewHeaderScrollViewer");
            _bodyScrollViewer = MultiColumnTreeViewHelpers.GetVisualChild<ScrollViewer>(this, "TreeGridScrollViewer");
            if (_headerScrollViewer != null && _bodyScrollViewer != null)
                _bodyScrollViewer.ScrollChanged += ScrollViewerBodyScrollChanged;
        }

        /// <summary>
        /// Any item that is not already a MultiColumnTreeViewItem gets a new one that holds a
        /// reference to this tree.
        /// </summary>
        protected override DependencyObject GetContainerForItemOverride()
        {
            return new MultiColumnTreeViewItem(this);
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return (item is MultiColumnTreeViewItem);
        }

        /// <summary>
        /// Skips unchanged widths and any zero width, which also keeps oldWidth from being near
        /// zero in the ratio. Example with a 17-pixel scroll bar: 520 to 1020 gives usable widths
        /// 500 and 1000, so a column with ActualWidth 100 (ratio 0.2) becomes 200.
        /// </summary>
        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
            if (sizeInfo.PreviousSize.Width == sizeInfo.NewSize.Width ||
                sizeInfo.NewSize.Width == 0 ||
                sizeInfo.PreviousSize.Width == 0)
                return;
            // Usable width is the control width minus the vertical scroll bar and 3 more pixels.
            double extraSpace = 3;
            double oldWidth = sizeInfo.PreviousSize.Width - (SystemParameters.VerticalScrollBarWidth + extraSpace);
            double newWidth = sizeInfo.NewSize.Width - (SystemParameters.VerticalScrollBarWidth + extraSpace);
            foreach (GridViewColumn column in Columns)
            {
                double ratio = column.ActualWidth / oldWidth;
                column.Width = newWidth * ratio;
            }
        }
        /// <summary>
        /// Queued at Loaded priority so that it runs after pending layout work, when the containers
        /// exist; numbering starts again from 0 each time.
        /// </summary>
        public void SetUpRowAlternationColor()
        {
            this.Dispatcher.BeginInvoke(
                (Action)(() => { RefreshStripping(this.Items, 0, this.ItemContainerGenerator); }),
                        DispatcherPriority.Loaded, null);

        }
        /// <summary>
        /// Depth-first walk that counts visible rows in display order. The first visible row gets
        /// 1, which is odd, so it takes AlternationColor; the second gets White. The returned count
        /// lets siblings after an expanded subtree carry on the sequence.
        /// </summary>
        private int RefreshStripping(ItemCollection items, int number, ItemContainerGenerator itemContainerGenerator)
        {
            foreach (var item in items)
            {
                MultiColumnTreeViewItem itemContainer = itemContainerGenerator.ContainerFromItem(item)
                    as MultiColumnTreeViewItem;
                // Items with no container, such as rows not realized under virtualization, are not
                // counted, so numbering covers only realized rows.
                if (itemContainer == null) continue;
                // Hidden rows are skipped with their children, so they do not break the
                // alternation.
                if (itemContainer.Visibility != Visibility.Visible) continue;
                ++number;
                itemContainer.Background = number % 2 == 0 ? Brushes.White : this.AlternationColor;

                // Children of a collapsed row are not visible and are left out of the count.
                if (!itemContainer.IsExpanded) continue;

                number = RefreshStripping(
                    itemContainer.Items, number, itemContainer.ItemContainerGenerator);
            }
            return number;
        }
        /// <summary>
        /// Property-changed callback; d is always a MultiColumnTreeView because the property is
        /// registered on that type.
        /// </summary>
        private static void AlternationColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((MultiColumnTreeView)d).SetUpRowAlternationColor();
        }
        /// <summary>
        /// Only horizontal state is copied. Matching the header width to the body viewport keeps
        /// the header from running over the body's vertical scroll bar.
        /// </summary>
        private void ScrollViewerBodyScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            _headerScrollViewer.Width = _bodyScrollViewer.ViewportWidth;
            _headerScrollViewer.ScrollToHorizontalOffset(_bodyScrollViewer.HorizontalOffset);
        }
        /// <summary>
        /// Re-striping is only queued here, so event handlers run before the new backgrounds are
        /// applied.
        /// </summary>
        private void ExppandedCollapsed(object treeViewItem)
        {
            SetUpRowAlternationColor();
            RowExpanedOrCollapsed?.Invoke(this, new RowInteractedEventArgs(treeViewItem));
        }
        /// <summary>
        /// Makes theme-style lookup use this type instead of TreeView.
        /// </summary>
        static MultiColumnTreeView()
        {
            System.Windows.FrameworkElement.DefaultStyleKeyProperty
                .OverrideMetadata(typeof(MultiColumnTreeView),
                new FrameworkPropertyMetadata(typeof(MultiColumnTreeView)));
        }
        /// <summary>
        /// Defaults to false; it has no change callback, so any effect comes from whatever binds to
        /// it.
        /// </summary>
        public static readonly DependencyProperty AllowColumnReorderProperty =
            DependencyProperty.Register("AllowColumnReorder",
                typeof(bool), typeof(MultiColumnTreeView),
                new PropertyMetadata(false));
        public static readonly DependencyProperty HeaderVisibilityProperty =
            DependencyProperty.Register("HeaderVisibility",
                typeof(Visibility), typeof(MultiColumnTreeView),
                new PropertyMetadata(Visibility.Visible));
        public Visibility HeaderVisibility
        {
            get => (Visibility)GetValue(HeaderVisibilityProperty);
            set => SetValue(HeaderVisibilityProperty, value);
        }
        public bool AllowColumnReorder
        {
            get => (bool)GetValue(AllowColumnReorderProperty);
            set => SetValue(AllowColumnReorderProperty, value);
        }
    }
}
