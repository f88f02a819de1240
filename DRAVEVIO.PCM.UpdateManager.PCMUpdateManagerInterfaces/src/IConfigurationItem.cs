using System;

namespace DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerInterfaces
{
    /// <summary>
    /// An item of the installed-configuration tree read from the registry: its kind, the name
    /// shown for it and its version.
    /// </summary>
    public interface IConfigurationItem
    {
        UpdateItemType Type { get; set; }

        string DisplayName { get; set; }

        Version Version { get; set; }
    }
}
