using System;
using System.Windows;

namespace DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerUI
{
    /// <summary>
    /// 树形视图的文本框列。
    /// Text box column of tree view.
    /// </summary>
    public class TreeViewTextBoxColumn : TreeViewColumnBase
    {
        #region Fields (3)

        /// <summary>
        /// 是HorizontalContentAlignment 的依赖项属性。
        /// Is the dependent property of HorizontalContentAlignment.
        /// </summary>
        public static readonly DependencyProperty HorizontalContentAlignmentProperty;
        /// <summary>
        /// 是文本路径的依赖项属性。
        /// Is a dependency property of the TextPath.
        /// </summary>
        public static readonly DependencyProperty TextPathProperty;
        /// <summary>
        /// 是ToolTipText 的依赖项属性。
        /// Is a dependency property for ToolTipText.
        /// </summary>
        public static readonly DependencyProperty ToolTipTextProperty;

        #endregion Fields

        #region Constructors (2)

        /// <summary>
        /// 初始化TreeViewTextBoxColumn类的新实例。
        /// Initializes a new instance of the TreeViewTextBoxColumn class.
        /// </summary>
        public TreeViewTextBoxColumn()
        {
            SetupTemplate();
        }

        /// <summary>
        /// 初始化TreeViewTextBoxColumn类的静态成员。
        /// Initializes static members of the TreeViewTextBoxColumn class.
        /// </summary>
        static TreeViewTextBoxColumn()
        {
            // Alignment and tooltip changes also rebuild the template, because both are placed
            // into the XAML text and are not bound.
            TextPathProperty = DependencyProperty.Register("TextPath", typeof(string), typeof(TreeViewTextBoxColumn), new PropertyMetadata("", ItemsPathChanged));
            // The default "ToolTipText" is used as a binding path, so rows are expected to expose
            // a property of that name unless this is set.
            ToolTipTextProperty = DependencyProperty.Register("ToolTipText", typeof(string), typeof(TreeViewTextBoxColumn), new PropertyMetadata("ToolTipText", ItemsPathChanged));
            HorizontalContentAlignmentProperty = DependencyProperty.Register("HorizontalContentAlignment", typeof(HorizontalAlignment), typeof(TreeViewTextBoxColumn), new PropertyMetadata(HorizontalAlignment.Center, ItemsPathChanged));
        }

        #endregion Constructors

        #region Properties (3)

        /// <summary>
        /// 获取或设置树形视图文本列的水平内容对齐方式。
        /// Gets or sets the horizontal content alignment of the tree view text column.
        /// </summary>
        /// <value>
        /// 水平内容对齐方式。
        /// Horizontal content alignment.
        /// </value>
        public HorizontalAlignment HorizontalContentAlignment
        {
            get { return (HorizontalAlignment)GetValue(HorizontalContentAlignmentProperty); }
            set { SetValue(HorizontalContentAlignmentProperty, value); }
        }

        /// <summary>
        /// 获取或设置绑定到树形视图文本框的TextPath属性列的依赖项属性。
        /// Gets or sets the dependency property bound to the TextPath property column of the TreeView TextBox.
        /// </summary>
        /// <value>
        /// 绑定到树形视图文本框的TextPath属性列的依赖项属性。
        /// Gets or sets the dependency property bound to the TextPath property column of the TreeView TextBox.
        /// </value>
        public string TextPath
        {
            get { return (string)GetValue(TextPathProperty); }
            set { SetValue(TextPathProperty, value); }
        }

        /// <summary>
        /// 获取或设置一个值,该值指示绑定到树形视图文本框的工具提示文本属性列的依赖属性文本。
        /// Gets or sets a value that indicates the dependency property text that is bound to the tooltip text property column of the tree view Textbox.
        /// </summary>
        /// <value>
        /// 绑定到树形视图文本框的工具提示文本属性列的依赖属性文本。
        /// The dependency property text that is bound to the tooltip text property column of the tree view Textbox.
        /// </value>
        public string ToolTipText
        {
            get { return (string)GetValue(ToolTipTextProperty); }
            set { SetValue(ToolTipTextProperty, value); }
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
            // Only the text path is required; unlike the other columns, a whitespace-only path
            // passes this check and reaches the template.
            if (string.IsNullOrEmpty(TextPath))
            {
                return;
            }

            // {1} is filled with an enum name such as "Center", which XAML parses back into
            // HorizontalAlignment. The trigger turns the tooltip off when the bound tooltip text
            // equals the empty string.
            string templateString = @"
        <DataTemplate>
            <Border Margin=""-6,0,-6,0"" BorderThickness = ""{{Binding CellBorderThickness, RelativeSource={{RelativeSource AncestorType={{x:Type l:MultiColumnTreeView}}}}}}""  BorderBrush=""{{Binding CellBorderBrush, RelativeSource={{RelativeSource AncestorType={{x:Type l:MultiColumnTreeView}}}}}}"">
                <TextBlock ToolTip=""{{Binding {2}}}"" Name = ""TreeItemTextBox"" Text = ""{{Binding {0}}}"" HorizontalAlignment=""{1}"" VerticalAlignment=""Center"" Margin=""6,0,6,0"">
                    <TextBlock.Style>
                        <Style TargetType=""TextBlock"">                         
                                <Style.Triggers>
                                    <DataTrigger Binding=""{{Binding {2}}}"" Value="""">                                              
                                        <Setter Property=""ToolTipService.IsEnabled"" Value=""False""/>
                                    </DataTrigger>
                            </Style.Triggers>
                        </Style>
                    </TextBlock.Style>
               </TextBlock>
            </Border>
        </DataTemplate>";

            // The order must match the placeholders: text path {0}, alignment {1}, tooltip path
            // {2}.
            SetUpCellTemplate(string.Format(templateString, TextPath, HorizontalContentAlignment.ToString(), ToolTipText));
        }

        /// <summary>
        /// 根据树形视图文本框列属性更改模板。
        /// The template is changed based on the properties of the tree view text box column.
        /// </summary>
        /// <param name="sender">
        /// 事件的发送者。
        /// The sender of the event.
        /// </param>
        /// <param name="e">
        /// 包含事件数据的 System.Windows.DependencyPropertyChangedEventArgs。
        /// System.Windows.DependencyPropertyChangedEventArgs that contains the event data.
        /// </param>
        private static void ItemsPathChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            TreeViewTextBoxColumn column = sender as TreeViewTextBoxColumn;
            column.SetupTemplate();
        }

        #endregion Methods
    }
}
