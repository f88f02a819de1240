using Microsoft.Win32;
using System;

namespace DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL.Utility
{
    /// <summary>
    /// Class RegKey
    /// Performs registry computation filesystem based registry keys
    /// </summary>
    public class RegKey : IRegKey, IDisposable
    {
        /// <summary>
        /// The registry key object provided by framework
        /// </summary>
        private RegistryKey registryKey;

        /// <summary>
        /// Gets the sub key count.
        /// </summary>
        /// <value>The sub key count.</value>
        public int SubKeyCount
        {
            get
            {
                // Reads straight through to the wrapped key, so this throws once the key has been
                // disposed.
                return this.registryKey.SubKeyCount;
            }
        }

        /// <summary>
        /// Gets the value count.
        /// </summary>
        /// <value>The value count.</value>
        public int ValueCount
        {
            get
            {
                return this.registryKey.ValueCount;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RegKey"/> class.
        /// </summary>
        /// <param name="registryKey">The registry key.</param>
        public RegKey(RegistryKey registryKey)
        {
            this.registryKey = registryKey;
        }

        /// <summary>
        /// Opens the sub key.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="writable">if set to <c>true</c> [writable].</param>
        /// <returns><see cref="IRegKey" /> the sub key</returns>
        public IRegKey OpenSubKey(string name, bool writable = false)
        {
            // A null wrapped key yields null here rather than throwing, and so does a subkey that
            // cannot be found.
            RegistryKey registrySubKey = this.registryKey?.OpenSubKey(name, writable);
            if (null == registrySubKey)
            {
                return null;
            }

            // Each call wraps a new framework key that the caller owns and should dispose.
            return new RegKey(registrySubKey);
        }

        /// <summary>
        /// Gets the name of the sub key.
        /// </summary>
        /// <returns>System.String[].</returns>
        public string[] GetSubKeyNames()
        {
            return this.registryKey.GetSubKeyNames();
        }

        /// <summary>
        /// Gets the names of registry keys.
        /// </summary>
        /// <returns>System.String[].</returns>
        public string[] GetValueNames()
        {
            return this.registryKey.GetValueNames();
        }

        /// <summary>
        /// Gets the value.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <returns>System.Object.</returns>
        public object GetValue(string name)
        {
            // Returns null when the value name is absent; the caller must cast the result to the
            // stored registry type.
            return this.registryKey.GetValue(name);
        }

        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// Disposing nulls the wrapped key, so any later member call on this instance throws, and a
        /// second Dispose throws as well.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            this.registryKey.Dispose();
            this.registryKey = null;
        }
    }
}
