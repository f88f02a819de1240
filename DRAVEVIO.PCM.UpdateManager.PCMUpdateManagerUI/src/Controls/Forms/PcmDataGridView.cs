/*
 * Grid view that sets a white background in its constructor and is otherwise unchanged from the
 * base.
 */
namespace DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerUI.Controls.Forms
{
    public class PcmDataGridView : System.Windows.Forms.DataGridView
    {
        public PcmDataGridView()
        {
            BackgroundColor = System.Drawing.Color.White;
        }
    }
}
