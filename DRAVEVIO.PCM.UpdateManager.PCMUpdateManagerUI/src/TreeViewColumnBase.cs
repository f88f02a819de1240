using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

// One XML namespace for the tree and the cell controls, which sit in two CLR namespaces; the cell
// templates of the columns use it under the prefix "l".
[assembly: XmlnsDefinition(DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerUI.TreeViewColumnBase.TreeXmlNamespace, "DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerUI")]
[assembly: XmlnsDefinition(DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerUI.TreeViewColumnBase.TreeXmlNamespace, "DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerUI.UserControls")]

namespace DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerUI
{
    public class TreeViewColumnBase : GridViewColumn
    {
        /// <summary>
        /// XML namespace of MultiColumnTreeView and the controls its cells hold.
        /// </summary>
        public const string TreeXmlNamespace = "http://schemas.dravevio.com/pcm/updatemanager/treeview";

        public static readonly DependencyProperty MinWidthProperty =
             DependencyProperty.Register("MinWidth", typeof(double), typeof(TreeViewColumnBase), new PropertyMetadata(0.0));
        
        //This method used for the Content Template 
        protected void SetUpCellTemplate(string xaml)
        {
            var parserContext = new ParserContext();
            parserContext.XmlnsDictionary.Add("", "http://schemas.microsoft.com/winfx/2006/xaml/presentation");//Adding default Namespace to the parser
            parserContext.XamlTypeMapper = new XamlTypeMapper(new string[0]);
            parserContext.XmlnsDictionary.Add("hyperlink", "hyperlink");
            parserContext.XmlnsDictionary.Add("x", "http://schemas.microsoft.com/winfx/2006/xaml");
            parserContext.XmlnsDictionary.Add("l", TreeXmlNamespace);

            parserContext.XmlnsDictionary.Add("md", "clr-namespace:DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerUI");
            var type = typeof(HyperLinkTextBlock);
            parserContext.XamlTypeMapper.AddMappingProcessingInstruction("hyperlink", type.Namespace, type.Assembly.FullName);

            // The XAML string must have a DataTemplate as its root, or the cast throws.
            CellTemplate = (DataTemplate)XamlReader.Parse(xaml, parserContext);
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            // Widths below MinWidth snap back to it. Example: with MinWidth 80, dragging to 50
            // sets Width to 80, which triggers this check once more and stops.
            if (e.Property.Name == "Width")
            {
                if ((double)e.NewValue < MinWidth)
                {
                    this.Width = MinWidth;
                }
            }
        }

        public double MinWidth
        {
            get { return (double)this.GetValue(MinWidthProperty); }
            set { this.SetValue(MinWidthProperty, value); }
        }
    }
}
