namespace DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerUI
{
    /// <summary>
    /// Sources the dialogs give the exception handler when they log an error.
    /// </summary>
    internal static class Error
    {
        public const string TROUBLESHOOT_GEN_EXC = "TroubleShootMessageBox";
        public const string LIC_AGR_CANT_LOAD_LIC_FILE = "LicenseAgreementForm.Load";
        public const string LIC_AGR_DID_NOT_AGREE_GEN_EXC = "LicenseAgreementForm.OK";
    }
}
