/*
 * Same fourteen members, order and values 0 to 13 as the executable logging options, so a cast
 * between the two keeps the name.
 */
namespace DRAVEVIO.PCM.UpdateManager.SolleLix.CommandBuilders
{
    public enum MsiLoggingOptions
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
