namespace DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL
{
    /// <summary>
    /// Log source names and a name-matching pattern of the command selection.
    /// </summary>
    public static class ConstString
    {
        public const string Constructor = "CommandSelectionManager constructor";
        public const string ErrorMessage = "CommandSelectionManager";
        /// <summary>
        /// Stripped from product names before they are compared; the same as
        /// RegexPattern.ProtAndCtrlPattern, so the item found is the one tested for.
        /// </summary>
        public const string ProductItemNamePattern = RegexPattern.ProtAndCtrlPattern;
    }
}
