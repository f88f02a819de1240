using System;

using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL.Configurations;
using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL.Utility;

namespace DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL
{
    /// <summary>
    /// Serializable because the type is stored with serialized item data; keep member order stable.
    /// </summary>
    [Serializable]
    public enum UpdateManagerItemType
    {
        None,
        /// <summary>
        /// The names the manifest's writers set (ArgumentsManager, CommandSelectionManager) come
        /// first, so they are the ones written back; the older names read the same.
        /// </summary>
        ConnectivityPackageDependency,
        ConnpackItem = ConnectivityPackageDependency,
        Hardware,
        HardwareItem = Hardware,
        HardwareDependency,
        VariantVersionItem = HardwareDependency,
        ActTemplate,
        AddOn = ActTemplate
    }
}
