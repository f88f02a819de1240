/*
 * Lists logging choices numbered 0 to 13 in declaration order; with no Flags attribute, OR-ing
 * members collides, as NonFatalWarnings | AllErrorMessages equals StartUpOfActions (3).
 */
namespace DRAVEVIO.PCM.UpdateManager.SolleLix.CommandBuilders
{
    public enum ExeLoggingOptions
    {
        StatusMessages,
        NonFatalWarnings,
        AllErrorMessages,
        StartUpOfActions,
        ActionSpecificRecords,
        UserRequests,
        InitialUIParameters,
        OutOfMemoryOrFatalExit,
        OutOfDiskSpace,
        TerminalProperties,
        VerboseOutput,
        ExtraDebugInfo,
        AppendToLogFile,
        LogAll
    }
}
