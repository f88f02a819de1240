/*
 * Opens the update manager window in a WPF application for the elevated relaunch, after checking
 * two named mutexes for other update work. The window is told whether the process really is
 * elevated, and nothing is shown when it reports a second opening. The result is 0 whether or not
 * the window ran.
 */
using System.Windows.Forms;
using System.Threading;
using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerUI;


namespace DRAVEVIO.PCM.UpdateManager.PCMUpdateManager.RunUpdateManager
{
    internal class RunUpdateManagerAsAdmin : IRunUpdateManager
    {
        public override int RunUpdateManager(string[] args)
        {
            if (Validate())
            {
                var objUpdateManager = new PCMUpdateManagerUI.UpdateManager(UACAdminRightsHelper.IsRunAsAdmin());
                if (!objUpdateManager.IsSecondTimeOpening)
                {
                    var application = new System.Windows.Application();
                    application.Run(objUpdateManager);
                }
            }
            return 0;
        }

        /// <summary>
        /// validate run update manager.
        /// </summary>
        /// <returns>false if another update manager running, otherwise true</returns>
        public override bool Validate()
        {
            Mutex objMutext = default;
            if (!base.Validate()) return false;

            // Unlike the other runners, detection work here only brings the main window forward
            // with no message. An install in progress shows a message without bringing the window
            // forward.
            if (Mutex.TryOpenExisting("PCM.DU.WorkTodayDetection", out objMutext) && objMutext != null)
            {
                WindowOptionsAPI.BringMainWindowToFront();
                return false;
            }
            if (Mutex.TryOpenExisting("PCM.DU.InstallInProgress", out objMutext) && objMutext != null)
            {
                MessageBox.Show(Dyn_UpdateManagerResource.UMAnotherInstanceWhenInstallingMissingCPs, "PCM Update Manager",MessageBoxButtons.OK, MessageBoxIcon.Information);
                return false;
            }
            return true;
        }
    }
}
