/*
 * Reports the updates whose download or installation failed, using an XML file in the temp folder
 * as the hand-off between two steps. SaveSelectedUpdatesData picks the failed commands from a
 * completed multi-file install and serializes them to that file. When the form loads, it reads the
 * file back and fills the read-only grid. When the form closes, the file is deleted. Rows appear
 * only if SaveSelectedUpdatesData ran before the form was loaded, and every handler logs
 * exceptions instead of rethrowing them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DRAVEVIO.PCM.UpdateManager.ExceptionHandler;
using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL;
using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL.Configurations;
using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerInterfaces;
using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerUI.Controls.Forms;

namespace DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerUI
{
    public partial class InstallationReport : PcmForm
    {
        /// <summary>
        /// Shared by the save and load steps, so the file is written and read in the same XML
        /// layout.
        /// </summary>
        private UpdateManagerXMLSerializer serializer;
        /// <summary>
        /// Logs to its default folder unless the constructor redirects it.
        /// </summary>
        ExceptionHandler.ExceptionHandler exceptionHandler = new ExceptionHandler.ExceptionHandler();
        UpdateManager updateManager;
        /// <summary>
        /// Combined with Path.GetTempPath() in the save, load and closing steps, so all three act
        /// on the same file.
        /// </summary>
        private const string InstallReportFile = "InstallReport.xml";

        public InstallationReport(UpdateManager updateMgr)
        {
            this.InitializeComponent();
            this.serializer = new UpdateManagerXMLSerializer();
            this.updateManager = updateMgr;
            // The configured log location is used only when it is non-null and the directory
            // exists; otherwise the handler keeps its own folder.
            if ((this.updateManager.UpdateManagerConfiguration.LogFilesLocation != null) && Directory.Exists(this.updateManager.UpdateManagerConfiguration.LogFilesLocation))
                this.exceptionHandler.LogFolder = this.updateManager.UpdateManagerConfiguration.LogFilesLocation;

        }

        /// <summary>
        /// A cancelled download is recorded with the DownloadFailed text. Otherwise, only the
        /// Failed, FailedToDownload and SignatureVerificationFailed install results are kept.
        /// Statuses such as Ready or OnGoing are left out of the report.
        /// </summary>
        public void SaveSelectedUpdatesData(MultiFileInstallManagerCompletedEventArg e)
        {
            //List of info in the update grid
            InstallReport records = new InstallReport { ConnpackList = new List<ConnpackDetails>() };
            try
            {
                foreach (Guid commandId in e.AllCommands.Keys)
                {
                    MultiFileInstallManagerCommand command = e.AllCommands[commandId];
                    // Null entries in the command dictionary are skipped, not treated as failures.
                    if (command != null)
                    {
                        //Collect the files whose download or installation did not succeed
                        if (command.DownloadCommand.DownloadStatus == MultiFileDownloadResult.Cancelled)
                            records.ConnpackList.Add(new ConnpackDetails { ConnpackName = command.DownloadCommand.UpdateItem.InstallableFileName, Status = Dyn_UpdateManagerUI.DownloadFailed, FilePath = command.DownloadCommand.DownloadDirectory });
                        else
                        {
                            // For example, FailedToDownload passes the filter and is shown through
                            // GetInstallStatus as InstallStatusFailedToDownload.
                            InstallResult result = command.InstallStatus;
                            if (result == InstallResult.Failed || result == InstallResult.FailedToDownload ||
                                result == InstallResult.SignatureVerificationFailed)
                                records.ConnpackList.Add(new ConnpackDetails { ConnpackName = command.DownloadCommand.UpdateItem.InstallableFileName, Status = GetInstallStatus(command.InstallStatus), FilePath = command.DownloadCommand.DownloadDirectory });
                        }
                    }
                }

                // With no failures, nothing is written, so the form's load step finds a file only
                // if one already exists.
                if (records.ConnpackList.Any())
                {
                    //Create the report file in the temp folder
                    string serializeFileLocation = Path.Combine(Path.GetTempPath(), InstallReportFile);
                    //Save the table info in the xml file
                    this.serializer.SerializeInstallReport(records, serializeFileLocation);
                }
            }
            catch (Exception ex)
            {
                // An exception inside the loop skips serialization entirely, so the failures
                // collected so far are not saved.
                exceptionHandler.LogMessage(ex, "", "", ErrorSeverity.Moderate);
            }
        }

        /// <summary>
        /// Runs when the form is first shown. A missing file, a null report or a null list leaves
        /// the grid empty.
        /// </summary>
        private void InstallationReport_Load(object sender, EventArgs e)
        {
            try
            {
                //Get the report file path
                string serializeFileLocation = Path.Combine(Path.GetTempPath(), InstallReportFile);
                if (File.Exists(serializeFileLocation))
                {
                    //Get the saved list from the xml file
                    InstallReport serializableInfo = this.serializer.DeserializeInstallReport(serializeFileLocation);
                    if (serializableInfo != null)
                    {
                        if (serializableInfo.ConnpackList != null)
                        {
                            //Dispaly the info from the xml file in the table
                            foreach (ConnpackDetails connpackDetails in serializableInfo.ConnpackList)
                                this.DisplayInGrid(connpackDetails);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                exceptionHandler.LogMessage(ex, "", "", ErrorSeverity.Moderate);
            }
        }

        /// <summary>
        /// The values are passed in column order: name, status, then file path.
        /// </summary>
        private void DisplayInGrid(ConnpackDetails connpackDetails)
        {
            //Add the data in momeory to resultDataGrid table
            this.mRsltDataGrid.Rows.Add(connpackDetails.ConnpackName, connpackDetails.Status, connpackDetails.FilePath);
        }

        /// <summary>
        /// Turns an install result into its display text. Values not listed in the switch return an
        /// empty string, which shows as a blank status cell.
        /// </summary>
        private string GetInstallStatus(InstallResult installReaadStatus)
        {
            string installStatus = string.Empty;
            switch (installReaadStatus)
            {
                case InstallResult.Downloading:
                    installStatus = Dyn_UpdateManagerUI.InstallStatusDownloading;
                    break;
                case InstallResult.Failed:
                    installStatus = Dyn_UpdateManagerUI.InstallStatusFailed;
                    break;
                case InstallResult.FailedToDownload:
                    installStatus = Dyn_UpdateManagerUI.InstallStatusFailedToDownload;
                    break;
                case InstallResult.NotStarted:
                    installStatus = Dyn_UpdateManagerUI.InstallStatusNotStarted;
                    break;
                case InstallResult.OnGoing:
                    installStatus = Dyn_UpdateManagerUI.InstallStatusOnGoing;
                    break;
                case InstallResult.SignatureVerificationFailed:
                    installStatus = Dyn_UpdateManagerUI.InstallStatusSignatureVerificationFailed;
                    break;
                case InstallResult.Ready:
                    installStatus = Dyn_UpdateManagerUI.InstallStatusReady;
                    break;
            }
            return installStatus;
        }


        /// <summary>
        /// Closing raises FormClosing, which removes the report file.
        /// </summary>
        private void onOkButtonClick(object sender, EventArgs e)
        {
            try
            {
                this.Close();
            }
            catch (Exception ex)
            {
                exceptionHandler.LogMessage(ex, "", "", ErrorSeverity.Moderate);
            }
        }

        /// <summary>
        /// Deleting the file means a later load of this form shows nothing until
        /// SaveSelectedUpdatesData writes a new report. A failed delete is only logged, and the
        /// form still closes.
        /// </summary>
        private void InstallationReport_FormClosing(object sender, FormClosingEventArgs e)
        {
            try
            {
                string serializeFileLocation = Path.Combine(Path.GetTempPath(), InstallReportFile);
                //if file exists delete the existing xml file
                if (File.Exists(serializeFileLocation))
                    File.Delete(serializeFileLocation);
            }
            catch (Exception ex)
            {
                exceptionHandler.LogMessage(ex, "", "", ErrorSeverity.Moderate);
            }
        }
    }
}
