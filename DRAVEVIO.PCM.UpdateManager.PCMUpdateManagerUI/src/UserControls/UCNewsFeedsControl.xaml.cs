/*
 * Shows a paged news feed in a WPF control whose data context is a NewsFeedCollection built from
 * the news configuration. Items are added ten at a time, on Loaded and on one button, or all at
 * once on the other. Each added item's container gets a Loaded handler that hands its media URL to
 * an embedded media player. Photos are downloaded into a local image folder for later use. Media
 * and image failures collapse the affected elements, videos loop, and hyperlinks open in the
 * browser only for absolute http or https addresses.
 */
using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL;
using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL.Configurations;
using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL.Model;
using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerInterfaces;
using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerUI.Controls.WPF;
using System;
using System.IO;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Navigation;
using MediaItem = DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL.Model.MediaItem;

namespace DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerUI.UserControls
{
    /// <summary>
    /// Interaction logic for UCNewsFeedsControl.xaml
    /// </summary>
    public partial class UCNewsFeedsControl : PcmUserControl
    {
        #region fields

        /// <summary>
        /// Bound as the DataContext; SetNewsData adds items to it by index, and btnShowAll_Click
        /// empties its list.
        /// </summary>
        private NewsFeedCollection NewsUpdateCollection;
        /// <summary>
        /// Overwritten by each ContentPresenter_Loaded call, so it holds only the player found most
        /// recently.
        /// </summary>
        private UCMediaPlayer mediaPlayer;
        /// <summary>
        /// Number of items one paged load adds, e.g. from 10 shown items to indices 10 through 19.
        /// </summary>
        private const int NewsItemsPageSize = 10;
        /// <summary>
        /// Relative folder that is appended to either the offline server path or the spare files
        /// location.
        /// </summary>
        private const string NewsUpdateImagesLocation = "NewsUpdates\\Images";
        private IUpdateManagerConfiguration updateManagerConfiguration;
        /// <summary>
        /// Set once in the constructor and passed to every AddNewsItemtolist call and to the image
        /// download path.
        /// </summary>
        private string offlineFilesImagePath;

        #endregion

        #region events

        /// <summary>
        /// Raised after btnShowAll_Click has cleared the list and reloaded one page.
        /// </summary>
        public event Action RefreshNetwork;

        #endregion

        #region constructor

        public UCNewsFeedsControl(NewsUpdateConfiguration newsUpdateConfig, IUpdateManagerConfiguration updateManagerConfiguration)
        {
            // Assigned before LoadOfflineSparedFilesLocation runs, because that method reads this
            // configuration.
            this.updateManagerConfiguration = updateManagerConfiguration;
            NewsUpdateCollection = new NewsFeedCollection(newsUpdateConfig);
            InitializeComponent();
            offlineFilesImagePath = LoadOfflineSparedFilesLocation();
            // Set last so the bindings see a collection that already exists.
            this.DataContext = NewsUpdateCollection;
        }


        #endregion

        #region private controls event

        private void btnShowmore_Click(object sender, RoutedEventArgs e)
        {
            // Adds the next page of up to ten items, continuing from the current item count.
            SetNewsData(false);
        }

        private void Hyperlink_RequestNavigate(object sender, System.Windows.Navigation.RequestNavigateEventArgs e)
        {
            OpenInBrowser((sender as Hyperlink).NavigateUri);
        }

        private void Hyperlink_RequestNavigateVideo(object sender, System.Windows.Navigation.RequestNavigateEventArgs e)
        {
            OpenInBrowser((sender as Hyperlink).NavigateUri);
        }

        private void Hyperlink_RequestNavigateNews(object sender, System.Windows.Navigation.RequestNavigateEventArgs e)
        {
            OpenInBrowser((sender as Hyperlink).NavigateUri);
        }

        /// <summary>
        /// Non-absolute URIs, other schemes and null are silently ignored, so no other kind of
        /// target reaches Process.Start.
        /// </summary>
        private static void OpenInBrowser(Uri uri)
        {
            if (uri != null && uri.IsAbsoluteUri
                && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
            {
                System.Diagnostics.Process.Start(Convert.ToString(uri));
            }
        }


        private void MediaElement_MediaFailed(object sender, ExceptionRoutedEventArgs e)
        {
            MediaElement mediaElement = sender as MediaElement;

            if (mediaElement != null)
            {
                // Collapsed rather than hidden, so the failed element takes no layout space.
                mediaElement.Visibility = Visibility.Collapsed;
            }
        }

        #region private methods
        /// <summary>
        /// Finds a Child of a given item in the visual tree. 
        /// </summary>
        /// <param name="depObj">A direct parent of the queried item.</param>
        /// <param name="name">x:Name or Name of child. </param>
        /// <returns>The first child item that matches the submitted name. 
        /// If not matching item can be found, 
        /// null is being returned.</returns>
        private static FrameworkElement FindChild(DependencyObject depObj, string name)
        {
            // Depth-first, pre-order search: each child is tested and then its whole subtree is
            // searched before the next sibling, so the shallowest match is not necessarily the one
            // returned.
            int childrenCount = VisualTreeHelper.GetChildrenCount(depObj);
            for (int i = 0; i < childrenCount; i++)
            {
                if (!(VisualTreeHelper.GetChild(depObj, i) is FrameworkElement child))
                    continue;

                if (child.Name == name)
                    return child;

                var grandChild = FindChild(child, name);
                if (grandChild != null)
                    return grandChild;
            }
            return null;
        }

        /// <summary>
        /// Same depth-first walk as FindChild, but returns the Tag of the first element with the
        /// name. A match whose Tag is null returns null at once and ends the search.
        /// </summary>
        public static object GetTagObject(DependencyObject parent, string name)
        {
            int count = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < count; i++)
            {
                if (!(VisualTreeHelper.GetChild(parent, i) is FrameworkElement child))
                    continue;

                if (child.Name == name)
                    return child.Tag;

                object result = GetTagObject(child, name);
                if (result != null)
                    return result;
            }
            return null;
        }

