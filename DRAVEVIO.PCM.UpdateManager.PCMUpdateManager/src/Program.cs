using System;


namespace DRAVEVIO.PCM.UpdateManager.PCMUpdateManager.RunUpdateManager
{
    /// <summary>
    /// The update manager's start.
    /// </summary>
    internal static class Program
    {
        /// <summary>
        /// Runs the mode the arguments select and returns its exit code; -1 when no mode is given.
        /// </summary>
        [STAThread]
        private static int Main(string[] args)
        {
            IRunUpdateManager objRunUpdateManager = UpdateManagerInstanceFactory.GetUMInstance(args);
            return objRunUpdateManager == null ? -1 : objRunUpdateManager.RunUpdateManager(args);
        }
    }
}
