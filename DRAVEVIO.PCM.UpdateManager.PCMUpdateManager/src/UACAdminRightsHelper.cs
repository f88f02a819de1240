using System.Linq;
using System.Security.Claims;
using System.Security.Principal;


namespace DRAVEVIO.PCM.UpdateManager.PCMUpdateManager.RunUpdateManager
{
    /// <summary>
    /// Tells whether the user is an administrator and whether this process runs elevated.
    /// </summary>
    internal static class UACAdminRightsHelper
    {
        /// <summary>
        /// SID of the built-in Administrators group.
        /// </summary>
        private const string AdministratorsSid = "S-1-5-32-544";

        /// <summary>
        /// True when the user belongs to the Administrators group, also when UAC runs this process
        /// with a filtered token, which holds the group only as deny-only.
        /// </summary>
        public static bool IsUserInAdminGroup()
        {
            using (WindowsIdentity identity = WindowsIdentity.GetCurrent())
            {
                return new WindowsPrincipal(identity).IsInRole(WindowsBuiltInRole.Administrator)
                    || identity.Claims.Any(claim => claim.Type == ClaimTypes.DenyOnlySid && claim.Value == AdministratorsSid);
            }
        }

        /// <summary>
        /// True when this process runs with administrator rights (elevated).
        /// </summary>
        public static bool IsRunAsAdmin()
        {
            using (WindowsIdentity identity = WindowsIdentity.GetCurrent())
            {
                return new WindowsPrincipal(identity).IsInRole(WindowsBuiltInRole.Administrator);
            }
        }
    }
}
