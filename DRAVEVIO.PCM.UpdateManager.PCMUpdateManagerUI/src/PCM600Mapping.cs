namespace DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerUI
{
    /// <summary>
    /// One pairing of a connpack version with the PCM600 version it fits, plus whether that
    /// connpack version is installed.
    /// </summary>
    internal class PCM600Mapping
    {
        /// <summary>
        /// Gets or sets PCM600 Version
        /// </summary>
        public string PCM600Version { get; set; }

        /// <summary>
        /// Gets or sets CP version
        /// </summary>
        public string ConnpackVersion { get; set; }

        /// <summary>
        /// Gets or sets whether this Connpack is installed
        /// </summary>
        public bool IsInstalled { get; set; }
    }
}
