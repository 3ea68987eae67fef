/*
 * A dialog that lists the titles and icons of current top-level windows, leaving out those owned
 * by a fixed set of executables, and lets the user pick one or type a title. Selecting a row
 * copies its text into the text box. Activating a row or choosing Add closes with OK, and Cancel
 * closes with Cancel. The caller reads WindowTitle afterwards.
 */
namespace FTouchSL
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    public class AddWindowTitle : Form
    {
        /// <summary>
        /// Lowercase executable file names without folders, compared against the file-name part of
        /// each window's path.
        /// </summary>
        private List<string> excludeProcess;
        private IContainer components;
        private MainMenu mnuMain;
        private ListView lvwActiveWindows;
        private TextBox txtWindowTitle;
        private Label lblWindowTitle;
        private MenuItem mnuAdd;
        private MenuItem mnuCancel;
        private ImageList ilsActiveWindows;
        private ColumnHeader colWindowTitle;
        private Label lblActiveWindows;

        public AddWindowTitle()
        {
            this.InitializeComponent();
            this.excludeProcess = new List<string>(new string[]
            {
            "nk.exe",
            "device.exe",
            "services.exe",
            "shell32.exe",
            "filesys.exe",
            "gwes.exe",
            "cprog.exe",
            "ftouchsl.exe",
            "ftouchslsettings.exe"
            });
        }
        /// <summary>
        /// Returns the text box contents, whether typed or copied from a selected row.
        /// </summary>
        public string WindowTitle
        {
            get { return this.txtWindowTitle.Text; }
        }


        private void AddWindowTitle_Closing(object sender, CancelEventArgs e)
        {
            // An empty title always ends the dialog as Cancel, however it was closed.
            if (this.txtWindowTitle.TextLength == 0)
            {
                this.DialogResult = DialogResult.Cancel;
            }
        }

        private void AddWindowTitle_Load(object sender, EventArgs e)
        {
            this.Visible = true;

            this.lvwActiveWindows.BeginUpdate();

            foreach (Window w in Window.GetTopWindows())
            {
                // Lowercased so the exclusion match ignores case.
                string winFile = w.Path.ToLower();

                // For "\windows\gwes.exe", LastIndexOf gives the last backslash, so the name is
                // "gwes.exe" and the window is skipped. A path with no backslash gives -1 + 1 = 0,
                // so the whole path is compared.
                if (!this.excludeProcess.Contains(winFile.Substring(winFile.LastIndexOf('\\') + 1)))
                {
                    ListViewItem item = new ListViewItem(w.Text);
                    Icon icon = w.Icon;

                    if (icon != null)
                    {
                        this.ilsActiveWindows.Images.Add(icon);
                        // The icon was just appended, so its index is Count - 1. Windows without
                        // an icon get no image.
                        item.ImageIndex = this.ilsActiveWindows.Images.Count - 1;
                    }

                    this.lvwActiveWindows.Items.Add(item);
                }
            }

            this.lvwActiveWindows.EndUpdate();
        }

        #region Controls Events

        private void lvwActiveWindows_ItemActivate(object sender, EventArgs e)
        {
            // Rows activate on two clicks, and OK is set only if a row is selected.
            if (this.lvwActiveWindows.SelectedIndices.Count > 0)
            {
                this.DialogResult = DialogResult.OK;
            }
        }

        private void lvwActiveWindows_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (this.lvwActiveWindows.SelectedIndices.Count > 0)
            {
                this.txtWindowTitle.Text = this.lvwActiveWindows.Items[this.lvwActiveWindows.SelectedIndices[0]].Text;
            }
        }

        private void mnuAdd_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.OK;
        }

        private void mnuCancel_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
        }
        private void txtWindowTitle_TextChanged(object sender, EventArgs e)
        {
            // Add is usable only while the title is non-empty.
            this.mnuAdd.Enabled = (this.txtWindowTitle.TextLength > 0);
        }

        #endregion

        /// <summary> 
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows 窗体设计器生成的代码

        /// <summary> 
        /// 设计器支持所需的方法 - 不要使用代码编辑器修改
        /// 此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AddWindowTitle));
            this.mnuMain = new System.Windows.Forms.MainMenu();
            this.mnuAdd = new System.Windows.Forms.MenuItem();
            this.mnuCancel = new System.Windows.Forms.MenuItem();
            this.lvwActiveWindows = new System.Windows.Forms.ListView();
            this.colWindowTitle = new System.Windows.Forms.ColumnHeader();
            this.ilsActiveWindows = new System.Windows.Forms.ImageList();
            this.txtWindowTitle = new System.Windows.Forms.TextBox();
            this.lblWindowTitle = new System.Windows.Forms.Label();
            this.lblActiveWindows = new System.Windows.Forms.Label();
            this.SuspendLayout();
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
            // lvwActiveWindows
            // 
            this.lvwActiveWindows.Activation = System.Windows.Forms.ItemActivation.TwoClick;
            resources.ApplyResources(this.lvwActiveWindows, "lvwActiveWindows");
            this.lvwActiveWindows.Columns.Add(this.colWindowTitle);
            this.lvwActiveWindows.FullRowSelect = true;
            this.lvwActiveWindows.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this.lvwActiveWindows.Name = "lvwActiveWindows";
            this.lvwActiveWindows.SmallImageList = this.ilsActiveWindows;
            this.lvwActiveWindows.View = System.Windows.Forms.View.Details;
            this.lvwActiveWindows.ItemActivate += new System.EventHandler(this.lvwActiveWindows_ItemActivate);
            this.lvwActiveWindows.SelectedIndexChanged += new System.EventHandler(this.lvwActiveWindows_SelectedIndexChanged);
            // 
            // colWindowTitle
            // 
            resources.ApplyResources(this.colWindowTitle, "colWindowTitle");
            // 
            // ilsActiveWindows
            // 
            resources.ApplyResources(this.ilsActiveWindows, "ilsActiveWindows");
            // 
            // txtWindowTitle
            // 
            resources.ApplyResources(this.txtWindowTitle, "txtWindowTitle");
            this.txtWindowTitle.Name = "txtWindowTitle";
            this.txtWindowTitle.TextChanged += new System.EventHandler(this.txtWindowTitle_TextChanged);
            // 
            // lblWindowTitle
            // 
            resources.ApplyResources(this.lblWindowTitle, "lblWindowTitle");
            this.lblWindowTitle.Name = "lblWindowTitle";
            // 
            // lblActiveWindows
            // 
            resources.ApplyResources(this.lblActiveWindows, "lblActiveWindows");
            this.lblActiveWindows.Name = "lblActiveWindows";
            // 
            // AddWindowTitle
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.lblActiveWindows);
            this.Controls.Add(this.lblWindowTitle);
            this.Controls.Add(this.txtWindowTitle);
            this.Controls.Add(this.lvwActiveWindows);
            this.Menu = this.mnuMain;
            this.Name = "AddWindowTitle";
            this.Load += new System.EventHandler(this.AddWindowTitle_Load);
            this.Closing += new System.ComponentModel.CancelEventHandler(this.AddWindowTitle_Closing);
            this.ResumeLayout(false);

        }

        #endregion
    }
}