        /// <summary>
        /// Unlike the other searches, a name match is accepted only when its Tag is a MediaItem
        /// with the same NewsCounter. Otherwise the walk keeps going, including into the matched
        /// element's own children.
        /// </summary>
        public static object GetControlByTag(DependencyObject parent, string name, MediaItem tag)
        {
            int count = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < count; i++)
            {
                if (!(VisualTreeHelper.GetChild(parent, i) is FrameworkElement child))
                    continue;

                if (child.Name == name)
                {
                    if (child.Tag is MediaItem item && item.NewsCounter == tag.NewsCounter)
                        return child;
                }

                object result = GetControlByTag(child, name, tag);
                if (result != null)
                    return result;
            }
            return null;
        }
        /// <summary>
        /// Loads from the current item count onward. With loadAll the end is TotalItems, otherwise
        /// count plus ten. For example, 20 shown items and a paged load try indices 20 to 29.
        /// </summary>
        private void SetNewsData(bool loadAll)
        {
            int endIndex = 0;
            int itemscount = itemControl.Items.Count;
            if (loadAll)
            {
                endIndex = NewsUpdateCollection.TotalItems;
            }
            else
            {
                endIndex = itemscount + NewsItemsPageSize;
            }

            for (int i = itemscount; i < endIndex; i++)
            {
                // A negative result is taken as no more items; both buttons are disabled and the
                // loop stops, leaving any earlier additions in place.
                if (NewsUpdateCollection.AddNewsItemtolist(i, offlineFilesImagePath, updateManagerConfiguration.LastReadNews) < 0)
                {
                    btnShowAll.IsEnabled = false;
                    btnShowmore.IsEnabled = false;
                    return;
                }
                // The container may not be generated yet; in that case no Loaded handler is
                // attached for this index.
                ContentPresenter myContentPresenter = itemControl.ItemContainerGenerator.ContainerFromIndex(i) as ContentPresenter;

                if (myContentPresenter != null)
                {
                    // Subscribe to the Loaded event so our Tag can be grabbed via the Tag property.
                    myContentPresenter.Loaded += ContentPresenter_Loaded;
                }
            }
        }
        #endregion
        private void ContentPresenter_Loaded(object sender, RoutedEventArgs e)
        {
            // Only the first element named mediaPlayer under this container is used.
            FrameworkElement child = FindChild(sender as ContentPresenter, "mediaPlayer");
            mediaPlayer = child as UCMediaPlayer;
            if (mediaPlayer != null)
            {
                // Invisible players are skipped, and so is a Tag that is not a string.
                if (mediaPlayer.IsVisible)
                {
                    if (mediaPlayer.Tag is string mediaPlayerUrl)
                    {
                        mediaPlayer.MediaPlayerSource = mediaPlayerUrl;
                    }
                }
            }
        }
        /// <summary>
        /// Image control failed to load its source,
        /// so the image and its news title textblock are collapsed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Image_MediaFailed(object sender, ExceptionRoutedEventArgs e)
        {
            if (sender is Image imgCtrl)
            {
                imgCtrl.Visibility = Visibility.Collapsed;
                MediaItem Medialem = imgCtrl.Tag as MediaItem;
                if (Medialem != null)
                {
                    {
                        // The title TextBlock is matched by NewsCounter, so only the title of the
                        // same news item is hidden.
                        var newsFeedTitleCtrl = GetControlByTag(wrapPanel, "newsFeedTitleName", Medialem);

                        if (newsFeedTitleCtrl != null)
                        {
                            (newsFeedTitleCtrl as TextBlock).Visibility = Visibility.Collapsed;
                        }
                    }
                }
            }
        }

        private void Media_MediaEnded(object sender, RoutedEventArgs e)
        {
            var MediaElement = sender as System.Windows.Controls.MediaElement;
            if (MediaElement != null)
            {
                // Restarts at one second rather than at zero, then plays again, so the video loops
                // for as long as it stays loaded.
                MediaElement.Position = new TimeSpan(0, 0, 0, 1);
                MediaElement.Play();
            }
        }

