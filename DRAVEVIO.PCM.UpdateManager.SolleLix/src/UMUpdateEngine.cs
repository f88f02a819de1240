using System;
using System.Diagnostics;
using System.IO;
using DRAVEVIO.PCM.UpdateManager.ExceptionHandler;
using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL.Configurations;
using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerInterfaces;
using DRAVEVIO.PCM.UpdateManager.SolleLix.InstallEngine;

namespace DRAVEVIO.PCM.UpdateManager.SolleLix
{
    /// <summary>
    /// Installs updates of the update manager itself: the installers given on the command line
    /// are matched with the update manager updates file, installed one after the other, and their
    /// progress is shown in the progress window, whose Start UM button restarts the update manager.
    /// </summary>
    public class UMUpdateEngine
    {
        #region Variables

        private readonly ExceptionHandler.ExceptionHandler mExceptionHandler = new ExceptionHandler.ExceptionHandler();
        private MultiFileInstallManager mMultiFileInstallManager;

        #endregion

        #region Public methods

        /// <summary>
        /// Shows the progress window and installs the given installers.
        /// </summary>
        /// <param name="installerPaths">Full paths of the installers to install</param>
        public void InstallUM(string[] installerPaths)
        {
            UMUpdateProgressVM progressViewModel = new UMUpdateProgressVM();
            ShowProgressWindow(progressViewModel);
            InstallUpdates(installerPaths, progressViewModel);
        }

        /// <summary>
        /// Installs the given installers with the user's update manager settings and reports the
        /// progress and each installer's status to the view model.
        /// </summary>
        /// <param name="installerPaths">Full paths of the installers to install</param>
        /// <param name="progressViewModel">The view model behind the progress window</param>
        public void InstallUpdates(string[] installerPaths, UMUpdateProgressVM progressViewModel)
        {
            try
            {
                // The settings the update manager itself keeps under the user's local application data.
                string settingsFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), Definitions.UPDATEMANAGERCONFIGFILENAME);
                UpdateManagerSettingConfiguration settings = new UpdateManagerXMLSerializer().DeserializeUpdateManagerSettingsConfig(settingsFile);

                mMultiFileInstallManager = new MultiFileInstallManager(progressViewModel, settings);
                mMultiFileInstallManager.InstallProgress += (progress, status) =>
                {
                    progressViewModel.ProgressValue = progress;
                    progressViewModel.Status = status;
                };
                mMultiFileInstallManager.InstallUpdates(installerPaths);
            }
            catch (Exception ex)
            {
                mExceptionHandler.LogMessage(ex, "UMUpdateEngine.InstallUpdates", "Failed to install the update manager updates", ErrorSeverity.High);
            }
        }

        /// <summary>
        /// Starts the update manager again, from its installation folder under the program files.
        /// </summary>
        public static void StartUMProcess()
        {
            try
            {
                Process.Start(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles) + Definitions.UpdateManagerInstallationDirPath);
            }
            catch (Exception ex)
            {
                new ExceptionHandler.ExceptionHandler().LogMessage(ex, "UMUpdateEngine.StartUMProcess", "Failed to start the update manager", ErrorSeverity.High);
            }
        }

        #endregion

        #region Window

        /// <summary>
        /// Shows the progress window bound to the view model; the application lives as long as the
        /// window. The window's types stay in this member, so the install runs without WPF.
        /// </summary>
        private void ShowProgressWindow(UMUpdateProgressVM progressViewModel)
        {
            UMUpdateShowProgress progressWindow = new UMUpdateShowProgress();
            progressWindow.DataContext = progressViewModel;
            progressWindow.Show();
        }

        #endregion
    }
}
