using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL.Configurations;


namespace DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL.Model
{
    /// <summary>
    /// Display form of a single news line. Only one of NewsLineItem and LinkInformation is filled,
    /// depending on NewsType.
    /// </summary>
    public class NewsDescription 
    {
        /// <summary>
        /// Gets or sets the news line item.
        /// </summary>
        /// <value>The news line item.</value>
        public string NewsLineItem { get; set; }

        /// <summary>
        /// Gets or sets the link information.
        /// </summary>
        /// <value>The link information.</value>
        public HelpLink LinkInformation { get; set; }

        /// <summary>
        /// Gets or sets the type of the news.
        /// </summary>
        /// <value>The type of the news.</value>
        public NewsFeedType NewsType { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is read.
        /// </summary>
        /// <value><c>true</c> if this instance is read; otherwise, <c>false</c>.</value>
        public bool IsRead { get; set; }

    }
}
