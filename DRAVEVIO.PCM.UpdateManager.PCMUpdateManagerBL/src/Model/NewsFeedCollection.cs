using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL.Configurations;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Xml.Serialization;

namespace DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL.Model
{
    /// <summary>
    /// Pops the core news feed model for the frontend data binding.
    /// </summary>
    public class NewsFeedCollection
    {
        /// <summary>
        /// The news list.
        /// </summary>
        private List<NewsUpdate> newsList; 

        /// <summary>
        /// Defines the UpdatesCollection.
        /// </summary>
        private ObservableCollection<NewsFeedModel> newsUpdateList;

        /// <summary>
        /// Gets or sets the NewsUpdateList.
        /// </summary>
        public ObservableCollection<NewsFeedModel> NewsUpdateList
        {
            // Null unless the constructor received a configuration with a non-null news list.
            get { return newsUpdateList; }
            set { newsUpdateList = value; }
        }

        public int TotalItems
        {
            get
            {
                // Throws when the constructor did not receive a news list, because newsList then
                // stays null.
                return newsList.Count();
            }
        }


        /// <summary>
        /// Culture info.
        /// </summary>
        private string dateFormat = CultureInfo.CurrentUICulture.DateTimeFormat.ShortDatePattern;

        /// <summary>
        /// Initializes a new instance of the <see cref="NewsFeedCollection"/> class.
        /// </summary>
        /// <param name="newsUpdate">NewsUpdate.</param>
        public NewsFeedCollection(NewsUpdateConfiguration newsUpdate)
        {                    
            // A null configuration or news list leaves both lists null, and any later add call
            // throws.
            if (null != newsUpdate && null != newsUpdate.LatestNewsUpdates)
            {
                // Sorted newest first by counter, so index 0 is the highest counter. With counters
                // 3, 7, 5 the order becomes 7, 5, 3.
                this.newsList = newsUpdate.LatestNewsUpdates.OrderByDescending(e => e.NewsCounter).ToList();
                this.newsUpdateList = new ObservableCollection<NewsFeedModel>();                
            }

        }

        /// <summary>
        /// Addons the newsitemtolist using the index and the download directory.
        /// </summary>
        /// <param name="indexOfElement">The index of element.</param>
        /// <param name="downloadsDirectory">The downloads directory.</param>
        public int AddNewsItemtolist(int indexOfElement, string downloadsDirectory, int lastReadNews)
        {
            // An index past the end adds nothing and returns -1.
            int lastViewedIndex = -1;
            if(indexOfElement < this.newsList.Count)
            {
                lastViewedIndex = AddNewsItemFromNewsElement(indexOfElement, downloadsDirectory, lastReadNews);
            }
            
            return lastViewedIndex;
        }

        /// <summary>
        /// Adds the news element at the given index to the news update list.
        /// </summary>
        /// <param name="indexOfElement"></param>
        /// <param name="downloadsDirectory"></param>
        /// <param name="lastReadNews"></param>
        private int AddNewsItemFromNewsElement(int indexOfElement, string downloadsDirectory, int lastReadNews)
        {
            NewsUpdate newsElement = this.newsList[indexOfElement];
            List<HelpLink> helpLinks = new List<HelpLink>();
            if (newsElement.HelpLinkList.Count > 0)
            {
                // Only the first help link is used, and any others are ignored.
                helpLinks.Add(new HelpLink { Link = newsElement.HelpLinkList.FirstOrDefault().Link, Source = newsElement.HelpLinkList.FirstOrDefault().Source });
            }
            List<Model.MediaItem> mediaItemCollection = new List<Model.MediaItem>();
            GetMediaItemCollection(newsElement, mediaItemCollection, downloadsDirectory);
            // An unparsable date is shown exactly as it came. A parsed one is reformatted to the
            // UI culture's short date pattern.
            bool isDateParsed = DateTime.TryParse(newsElement.ReleaseDate, out DateTime releaseDate);
            NewsFeedModel newsItem = new NewsFeedModel 
            { 
                IsRead = lastReadNews < newsElement.NewsCounter ? false : true,
                LinkItem = helpLinks,
                NewsCounter = newsElement.NewsCounter,               
                MediaItem = mediaItemCollection,
                CurrentMedia = mediaItemCollection.FirstOrDefault(),
                NewsDate = isDateParsed ? releaseDate.ToString(this.dateFormat, CultureInfo.CurrentUICulture) : newsElement.ReleaseDate                
            };

            if (helpLinks.Count > 0)
            {
                newsItem.CurrentHelpLink = helpLinks.FirstOrDefault();
            }          

            // When there are no news lines, NewsUpdate stays null rather than becoming an empty
            // list.
            if (newsElement.News.Count > 0)
            {
                newsItem.NewsUpdate = newsElement.News.Select(e => new NewsDescription() 
                { 
                    NewsType = e.NewsType,
                    NewsLineItem = e.NewsType.Equals(NewsFeedType.Standard) ? e.NewsLineItem : null,
                    LinkInformation = e.NewsType.Equals(NewsFeedType.Links) ? new HelpLink
                    {
                        Link = e.LinkInformation.Link,
                        Source = e.LinkInformation.Source
                    } : null,
                    IsRead = lastReadNews < newsElement.NewsCounter ? false : true
                }).ToList();
            }

            this.NewsUpdateList.Add(newsItem);
            // Returns the position within the bound list, which is the same as Count - 1 right
            // after this add.
            return this.NewsUpdateList.IndexOf(newsItem);
        }

