using System;
using System.Drawing;
using System.Windows.Forms;

namespace DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerUI.Controls
{
    /// <summary>
    /// Inherits DataGridViewTextBoxCell
    /// </summary>
    public class DatGridViewProgressCell : DataGridViewTextBoxCell
    {        
        /// <summary>
        /// Indicate the ProgressValue
        /// </summary>
        private int progressValue;
        /// <summary>
        /// Indicates the  ProgressStatus
        /// </summary>
        private string progressStatus;
        /// <summary>
        /// Indicates the IsProgressbarCell
        /// </summary>
        private bool isProgressbarCell;
        /// <summary>
        /// Indicates the TextFont
        /// </summary>
        private Font textFont;

        /// <summary>
        /// Initializes a new instance of the <see cref="DatGridViewProgressCell"/> class.
        /// </summary>
        public DatGridViewProgressCell()
        {
            // An empty status means the drawn text is just the percentage.
            this.progressStatus = string.Empty;
            // Starts with the default control font; TextFont is used both to measure and to draw
            // the text.
            this.TextFont = Control.DefaultFont;
            // New cells draw as progress bars; setting this to false falls back to normal text-box
            // painting.
            this.IsProgressbarCell = true;
        }

        /// <summary>
        /// Gets and set the ProgressValue 
        /// </summary>        
        public int ProgressValue
        {
            get
            {
                return this.progressValue;
            }

            set
            {
                // Values outside 0..100 are ignored, not clamped, so the previous value stays. For
                // example, setting 150 after 40 leaves 40.
                if (value >= 0)
                {
                    if (value > 100)
                    {
                        return;
                    }

                    this.progressValue = value;

                    if (this.DataGridView != null)
                    {
                        // A repaint is requested only when the cell belongs to a grid. A detached
                        // cell just stores the value.
                        this.DataGridView.InvalidateCell(this);
                    }
                }
            }
        }

        /// <summary>
        /// Gets and Set the progressStatus
        /// </summary>        
        public string ProgressStatus
        {
            get
            {
                return this.progressStatus;
            }

            set
            {
                // Setting the status does not invalidate the cell, so new status text appears on
                // the next repaint, such as the next ProgressValue change.
                this.progressStatus = value;
            }
        }

        /// <summary>
        /// Gets and Set the isProgressbarCell
        /// </summary>        
        public bool IsProgressbarCell
        {
            get
            {
                return this.isProgressbarCell;
            }

            set
            {
                this.isProgressbarCell = value;
            }
        }

        /// <summary>
        /// Gets the Text
        /// </summary>        
        public string Text
        {
            get
            {
                // For example, a value of 42 gives "42%".
                return string.Format("{0}%", this.ProgressValue);
            }
        }

        /// <summary>
        /// Gets and Set the TextFont
        /// </summary>        
        public Font TextFont
        {
            get
            {
                return this.textFont;
            }

            set
            {
                this.textFont = value;
            }
        }

        /// <summary>
        /// Paint the Datagridview Progress Cell
        /// </summary>
        /// <param name="e">The Graphics Reference variable</param>
        /// <param name="clipBounds">The Rectangle Reference vaviable</param>
        /// <param name="cellBounds">The Rectangle Reference Variable</param>
        /// <param name="rowIndex">The Integer Reference Variable</param>
        /// <param name="cellState">The DataGridViewElementStates Reference Variable</param>
        /// <param name="value">The Object Reference Variable</param>
        /// <param name="formattedValue">The Object Reference Variable</param>
        /// <param name="errorText">The String Reference Variable</param>
        /// <param name="cellStyle">The DataGridViewCellStyle Reference Variable</param>
        /// <param name="advancedBorderStyle">The DataGridViewAdvancedBorderStyle Reference Variable</param>
        /// <param name="paintParts">The DataGridViewPaintParts Reference Variable</param>
        protected override void Paint(
            Graphics e,
            Rectangle clipBounds,
            Rectangle cellBounds,
            int rowIndex,
            DataGridViewElementStates cellState,
            object value,
            object formattedValue,
            string errorText,
            DataGridViewCellStyle cellStyle,
            DataGridViewAdvancedBorderStyle advancedBorderStyle,
            DataGridViewPaintParts paintParts)
        {
            // Non-progress cells use the standard text-box painting, including the cell value,
            // borders and selection.
            if (!this.IsProgressbarCell)
            {
                base.Paint(e, clipBounds, cellBounds, rowIndex, cellState, value, formattedValue, errorText, cellStyle, advancedBorderStyle, paintParts);
            }
            else
            {
                // The bar fills the whole cell rectangle; the cell padding and style colors are
                // not applied.
                Rectangle normalizedBounds = cellBounds;

                // Paint the outline of the cell; where visual styles are missing (Mono), a plain
                // framed bar stands in for the themed one.
                bool isStyled = ProgressBarRenderer.IsSupported;
                if (isStyled) ProgressBarRenderer.DrawHorizontalBar(e, normalizedBounds);
                else { e.FillRectangle(SystemBrushes.Window, normalizedBounds); e.DrawRectangle(SystemPens.ControlDark, normalizedBounds.X, normalizedBounds.Y, normalizedBounds.Width - 1, normalizedBounds.Height - 1); }

                // Calculate the filled width in pixels and paint it appropriately
                float filledWidth = this.ProgressValue / 100.0f * normalizedBounds.Width;

                // Paint the progress chunks
                Rectangle chunks = new Rectangle(normalizedBounds.Left + 2, normalizedBounds.Top + 2, (int)filledWidth - 4, normalizedBounds.Height - 4);
                if (isStyled) ProgressBarRenderer.DrawHorizontalChunks(e, chunks);
                else if (chunks.Width > 0) e.FillRectangle(Brushes.LimeGreen, chunks);

                // The status text comes first, followed by the percentage. For example, status
                // "Downloading " with value 42 gives "Downloading 42%".
                string text = this.ProgressStatus + this.Text;

                // The returned point is the top-left corner that centers the text in the cell.
                Point point = this.GetCenterPoint(normalizedBounds, text);

                // Paint the percent value
                TextRenderer.DrawText(e, text, this.TextFont, point, Color.Black);
            }
        }

        /// <summary>
        /// Method to get the center point
        /// </summary>
        /// <param name="bounds">bounds which need to be centered</param>
        /// <param name="text">text for which bounds are required</param>
        /// <returns>Return the point at which the text is centered</returns>
        private Point GetCenterPoint(Rectangle bounds, string text)
        {
            int x = bounds.Left + bounds.Width / 2;

            int y = bounds.Top + bounds.Height / 2;

            // Measures the same concatenation that Paint draws, so the centering matches the
            // rendered string.
            Size size = TextRenderer.MeasureText(this.ProgressStatus + this.Text, this.TextFont);

            // For example, bounds (0,0,200,20) and text 80x14 give the point (60,3).
            return new Point(x - size.Width / 2, y - size.Height / 2);
        }
    }
}
