/*
 * The preview box of ColorDialog: a control filled with the colour it is given.
 */
using System.Drawing;
using System.Windows.Forms;

namespace FTouchSL
{
    /// <summary>
    /// Control that shows one colour.
    /// </summary>
    public class ColorBox : Control
    {
        private Color color = Color.Black;

        /// <summary>
        /// Gets or sets the colour shown.
        /// </summary>
        public Color Color
        {
            get { return color; }
            set
            {
                color = value;
                Invalidate();
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            using (SolidBrush brush = new SolidBrush(color))
            {
                e.Graphics.FillRectangle(brush, ClientRectangle);
            }
            e.Graphics.DrawRectangle(Pens.Black, 0, 0, Width - 1, Height - 1);
        }
    }
}
