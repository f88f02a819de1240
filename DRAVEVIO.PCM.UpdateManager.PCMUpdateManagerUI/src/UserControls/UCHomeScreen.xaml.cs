/*
 * Builds the home screen. If a news configuration is given, it hosts a news-feed control, shows
 * the content, image and product-info areas, and passes that control's RefreshNetwork on through
 * its own event. When no update check is running, the update manager's online and offline status
 * is turned into timestamped messages in FeedbackPanel. The product name and version come from a
 * LocalMachine registry key, or from the executing assembly's version when that key is absent.
 */
using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL.Configurations;
using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerUI.Controls.WPF;
using Microsoft.Win32;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using Forms = System.Windows.Forms;
using System.Reflection;

namespace DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerUI.UserControls
{
	/// <summary>
	/// Interaction logic for UCHomeScreen.xaml
	/// </summary>
	public partial class UCHomeScreen : PcmUserControl
	{
        /// <summary>
        /// Raised, with no arguments, each time the hosted news-feed control raises its own
        /// RefreshNetwork.
        /// </summary>
        public event Action RefreshNetwork;

        public UCHomeScreen()
        {
            InitializeComponent();
        }

        public UCHomeScreen(NewsUpdateConfiguration newsUpdateConfig, UpdateManager updateMgr)
        {
            // Turns on Windows Forms visual styles for the process before any controls of this
            // screen are created.
            Forms.Application.EnableVisualStyles();

            InitializeComponent();
                       
            if (newsUpdateConfig != null)
            {
                UCNewsFeedsControl ucNewsFeedsControl = new UCNewsFeedsControl(newsUpdateConfig, updateMgr.UpdateManagerConfiguration);
                if (ucNewsFeedsControl != null)
                {
                    // Removing before adding keeps exactly one subscription even if this handler
                    // were attached to the same control again.
                    ucNewsFeedsControl.RefreshNetwork -= OnRefreshNetWork;
                    ucNewsFeedsControl.RefreshNetwork += OnRefreshNetWork;
                    MainContent.Child = ucNewsFeedsControl;
                    MainContent.Visibility = Visibility.Visible;
                    ImageBorder.Visibility = Visibility.Visible;
                    ProductInfoBorder.Visibility = Visibility.Visible;
                }
            }

            // Status feedback is built only when no update check is in progress.
            if (updateMgr.IsCheckingForUpdates == false)
            {
                checkNetworkAvailability(updateMgr);
            }

            // Getting product information from the registry
            var applicationRegistryKey = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Services\Online Update Manager\Parameters");

            if (applicationRegistryKey != null)
            {
                tbProductName.Text = applicationRegistryKey.GetValue("DisplayName").ToString();

                var releaseDate = applicationRegistryKey.GetValue("ReleaseDate").ToString();
                var version = applicationRegistryKey.GetValue("Version").ToString();

                // Any other ReleaseDate gives, for example, ReleaseDate "X", Version "1.2" and SP
                // "3", which become "Version: X, Ver 1.2, Build 3". For the compared literal, the
                // existing tbVersion text is used as a format template with the version as {0}.
                if (releaseDate != "{2021-09-14}")
                {
                    releaseDate = String.Format("{1}, Ver {0}, Build {2}", version, releaseDate, 
                        applicationRegistryKey.GetValue("SP"));

                    tbVersion.Text = "Version: " + releaseDate;
                }
                else
                    tbVersion.Text = string.Format(tbVersion.Text, version);

            }
            else
            {
                // With no registry key, the tbVersion text from the markup serves as the template,
                // and the assembly version fills {0}.
                tbVersion.Text = string.Format(tbVersion.Text, ProductVersion);
            }
        }

        private void OnRefreshNetWork()
        {
            // If nothing has subscribed, the notification is dropped.
            if (null != RefreshNetwork)
            {
                RefreshNetwork();
            }
        }

        String ProductVersion => Assembly.GetExecutingAssembly().GetName().Version.ToString();

        /// <summary>
        /// Success goes to NoInternetFeedBack. An invalid online source also goes there, unless the
        /// offline source is invalid too, in which case the invalid-offline-source message is
        /// shown. Every other online status shows the could-not-connect message.
        /// </summary>
        private void checkNetworkAvailability(UpdateManager uM)
        {
            if (uM.OnlineStatus == RefreshStatus.Success)
            {
                NoInternetFeedBack();
            }
            else if (uM.OnlineStatus == RefreshStatus.FailureInvalidSource)
            {
                if (uM.OfflineStatus != RefreshStatus.FailureInvalidSource)
                {
                    NoInternetFeedBack();
                }
                else
                {
                    DateTime date = DateTime.Now;
                    // The pattern gives the abbreviated day name, day, abbreviated month,
                    // four-digit year and 12-hour time with AM/PM.
                    InfoFeedBack(date.ToString(@"ddd d MMM, yyyy hh:mm tt"), Dyn_UpdateManagerUI.ErrInvalidOfflineSource, true);
                }
            }
            else
            {
                DateTime date = DateTime.Now;
                InfoFeedBack(date.ToString(@"ddd d MMM, yyyy hh:mm tt"), Dyn_UpdateManagerUI.ErrServerCouldNotConnected, true);
            }
        }

        private void NoInternetFeedBack()
        {
        }

        /// <summary>
        /// Each call appends a new 800 by 50 TextBlock, so repeated calls stack messages. Inserting
        /// CR LF puts the error on the line below the date, and the text is bold only when isLinux
        /// is false.
        /// </summary>
        private void InfoFeedBack(String date, String errString, bool isLinux)
        {
            TextBlock textBlock = new TextBlock();
            textBlock.Width = 800;
            textBlock.Height = 50;
            textBlock.Margin = new Thickness(0, 5, 20, 5);
            textBlock.HorizontalAlignment = HorizontalAlignment.Left;
            textBlock.VerticalAlignment = VerticalAlignment.Top;
            textBlock.Text = string.Format("{0} {1}", date, errString.Insert(0, "\r\n"));

            if (!isLinux)
                textBlock.FontWeight = FontWeights.Bold;

            FeedbackPanel.Children.Add(textBlock);
        }
    }
}
