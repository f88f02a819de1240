/*
 * Four display levels numbered 0 to 3; NoUI is the default value.
 */
namespace DRAVEVIO.PCM.UpdateManager.SolleLix.CommandBuilders
{
    public enum MsiDisplayOptions
    {
        NoUI,
        BasicUI,
        ReducedUI,
        FullUI
    }
}
