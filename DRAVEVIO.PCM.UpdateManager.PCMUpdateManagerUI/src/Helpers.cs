using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL;
using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerInterfaces;
using Microsoft.Win32;
using System;

namespace DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerUI
{
    /// <summary>
    /// Tells from the registry whether packages are on this machine: Windows Installer lists each
    /// installed product under HKLM Uninstall by its product code, and an installed hotfix has a
    /// key named by its HotFixID below its product's hotfix registry path.
    /// </summary>
    internal static class Helpers
    {
        #region - Public Methods -

        /// <summary>
        /// Gets whether the MSI product with this product code is installed.
        /// </summary>
        /// <param name="productCode">the package's product code</param>
        /// <returns>true when HKLM Uninstall holds the product code</returns>
        public static bool CheckMsiInstalled(Guid productCode)
        {
            return KeyExists(Definitions.RegUninstallPath + Definitions.PathDelimiter + productCode.ToString("B").ToUpperInvariant());
        }

        /// <summary>
        /// Gets whether the hotfix with this HotFixID is installed: false without a path or ID.
        /// </summary>
        /// <param name="hotFixRegistryPath">the HKLM path below which installed hotfixes have their keys</param>
        /// <param name="hotFixID">the hotfix's HotFixID</param>
        public static bool CheckHotFixInstalled(string hotFixRegistryPath, string hotFixID)
        {
            return !string.IsNullOrEmpty(hotFixRegistryPath) && !string.IsNullOrEmpty(hotFixID) && KeyExists(hotFixRegistryPath + Definitions.PathDelimiter + hotFixID);
        }

        /// <summary>
        /// Gets whether a finished install left its product on the machine. Commands that leave
        /// no trace to check (EXE, MSI patch, download only) count as installed.
        /// </summary>
        public static bool CheckIfInstalledProperly(MultiFileInstallManagerCommand command)
        {
            return IsInstalled(command) != false;
        }

        /// <summary>
        /// Gets whether a finished uninstall removed its product from the machine.
        /// </summary>
        public static bool CheckIfUninstalledProperly(MultiFileInstallManagerCommand command)
        {
            return IsInstalled(command) != true;
        }

        #endregion

        #region - Private Methods -

        /// <summary>
        /// MSI installs are checked by product code, hotfixes by their HotFixID's key; null when
        /// the command's kind has nothing to check.
        /// </summary>
        private static bool? IsInstalled(MultiFileInstallManagerCommand command)
        {
            Guid productCode;
            switch (command.InstallCommand)
            {
                case InstallCommands.Install:
                case InstallCommands.Uninstall:
                case InstallCommands.Repair:
                    return Guid.TryParse(command.MsiProductCode, out productCode) ? CheckMsiInstalled(productCode) : (bool?)null;
                case InstallCommands.InstallHotFix:
                case InstallCommands.UninstallHotFix:
                    return string.IsNullOrEmpty(command.HotFixRegistryPath) || string.IsNullOrEmpty(command.HotFixID) ? (bool?)null : CheckHotFixInstalled(command.HotFixRegistryPath, command.HotFixID);
                default:
                    return null;
            }
        }

        private static bool KeyExists(string localMachinePath)
        {
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(localMachinePath))
            {
                return key != null;
            }
        }

        #endregion
    }
}
