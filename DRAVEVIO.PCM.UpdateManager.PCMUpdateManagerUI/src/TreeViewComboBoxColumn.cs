using System;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Media;

namespace DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerUI
{
    /// <summary>
    /// 表示树视图的组合框单元格。
    /// Represents a TreeView combo box cell.
    /// </summary>
    public class TreeViewComboBoxColumn : TreeViewColumnBase
    {
        #region Fields (5)

        /// <summary>
        /// 标识 ComboBoxHeight 依赖属性。
        /// Identifies the ComboBoxHeight dependency property.
        /// </summary>
        public static readonly DependencyProperty ComboBoxHeightProperty;
        /// <summary>
        /// 标识 ComboBoxVisibilityPath 依赖属性。
        /// Identifies the ComboBoxVisibilityPath dependency property.
        /// </summary>
        public static readonly DependencyProperty ComboBoxVisibilityPathProperty;
        /// <summary>
        /// 标识 DisplayMemberPath 依赖属性。
        /// Identifies the DisplayMemberPath dependency property.
        /// </summary>
        public static readonly DependencyProperty DisplayMemberPathProperty;
        /// <summary>
        /// 标识 ItemsSourcePath 依赖属性。
        /// Identifies the ItemsSourcePath dependency property.
        /// </summary>
        public static readonly DependencyProperty ItemsSourcePathProperty;
        /// <summary>
        /// 标识 SeletedItemPath 依赖属性。
        /// Identifies the SeletedItemPath dependency property.
        /// </summary>
        public static readonly DependencyProperty SeletedItemPathProperty;

        #endregion Fields

        #region Constructors (2)

        /// <summary>
        /// 初始化 TreeViewComboBoxColumn 类的新实例。
        /// Initializes a new instance of the TreeViewComboBoxColumn class.
        /// </summary>
        public TreeViewComboBoxColumn()
        {
            // At construction every path still holds its empty default, so this call returns
            // early; the template is built later, when property changes call it again.
            SetupTemplae();
        }

        /// <summary>
        /// 初始化 TreeViewComboBoxColumn 类的静态成员。
        /// Initializes static members of the TreeViewComboBoxColumn class.
        /// </summary>
        static TreeViewComboBoxColumn()
        {
            // All five properties share one callback, so setting any of them rebuilds the whole
            // template from the current values of all of them.
            ItemsSourcePathProperty = DependencyProperty.Register("ItemsSourcePath", typeof(string), typeof(TreeViewComboBoxColumn), new PropertyMetadata("", ItemsSourceChanged));
            SeletedItemPathProperty = DependencyProperty.Register("SeletedItemPath", typeof(string), typeof(TreeViewComboBoxColumn), new PropertyMetadata("", ItemsSourceChanged));
            ComboBoxVisibilityPathProperty = DependencyProperty.Register("ComboBoxVisibilityPath", typeof(string), typeof(TreeViewComboBoxColumn), new PropertyMetadata("", ItemsSourceChanged));
            // The height is placed into the template as text, so a default of 0 produces
            // Height="0" in the parsed XAML.
            ComboBoxHeightProperty = DependencyProperty.Register("ComboBoxHeight", typeof(double), typeof(TreeViewComboBoxColumn), new PropertyMetadata((double)0, ItemsSourceChanged));
            DisplayMemberPathProperty = DependencyProperty.Register("DisplayMemberPath", typeof(string), typeof(TreeViewComboBoxColumn), new PropertyMetadata("", ItemsSourceChanged));
        }

        #endregion Constructors

        #region Properties (5)

        /// <summary>
        /// 获取或设置树形视图组合框单元格的高度。
        /// Gets or sets the height of the tree view combo box column.
        /// </summary>
        /// <value>
        /// 树形视图组合框单元格的高度。
        /// The height of the tree view combo box column.
        /// </value>
        public double ComboBoxHeight
        {
            get { return (double)GetValue(ComboBoxHeightProperty); }
            set { SetValue(ComboBoxHeightProperty, value); }
        }

        /// <summary>
        /// 获取或设置表示是否显示树形视图组合框的组合框的可见性的依赖属性路径。
        /// Gets or sets the path for the dependency property that represents the visibility of the combo box in the tree view combo box that determines whether it is displayed.
        /// </summary>
        /// <value>
        /// 表示是否显示树形视图组合框的组合框的可见性的依赖属性路径。
        /// The path for the dependency property that represents the visibility of the combo box in the tree view combo box that determines whether it is displayed.
        /// </value>
        public string ComboBoxVisibilityPath
        {
            get { return (string)GetValue(ComboBoxVisibilityPathProperty); }
            set { SetValue(ComboBoxVisibilityPathProperty, value); }
        }

