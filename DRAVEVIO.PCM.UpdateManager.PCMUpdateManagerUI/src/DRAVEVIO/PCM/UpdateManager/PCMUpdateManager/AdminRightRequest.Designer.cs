using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerUI.Controls.Forms;

namespace DRAVEVIO.PCM.UpdateManager.PCMUpdateManager
{
    partial class AdminRightRequest
    {
        /// <summary>
        ///  Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.GroupBox BackSkrikGroupBox;
        private System.Windows.Forms.GroupBox OKGroupBox;
        private System.Windows.Forms.Button OKButton;
        private System.Windows.Forms.Button NoButton;
        private System.Windows.Forms.Label lblGreeting;

        /// <summary>
        ///  Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        ///  Required method for Designer support - do not modify
        ///  the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AdminRightRequest));
            BackSkrikGroupBox = new System.Windows.Forms.GroupBox();
            lblGreeting = new System.Windows.Forms.Label();
            OKGroupBox = new System.Windows.Forms.GroupBox();
            NoButton = new System.Windows.Forms.Button();
            OKButton = new System.Windows.Forms.Button();
            BackSkrikGroupBox.SuspendLayout();
            OKGroupBox.SuspendLayout();
            SuspendLayout();
            // 
            // BackSkrikGroupBox
            // 
            BackSkrikGroupBox.Controls.Add(lblGreeting);
            resources.ApplyResources(BackSkrikGroupBox, "BackSkrikGroupBox");
            BackSkrikGroupBox.Name = "BackSkrikGroupBox";
            BackSkrikGroupBox.TabStop = false;
            // 
            // lblGreeting
            // 
            resources.ApplyResources(lblGreeting, "lblGreeting");
            lblGreeting.Name = "lblGreeting";
            // 
            // OKGroupBox
            // 
            OKGroupBox.Controls.Add(NoButton);
            OKGroupBox.Controls.Add(OKButton);
            resources.ApplyResources(OKGroupBox, "OKGroupBox");
            OKGroupBox.Name = "OKGroupBox";
            OKGroupBox.TabStop = false;
            // 
            // NoButton
            // 
            NoButton.DialogResult = System.Windows.Forms.DialogResult.No;
            resources.ApplyResources(NoButton, "NoButton");
            NoButton.Name = "NoButton";
            NoButton.UseVisualStyleBackColor = true;
            NoButton.Click += NoButton_Click;
            // 
            // OKButton
            // 
            OKButton.DialogResult = System.Windows.Forms.DialogResult.Yes;
            resources.ApplyResources(OKButton, "OKButton");
            OKButton.Name = "OKButton";
            OKButton.UseVisualStyleBackColor = true;
            OKButton.Click += OKButton_Click;
            // 
            // AdminRightRequest
            // 
            resources.ApplyResources(this, "$this");
            Controls.Add(OKGroupBox);
            Controls.Add(BackSkrikGroupBox);
            Name = "AdminRightRequest";
            MinimizeBox = false;
            MaximizeBox = false;
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            BackSkrikGroupBox.ResumeLayout(false);
            OKGroupBox.ResumeLayout(false);
            ResumeLayout(false);
        }

        #endregion
    }
}
