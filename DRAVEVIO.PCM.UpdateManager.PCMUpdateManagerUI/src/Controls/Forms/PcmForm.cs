/*
 * WinForms form base that only sets a white background when constructed; the admin-rights dialog
 * derives from it.
 */
using System.Drawing;
using System.Windows.Forms;

namespace DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerUI.Controls.Forms
{
    public class PcmForm : Form
    {
        public PcmForm()
        {
            BackColor = Color.White;
        }
    }
}
