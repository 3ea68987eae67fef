/*
 * A full-screen form shows a faded capture of the screen and lets the user drag by touch or mouse
 * to size one of two things. In launch-zone mode it sizes four bands along the screen edges; in
 * active-corner mode it sizes one rectangle mirrored into all four corners. The constructor used
 * picks the mode: it creates the swatch bitmap for its mode and leaves the other one null with its
 * sizes at -1. DrawBackground builds the backdrop once, and OnPaint composes backdrop, overlays
 * and pixel labels into screenBuffer before copying it to the window. MouseDown picks the nearest
 * edge, and each touch event routes through CalculateDimensions, which updates the fields and
 * repaints. Key presses set DialogResult, and the public properties expose the final sizes.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.ComponentModel;
using System.Windows.Forms;

namespace FTouchSL
{
    public class DefineDimensions : System.Windows.Forms.Form
    {
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// launchZone and activeCorner are one-pixel colour swatches passed to
        /// ImageUtils.AlphaBlend; whichever is non-null decides the mode everywhere. background
        /// holds the captured backdrop, and screenBuffer is the off-screen frame OnPaint draws
        /// into.
        /// </summary>
        private Bitmap launchZone, activeCorner, background, screenBuffer;
        /// <summary>
        /// Band thicknesses in pixels, measured inward from each screen edge; all are -1 in
        /// active-corner mode.
        /// </summary>
        private int launchZoneLeftWidth, launchZoneRightWidth, launchZoneTopHeight, launchZoneBottomHeight;
        /// <summary>
        /// Size of each corner rectangle; both are -1 in launch-zone mode.
        /// </summary>
        private int activeCornerWidth, activeCornerHeight;
        /// <summary>
        /// Edge being dragged, chosen in MouseDown and read only in launch-zone mode; until the
        /// first press it holds the enum default, Left.
        /// </summary>
        private SelectedBorder selectedBorder; 

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Sets up a borderless form covering the primary screen and wires the input and close
        /// handlers.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();

            this.AutoScaleDimensions = new System.Drawing.SizeF(96f, 96f);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(240, 320);
            this.Location = new System.Drawing.Point(0, 0);
            this.Name = "DefineDimensions";
            this.Text = "Define dimensions";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            // Without a window manager Maximized does nothing here: cover the screen directly, with
            // no border, so that the client area is the whole screen.
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Bounds = Screen.PrimaryScreen.Bounds;

            this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.DefineDimensions_MouseUp);
            this.Closed += new System.EventHandler(this.DefineDimensions_Closed);
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.DefineDimensions_MouseDown);
            this.KeyUp += new System.Windows.Forms.KeyEventHandler(this.DefineDimensions_KeyUp);
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.DefineDimensions_MouseMove);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Launch-zone mode: starts from the given band thicknesses and turns corner mode off.
        /// </summary>
        public DefineDimensions(int launchZoneLeftWidth, int launchZoneRightWidth, int launchZoneTopHeight, int launchZoneBottomHeight)
        {
            InitializeComponent();

            // Dark green swatch used for all four band overlays.
            this.launchZone = new Bitmap(1, 1);
            launchZone.SetPixel(0, 0, Color.DarkGreen);
            this.launchZoneLeftWidth = launchZoneLeftWidth;
            this.launchZoneRightWidth = launchZoneRightWidth;
            this.launchZoneTopHeight = launchZoneTopHeight;
            this.launchZoneBottomHeight = launchZoneBottomHeight;

            this.activeCorner = null;
            this.activeCornerWidth = -1;
            this.activeCornerHeight = -1;

            this.DrawBackground();
        }

        /// <summary>
        /// Active-corner mode: starts from the given corner size and turns launch-zone mode off.
        /// </summary>
        public DefineDimensions(int activeCornerWidth, int activeCornerHeight)
        {
            InitializeComponent();

            this.launchZone = null;
            this.launchZoneLeftWidth = -1;
            this.launchZoneRightWidth = -1;
            this.launchZoneTopHeight = -1;
            this.launchZoneBottomHeight = -1;

            // Red swatch used for the four corner overlays.
            this.activeCorner = new Bitmap(1, 1);
            activeCorner.SetPixel(0, 0, Color.Red);
            this.activeCornerWidth = activeCornerWidth;
            this.activeCornerHeight = activeCornerHeight;

            this.DrawBackground();
        }

        /// <summary>
        /// The properties read and write the fields directly, with no range check and no repaint;
        /// in the inactive mode they return -1.
        /// </summary>
        public int LaunchZoneLeftWidth
        {
            set { launchZoneLeftWidth = value; }
            get { return launchZoneLeftWidth; }
        }

        public int LaunchZoneRightWidth
        {
            set { launchZoneRightWidth = value; }
            get { return launchZoneRightWidth; }
        }

        public int LaunchZoneTopHeight
        {
            set { launchZoneTopHeight = value; }
            get { return launchZoneTopHeight; }
        }

        public int LaunchZoneBottomHeight
        {
            set { launchZoneBottomHeight = value; }
            get { return launchZoneBottomHeight; }
        }

        public int ActiveCornerWidth
        {
            set { activeCornerWidth = value; }
            get { return activeCornerWidth; }
        }

        public int ActiveCornerHeight
        {
            set { activeCornerHeight = value; }
            get { return activeCornerHeight; }
        }

        /// <summary>
        /// Frees the bitmaps when the form closes. background and screenBuffer need no null check
        /// because both constructors run DrawBackground, which creates them.
        /// </summary>
        private void DefineDimensions_Closed(object sender, EventArgs e)
        {
            if (launchZone != null)
            {
                launchZone.Dispose();
            }
            if (activeCorner != null)
            {
                activeCorner.Dispose();
            }
            background.Dispose();
            screenBuffer.Dispose();
        }

        /// <summary>
        /// Left empty so the window is not erased before each paint; OnPaint covers it fully from
        /// screenBuffer.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // Draws the whole frame off screen first, then copies it to the window in one step.
            Graphics g = Graphics.FromImage(screenBuffer);
            Font font = new Font("Tahoma", 7, FontStyle.Regular);
            StringFormat sf = new StringFormat(StringFormatFlags.NoClip);
            sf.Alignment = StringAlignment.Center;
            sf.LineAlignment = StringAlignment.Center;

            g.DrawImage(background, 0, 0);

            if (launchZone != null)
            {
                // The top and bottom bands span the full width.
                ImageUtils.AlphaBlend(g, launchZone, 0, 0, this.Width, launchZoneTopHeight, 128);
                ImageUtils.AlphaBlend(g, launchZone, 0, this.Height - launchZoneBottomHeight, this.Width, launchZoneBottomHeight, 128);
                // The side bands cover only the height between the top and bottom bands, so the
                // corners are not blended twice. For example, with Height 320, top 20 and bottom
                // 30, each side band starts at y=20 and is 270 tall.
                ImageUtils.AlphaBlend(g, launchZone, 0, launchZoneTopHeight, launchZoneLeftWidth, this.Height - launchZoneTopHeight - launchZoneBottomHeight, 128);
                ImageUtils.AlphaBlend(g, launchZone, (this.Width - launchZoneRightWidth), launchZoneTopHeight, launchZoneRightWidth, this.Height - launchZoneTopHeight - launchZoneBottomHeight, 128);
                // Each label is centred in its band. The side labels use full-height rectangles,
                // so they sit at mid-height.
                g.DrawString(launchZoneTopHeight.ToString() + "px", font, Brushes.Black, new Rectangle(0, 0, this.Width, launchZoneTopHeight), sf);
                g.DrawString(launchZoneBottomHeight.ToString() + "px", font, Brushes.Black, new Rectangle(0, this.Height - launchZoneBottomHeight, this.Width, launchZoneBottomHeight), sf);
                g.DrawString(launchZoneLeftWidth.ToString() + "px", font, Brushes.Black, new Rectangle(0, 0, launchZoneLeftWidth, this.Height), sf);
                g.DrawString(launchZoneRightWidth.ToString() + "px", font, Brushes.Black, new Rectangle(this.Width - launchZoneRightWidth, 0, launchZoneRightWidth, this.Height), sf);
            }

            if (activeCorner != null)
            {
                // The same width and height are drawn at all four corners.
                ImageUtils.AlphaBlend(g, activeCorner, 0, 0, activeCornerWidth, activeCornerHeight, 128);
                ImageUtils.AlphaBlend(g, activeCorner, this.Width - activeCornerWidth, 0, activeCornerWidth, activeCornerHeight, 128);
                ImageUtils.AlphaBlend(g, activeCorner, 0, this.Height - activeCornerHeight, activeCornerWidth, activeCornerHeight, 128);
                ImageUtils.AlphaBlend(g, activeCorner, this.Width - activeCornerWidth, this.Height - activeCornerHeight, activeCornerWidth, activeCornerHeight, 128);
                // The width label sits in a 10px strip just below the top-left corner. The height
                // label sits in a 25px column just to its right.
                g.DrawString(activeCornerWidth.ToString() + "px", font, Brushes.Black, new Rectangle(0, activeCornerHeight, activeCornerWidth, 10), sf);
                g.DrawString(activeCornerHeight.ToString() + "px", font, Brushes.Black, new Rectangle(activeCornerWidth, 0, 25, activeCornerHeight), sf);
            }

            // Resource strings drawn at fixed rows y=100 and y=110, across the full width.
            g.DrawString(FTouchSL.Properties.Resources.LeftSoftKey, font, Brushes.Black, new Rectangle(0, 100, this.Width, 10), sf);
            g.DrawString(FTouchSL.Properties.Resources.RightSoftKey, font, Brushes.Black, new Rectangle(0, 110, this.Width, 10), sf);

            e.Graphics.DrawImage(screenBuffer, 0, 0);
            sf.Dispose();
            font.Dispose();
            g.Dispose();
        }

        /// <summary>
        /// On a modal form, setting DialogResult closes it. F1 or Left accepts, F2 or Right
        /// cancels, and other keys are ignored.
        /// </summary>
        private void DefineDimensions_KeyUp(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            if (e.KeyCode == Keys.F1 || e.KeyCode == Keys.Left)
            {
                this.DialogResult = DialogResult.OK;
            }
            else if (e.KeyCode == Keys.F2 || e.KeyCode == Keys.Right)
            {
                this.DialogResult = DialogResult.Cancel;
            }
        }

        /// <summary>
        /// Applies the release position, so the last touch point is kept.
        /// </summary>
        private void DefineDimensions_MouseUp(object sender, MouseEventArgs e)
        {
            this.CalculateDimensions(e.X, e.Y);
        }

        private void DefineDimensions_MouseMove(object sender, MouseEventArgs e)
        {
            // A touch screen reports moves only while touched, a mouse also while it hovers.
            if (e.Button != MouseButtons.None)
                this.CalculateDimensions(e.X, e.Y);
        }

        /// <summary>
        /// Picks the edge nearest the press point. Ties go to the earlier check, because the
        /// comparisons are strict.
        /// </summary>
        private void DefineDimensions_MouseDown(object sender, MouseEventArgs e)
        {

            // Width+Height is larger than any edge distance for a point inside the form, so at
            // least the Left test succeeds. Example: Width 240, Height 320, press at (30,300). The
            // distances are left 30, right 210, top 300 and bottom 20, so Bottom is chosen.
            int minimum = this.Width + this.Height;

            if (e.X < minimum)
            {
                selectedBorder = SelectedBorder.Left;
                minimum = e.X;
            }
            if (this.Width - e.X < minimum)
            {
                selectedBorder = SelectedBorder.Right;
                minimum = this.Width - e.X;
            }
            if (e.Y < minimum)
            {
                selectedBorder = SelectedBorder.Top;
                minimum = e.Y;
            }
            if (this.Height - e.Y < minimum)
            {
                selectedBorder = SelectedBorder.Bottom;
                minimum = this.Height - e.Y;
            }

            // Applies the press position at once, so a tap without a drag still updates the size.
            this.CalculateDimensions(e.X, e.Y);
        }

        private void DrawBackground()
        {
            // Both bitmaps are sized to the primary screen, matching the form bounds set in
            // InitializeComponent.
            background = new Bitmap(Screen.PrimaryScreen.Bounds.Width, Screen.PrimaryScreen.Bounds.Height);
            screenBuffer = new Bitmap(Screen.PrimaryScreen.Bounds.Width, Screen.PrimaryScreen.Bounds.Height);
            Bitmap screen = ImageUtils.CaptureScreen();
            Graphics g = Graphics.FromImage(background);
            g.Clear(Color.White);
            // The screen capture is blended over white with value 64, lower than the 128 used for
            // the overlays.
            ImageUtils.AlphaBlend(g, screen, 0, 0, screen.Width, screen.Height, 64);
            screen.Dispose();
            g.Dispose();
        }

        /// <summary>
        /// Turns a touch point into new sizes for the current mode, then repaints.
        /// </summary>
        private void CalculateDimensions(int x, int y)
        {
            if (launchZone != null)
            {
                switch (this.selectedBorder)
                {
                    case SelectedBorder.Left:
                        {
                            // A new left width is kept only if it still leaves space before the
                            // right band, so the bands never meet. Example: Width 240 and right
                            // 40: x=199 is accepted, x=200 is rejected.
                            if (launchZoneRightWidth + x < this.Width)
                            {
                                launchZoneLeftWidth = x;
                            }
                            break;
                        }
                    case SelectedBorder.Right:
                        {
                            // The right edge is accepted only past the left band, and it is stored
                            // as the distance from the right side.
                            if (launchZoneLeftWidth < x)
                            {
                                launchZoneRightWidth = this.Width - x;
                            }
                            break;
                        }
                    case SelectedBorder.Top:
                        {
                            // Same rule as Left, applied vertically against the bottom band.
                            if (launchZoneBottomHeight + y < this.Height)
                            {
                                launchZoneTopHeight = y;
                            }
                            break;
                        }
                    case SelectedBorder.Bottom:
                        {
                            // Same rule as Right, applied vertically: the bottom height is
                            // measured up from the bottom edge.
                            if (launchZoneTopHeight < y)
                            {
                                launchZoneBottomHeight = this.Height - y;
                            }
                            break;
                        }
                }
            }

            if (activeCorner != null)
            {
                // The quadrant of the point decides which edges the width and height are measured
                // from. A point exactly on the midline, after integer division, counts as left or
                // top. Example: Width 240, Height 320, touch (200,50): x is above 120 and y is at
                // most 160, so the width is 40 and the height is 50.
                if (x <= this.Width / 2 && y <= this.Height / 2)
                {
                    activeCornerWidth = x;
                    activeCornerHeight = y;
                }                                                
                else if (x > this.Width / 2 && y <= this.Height / 2)
                {
                    activeCornerWidth = this.Width - x;
                    activeCornerHeight = y;
                }
                else if (x <= this.Width / 2 && y > this.Height / 2)
                {
                    activeCornerWidth = x;
                    activeCornerHeight = this.Height - y;
                }
                else if (x > this.Width / 2 && y > this.Height / 2)
                {
                    activeCornerWidth = this.Width - x;
                    activeCornerHeight = this.Height - y;
                }
            }

            // Refresh repaints synchronously, so the overlay follows the finger during a drag.
            this.Refresh();
        }

        /// <summary>
        /// The four edges MouseDown can select for dragging in launch-zone mode.
        /// </summary>
        private enum SelectedBorder
        {
            Left,
            Right,
            Top,
            Bottom
        }
    }
}
