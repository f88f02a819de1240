/*
 * WPF window base that makes white the default Background for itself and its subclasses through a
 * static metadata override.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerUI.Controls.WPF
{
    public class PcmWindow : Window
    {
        static PcmWindow()
        {
            BackgroundProperty.OverrideMetadata(typeof(PcmWindow), new FrameworkPropertyMetadata(Brushes.White));
        }
    }
}
