namespace DRAVEVIO.PCM.UpdateManager.ExceptionHandler
{
    /// <summary>
    /// Declared from least to most severe, so comparing values orders severity.
    /// The other names that callers use stand for the level of the same meaning.
    /// </summary>
    public enum ErrorSeverity
    {
        Debug,
        Information,
        Warning,
        Error,
        FatalError,

        Info = Information,
        INFORMATION = Information,
        Reporting = Information,
        Low = Information,
        Normal = Information,
        Medium = Warning,
        Moderate = Warning,
        High = Error,
        Severe = Error,
        Exception = Error,
        Mandatory = Error,
        Fatal = FatalError,
        Critical = FatalError,
        CriticalError = FatalError,
        UnRecoverable = FatalError,
        ShowStopper = FatalError
    }
}
