namespace FTouchSL
{
  partial class ColorHue
  {
    /// <summary>
    /// the required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    /// <summary>
    /// clean up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose(bool disposing)
    {
      if( disposing && (components != null) )
      {
	components.Dispose();
      }
      if( disposing )
      {
	DisposeBitmaps();
      }
      base.Dispose(disposing);
    }

    #region Component Designer generated code
    /// <summary>
    /// required method for designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.SuspendLayout();
      // 
      // ColorHue
      // 
      this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.ColorHue_MouseMove);
      this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.ColorHue_MouseDown);
      this.Resize += new System.EventHandler(this.ColorHue_Resize);
      this.Size = new System.Drawing.Size(179, 159);
      this.ResumeLayout(false);

    }
    #endregion
  }
}
