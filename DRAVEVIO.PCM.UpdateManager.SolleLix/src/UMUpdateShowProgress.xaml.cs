/*
 * Window whose start button launches the update manager process and then closes the window, and
 * whose close button shuts the whole application down. When it loads, it removes the system menu
 * from its title bar, so its own buttons become the way out.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;

namespace DRAVEVIO.PCM.UpdateManager.SolleLix
{
    /// <summary>
    /// Interaction logic for UMUpdateShowProgress.xaml
    /// </summary>
    public partial class UMUpdateShowProgress : Window
    {
        #region COnstructors

        public UMUpdateShowProgress()
        {
            InitializeComponent();
            btnStartUM.Content = Dyn_UMEngineResource.StartUM;
        }

        #endregion

        #region Event Handlers
        private void OnCloseBtnClicked(object sender, System.Windows.RoutedEventArgs e)
        {
            this.Close();
            System.Windows.Application.Current.Shutdown();
        }


        private void Window_Closed(object sender, EventArgs e)
        {
            // When this handler runs, the application ends however the window was closed.
            System.Windows.Application.Current.Shutdown();
        }


        /// <summary>
        /// Restarts the UM process and closes the running window.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void StartUMBtnClicked(object sender, RoutedEventArgs e)
        {
            // The process is started before the window closes, so the launch does not depend on
            // this window staying open.
            UMUpdateEngine.StartUMProcess();
            this.Close();
        }

        #endregion

        #region Window Style Methods
        private const int GWL_STYLE = -16,
                         WS_SYSMENU = 0x00080000;

        [DllImport("user32.dll", SetLastError = true)]
        private static extern int GetWindowLong(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll")]
        private static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {

            // The window handle only exists once the window has been shown, so the style change
            // waits for Loaded; clearing the WS_SYSMENU bit of the GWL_STYLE value removes the
            // title-bar system menu and its close box.
            var hwnd = new WindowInteropHelper(this).Handle;
            SetWindowLong(hwnd, GWL_STYLE, GetWindowLong(hwnd, GWL_STYLE) & ~WS_SYSMENU);
        }

        #endregion
    }
}
