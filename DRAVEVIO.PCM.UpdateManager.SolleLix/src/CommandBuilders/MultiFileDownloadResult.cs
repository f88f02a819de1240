/*
 * Download states numbered 0 to 4; a default value reads NotStarted.
 */
namespace DRAVEVIO.PCM.UpdateManager.SolleLix.CommandBuilders
{
    public enum MultiFileDownloadResult
    {
        NotStarted,
        Downloading,
        Success,
        Failed,
        Cancelled
    }
}
