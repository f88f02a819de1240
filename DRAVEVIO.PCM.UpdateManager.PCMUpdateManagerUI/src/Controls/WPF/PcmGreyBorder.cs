/*
 * WPF border whose default Background is replaced, through a metadata override in the static
 * constructor, by a brush parsed from a hex colour string; a locally set value still takes
 * precedence.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerUI.Controls.WPF
{
    public class PcmGreyBorder : Border
    {
        static PcmGreyBorder()
        {
            BackgroundProperty.OverrideMetadata(typeof(PcmGreyBorder),
                new FrameworkPropertyMetadata((SolidColorBrush)new BrushConverter().ConvertFromString("#F5F5F5")));
        }
    }
}
