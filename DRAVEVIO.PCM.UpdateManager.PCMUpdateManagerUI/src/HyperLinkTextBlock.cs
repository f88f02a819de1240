/*
 * A text block that opens its URL with the system's default handler when pressed. Each instance
 * loads a resource dictionary from this assembly and takes its style from a keyed entry in it. A
 * press starts a process only when URL parses as an absolute http or https address.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerUI
{
    public class HyperLinkTextBlock : TextBlock
    {
        public static readonly DependencyProperty URLProperty;

        public string URL
        {
            get { return (string)this.GetValue(URLProperty); }
            set { this.SetValue(URLProperty, value); }
        }
        public HyperLinkTextBlock()
        {
            // The pack URI is built from the running assembly's name, so the dictionary is
            // resolved inside the assembly that holds this class. It is loaded again for every new
            // instance.
            var resources = Application.LoadComponent(new Uri("/" + Assembly.GetExecutingAssembly().GetName().Name +
            ";component/PCMUpdateManagerUI/Generic.xaml", UriKind.Relative)) as ResourceDictionary;
            Style = resources["HyperLinkTextBlockStyle"] as Style;
        }

        static HyperLinkTextBlock()
        {
            // With the empty-string default, a press opens nothing until URL is set, because an
            // empty string fails the absolute-URI check.
            URLProperty = DependencyProperty.Register("URL", typeof(string), typeof(HyperLinkTextBlock), new PropertyMetadata(""));
            DefaultStyleKeyProperty.OverrideMetadata(typeof(HyperLinkTextBlock), new FrameworkPropertyMetadata(typeof(HyperLinkTextBlock)));
        }

        /// <summary>
        /// This is the tunnelling preview event, so a press with any mouse button, not only the
        /// left one, can open the link.
        /// </summary>
        protected override void OnPreviewMouseDown(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseDown(e);

            //Check if the URL is a valid URL before starting the process
            if (Uri.TryCreate(URL, UriKind.Absolute, out Uri resultUri )
                && (resultUri.Scheme == Uri.UriSchemeHttp || resultUri.Scheme == Uri.UriSchemeHttps))
            {
                //Open a Webpage 
                Process.Start(new ProcessStartInfo(URL));
            }
        }
    }
}