        /// <summary>
        /// Gets the media item collection.
        /// </summary>
        /// <param name="newsElement">The news element.</param>
        /// <param name="mediaItemCollection">The media item collection.</param>
        /// <param name="downloadsDirectory">The downloads directory.</param>
        private void GetMediaItemCollection(NewsUpdate newsElement, List<Model.MediaItem> mediaItemCollection, string downloadsDirectory)
        {
            // Only the first media entry becomes a media item, so the collection has at most one
            // element.
            if(newsElement.MediaItemsList.Count > 0)
            {
                Model.MediaItem mediaItemModel = new Model.MediaItem
                {
                    MediaLink = newsElement.MediaItemsList.FirstOrDefault().MediaLink,
                    MediaType = newsElement.MediaItemsList.FirstOrDefault().MediaType,
                    Height = newsElement.MediaItemsList.FirstOrDefault().Height,
                    Width = newsElement.MediaItemsList.FirstOrDefault().Width,                    
                    NewsCounter = newsElement.NewsCounter,
                    NetworkStatus = Helper.GetInternetConnectionStatus()

                };
                // The media of a new MediaItem is visible (Visibility.Visible is its default).
                // Falls back to the cached image only for path-based images while offline.
                if(mediaItemModel.MediaType == NewsMediaType.ImageFromPath && mediaItemModel.NetworkStatus == NewtworkStatus.InternetNotConnected)
                {
                    //Without internet the already downloaded image is shown instead, if it exists.
                    string imageDownloadPath = $"{downloadsDirectory}\\{Constants.NewsImagesFolder}\\{mediaItemModel.MediaType}{Constants.NewsImageFilePath}{newsElement.NewsCounter}.jpg";
                    if (File.Exists(imageDownloadPath))
                    {
                        mediaItemModel.NetworkStatus = NewtworkStatus.InternetConnected;                        
                        mediaItemModel.MediaLink = imageDownloadPath;
                    }
                }

                if (mediaItemModel.MediaType == NewsMediaType.Images || mediaItemModel.MediaType == NewsMediaType.Video)
                {
                    if (!Helper.IsIEVersionSupported())
                    {
                        CollapseMedia(mediaItemModel);
                    }
                    string mediaTag = newsElement.MediaItemsList.FirstOrDefault().MediaTag;
                    if (!(string.IsNullOrWhiteSpace(mediaTag)))
                    {
                        // The tag works as a template. Its source placeholder is replaced with the
                        // current link, so the result is markup rather than a bare URL.
                        mediaItemModel.MediaLink = mediaTag.Replace(Constants.ImageSourceParameter, mediaItemModel.MediaLink);
                    }
                }
                mediaItemCollection.Add(mediaItemModel);
            } 
        }

        /// <summary>
        /// Hides the media. The only member here that touches the WPF type, so the rest of the
        /// collection runs where WPF is absent.
        /// </summary>
        private static void CollapseMedia(Model.MediaItem mediaItem)
        {
            mediaItem.MediaVisiblity = Visibility.Collapsed;
        }
    }
}
