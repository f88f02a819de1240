using System.Collections.Generic;

namespace DRAVEVIO.PCM.UpdateManager.SolleLix.CommandBuilders
{
    /// <summary>
    /// List of installation commands available to the user
    /// </summary>
    public enum InstallCommands
    {
        /// <summary>
        /// Declaration order fixes the numeric values, starting at zero, so new commands belong at
        /// the end if values are stored.
        /// </summary>
        Install,
        Uninstall,
        Repair,
        InstallHotFix,
        UninstallHotFix,
        DownloadOnly,
        InstallEXE,
        InstallMsiUpdate,
        UninstallMsiUpdate,
    }
}
