namespace DRAVEVIO.PCM.UpdateManager.SolleLix.ExceptionHandling
{
    /// <summary>
    /// Declared from least to most severe, so comparing values orders severity.
    /// </summary>
    public enum ErrorSeverity
    {
        Debug,
        Information,
        Warning,
        Error,
        FatalError
    }
}
