/*
 * Handles the command lines that install or activate connpacks: an optional guard against
 * concurrent update work, then a download, install and activate run. If that run has a progress
 * form, the form drives a Windows Forms message loop, and the run's exit code is returned
 * afterwards. The guard only checks whether two named mutexes exist and never takes either of
 * them.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Threading;
using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerUI;


namespace DRAVEVIO.PCM.UpdateManager.PCMUpdateManager.RunUpdateManager
{
    internal class RunUMToActiaveOrInstallMissingConnpacks : IRunUpdateManager
    {
        public override int RunUpdateManager(string[] args)
        {
            InstallConnpacksFromPCM installConnpacksFromPCM = default;
            try
            {
                // Only a -Silent run is checked for other update work; other argument lists go
                // straight to installation. A failed check returns -1 before anything is created.
                if (args.Contains("-Silent") && !Validate()) return -1;
                installConnpacksFromPCM = new InstallConnpacksFromPCM(args);
                installConnpacksFromPCM.DownloadInstallAndActivateConnpacks();
                // Application.Run blocks here until the progress form closes, so ExitCode is read
                // only after the visible run ends.
                if (installConnpacksFromPCM.ProgressForm != null)
                    Application.Run(installConnpacksFromPCM.ProgressForm);
                return installConnpacksFromPCM.ExitCode;
            }
            catch (Exception ex)
            {
                MessageBox.Show(Dyn_UpdateManagerResource.InstallAndActiveConnPacks, ex.Message ,MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                // Its download and install threads keep the process alive until it is disposed.
                installConnpacksFromPCM?.Dispose();
            }
            // Reached only after an exception was reported, because success returns from inside
            // the try.
            return -1;
        }

        /// <summary>
        /// validate run update manager.
        /// </summary>
        /// <returns>false if another update manager running, otherwise true</returns>
        public override bool Validate()
        {
            Mutex objMutext = default;
            if (!base.Validate()) return false;

            // TryOpenExisting only opens a mutex by name, so a true result means some process has
            // created it. Detection work is tested before installs.
            if(Mutex.TryOpenExisting("PCM.DU.WorkTodayDetection", out objMutext) && objMutext != null)
            {
                MessageBox.Show(Dyn_UpdateManagerResource.UMAnotherInstanceFromPCM, "PCM Update Manager", MessageBoxButtons.OK, MessageBoxIcon.Information);
                WindowOptionsAPI.BringMainWindowToFront();
                return false;
            }
            if (Mutex.TryOpenExisting("PCM.DU.InstallInProgress", out objMutext) && objMutext != null)
            {
                MessageBox.Show(Dyn_UpdateManagerResource.UMAnotherProgramInstallMessage, "PCM Update Manager", MessageBoxButtons.OK, MessageBoxIcon.Information);
                WindowOptionsAPI.BringMainWindowToFront();
                return false;
            }
            return true;
        }
    }
}
