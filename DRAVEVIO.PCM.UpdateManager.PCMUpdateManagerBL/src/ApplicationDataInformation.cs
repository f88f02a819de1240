using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerInterfaces;

namespace DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL
{
    /// <summary>
    /// Names of the update manager's own data files.
    /// </summary>
    public static class ApplicationDataInformation
    {
        /// <summary>
        /// The catalog that lists the update files with their hashes.
        /// </summary>
        public const string LocalCatalaogueFileName = Definitions.UpdateCatalogFileName;
    }
}
