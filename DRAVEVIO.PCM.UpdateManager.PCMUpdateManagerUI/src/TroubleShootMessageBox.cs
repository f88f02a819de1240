/*
 * Shows a small dialog with a message, a continue button that closes it, and a help button that
 * opens a local help file at a given keyword. The constructor points exception logging at the
 * configured log folder, fills in the title and message, and sets up help only when the help file
 * is found. Exceptions in either button handler are logged rather than rethrown.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;

using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerInterfaces;
using DRAVEVIO.PCM.UpdateManager.ExceptionHandler;

using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerUI.Controls.Forms;

namespace DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerUI
{
    public class TroubleShootMessageBox : PcmForm
    {
        /// <summary>
        /// The exception handler
        /// </summary>
        ExceptionHandler.ExceptionHandler exceptionHandler;

        /// <summary>
        /// Stays null when the help file is missing; HelpButton_Click checks this before showing
        /// help.
        /// </summary>
        HelpProvider helpProvider;

        /// <summary>
        /// Keyword used both for F1 help on the form and for the help button.
        /// </summary>
        string troubleShoothelp;

        /// <summary>
        /// Once set, refers to the same HelpProvider instance as helpProvider.
        /// </summary>
        HelpProvider helpPro;

        bool helpFileExists;

        private IContainer components;
        private Button continueButton;
        private Label userMessageLabel;
        private Button helpButton;

        public TroubleShootMessageBox(UpdateManager updateManager, string userMessage, string troubleShoothelp) 
        {
            // exception handler object
           exceptionHandler = new ExceptionHandler.ExceptionHandler();
            this.InitializeComponent();
            // The log folder is changed only when the configured path is set and exists on disk.
            if (updateManager.UpdateManagerConfiguration.LogFilesLocation != null && Directory.Exists(updateManager.UpdateManagerConfiguration.LogFilesLocation))
            {
                this.exceptionHandler.LogFolder = updateManager.UpdateManagerConfiguration.LogFilesLocation;
            }
            // Set the text (form title) of TroubleshootMessage box
            this.Text = Common.TROUBLESHOOTMESSAGEBOX_TITTLE;

            this.userMessageLabel.Text = userMessage;

            this.troubleShoothelp = troubleShoothelp;

            // The relative path is resolved against the process's current working directory, so
            // the result depends on where the program was started.
            this.helpFileExists = File.Exists("UpdateManager.chm");

            //if it is true, set the help provider
            if (this.helpFileExists)
            {
                this.helpPro = new HelpProvider();
                this.helpPro.HelpNamespace = "UpdateManager.chm";
                this.helpProvider = helpPro;

                // With the Find navigator and ShowHelp enabled, pressing F1 on the form searches
                // the help file for this keyword.
                this.helpProvider.SetHelpKeyword(this, troubleShoothelp);

                this.helpProvider.SetHelpNavigator(this, HelpNavigator.Find);

                this.helpProvider.SetShowHelp(this, true);
            }
            else
            {
                // Without the help file, the button stays visible but disabled.
                this.helpButton.Enabled = false;
            }
        }

        /// <summary>
        /// Handles the Click event of the OKButton control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        void OKButton_Click(object sender, EventArgs e)
        {
            try
            {
                Close();
            }
            catch (Exception genExc)
            {
                this.exceptionHandler.LogMessage(genExc, Error.TROUBLESHOOT_GEN_EXC, Common.TROUBLESHOOT_GEN_EXC, ErrorSeverity.Normal);
            }
        }

        /// <summary>
        /// Handles the Click event of the HelpButton control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        void HelpButton_Click(object sender, EventArgs e)
        {
            try
            {
                if (this.helpProvider != null)
                {
                    // Passes the stored keyword so the help file opens at the matching topic.
                    Help.ShowHelp(this, this.helpProvider.HelpNamespace, this.troubleShoothelp);
                }
            }
            catch (Exception genExc)
            {
                // A failure to open help is logged and the dialog stays open.
                this.exceptionHandler.LogMessage(genExc, Error.TROUBLESHOOT_GEN_EXC, Common.TROUBLESHOOT_GEN_EXC, ErrorSeverity.Normal);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Releases designer-created components before the base form disposes its controls.
                if (this.components != null)
                {
                    this.components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TroubleShootMessageBox));
            this.continueButton = new System.Windows.Forms.Button();
            this.userMessageLabel = new System.Windows.Forms.Label();
            this.helpButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // continueButton
            // 
            resources.ApplyResources(this.continueButton, "continueButton");
            this.continueButton.Name = "continueButton";
            this.continueButton.UseVisualStyleBackColor = true;
            this.continueButton.Click += new System.EventHandler(this.OKButton_Click);
            // 
            // userMessageLabel
            // 
            resources.ApplyResources(this.userMessageLabel, "userMessageLabel");
            this.userMessageLabel.Name = "userMessageLabel";
            // 
            // helpButton
            // 
            resources.ApplyResources(this.helpButton, "helpButton");
            this.helpButton.Name = "helpButton";
            this.helpButton.UseVisualStyleBackColor = true;
            this.helpButton.Click += new System.EventHandler(this.HelpButton_Click);
            // 
            // TroubleShootMessageBox
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ControlBox = false;
            this.Controls.Add(this.helpButton);
            this.Controls.Add(this.userMessageLabel);
            this.Controls.Add(this.continueButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Name = "TroubleShootMessageBox";
            this.ShowInTaskbar = false;
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion Windows Form Designer generated code
    }
}
