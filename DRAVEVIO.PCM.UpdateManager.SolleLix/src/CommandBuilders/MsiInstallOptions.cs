/*
 * Eight install actions numbered 0 to 7; an unset value reads Install.
 */
namespace DRAVEVIO.PCM.UpdateManager.SolleLix.CommandBuilders
{
    public enum MsiInstallOptions
    {
        Install,
        Uninstall,
        Administrative,
        AdvertiseUser,
        AdvertiseAll,
        InstallUpdate,
        UninstallUpdate,
        Repair
    }
}
