namespace DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerUI
{
    /// <summary>
    /// Texts of the dialogs: titles and the messages they log.
    /// </summary>
    internal static class Common
    {
        public const string TROUBLESHOOTMESSAGEBOX_TITTLE = "Update Manager - Troubleshooting";
        public const string TROUBLESHOOT_GEN_EXC = "The troubleshooting message box failed.";
        public const string LIC_AGR_CANT_LOAD_LIC_FILE = "The license agreement text could not be loaded.";
        public const string LIC_AGR_DID_NOT_AGREE_GEN_EXC = "The answer to the license agreement could not be taken.";
    }
}
