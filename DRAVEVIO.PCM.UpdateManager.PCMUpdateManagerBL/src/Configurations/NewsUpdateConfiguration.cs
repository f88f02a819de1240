using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL.Configurations
{
    /// <summary>
    /// Root of the downloaded news XML. Entries with a null list make the display collection stay
    /// empty.
    /// </summary>
    [Serializable()]
    [XmlRoot("NewsUpdates")]
    [XmlInclude(typeof(NewsUpdate))]
    public class NewsUpdateConfiguration : UpdateManagerConfiguration
    {
        /// <summary>
        /// The serializer requires this parameterless constructor.
        /// </summary>
        public NewsUpdateConfiguration():base(UpdateManagerConfigurationType.NewsUpdates)
        {

        }

        /// <summary>
        /// Gets or sets the configuration.
        /// </summary>

        [XmlIgnore]
        public override UpdateManagerConfiguration Configuration { get; set; }

        /// <summary>
        /// Read as plain text, and nothing here compares it.
        /// </summary>
        public string FileVersion
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the latest news updates.
        /// </summary>
        /// <value>The latest news updates.</value>
        public List<NewsUpdate> LatestNewsUpdates { get; set; }
    }
}
