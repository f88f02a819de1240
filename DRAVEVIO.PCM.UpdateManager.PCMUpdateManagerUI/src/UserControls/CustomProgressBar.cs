using System;
using System.Drawing;
using System.Windows.Forms;

namespace DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerUI.UserControls
{
    public class CustomProgressBar : ProgressBar
    {
        Font defaultFont;
        bool showPercentage;
        string startText;
        string endText;
        //Whether Text is shown on the progress bar 
        public bool ShowPercentage
        {
            get { return showPercentage; }
            set { showPercentage = value; }
        }
        //Text to be shown at first position of progress bar 
        public string StartText
        {
            get { return startText; }
            set { startText = value; }
        }
        //Text to be shown at End position of progress bar 
        public string EndText
        {
            get { return endText; }
            set { endText = value; }
        }
        public override string Text
        {
            get
            {
                // string.Format turns a null base.Text into an empty string, so this getter never
                // returns null.
                return string.Format("{0}", base.Text);
            }
            set
            {
                base.Text = value;
            }
        }

        Font textFont;
        public Font TextFont
        {
            get { return textFont; }
            set { textFont = value; }
        }
        public CustomProgressBar()
        {
            //To Set progree bar Style as UserPaint, so that we can make our required changes as we want..
            this.SetStyle(ControlStyles.UserPaint, true);
            defaultFont = DefaultFont;
        }
        protected override void OnPaint(PaintEventArgs e)
        {
            Rectangle rec = e.ClipRectangle;
            float filledWidth = 0.0f;
            // Fill width in pixels, e.g. Value 40, Maximum 100, width 200 gives 80.
            filledWidth = (((float)Value) / ((float)Maximum)) * rec.Width;

            //////If The Progress Bar Has Another Color Then It Is Looking Odd.. Below I Have Override Progress Bar Default Behavior.
            e.Graphics.FillRectangle(Brushes.White, rec);//To Clear Default ProgressBar
            ProgressBarRenderer.DrawHorizontalBar(e.Graphics, rec);//To Put A Base White Colour ProgressBar
            // The chunks are inset 3 pixels from the top and left and are 6 pixels shorter than
            // the bar, so the bar frame stays visible.
            ProgressBarRenderer.DrawHorizontalChunks(e.Graphics, new Rectangle(3, 3, (int)filledWidth, rec.Height - 6));

            Point location;

            // Only draws whatever string is in Text; the percentage wording itself comes from the
            // caller.
            if (ShowPercentage)
            {
                location = GetTextLocation(rec, this.Text);
                TextRenderer.DrawText(e.Graphics, this.Text, TextFont, location, Color.Black);
            }
            if (!string.IsNullOrEmpty(StartText))
            {
                location = GetTextLocation(rec, this.StartText);
                // Start text keeps the computed height but is pinned 3 pixels from the left edge.
                TextRenderer.DrawText(e.Graphics, this.StartText, TextFont, new Point(3, location.Y), Color.Black);
            }
            if (!string.IsNullOrEmpty(EndText))
            {
                Size size = System.Windows.Forms.TextRenderer.MeasureText(EndText, TextFont);
                location = GetTextLocation(rec, this.EndText);
                // Right-aligned, e.g. Right 200 and a text width of 50 place the text at x 150.
                TextRenderer.DrawText(e.Graphics, this.EndText, TextFont, new Point(rec.Right - size.Width, location.Y), Color.Black);
            }
        }

        private Point GetTextLocation(Rectangle rec, string displayText)
        {
            //Finding position to put the text.
            int x = rec.Width / 3;
            int y = rec.Height / 3;
            Size size = System.Windows.Forms.TextRenderer.MeasureText(Text, TextFont);
            // Integer arithmetic, e.g. a 300x30 area and a 60x15 text give (100-20, 10-5) = (80,
            // 5).
            return new Point(x - size.Width / 3, y - size.Height / 3);
        }
    }
}
