/*
 * Two display choices; Full is 0, so it is the default value.
 */
namespace DRAVEVIO.PCM.UpdateManager.SolleLix.CommandBuilders
{
    public enum HotFixDisplayOptions
    {
        Full,
        NoUI
    }
}
