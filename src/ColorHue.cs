/*
 * Draws a hue-by-saturation field inset 5 pixels from each edge and lets the user pick a point on
 * it. The field is drawn into the colorHue bitmap only on construction and resize. Each paint
 * composes the field and a 10-pixel circle marker into backBuffer and copies that to the screen.
 * Mouse picks, the properties and SetBaseColor all end in OnValueChanged, which repaints before
 * raising ValueChanged.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace FTouchSL
{
   public partial class ColorHue : Control
   {
     #region Private members

     Bitmap backBuffer;
     Bitmap colorHue;
     int hue;
     int saturation;

     #endregion

     #region Events

     public event EventHandler ValueChanged;

     #endregion

     #region Constructor

     public ColorHue()
     {
       // the size that InitializeComponent sets raises Resize, whose handler makes the bitmaps.
       InitializeComponent();
       hue = 0;
       saturation = 100;
     }

     #endregion

     #region Public methods

     public int Hue {
       get {
	 return hue;
       }
       set {
	 hue = value;
	 OnValueChanged();
       }
     }

     public int Saturation {
       get {
	 return saturation;
       }
       set {
	 saturation = value;
	 OnValueChanged();
       }
     }

     /// <summary>
     /// sets both values before a single repaint and event, where setting Hue and then Saturation
     /// would give two.
     /// </summary>
     public void SetBaseColor(int hue, int saturation)
     {
       this.hue = hue;
       this.saturation = saturation;
       OnValueChanged();
     }

     #endregion

     #region Private methods

     void ColorHue_Resize(object sender, EventArgs e)
     {
       DisposeBitmaps();
       backBuffer = new Bitmap(Math.Max(1, this.Width), Math.Max(1, this.Height));
       colorHue = new Bitmap(Math.Max(1, this.Width - 10), Math.Max(1, this.Height - 10));
       DrawColorHue();
     }

     void ColorHue_MouseDown(object sender, MouseEventArgs e)
     {
       // only points inside the inset field count; e.g. on a 110x110 control a press at (55, 30)
       // gives hue 360*50/100 = 180 and saturation 100 - 100*25/100 = 75.
       if ( e.X >= 5 && e.X < this.Width - 5 && 
	    e.Y >= 5 && e.Y < this.Height - 5 ) {
	 this.hue = 360 * (e.X - 5) / this.colorHue.Width;
	 this.saturation = 100 - 100 * (e.Y - 5) / this.colorHue.Height;
	 this.OnValueChanged();
       }
     }

     void ColorHue_MouseMove(object sender, MouseEventArgs e)
     {
       // a touch screen reports moves only while touched, a mouse also while it hovers.
       if ( e.Button != MouseButtons.None && e.X >= 5 && e.X < this.Width - 5 && 
	    e.Y >= 5 && e.Y < this.Height - 5 ) {
	 this.hue = 360 * (e.X - 5) / this.colorHue.Width;
	 this.saturation = 100 - 100 * (e.Y - 5) / this.colorHue.Height;
	 this.OnValueChanged();
       }
     }

     /// <summary>
     /// left empty because OnPaint copies a full-size back buffer over the whole control, so
     /// erasing first would only add flicker.
     /// </summary>
     protected override void OnPaintBackground(PaintEventArgs e)
     {
     }

     protected override void OnPaint(PaintEventArgs e)
     {
       using ( Graphics g = Graphics.FromImage(this.backBuffer) ) {
	 g.Clear(this.BackColor);
	 g.DrawImage(this.colorHue, 5, 5);

	 // the 10x10 rectangle starts at the picked point in field coordinates, and because the field
	 // is drawn at offset 5 the circle is centred on that point.
	 g.DrawEllipse(Pens.Black, new Rectangle
		       ((int) Math.Round(this.colorHue.Width * 
					 this.hue / 360.0),
			this.colorHue.Height -
			(int) Math.Round(this.colorHue.Height * 
					 this.saturation / 100.0),
			10, 10));
       }

       e.Graphics.DrawImage(this.backBuffer, 0, 0);
     }

     void DisposeBitmaps()
     {
       if ( backBuffer != null ) {
	 backBuffer.Dispose();
	 colorHue.Dispose();
       }
     }

     void OnValueChanged()
     {
       this.Refresh();

       if ( this.ValueChanged != null ) {
	 this.ValueChanged(this, new EventArgs());
       }
     }

     void DrawColorHue()
     {
       using ( Graphics g = Graphics.FromImage(this.colorHue) ) { 
	 for ( int x = 0; x < this.colorHue.Width; ++x ) {
	   // each one-pixel column gets one hue, spread across the width, shaded from saturation 1.0
	   // to 0.0 at lightness 0.5.
	   double hue = (360.0 * x) / this.colorHue.Width;
	   ImageUtils.GradientFill
	     (g, new Rectangle(x, 0, 1, this.colorHue.Height),
	      ImageUtils.ColorFromHSL(hue, 1.0, 0.5),
	      ImageUtils.ColorFromHSL(hue, 0.0, 0.5),
	      FillDirection.Vertical);
	 }
       }
     }
     #endregion
   }
}
