namespace DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL.Utility
{
    /// <summary>
    /// Data structure containing a file's thumbprint & its name.
    /// </summary>
    public class CryptThumbPrintInfo
    {
        public string FileName { get; }
        public byte[] ThumbprintData { get; }

        /// <summary>
        /// The array is kept as given, not copied.
        /// </summary>
        public CryptThumbPrintInfo(string fileName, byte[] thumbprint)
        {
            FileName = fileName;
            ThumbprintData = thumbprint;
        }
    }
}
