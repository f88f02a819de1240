using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Windows;

namespace DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL.Configurations
{
    /// <summary>
    /// One news release. NewsCounter orders items and decides read state, because higher counters
    /// are newer.
    /// </summary>
    [Serializable()]
    [XmlType("NewsUpdate")]
    [XmlInclude(typeof(MediaItem))]
    [XmlInclude(typeof(NewsDescription))]
    [XmlInclude(typeof(HelpLink))]
    public class NewsUpdate
    {
        /// <summary>
        /// Gets or sets the news counter.
        /// </summary>
        /// <value>The news counter.</value>
        [XmlAttribute("NewsCounter")]
        public int NewsCounter { get; set; }

        /// <summary>
        /// Gets or sets the release date.
        /// </summary>
        /// <value>The release date.</value>
        [XmlAttribute("ReleaseDate")]
        public string ReleaseDate { get; set; }

        /// <summary>
        /// Gets or sets the news.
        /// </summary>
        /// <value>The news.</value>
        [XmlArray("NewsDescriptions")]
        [XmlArrayItem("NewsDescription")]
        public List<NewsDescription> News { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is news read.
        /// </summary>
        /// <value><c>true</c> if this instance is news read; otherwise, <c>false</c>.</value>
        [XmlAttribute("IsNewsRead")]
        public bool IsNewsRead { get; set; }

        /// <summary>
        /// Gets or sets the help link list.
        /// </summary>
        /// <value>The help link list.</value>
        [XmlArray("HelpLinks")]
        [XmlArrayItem("HelpLink")]
        public List<HelpLink> HelpLinkList { get; set; }

        /// <summary>
        /// Gets or sets the media items list.
        /// </summary>
        /// <value>The media items list.</value>
        [XmlArray("MediaItems")]
        [XmlArrayItem("MediaItem")]
        public List<MediaItem> MediaItemsList { get; set; }       
    }

    /// <summary>
    /// Line entry in the XML. For link-type entries the HelpLink element is required, because the
    /// display copy reads it without a null check.
    /// </summary>
    [Serializable()]
    [XmlType("NewsDescription")]
    [XmlInclude(typeof(HelpLink))]
    public class NewsDescription
    {

        /// <summary>
        /// Gets or sets the news line item.
        /// </summary>
        /// <value>The news line item.</value>
        [XmlAttribute("NewsText")]
        public string NewsLineItem { get; set; }

        /// <summary>
        /// Gets or sets the link information.
        /// </summary>
        /// <value>The link information.</value>
        [XmlElement("HelpLink")]
        public HelpLink LinkInformation { get; set; }

        /// <summary>
        /// Gets or sets the type of the news.
        /// </summary>
        /// <value>The type of the news.</value>
        [XmlAttribute("NewsType")]
        public NewsFeedType NewsType { get; set; }
    }
}
