using DRAVEVIO.PCM.UpdateManager.ExceptionHandler;
using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL;
using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerInterfaces;
using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerUI.Controls;
using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerUI.Controls.Forms;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Forms;
using System.Linq;
using System.IO;
using System.Threading.Tasks;
using System.Drawing;

namespace DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerUI
{
    public partial class DownloadAndInstallProgressWindow : PcmForm
    {
        #region Member Variables
        private int mFrameHeight;
        private int mExpandedHeight;
        private int mCollapsedHeight;
        private int mDownloadedSizeRight;
        /// <summary>
        /// Read on every progress event and on install reset, so changes take effect on the next
        /// update.
        /// </summary>
        public bool IsCancelButtonVisible { get; set; }
        public bool IsCancelButtonEnabled { get; set; }
        /// <summary>
        /// When true, user closes are never vetoed, ProgressClosing is raised on close, and the
        /// window closes itself once every command is Completed.
        /// </summary>
        public bool IsExternalCall { get; set; }

        /// <summary>
        /// Raised from FormClosing only for external calls, with (all commands completed, true).
        /// </summary>
        public event Action<bool, bool> ProgressClosing;
        public bool ExitApplicationOnClosing { get; set; }
        bool mRebuildGridOnNextProgress;
        ExceptionHandler.ExceptionHandler mCustomErrorHandler = new ExceptionHandler.ExceptionHandler();
        string mExportImportLocation = string.Empty;
        ProgressMode mProgressType;

        /// <summary>
        /// Keyed by the same Guid stored in each download row's Tag. It stays null until the first
        /// non-empty progress event rebuilds the grid.
        /// </summary>
        Dictionary<Guid, MultiFileInstallManagerCommand> mCommands = null;
        MultiFileDownloadManager mMultiFileDownloadManager;
        #endregion

        #region Constants
        const int CS_NOCLOSE = 512;
        #endregion

        #region Public Events
        public delegate void DownloadCancelEventHandler(ProgressMode progressMode, MultiFileDownloadCommand cancelDownload);
        public event DownloadCancelEventHandler DownloadCancelEvent;

        public delegate void EnqueueDownloadCancelCommandsEventHandler(Guid cancelDownloadCommandId);
        public event EnqueueDownloadCancelCommandsEventHandler EnqueueDownloadCancelCommandEvent;

        #endregion

        #region Public Methods
        public DownloadAndInstallProgressWindow(IUpdateManagerConfiguration umConfig)
        {
            this.InitializeComponent();

            // GetInstance suggests one shared manager for the process. The cancel-all flag set on
            // it in CancelJobAll is then visible beyond this window.
            mMultiFileDownloadManager = MultiFileDownloadManager.GetInstance(umConfig);// Initialize the download manager

            // Adjust window
            mFrameHeight = this.Height - panelMain.Height;
            mCollapsedHeight = panelControl.Height + mFrameHeight;
            mExpandedHeight = mCollapsedHeight + panelGrid.Height;
            // The window starts collapsed. Its text must match btnDetails.Text, because
            // btnDetails_Click decides the direction from that text.
            this.Size = new Size(this.Width, mCollapsedHeight);
            btnDetails.Text = Dyn_UpdateManagerUI.More;
            // This stores a right-edge anchor (the label's left edge plus 5).
            // lblDownloadedSize_SizeChanged keeps the label's right side on it as the text length
            // changes.
            mDownloadedSizeRight = lblDownloadedSize.Left + 5;
            grdUpdateList.Rows.Clear();
            this.Text = Dyn_UpdateManagerUI.Downloading;
        }        

