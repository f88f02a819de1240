using System;

namespace DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerUI
{
    /// <summary>
    /// Tells the main window what a saved settings change touches.
    /// </summary>
    public class UpdateManagerSettingsChangedEventArg : EventArgs
    {
        /// <summary>
        /// The view mode that was saved.
        /// </summary>
        public UpdateManagerViewSettings ViewSettings { get; set; }

        /// <summary>
        /// True when a language, documentation or pre-configuration choice changed.
        /// </summary>
        public bool IsAnyAddOnSelectionChanged { get; set; }

        /// <summary>
        /// True when the update source changed (server, proxy, offline mode or offline folder).
        /// </summary>
        public bool ServerAddressChanged { get; set; }
    }
}
