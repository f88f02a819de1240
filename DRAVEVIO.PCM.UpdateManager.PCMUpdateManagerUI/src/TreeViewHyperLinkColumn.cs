using System;
using System.Windows;
using System.Windows.Markup;

namespace DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerUI
{
    /// <summary>
    /// 树形视图超链接的单元格。
    /// A cell of hyperlinks in a TreeView.
    /// </summary>
    public class TreeViewHyperLinkColumn : TreeViewColumnBase
    {
        #region Fields (3)

        /// <summary>
        /// 标识 ItemsSourcePath 依赖属性。
        /// Identifies the ItemsSourcePath dependency property.
        /// </summary>
        public static readonly DependencyProperty ItemsSourcePathProperty;
        /// <summary>
        /// 标识 TextPath 依赖属性。
        /// Identifies the TextPath dependency property.
        /// </summary>
        public static readonly DependencyProperty TextPathProperty;
        /// <summary>
        /// 标识 URLPath 依赖属性。
        /// Identifies the URLPath dependency property.
        /// </summary>
        public static readonly DependencyProperty URLPathProperty;

        #endregion Fields

        #region Constructors (2)

        /// <summary>
        /// 初始化TreeViewHyperLinkColumn对象类的新实例。
        /// Initializes a new instance of the TreeViewHyperLinkColumn object class.
        /// </summary>
        public TreeViewHyperLinkColumn()
        {
            SetupTemplate();
        }

        /// <summary>
        /// 初始化TreeViewHyperLinkColumn对象类的静态成员。
        /// Initializes static members of the TreeViewHyperLinkColumn object class.
        /// </summary>
        static TreeViewHyperLinkColumn()
        {
            // The three paths share one callback, so each change rebuilds the template, and the
            // template is only produced once all three paths are set.
            TextPathProperty = DependencyProperty.Register("TextPath", typeof(string), typeof(TreeViewHyperLinkColumn), new PropertyMetadata("", New_ItemsPathChanged));
            URLPathProperty = DependencyProperty.Register("URLPath", typeof(string), typeof(TreeViewHyperLinkColumn), new PropertyMetadata("", New_ItemsPathChanged));
            ItemsSourcePathProperty = DependencyProperty.Register("ItemsSourcePath", typeof(string), typeof(TreeViewHyperLinkColumn), new PropertyMetadata("", New_ItemsPathChanged));
        }

        #endregion Constructors

        #region Properties (3)

        /// <summary>
        /// 获取或设置树形视图超链接绑定到的集合的路径。
        /// Gets or sets the path of the collection to which the tree view hyperlink is bound.
        /// </summary>
        /// <value>
        /// 树形视图超链接绑定到的集合的路径。
        /// The path of the collection to which the tree view hyperlink is bound.
        /// </value>
        public string ItemsSourcePath
        {
            get { return (string)GetValue(ItemsSourcePathProperty); }
            set { SetValue(ItemsSourcePathProperty, value); }
        }

        /// <summary>
        /// 获取或设置树形视图超链接显示文本的路径。
        /// Gets or sets the path of the tree view hyperlink display text.
        /// </summary>
        /// <value>
        /// 树形视图超链接显示文本的路径。
        /// The path of the tree view hyperlink display text.
        /// </value>
        public string TextPath
        {
            get { return (string)GetValue(TextPathProperty); }
            set { SetValue(TextPathProperty, value); }
        }

        /// <summary>
        /// 获取或设置树形视图超链接地址的路径。	
        /// Gets or sets the path of the tree view hyperlink address.
        /// </summary>
        /// <value>
        /// The path of the tree view hyperlink address.
        /// </value>
        public string URLPath
        {
            get { return (string)GetValue(URLPathProperty); }
            set { SetValue(URLPathProperty, value); }
        }

        #endregion Properties

        #region Methods (1)

        // Private Methods (1) 

        /// <summary>
        /// 设置模板。
        /// Set the template.
        /// </summary>
        private void SetupTemplate()
        {
            // Until text, items source and URL paths are all non-blank, the cell template is left
            // as it was, which is why the constructor call does nothing with the empty defaults.
            if (string.IsNullOrWhiteSpace(TextPath) ||
                string.IsNullOrWhiteSpace(ItemsSourcePath) ||
                string.IsNullOrWhiteSpace(URLPath))
            {
                return;
            }

            // The outer ItemsControl binds to the collection at {0}; inside each item's template,
            // {1} and {2} are resolved against that item, not against the tree row.
            string templateString = @" <DataTemplate>
                    <Border Margin=""-6,0,-6,0"" BorderThickness=""{{Binding CellBorderThickness, RelativeSource={{RelativeSource AncestorType={{x:Type l:MultiColumnTreeView}}}}}}""  BorderBrush=""{{Binding CellBorderBrush, RelativeSource={{RelativeSource AncestorType={{x:Type l:MultiColumnTreeView}}}}}}"">
                            <ItemsControl IsTabStop=""False"" ItemsSource=""{{Binding {0}}}"">
                                <ItemsControl.ItemsPanel>
                                    <ItemsPanelTemplate>
                                        <StackPanel HorizontalAlignment=""Center"" VerticalAlignment=""Center"" Orientation = ""Horizontal""/>
                                    </ItemsPanelTemplate>
                                </ItemsControl.ItemsPanel>
                                <ItemsControl.ItemTemplate>
                                    <DataTemplate>
                                        <l:HyperLinkTextBlock Name=""TreeItemHelpLink"" Text = ""{{Binding {1}}}"" URL=""{{Binding {2}}}"" Margin=""8,0,8,0""/>
                                    </DataTemplate>
                                </ItemsControl.ItemTemplate>
                            </ItemsControl>
                    </Border>
                </DataTemplate>";
            // The argument order must match the placeholders: {0} is the items source, {1} the
            // text and {2} the URL.
            SetUpCellTemplate(string.Format(templateString, ItemsSourcePath, TextPath, URLPath));
        }

        /// <summary>
        /// 树形视图超链接列属性更改时处理程序的属性处理回调方法。
        /// The property handling callback method for handling property changes in the tree view hyperlink column.
        /// </summary>
        /// <param name="sender">
        /// 事件的发送者。
        /// The sender of the event.	
        /// </param>
        /// <param name="e">
        /// 包含事件数据的参数。
        /// The parameter containing the event data.	
        /// </param>
        private static void New_ItemsPathChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            TreeViewHyperLinkColumn column = sender as TreeViewHyperLinkColumn;
            // Registered only on this type, so the cast is expected to succeed.
            column.SetupTemplate();
        }

        #endregion Methods
    }
}
