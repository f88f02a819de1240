/*
 * Only two outcomes, and Success is 0, so an unset value reads Success.
 */
namespace DRAVEVIO.PCM.UpdateManager.SolleLix.CommandBuilders
{
    public enum MultiFileInstallStatus
    {
        Success,
        Failed
    }
}
