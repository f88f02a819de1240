using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL.Configurations;
using System.Windows;
namespace DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL.Model
{
    /// <summary>
    /// Display-ready media for one news item, built from the first configured media entry of that
    /// item.
    /// </summary>
    public class MediaItem
    {
        /// <summary>
        /// Gets or sets the type of the media.
        /// </summary>
        /// <value>The type of the media.</value>
        public NewsMediaType MediaType { get; set; }

        /// <summary>
        /// Gets or sets the media link.
        /// </summary>
        /// <value>The media link.</value>
        public string MediaLink { get; set; }

        /// <summary>
        /// Gets or sets the height.
        /// </summary>
        /// <value>The height.</value>
        public double Height { get; set; }

        /// <summary>
        /// Gets or sets the width.
        /// </summary>
        /// <value>The width.</value>
        public double Width { get; set; }

        /// <summary>
        /// Gets or sets the news counter.
        /// </summary>
        /// <value>The news counter.</value>
        public int NewsCounter { get; set; }

        
        ///To Control the visibility based on IE11 requirements
        public Visibility MediaVisiblity
        {
            get { return (Visibility)mMediaVisibility; }
            set { mMediaVisibility = (int)value; }
        }

        /// <summary>
        /// Holds MediaVisiblity as a number (0, the default, is Visibility.Visible), so that a
        /// MediaItem can be made where WPF is absent; only the property itself touches the WPF type.
        /// </summary>
        private int mMediaVisibility;

        /// <summary>
        /// When no internet connection is available but a downloaded image exists, this is set to
        /// connected so that the local file is shown.
        /// </summary>
        public NewtworkStatus NetworkStatus
        {
            get;
            set;
        }
    }
}
