using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerUI.Controls.Forms;
using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerUI.Controls;
using System.Windows.Forms;

namespace DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerUI
{
    partial class DownloadAndInstallProgressWindow
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DownloadAndInstallProgressWindow));
            DataGridViewCellStyle dataGridViewCellStyle1 = new DataGridViewCellStyle();
            DataGridViewCellStyle dataGridViewCellStyle2 = new DataGridViewCellStyle();
            DataGridViewCellStyle dataGridViewCellStyle3 = new DataGridViewCellStyle();
            DataGridViewCellStyle dataGridViewCellStyle4 = new DataGridViewCellStyle();
            DataGridViewCellStyle dataGridViewCellStyle5 = new DataGridViewCellStyle();
            DataGridViewCellStyle dataGridViewCellStyle6 = new DataGridViewCellStyle();
            DataGridViewCellStyle dataGridViewCellStyle7 = new DataGridViewCellStyle();
            DataGridViewCellStyle dataGridViewCellStyle8 = new DataGridViewCellStyle();
            DataGridViewCellStyle dataGridViewCellStyle9 = new DataGridViewCellStyle();
            DataGridViewCellStyle dataGridViewCellStyle10 = new DataGridViewCellStyle();
            this.panelMain = new Panel();
            this.panelGrid = new Panel();
            this.grdUpdateList = new PcmDataGridView();
            this.ColSerialNumber = new DataGridViewTextBoxColumn();
            this.ColFile = new DataGridViewTextBoxColumn();
            this.ColSize = new DataGridViewTextBoxColumn();
            this.DownloadOperation = new DataGridViewProgressColumn();
            this.ColOpenDownload = new DataGridViewImageColumn();
            this.panelControl = new Panel();
            this.progBarDownloadProgress = new ProgressBar();
            this.lblDownloadedSize = new Label();
            this.btnClose = new Button();
            this.btnDetails = new Button();
            this.lblStatus = new Label();
            this.contextMenuStrip = new ContextMenuStrip(this.components);
            this.openWindowsExplorerToolStripMenuItem = new ToolStripMenuItem();
            this.cancelSelectedJobsToolStripMenuItem = new ToolStripMenuItem();
            this.cancelAllJobsToolStripMenuItem = new ToolStripMenuItem();
            this.toolTip = new ToolTip(this.components);
            this.dataGridViewProgressColumn1 = new DataGridViewProgressColumn();
            this.dataGridViewProgressColumn2 = new DataGridViewProgressColumn();
            this.dataGridViewProgressColumn3 = new DataGridViewProgressColumn();
            this.dataGridViewTextBoxColumn1 = new DataGridViewTextBoxColumn();
            this.dataGridViewTextBoxColumn2 = new DataGridViewTextBoxColumn();
            this.dataGridViewTextBoxColumn3 = new DataGridViewTextBoxColumn();
            this.dataGridViewProgressColumn4 = new DataGridViewProgressColumn();
            this.panelMain.SuspendLayout();
            this.panelGrid.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.grdUpdateList)).BeginInit();
            this.panelControl.SuspendLayout();
            this.contextMenuStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelMain
            // 
            this.panelMain.Controls.Add(this.panelGrid);
            this.panelMain.Controls.Add(this.panelControl);
            resources.ApplyResources(this.panelMain, "panelMain");
            this.panelMain.Name = "panelMain";
            // 
            // panelGrid
            // 
            this.panelGrid.BorderStyle = BorderStyle.FixedSingle;
            this.panelGrid.Controls.Add(this.grdUpdateList);
            resources.ApplyResources(this.panelGrid, "panelGrid");
            this.panelGrid.Name = "panelGrid";
            // 
            // grdUpdateList
            // 
            this.grdUpdateList.AllowUserToAddRows = false;
            this.grdUpdateList.AllowUserToDeleteRows = false;
            this.grdUpdateList.AllowUserToResizeRows = false;
            this.grdUpdateList.BackgroundColor = System.Drawing.Color.White;
            resources.ApplyResources(this.grdUpdateList, "grdUpdateList");
            this.grdUpdateList.Columns.AddRange(new DataGridViewColumn[] {
            this.ColSerialNumber,
            this.ColFile,
            this.ColSize,
            this.DownloadOperation,
            this.ColOpenDownload});
            this.grdUpdateList.Cursor = Cursors.Default;
            this.grdUpdateList.EditMode = DataGridViewEditMode.EditProgrammatically;
            this.grdUpdateList.Name = "grdUpdateList";
            this.grdUpdateList.ReadOnly = true;
            this.grdUpdateList.RowHeadersVisible = false;
            this.grdUpdateList.RowHeadersWidthSizeMode = DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            this.grdUpdateList.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            this.toolTip.SetToolTip(this.grdUpdateList, resources.GetString("grdUpdateList.ToolTip"));
            this.grdUpdateList.CellClick += new DataGridViewCellEventHandler(this.grdUpdateList_CellClick);
            this.grdUpdateList.CellMouseDoubleClick += new DataGridViewCellMouseEventHandler(this.grdUpdateList_CellDoubleClick);
            this.grdUpdateList.CellMouseLeave += new DataGridViewCellEventHandler(this.grdUpdateList_CellMouseLeave);
            this.grdUpdateList.CellMouseMove += new DataGridViewCellMouseEventHandler(this.grdUpdateList_CellMouseMove);
            this.grdUpdateList.MouseClick += new MouseEventHandler(this.grdUpdateList_MouseClick);
            // 
            // ColSerialNumber
            // 
            this.ColSerialNumber.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            dataGridViewCellStyle1.Alignment = DataGridViewContentAlignment.MiddleCenter;
            this.ColSerialNumber.DefaultCellStyle = dataGridViewCellStyle1;
            this.ColSerialNumber.FillWeight = 15F;
            resources.ApplyResources(this.ColSerialNumber, "ColSerialNumber");
            this.ColSerialNumber.Name = "ColSerialNumber";
            this.ColSerialNumber.ReadOnly = true;
            this.ColSerialNumber.SortMode = DataGridViewColumnSortMode.NotSortable;
            // 
            // ColFile
            // 
            this.ColFile.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            dataGridViewCellStyle2.Alignment = DataGridViewContentAlignment.MiddleLeft;
            this.ColFile.DefaultCellStyle = dataGridViewCellStyle2;
            this.ColFile.FillWeight = 50F;
            resources.ApplyResources(this.ColFile, "ColFile");
            this.ColFile.Name = "ColFile";
            this.ColFile.ReadOnly = true;
            this.ColFile.SortMode = DataGridViewColumnSortMode.NotSortable;
            // 
            // ColSize
            // 
            dataGridViewCellStyle3.Alignment = DataGridViewContentAlignment.MiddleLeft;
            this.ColSize.DefaultCellStyle = dataGridViewCellStyle3;
            resources.ApplyResources(this.ColSize, "ColSize");
            this.ColSize.Name = "ColSize";
            this.ColSize.ReadOnly = true;
            // 
            // DownloadOperation
            // 
            this.DownloadOperation.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            dataGridViewCellStyle4.Alignment = DataGridViewContentAlignment.MiddleLeft;
            this.DownloadOperation.DefaultCellStyle = dataGridViewCellStyle4;
            this.DownloadOperation.FillWeight = 45F;
            resources.ApplyResources(this.DownloadOperation, "DownloadOperation");
            this.DownloadOperation.Name = "DownloadOperation";
            this.DownloadOperation.ReadOnly = true;
            this.DownloadOperation.SortMode = DataGridViewColumnSortMode.NotSortable;
            // 
            // ColOpenDownload
            // 
            resources.ApplyResources(this.ColOpenDownload, "ColOpenDownload");
            this.ColOpenDownload.Name = "ColOpenDownload";
            this.ColOpenDownload.ReadOnly = true;
            this.ColOpenDownload.Resizable = DataGridViewTriState.True;
            // 
            // panelControl
            // 
            this.panelControl.Controls.Add(this.progBarDownloadProgress);
            this.panelControl.Controls.Add(this.lblDownloadedSize);
            this.panelControl.Controls.Add(this.btnClose);
            this.panelControl.Controls.Add(this.btnDetails);
            this.panelControl.Controls.Add(this.lblStatus);
            resources.ApplyResources(this.panelControl, "panelControl");
            this.panelControl.Name = "panelControl";
            // 
            // progBarDownloadProgress
            // 
            resources.ApplyResources(this.progBarDownloadProgress, "progBarDownloadProgress");
            this.progBarDownloadProgress.Name = "progBarDownloadProgress";
            // 
            // lblDownloadedSize
            // 
            resources.ApplyResources(this.lblDownloadedSize, "lblDownloadedSize");
            this.lblDownloadedSize.Name = "lblDownloadedSize";
            this.lblDownloadedSize.SizeChanged += new System.EventHandler(this.lblDownloadedSize_SizeChanged);
            // 
            // btnClose
            // 
            resources.ApplyResources(this.btnClose, "btnClose");
            this.btnClose.Name = "btnClose";
            this.btnClose.UseVisualStyleBackColor = true;
            this.btnClose.Click += new System.EventHandler(this.Close_Clicked);
            // 
            // btnDetails
            // 
            resources.ApplyResources(this.btnDetails, "btnDetails");
            this.btnDetails.Name = "btnDetails";
            this.btnDetails.UseVisualStyleBackColor = true;
            this.btnDetails.Click += new System.EventHandler(this.btnDetails_Click);
            // 
            // lblStatus
            // 
            resources.ApplyResources(this.lblStatus, "lblStatus");
            this.lblStatus.Name = "lblStatus";
            // 
            // contextMenuStrip
            // 
            this.contextMenuStrip.ImageScalingSize = new System.Drawing.Size(20, 20);
            this.contextMenuStrip.Items.AddRange(new ToolStripItem[] {
            this.openWindowsExplorerToolStripMenuItem,
            this.cancelSelectedJobsToolStripMenuItem,
            this.cancelAllJobsToolStripMenuItem});
            this.contextMenuStrip.Name = "contextMenuStrip";
            resources.ApplyResources(this.contextMenuStrip, "contextMenuStrip");
            this.contextMenuStrip.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStrip_Opening);
            // 
            // openWindowsExplorerToolStripMenuItem
            // 
            this.openWindowsExplorerToolStripMenuItem.Image = Dyn_UpdateManagerUI.openfolder;
            this.openWindowsExplorerToolStripMenuItem.Name = "openWindowsExplorerToolStripMenuItem";
            resources.ApplyResources(this.openWindowsExplorerToolStripMenuItem, "openWindowsExplorerToolStripMenuItem");
            this.openWindowsExplorerToolStripMenuItem.Click += new System.EventHandler(this.openWindowsExplorerToolStripMenuItem_Click);
            // 
            // cancelSelectedJobsToolStripMenuItem
            // 
            this.cancelSelectedJobsToolStripMenuItem.Image = Dyn_UpdateManagerUI.Cancel;
            this.cancelSelectedJobsToolStripMenuItem.Name = "cancelSelectedJobsToolStripMenuItem";
            resources.ApplyResources(this.cancelSelectedJobsToolStripMenuItem, "cancelSelectedJobsToolStripMenuItem");
            this.cancelSelectedJobsToolStripMenuItem.Click += new System.EventHandler(this.cancelSelectedJobsToolStripMenuItem_Click);
            // 
            // cancelAllJobsToolStripMenuItem
            // 
            this.cancelAllJobsToolStripMenuItem.Image = Dyn_UpdateManagerUI.Cancel;
            this.cancelAllJobsToolStripMenuItem.Name = "cancelAllJobsToolStripMenuItem";
            resources.ApplyResources(this.cancelAllJobsToolStripMenuItem, "cancelAllJobsToolStripMenuItem");
            this.cancelAllJobsToolStripMenuItem.Click += new System.EventHandler(this.CancelJobAll);
            // 
            // toolTip
            // 
            this.toolTip.ShowAlways = true;
            // 
            // dataGridViewProgressColumn1
            // 
            this.dataGridViewProgressColumn1.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            dataGridViewCellStyle5.Alignment = DataGridViewContentAlignment.MiddleCenter;
            this.dataGridViewProgressColumn1.DefaultCellStyle = dataGridViewCellStyle5;
            this.dataGridViewProgressColumn1.FillWeight = 100F;
            resources.ApplyResources(this.dataGridViewProgressColumn1, "dataGridViewProgressColumn1");
            this.dataGridViewProgressColumn1.Name = "dataGridViewProgressColumn1";
            this.dataGridViewProgressColumn1.SortMode = DataGridViewColumnSortMode.NotSortable;
            // 
            // dataGridViewProgressColumn2
            // 
            this.dataGridViewProgressColumn2.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            dataGridViewCellStyle6.Alignment = DataGridViewContentAlignment.MiddleCenter;
            this.dataGridViewProgressColumn2.DefaultCellStyle = dataGridViewCellStyle6;
            this.dataGridViewProgressColumn2.FillWeight = 100F;
            resources.ApplyResources(this.dataGridViewProgressColumn2, "dataGridViewProgressColumn2");
            this.dataGridViewProgressColumn2.Name = "dataGridViewProgressColumn2";
            this.dataGridViewProgressColumn2.ReadOnly = true;
            this.dataGridViewProgressColumn2.SortMode = DataGridViewColumnSortMode.NotSortable;
            // 
            // dataGridViewProgressColumn3
            // 
            this.dataGridViewProgressColumn3.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            dataGridViewCellStyle7.Alignment = DataGridViewContentAlignment.MiddleCenter;
            this.dataGridViewProgressColumn3.DefaultCellStyle = dataGridViewCellStyle7;
            this.dataGridViewProgressColumn3.FillWeight = 100F;
            resources.ApplyResources(this.dataGridViewProgressColumn3, "dataGridViewProgressColumn3");
            this.dataGridViewProgressColumn3.Name = "dataGridViewProgressColumn3";
            this.dataGridViewProgressColumn3.ReadOnly = true;
            this.dataGridViewProgressColumn3.SortMode = DataGridViewColumnSortMode.NotSortable;
            // 
            // dataGridViewTextBoxColumn1
            // 
            this.dataGridViewTextBoxColumn1.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            dataGridViewCellStyle8.Alignment = DataGridViewContentAlignment.MiddleCenter;
            this.dataGridViewTextBoxColumn1.DefaultCellStyle = dataGridViewCellStyle8;
            this.dataGridViewTextBoxColumn1.FillWeight = 15F;
            resources.ApplyResources(this.dataGridViewTextBoxColumn1, "dataGridViewTextBoxColumn1");
            this.dataGridViewTextBoxColumn1.Name = "dataGridViewTextBoxColumn1";
            this.dataGridViewTextBoxColumn1.ReadOnly = true;
            this.dataGridViewTextBoxColumn1.SortMode = DataGridViewColumnSortMode.NotSortable;
            // 
            // dataGridViewTextBoxColumn2
            // 
            this.dataGridViewTextBoxColumn2.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            dataGridViewCellStyle9.Alignment = DataGridViewContentAlignment.MiddleLeft;
            this.dataGridViewTextBoxColumn2.DefaultCellStyle = dataGridViewCellStyle9;
            this.dataGridViewTextBoxColumn2.FillWeight = 35F;
            resources.ApplyResources(this.dataGridViewTextBoxColumn2, "dataGridViewTextBoxColumn2");
            this.dataGridViewTextBoxColumn2.Name = "dataGridViewTextBoxColumn2";
            this.dataGridViewTextBoxColumn2.ReadOnly = true;
            this.dataGridViewTextBoxColumn2.SortMode = DataGridViewColumnSortMode.NotSortable;
            // 
            // dataGridViewTextBoxColumn3
            // 
            resources.ApplyResources(this.dataGridViewTextBoxColumn3, "dataGridViewTextBoxColumn3");
            this.dataGridViewTextBoxColumn3.Name = "dataGridViewTextBoxColumn3";
            this.dataGridViewTextBoxColumn3.ReadOnly = true;
            // 
            // dataGridViewProgressColumn4
            // 
            this.dataGridViewProgressColumn4.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            dataGridViewCellStyle10.Alignment = DataGridViewContentAlignment.MiddleCenter;
            this.dataGridViewProgressColumn4.DefaultCellStyle = dataGridViewCellStyle10;
            this.dataGridViewProgressColumn4.FillWeight = 100F;
            resources.ApplyResources(this.dataGridViewProgressColumn4, "dataGridViewProgressColumn4");
            this.dataGridViewProgressColumn4.Name = "dataGridViewProgressColumn4";
            this.dataGridViewProgressColumn4.ReadOnly = true;
            this.dataGridViewProgressColumn4.SortMode = DataGridViewColumnSortMode.NotSortable;
            // 
            // DownloadAndInstallProgressWindow
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.panelMain);
            this.MaximizeBox = false;
            this.Name = "DownloadAndInstallProgressWindow";
            this.FormClosing += new FormClosingEventHandler(this.DownloadAndInstallProgressWindow_FormClosing);
            this.panelMain.ResumeLayout(false);
            this.panelGrid.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.grdUpdateList)).EndInit();
            this.panelControl.ResumeLayout(false);
            this.panelControl.PerformLayout();
            this.contextMenuStrip.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        private Panel panelMain;
        private Panel panelControl;
        private Panel panelGrid;
        private Label lblStatus;
        private Button btnDetails;
        private PcmDataGridView grdUpdateList;
        private Button btnClose;
        private DataGridViewTextBoxColumn dataGridViewTextBoxColumn1;
        private DataGridViewTextBoxColumn dataGridViewTextBoxColumn2;
        private DataGridViewTextBoxColumn dataGridViewTextBoxColumn3;
        private DataGridViewProgressColumn dataGridViewProgressColumn1;
        private ToolTip toolTip;
        private Label lblDownloadedSize;
        private ProgressBar progBarDownloadProgress;
        private ContextMenuStrip contextMenuStrip;
        private ToolStripMenuItem cancelAllJobsToolStripMenuItem;
        private ToolStripMenuItem openWindowsExplorerToolStripMenuItem;
        private DataGridViewProgressColumn dataGridViewProgressColumn2;
        private DataGridViewProgressColumn dataGridViewProgressColumn3;
        private DataGridViewProgressColumn dataGridViewProgressColumn4;
        private ToolStripMenuItem cancelSelectedJobsToolStripMenuItem;
        private DataGridViewTextBoxColumn ColSerialNumber;
        private DataGridViewTextBoxColumn ColFile;
        private DataGridViewTextBoxColumn ColSize;
        private DataGridViewProgressColumn DownloadOperation;
        private DataGridViewImageColumn ColOpenDownload;
    }
}
