namespace DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerUI
{
    /// <summary>
    /// Result of the last look at an update source (the update server or the offline folder), as
    /// the main window keeps it in OnlineStatus and OfflineStatus.
    /// </summary>
    public enum RefreshStatus
    {
        Success,
        /// <summary>
        /// The source could not be reached.
        /// </summary>
        Failure,
        /// <summary>
        /// The source is not in use or does not hold valid update files.
        /// </summary>
        FailureInvalidSource
    }
}
