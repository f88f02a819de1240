using System.Threading;


namespace DRAVEVIO.PCM.UpdateManager.PCMUpdateManager.RunUpdateManager
{
    /// <summary>
    /// One run mode of the update manager, picked by UpdateManagerInstanceFactory from the arguments.
    /// </summary>
    internal abstract class IRunUpdateManager
    {
        /// <summary>
        /// The mutex a running update manager holds (InstallConnpacksFromPCM and the main window).
        /// </summary>
        private const string UpdateManagerMutexName = "Global\\{2F899E9D-0F42-4fca-6E8D-7CAB656C6B4E}";

        /// <summary>
        /// Runs the mode and returns the program's exit code.
        /// </summary>
        public abstract int RunUpdateManager(string[] args);

        /// <summary>
        /// validate run update manager.
        /// </summary>
        /// <returns>false if another update manager running, otherwise true</returns>
        public virtual bool Validate()
        {
            Mutex objMutex;
            if (Mutex.TryOpenExisting(UpdateManagerMutexName, out objMutex))
            {
                objMutex.Dispose();
                WindowOptionsAPI.BringMainWindowToFront();
                return false;
            }
            return true;
        }
    }
}
