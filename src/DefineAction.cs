/*
 * Lets the user choose one of four action kinds (none, launch an application, send a key, run a
 * plugin) and exposes the choice through properties. Changing the action combo hides all three
 * option panels, shows the matching one and refills its list: Start Menu shortcuts, the Keys
 * enumeration values, or plugins found in a Plugins folder beside the executing assembly. The
 * native plugin entry points take no plugin handle, so each plugin query is bracketed by
 * LoadPlugin and UnloadPlugin. OK checks only the visible panel before closing the dialog.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.IO;
using System.Reflection;
using System.Text;

namespace FTouchSL
{
	/// <summary>
	/// The properties both fill and read the controls, so a caller can set them before showing the
	/// dialog and read them back after it returns OK.
	/// </summary>
	public class DefineAction : System.Windows.Forms.Form
	{
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// A false result makes the plugin scan skip that file and makes
		/// cboPlugin_SelectedIndexChanged leave the details untouched.
		/// </summary>
		[DllImport("PluginManager.Dll")]
		public static extern bool LoadPlugin(string pluginFileName);

		[DllImport("PluginManager.Dll")]
		public static extern bool UnloadPlugin();

		[DllImport("PluginManager.Dll")]
		public static extern int InterfaceVersion();

		/// <summary>
		/// The string entry points write into a caller-supplied StringBuilder; callers here pass
		/// 256 characters for names and parameters and 1024 for the description.
		/// </summary>
		[DllImport("PluginManager.Dll")]
		public static extern void PluginName([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] StringBuilder name);

		[DllImport("PluginManager.Dll")]
		public static extern int PluginVersion();

		[DllImport("PluginManager.Dll")]
		public static extern void PluginDescription([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] StringBuilder description);

		[DllImport("PluginManager.Dll")]
		public static extern bool Execute([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] string parameter);

		[DllImport("PluginManager.Dll")]
		public static extern void LastError([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] StringBuilder name);

		[DllImport("PluginManager.Dll")]
		public static extern int ParameterCount();

		[DllImport("PluginManager.Dll")]
		public static extern void ParameterValue(Int32 index, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] StringBuilder parameter);

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}


		/// <summary>
		/// The four cboAction items come from resources, and their order (indexes 0 to 3) is what
		/// ActionType and the panel switch depend on.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DefineAction));
			this.mnuMain = new System.Windows.Forms.MainMenu();
			this.mnuOK = new System.Windows.Forms.MenuItem();
			this.mnuCancel = new System.Windows.Forms.MenuItem();
			this.lblAction = new System.Windows.Forms.Label();
			this.cboAction = new System.Windows.Forms.ComboBox();
			this.pnlLaunchApplication = new System.Windows.Forms.Panel();
			this.cboApplicationPath = new System.Windows.Forms.ComboBox();
			this.lblApplicationParameters = new System.Windows.Forms.Label();
			this.txtApplicationParameters = new System.Windows.Forms.TextBox();
			this.btnSelectApplication = new System.Windows.Forms.Button();
			this.lblApplicationPath = new System.Windows.Forms.Label();
			this.pnlSendKey = new System.Windows.Forms.Panel();
			this.cboKeyCode = new System.Windows.Forms.ComboBox();
			this.btnSelectKeyCode = new System.Windows.Forms.Button();
			this.lblKeyCode = new System.Windows.Forms.Label();
			this.pnlExecutePlugin = new System.Windows.Forms.Panel();
			this.cboPluginParameters = new System.Windows.Forms.ComboBox();
			this.cboPlugin = new System.Windows.Forms.ComboBox();
			this.lblPluginParameters = new System.Windows.Forms.Label();
			this.btnPluginInfo = new System.Windows.Forms.Button();
			this.lblPlugin = new System.Windows.Forms.Label();
			this.chkShift = new System.Windows.Forms.CheckBox();
			this.chkCtrl = new System.Windows.Forms.CheckBox();
			this.chkAlt = new System.Windows.Forms.CheckBox();
			this.pnlLaunchApplication.SuspendLayout();
			this.pnlSendKey.SuspendLayout();
			this.pnlExecutePlugin.SuspendLayout();
			this.SuspendLayout();
			// 
			// mnuMain
			// 
			this.mnuMain.MenuItems.Add(this.mnuOK);
			this.mnuMain.MenuItems.Add(this.mnuCancel);
			// 
			// mnuOK
			// 
			resources.ApplyResources(this.mnuOK, "mnuOK");
			this.mnuOK.Click += new System.EventHandler(this.mnuOK_Click);
			// 
			// mnuCancel
			// 
			resources.ApplyResources(this.mnuCancel, "mnuCancel");
			this.mnuCancel.Click += new System.EventHandler(this.mnuCancel_Click);
			// 
			// lblAction
			// 
			resources.ApplyResources(this.lblAction, "lblAction");
			this.lblAction.Name = "lblAction";
			// 
			// cboAction
			// 
			resources.ApplyResources(this.cboAction, "cboAction");
			this.cboAction.Items.Add(resources.GetString("cboAction.Items"));
			this.cboAction.Items.Add(resources.GetString("cboAction.Items1"));
			this.cboAction.Items.Add(resources.GetString("cboAction.Items2"));
			this.cboAction.Items.Add(resources.GetString("cboAction.Items3"));
			this.cboAction.Name = "cboAction";
			this.cboAction.SelectedIndexChanged += new System.EventHandler(this.cboAction_SelectedIndexChanged);
			// 
			// pnlLaunchApplication
			// 
			resources.ApplyResources(this.pnlLaunchApplication, "pnlLaunchApplication");
			this.pnlLaunchApplication.Controls.Add(this.cboApplicationPath);
			this.pnlLaunchApplication.Controls.Add(this.lblApplicationParameters);
			this.pnlLaunchApplication.Controls.Add(this.txtApplicationParameters);
			this.pnlLaunchApplication.Controls.Add(this.btnSelectApplication);
			this.pnlLaunchApplication.Controls.Add(this.lblApplicationPath);
			this.pnlLaunchApplication.Name = "pnlLaunchApplication";
			// 
			// cboApplicationPath
			// 
			resources.ApplyResources(this.cboApplicationPath, "cboApplicationPath");
			this.cboApplicationPath.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDown;
			this.cboApplicationPath.Name = "cboApplicationPath";
			this.cboApplicationPath.LostFocus += new System.EventHandler(this.cboApplicationPath_LostFocus);
			// 
			// lblApplicationParameters
			// 
			resources.ApplyResources(this.lblApplicationParameters, "lblApplicationParameters");
			this.lblApplicationParameters.Name = "lblApplicationParameters";
			// 
			// txtApplicationParameters
			// 
			resources.ApplyResources(this.txtApplicationParameters, "txtApplicationParameters");
			this.txtApplicationParameters.Name = "txtApplicationParameters";
			// 
			// btnSelectApplication
			// 
			resources.ApplyResources(this.btnSelectApplication, "btnSelectApplication");
			this.btnSelectApplication.Name = "btnSelectApplication";
			this.btnSelectApplication.Click += new System.EventHandler(this.btnSelectApplication_Click);
			// 
			// lblApplicationPath
			// 
			resources.ApplyResources(this.lblApplicationPath, "lblApplicationPath");
			this.lblApplicationPath.Name = "lblApplicationPath";
			// 
			// pnlSendKey
			// 
			resources.ApplyResources(this.pnlSendKey, "pnlSendKey");
			this.pnlSendKey.Controls.Add(this.chkAlt);
			this.pnlSendKey.Controls.Add(this.chkCtrl);
			this.pnlSendKey.Controls.Add(this.chkShift);
			this.pnlSendKey.Controls.Add(this.cboKeyCode);
			this.pnlSendKey.Controls.Add(this.btnSelectKeyCode);
			this.pnlSendKey.Controls.Add(this.lblKeyCode);
			this.pnlSendKey.Name = "pnlSendKey";
			// 
			// cboKeyCode
			// 
			resources.ApplyResources(this.cboKeyCode, "cboKeyCode");
			this.cboKeyCode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDown;
			this.cboKeyCode.Name = "cboKeyCode";
			this.cboKeyCode.LostFocus += new System.EventHandler(this.cboKeyCode_LostFocus);
			// 
			// btnSelectKeyCode
			// 
			resources.ApplyResources(this.btnSelectKeyCode, "btnSelectKeyCode");
			this.btnSelectKeyCode.Name = "btnSelectKeyCode";
			this.btnSelectKeyCode.Click += new System.EventHandler(this.btnSelectKeyCode_Click);
			// 
			// lblKeyCode
			// 
			resources.ApplyResources(this.lblKeyCode, "lblKeyCode");
			this.lblKeyCode.Name = "lblKeyCode";
			// 
			// pnlExecutePlugin
			// 
			resources.ApplyResources(this.pnlExecutePlugin, "pnlExecutePlugin");
			this.pnlExecutePlugin.Controls.Add(this.cboPluginParameters);
			this.pnlExecutePlugin.Controls.Add(this.cboPlugin);
			this.pnlExecutePlugin.Controls.Add(this.lblPluginParameters);
			this.pnlExecutePlugin.Controls.Add(this.btnPluginInfo);
			this.pnlExecutePlugin.Controls.Add(this.lblPlugin);
			this.pnlExecutePlugin.Name = "pnlExecutePlugin";
			// 
			// cboPluginParameters
			// 
			resources.ApplyResources(this.cboPluginParameters, "cboPluginParameters");
			this.cboPluginParameters.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDown;
			this.cboPluginParameters.Name = "cboPluginParameters";
			// 
			// cboPlugin
			// 
			resources.ApplyResources(this.cboPlugin, "cboPlugin");
			this.cboPlugin.Name = "cboPlugin";
			this.cboPlugin.SelectedIndexChanged += new System.EventHandler(this.cboPlugin_SelectedIndexChanged);
			// 
			// lblPluginParameters
			// 
			resources.ApplyResources(this.lblPluginParameters, "lblPluginParameters");
			this.lblPluginParameters.Name = "lblPluginParameters";
			// 
			// btnPluginInfo
			// 
			resources.ApplyResources(this.btnPluginInfo, "btnPluginInfo");
			this.btnPluginInfo.Name = "btnPluginInfo";
			this.btnPluginInfo.Click += new System.EventHandler(this.btnPluginInfo_Click);
			// 
			// lblPlugin
			// 
			resources.ApplyResources(this.lblPlugin, "lblPlugin");
			this.lblPlugin.Name = "lblPlugin";
			// 
			// chkShift
			// 
			resources.ApplyResources(this.chkShift, "chkShift");
			this.chkShift.Name = "chkShift";
			// 
			// chkCtrl
			// 
			resources.ApplyResources(this.chkCtrl, "chkCtrl");
			this.chkCtrl.Name = "chkCtrl";
			// 
			// chkAlt
			// 
			resources.ApplyResources(this.chkAlt, "chkAlt");
			this.chkAlt.Name = "chkAlt";
			// 
			// DefineAction
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			resources.ApplyResources(this, "$this");
			this.Controls.Add(this.cboAction);
			this.Controls.Add(this.lblAction);
			this.Controls.Add(this.pnlSendKey);
			this.Controls.Add(this.pnlLaunchApplication);
			this.Controls.Add(this.pnlExecutePlugin);
			this.Menu = this.mnuMain;
			this.Name = "DefineAction";
			this.pnlLaunchApplication.ResumeLayout(false);
			this.pnlSendKey.ResumeLayout(false);
			this.pnlExecutePlugin.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		private System.Windows.Forms.MainMenu mnuMain;
		private System.Windows.Forms.MenuItem mnuOK;
		private System.Windows.Forms.MenuItem mnuCancel;
		private System.Windows.Forms.Label lblAction;
		private System.Windows.Forms.ComboBox cboAction;
		private System.Windows.Forms.Panel pnlLaunchApplication;
		private System.Windows.Forms.Label lblApplicationParameters;
		private System.Windows.Forms.TextBox txtApplicationParameters;
		private System.Windows.Forms.Button btnSelectApplication;
		private System.Windows.Forms.Label lblApplicationPath;
		private System.Windows.Forms.Panel pnlSendKey;
		private System.Windows.Forms.Button btnSelectKeyCode;
		private System.Windows.Forms.Label lblKeyCode;
		private System.Windows.Forms.Panel pnlExecutePlugin;
		private System.Windows.Forms.Label lblPluginParameters;
		private System.Windows.Forms.Button btnPluginInfo;
		private System.Windows.Forms.Label lblPlugin;
		private System.Windows.Forms.ComboBox cboPlugin;
		private System.Windows.Forms.ComboBox cboPluginParameters;
		private System.Windows.Forms.ComboBox cboApplicationPath;
		private System.Windows.Forms.ComboBox cboKeyCode;
		private System.Windows.Forms.CheckBox chkAlt;
		private System.Windows.Forms.CheckBox chkCtrl;
		private System.Windows.Forms.CheckBox chkShift;

		/// <summary>
		/// Maps each displayed plugin name to its dll path; rebuilt each time the plugin action is
		/// chosen.
		/// </summary>
		private Dictionary<string, string> plugins;
		/// <summary>
		/// Maps a shortcut's file name without .lnk to the full .lnk path; rebuilt each time the
		/// launch action is chosen.
		/// </summary>
		private Dictionary<string, string> shortcuts;
		/// <summary>
		/// Filled by cboPlugin_SelectedIndexChanged for the info button.
		/// </summary>
		private Int32 pluginVersion;
		private string pluginDescription;

		public DefineAction(string actionDescription)
		{
			InitializeComponent();
			lblAction.Text = actionDescription;
			// Setting index 0 raises SelectedIndexChanged, which hides every option panel, so the
			// dialog opens with no action shown.
			cboAction.SelectedIndex = 0;
		}

		public ActionType ActionType
		{
			get 
			{
				// Both -1 (nothing selected) and 0 map to None.
				switch (cboAction.SelectedIndex)
				{
					case 1:
						return ActionType.LaunchApplication;
					case 2:
						return ActionType.SendKey;
					case 3:
						return ActionType.ExecutePlugin;
					default:
						return ActionType.None;
				}
			}
			set
			{
				// Setting the index raises SelectedIndexChanged and reloads that panel's list;
				// PluginPath's setter needs that list, so set ActionType first.
				switch (value)
				{
					case ActionType.None:
						cboAction.SelectedIndex = 0;
						break;
					case ActionType.LaunchApplication:
						cboAction.SelectedIndex = 1;
						break;
					case ActionType.SendKey:
						cboAction.SelectedIndex = 2;
						break;
					case ActionType.ExecutePlugin:
						cboAction.SelectedIndex = 3;
						break;
				}
			}
		}

		/// <summary>
		/// When the text still equals the selected shortcut name, the name is turned into its .lnk
		/// path; otherwise the typed or browsed text is returned as is.
		/// </summary>
		public string ApplicationPath
		{
			// a shortcut picked from the list shows its name until the list loses the focus.
			get { return cboApplicationPath.SelectedIndex != -1 && cboApplicationPath.Text == cboApplicationPath.SelectedItem.ToString() ? shortcuts[cboApplicationPath.Text] : cboApplicationPath.Text; }
			set { cboApplicationPath.Text = value; }
		}

		public string ApplicationParameters
		{
			get { return txtApplicationParameters.Text; }
			set { txtApplicationParameters.Text = value; }
		}

		/// <summary>
		/// A selected item is a boxed Keys value and converts straight to its integer; any other
		/// text must already hold digits, as the setter writes them.
		/// </summary>
		public int KeyCode
		{
			// a key picked from the list shows its name until the list loses the focus.
			get { return cboKeyCode.SelectedIndex != -1 && cboKeyCode.Text == cboKeyCode.SelectedItem.ToString() ? Convert.ToInt32(cboKeyCode.SelectedItem) : Int32.Parse(cboKeyCode.Text); }
			set { cboKeyCode.Text = value.ToString(); }
		}

		public int KeyModifiers
		{
			get 
			{ 
				// Bit flags: Shift 1, Ctrl 2, Alt 4, so Shift with Alt gives 5; the setter reads
				// the same bits and ignores higher ones.
				int mod = 0;

				if (chkShift.Checked)
					mod += 1;
				if (chkCtrl.Checked)
					mod += 2;
				if (chkAlt.Checked)
					mod += 4;

				return mod;
			}
			set
			{
				chkShift.Checked = (value & 1) == 1;
				chkCtrl.Checked = (value & 2) == 2;
				chkAlt.Checked = (value & 4) == 4;
			}
		}

		public string PluginPath
		{
			get { return plugins[cboPlugin.Text]; }
			set 
			{ 
				// Selects the item whose path matches; a value with no matching plugin leaves the
				// selection as it was.
				for (int i = 0; i < cboPlugin.Items.Count; i++)
				{
					if (plugins[cboPlugin.Items[i].ToString()] == value)
						cboPlugin.SelectedIndex = i;
				}
			}
		}

		public string PluginParameters
		{
			get { return cboPluginParameters.Text; }
			set { cboPluginParameters.Text = value; }
		}

		private void cboAction_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Hiding all panels first means only the chosen one shows, or none for index 0.
			pnlLaunchApplication.Hide();
			pnlSendKey.Hide();
			pnlExecutePlugin.Hide();

			switch (cboAction.SelectedIndex)
			{
				case 1:
					pnlLaunchApplication.Show();
					cboApplicationPath.Items.Clear();
					// Recreated so entries from an earlier visit don't linger before the Start
					// Menu folder is walked.
					shortcuts = new Dictionary<string,string>();
					if (Directory.Exists(Environment.GetFolderPath(Environment.SpecialFolder.StartMenu)))
						ListShortcuts(Environment.GetFolderPath(Environment.SpecialFolder.StartMenu));
					List<string> paths = new List<string>(shortcuts.Keys);
					// Sorting the names gives an alphabetical list independent of folder order.
					paths.Sort();
					foreach (string path in paths)
						cboApplicationPath.Items.Add(path);
					cboApplicationPath.Focus();
					break;
				case 2:
					pnlSendKey.Show();
					cboKeyCode.Items.Clear();
					// Each public static field of Keys is one enum member; its boxed value is
					// added, so the list shows member names while KeyCode converts the selection
					// to a number.
					foreach (FieldInfo field in typeof(Keys).GetFields(BindingFlags.Static | BindingFlags.Public))
						cboKeyCode.Items.Add(field.GetValue(null));
					cboKeyCode.Focus();
					break;
				case 3:
					pnlExecutePlugin.Show();
					cboPlugin.Items.Clear();
					plugins = new Dictionary<string, string>();
					StringBuilder pluginName = new StringBuilder(256);
					// Only top-level .dll files in the Plugins folder are scanned; when two files
					// report the same name, the first path found is kept.
					foreach (string pluginPath in Directory.GetFiles(Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "Plugins"), "*.dll")) 
					{
						if (LoadPlugin(pluginPath))
						{
							PluginName(pluginName);
							if (!plugins.ContainsKey(pluginName.ToString()))
							{
								plugins.Add(pluginName.ToString(), pluginPath);
								cboPlugin.Items.Add(pluginName.ToString());
							}
							UnloadPlugin();
						}
					}
					// Selecting the last plugin loads its details through
					// cboPlugin_SelectedIndexChanged; with no plugins the index is -1 and nothing
					// is selected.
					cboPlugin.SelectedIndex = cboPlugin.Items.Count - 1;
					cboPlugin.Focus();
					break;
			}
		}

		private void mnuOK_Click(object sender, System.EventArgs e)
		{
			// On failure the dialog stays open with focus on the field at fault; setting
			// DialogResult closes it.
			bool success = false;

			switch (cboAction.SelectedIndex)
			{
				case 1:
					// Only emptiness is checked here.
					if (cboApplicationPath.Text.Length == 0)
					{
						MessageBox.Show(Properties.Resources.InvalidApplicationPath, Properties.Resources.Error, MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1);
						cboApplicationPath.Focus();
					}
					else
						success = true;
					break;
				case 2:
					// A chosen list item is accepted as is; typed text must parse as an integer,
					// the same parse KeyCode's getter uses.
					if (cboKeyCode.SelectedIndex == -1)
					{
						try
						{
							Int32.Parse(cboKeyCode.Text);
							success = true;
						}
						catch (Exception)
						{
							MessageBox.Show(cboKeyCode.Text + Properties.Resources.InvalidKeyCode, Properties.Resources.Error, MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1);
							cboKeyCode.Focus();
						}
					}
					else
						success = true;
					break;
				case 3:
					if (cboPlugin.SelectedIndex == -1)
					{
						MessageBox.Show(Properties.Resources.InvalidPlugin, Properties.Resources.Error, MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1);
						cboPlugin.Focus();
					}
					else
						success = true;
					break;
				default:
					success = true;
					break;
			}

			if (success)
				DialogResult = DialogResult.OK;
		}

		private void mnuCancel_Click(object sender, System.EventArgs e)
		{
			DialogResult = DialogResult.Cancel;
		}

		private void btnSelectApplication_Click(object sender, System.EventArgs e)
		{
			// A cancelled picker leaves the current path untouched.
			FileBrowser fileBrowser = new FileBrowser("*.*");
			if (fileBrowser.ShowDialog() == DialogResult.OK)
				cboApplicationPath.Text = fileBrowser.FilePath;
		}

		private void cboApplicationPath_LostFocus(object sender, System.EventArgs e)
		{
			// Replaces a picked shortcut name with its .lnk path once the user leaves the list.
			if (cboApplicationPath.SelectedIndex != -1)
				cboApplicationPath.Text = shortcuts[cboApplicationPath.Items[cboApplicationPath.SelectedIndex].ToString()];
		}

		private void btnSelectKeyCode_Click(object sender, System.EventArgs e)
		{
			CaptureKey captureKey = new CaptureKey();
			// The dialog's result isn't checked; its KeyCode is written as digits and the dialog
			// is then disposed.
			captureKey.ShowDialog();
			cboKeyCode.Text = captureKey.KeyCode.ToString();
			captureKey.Dispose();
		}

		private void cboKeyCode_LostFocus(object sender, System.EventArgs e)
		{
			// Turns a picked key name into its numeric value, for example Enter becomes 13.
			if (cboKeyCode.SelectedIndex != -1)
				cboKeyCode.Text = Convert.ToInt32(cboKeyCode.SelectedItem).ToString();
		}

		private void cboPlugin_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Loads the selected plugin just long enough to read its version, description and
			// suggested parameters, then unloads it.
			if (cboPlugin.SelectedIndex != -1 && LoadPlugin(plugins[cboPlugin.Text]))
			{
				pluginVersion = PluginVersion();
				StringBuilder description = new StringBuilder(1024);
				PluginDescription(description);
				pluginDescription = description.ToString();

				cboPluginParameters.Items.Clear();
				// ParameterCount is called again on each pass, so the plugin has to stay loaded
				// until the loop ends.
				for (int index = 0; index < ParameterCount(); index++)
				{
					StringBuilder param = new StringBuilder(256);
					ParameterValue(index, param);
					cboPluginParameters.Items.Add(param.ToString());
				}

				UnloadPlugin();
			}
		}

		private void btnPluginInfo_Click(object sender, System.EventArgs e)
		{
			// The version is split as tens and units, so a pluginVersion of 12 shows as 1.2.
			MessageBox.Show(cboPlugin.Text + " version " + (pluginVersion / 10) + "." + (pluginVersion % 10) + "\r\n" + pluginDescription, cboPlugin.Text, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
		}

		private void ListShortcuts(string path)
		{
			// Files in this folder are added before subfolders are walked, so a shortcut higher up
			// keeps its name over a same-named one deeper down; icon.lnk is always skipped.
			foreach (string fileName in Directory.GetFiles(path, "*.lnk")) 
			{
				if (Path.GetFileName(fileName) != "icon.lnk" && !shortcuts.ContainsKey(Path.GetFileNameWithoutExtension(fileName)))
					shortcuts.Add(Path.GetFileNameWithoutExtension(fileName), fileName);
			}

			foreach (string dir in Directory.GetDirectories(path, "*.*", SearchOption.TopDirectoryOnly)) 
				ListShortcuts(dir);
		}
	}
}
