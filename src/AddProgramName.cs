/*
 * Lets the user pick a program name, either from the processes running when the dialog loads or
 * from an .exe chosen in a file browser, and returns it through ProgramName. Selecting a list
 * entry copies its name into the text box, and that text alone decides the result: Add is enabled
 * only when there is text, and closing with it empty yields Cancel.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace FTouchSL
{
  public partial class AddProgramName : Form
  {
    #region Private members

    /// <summary>
    /// matched against lower-cased process names, so entries must be lower case; these processes
    /// are left out of the list.
    /// </summary>
    List<string> excludeProcess =
      new List<string> { "nk.exe", "device.exe", "services.exe",
			 "shell32.exe", "filesys.exe", "gwes.exe",
			 "cprog.exe", "ftouchsl.exe", "ftouchslsettings.exe"
    };

    #endregion

    #region Constructor

    public AddProgramName()
    {
      InitializeComponent();
    }

    #endregion

    #region Public methods

    public string ProgramName {
      get {
	return txtProgramName.Text;
      }
    }

    #endregion

    #region Private methods

    void AddProgramName_Load(object sender, EventArgs e)
    {
      lvwActivePrograms.BeginUpdate();
      foreach ( Process process in Process.GetProcesses() ) {
	if ( !excludeProcess.Contains(process.Name.ToLower()) ) {
	  ListViewItem item = new ListViewItem(process.Name);

	  Icon icon = process.Icon;
	  if ( icon != null ) {
	    this.ilsActivePrograms.Images.Add(icon);
	    // the icon was just appended, so its index is the last one; processes without an icon get
	    // no image.
	    item.ImageIndex = this.ilsActivePrograms.Images.Count - 1;
	  }

	  lvwActivePrograms.Items.Add(item);
	}
      }
      lvwActivePrograms.EndUpdate();
    }

    void AddProgramName_Closing(object sender, CancelEventArgs e)
    {
      // forces Cancel however the dialog was closed, so the caller never gets OK with an empty
      // name.
      if ( txtProgramName.TextLength == 0 ) {
	this.DialogResult = DialogResult.Cancel;
      }
    }

    void mnuAdd_Click(object sender, EventArgs e)
    {
      this.DialogResult = DialogResult.OK;
    }

    void mnuCancel_Click(object sender, EventArgs e)
    {
      this.DialogResult = DialogResult.Cancel;
    }

    void btnSelectProgram_Click(object sender, EventArgs e)
    {
      FileBrowser fileBrowser = new FileBrowser("*.exe");
      if ( fileBrowser.ShowDialog() == DialogResult.OK ) {
	txtProgramName.Text = fileBrowser.FileName;
      }
    }

    void txtProgramName_TextChanged(object sender, EventArgs e)
    {
      mnuAdd.Enabled = txtProgramName.TextLength > 0;
    }

    void lvwActivePrograms_SelectedIndexChanged(object sender, EventArgs e)
    {
      if ( lvwActivePrograms.SelectedIndices.Count > 0 ) {
	txtProgramName.Text =
	  lvwActivePrograms.Items[lvwActivePrograms.SelectedIndices[0]].Text;
      }
    }

    void lvwActivePrograms_ItemActivate(object sender, EventArgs e)
    {
      if ( lvwActivePrograms.SelectedIndices.Count > 0 ) {
	// activating a selected item accepts at once; SelectedIndexChanged has already copied its
	// name.
	this.DialogResult = DialogResult.OK;
      }
    }
    #endregion
  }
}
