/*
 * Shows a borderless prompt, centred on the primary screen, that records the code of the first key
 * released and then closes itself. KeyPreview sends key events to the form before any child
 * control, so the label cannot swallow them. The caller reads KeyCode after the form has closed.
 */
using System.Windows.Forms;
using System;
using System.ComponentModel;
using System.Drawing;

namespace FTouchSL
{
    /// <summary>
    /// Full-screen prompt that captures the code of the next released key.
    /// </summary>
    public class CaptureKey : Form
    {
        private IContainer components;
        private System.Windows.Forms.Label lblCaptureKey;
        /// <summary>
        /// Stays 0 if the form closes before any key is released.
        /// </summary>
        private int keyCode = 0;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CaptureKey));
            this.lblCaptureKey = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // lblCaptureKey
            // 
            resources.ApplyResources(this.lblCaptureKey, "lblCaptureKey");
            this.lblCaptureKey.BackColor = System.Drawing.SystemColors.ActiveCaption;
            this.lblCaptureKey.ForeColor = System.Drawing.SystemColors.ActiveCaptionText;
            this.lblCaptureKey.Name = "lblCaptureKey";
            // 
            // CaptureKey
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            resources.ApplyResources(this, "$this");
            this.BackColor = System.Drawing.SystemColors.ActiveCaption;
            this.ControlBox = false;
            this.Controls.Add(this.lblCaptureKey);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.KeyPreview = true;
            this.MinimizeBox = false;
            this.Name = "CaptureKey";
            this.KeyUp += new System.Windows.Forms.KeyEventHandler(this.CaptureKey_KeyUp);
            this.Resize += new System.EventHandler(this.CaptureKey_Resize);
            this.ResumeLayout(false);

        }

        public CaptureKey()
        {
            InitializeComponent();
        }

        public int KeyCode
        {
            get
            {
                return keyCode;
            }
        }

        private void CaptureKey_KeyUp(object sender, KeyEventArgs e)
        {
            keyCode = (int)e.KeyCode;
            Close();
        }

        private void CaptureKey_Resize(object sender, System.EventArgs e)
        {
            //Center form
            this.Location = new Point((Screen.PrimaryScreen.Bounds.Width - this.Width) / 2, (Screen.PrimaryScreen.Bounds.Height - this.Height) / 2);
        }
    }
}
