using System.Collections.Generic;
using System.Xml.Serialization;

namespace DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL.Model
{
    /// <summary>
    /// One news entry prepared for binding. IsRead is true when the entry's counter is at or below
    /// the last read counter.
    /// </summary>
    public class NewsFeedModel
    {
        /// <summary>
        /// Gets or sets the news counter.
        /// </summary>
        /// <value>The news counter.</value>
        public int NewsCounter { get; set; }

        /// <summary>
        /// Gets or sets the news date.
        /// </summary>
        /// <value>The news date.</value>
        public string NewsDate { get; set; }

        /// <summary>
        /// Gets or sets the news update.
        /// </summary>
        /// <value>The news update.</value>
        public List<NewsDescription> NewsUpdate { get; set; }

        /// <summary>
        /// Gets or sets the media items.
        /// </summary>
        /// <value>The media items.</value>
        public List<MediaItem> MediaItem { get; set; }

        /// <summary>
        /// Gets or sets the current media.
        /// </summary>
        /// <value>The current media.</value>
        public MediaItem CurrentMedia { get; set; }

        /// <summary>
        /// Gets or sets the current help link.
        /// </summary>
        /// <value>The current help link.</value>
        public HelpLink CurrentHelpLink { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is read.
        /// </summary>
        /// <value><c>true</c> if this instance is read; otherwise, <c>false</c>.</value>
        public bool IsRead { get; set; }

        /// <summary>
        /// Holds at most one link, a copy of the first configured help link.
        /// </summary>
        public List<HelpLink> LinkItem { get; set; }
    }
}
