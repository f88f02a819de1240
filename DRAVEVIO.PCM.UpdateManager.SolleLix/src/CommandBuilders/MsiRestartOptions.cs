/*
 * None (0) and NoRestart (1) are distinct values, so a default field reads None.
 */
namespace DRAVEVIO.PCM.UpdateManager.SolleLix.CommandBuilders
{
    public enum MsiRestartOptions
    {
        None,
        NoRestart,
        PromptRestart,
        ForceRestart
    }
}
