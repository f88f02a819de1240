/*
 * Tracks an install through eight distinct values; the four aliases share values, so Queued equals
 * Ready and TransactionFailed equals FailedDueToTimeOut.
 */
namespace DRAVEVIO.PCM.UpdateManager.SolleLix.CommandBuilders
{
    public enum InstallResult
    {
        NotStarted,
        Ready,
        OnGoing,
        Success,
        Failed,
        FailedDueToTimeOut,
        FailedDueToException,
        SignatureVerificationFailed,
        Queued = Ready,
        Successful = Success,
        Failure = Failed,
        TransactionFailed = FailedDueToTimeOut
    }
}
