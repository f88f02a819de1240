namespace DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerUI
{
    partial class InstallationReport
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label mTitleLabel;
        private DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerUI.Controls.Forms.PcmDataGridView mRsltDataGrid;
        private System.Windows.Forms.Button mOkButton;
        private System.Windows.Forms.DataGridViewTextBoxColumn mConnpackNameColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn Status;
        private System.Windows.Forms.DataGridViewTextBoxColumn mFilePathColumn;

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(InstallationReport));
            this.mTitleLabel = new System.Windows.Forms.Label();
            this.mRsltDataGrid = new DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerUI.Controls.Forms.PcmDataGridView();
            this.mConnpackNameColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Status = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.mFilePathColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.mOkButton = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.mRsltDataGrid)).BeginInit();
            this.SuspendLayout();
            // 
            // mTitleLabel
            // 
            resources.ApplyResources(this.mTitleLabel, "mTitleLabel");
            this.mTitleLabel.Name = "mTitleLabel";
            // 
            // mRsltDataGrid
            // 
            this.mRsltDataGrid.AllowUserToAddRows = false;
            this.mRsltDataGrid.AllowUserToDeleteRows = false;
            resources.ApplyResources(this.mRsltDataGrid, "mRsltDataGrid");
            this.mRsltDataGrid.BackgroundColor = System.Drawing.Color.White;
            this.mRsltDataGrid.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.mRsltDataGrid.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.mConnpackNameColumn,
            this.Status,
            this.mFilePathColumn});
            this.mRsltDataGrid.EditMode = System.Windows.Forms.DataGridViewEditMode.EditProgrammatically;
            this.mRsltDataGrid.Name = "mRsltDataGrid";
            this.mRsltDataGrid.ReadOnly = true;
            this.mRsltDataGrid.RowHeadersVisible = false;
            // 
            // mConnpackNameColumn
            // 
            this.mConnpackNameColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            resources.ApplyResources(this.mConnpackNameColumn, "mConnpackNameColumn");
            this.mConnpackNameColumn.Name = "mConnpackNameColumn";
            this.mConnpackNameColumn.ReadOnly = true;
            this.mConnpackNameColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // Status
            // 
            this.Status.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            resources.ApplyResources(this.Status, "Status");
            this.Status.Name = "Status";
            this.Status.ReadOnly = true;
            this.Status.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // mFilePathColumn
            // 
            this.mFilePathColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            resources.ApplyResources(this.mFilePathColumn, "mFilePathColumn");
            this.mFilePathColumn.Name = "mFilePathColumn";
            this.mFilePathColumn.ReadOnly = true;
            this.mFilePathColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // mOkButton
            // 
            resources.ApplyResources(this.mOkButton, "mOkButton");
            this.mOkButton.Name = "mOkButton";
            this.mOkButton.UseVisualStyleBackColor = true;
            this.mOkButton.Click += new System.EventHandler(this.onOkButtonClick);
            // 
            // InstallationReport
            // 
            this.AcceptButton = this.mOkButton;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.mOkButton);
            this.Controls.Add(this.mRsltDataGrid);
            this.Controls.Add(this.mTitleLabel);
            this.Name = "InstallationReport";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.InstallationReport_FormClosing);
            this.Load += new System.EventHandler(this.InstallationReport_Load);
            ((System.ComponentModel.ISupportInitialize)(this.mRsltDataGrid)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
