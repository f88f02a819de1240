namespace DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerUI
{
    using System.Collections.Generic;

    /// <summary>
    /// Holds every installed version of one connpack, so a single name can carry several version
    /// strings.
    /// </summary>
    internal class InstalledConnpackInformation
    {
        /// <summary>
        /// Gets or sets the connpack name that has been installed.
        /// </summary>
        public string ConnpackName { get; set; }

        /// <summary>
        /// Gets or sets the version of the installed connpack.
        /// </summary>
        public List<string> InstalledCPVersions { get; set; }
    }
}
