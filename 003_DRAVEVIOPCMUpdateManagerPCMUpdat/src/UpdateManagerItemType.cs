using System;

using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerFramework;
using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL.Configurations;
using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerFramework.DataObjects;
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
        ConnpackItem,
        HardwareItem,
        VariantVersionItem,
        AddOn
    }
}