        private void UCMediaPlayerControl_Loaded(object sender, RoutedEventArgs e)
        {
            var MediaElement = sender as System.Windows.Controls.MediaElement;

            // Only VIDEO items with a link get a source; others keep whatever the markup gave
            // them.
            MediaItem mediaItem = MediaElement.Tag as MediaItem;
            if (mediaItem != null && mediaItem.MediaLink != null && mediaItem.MediaType == NewsMediaType.VIDEO)
            {
                MediaElement.Source = new Uri(mediaItem.MediaLink);
                MediaElement.Play();
            }
        }

        private void MediaElement_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            System.Windows.Controls.MediaElement MediaElement = sender as System.Windows.Controls.MediaElement;
            // Manual is treated like paused, so the first click from either state starts playback
            // and the next click pauses it.
            if (MediaElement.LoadedBehavior == MediaState.Pause || MediaElement.LoadedBehavior == MediaState.Manual)
            {
                MediaElement.LoadedBehavior = MediaState.Play;
            }
            else
            {
                MediaElement.LoadedBehavior = MediaState.Pause;
            }
        }

        private void btnShowAll_Click(object sender, RoutedEventArgs e)
        {
            // Empties the list, so the paged load that follows starts again from index 0 and
            // yields the first ten items.
            NewsUpdateCollection.NewsUpdateList.Clear();
            SetNewsData(false);
            if (RefreshNetwork != null)
            {
                RefreshNetwork();
            }
        }

        private void Image_Loaded(object sender, RoutedEventArgs e)
        {
            // Any exception here, such as a malformed link rejected by new Uri, is discarded so
            // image loading continues.
            try
            {
                if (sender is Image imgCtrl)
                {
                    MediaItem Medialem = imgCtrl.Tag as MediaItem;
                    if (Medialem != null && Medialem.MediaLink != null)
                    {
                        // In offline installation mode nothing is downloaded; images are read from
                        // the offline server folder instead.
                        if (!updateManagerConfiguration.IsOfflineInstalltionMode)
                        {
                            if (Medialem.MediaType == NewsMediaType.PHOTO)
                            {
                                DownloadNewsUpdateImage(Medialem);
                            }
                        }
                    }
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// Downloads News update images.
        /// Reference link https://docs.microsoft.com/en-us/dotnet/api/system.net.webclient.downloadfileasync?view=netframework-4.8
        /// </summary>
        /// <param name="mediaItem"></param>
        private void DownloadNewsUpdateImage(MediaItem mediaItem)
        {
            // Throws on a malformed link; the caller's catch absorbs it.
            Uri source = new Uri(mediaItem.MediaLink);

            // The file NewsFeedCollection shows when there is no connection, e.g.
            // "<base>\Cache\Image_7.jpg" for news 7.
            string destination = $"{offlineFilesImagePath}\\{PCMUpdateManagerBL.Constants.NewsImagesFolder}\\{mediaItem.MediaType}{PCMUpdateManagerBL.Constants.NewsImageFilePath}{mediaItem.NewsCounter}.jpg";
            // With no connection no download starts, and any previously cached file stays as it
            // is.
            if (Helper.GetInternetConnectionStatus() == NewtworkStatus.Available)
            {
                // Creates the subfolder taken from the destination, since it may differ from the
                // folder created at startup.
                Directory.CreateDirectory(System.IO.Path.GetDirectoryName(destination));
                // The client is disposed once the download has ended.
                WebClient myWebClient = new WebClient();
                myWebClient.DownloadFileCompleted += (sender, e) => myWebClient.Dispose();
                // Returns at once; the file is written in the background and replaces any earlier
                // copy at the same path.
                myWebClient.DownloadFileAsync(source, destination);
            }
        }

        /// <summary>
        /// Loads the offline spared files location.
        /// </summary>
        /// <returns></returns>
        private string LoadOfflineSparedFilesLocation()
        {
            // Also stores the path in the field as a side effect; the constructor then assigns the
            // same value again.
            if (updateManagerConfiguration.IsOfflineInstalltionMode)
            {
                // The offline server folder is not created, because it is treated as read-only
                // input.
                offlineFilesImagePath = System.IO.Path.Combine(updateManagerConfiguration.OfflineServerPath, NewsUpdateImagesLocation);
            }
            else
            {
                // For example, a spare files location of C:\Data gives C:\Data\NewsUpdates\Images.
                offlineFilesImagePath = System.IO.Path.Combine(updateManagerConfiguration.SparedFilesLocation, NewsUpdateImagesLocation);
                // Create News Update Images directory if doesn't exist
                if (!Directory.Exists(offlineFilesImagePath))
                {
                    Directory.CreateDirectory(offlineFilesImagePath);
                }
            }
            return offlineFilesImagePath;
        }

        #endregion

        private void UCHomePage_Loaded(object sender, RoutedEventArgs e)
        {
            // Loaded can fire again if the control is re-added to the visual tree; each time
            // another page is appended, because the start index is the current count.
            SetNewsData(false);
        }

        private void btnShowmore_Click_2(object sender, RoutedEventArgs e)
        {
            // Loads every remaining item up to TotalItems, then disables both buttons since
            // nothing is left to page.
            SetNewsData(true);
            btnShowAll.IsEnabled = false;
            btnShowmore.IsEnabled = false;
        }
    }
}
