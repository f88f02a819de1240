namespace DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL
{
    #region Publish AppState Change
    /// <summary>
    /// This class contains information about the application state (online/offline or
    /// one of the sub-states of these).
    /// </summary>
    public class UpdateXMLFileManagerStatusEventArgs
    {
        public bool IsOnline { get; private set; }
        public UpdateManagerOnlineStatus OnlineStatus { get; private set; }
        public UpdateManagerOfflineStatus OfflineStatus { get; private set; }

        /// <summary>
        /// Both statuses are stored whatever onlineMode is; IsOnline tells which of the two applies
        /// to the current state.
        /// </summary>
        public UpdateXMLFileManagerStatusEventArgs(bool onlineMode,
          UpdateManagerOnlineStatus onlineModeStatus,
          UpdateManagerOfflineStatus offLineModeStatus)
        {
            IsOnline = onlineMode;
            OnlineStatus = onlineModeStatus;
            OfflineStatus = offLineModeStatus;
        }
    }
    #endregion //  Publish AppState Change
}
