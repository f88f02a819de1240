using System.Threading;


namespace DRAVEVIO.PCM.UpdateManager.PCMUpdateManager.RunUpdateManager
{
    /// <summary>
    /// One run mode of the update manager, picked by UpdateManagerInstanceFactory from the arguments.
    /// </summary>
    internal abstract class IRunUpdateManager
    {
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
            if (Mutex.TryOpenExisting(PCMUpdateManagerUI.InstallConnpacksFromPCM.UpdateManagerMutexName, out objMutex))
            {
                objMutex.Dispose();
                WindowOptionsAPI.BringMainWindowToFront();
                return false;
            }
            return true;
        }
    }
}
