/*
 * Install is 0, so an unset field of this type reads Install.
 */
namespace DRAVEVIO.PCM.UpdateManager.SolleLix.CommandBuilders
{
    public enum HotFixInstallOption
    {
        Install,
        UnInstall
    }
}
