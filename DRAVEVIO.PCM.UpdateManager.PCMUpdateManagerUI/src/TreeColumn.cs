/*
 * A tree view column whose cell template is loaded, when the column is constructed, from this
 * assembly's shared resource dictionary under a fixed key.
 */
using System.Reflection;
using System.Windows;
using System.Windows.Controls;

namespace DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerUI
{
    
    public class TreeColumn : TreeViewColumnBase
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public TreeColumn()
        {
            var resources = Application.LoadComponent(new System.Uri("/" + Assembly.GetExecutingAssembly().GetName().Name +
            ";component/PCMUpdateManagerUI/Generic.xaml", System.UriKind.Relative)) as ResourceDictionary;
            CellTemplate = resources["ArticleTreeViewItemTextBlock"] as DataTemplate;
        }
    }
}
