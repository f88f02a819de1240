using System;

namespace DRAVEVIO.PCM.UpdateManager.PCMUpdateManager
{
    public partial class AdminRightRequest : PCMUpdateManagerUI.Controls.Forms.PcmForm
    {
        #region Constructors
        /// <summary>
        /// InitializeComponent must run first, since the label text loaded from resources is the
        /// format string used next.
        /// </summary>
        public AdminRightRequest()
        {
            InitializeComponent();

            // The resource text holds a {0} placeholder for the product name. A stray brace in it
            // would make String.Format throw FormatException.
            lblGreeting.Text = String.Format(lblGreeting.Text, PCMUpdateManagerInterfaces.Definitions.UpdateManagerName);
            Text = PCMUpdateManagerInterfaces.Definitions.UpdateManagerName;
        }
        #endregion

        #region Event Handlers

        /// <summary>
        /// Both buttons only close the form; the caller reads the result from their DialogResult
        /// values (Yes to restart elevated, No to go on without).
        /// </summary>
        private void OKButton_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void NoButton_Click(object sender, EventArgs e)
        {
            this.Close();
        }
        #endregion
    }
}
