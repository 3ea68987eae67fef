/*
 * Draws a vertical lightness strip for one hue and saturation, and lets the user pick a lightness
 * by tapping or dragging on it. DrawColorLightness renders the strip into a cached bitmap whenever
 * the hue, saturation or size changes. OnPaint copies that bitmap into a back buffer with a
 * 5-pixel margin and adds two pointer triangles at the current lightness. Touch input turns the Y
 * coordinate into a percentage, stores it, repaints and raises ValueChanged; setting Hue or
 * Saturation repaints without raising the event.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace FTouchSL
{
    /// <summary>
    /// Control to display the color on the relationship between lightness and color base.
    /// </summary>
	public class ColorLightness : System.Windows.Forms.Control
	{
        /// <summary>
        /// Event handler to handle the <see cref="ValueChanged"/> event.
        /// </summary>
		public event EventHandler ValueChanged;

		private System.ComponentModel.IContainer components;
        /// <summary>
        /// Off-screen bitmap the size of the control; each paint is composed here and copied to the
        /// screen in one draw.
        /// </summary>
        private Bitmap backBuffer;
        /// <summary>
        /// Cached gradient strip, 10 pixels smaller than the control in each direction, which
        /// leaves a 5-pixel margin for the pointers.
        /// </summary>
        private Bitmap colorLightness;
        private int hue;
        private int saturation;
        private int lightness;

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
				this.DisposeBitmaps();
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.SuspendLayout();
            // 
            // ColorLightness
            // 
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.ColorLightness_MouseMove);
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.ColorLightness_MouseDown);
            this.Resize += new System.EventHandler(this.ColorLightness_Resize);
            this.Size = new System.Drawing.Size(48, 158);
            this.ResumeLayout(false);

		}
		#endregion

        /// <summary>
        /// Constructor
        /// </summary>
		public ColorLightness()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

            // The size set there has raised Resize, whose handler made the bitmaps.
            this.hue = 0;
            this.saturation = 100;
            this.lightness = 50;

            this.DrawColorLightness();
		}

        /// <summary>
        /// Get or set the hue
        /// </summary>
        public int Hue
        {
            get { return this.hue; }

            set
            {
                this.hue = value;
                this.DrawColorLightness();
                this.Refresh();
            }
        }

        /// <summary>
        /// Get or set the saturation in percent.
        /// </summary>
        public int Saturation
        {
            get { return this.saturation; }

            set
            {
                this.saturation = value;
                this.DrawColorLightness();
                this.Refresh();
            }
        }

        /// <summary>
        /// Get or set the lightness in percent.
        /// </summary>
        public int Lightness
        {
            get { return this.lightness; }

            set
            {
                this.lightness = value;
                // Only the pointer depends on lightness, so the cached strip is not redrawn;
                // OnValueChanged repaints and notifies listeners.
                this.OnValueChanged();
            }
        }

        /// <summary>
        /// Update the relationship between lightness and color base
        /// </summary>
        /// <param name="hue">Hue</param>
        /// <param name="saturation">Saturation in percent</param>
        public void SetBaseColor(int hue, int saturation)
        {
            // Sets both values before a single redraw and, like the Hue and Saturation setters,
            // does not raise ValueChanged.
            this.hue = hue;
            this.saturation = saturation;
            this.DrawColorLightness();
            this.Refresh();
        }

        private void ColorLightness_Resize(object sender, EventArgs e)
        {
            // Both bitmaps are recreated to match the new size, at least one pixel each, and the
            // strip is redrawn into the fresh bitmap.
            this.DisposeBitmaps();
            this.backBuffer = new Bitmap(Math.Max(1, this.Width), Math.Max(1, this.Height));
            this.colorLightness = new Bitmap(Math.Max(1, this.Width - 10), Math.Max(1, this.Height - 10));
            this.DrawColorLightness();
        }

        private void ColorLightness_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Y >= 5 && e.Y < this.Height - 5)
            {
                // Maps the tap position to a percentage with integer arithmetic: with a control
                // 110 pixels high the strip is 100 high, so Y 55 gives 100 - 100 * 50 / 100 = 50
                // and Y 5 gives 100.
                this.lightness = 100 - 100 * (e.Y - 5) / this.colorLightness.Height;
                this.OnValueChanged();
            }
        }

        private void ColorLightness_MouseMove(object sender, MouseEventArgs e)
        {
            // A touch screen reports moves only while touched, a mouse also while it hovers.
            if (e.Button != MouseButtons.None && e.Y >= 5 && e.Y < this.Height - 5)
            {
                this.lightness = 100 - 100 * (e.Y - 5) / this.colorLightness.Height;
                this.OnValueChanged();
            }
        }

        /// <summary>
        /// @see Control.OnPaintBackground
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
            // Do not allow the background to be painted 
        }

        /// <summary>
        /// @see Control.OnPaint
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            using (Graphics g = Graphics.FromImage(this.backBuffer))
            {
                // Draw the control to the back buffer
                g.Clear(this.BackColor);
                g.DrawImage(this.colorLightness, 5, 5);

                Point[] points = new Point[3];
                // This is the inverse of the touch mapping, measured up from the strip's bottom
                // edge: lightness 50 at height 110 gives y = 110 - 5 - 50 = 55, the same row that
                // a tap at Y 55 selects.
                int y = this.Height - 5 - (int)Math.Round((double)this.colorLightness.Height * this.lightness / 100);

                // The left triangle's tip touches the strip's left edge at the margin; the right
                // one mirrors it.
                points[0] = new Point(0, y - 5);
                points[1] = new Point(5, y);
                points[2] = new Point(0, y + 5);
                g.FillPolygon(Brushes.Black, points);

                points[0] = new Point(this.Width, y - 5);
                points[1] = new Point(this.Width - 5, y);
                points[2] = new Point(this.Width, y + 5);
                g.FillPolygon(Brushes.Black, points);
            }

            // Draw the back buffer to the foreground
            e.Graphics.DrawImage(this.backBuffer, 0, 0);
        }

        private void DisposeBitmaps()
        {
            if (this.backBuffer != null)
            {
                this.backBuffer.Dispose();
                this.colorLightness.Dispose();
            }
        }

        private void OnValueChanged()
        {
            // Repaints before raising the event, so the pointer is already moved when handlers
            // run.
            this.Refresh();

            if (this.ValueChanged != null)
            {
                this.ValueChanged(this, new EventArgs());
            }
        }

        private void DrawColorLightness()
        {
            using (Graphics g = Graphics.FromImage(this.colorLightness))
            {
                // The top half fades from white to the base colour at lightness 0.5, and the
                // bottom half fades from that colour to black, so the middle row shows the base
                // colour.
                ImageUtils.GradientFill(g, new Rectangle(0, 0, colorLightness.Width, colorLightness.Height / 2),
                    Color.White, ImageUtils.ColorFromHSL(this.hue, this.saturation / 100.0, 0.5), FillDirection.Vertical);
                ImageUtils.GradientFill(g, new Rectangle(0, colorLightness.Height / 2, colorLightness.Width, colorLightness.Height / 2),
                    ImageUtils.ColorFromHSL(this.hue, this.saturation / 100.0, 0.5), Color.Black, FillDirection.Vertical);
            }
        }
	}
}
