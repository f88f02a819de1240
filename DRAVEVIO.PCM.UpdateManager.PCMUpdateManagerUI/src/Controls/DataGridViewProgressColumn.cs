namespace DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerUI.Controls
{
    using System.Windows.Forms;

    /// <summary>
    /// Inherits DataGridViewTextBoxColumn
    /// </summary>
    public class DataGridViewProgressColumn : DataGridViewTextBoxColumn
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DataGridViewProgressColumn"/> class.
        /// </summary>
        public DataGridViewProgressColumn()
        {
            // The grid clones this template for each new row, so every row in the column gets its
            // own progress cell with its own value and status.
            this.CellTemplate = new DatGridViewProgressCell();
        }
    }
}
