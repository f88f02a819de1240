/*
 * Starts the update manager for a plain launch. Once the mutex checks pass, a user in the
 * administrators group whose process is not elevated is asked whether to elevate. Yes relaunches
 * this executable elevated with -RunUMAdmin, which the factory routes to RunUpdateManagerAsAdmin,
 * and No opens the window unelevated. Other users and already elevated processes open the window
 * directly, and every path returns 0.
 */
using System.Reflection;
using System.Windows.Forms;
using System.Threading;
using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerUI;


namespace DRAVEVIO.PCM.UpdateManager.PCMUpdateManager.RunUpdateManager
{
    internal class RunUpdateManagerWithNoArgs : IRunUpdateManager
    {
        public override int RunUpdateManager(string[] args)
        {
            if (Validate())
            {
                bool isUserInAdminGroup = UACAdminRightsHelper.IsUserInAdminGroup();
                bool isRunAsAdmin = UACAdminRightsHelper.IsRunAsAdmin();
                // For example, an admin-group member who started the program normally gets true
                // and false here, so the dialog appears. An already elevated process skips the
                // dialog.
                if (isUserInAdminGroup && !isRunAsAdmin)
                {
                    AdminRightRequest adminRightRequest = new AdminRightRequest();
                    DialogResult result = adminRightRequest.ShowDialog();
                    if (result == DialogResult.Yes)
                    {
                        try
                        {
                            var process = new System.Diagnostics.Process()
                            {
                                StartInfo =
                                {
                                    FileName = Assembly.GetExecutingAssembly().Location,
                                    Arguments = "-RunUMAdmin",
                                    Verb = "runas" // verb to run as elevated
                                }
                            };
                            // This process does no more work after starting the elevated copy. Any
                            // failure to start that copy, such as a declined elevation prompt, is
                            // swallowed and still returns 0.
                            process.Start();
                        }
                        catch { }
                        return 0;
                    }
                    else if (result == DialogResult.No)
                    {
                        var objUpdateManager = new PCMUpdateManagerUI.UpdateManager(isRunAsAdmin);
                        if (!objUpdateManager.IsSecondTimeOpening)
                        {
                            var application = new System.Windows.Application();
                            application.Run(objUpdateManager);
                        }
                    }
                    // Any result other than Yes or No, such as closing the dialog, ends here
                    // without opening a window.
                    return 0;
                }
                var objUpdateManager1 = new PCMUpdateManagerUI.UpdateManager(isRunAsAdmin);
                if (!objUpdateManager1.IsSecondTimeOpening)
                {
                    var application = new System.Windows.Application();
                    application.Run(objUpdateManager1);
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

            // Here both cases bring the main window forward, and only the install-in-progress case
            // also shows a message.
            if (Mutex.TryOpenExisting("PCM.DU.WorkTodayDetection", out objMutext) && objMutext != null)
            {
                WindowOptionsAPI.BringMainWindowToFront();
                return false;
            }
            if (Mutex.TryOpenExisting("PCM.DU.InstallInProgress", out objMutext) && objMutext != null)
            {
                MessageBox.Show(Dyn_UpdateManagerResource.UMAnotherInstanceWhenInstallingMissingCPs, "PCM Update Manager", MessageBoxButtons.OK, MessageBoxIcon.Information);
                WindowOptionsAPI.BringMainWindowToFront();
                return false;
            }
            return true;
        }
    }
}
