namespace DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL
{
    /// <summary>
    /// Fixed names the update manager's parts share: folders, file names and placeholders.
    /// </summary>
    public static class Constants
    {
        #region News
        /// <summary>
        /// Folder, under the news images folder, holding images cached for offline display. A
        /// cached image is named media type + NewsImageFilePath + news counter + ".jpg".
        /// </summary>
        public const string NewsImagesFolder = "Cache";
        public const string NewsImageFilePath = "_";
        /// <summary>
        /// Placeholder in a news item's media tag that is replaced by the media link.
        /// </summary>
        public const string ImageSourceParameter = "{source}";
        #endregion
    }
}
