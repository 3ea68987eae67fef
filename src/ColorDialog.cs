/*
 * Lets the user pick a colour either by hue, saturation and lightness (spinners, a hue area and a
 * lightness strip) or by red, green and blue spinners, keeping both sets and a preview box in
 * step. Every change funnels into UpdateColorFromHSL or UpdateColorFromRGB, which set the preview
 * box and write the other side's controls. The chosen colour is read back from the preview box
 * after OK has set DialogResult.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace FTouchSL
{
    /// <summary>
    /// Color Dialog.
    /// </summary>
    public class ColorDialog : Form
    {
        private IContainer components;
        #region Designer Controls
        private MainMenu mnuMain;
        private NumericUpDown nudH;
        private NumericUpDown nudS;
        private NumericUpDown nudL;
        private NumericUpDown nudB;
        private NumericUpDown nudG;
        private NumericUpDown nudR;
        private ColorHue colorHue1;
        private ColorLightness colorLightness1;
        private ColorBox colorBox1;
        private MenuItem mnuOK;
        private MenuItem mnuCancel;
        #endregion Designer Controls
        private void InitializeComponent()
        {
            this.mnuMain = new System.Windows.Forms.MainMenu();
            this.nudH = new System.Windows.Forms.NumericUpDown();
            this.nudS = new System.Windows.Forms.NumericUpDown();
            this.nudL = new System.Windows.Forms.NumericUpDown();
            this.nudB = new System.Windows.Forms.NumericUpDown();
            this.nudG = new System.Windows.Forms.NumericUpDown();
            this.nudR = new System.Windows.Forms.NumericUpDown();
            this.mnuOK = new System.Windows.Forms.MenuItem();
            this.mnuCancel = new System.Windows.Forms.MenuItem();
            this.colorBox1 = new FTouchSL.ColorBox();
            this.colorLightness1 = new FTouchSL.ColorLightness();
            this.colorHue1 = new FTouchSL.ColorHue();
            this.SuspendLayout();
            // 
            // mnuMain
            // 
            this.mnuMain.MenuItems.Add(this.mnuOK);
            this.mnuMain.MenuItems.Add(this.mnuCancel);
            // 
            // nudH
            // 
            this.nudH.Location = new System.Drawing.Point(3, 183);
            this.nudH.Maximum = new decimal(new int[] {
            360,
            0,
            0,
            0});
            this.nudH.Name = "nudH";
            this.nudH.Size = new System.Drawing.Size(60, 22);
            this.nudH.TabIndex = 3;
            this.nudH.ValueChanged += new System.EventHandler(this.nudH_ValueChanged);
            // 
            // nudS
            // 
            this.nudS.Location = new System.Drawing.Point(3, 211);
            this.nudS.Name = "nudS";
            this.nudS.Size = new System.Drawing.Size(60, 22);
            this.nudS.TabIndex = 4;
            this.nudS.ValueChanged += new System.EventHandler(this.nudS_ValueChanged);
            // 
            // nudL
            // 
            this.nudL.Location = new System.Drawing.Point(3, 239);
            this.nudL.Name = "nudL";
            this.nudL.Size = new System.Drawing.Size(60, 22);
            this.nudL.TabIndex = 5;
            this.nudL.ValueChanged += new System.EventHandler(this.nudL_ValueChanged);
            // 
            // nudB
            // 
            this.nudB.Location = new System.Drawing.Point(83, 239);
            this.nudB.Maximum = new decimal(new int[] {
            255,
            0,
            0,
            0});
            this.nudB.Name = "nudB";
            this.nudB.Size = new System.Drawing.Size(60, 22);
            this.nudB.TabIndex = 8;
            this.nudB.ValueChanged += new System.EventHandler(this.nudB_ValueChanged);
            // 
            // nudG
            // 
            this.nudG.Location = new System.Drawing.Point(83, 211);
            this.nudG.Maximum = new decimal(new int[] {
            255,
            0,
            0,
            0});
            this.nudG.Name = "nudG";
            this.nudG.Size = new System.Drawing.Size(60, 22);
            this.nudG.TabIndex = 7;
            this.nudG.ValueChanged += new System.EventHandler(this.nudG_ValueChanged);
            // 
            // nudR
            // 
            this.nudR.Location = new System.Drawing.Point(83, 183);
            this.nudR.Maximum = new decimal(new int[] {
            255,
            0,
            0,
            0});
            this.nudR.Name = "nudR";
            this.nudR.Size = new System.Drawing.Size(60, 22);
            this.nudR.TabIndex = 6;
            this.nudR.ValueChanged += new System.EventHandler(this.nudR_ValueChanged);
            // 
            // mnuOK
            // 
            this.mnuOK.Text = "OK";
            this.mnuOK.Click += new System.EventHandler(this.mnuOK_Click);
            // 
            // mnuCancel
            // 
            this.mnuCancel.Text = "Cancel";
            this.mnuCancel.Click += new System.EventHandler(this.mnuCancel_Click);
            // 
            // colorBox1
            // 
            this.colorBox1.Location = new System.Drawing.Point(189, 199);
            this.colorBox1.Name = "colorBox1";
            this.colorBox1.Size = new System.Drawing.Size(48, 48);
            this.colorBox1.TabIndex = 11;
            this.colorBox1.Text = "colorBox1";
            // 
            // colorLightness1
            // 
            this.colorLightness1.Location = new System.Drawing.Point(189, 5);
            this.colorLightness1.Name = "colorLightness1";
            this.colorLightness1.Size = new System.Drawing.Size(48, 158);
            this.colorLightness1.TabIndex = 10;
            this.colorLightness1.Text = "colorLightness1";
            this.colorLightness1.ValueChanged += new System.EventHandler(this.colorLightness1_ValueChanged);
            // 
            // colorHue1
            // 
            this.colorHue1.Location = new System.Drawing.Point(4, 4);
            this.colorHue1.Name = "colorHue1";
            this.colorHue1.Size = new System.Drawing.Size(179, 159);
            this.colorHue1.TabIndex = 9;
            this.colorHue1.Text = "colorHue1";
            this.colorHue1.ValueChanged += new System.EventHandler(this.colorHue1_ValueChanged);
            // 
            // ColorDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(240, 268);
            this.Controls.Add(this.colorBox1);
            this.Controls.Add(this.colorLightness1);
            this.Controls.Add(this.colorHue1);
            this.Controls.Add(this.nudB);
            this.Controls.Add(this.nudG);
            this.Controls.Add(this.nudR);
            this.Controls.Add(this.nudL);
            this.Controls.Add(this.nudS);
            this.Controls.Add(this.nudH);
            this.Menu = this.mnuMain;
            this.Name = "ColorDialog";
            this.Text = "Select color";
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ColorDialog"/> class.
        /// </summary>
        public ColorDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ColorDialog"/> class.
        /// </summary>
        public ColorDialog(Color color)
        {
            InitializeComponent();
            // The setter writes controls that InitializeComponent creates, so it must run after
            // that call.
            Color = color;
        }

        /// <summary>
        /// Gets or sets the current color.
        /// </summary>
        public Color Color
        {
            get
            {
                // Returns the preview box's colour, so it reflects whichever path last updated it.
                return colorBox1.Color;
            }
            set
            {
                nudR.Value = value.R;
                nudG.Value = value.G;
                nudB.Value = value.B;
                // The RGB spinners are not focused when set from code, so their handlers skip the
                // update and it is called explicitly here.
                UpdateColorFromRGB();
            }
        }

        private void nudH_ValueChanged(object sender, System.EventArgs e)
        {
            // Reacts only to the user's own edits: the update methods also write spinners, and
            // without this check each of those writes would start another recomputation.
            if (nudH.Focused)
            {
                UpdateColorFromHSL();
            }
        }

        private void nudS_ValueChanged(object sender, System.EventArgs e)
        {
            if (nudS.Focused)
            {
                UpdateColorFromHSL();
            }
        }

        private void nudL_ValueChanged(object sender, System.EventArgs e)
        {
            if (nudL.Focused)
            {
                UpdateColorFromHSL();
            }
        }

        private void nudR_ValueChanged(object sender, System.EventArgs e)
        {
            if (nudR.Focused)
            {
                UpdateColorFromRGB();
            }
        }

        private void nudG_ValueChanged(object sender, System.EventArgs e)
        {
            if (nudG.Focused)
            {
                UpdateColorFromRGB();
            }
        }

        private void nudB_ValueChanged(object sender, System.EventArgs e)
        {
            if (nudB.Focused)
            {
                UpdateColorFromRGB();
            }
        }

        private void UpdateColorFromHSL()
        {
            colorLightness1.SetBaseColor((int)nudH.Value, (int)nudS.Value);
            // The spinners hold saturation and lightness as 0 to 100 percent while ColorFromHSL
            // takes fractions, e.g. nudS 50 becomes 0.5; hue stays in degrees, up to 360.
            colorBox1.Color = ImageUtils.ColorFromHSL((double)nudH.Value, (double)nudS.Value / 100, (double)nudL.Value / 100);

            // Mirrors the result into the RGB spinners; they are unfocused, so their handlers do
            // not call UpdateColorFromRGB back.
            nudR.Value = colorBox1.Color.R;
            nudG.Value = colorBox1.Color.G;
            nudB.Value = colorBox1.Color.B;
        }

        private void UpdateColorFromRGB()
        {
            colorBox1.Color = Color.FromArgb((int)nudR.Value, (int)nudG.Value, (int)nudB.Value);
            // Writes the HSL spinners, the hue area and the lightness strip's base colour; they are
            // unfocused, so their handlers do not call UpdateColorFromHSL back.
            HSL hsl = ImageUtils.RGBToHSL((double)nudR.Value, (double)nudG.Value, (double)nudB.Value);
            // Saturation and lightness are scaled back to percent and rounded, e.g. 0.456 becomes 46.
            nudH.Value = (int)System.Math.Round(hsl.H);
            nudS.Value = (int)System.Math.Round(hsl.S * 100);
            nudL.Value = (int)System.Math.Round(hsl.L * 100);
            colorLightness1.SetBaseColor((int)nudH.Value, (int)nudS.Value);
            colorHue1.SetBaseColor((int)nudH.Value, (int)nudS.Value);
        }

        private void colorHue1_ValueChanged(object sender, System.EventArgs e)
        {
            // Like the spinners, reacts only to the user's own picks: UpdateColorFromRGB moves
            // this control too, and recomputing from the HSL spinners then would lose the colour.
            if (!colorHue1.Focused)
                return;

            // Copies the picked hue and saturation into the spinners first, because
            // UpdateColorFromHSL reads its inputs from the spinners, not from this control.
            nudH.Value = colorHue1.Hue;
            nudS.Value = colorHue1.Saturation;

            UpdateColorFromHSL();
        }

        private void colorLightness1_ValueChanged(object sender, System.EventArgs e)
        {
            nudL.Value = colorLightness1.Lightness;

            UpdateColorFromHSL();
        }

        #region Form events
        private void mnuOK_Click(object sender, System.EventArgs e)
        {
            // Setting DialogResult before closing lets the caller see OK and then read Color.
            DialogResult = DialogResult.OK;
            Close();
        }

        private void mnuCancel_Click(object sender, System.EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }
        #endregion Form events

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
