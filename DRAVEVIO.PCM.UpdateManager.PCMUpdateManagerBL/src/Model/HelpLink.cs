namespace DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL.Model
{
    /// <summary>
    /// A link with its source, used both for the item-level help link and for link-type news lines.
    /// </summary>
    public class HelpLink
    {
        /// <summary>
        /// Gets or sets the help link.
        /// </summary>
        /// <value>The link.</value>
        public string Link { get; set; }

        /// <summary>
        /// Gets or sets the source.
        /// </summary>
        /// <value>The source.</value>
        public string Source { get; set; }
    }
}
