namespace DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerUI
{
    using System.Collections.Generic;

    /// <summary>
    /// Links one connpack name to its per-version PCM600 mappings; the mapping list may be null
    /// until it is set.
    /// </summary>
    internal class PCM600ConnpackMappingInformation
    {
        /// <summary>
        /// Gets or sets connpack name
        /// </summary>
        public string ConnpackName { get; set; }

        /// <summary>
        /// Gets or sets pcm600 connpack. mapping list
        /// </summary>
        public IList<PCM600Mapping> PCM600CPMappingList { get; set; }
    }
}
