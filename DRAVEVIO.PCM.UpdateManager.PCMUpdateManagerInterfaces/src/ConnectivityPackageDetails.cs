
namespace DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerInterfaces
{
    /// <summary>
    /// Records one package's old and changed version strings. Both start null, and nothing here
    /// checks their format or compares them.
    /// </summary>
    public class ConnectivityPackageDetails
    {
        #region Private variables

        private string m_connectivityPackageChangedVersion;
        private string m_connectivityPackageOldVersion;

        #endregion Private variables

        #region Public variables

        /// <summary>
        /// Gets or sets changed version of connectivity package
        /// </summary>
        public string ConnectivityPackageChangedVersion
        {
            get { return this.m_connectivityPackageChangedVersion; }

            set { this.m_connectivityPackageChangedVersion = value; }
        }

        /// <summary>
        /// Gets or sets old version of connectivity package
        /// </summary>
        public string ConnectivityPackageOldVersion
        {
            get { return this.m_connectivityPackageOldVersion; }

            set { this.m_connectivityPackageOldVersion = value; }
        }

        #endregion Public variables
    }
}
