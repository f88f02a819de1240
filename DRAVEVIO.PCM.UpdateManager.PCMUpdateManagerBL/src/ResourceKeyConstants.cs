namespace DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL
{
    /// <summary>
    /// Names under which the BL's resources and log entries are found.
    /// </summary>
    public static class ResourceKeyConstants
    {
        /// <summary>
        /// The base name of the BL's plain resource set; also the source name of its log entries.
        /// </summary>
        public const string COMPONENT_NAME = "DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL.Properties.Resources";
    }
}
