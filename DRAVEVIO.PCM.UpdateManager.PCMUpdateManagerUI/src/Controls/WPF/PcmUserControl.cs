/*
 * WPF user control whose type-level default Background becomes white through a metadata override
 * that runs once in the static constructor.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerUI.Controls.WPF
{
    public class PcmUserControl : UserControl
    {
        static PcmUserControl()
        {
            BackgroundProperty.OverrideMetadata(typeof(PcmUserControl), new FrameworkPropertyMetadata(Brushes.White));
        }
    }
}
