namespace DRAVEVIO.PCM.UpdateManager.SolleLix
{
    /// <summary>
    /// Fixed values of the update manager's self-updater.
    /// </summary>
    public static class Constants
    {
        #region Install engine
        /// <summary>
        /// Milliseconds the install worker waits on an empty queue before it checks again whether
        /// it has been disposed.
        /// </summary>
        public const int INSTALLATIONINITERVAL = 1000;

        /// <summary>
        /// Status shown for a package whose installation failed: an exception or an installer error.
        /// </summary>
        public const string INSTALLEXCEPTIONMESSAGE = "The installation failed with an error; see the log file.";
        #endregion
    }
}