        public void ReceiveData(MultiFileInstallManagerProgressEventArg e)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new Action<MultiFileInstallManagerProgressEventArg>(ReceiveData), e);
            }
            else
            {
                // The grid and the details button become usable only once progress data arrives.
                if (!grdUpdateList.Visible)
                {
                    grdUpdateList.Visible = true;

                    btnDetails.Enabled = true;
                }

                // Cancel visibility is reapplied on every progress event, so changing
                // IsCancelButtonVisible takes effect on the next update.
                btnClose.Visible = IsCancelButtonVisible;

                switch (e.OperationType)
                {
                    case OperationType.Download:
                        mProgressType = ProgressMode.Download;                       

                        if (!ColOpenDownload.Visible)
                        {
                            ColOpenDownload.Visible = true;
                        }                      

                        lblDownloadedSize.Text = string.Format(Dyn_UpdateManagerUI.downloadedSizeAndSpeed, e.TotalTransferredInMB, e.TotalDownloadSizeInMB, e.CurrentDownloadSpeed);
                        // A zero estimate clears the status instead of calling GetRemainingTime.
                        lblStatus.Text = e.EstimatedDownloadTimeRemaining.TotalSeconds == 0 ? string.Empty : GetRemainingTime(e.EstimatedDownloadTimeRemaining);
                        break;
                    case OperationType.Install:
                        mProgressType = ProgressMode.Install;

                        // Install and uninstall rows have no folder or cancel action, so the icon
                        // column is hidden.
                        if (ColOpenDownload.Visible)
                        {
                            ColOpenDownload.Visible = false;
                        }

                        lblDownloadedSize.Text = string.Empty;
                        lblStatus.Text = e.InstallProgressText;
                        break;
                    case OperationType.Uninstallation:
                        mProgressType = ProgressMode.Uninstall;

                        if (ColOpenDownload.Visible)
                        {
                            ColOpenDownload.Visible = false;
                        }

                        lblDownloadedSize.Text = string.Empty;
                        lblStatus.Text = e.InstallProgressText;
                        break;
                }

                UpdateAllItemStatus(e);
                UpdateDownloadItemProgress(e);
            }
        }

        // This method facilitates to lock controls while exporting and importing process is in progress...
        public void SetFormControls(string status, bool isCloseEnabled, bool isProgressBarVisible)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new Action<string, bool, bool>(SetFormControls), status, isCloseEnabled, isProgressBarVisible);
            }
            else
            {                    
                this.btnClose.Enabled = isCloseEnabled;
                this.progBarDownloadProgress.Visible = isProgressBarVisible;
                this.lblStatus.Text = status;                                   
            }
        }

        public void DownloadInstallCompleted(MultiFileInstallManagerCompletedEventArg e)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new Action<MultiFileInstallManagerCompletedEventArg>(DownloadInstallCompleted), e);
            }
            else
            {
                // Tells the next ReceiveData call to rebuild the grid from its fresh command set.
                // Without it, a following operation (for example install after download) would try
                // to patch rows whose keys may no longer match.
                mRebuildGridOnNextProgress = true;

                #region Enable/Disable Buttons
                btnClose.Visible = true;
                btnClose.Enabled = true;
                btnClose.Text = Dyn_UpdateManagerUI.CLOSE;
                #endregion Enable/Disable Buttons

                lblDownloadedSize.Text = string.Empty;
                lblStatus.Text = string.Empty;

                TryUpdateCompletionStatus(e);

                if (e.OperationType == OperationType.Download)
                {
                    foreach (DataGridViewRow iRow in grdUpdateList.Rows)
                    {
                        // This cast assumes every row has a Guid Tag, as in download rows. Export
                        // rows carry string tags, but they are cleared before downloads complete.
                        Guid guid = (Guid)iRow.Tag;
                        if (mCommands[guid].DownloadCommand.DownloadStatus == MultiFileDownloadResult.Done)
                        {
                            // The value is compared by reference with the cached bitmap, so the
                            // cell is only rewritten when it holds a different object. This avoids
                            // repainting rows that already show the icon.
                            if (iRow.Cells[ColOpenDownload.Name].Value != (object)OpenFolderIcon)
                            {
                                iRow.Cells[ColOpenDownload.Name].Value = OpenFolderIcon;
                            }
                        }
                    }
                }

                // With no rows left (for example after every job was cancelled), the title is
                // blanked instead of showing a completion summary.
                if (grdUpdateList.Rows.Count == 0)
                {
                    this.Text = string.Empty;
                }

                // Only external callers get an automatic close, and only once every command
                // reports Completed.
                if (IsExternalCall)
                {
                    if (IsOperationCompleted())
                    {
                        // The close is started from a pool task instead of being called directly.
                        // CloseForm then sees InvokeRequired and marshals back to the UI thread,
                        // so the close runs after this handler has returned.
                        Task.Factory.StartNew(CloseForm);
                    }
                }
            }
        }

        // This method facilitates to reset the progressbar, label, grid when exporting and importing process started...
        public void ResetControlsForExportProgress(List<string> selectedFiles, int numberOfAvailableInstallables, string exportOrImportLocation)
        {
            if (this.InvokeRequired)
            {
                // Invoke the main thread for updating user interface...
                this.Invoke(new Action<List<string>, int, string>(ResetControlsForExportProgress), selectedFiles, numberOfAvailableInstallables, exportOrImportLocation);
            }
            else
            {
                // Set first so that later Delete presses, right-clicks and cell clicks see a
                // non-download mode and do not try to cancel jobs.
                mProgressType = ProgressMode.Export;                 
                mExportImportLocation = exportOrImportLocation; // Assign the export or import location...
                progBarDownloadProgress.Value = 0; // Reset the progress bar...
                // The maximum is the number of selected files (0 when the list is null).
                // ReceiveExportProgress later writes e.Progress directly, so that value must stay
                // within this range.
                progBarDownloadProgress.Maximum = (selectedFiles != null ? selectedFiles.Count : 0);

                btnDetails.Text = Dyn_UpdateManagerUI.Less; // Reset the button's text...
                // The text was set to Less on the line above, so this call always collapses and
                // leaves the button reading More.
                btnDetails_Click(null, null); // Collapse the details...
                btnDetails.Visible = false; // Show or Hide the Toggle (+/-) button...
                btnClose.Visible = false; // Reset the close button...
                lblDownloadedSize.Text = string.Empty; // Reset the time slot label...
                lblStatus.Text = string.Empty; // Reset the label...
                grdUpdateList.Rows.Clear(); // Reset the grid...

                // The size argument is left empty until the first progress report supplies the
                // real total.
                this.Text = string.Format(Dyn_UpdateManagerUI.EXPORTPROGRESSSHORT, numberOfAvailableInstallables, string.Empty);
                this.BringToFront(); // Helps to bring the control to the front...
                // Export rows have no serial number; ShowExportCompletionMessage turns the column
                // back on when it lists failed items.
                grdUpdateList.Columns[ColSerialNumber.Name].Visible = false;
                grdUpdateList.Columns[ColFile.Name].HeaderText = string.Format(Dyn_UpdateManagerUI.EXPORTLOCATION, string.Empty);                                     
            }
        }

        // This method facilitate to reset the progressbar, label, grid when installing progress started...
        public void ResetControlsForInstallProgress()
        {
            if (this.InvokeRequired)
            {
                // Invoke the main thread for updating user interface...
                this.Invoke(new Action(ResetControlsForInstallProgress));
            }
            else
            {
                progBarDownloadProgress.Value = 0; // Reset the progress bar...
                progBarDownloadProgress.Maximum = 100; // Reset the maximum value of the progress bar...
                btnDetails.Text = Dyn_UpdateManagerUI.Less; // Set the Toggle button's text...
                // As in export reset, this forces a collapse no matter what state the window was
                // in.
                btnDetails_Click(null, null); // Collapse the details...
                btnDetails.Visible = true; // Show or Hide the Toggle button...
                btnClose.Visible = this.IsCancelButtonVisible; // Show Close button...
                lblDownloadedSize.Text = string.Empty; // Reset the time label...
                lblStatus.Text = string.Empty; // Reset the label...
                grdUpdateList.Rows.Clear(); // Reset the grid...
                this.BringToFront();
                // Install progress does not show file sizes. This column is hidden only here, so
                // install mode leaves it hidden afterwards.
                grdUpdateList.Columns[ColSize.Name].Visible = false;
            }
        }

        // This method facilitates to receive the export or import progress...
        public void ReceiveExportProgress(ExportImportManagerEventArgs e)
        {           
            if (this.InvokeRequired)
            {
                // Invoke the main thread for updating user interface...
                this.Invoke(new Action<ExportImportManagerEventArgs>(ReceiveExportProgress), e);
            }
            else
            {
                // Copying the mode from the event lets import progress also block download-only
                // actions such as cancel and the context menu.
                mProgressType = e.ProgressMode;

                switch (e.ProgressMode)
                {
                    case ProgressMode.Export:
                        {
                            lblStatus.Text = string.Format(Dyn_UpdateManagerUI.EXPORTPROGRESS, e.TotalFilesCount, e.TotalExportedFilesSize, e.DestinationFolderPath);
                            this.Text = string.Format(Dyn_UpdateManagerUI.EXPORTPROGRESSSHORT, e.TotalFilesCount, e.TotalExportedFilesSize);
                        }
                        break;
                    case ProgressMode.Import:
                        {
                            lblStatus.Text = string.Format(Dyn_UpdateManagerUI.IMPORTPROGRESS, e.TotalFilesCount, e.TotalExportedFilesSize, e.DestinationFolderPath);
                            this.Text = string.Format(Dyn_UpdateManagerUI.IMPORTPROGRESSSHORT, e.TotalFilesCount, e.TotalExportedFilesSize);
                        }
                        break;
                }

                // Written without a range check. This relies on the maximum set in
                // ResetControlsForExportProgress.
                progBarDownloadProgress.Value = e.Progress; // Update the progress bar...
                lblDownloadedSize.Text = e.TimeRemaining; // To display time slot...
            }
        }

        // This method facilitates to notify ui exporting method is completed...
        public void ExportCompleted(ExportOrImportEventArgs e)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new Action<ExportOrImportEventArgs>(ExportCompleted), e);
            }
            else
            {              
                btnClose.Visible = true;
                // Set return button properties...
                btnClose.Text = Dyn_UpdateManagerUI.CLOSE;
                btnDetails.Visible = true;
                grdUpdateList.Rows.Clear();

                // Order matters: a total failure is reported before partial failures, and success
                // with an empty FailedItems list is handled last.
                if (!e.IsExportOrImportSuccessful)
                {
                    ShowExportImportFailure(e);
                }
                else if (e.FailedItems != null && e.FailedItems.Count > 0)
                {
                    // A successful run with failed items lists only the failures. No row for the
                    // destination folder is added in this case.
                    lblStatus.Text = e.ProgressType == ProgressMode.Export ? string.Format(Dyn_UpdateManagerUI.EXPORTFAILED) : e.ProgressType == ProgressMode.Import ? string.Format(Dyn_UpdateManagerUI.IMPORTFAILED) : string.Empty;

                    // Show the list of items which are not exported...
                    ShowExportCompletionMessage(e);                        
                }
                else if (e.IsExportOrImportSuccessful)
                {
                    // Show the final status...
                    lblStatus.Text = e.ProgressType == ProgressMode.Export ? string.Format(Dyn_UpdateManagerUI.EXPORTSUCCESSFUL) : e.ProgressType == ProgressMode.Import ? string.Format(Dyn_UpdateManagerUI.IMPORTSUCCESSFUL) : string.Empty;

                    // Create the new row which is consisting of exported installable details...
                    DataGridViewRow gridRow = new DataGridViewRow();
                    // A string Tag marks this as the destination-folder row. The click and
                    // explorer handlers check for a string before trying the Guid lookup in
                    // mCommands.
                    gridRow.Tag = mExportImportLocation;

                    // Add the created row in grid...
                    int rowIndex = grdUpdateList.Rows.Add(gridRow);

                    grdUpdateList.Rows[rowIndex].Cells[ColFile.Name].Value = mExportImportLocation;

                    DatGridViewProgressCell cell = (DatGridViewProgressCell)grdUpdateList.Rows[rowIndex].Cells[DownloadOperation.Name];
                    cell.IsProgressbarCell = false;

                    // Show the item completed...
                    cell.Value = Dyn_UpdateManagerUI.EXPORTED;

                    // The folder icon is set without a download status, so clicking it in
                    // CellClick goes straight to TryOpenFolder through the string Tag.
                    grdUpdateList.Rows[rowIndex].Cells[ColOpenDownload.Name].Value = OpenFolderIcon;

                    // Show the closing message...
                    this.Text = e.ProgressType == ProgressMode.Export ? string.Format(Dyn_UpdateManagerUI.EXPORTED) : e.ProgressType == ProgressMode.Import ? string.Format(Dyn_UpdateManagerUI.IMPORTED) : string.Empty;
                }

                lblDownloadedSize.Text = string.Empty;
                btnClose.Enabled = true;
            }
        }      
        #endregion Public Methods

        #region PRIVATE methods

        private void ShowExportImportFailure(ExportOrImportEventArgs e)
        {
            // An invalid path is checked first. Disk-space messages appear only when the path
            // itself was accepted.
            if (!e.IsValidExportPath)
            {
                lblStatus.Text = e.ProgressType == ProgressMode.Export ? string.Format(Dyn_UpdateManagerUI.InvalidExportImportPath, Dyn_UpdateManagerUI.EXPORT, e.ExportOrImportDrive) : string.Format(Dyn_UpdateManagerUI.InvalidExportImportPath, Dyn_UpdateManagerUI.Import, e.ExportOrImportDrive);
                this.Text = e.ProgressType == ProgressMode.Export ? string.Format(Dyn_UpdateManagerUI.EXPORTFAILED) : e.ProgressType == ProgressMode.Import ? string.Format(Dyn_UpdateManagerUI.IMPORTFAILED) : string.Empty;
            }
            else if (!e.IsDiscSpaceAvailableForExport || !e.IsDiscSpaceAvailableForImport)
            {
                lblStatus.Text = e.ProgressType == ProgressMode.Export ? string.Format(Dyn_UpdateManagerUI.ExportDiskSpaceError) : string.Format(Dyn_UpdateManagerUI.ImportDiskSpaceError);
                this.Text = Dyn_UpdateManagerUI.completedWithErrors;
            }
        }

        /// <summary>
        /// Lists each failed item with a running serial number starting at 1. Each row's Tag is the
        /// item's exported path, so clicking the row opens that path.
        /// </summary>
        private void ShowExportCompletionMessage(ExportOrImportEventArgs e)
        {          
            DataGridViewRow gridRow;         
            int serialNumber = 0;

            grdUpdateList.Columns[ColFile.Name].HeaderText = string.Format(Dyn_UpdateManagerUI.EXPORTLOCATION, string.Empty);
            grdUpdateList.Columns[ColSize.Name].Visible = false;
            this.Text = Dyn_UpdateManagerUI.completedWithErrors;        

            // Show the serial number column...
            grdUpdateList.Columns[ColSerialNumber.Name].Visible = true;

            int rowIndex = 0;
            foreach (ExportManagerSelectedItem item in e.FailedItems)
            {
                gridRow = new DataGridViewRow();
                gridRow.Tag = item.ExportedPath;
                rowIndex = grdUpdateList.Rows.Add(gridRow);

                grdUpdateList.Rows[rowIndex].Cells[ColSerialNumber.Name].Value = ++serialNumber;
                // Only the file name without its extension is shown; the full path stays in the
                // Tag.
                grdUpdateList.Rows[rowIndex].Cells[ColFile.Name].Value = Path.GetFileNameWithoutExtension(item.ExportedPath);

                DatGridViewProgressCell cell = (DatGridViewProgressCell)grdUpdateList.Rows[rowIndex].Cells[DownloadOperation.Name];
                cell.IsProgressbarCell = false;
                cell.Value = item.Error;

            }
            grdUpdateList.Refresh();                      
        }

        /// <summary>
        /// Safe to call from any thread: off the UI thread it re-enters itself through Invoke,
        /// which blocks the caller until the form has handled Close.
        /// </summary>
        private void CloseForm()
        {
            if (this.InvokeRequired)
            {
                // Invoke the main thread for updating user interface...
                this.Invoke(new Action(CloseForm));
            }
            else
            {
                this.Close(); // Close the progress window...
            }
        }

        /// <summary>
        /// TimeSpan.Hours is only the hours component (0–23), so whole days are dropped: a span of
        /// 1 day 2 hours takes the first branch with Hours 2.
        /// </summary>
        private string GetRemainingTime(TimeSpan estimatedTime)
        {
            if (estimatedTime.Hours > 0)
            {
                return string.Format(Dyn_UpdateManagerUI.HourMinSecLeft, estimatedTime.Hours, estimatedTime.Minutes, estimatedTime.Seconds);
            }
            else if ((estimatedTime.Hours == 0) && (estimatedTime.Minutes > 1) && (estimatedTime.Minutes < 2))
            {
                return string.Format(Dyn_UpdateManagerUI.MoreThanOneMinLeft, estimatedTime.Minutes);
            }
            else if ((estimatedTime.Hours == 0) && (estimatedTime.Minutes > 0))
            {
                return string.Format(Dyn_UpdateManagerUI.MinSecLeft, estimatedTime.Minutes, estimatedTime.Seconds);
            }
            else if ((estimatedTime.Hours == 0) && (estimatedTime.Minutes == 0) && (estimatedTime.Seconds > 0))
            {
                return string.Format(Dyn_UpdateManagerUI.SecFormat, estimatedTime.Seconds);
            }
            else
            {
                // Reached for spans that are zero or negative in every component checked above.
                return string.Empty;
            }
        }

        private void UpdateDownloadItemProgress(MultiFileInstallManagerProgressEventArg e)
        {
            OperationType operationType = e.OperationType;

            if (operationType == OperationType.Download)
            {
                // ProgressBar.Value throws ArgumentOutOfRangeException above Maximum, so download
                // progress is capped. For example, with Maximum 100, a report of 103 shows 100.
                progBarDownloadProgress.Value = e.DownloadProgress > progBarDownloadProgress.Maximum ? progBarDownloadProgress.Maximum : e.DownloadProgress;

                // The title keeps its previous text until some progress exists, so 0% is never
                // shown as a percentage.
                if (progBarDownloadProgress.Value > 0)
                {
                    this.Text = string.Format(Dyn_UpdateManagerUI.percentDownload, progBarDownloadProgress.Value);
                }
            }
            else if (operationType == OperationType.Install || operationType == OperationType.Uninstallation)
            {
                progBarDownloadProgress.Value = e.InstallProgressValue;
                this.Text = e.InstallProgressText;
            }
        }

        /// <summary>
        /// Maps an install result to display text. Results not listed here, including Completed,
        /// give an empty string. Several results change wording when the operation is an uninstall.
        /// </summary>
        private string GetTextForInstallStatus(InstallResult installStatus, OperationType operationType)
        {
            string text = string.Empty;

            switch (installStatus)
            {
                case InstallResult.Downloading:
                    text = Dyn_UpdateManagerUI.InstallStatusDownloading;
                    break;
                case InstallResult.InstallFailure:
                    if(operationType == OperationType.Uninstallation)
                    {
                        text = Dyn_UpdateManagerUI.UninstallStatusFailed;
                    }
                    else
                    {
                        text = Dyn_UpdateManagerUI.InstallStatusFailed;
                    }                    
                    break;
                case InstallResult.InstallFailureSinceDownloadFailed:
                    text = Dyn_UpdateManagerUI.InstallStatusFailedToDownload;
                    break;
                case InstallResult.ItemToDownload:
                    if (operationType == OperationType.Uninstallation)
                    {
                        text = Dyn_UpdateManagerUI.UninstallStatusNotStarted;
                    }
                    else
                    {
                        text = Dyn_UpdateManagerUI.InstallStatusNotStarted;
                    }                   
                    break;
                case InstallResult.OnGoing:
                    if (operationType == OperationType.Uninstallation)
                    {
                        text = Dyn_UpdateManagerUI.UninstallStatusOnGoing;
                    }
                    else
                    {
                        text = Dyn_UpdateManagerUI.InstallStatusOnGoing;
                    }                   
                    break;
                case InstallResult.SignatureVerificationFailed:
                    text = Dyn_UpdateManagerUI.InstallStatusSignatureVerificationFailed;
                    break;
                case InstallResult.Success:
                    if (operationType == OperationType.Uninstallation)
                    {
                        text = Dyn_UpdateManagerUI.UninstallStatusReady;
                    }
                    else
                    {
                        text = Dyn_UpdateManagerUI.InstallStatusReady;
                    }                   
                    break;
                // This text is used by TryUpdateCompletionStatus for retired items whose install
                // did not finish.
                case InstallResult.ConnpackRetiredSinceDownloadFailed:
                    text = Dyn_UpdateManagerUI.InstallStatusFailedForRetiredConnpack;
                    break;
            }

            return text;
        }

        /// <summary>
        /// Returns true only when every command is Completed or the dictionary is empty. A null
        /// mCommands (no progress yet) returns false. If the loop throws, the error is logged and
        /// the method still returns true.
        /// </summary>
        private bool IsOperationCompleted()
        {
            try
            {
                if (mCommands != null)
                {
                    foreach (MultiFileInstallManagerCommand Command in mCommands.Values)
                    {
                        if (Command.InstallStatus != InstallResult.Completed)
                        {
                            return false;
                        }
                    }
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                // The exception is logged but not rethrown, so control reaches the final `return
                // true`.
                mCustomErrorHandler.LogMessage(ex, "check for Close option", ex.StackTrace, ErrorSeverity.Critical);
            }
            return true;
        }

        private void UpdateAllItemStatus(MultiFileInstallManagerProgressEventArg e)
        {
            int rowIndex;
            int serialNumber;
            DataGridViewRow gridRow;

            var allStatusUpdateItems = e.AllCommands;
            // This counts every command whose download is Done. It is used only as a yes/no switch
            // below: when any item has already been downloaded, install and uninstall rows start
            // with the "not started" text instead of their own status.
            var numberOfDownloadedItems = allStatusUpdateItems.Where(command => command.Value.DownloadCommand.DownloadStatus == MultiFileDownloadResult.Done).Count();

            // The grid is rebuilt from scratch in two cases: when the first non-empty command set
            // arrives while the grid is still empty, or when DownloadInstallCompleted has set
            // mRebuildGridOnNextProgress. Every other update with commands goes to ChildOperation, which
            // patches existing rows in place and never adds rows for new keys.
            if ((e.AllCommands.Count > 0 && grdUpdateList.Rows.Count == 0)
                || mRebuildGridOnNextProgress)
            {
                // mCommands must be replaced before the rows are built.
                // SetMandatoryDownloadRowState and every click handler look up rows by their Guid
                // Tag in this dictionary, and a missing key throws KeyNotFoundException.
                mCommands = e.AllCommands;

                // For the downloaded file Cancel button should be disabled.
                btnClose.Enabled = IsCancelButtonEnabled;

                // Clearing the flag here means only the first progress event after a completion
                // rebuilds the grid; later events patch rows in place.
                mRebuildGridOnNextProgress = false;

                grdUpdateList.Rows.Clear();

                serialNumber = 1;

                foreach (KeyValuePair<Guid, MultiFileInstallManagerCommand> keyvaluepair in e.AllCommands)
                {
                    gridRow = new DataGridViewRow();
                    gridRow.Tag = keyvaluepair.Key;
                    rowIndex = grdUpdateList.Rows.Add(gridRow);

                    grdUpdateList.Rows[rowIndex].Cells[ColSerialNumber.Name].Value = serialNumber++;
                    grdUpdateList.Rows[rowIndex].Cells[ColFile.Name].Value = keyvaluepair.Value.DownloadCommand.UpdateItem.InstallableFileName;
                    grdUpdateList.Rows[rowIndex].Cells[ColSize.Name].Value = keyvaluepair.Value.DownloadCommand.UpdateItem.Size;
                    grdUpdateList.Rows[rowIndex].Cells[ColOpenDownload.Name].Value = CancelIcon;

                    // This must run after the Tag is set, because it reads the Guid back from
                    // row.Tag. For mandatory downloads it replaces the cancel icon that was just
                    // written with the disabled one.
                    SetMandatoryDownloadRowState(grdUpdateList.Rows[rowIndex], e.OperationType);

                    // The row's own cell, made from the column's template: Mono's cell collection
                    // inserts an assigned cell instead of replacing the one there.
                    DatGridViewProgressCell cell = (DatGridViewProgressCell)grdUpdateList.Rows[rowIndex].Cells[DownloadOperation.Name];

                    switch (e.OperationType)
                    {
                        case OperationType.Install:
                            cell.IsProgressbarCell = false;                            
                            // With at least one downloaded item every row reads "not started";
                            // otherwise each row shows the text mapped from its own InstallStatus.
                            cell.Value = (numberOfDownloadedItems > 0) ? Dyn_UpdateManagerUI.InstallStatusNotStarted : GetTextForInstallStatus(keyvaluepair.Value.InstallStatus, e.OperationType);                            
                            break;
                        case OperationType.Uninstallation:
                            cell.IsProgressbarCell = false;
                            cell.Value = (numberOfDownloadedItems > 0) ? Dyn_UpdateManagerUI.UninstallStatusNotStarted : GetTextForInstallStatus(keyvaluepair.Value.InstallStatus, e.OperationType);
                            break;
                        case OperationType.Download:
                            if (keyvaluepair.Value.DownloadCommand.DownloadStatus == MultiFileDownloadResult.InterruptedByUser)
                            {
                                if(keyvaluepair.Value.DownloadCommand.UpdateItem.Retired)
                                {
                                    cell.IsProgressbarCell = false;
                                    cell.Value = Dyn_UpdateManagerUI.DownloadStatusFailedForRetiredConnpack;
                                    // `continue` jumps to the next command, skipping the progress
                                    // setup below. The cell is already attached to the row, so the
                                    // retired text stays.
                                    continue;
                                }
                            }
                            // A progress of 100 counts as downloaded even if the status has not
                            // yet reached Done. Such rows get the open-folder icon instead of the
                            // cancel icon.
                            if (keyvaluepair.Value.DownloadCommand.Progress == 100
                                || keyvaluepair.Value.DownloadCommand.DownloadStatus == MultiFileDownloadResult.Done)
                            {
                                cell.IsProgressbarCell = false;
                                cell.Value = Dyn_UpdateManagerUI.Downloaded;
                                grdUpdateList.Rows[rowIndex].Cells[ColOpenDownload.Name].Value = OpenFolderIcon;
                                continue;
                            }
                            // Only unfinished rows become progress bars. A cell that reaches
                            // neither branch keeps its default state.
                            if (keyvaluepair.Value.DownloadCommand.Progress < 100)
                            {
                                cell.ProgressValue = keyvaluepair.Value.DownloadCommand.Progress;
                                cell.ProgressStatus = Dyn_UpdateManagerUI.mDownloading;
                            }
                            break;
                    }
                }

                grdUpdateList.Refresh();
            }
            else if (e.AllCommands.Count > 0 && grdUpdateList.Rows.Count > 0)
            {
                ChildOperation(e.AllCommands, e.OperationType);
            }
        }

        /// <summary>
        /// Mandatory downloads are made read-only and shown with the disabled cancel icon. The
        /// tooltip appears only during downloads. A row whose Tag is not a Guid makes the cast
        /// throw; the error is logged and the row is left unchanged.
        /// </summary>
        private void SetMandatoryDownloadRowState(DataGridViewRow row, OperationType operationType)
        {
            try
            {
                Guid guid = (Guid)row.Tag;

                if (mCommands[guid].DownloadCommand.IsMandatoryDownload)
                {
                    row.ReadOnly = true;

                    foreach (DataGridViewCell cell in row.Cells)
                    {
                        cell.ToolTipText = operationType != OperationType.Download ? string.Empty : Dyn_UpdateManagerUI.MandatoryDownloadToolTipText;
                    }

                    row.Cells[ColOpenDownload.Name].Value = DisableCancelIcon;
                }
            }
            catch (Exception ex)
            {
                mCustomErrorHandler.LogMessage(ex, "Setting state of mandatory download row", ex.StackTrace, ErrorSeverity.Critical);
            }
        }

        /// <summary>
        /// This patches existing rows for each command. Keys with no matching row (GetRowWithGuid
        /// returns null) are skipped silently, so items added after the grid was built never show
        /// up here.
        /// </summary>
        private void ChildOperation(Dictionary<Guid, MultiFileInstallManagerCommand> allStatusUpdateItems, OperationType operationType)
        {
            DatGridViewProgressCell cell = null;

            foreach (KeyValuePair<Guid, MultiFileInstallManagerCommand> allStatusUpdateItem in allStatusUpdateItems)
            {
                DataGridViewRow row = GetRowWithGuid(allStatusUpdateItem.Key);

                if (row != null)
                {
                    SetMandatoryDownloadRowState(row, operationType);
                    cell = null;
                    bool isInstallSkipped = false;
                    MultiFileInstallManagerCommand command = allStatusUpdateItem.Value;

                    switch (operationType)
                    {
                        case OperationType.Install:
                            if (row.Cells[DownloadOperation.Name] is DatGridViewProgressCell)
                            {
                                cell = (row.Cells[DownloadOperation.Name] as DatGridViewProgressCell);
                                cell.IsProgressbarCell = false;
                            }

                            if (command.InstallCommand == InstallCommands.None)
                            {
                                // For items with no install command, InstallFailure and
                                // SignatureVerificationFailed are kept and anything else becomes
                                // Completed. This writes to the shared command object, so
                                // IsOperationCompleted and later events see Completed too.
                                command.InstallStatus = (command.InstallStatus == InstallResult.InstallFailure || command.InstallStatus == InstallResult.SignatureVerificationFailed) ? command.InstallStatus : InstallResult.Completed;
                                isInstallSkipped = true;
                                row.Cells[DownloadOperation.Name].Value = GetTextForInstallStatus(command.InstallStatus, operationType);
                            }

                            // A row still waiting to download is shown as "installing" only when
                            // it is the first row (Index 0), which treats the top item as the
                            // active one.
                            if (command.InstallStatus == InstallResult.OnGoing || (command.InstallStatus == InstallResult.ItemToDownload && row.Index == 0))
                            {
                                row.Cells[DownloadOperation.Name].Value = Dyn_UpdateManagerUI.Installing;
                            }
                            else if (command.InstallStatus == InstallResult.Completed)
                            {
                                // The single `|` does not short-circuit, so
                                // CheckIfInstalledProperly runs even when the install was skipped.
                                // A skipped install counts as installed whatever that check
                                // returns.
                                if (Helpers.CheckIfInstalledProperly(command) | isInstallSkipped)
                                {
                                    row.Cells[DownloadOperation.Name].Value = Dyn_UpdateManagerUI.Installed;
                                }
                                else
                                {
                                    row.Cells[DownloadOperation.Name].Value = Dyn_UpdateManagerUI.InstallStatusFailed;
                                }
                            }
                            else
                            {
                                row.Cells[DownloadOperation.Name].Value = GetTextForInstallStatus(command.InstallStatus, operationType);
                            }
                            break;
                        case OperationType.Uninstallation:
                            if (row.Cells[DownloadOperation.Name] is DatGridViewProgressCell)
                            {
                                cell = (row.Cells[DownloadOperation.Name] as DatGridViewProgressCell);
                                cell.IsProgressbarCell = false;
                            }

                            if (command.InstallCommand == InstallCommands.None)
                            {
                                // Unlike the install branch, only InstallFailure is kept here. Any
                                // other status on an item with no command becomes Completed.
                                command.InstallStatus = command.InstallStatus == InstallResult.InstallFailure ? command.InstallStatus : InstallResult.Completed;
                                row.Cells[DownloadOperation.Name].Value = GetTextForInstallStatus(command.InstallStatus, operationType);
                            }

                            if (command.InstallStatus == InstallResult.OnGoing || (command.InstallStatus == InstallResult.ItemToDownload && row.Index == 0))
                            {
                                row.Cells[DownloadOperation.Name].Value = Dyn_UpdateManagerUI.Uninstalling;
                            }
                            else if (command.InstallStatus == InstallResult.Completed)
                            {
                                if (Helpers.CheckIfUninstalledProperly(command))
                                {
                                    row.Cells[DownloadOperation.Name].Value = Dyn_UpdateManagerUI.Uninstalled;
                                }
                                else
                                {
                                    row.Cells[DownloadOperation.Name].Value = Dyn_UpdateManagerUI.UninstallStatusFailed;
                                }
                            }
                            else
                            {
                                row.Cells[DownloadOperation.Name].Value = GetTextForInstallStatus(command.InstallStatus, operationType);
                            }
                            break;
                        case OperationType.Download:
                            if (row.Cells[DownloadOperation.Name] is DatGridViewProgressCell)
                            {
                                cell = (row.Cells[DownloadOperation.Name] as DatGridViewProgressCell);
                                // The progress is pushed into the bar first. The branches below
                                // may then switch the cell to plain text for retired, finished or
                                // cancelled items.
                                cell.ProgressValue = command.DownloadCommand.Progress;
                                cell.ProgressStatus = Dyn_UpdateManagerUI.mDownloading;
                            }

                            // The retired-and-cancelled case is checked before the finished case,
                            // so a retired item shows the retired text even if its progress
                            // reached 100.
                            if (command.DownloadCommand.DownloadStatus == MultiFileDownloadResult.InterruptedByUser
                                && command.DownloadCommand.UpdateItem.Retired)
                            {
                                cell.IsProgressbarCell = false;
                                cell.Value = Dyn_UpdateManagerUI.DownloadStatusFailedForRetiredConnpack;
                            }
                            else if (command.DownloadCommand.Progress == 100
                                || command.DownloadCommand.DownloadStatus == MultiFileDownloadResult.Done)
                            {
                                cell.IsProgressbarCell = false;
                                cell.Value = Dyn_UpdateManagerUI.Downloaded;
                                row.Cells[ColOpenDownload.Name].Value = OpenFolderIcon;
                            }
                            else if (command.DownloadCommand.DownloadStatus == MultiFileDownloadResult.InterruptedByUser)
                            {
                                cell.IsProgressbarCell = false;
                                cell.Value = Dyn_UpdateManagerUI.DownloadCancelled;
                            }
                            else if (command.DownloadCommand.Progress < 100)
                            {
                                cell.ProgressValue = command.DownloadCommand.Progress;
                                cell.ProgressStatus = Dyn_UpdateManagerUI.mDownloading;
                            }
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Linear search over the rows; returns null when no row carries the Guid, including rows
        /// tagged with a path string.
        /// </summary>
        private DataGridViewRow GetRowWithGuid(Guid actionArgsDownloadID)
        {
            if (grdUpdateList.Rows.Count > 0)
            {
                foreach (DataGridViewRow row in grdUpdateList.Rows)
                {
                    if (row.Tag != null && row.Tag is Guid)
                    {
                        if (((Guid)(row.Tag)).Equals(actionArgsDownloadID))
                        {
                            return row;
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Sets the final text for every row that still exists, then writes one overall summary.
        /// </summary>
        private void TryUpdateCompletionStatus(MultiFileInstallManagerCompletedEventArg e)
        {
            DatGridViewProgressCell cell;
            int failedInstallCount = 0;
            int failedDownloadCount = 0;
            // The bar is filled to its maximum at completion, whatever the last reported progress
            // was.
            progBarDownloadProgress.Value = progBarDownloadProgress.Maximum;

            foreach (KeyValuePair<Guid, MultiFileInstallManagerCommand> commandEntry in e.AllCommands)
            {
                DataGridViewRow row = GetRowWithGuid(commandEntry.Key);
                if (row != null)
                {
                    cell = null;
                    if (row.Cells[DownloadOperation.Name] is DatGridViewProgressCell)
                    {
                        cell = (row.Cells[DownloadOperation.Name] as DatGridViewProgressCell);
                        cell.IsProgressbarCell = false;
                    }

                    switch (e.OperationType)
                    {
                        case OperationType.Download:
                            // The per-item status and title set in this loop are overwritten by
                            // the summary switch after the loop. Only the per-row cell values
                            // survive.
                            lblStatus.Text = Dyn_UpdateManagerUI.downloadSuceessMessage;

                            if (commandEntry.Value.DownloadCommand.Progress == 100
                                || commandEntry.Value.DownloadCommand.DownloadStatus == MultiFileDownloadResult.Done)
                            {
                                this.Text = Dyn_UpdateManagerUI.Downloaded;
                                cell.Value = Dyn_UpdateManagerUI.Downloaded;
                            }
                            else
                            {
                                failedDownloadCount++;
                                if (commandEntry.Value.DownloadCommand.DownloadStatus == MultiFileDownloadResult.InterruptedByUser)
                                {
                                    cell.Value = Dyn_UpdateManagerUI.DownloadCancelled;
                                }
                                else
                                {
                                    cell.Value = Dyn_UpdateManagerUI.failed;
                                }
                            }
                            break;
                        case OperationType.Install:
                            lblStatus.Text = Dyn_UpdateManagerUI.installSuccessMessage;

                            if (commandEntry.Value.InstallStatus == InstallResult.Completed)
                            {
                                if (Helpers.CheckIfInstalledProperly(commandEntry.Value))
                                {
                                    row.Cells[DownloadOperation.Name].Value = Dyn_UpdateManagerUI.Installed;
                                    this.Text = Dyn_UpdateManagerUI.Installed;                                    
                                }
                                else
                                {
                                    failedInstallCount++;
                                    row.Cells[DownloadOperation.Name].Value = Dyn_UpdateManagerUI.InstallStatusFailed;
                                }
                            }
                            else if (commandEntry.Value.InstallCommand == InstallCommands.None && File.Exists(commandEntry.Value.MsiFilePath))
                            {
                                row.Cells[DownloadOperation.Name].Value = Dyn_UpdateManagerUI.Installed;
                                this.Text = Dyn_UpdateManagerUI.Installed;                                    
                            }
                            else
                            {                                
                                failedInstallCount++;
                                // Retired items that did not finish show the retired-package text
                                // instead of their recorded status.
                                if (commandEntry.Value.DownloadCommand.UpdateItem.Retired)
                                {
                                    row.Cells[DownloadOperation.Name].Value = GetTextForInstallStatus(InstallResult.ConnpackRetiredSinceDownloadFailed, e.OperationType);
                                }
                                else
                                {
                                    row.Cells[DownloadOperation.Name].Value = GetTextForInstallStatus(commandEntry.Value.InstallStatus, e.OperationType);
                                }
                            }
                            break;
                        case OperationType.Uninstallation:
                            lblStatus.Text = Dyn_UpdateManagerUI.uninstallSuccessMessage;

                            if (commandEntry.Value.InstallStatus == InstallResult.Completed)
                            {
                                if (Helpers.CheckIfUninstalledProperly(commandEntry.Value))
                                {
                                    row.Cells[DownloadOperation.Name].Value = Dyn_UpdateManagerUI.Uninstalled;
                                    this.Text = Dyn_UpdateManagerUI.Uninstalled;
                                }
                                else
                                {
                                    failedInstallCount++;
                                    row.Cells[DownloadOperation.Name].Value = Dyn_UpdateManagerUI.UninstallStatusFailed;
                                }
                            }
                            else if (commandEntry.Value.InstallCommand == InstallCommands.None && !File.Exists(commandEntry.Value.MsiFilePath))
                            {
                                row.Cells[DownloadOperation.Name].Value = Dyn_UpdateManagerUI.Uninstalled;
                                this.Text = Dyn_UpdateManagerUI.Uninstalled;
                            }
                            else
                            {                               
                                failedInstallCount++;
                                row.Cells[DownloadOperation.Name].Value = GetTextForInstallStatus(commandEntry.Value.InstallStatus, e.OperationType);
                            }
                            break;
                    }
                }
            }

            // The overall result depends only on the failure counts. Any single failure turns the
            // title into "completed with errors".
            switch(e.OperationType)
            {
                case OperationType.Download:
                    lblStatus.Text = failedDownloadCount > 0 ? Dyn_UpdateManagerUI.DownloadFailed : lblStatus.Text;
                    this.Text = failedDownloadCount > 0 ? Dyn_UpdateManagerUI.completedWithErrors : Dyn_UpdateManagerUI.Downloaded;
                    break;
                case OperationType.Install:
                    lblStatus.Text = failedInstallCount > 0 ? Dyn_UpdateManagerUI.InstallStatusFailed : lblStatus.Text;
                    this.Text = failedInstallCount > 0 ? Dyn_UpdateManagerUI.completedWithErrors : Dyn_UpdateManagerUI.Installed;
                    break;
                case OperationType.Uninstallation:
                    lblStatus.Text = failedInstallCount > 0 ? Dyn_UpdateManagerUI.UninstallStatusFailed : lblStatus.Text;
                    this.Text = failedInstallCount > 0 ? Dyn_UpdateManagerUI.completedWithErrors : Dyn_UpdateManagerUI.Uninstalled;
                    break;
            }
        }

        /// <summary>
        /// The toggle direction is read from the button text, not from the window height. Callers
        /// that set the text to Less and then call this force a collapse.
        /// </summary>
        private void btnDetails_Click(object sender, EventArgs e)
        {
            if (btnDetails.Text == Dyn_UpdateManagerUI.Less)
            {
                this.Size = new Size(this.Width, mCollapsedHeight);
                btnDetails.Text = Dyn_UpdateManagerUI.More;
            }
            else
            {
                this.Size = new Size(this.Width, mExpandedHeight);
                btnDetails.Text = Dyn_UpdateManagerUI.Less;
            }
        }

        private void Close_Clicked(object sender, EventArgs e)
        {
            try
            {
                Close();
            }
            catch (Exception ex)
            {
                mCustomErrorHandler.LogMessage(ex, "Closing of DownloadAndInstallProgressWindow", ex.StackTrace, ErrorSeverity.Critical);
            }
        }

        /// <summary>
        /// Double-clicking any cell opens the row's folder: the download directory for Guid rows,
        /// or the stored path for string rows.
        /// </summary>
        private void grdUpdateList_CellDoubleClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            try
            {
                if(e.RowIndex >= 0)
                {
                    var row = grdUpdateList.Rows[e.RowIndex];

                    StartFileExplorer(row);
                }
            }
            catch (Exception ex)
            {
                mCustomErrorHandler.LogMessage(ex, "Double clicking grid view", ex.StackTrace, ErrorSeverity.Critical);
            }
        }

        /// <summary>
        /// An empty path does nothing. A missing directory shows an error box instead of starting
        /// Explorer.
        /// </summary>
        private void TryOpenFolder(string path)
        {
            try
            {
                if (!string.IsNullOrEmpty(path))
                {
                    if (Directory.Exists(path))
                    {
                        // The path is quoted so Explorer receives folder names with spaces as one
                        // argument.
                        ProcessStartInfo startInfo = new ProcessStartInfo
                        {
                            Arguments = "\"" + path + "\"",
                            FileName = "explorer.exe"
                        };

                        Process.Start(startInfo);
                    }
                    else
                    {
                        MessageBox.Show(string.Format(Dyn_UpdateManagerUI.LocationUnavailable, path), Dyn_UpdateManagerUI.LocationNotAvailable, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }                
            }
            catch
            {
                throw;
            }
        }        

        /// <summary>
        /// Guid rows open their download directory only after the download is Done and the
        /// directory exists; otherwise nothing happens. String rows go through TryOpenFolder, which
        /// reports a missing folder.
        /// </summary>
        private void StartFileExplorer(DataGridViewRow row)
        {
            try
            {
                if (row.Tag != null)
                {
                    if(!(row.Tag is string))
                    {
                        string downloadLocation = string.Empty;

                        Guid updateId = (Guid)row.Tag;

                        // The dictionary indexer throws KeyNotFoundException for a Guid not in
                        // mCommands. The exception goes up to the calling event handler, which
                        // logs it.
                        MultiFileInstallManagerCommand fileCommand = this.mCommands[updateId];

                        if (fileCommand != null)
                        {
                            downloadLocation = fileCommand.DownloadCommand.DownloadDirectory;

                            if (!string.IsNullOrEmpty(downloadLocation))
                            {
                                if (Directory.Exists(downloadLocation) && fileCommand.DownloadCommand.DownloadStatus == MultiFileDownloadResult.Done)
                                {
                                    Process.Start(new ProcessStartInfo { Arguments = "\"" + downloadLocation + "\"", FileName = "explorer.exe" });
                                }
                            }
                        }
                    }
                    else
                    {
                        TryOpenFolder(row.Tag as string);
                    }
                }
            }
            catch
            {
                throw;
            }            
        }

        private void lblDownloadedSize_SizeChanged(object sender, EventArgs e)
        {           
            // This moves the label left as it grows, so right-aligned text does not spill past the
            // anchor taken in the constructor.
            lblDownloadedSize.Left = mDownloadedSizeRight - lblDownloadedSize.Width;
        }

        private void DownloadAndInstallProgressWindow_FormClosing(object sender, FormClosingEventArgs e)
        {            
            try
            {
                if (e.CloseReason == CloseReason.UserClosing)
                {
                    if (!IsExternalCall)
                    {
                        // A user close is vetoed while the close button is disabled, so the
                        // title-bar and Alt+F4 routes follow the same lock as the button. External
                        // callers are never vetoed here.
                        e.Cancel = !btnClose.Enabled;
                    }
                }

                // ProgressClosing is raised only for external calls. The first argument is the
                // completion state at the moment of closing; the second is always true.
                if (ProgressClosing != null)
                {
                    if (IsExternalCall)
                    {
                        // The button and text are changed before the event is raised, so the
                        // window shows "closing" and cannot be clicked again while the handler
                        // runs.
                        btnClose.Enabled = false;
                        lblStatus.Text = Dyn_UpdateManagerUI.Closing;
                        this.Text = Dyn_UpdateManagerUI.Closing;
                        Cursor = Cursors.WaitCursor;

                        ProgressClosing(IsOperationCompleted(), true);
                    }
                }
            }
            catch (Exception ex)
            {
                mCustomErrorHandler.LogMessage(ex, "Closing of DownloadAndInstallProgressWindow", ex.StackTrace, ErrorSeverity.Critical);
            }
        }

        #endregion

        #region User Defined
        /// <summary>
        /// Delete cancels the selected jobs only in download mode. The window closes itself once no
        /// rows remain.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            try
            {
                if(keyData == Keys.Delete)
                {
                    if(grdUpdateList.SelectedRows.Count > 0)
                    {
                        if(this.mProgressType == ProgressMode.Download)
                        {
                            CancelJobSelected(false);
                            if(grdUpdateList.Rows.Count == 0)
                            {
                                Close();
                            }
                        }                       
                    }

                    // Delete is reported as handled whenever it is pressed, so the grid never runs
                    // its own delete handling, even outside download mode.
                    return true;
                }
            }
            catch (Exception ex)
            {
                mCustomErrorHandler.LogMessage(ex, "Pressing delete button in DownloadAndInstallProgressWindow", ex.StackTrace, ErrorSeverity.Critical);
            }

            return base.ProcessCmdKey(ref msg, keyData);
        }

        /// <summary>
        /// Rows to remove are collected first and removed afterwards, because removing rows while
        /// enumerating SelectedRows or Rows would change the collection mid-loop.
        /// </summary>
        private void CancelJobSelected(bool isCancelAll)
        {           
            try
            {                
                List<DataGridViewRow> rows = new List<DataGridViewRow>();

                // With no selection, the "selected" path falls through to cancelling every row.
                if (grdUpdateList.SelectedRows.Count > 0 && !isCancelAll)
                {
                    foreach (DataGridViewRow row in grdUpdateList.SelectedRows)
                    {
                        if (TryCancelItem(row))
                        {
                            rows.Add(row);
                        }
                    }                
                }
                else
                {
                    foreach (DataGridViewRow row in grdUpdateList.Rows)
                    {
                        if (TryCancelItem(row))
                        {
                            rows.Add(row);
                        }
                    }
                }

                Guid guid;

                foreach (DataGridViewRow row in rows)
                {
                    guid = (Guid)row.Tag;
                    // Rows whose download already finished stay visible even though TryCancelItem
                    // accepted them.
                    if(mCommands[guid].DownloadCommand.DownloadStatus != MultiFileDownloadResult.Done)
                    {
                        grdUpdateList.Rows.Remove(row);
                    }
                }                
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Returns false only for mandatory downloads, which are never cancelled. Every other row
        /// returns true, whatever its state, so the caller decides whether to remove it.
        /// </summary>
        private bool TryCancelItem(DataGridViewRow row)
        {
            try
            {
                // The icon cell is made read-only before the status checks, so mandatory rows are
                // locked too.
                DataGridViewImageCell cell = row.Cells[ColOpenDownload.Name] as DataGridViewImageCell;
                if (cell != null)
                    cell.ReadOnly = true;

                Guid guid = (Guid)row.Tag;
                MultiFileInstallManagerCommand Command = mCommands[guid];

                if (Command.DownloadCommand.IsMandatoryDownload)
                {
                    return false;
                }

                // Order matters: a running download is marked InterruptedByUser first, so the Idle
                // check below no longer matches it. Only downloads that were idle are enqueued for
                // cancellation.
                if (Command.DownloadCommand.DownloadStatus == MultiFileDownloadResult.Downloading)
                {
                    // Stop all the threads that are currently running and related updates. Let the other updates be queued to stop.
                    Command.DownloadCommand.DownloadStatus = MultiFileDownloadResult.InterruptedByUser;
                    if (DownloadCancelEvent != null)
                    {
                        this.DownloadCancelEvent(mProgressType, Command.DownloadCommand);
                    }
                }
                
                if (EnqueueDownloadCancelCommandEvent != null)
                {
                    if (Command.DownloadCommand.DownloadStatus == MultiFileDownloadResult.Idle)
                    {
                        Command.DownloadCommand.DownloadStatus = MultiFileDownloadResult.InterruptedByUser;
                        EnqueueDownloadCancelCommandEvent(Command.DownloadCommand.UpdateItem.DownloadID);
                    }                    
                }
            }
            catch
            {
                throw;
            }

            return true;
        }

        private void CancelJobAll(object sender, EventArgs e)
        {
            try
            {
                if (this.mProgressType == ProgressMode.Download)
                {
                    // The manager's cancel-all flag stays set only for the duration of the bulk
                    // cancel, and is cleared straight afterwards.
                    mMultiFileDownloadManager.IsCancelAllJobsOpeartionSelected = true;
                    CancelJobSelected(true);                   
                    mMultiFileDownloadManager.IsCancelAllJobsOpeartionSelected = false;
                    // The window closes only if every row was removed. Mandatory or finished rows
                    // keep it open.
                    if (grdUpdateList.Rows.Count == 0)
                    {
                        Close();
                    }
                }
            }
            catch (Exception ex)
            {
                mCustomErrorHandler.LogMessage(ex, "To Cancel All Jobs", ex.StackTrace, ErrorSeverity.Critical);
            }
        }

        private void cancelSelectedJobsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                if (grdUpdateList.SelectedRows.Count > 0)
                {
                    if (this.mProgressType == ProgressMode.Download)
                    {
                        CancelJobSelected(false);
                        if (grdUpdateList.Rows.Count == 0)
                        {
                            Close();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                mCustomErrorHandler.LogMessage(ex, "To Cancel Selected Jobs", ex.StackTrace, ErrorSeverity.Critical);
            }
        }

        #endregion

        private void grdUpdateList_MouseClick(object sender, MouseEventArgs e)
        {
            try
            {
                if (e.Button == MouseButtons.Right)
                {
                    if (this.mProgressType == ProgressMode.Download)
                    {
                        // The context menu with cancel and open actions is offered only in
                        // download mode.
                        contextMenuStrip.Show(grdUpdateList, e.Location);
                    }
                }
            }
            catch (Exception ex)
            {
                mCustomErrorHandler.LogMessage(ex, "Opening the context menu of grid view", ex.StackTrace, ErrorSeverity.Critical);
            }
        }

        // Wired by the designer; the click handlers check the selection themselves.
        private void contextMenuStrip_Opening(object sender, CancelEventArgs e)
        {
        }

        private void grdUpdateList_CellMouseMove(object sender, DataGridViewCellMouseEventArgs e)
        {
            try
            {
                if(e.RowIndex >= 0)
                {
                    // if folder or cancel icon is present the cursor is hand...
                    if (e.ColumnIndex >= 0)
                    {
                        if(grdUpdateList.Columns[e.ColumnIndex] == ColOpenDownload)
                        {
                            if (ColOpenDownload.Visible == true)
                            {
                                // Path-tagged export rows are skipped, so only download rows can
                                // show the hand cursor.
                                if ((grdUpdateList.Rows[e.RowIndex].Tag is Guid))
                                {
                                    Guid updateId = (Guid)grdUpdateList.Rows[e.RowIndex].Tag;

                                    MultiFileInstallManagerCommand fileCommand = this.mCommands[updateId];

                                    // Mandatory downloads keep the default cursor because their
                                    // icon cannot be used.
                                    if (fileCommand.DownloadCommand.IsMandatoryDownload)
                                    {
                                        return;
                                    }

                                    object objVal = grdUpdateList.Rows[e.RowIndex].Cells[ColOpenDownload.Name].Value;
                                    // The hand cursor appears only when the cell actually holds an
                                    // image.
                                    if ((objVal is Icon) || (objVal is Bitmap))
                                    {
                                        grdUpdateList.Cursor = Cursors.Hand;
                                    }
                                }
                            }
                        }                        
                    }                    
                }
            }
            catch (Exception ex)
            {
                mCustomErrorHandler.LogMessage(ex, "On hover over of open download Cell", ex.StackTrace, ErrorSeverity.Critical);
            }
        }

        private void grdUpdateList_CellMouseLeave(object sender, DataGridViewCellEventArgs e)
        {
            try
            {               
                grdUpdateList.Cursor = Cursors.Default;
            }
            catch (Exception ex)
            {
                mCustomErrorHandler.LogMessage(ex, "On hover out the open download Cell", ex.StackTrace, ErrorSeverity.Critical);
            }
        }

        private void openWindowsExplorerToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // Explorer is opened only for exactly one selected row.
                if (grdUpdateList.SelectedRows.Count == 1)
                {
                    StartFileExplorer(grdUpdateList.SelectedRows[0]);
                }
            }
            catch (Exception ex)
            {
                mCustomErrorHandler.LogMessage(ex, "To Cancel All Jobs", ex.StackTrace, ErrorSeverity.Critical);
            }
        }

        #region Properties

        protected override CreateParams CreateParams
        {
            get
            {
                // Disable close button
                CreateParams parameter = base.CreateParams;
                // 512 is the Win32 CS_NOCLOSE class style, which greys out the title-bar close
                // button and the system-menu Close item. Closing then depends on btnClose or code.
                parameter.ClassStyle = parameter.ClassStyle | CS_NOCLOSE;

                return parameter;
            }
        }

        /// <summary>
        /// The bitmaps are read once per window and reused. DownloadInstallCompleted compares cell
        /// values against these exact objects.
        /// </summary>
        Bitmap mCancelIcon = Dyn_UpdateManagerUI.Cancel;
        public Bitmap CancelIcon
        {
            get { return mCancelIcon; }
        }

        Bitmap mOpenFolderIcon = Dyn_UpdateManagerUI.openfolder;
        public Bitmap OpenFolderIcon
        {
            get { return mOpenFolderIcon; }
        }

        Bitmap mDisableCancelIcon = Dyn_UpdateManagerUI.CancelDisabled;
        public Bitmap DisableCancelIcon
        {
            get { return mDisableCancelIcon; }
        }

        private void grdUpdateList_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            try
            {
                if(e.RowIndex >= 0)
                {
                    // A string Tag means a path row (export or failed item), which opens its
                    // folder directly.
                    if (grdUpdateList.Columns[e.ColumnIndex] == ColOpenDownload)
                    {
                        //  streaming method to start file explorer at for mentioned location...
                        if (grdUpdateList.Rows[e.RowIndex].Tag is string)
                        {
                            TryOpenFolder(grdUpdateList.Rows[e.RowIndex].Tag as string);                           
                            return;
                        }

                        Guid downloadID = (Guid)grdUpdateList.Rows[e.RowIndex].Tag;
                        // A finished Guid row opens its folder and returns before the cancel logic
                        // below.
                        if (mCommands[downloadID].DownloadCommand.DownloadStatus == MultiFileDownloadResult.Done)
                        {
                            StartFileExplorer(grdUpdateList.Rows[e.RowIndex]);
                            return;
                        }
                    }

                    // Reached only for Guid rows that are not finished. In download mode, clicking
                    // the icon cancels the row.
                    if (grdUpdateList.Columns[ColOpenDownload.Name].Index == e.ColumnIndex)
                    {
                        if (this.mProgressType == ProgressMode.Download)
                        {
                            if (e.RowIndex != -1)
                            {
                                DataGridViewImageCell cell = grdUpdateList.Rows[e.RowIndex].Cells[e.ColumnIndex] as DataGridViewImageCell;
                                if (cell != null)
                                    cell.ReadOnly = true;
                                Guid installID = (Guid)grdUpdateList.Rows[e.RowIndex].Tag;
                                MultiFileInstallManagerCommand Command = mCommands[installID];

                                if (Command.DownloadCommand.IsMandatoryDownload)
                                {
                                    return;
                                }

                                if (Command.DownloadCommand.DownloadStatus == MultiFileDownloadResult.Downloading)
                                {
                                    //Stop all the threads that are currently running and related updates. Let the other updates be queued to stop.
                                    Command.DownloadCommand.DownloadStatus = MultiFileDownloadResult.InterruptedByUser;
                                    if (DownloadCancelEvent != null)
                                    {
                                        this.DownloadCancelEvent(mProgressType, Command.DownloadCommand);
                                    }
                                }
                                // A download that was running was just set to InterruptedByUser,
                                // so it passes this check too. It is then enqueued as well as
                                // cancelled through DownloadCancelEvent.
                                if (Command.DownloadCommand.DownloadStatus != MultiFileDownloadResult.Done)
                                {
                                    if (EnqueueDownloadCancelCommandEvent != null)
                                    {                                       
                                        Command.DownloadCommand.DownloadStatus = MultiFileDownloadResult.InterruptedByUser;
                                        EnqueueDownloadCancelCommandEvent(Command.DownloadCommand.UpdateItem.DownloadID);                                        
                                    }

                                    // The row is removed even when nobody is subscribed to the
                                    // enqueue event, so it can vanish without any cancel request
                                    // being queued.
                                    grdUpdateList.Rows.RemoveAt(e.RowIndex);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                mCustomErrorHandler.LogMessage(ex, "Closing CellClick data handler", ex.StackTrace, ErrorSeverity.Critical);
            }
        }

        #endregion
    }
}
