/*
 * Shows the product version, the device identifier and the registration state. The version comes
 * from the version resource of FTouchSL.exe in this program's folder, and the identifier comes
 * from DeviceID. The registration state is read by creating a named event. If this call had to
 * create the event, the form reports that the program is not running. If the event already
 * existed, its signalled state decides between registered and unregistered.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Forms;
using System.IO;
using System.Runtime.InteropServices;
using Microsoft.Win32;

namespace FTouchSL
{
	public class About : System.Windows.Forms.Form
	{
		const Int32 ERROR_ALREADY_EXISTS = 183;
		const Int32 WAIT_TIMEOUT = 258;

		#region P/Invoke Calls

		[DllImport("coredll.dll", EntryPoint="CreateEvent", CharSet=CharSet.Auto, SetLastError=true)]
		static extern IntPtr CreateEvent(IntPtr lpEventAttributes,
			bool bManualReset, bool bInitialState, string lpName);

		[DllImport("coredll.dll", EntryPoint="WaitForSingleObject", SetLastError=true)]  
		static extern Int32 WaitForSingleObject( IntPtr handle , Int32 dwMilliseconds );

		[DllImport("coredll.dll", EntryPoint="CloseHandle")]
		static extern bool CloseHandle(IntPtr handle);
		#endregion

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.MainMenu mnuMain;
		private System.Windows.Forms.MenuItem mnuClose;
		private System.Windows.Forms.PictureBox picFTouchSL;
		private System.Windows.Forms.Label lblVersion;
		private System.Windows.Forms.Label lblRegistrationStatus;
		private System.Windows.Forms.Label lblCopyright;
		private System.Windows.Forms.TextBox txtDeviceID;
		private System.Windows.Forms.Label lblDeviceID;
		private System.Windows.Forms.TextBox txtProductVersion;
		private System.Windows.Forms.Label lblProductVersion;
		private System.Windows.Forms.Label lblRegistration;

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

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(About));
            this.mnuMain = new System.Windows.Forms.MainMenu();
            this.mnuClose = new System.Windows.Forms.MenuItem();
            this.picFTouchSL = new System.Windows.Forms.PictureBox();
            this.lblVersion = new System.Windows.Forms.Label();
            this.lblRegistrationStatus = new System.Windows.Forms.Label();
            this.lblCopyright = new System.Windows.Forms.Label();
            this.txtDeviceID = new System.Windows.Forms.TextBox();
            this.lblDeviceID = new System.Windows.Forms.Label();
            this.txtProductVersion = new System.Windows.Forms.TextBox();
            this.lblProductVersion = new System.Windows.Forms.Label();
            this.lblRegistration = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // mnuMain
            // 
            this.mnuMain.MenuItems.Add(this.mnuClose);
            // 
            // mnuClose
            // 
            resources.ApplyResources(this.mnuClose, "mnuClose");
            this.mnuClose.Click += new System.EventHandler(this.mnuClose_Click);
            // 
            // picFTouchSL
            // 
            resources.ApplyResources(this.picFTouchSL, "picFTouchSL");
            this.picFTouchSL.Name = "picFTouchSL";
            // 
            // lblVersion
            // 
            resources.ApplyResources(this.lblVersion, "lblVersion");
            this.lblVersion.Name = "lblVersion";
            // 
            // lblRegistrationStatus
            // 
            resources.ApplyResources(this.lblRegistrationStatus, "lblRegistrationStatus");
            this.lblRegistrationStatus.Name = "lblRegistrationStatus";
            // 
            // lblCopyright
            // 
            resources.ApplyResources(this.lblCopyright, "lblCopyright");
            this.lblCopyright.Name = "lblCopyright";
            // 
            // txtDeviceID
            // 
            resources.ApplyResources(this.txtDeviceID, "txtDeviceID");
            this.txtDeviceID.Name = "txtDeviceID";
            this.txtDeviceID.ReadOnly = true;
            // 
            // lblDeviceID
            // 
            resources.ApplyResources(this.lblDeviceID, "lblDeviceID");
            this.lblDeviceID.Name = "lblDeviceID";
            // 
            // txtProductVersion
            // 
            resources.ApplyResources(this.txtProductVersion, "txtProductVersion");
            this.txtProductVersion.Name = "txtProductVersion";
            this.txtProductVersion.ReadOnly = true;
            // 
            // lblProductVersion
            // 
            resources.ApplyResources(this.lblProductVersion, "lblProductVersion");
            this.lblProductVersion.Name = "lblProductVersion";
            // 
            // lblRegistration
            // 
            resources.ApplyResources(this.lblRegistration, "lblRegistration");
            this.lblRegistration.Name = "lblRegistration";
            // 
            // About
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.txtDeviceID);
            this.Controls.Add(this.lblDeviceID);
            this.Controls.Add(this.txtProductVersion);
            this.Controls.Add(this.lblProductVersion);
            this.Controls.Add(this.lblRegistration);
            this.Controls.Add(this.lblCopyright);
            this.Controls.Add(this.lblRegistrationStatus);
            this.Controls.Add(this.lblVersion);
            this.Controls.Add(this.picFTouchSL);
            this.Menu = this.mnuMain;
            this.Name = "About";
            this.ResumeLayout(false);

		}
		#endregion

		public About()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// Location is the path of this assembly; its folder is combined with the executable
			// name to read that file's version.
			FileVersionInfo version = FileVersionInfo.GetVersionInfo(Path.Combine(Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location),
                "FTouchSL.exe"));

			lblVersion.Text = lblVersion.Text + version.ProductMajorPart + "." + version.ProductMinorPart
				+ "." + version.ProductBuildPart + "." + version.ProductPrivatePart;

            // Only the major and minor parts go into the text box, while the label shows all four.
            this.txtProductVersion.Text = version.ProductMajorPart + "." + version.ProductMinorPart;

			DeviceID d = new DeviceID("FTouchFloSL");
            this.txtDeviceID.Text = d.GetDeviceID();

			// Auto-reset and created unsignalled; if the name already exists, the existing event's
			// handle is returned and the last error is ERROR_ALREADY_EXISTS.
			IntPtr hEvent=CreateEvent(IntPtr.Zero, false, false, "FTouchSL_Registered");

			if (hEvent!=IntPtr.Zero)
			{
				if (Marshal.GetLastWin32Error()!=ERROR_ALREADY_EXISTS)
				{
					lblRegistrationStatus.Text = Properties.Resources.FTouchSLNotRunning;
                    this.lblRegistration.Visible = true;
				}
					
				else
				{
					// A zero timeout tests the state without blocking, and WAIT_TIMEOUT means
					// unsignalled; on an auto-reset event a successful wait also clears the
					// signal.
					if (WaitForSingleObject(hEvent,0)==WAIT_TIMEOUT)
					{
						lblRegistrationStatus.Text = Properties.Resources.UnregisteredVersion;
                        this.lblRegistration.Visible = true;
					}

					else
					{
						lblRegistrationStatus.Text = Properties.Resources.RegisteredVersion;
						this.lblRegistration.Visible = false;
					}				
				}

				// Closes only this handle; the event object lasts while any other handle to it
				// stays open.
				CloseHandle(hEvent);
			}
		}

		private void mnuClose_Click(object sender, System.EventArgs e)
		{
			Close();
		}
	}
}
