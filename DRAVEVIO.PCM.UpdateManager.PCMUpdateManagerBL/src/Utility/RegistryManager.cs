using Microsoft.Win32;

namespace DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL.Utility
{
    /// <summary>
    /// Class RegistryManager
    /// Responsible for performing registry related operations by providing easy to use methods and delegate other operations to <see cref="IRegKey"/>.
    /// Implements the <see cref="IRegistryManager" />
    /// </summary>
    /// <seealso cref="IRegistryManager" />
    public class RegistryManager : IRegistryManager
    {
        /// <summary>
        /// The registry manager instance
        /// </summary>
        static RegistryManager registryManagerInstance = null;

        /// <summary>
        /// Initializes a new instance of the <see cref="RegistryManager"/> class.
        /// </summary>
        private RegistryManager()
        {
        }

        /// <summary>
        /// Gets the registry manager instance.
        /// </summary>
        /// <value>The registry manager instance.</value>
        public static RegistryManager RegistryManagerInstance
        {
            // The instance is created lazily on first read; there is no lock, so two threads
            // reading it first at the same moment may each build an instance.
            get
            {
                if (null == registryManagerInstance)
                {
                    registryManagerInstance = new RegistryManager();
                }

                return registryManagerInstance;
            }
        }

        /// <summary>
        /// Opens the local machine key.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="writable">if set to <c>true</c> [writable].</param>
        /// <returns><see cref="RegKey" /> object based on the passed parameters.</returns>
        public IRegKey OpenLocalMachineKey(string name, bool writable)
        {
            // Returns null when the subkey does not exist, so callers must check the result before
            // use.
            return new RegKey(Registry.LocalMachine).OpenSubKey(name, writable);
        }
    }
}
