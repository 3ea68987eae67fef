using FTouchSL.Properties;

namespace FTouchSL
{
  partial class AddProgramName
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
      if( disposing && (components != null) ) {
	components.Dispose();
      }
      base.Dispose(disposing);
    }

    #region Windows Form Designer generated code

    /// <summary>
    /// required method for designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AddProgramName));
      this.lblActivePrograms = new System.Windows.Forms.Label();
      this.lblProgramName = new System.Windows.Forms.Label();
      this.txtProgramName = new System.Windows.Forms.TextBox();
      this.lvwActivePrograms = new System.Windows.Forms.ListView();
      this.colProgramName = new System.Windows.Forms.ColumnHeader();
      this.ilsActivePrograms = new System.Windows.Forms.ImageList();
      this.mnuMain = new System.Windows.Forms.MainMenu();
      this.mnuAdd = new System.Windows.Forms.MenuItem();
      this.mnuCancel = new System.Windows.Forms.MenuItem();
      this.btnSelectProgram = new System.Windows.Forms.Button();
      this.SuspendLayout();
      // 
      // lblActivePrograms
      // 
      resources.ApplyResources(this.lblActivePrograms, "lblActivePrograms");
      this.lblActivePrograms.Name = "lblActivePrograms";
      // 
      // lblProgramName
      // 
      resources.ApplyResources(this.lblProgramName, "lblProgramName");
      this.lblProgramName.Name = "lblProgramName";
      // 
      // txtProgramName
      // 
      resources.ApplyResources(this.txtProgramName, "txtProgramName");
      this.txtProgramName.Name = "txtProgramName";
      this.txtProgramName.TextChanged += new System.EventHandler(this.txtProgramName_TextChanged);
      // 
      // lvwActivePrograms
      // 
      this.lvwActivePrograms.Activation = System.Windows.Forms.ItemActivation.TwoClick;
      resources.ApplyResources(this.lvwActivePrograms, "lvwActivePrograms");
      this.lvwActivePrograms.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.colProgramName});
      this.lvwActivePrograms.FullRowSelect = true;
      this.lvwActivePrograms.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
      this.lvwActivePrograms.Name = "lvwActivePrograms";
      this.lvwActivePrograms.SmallImageList = this.ilsActivePrograms;
      this.lvwActivePrograms.View = System.Windows.Forms.View.Details;
      this.lvwActivePrograms.ItemActivate += new System.EventHandler(this.lvwActivePrograms_ItemActivate);
      this.lvwActivePrograms.SelectedIndexChanged += new System.EventHandler(this.lvwActivePrograms_SelectedIndexChanged);
      // 
      // colProgramName
      // 
      resources.ApplyResources(this.colProgramName, "colProgramName");
      // 
      // ilsActivePrograms
      // 
      resources.ApplyResources(this.ilsActivePrograms, "ilsActivePrograms");
      // 
      // mnuMain
      // 
      this.mnuMain.MenuItems.Add(this.mnuAdd);
      this.mnuMain.MenuItems.Add(this.mnuCancel);
      // 
      // mnuAdd
      // 
      resources.ApplyResources(this.mnuAdd, "mnuAdd");
      this.mnuAdd.Click += new System.EventHandler(this.mnuAdd_Click);
      // 
      // mnuCancel
      // 
      resources.ApplyResources(this.mnuCancel, "mnuCancel");
      this.mnuCancel.Click += new System.EventHandler(this.mnuCancel_Click);
      // 
      // btnSelectProgram
      // 
      resources.ApplyResources(this.btnSelectProgram, "btnSelectProgram");
      this.btnSelectProgram.Name = "btnSelectProgram";
      this.btnSelectProgram.Click += new System.EventHandler(this.btnSelectProgram_Click);
      // 
      // AddProgramName
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
      resources.ApplyResources(this, "$this");
      this.Controls.Add(this.btnSelectProgram);
      this.Controls.Add(this.lblActivePrograms);
      this.Controls.Add(this.lblProgramName);
      this.Controls.Add(this.txtProgramName);
      this.Controls.Add(this.lvwActivePrograms);
      this.KeyPreview = true;
      this.Menu = this.mnuMain;
      this.Name = "AddProgramName";
      this.Load += new System.EventHandler(this.AddProgramName_Load);
      this.Closing += new System.ComponentModel.CancelEventHandler(this.AddProgramName_Closing);
      this.ResumeLayout(false);
    }
    #endregion

    private System.Windows.Forms.Label lblActivePrograms;
    private System.Windows.Forms.Label lblProgramName;
    private System.Windows.Forms.TextBox txtProgramName;
    private System.Windows.Forms.ListView lvwActivePrograms;
    private System.Windows.Forms.ColumnHeader colProgramName;
    private System.Windows.Forms.ImageList ilsActivePrograms;
    private System.Windows.Forms.MainMenu mnuMain;
    private System.Windows.Forms.MenuItem mnuAdd;
    private System.Windows.Forms.MenuItem mnuCancel;
    private System.Windows.Forms.Button btnSelectProgram;
  }
}
