using System;
namespace DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerUI
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// Class  for RestartManagerInterop
    /// </summary>
    public class RestartManagerInterop
    {
        /// <summary>
        /// Constant for WMQUERYENDSESSION
        /// </summary>
        public const int WMQUERYENDSESSION = 0x0011;

        /// <summary>
        /// Constant for WMENDSESSION
        /// </summary>
        public const int WMENDSESSION = 0x0016;

        /// <summary>
        /// Constant for ENDSESSIONCLOSEAPP
        /// </summary>
        public const int ENDSESSIONCLOSEAPP = 0x00000001;
        /// <summary>
        /// The Windows major version above which Restart Manager is supported.
        /// </summary>
        const int windowsMajorVersion = 5;

        /// <summary>
        /// P/Invoke RegisterApplicationRestart., 
        /// </summary>
        /// <param name="pszCommandline">The commandline</param>
        /// <param name="dwFlags">The flags</param>
        /// <returns>Return integer </returns>
        [DllImport("kernel32.dll", CharSet = CharSet.Auto)]
        public static extern uint RegisterApplicationRestart(string pszCommandline, int dwFlags);

        /// <summary>
        /// Gets a value indicating whether Restart Manager is supported OS.
        /// </summary>
        public static bool IsRestartManagerSupportedOS
        {
            get
            {
                // Major version 6 and above covers Windows Vista and later, where
                // RegisterApplicationRestart is available in kernel32. Check this before calling
                // it, because the entry point is missing on older systems.
                return (System.Environment.OSVersion.Version.Major > windowsMajorVersion);
            }
        }
    }

    /// <summary>
    /// Class for RegisterApplicationRestartDWFlags
    /// </summary>
    public class RegisterApplicationRestartDWFlags
    {
        /// <summary>
        /// Constant for NONE
        /// </summary>
        public const int NONE = 0;

        /// <summary>
        /// Constant for RESTARTNOCRASH
        /// </summary>
        public const int RESTARTNOCRASH = 1;

        /// <summary>
        /// Constant for RESTARTNOHANG
        /// </summary>
        public const int RESTARTNOHANG = 2;

        /// <summary>
        /// Constant for RESTARTNOPATCH
        /// </summary>
        public const int RESTARTNOPATCH = 4;

        /// <summary>
        /// Constant for RESTARTNOREBOOT
        /// </summary>
        public const int RESTARTNOREBOOT = 8;
    }
}
