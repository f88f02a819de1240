namespace DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL
{
    /// <summary>
    /// Patterns stripped from product and variant names before a case-insensitive compare, so
    /// "REx 670", "REx_670" and "rex670" name the same product.
    /// </summary>
    public static class RegexPattern
    {
        public const string WhiteSpaces = @"\s";
        public const string ProtAndCtrl = @"[\s_]";
        public const string ProtAndCtrlPattern = @"[\s_]";
        public const string Dra = @"[\s_]";
        public const string DraPattern = @"[\s_]";
    }
}
