using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL.Configurations;

namespace DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL
{
    /// <summary>
    /// How the data of a known device family is integrated with the engineering tool.
    /// </summary>
    public static class KnownPlatforms
    {
        /// <summary>
        /// Protection and control devices come as connectivity packages.
        /// </summary>
        public const IEDTypeDataIntegrationType ProtectionAndControl = IEDTypeDataIntegrationType.ConnectivityPackge;
    }
}