        /// <summary>
        /// 获取或设置组合框选项绑定属性的显示项路径。
        /// Gets or sets the path to the display item of the combo box option's bound property.
        /// </summary>
        /// <value>
        /// 组合框选项绑定属性的显示项路径。
        /// The path to the display item of the combo box option's bound property.
        /// </value>
        public string DisplayMemberPath
        {
            get { return (string)GetValue(DisplayMemberPathProperty); }
            set { SetValue(DisplayMemberPathProperty, value); }
        }

        /// <summary>
        /// 获取或设置树形视图组合框绑定的选项的路径。
        /// Gets or sets the path of the option bound to the tree view combo box.
        /// </summary>
        /// <value>
        /// 树形视图组合框绑定的选项的路径。	
        /// The path of the option bound to the tree view combo box.
        /// </value>
        public string ItemsSourcePath
        {
            get { return (string)GetValue(ItemsSourcePathProperty); }
            set { SetValue(ItemsSourcePathProperty, value); }
        }

        /// <summary>
        /// 设置树形视图复选框的选项绑定到的属性路径。
        /// Set the tree view checkbox to the property path that the option is bound to.
        /// </summary>
        /// <value>
        /// 选项绑定到的属性路径。
        /// The path of the property to which the option is bound.	
        /// </value>
        public string SeletedItemPath
        {
            get { return (string)GetValue(SeletedItemPathProperty); }
            set { SetValue(SeletedItemPathProperty, value); }
        }

        #endregion Properties

        #region Methods (1)

        // Private Methods (1) 

        /// <summary>
        /// 组件的结构和布局模板设置
        /// </summary>
        private void SetupTemplae()
        {
            // The template is built only once the items source, selected item and visibility paths
            // are all non-blank; until then the cell template is left as it was.
            if (string.IsNullOrWhiteSpace(ItemsSourcePath) ||
                string.IsNullOrWhiteSpace(SeletedItemPath) ||
                string.IsNullOrWhiteSpace(ComboBoxVisibilityPath))
            {
                return;
            }

            // Doubled braces are escapes for string.Format and become single braces of XAML
            // markup; only {0} to {4} are replaced with the items source, selected item,
            // visibility path, height and display member path.
            string templateString = @" <DataTemplate>
                    <Border Margin=""-6,0,-6,0"" BorderThickness=""{{Binding CellBorderThickness, RelativeSource={{RelativeSource AncestorType={{x:Type l:MultiColumnTreeView}}}}}}""  
                            BorderBrush=""{{Binding CellBorderBrush, RelativeSource={{RelativeSource AncestorType={{x:Type l:MultiColumnTreeView}}}}}}"">
                        <l:ComboBoxExtended ItemsSource=""{{Binding {0}}}"" SelectedItem=""{{Binding {1}}}""  Height=""{3}"" DisplayMemberPath=""{4}"" 
                                VerticalContentAlignment=""Center"" HorizontalAlignment=""Stretch"" Margin=""8,2,8,2"" IsTabStop=""False"" Visibility = ""{{Binding {2} }}"" SelectionChangedCommand = ""{{Binding ComboBoxSelectionChanged, RelativeSource = {{ RelativeSource AncestorType ={{ x:Type l:MultiColumnTreeView }}}}}}""/>
                    </Border>   
                </DataTemplate>";
            // DisplayMemberPath is passed to the template, so changing it rebuilds the template
            // with the new display member.
            SetUpCellTemplate(string.Format(templateString, ItemsSourcePath, SeletedItemPath, ComboBoxVisibilityPath, ComboBoxHeight.ToString(), DisplayMemberPath));
        }

        /// <summary>
        /// 根据树形视图的组合框单元格的ItemsSourcePath属性更改Template。
        /// Template is changed according to the ItemsSourcePath property of the combo box cell of the tree view.
        /// </summary>
        /// <param name="sender">
        /// 事件的发送者。	
        /// The sender of the event.
        /// </param>
        /// <param name="e">
        /// 包含事件数据的DependencyPropertyChangedEventArgs。
        /// DependencyPropertyChangedEventArgs containing event data.
        /// </param>
        private static void ItemsSourceChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            TreeViewComboBoxColumn column = sender as TreeViewComboBoxColumn;
            // The callbacks are registered on this type only, so the sender is always a
            // TreeViewComboBoxColumn here.
            column.SetupTemplae();
        }

        #endregion Methods
    }
}
