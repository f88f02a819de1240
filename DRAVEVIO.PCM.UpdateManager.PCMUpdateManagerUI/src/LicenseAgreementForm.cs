using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerInterfaces;
using DRAVEVIO.PCM.UpdateManager.ExceptionHandler;
using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerUI.Controls.Forms;

namespace DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerUI
{
    /// <summary>
    /// Form for displaying the license agreement terms
    /// </summary>
    public class LicenseAgreementForm : PcmForm
    {
        /// <summary>
        /// The exception handler
        /// </summary>
        ExceptionHandler.ExceptionHandler exceptionHandler;
        /// <summary>
        /// Indicates whether the user agrees
        /// </summary>
        bool userAgrees;
        /// <summary>
        /// The components
        /// </summary>
        private IContainer components;

        /// <summary>
        /// The license agreement text box
        /// </summary>
        private RichTextBox ltbLicenseAgreementText;
        /// <summary>
        /// The this agreement ok
        /// </summary>
        private Button btnLicenseAgreementOK;
        /// <summary>
        /// The this agreemnt agree
        /// </summary>
        private System.Windows.Forms.RadioButton btnLicenseAgreementAgree;
        /// <summary>
        /// The this agreemnt don't agree
        /// </summary>
        private System.Windows.Forms.RadioButton btnLicenseAgreementNoAgree;
        private Label label1;

        /// <summary>
        /// Gets/sets a value indicating whether [user agrees].
        /// </summary>
        /// <value><c>true</c> if [user agrees]; otherwise, <c>false</c>.</value>
        public bool UserAgrees
        {
            get { return userAgrees; }
            set { userAgrees = value; }
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="LicenseAgreementForm"/> class.
        /// </summary>
        /// <param name="updateManager">The update manager.</param>
        public LicenseAgreementForm(UpdateManager updateManager)
        {
            // exception handler object
            exceptionHandler = new ExceptionHandler.ExceptionHandler();
            this.InitializeComponent();
            // The form starts as "not agreed", so callers see false unless the OK handler records
            // agreement.
            this.UserAgrees = false;
            // The log folder is set only when the configured path exists; otherwise the exception
            // handler keeps its own default folder.
            if (updateManager.UpdateManagerConfiguration.LogFilesLocation != null && Directory.Exists(updateManager.UpdateManagerConfiguration.LogFilesLocation))
            {
                this.exceptionHandler.LogFolder = updateManager.UpdateManagerConfiguration.LogFilesLocation;
            }
        }

        /// <summary>
        /// Handles the Load event of the LicenseAgreementForm control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        void LicenseAgreementForm_Load(object sender, EventArgs e)
        {
            try
            {
                // The text is encoded as ASCII, so any non-ASCII character in it reaches the box
                // as '?'.
                MemoryStream licenseFile = new MemoryStream(Encoding.ASCII.GetBytes(Dyn_DRAVEVIOLicenseAgreement.LicenseAgreementText));
                // PlainText makes the control show the bytes as they are, without parsing them as
                // RTF.
                this.ltbLicenseAgreementText.LoadFile(licenseFile, RichTextBoxStreamType.PlainText);
            }
            catch (Exception genExc)
            {
                // If loading fails, the error is logged and the box stays empty, but the user can
                // still pick an option and press OK.
                this.exceptionHandler.LogMessage(genExc, Error.LIC_AGR_CANT_LOAD_LIC_FILE, Common.LIC_AGR_CANT_LOAD_LIC_FILE, ErrorSeverity.Normal);
            }
        }

        /// <summary>
        /// Handles the Click event of the btnLicenseAgreementOK control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        void btnLicenseAgreementOK_Click(object sender, EventArgs e)
        {
            try
            {
                // Only the Agree radio button yields true. The designer checks "don't agree" by
                // default, so pressing OK without changing the choice records refusal.
                this.UserAgrees = this.btnLicenseAgreementAgree.Checked;
                // ControlBox is false, so there is no title-bar close button and OK is the normal
                // way to close the form.
                this.Close();
            }
            catch (Exception genExc)
            {
                this.exceptionHandler.LogMessage(genExc, Error.LIC_AGR_DID_NOT_AGREE_GEN_EXC, Common.LIC_AGR_DID_NOT_AGREE_GEN_EXC, ErrorSeverity.Normal);
            }
        }

        /// <summary>
        /// Releases the designer components container before the base form disposes its controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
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
        void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LicenseAgreementForm));
            this.ltbLicenseAgreementText = new RichTextBox();
            this.btnLicenseAgreementOK = new Button();
            this.btnLicenseAgreementAgree = new RadioButton();
            this.btnLicenseAgreementNoAgree = new RadioButton();
            this.label1 = new Label();
            this.SuspendLayout();
            resources.ApplyResources(this.ltbLicenseAgreementText, "ltbLicenseAgreementText");
            this.ltbLicenseAgreementText.BackColor = System.Drawing.SystemColors.HighlightText;
            this.ltbLicenseAgreementText.Name = "ltbLicenseAgreementText";
            this.ltbLicenseAgreementText.ReadOnly = true;
            resources.ApplyResources(this.btnLicenseAgreementOK, "btnLicenseAgreementOK");
            this.btnLicenseAgreementOK.Name = "btnLicenseAgreementOK";
            this.btnLicenseAgreementOK.UseVisualStyleBackColor = true;
            this.btnLicenseAgreementOK.Click += new System.EventHandler(this.btnLicenseAgreementOK_Click);
            resources.ApplyResources(this.btnLicenseAgreementAgree, "btnLicenseAgreementAgree");
            this.btnLicenseAgreementAgree.Name = "btnLicenseAgreementAgree";
            this.btnLicenseAgreementAgree.UseVisualStyleBackColor = true;
            resources.ApplyResources(this.btnLicenseAgreementNoAgree, "btnLicenseAgreementNoAgree");
            this.btnLicenseAgreementNoAgree.Checked = true;
            this.btnLicenseAgreementNoAgree.Name = "btnLicenseAgreementNoAgree";
            this.btnLicenseAgreementNoAgree.TabStop = true;
            this.btnLicenseAgreementNoAgree.UseVisualStyleBackColor = true;
            resources.ApplyResources(this.label1, "label1");
            this.label1.BackColor = SystemColors.ControlDarkDark;
            this.label1.BorderStyle = BorderStyle.Fixed3D;
            this.label1.Name = "label1";
            // 
            // LicenseAgreementForm
            // 

            this.AcceptButton = this.btnLicenseAgreementOK;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ControlBox = false;
            this.Controls.Add(this.label1);
            this.Controls.Add(this.btnLicenseAgreementNoAgree);
            this.Controls.Add(this.btnLicenseAgreementAgree);
            this.Controls.Add(this.btnLicenseAgreementOK);
            this.Controls.Add(this.ltbLicenseAgreementText);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "LicenseAgreementForm";
            this.ShowInTaskbar = false;
            this.Load += new EventHandler(this.LicenseAgreementForm_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion Windows Form Designer generated code
    }
}
