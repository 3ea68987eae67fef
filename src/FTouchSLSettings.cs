/*
 * Edits the FTouchSL settings as a tree on a Windows CE device and decides, when the window
 * closes, whether FTouchSL.exe is started, left running or stopped. ReadSettings builds
 * SettingTreeNode objects from registry values, the startup shortcut and a running-event check.
 * Selecting a node makes DisplaySetting show the editor panel for its ValueType, and each editor's
 * change handler writes into the selected node's Value. Most edits reach the registry only when
 * Closing calls SaveSettings on the whole tree and then pulses a named event. Import, entry
 * removal and action deletion write to the registry at once.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace FTouchSL
{
    /// <summary>
    /// The settings window of FTouchSL.
    /// </summary>
    public class FTouchSLSettings : Form
    {
        #region Declarations

        /// <summary>
        /// Defaults for individual settings: delays in milliseconds, sizes in pixels and flags as 0
        /// or 1. ReadSettings passes several of them to SettingTreeNode as a node's starting value.
        /// </summary>
        private const int defaultTimeout = 100;
        private const int defaultGestureTimeout = 500;
        private const int defaultActiveCornerDelay = 1000;
        private const int defaultEnableVisualNotification = 0;
        private const int defaultTouchPrecision = 1;
        private const int defaultScrollingSpeed = 1;
        private const int defaultScrollingSlowDownFactor = 1;
        private const int defaultEnableKineticScrolling = 1;
        private const int defaultKineticScrollingSensitivity = 5;
        /// <summary>
        /// Disable flags: 0 keeps the feature on. This matches the Disabled label for true and the
        /// Enabled label for false that ReadSettings puts on these nodes.
        /// </summary>
        private const int defaultDisableScrolling = 0;
        private const int defaultDisableTouchFLOScrolling = 1;
        private const int defaultDisableGestures = 0;
        private const int defaultDisableActiveCorners = 0;
        private const int defaultDisableOnSIPActive = 1;
        /// <summary>
        /// Launch zone and corner sizes in pixels. They are edited together through the
        /// DefineDimensions dialog rather than one at a time.
        /// </summary>
        private const int defaultLaunchZoneLeftWidth = 40;
        private const int defaultLaunchZoneRightWidth = 40;
        private const int defaultLaunchZoneTopHeight = 40;
        private const int defaultLaunchZoneBottomHeight = 40;
        private const int defaultActiveCornerWidth = 40;
        private const int defaultActiveCornerHeight = 40;
        private const bool defaultEnableMotionPath = true;
        private const int defaultMotionPathTimeout = 1000;
        /// <summary>
        /// Colors are kept as plain integers. btnSelectColor_Click stores colors in this form: the
        /// ARGB value masked with 0xFFFFFF, keeping only the red, green and blue bytes.
        /// </summary>
        private const int defaultMotionPathActiveColor = 6618980;
        private const int defaultMotionPathInactiveColor = 9868950;
        private const int defaultMotionPathPassedColor = 16777060;
        /// <summary>
        /// Sound and vibration start off. For vibration, a stored 0 is the value DisplaySetting
        /// treats as switched off.
        /// </summary>
        private const int defaultEnableSound = 0;
        private const int defaultEnableVibration = 0;
        private const int defaultVibrationDuration = 200;

        /// <summary>
        /// Access mask for OpenEvent: 0x000F0000 | 0x00100000 | 0x3 combine to 0x001F0003.
        /// </summary>
        const uint STANDARD_RIGHTS_REQUIRED = 0x000F0000;
        const uint SYNCHRONIZE = 0x00100000;
        const uint EVENT_ALL_ACCESS = (STANDARD_RIGHTS_REQUIRED | SYNCHRONIZE | 0x3);

        const uint FILE_DEVICE_HAL = 0x00000101;
        const uint METHOD_BUFFERED = 0;
        const uint FILE_ANY_ACCESS = 0;

        /// <summary>
        /// Full-hive paths, the form that Registry.GetValue and SetValue accept and that nodes
        /// carry as KeyName. Other methods reach the same AppConfig key through the relative path
        /// Software\FTouchSL\AppConfig under Registry.LocalMachine, so renaming the key means
        /// changing both spellings.
        /// </summary>
        private readonly string keyGeneralConfig = @"HKEY_LOCAL_MACHINE\Software\FTouchSL\GeneralConfig";
        private readonly string keyAppConfig = @"HKEY_LOCAL_MACHINE\Software\FTouchSL\AppConfig";
        /// <summary>
        /// Scales 40 pixels by screen width against 240. A 480-pixel-wide screen gives 40 * 480 /
        /// 240 = 80. Integer math multiplies before dividing, so a 320-wide screen gives 12800 /
        /// 240 = 53.
        /// </summary>
        private int defaultMotionPathSquareSize = 40 * Screen.PrimaryScreen.Bounds.Width / 240;

        /// <summary>
        /// Set once in the constructor. ReadSettings uses it as the root node's value, and Closing
        /// compares it with that node to decide whether to start or kill FTouchSL.exe.
        /// </summary>
        private bool isRunning = false;

        /// <summary>
        /// Nodes kept in fields so Load, Closing, import and restore can reach them directly.
        /// ReadSettings reassigns most of them on each call, so a reference taken before an import
        /// points into the discarded tree.
        /// </summary>
        private SettingTreeNode stnFTouchSL;
        private SettingTreeNode stnEnableAtStartup;
        /// <summary>
        /// Null when the OEM TFLOSettings EnableScroll value is absent. Closing tests for null
        /// before reading it.
        /// </summary>
        private SettingTreeNode stnDisableNativeScrolling;
        private SettingTreeNode stnScrolling;
        private SettingTreeNode stnMotionPath;
        private SettingTreeNode stnVisualNotification;
        private SettingTreeNode stnSound;
        private SettingTreeNode stnVibration;
        private SettingTreeNode stnGestures;
        private SettingTreeNode stnActiveCorners;
        private SettingTreeNode stnExceptions;

        /// <summary>
        /// Designer container disposed in Dispose; it may be null when no container-owned
        /// components were created.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private MainMenu mnuMain;
        private MenuItem mnuDone;
        private MenuItem mnuMenu;
        private MenuItem mnuAbout;
        private MenuItem mnuQuickStart;
        private MenuItem mnuSeparator1;
        private MenuItem mnuRestoreDefaults;
        private MenuItem mnuCancel;
        private TreeView tvwSettings;
        private ImageList ilsIcons;
        private Label lblDescription;
        /// <summary>
        /// Editor panels: DisplaySetting hides all twelve and then shows the one that matches the
        /// selected node's ValueType.
        /// </summary>
        private Panel pnlBooleanValue;
        private RadioButton radTrueValue;
        private RadioButton radFalseValue;
        private Panel pnlNumericValue;
        /// <summary>
        /// Shared by Delay, Size and KeyCode nodes. DisplaySetting changes its Increment (10 or 1)
        /// and the unit label for each type, and the designer caps it at 100000.
        /// </summary>
        private NumericUpDown nudNumericValue;
        private Label lblUnit;
        private Panel pnlStringValue;
        private TextBox txtStringValue;
        /// <summary>
        /// Tree context menu holding the single Restore Default item. mnuContext_Popup enables that
        /// item only inside the Exceptions branch.
        /// </summary>
        private ContextMenu mnuContext;
        private MenuItem mnuRestoreDefault;
        private Panel pnlDimensions;
        private Button btnDefineDimensions;
        private Panel pnlAction;
        private Button btnDefineAction;
        private Panel pnlExceptions;
        private Button btnAddWindowTitle;
        private Button btnAddProgramName;
        private Panel pnlApplication;
        private Button btnRemoveAppSettings;
        private Button btnDeleteAction;
        private Button btnAddAction;
        /// <summary>
        /// Popup whose two submenus, mnuGestures and mnuActiveCorners, are refilled by
        /// btnAddAction_Click or btnDeleteAction_Click each time it is shown.
        /// </summary>
        private ContextMenu mnuActions;
        private MenuItem mnuGestures;
        private MenuItem mnuActiveCorners;
        private Panel pnlRange;
        private TrackBar tkbRange;
        private MenuItem mnuImportSettings;
        private MenuItem mnuExportSettings;
        private MenuItem mnuSeparator2;
        /// <summary>
        /// Import dialog, preset by the designer to the file name FTouchSL.fsf.
        /// </summary>
        private OpenFileDialog ofdImportSettings;
        private SaveFileDialog sfdExportSettings;
        private Panel pnlSound;
        private TextBox txtSoundFile;
        private Button btnSelectSoundFile;
        private CheckBox chkEnableSound;
        private Label lblSoundFile;
        private Panel pnlVibration;
        /// <summary>
        /// The designer sets a range of 10 to 10000 in steps of 10. The setting uses 0 for "off",
        /// so the off state lives in chkEnableVibration, not in this control.
        /// </summary>
        private NumericUpDown nudVibrationDuration;
        private Label lblVibrationDuration;
        private CheckBox chkEnableVibration;
        private Panel pnlColor;
        private Button btnSelectColor;
        /// <summary>
        /// Shift, Ctrl and Alt map to bits 0, 1 and 2 of a KeyModifiers value.
        /// </summary>
        private Panel pnlKeyModifiers;
        private CheckBox chkAlt;
        private CheckBox chkCtrl;
        private CheckBox chkShift;

        #endregion

        #region Event Functions

        /// <summary>
        /// Operation codes passed to EventModify. The only one used here is EVENT_PULSE, which
        /// wakes waiters and leaves the event reset.
        /// </summary>
        enum EventFunction
        {
            EVENT_PULSE = 1,
            EVENT_RESET,
            EVENT_SET
        }

        #endregion

        #region Event Functions

        /// <summary>
        /// Opens an existing named event and returns IntPtr.Zero when no event of that name exists.
        /// The constructor relies on this to detect whether FTouchSL is running.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("coredll.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        private static extern IntPtr OpenEvent(uint dwDesiredAccess, bool bInheritHandle, string lpName);

        /// <summary>
        /// Creates the named event, or opens it if another process already made it, and returns a
        /// handle in both cases. This lets Closing pulse the event whether or not FTouchSL is
        /// running.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("coredll.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        public static extern IntPtr CreateEvent(IntPtr lpEventAttributes, bool bManualReset, bool bInitialState, string lpName);

        /// <summary>
        /// Sets, resets or pulses an event handle according to the EventFunction code.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("coredll.dll")]
        private static extern bool EventModify(IntPtr hEvent, EventFunction eventFunction);

        #endregion

        #region Handle Functions

        /// <summary>
        /// Releases an event handle. Each handle opened in this class is closed immediately after
        /// its single use.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("coredll.dll")]
        private static extern bool CloseHandle(IntPtr handle);

        #endregion

        #region Shell Shortcut Functions

        /// <summary>
        /// Writes a shortcut file at szShortcut that points at szTarget. Closing passes the target
        /// wrapped in quotes so that a path containing spaces stays in one piece.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("coredll.dll")]
        private static extern bool SHCreateShortcut(String szShortcut, String szTarget);

        #endregion

        /// <summary>
        /// Initializes the application parameters.
        /// </summary>
        public FTouchSLSettings()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();

            // FTouchSL counts as running exactly when an event with this name can be opened. The
            // handle is only a probe and is closed at once. The result is read a single time, so
            // FTouchSL starting or exiting while this window is open goes unnoticed.
            IntPtr hEvent = OpenEvent(EVENT_ALL_ACCESS, false, "FTouchSL_Running");
            if (hEvent != IntPtr.Zero)
            {
                isRunning = true;
                CloseHandle(hEvent);
            }
            else
                isRunning = false;
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Managed components are disposed only when disposing is true; the base class always
            // gets its call.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FTouchSLSettings));
            this.mnuMain = new MainMenu();
            this.mnuDone = new MenuItem();
            this.mnuMenu = new MenuItem();
            this.mnuAbout = new MenuItem();
            this.mnuQuickStart = new MenuItem();
            this.mnuSeparator1 = new MenuItem();
            this.mnuRestoreDefaults = new MenuItem();
            this.mnuImportSettings = new MenuItem();
            this.mnuExportSettings = new MenuItem();
            this.mnuSeparator2 = new MenuItem();
            this.mnuCancel = new MenuItem();
            this.tvwSettings = new TreeView();
            this.mnuContext = new ContextMenu();
            this.mnuRestoreDefault = new MenuItem();
            this.ilsIcons = new ImageList();
            this.lblDescription = new Label();
            this.pnlBooleanValue = new Panel();
            this.radFalseValue = new RadioButton();
            this.radTrueValue = new RadioButton();
            this.pnlNumericValue = new Panel();
            this.lblUnit = new Label();
            this.nudNumericValue = new NumericUpDown();
            this.pnlStringValue = new Panel();
            this.txtStringValue = new TextBox();
            this.pnlDimensions = new Panel();
            this.btnDefineDimensions = new Button();
            this.pnlAction = new Panel();
            this.btnDefineAction = new Button();
            this.pnlExceptions = new Panel();
            this.btnAddWindowTitle = new Button();
            this.btnAddProgramName = new Button();
            this.pnlApplication = new Panel();
            this.btnDeleteAction = new Button();
            this.btnAddAction = new Button();
            this.btnRemoveAppSettings = new Button();
            this.mnuActions = new ContextMenu();
            this.mnuGestures = new MenuItem();
            this.mnuActiveCorners = new MenuItem();
            this.pnlRange = new Panel();
            this.tkbRange = new TrackBar();
            this.ofdImportSettings = new OpenFileDialog();
            this.sfdExportSettings = new SaveFileDialog();
            this.pnlSound = new Panel();
            this.lblSoundFile = new Label();
            this.chkEnableSound = new CheckBox();
            this.btnSelectSoundFile = new Button();
            this.txtSoundFile = new TextBox();
            this.pnlVibration = new Panel();
            this.nudVibrationDuration = new NumericUpDown();
            this.lblVibrationDuration = new Label();
            this.chkEnableVibration = new CheckBox();
            this.pnlColor = new Panel();
            this.btnSelectColor = new Button();
            this.pnlKeyModifiers = new Panel();
            this.chkAlt = new CheckBox();
            this.chkCtrl = new CheckBox();
            this.chkShift = new CheckBox();
            this.pnlBooleanValue.SuspendLayout();
            this.pnlNumericValue.SuspendLayout();
            this.pnlStringValue.SuspendLayout();
            this.pnlDimensions.SuspendLayout();
            this.pnlAction.SuspendLayout();
            this.pnlExceptions.SuspendLayout();
            this.pnlApplication.SuspendLayout();
            this.pnlRange.SuspendLayout();
            this.pnlSound.SuspendLayout();
            this.pnlVibration.SuspendLayout();
            this.pnlColor.SuspendLayout();
            this.pnlKeyModifiers.SuspendLayout();
            this.SuspendLayout();
            // 
            // mnuMain
            // 
            this.mnuMain.MenuItems.Add(this.mnuDone);
            this.mnuMain.MenuItems.Add(this.mnuMenu);
            // 
            // mnuDone
            // 
            resources.ApplyResources(this.mnuDone, "mnuDone");
            this.mnuDone.Click += new EventHandler(this.mnuDone_Click);
            // 
            // mnuMenu
            // 
            this.mnuMenu.MenuItems.Add(this.mnuAbout);
            this.mnuMenu.MenuItems.Add(this.mnuQuickStart);
            this.mnuMenu.MenuItems.Add(this.mnuSeparator1);
            this.mnuMenu.MenuItems.Add(this.mnuRestoreDefaults);
            this.mnuMenu.MenuItems.Add(this.mnuImportSettings);
            this.mnuMenu.MenuItems.Add(this.mnuExportSettings);
            this.mnuMenu.MenuItems.Add(this.mnuSeparator2);
            this.mnuMenu.MenuItems.Add(this.mnuCancel);
            resources.ApplyResources(this.mnuMenu, "mnuMenu");
            // 
            // mnuAbout
            // 
            resources.ApplyResources(this.mnuAbout, "mnuAbout");
            this.mnuAbout.Click += new EventHandler(this.mnuAbout_Click);
            // 
            // mnuQuickStart
            // 
            resources.ApplyResources(this.mnuQuickStart, "mnuQuickStart");
            this.mnuQuickStart.Click += new EventHandler(this.mnuQuickStart_Click);
            // 
            // mnuSeparator1
            // 
            resources.ApplyResources(this.mnuSeparator1, "mnuSeparator1");
            // 
            // mnuRestoreDefaults
            // 
            resources.ApplyResources(this.mnuRestoreDefaults, "mnuRestoreDefaults");
            this.mnuRestoreDefaults.Click += new EventHandler(this.mnuRestoreDefaults_Click);
            // 
            // mnuImportSettings
            // 
            resources.ApplyResources(this.mnuImportSettings, "mnuImportSettings");
            this.mnuImportSettings.Click += new EventHandler(this.mnuImportSettings_Click);
            // 
            // mnuExportSettings
            // 
            resources.ApplyResources(this.mnuExportSettings, "mnuExportSettings");
            this.mnuExportSettings.Click += new EventHandler(this.mnuExportSettings_Click);
            // 
            // mnuSeparator2
            // 
            resources.ApplyResources(this.mnuSeparator2, "mnuSeparator2");
            // 
            // mnuCancel
            // 
            resources.ApplyResources(this.mnuCancel, "mnuCancel");
            this.mnuCancel.Click += new EventHandler(this.mnuCancel_Click);
            // 
            // tvwSettings
            // 
            resources.ApplyResources(this.tvwSettings, "tvwSettings");
            this.tvwSettings.ContextMenu = this.mnuContext;
            this.tvwSettings.ImageList = this.ilsIcons;
            this.tvwSettings.Name = "tvwSettings";
            this.tvwSettings.ShowRootLines = false;
            this.tvwSettings.AfterSelect += new TreeViewEventHandler(this.tvwSettings_AfterSelect);
            // 
            // mnuContext
            // 
            this.mnuContext.MenuItems.Add(this.mnuRestoreDefault);
            this.mnuContext.Popup += new EventHandler(this.mnuContext_Popup);
            // 
            // mnuRestoreDefault
            // 
            resources.ApplyResources(this.mnuRestoreDefault, "mnuRestoreDefault");
            this.mnuRestoreDefault.Click += new EventHandler(this.mnuRestoreDefault_Click);
            // 
            // ilsIcons
            // 
            this.ilsIcons.Images.Clear();
            this.ilsIcons.Images.Add((Image)resources.GetObject("resource"));
            this.ilsIcons.Images.Add((Image)resources.GetObject("resource1"));
            this.ilsIcons.Images.Add((Image)resources.GetObject("resource2"));
            this.ilsIcons.Images.Add((Image)resources.GetObject("resource3"));
            this.ilsIcons.Images.Add((Image)resources.GetObject("resource4"));
            this.ilsIcons.Images.Add((Image)resources.GetObject("resource5"));
            this.ilsIcons.Images.Add((Image)resources.GetObject("resource6"));
            this.ilsIcons.Images.Add((Image)resources.GetObject("resource7"));
            this.ilsIcons.Images.Add((Image)resources.GetObject("resource8"));
            this.ilsIcons.Images.Add((Image)resources.GetObject("resource9"));
            this.ilsIcons.Images.Add((Image)resources.GetObject("resource10"));
            this.ilsIcons.Images.Add((Image)resources.GetObject("resource11"));
            this.ilsIcons.Images.Add((Image)resources.GetObject("resource12"));
            this.ilsIcons.Images.Add((Image)resources.GetObject("resource13"));
            this.ilsIcons.Images.Add((Image)resources.GetObject("resource14"));
            this.ilsIcons.Images.Add((Image)resources.GetObject("resource15"));
            this.ilsIcons.Images.Add((Image)resources.GetObject("resource16"));
            this.ilsIcons.Images.Add((Image)resources.GetObject("resource17"));
            this.ilsIcons.Images.Add((Image)resources.GetObject("resource18"));
            this.ilsIcons.Images.Add((Image)resources.GetObject("resource19"));
            this.ilsIcons.Images.Add((Image)resources.GetObject("resource20"));
            this.ilsIcons.Images.Add((Image)resources.GetObject("resource21"));
            this.ilsIcons.Images.Add((Image)resources.GetObject("resource22"));
            this.ilsIcons.Images.Add((Image)resources.GetObject("resource23"));
            this.ilsIcons.Images.Add((Image)resources.GetObject("resource24"));
            this.ilsIcons.Images.Add((Image)resources.GetObject("resource25"));
            this.ilsIcons.Images.Add((Image)resources.GetObject("resource26"));
            this.ilsIcons.Images.Add((Image)resources.GetObject("resource27"));
            // 
            // lblDescription
            // 
            resources.ApplyResources(this.lblDescription, "lblDescription");
            this.lblDescription.Name = "lblDescription";
            // 
            // pnlBooleanValue
            // 
            resources.ApplyResources(this.pnlBooleanValue, "pnlBooleanValue");
            this.pnlBooleanValue.Controls.Add(this.radFalseValue);
            this.pnlBooleanValue.Controls.Add(this.radTrueValue);
            this.pnlBooleanValue.Name = "pnlBooleanValue";
            // 
            // radFalseValue
            // 
            resources.ApplyResources(this.radFalseValue, "radFalseValue");
            this.radFalseValue.Name = "radFalseValue";
            this.radFalseValue.CheckedChanged += new EventHandler(this.radValue_CheckedChanged);
            // 
            // radTrueValue
            // 
            resources.ApplyResources(this.radTrueValue, "radTrueValue");
            this.radTrueValue.Name = "radTrueValue";
            this.radTrueValue.CheckedChanged += new EventHandler(this.radValue_CheckedChanged);
            // 
            // pnlNumericValue
            // 
            resources.ApplyResources(this.pnlNumericValue, "pnlNumericValue");
            this.pnlNumericValue.Controls.Add(this.lblUnit);
            this.pnlNumericValue.Controls.Add(this.nudNumericValue);
            this.pnlNumericValue.Name = "pnlNumericValue";
            // 
            // lblUnit
            // 
            resources.ApplyResources(this.lblUnit, "lblUnit");
            this.lblUnit.Name = "lblUnit";
            // 
            // nudNumericValue
            // 
            resources.ApplyResources(this.nudNumericValue, "nudNumericValue");
            this.nudNumericValue.Maximum = new decimal(new int[] { 100000, 0, 0, 0 });
            this.nudNumericValue.Name = "nudNumericValue";
            this.nudNumericValue.ValueChanged += new EventHandler(this.nudValue_ValueChanged);
            // 
            // pnlStringValue
            // 
            resources.ApplyResources(this.pnlStringValue, "pnlStringValue");
            this.pnlStringValue.Controls.Add(this.txtStringValue);
            this.pnlStringValue.Name = "pnlStringValue";
            // 
            // txtStringValue
            // 
            resources.ApplyResources(this.txtStringValue, "txtStringValue");
            this.txtStringValue.Name = "txtStringValue";
            this.txtStringValue.TextChanged += new EventHandler(this.txtStringValue_TextChanged);
            // 
            // pnlDimensions
            // 
            resources.ApplyResources(this.pnlDimensions, "pnlDimensions");
            this.pnlDimensions.Controls.Add(this.btnDefineDimensions);
            this.pnlDimensions.Name = "pnlDimensions";
            // 
            // btnDefineDimensions
            // 
            resources.ApplyResources(this.btnDefineDimensions, "btnDefineDimensions");
            this.btnDefineDimensions.Name = "btnDefineDimensions";
            this.btnDefineDimensions.Click += new EventHandler(this.btnDefineDimensions_Click);
            // 
            // pnlAction
            // 
            resources.ApplyResources(this.pnlAction, "pnlAction");
            this.pnlAction.Controls.Add(this.btnDefineAction);
            this.pnlAction.Name = "pnlAction";
            // 
            // btnDefineAction
            // 
            resources.ApplyResources(this.btnDefineAction, "btnDefineAction");
            this.btnDefineAction.Name = "btnDefineAction";
            this.btnDefineAction.Click += new EventHandler(this.btnDefineAction_Click);
            // 
            // pnlExceptions
            // 
            resources.ApplyResources(this.pnlExceptions, "pnlExceptions");
            this.pnlExceptions.Controls.Add(this.btnAddWindowTitle);
            this.pnlExceptions.Controls.Add(this.btnAddProgramName);
            this.pnlExceptions.Name = "pnlExceptions";
            // 
            // btnAddWindowTitle
            // 
            resources.ApplyResources(this.btnAddWindowTitle, "btnAddWindowTitle");
            this.btnAddWindowTitle.Name = "btnAddWindowTitle";
            this.btnAddWindowTitle.Click += new EventHandler(this.btnAddWindowTitle_Click);
            // 
            // btnAddProgramName
            // 
            resources.ApplyResources(this.btnAddProgramName, "btnAddProgramName");
            this.btnAddProgramName.Name = "btnAddProgramName";
            this.btnAddProgramName.Click += new EventHandler(this.btnAddProgramName_Click);
            // 
            // pnlApplication
            // 
            resources.ApplyResources(this.pnlApplication, "pnlApplication");
            this.pnlApplication.Controls.Add(this.btnDeleteAction);
            this.pnlApplication.Controls.Add(this.btnAddAction);
            this.pnlApplication.Controls.Add(this.btnRemoveAppSettings);
            this.pnlApplication.Name = "pnlApplication";
            // 
            // btnDeleteAction
            // 
            resources.ApplyResources(this.btnDeleteAction, "btnDeleteAction");
            this.btnDeleteAction.Name = "btnDeleteAction";
            this.btnDeleteAction.Click += new EventHandler(this.btnDeleteAction_Click);
            // 
            // btnAddAction
            // 
            resources.ApplyResources(this.btnAddAction, "btnAddAction");
            this.btnAddAction.Name = "btnAddAction";
            this.btnAddAction.Click += new EventHandler(this.btnAddAction_Click);
            // 
            // btnRemoveAppSettings
            // 
            resources.ApplyResources(this.btnRemoveAppSettings, "btnRemoveAppSettings");
            this.btnRemoveAppSettings.Name = "btnRemoveAppSettings";
            this.btnRemoveAppSettings.Click += new EventHandler(this.btnRemoveAppSettings_Click);
            // 
            // mnuActions
            // 
            this.mnuActions.MenuItems.Add(this.mnuGestures);
            this.mnuActions.MenuItems.Add(this.mnuActiveCorners);
            // 
            // mnuGestures
            // 
            resources.ApplyResources(this.mnuGestures, "mnuGestures");
            // 
            // mnuActiveCorners
            // 
            resources.ApplyResources(this.mnuActiveCorners, "mnuActiveCorners");
            // 
            // pnlRange
            // 
            resources.ApplyResources(this.pnlRange, "pnlRange");
            this.pnlRange.Controls.Add(this.tkbRange);
            this.pnlRange.Name = "pnlRange";
            // 
            // tkbRange
            // 
            this.tkbRange.LargeChange = 1;
            resources.ApplyResources(this.tkbRange, "tkbRange");
            this.tkbRange.Name = "tkbRange";
            this.tkbRange.ValueChanged += new EventHandler(this.tkbRange_ValueChanged);
            // 
            // ofdImportSettings
            // 
            this.ofdImportSettings.FileName = "FTouchSL.fsf";
            resources.ApplyResources(this.ofdImportSettings, "ofdImportSettings");
            // 
            // sfdExportSettings
            // 
            resources.ApplyResources(this.sfdExportSettings, "sfdExportSettings");
            // 
            // pnlSound
            // 
            resources.ApplyResources(this.pnlSound, "pnlSound");
            this.pnlSound.Controls.Add(this.lblSoundFile);
            this.pnlSound.Controls.Add(this.chkEnableSound);
            this.pnlSound.Controls.Add(this.btnSelectSoundFile);
            this.pnlSound.Controls.Add(this.txtSoundFile);
            this.pnlSound.Name = "pnlSound";
            // 
            // lblSoundFile
            // 
            resources.ApplyResources(this.lblSoundFile, "lblSoundFile");
            this.lblSoundFile.Name = "lblSoundFile";
            // 
            // chkEnableSound
            // 
            resources.ApplyResources(this.chkEnableSound, "chkEnableSound");
            this.chkEnableSound.Name = "chkEnableSound";
            this.chkEnableSound.CheckStateChanged += new EventHandler(this.chkEnableSound_CheckStateChanged);
            // 
            // btnSelectSoundFile
            // 
            resources.ApplyResources(this.btnSelectSoundFile, "btnSelectSoundFile");
            this.btnSelectSoundFile.Name = "btnSelectSoundFile";
            this.btnSelectSoundFile.Click += new EventHandler(this.btnSelectSoundFile_Click);
            // 
            // txtSoundFile
            // 
            resources.ApplyResources(this.txtSoundFile, "txtSoundFile");
            this.txtSoundFile.Name = "txtSoundFile";
            this.txtSoundFile.TextChanged += new EventHandler(this.txtSoundFile_TextChanged);
            // 
            // pnlVibration
            // 
            resources.ApplyResources(this.pnlVibration, "pnlVibration");
            this.pnlVibration.Controls.Add(this.nudVibrationDuration);
            this.pnlVibration.Controls.Add(this.lblVibrationDuration);
            this.pnlVibration.Controls.Add(this.chkEnableVibration);
            this.pnlVibration.Name = "pnlVibration";
            // 
            // nudVibrationDuration
            // 
            resources.ApplyResources(this.nudVibrationDuration, "nudVibrationDuration");
            this.nudVibrationDuration.Increment = new decimal(new int[] { 10, 0, 0, 0 });
            this.nudVibrationDuration.Maximum = new decimal(new int[] { 10000, 0, 0, 0 });
            this.nudVibrationDuration.Minimum = new decimal(new int[] { 10, 0, 0, 0 });
            this.nudVibrationDuration.Name = "nudVibrationDuration";
            this.nudVibrationDuration.Value = new decimal(new int[] { 10, 0, 0, 0 });
            this.nudVibrationDuration.ValueChanged += new EventHandler(this.nudVibrationDuration_ValueChanged);
            // 
            // lblVibrationDuration
            // 
            resources.ApplyResources(this.lblVibrationDuration, "lblVibrationDuration");
            this.lblVibrationDuration.Name = "lblVibrationDuration";
            // 
            // chkEnableVibration
            // 
            resources.ApplyResources(this.chkEnableVibration, "chkEnableVibration");
            this.chkEnableVibration.Name = "chkEnableVibration";
            this.chkEnableVibration.CheckStateChanged += new EventHandler(this.chkEnableVibration_CheckStateChanged);
            // 
            // pnlColor
            // 
            resources.ApplyResources(this.pnlColor, "pnlColor");
            this.pnlColor.Controls.Add(this.btnSelectColor);
            this.pnlColor.Name = "pnlColor";
            // 
            // btnSelectColor
            // 
            this.btnSelectColor.BackColor = Color.White;
            resources.ApplyResources(this.btnSelectColor, "btnSelectColor");
            this.btnSelectColor.Name = "btnSelectColor";
            this.btnSelectColor.Click += new EventHandler(this.btnSelectColor_Click);
            // 
            // pnlKeyModifiers
            // 
            resources.ApplyResources(this.pnlKeyModifiers, "pnlKeyModifiers");
            this.pnlKeyModifiers.Controls.Add(this.chkAlt);
            this.pnlKeyModifiers.Controls.Add(this.chkCtrl);
            this.pnlKeyModifiers.Controls.Add(this.chkShift);
            this.pnlKeyModifiers.Name = "pnlKeyModifiers";
            // 
            // chkAlt
            // 
            resources.ApplyResources(this.chkAlt, "chkAlt");
            this.chkAlt.Name = "chkAlt";
            this.chkAlt.CheckStateChanged += new EventHandler(this.chkAlt_CheckStateChanged);
            // 
            // chkCtrl
            // 
            resources.ApplyResources(this.chkCtrl, "chkCtrl");
            this.chkCtrl.Name = "chkCtrl";
            this.chkCtrl.CheckStateChanged += new EventHandler(this.chkCtrl_CheckStateChanged);
            // 
            // chkShift
            // 
            resources.ApplyResources(this.chkShift, "chkShift");
            this.chkShift.Name = "chkShift";
            this.chkShift.CheckStateChanged += new EventHandler(this.chkShift_CheckStateChanged);
            // 
            // FTouchSLSettings
            // 
            this.AutoScaleDimensions = new SizeF(96F, 96F);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.pnlKeyModifiers);
            this.Controls.Add(this.pnlColor);
            this.Controls.Add(this.pnlVibration);
            this.Controls.Add(this.pnlSound);
            this.Controls.Add(this.pnlRange);
            this.Controls.Add(this.pnlApplication);
            this.Controls.Add(this.pnlDimensions);
            this.Controls.Add(this.pnlStringValue);
            this.Controls.Add(this.pnlBooleanValue);
            this.Controls.Add(this.lblDescription);
            this.Controls.Add(this.tvwSettings);
            this.Controls.Add(this.pnlNumericValue);
            this.Controls.Add(this.pnlExceptions);
            this.Controls.Add(this.pnlAction);
            this.Menu = this.mnuMain;
            this.Name = "FTouchSLSettings";
            this.Load += new EventHandler(this.FTouchSLSettings_Load);
            this.Paint += new PaintEventHandler(this.FTouchSLSettings_Paint);
            this.Closing += new CancelEventHandler(this.FTouchSLSettings_Closing);
            this.pnlBooleanValue.ResumeLayout(false);
            this.pnlNumericValue.ResumeLayout(false);
            this.pnlStringValue.ResumeLayout(false);
            this.pnlDimensions.ResumeLayout(false);
            this.pnlAction.ResumeLayout(false);
            this.pnlExceptions.ResumeLayout(false);
            this.pnlApplication.ResumeLayout(false);
            this.pnlRange.ResumeLayout(false);
            this.pnlSound.ResumeLayout(false);
            this.pnlVibration.ResumeLayout(false);
            this.pnlColor.ResumeLayout(false);
            this.pnlKeyModifiers.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Restores the settings and initializes the setting tree view.
        /// </summary>
        private void FTouchSLSettings_Load(object sender, EventArgs e)
        {
            // Builds the tree and assigns the stn fields. The Expand calls below dereference those
            // fields, so ReadSettings must run first.
            ReadSettings();

            stnFTouchSL.Expand();
            // These category nodes hold a Disable flag, so false means the feature is on. A
            // category is expanded only while its feature is enabled; for example, DisableLauncher
            // = 1 leaves Gestures collapsed.
            if (System.Convert.ToBoolean(stnScrolling.Value) == false)
                stnScrolling.Expand();
            if (System.Convert.ToBoolean(stnGestures.Value) == false)
                stnGestures.Expand();
            if (System.Convert.ToBoolean(stnActiveCorners.Value) == false)
                stnActiveCorners.Expand();
            stnExceptions.Expand();

            // Selecting the root raises AfterSelect, which fills the editor panel for the first
            // time.
            tvwSettings.SelectedNode = stnFTouchSL;
        }

        /// <summary>
        /// Draws the application title and a separator line.
        /// </summary>
        private void FTouchSLSettings_Paint(object sender, PaintEventArgs e)
        {
            // A new bold font is created for each paint and disposed when the title has been
            // drawn.
            using (Font font = new Font("Tahoma", 8.0F, FontStyle.Bold))
                e.Graphics.DrawString(FTouchSL.Properties.Resources.FTouchSLSettings,
                    font, SystemBrushes.ActiveCaption,
                    8.0F, 5.0F);
            // At 192 DPI the separator is drawn at 46 pixels, double the 23 pixels used at any
            // other DPI.
            int y = (e.Graphics.DpiX == 192 ? 46 : 23);
            e.Graphics.DrawLine(SystemPens.WindowFrame, 0, y, this.Width, y);
        }

        /// <summary>
        /// Closes the setting window and starts or stops FTouchSL.
        /// </summary>
        private void FTouchSLSettings_Closing(object sender, CancelEventArgs e)
        {
            // The startup-folder shortcut's existence is the stored state of the Enable at startup
            // node. FTouchSL.exe is expected in the same directory as this settings program.
            string strShortcut = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Startup), "FTouchSL.lnk");
            string strApplication = Path.Combine(Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location), "FTouchSL.exe");

            // stnFTouchSL has no registry key; its value is the user's choice of whether FTouchSL
            // should run.
            if (System.Convert.ToBoolean(stnFTouchSL.Value))
            {
                // An existing shortcut is left in place. Removing it is handled after saving.
                if (System.Convert.ToBoolean(stnEnableAtStartup.Value) && !File.Exists(strShortcut))
                    SHCreateShortcut(strShortcut, "\"" + strApplication + "\"");

                // FTouchSL is started only when the constructor found no running instance. The
                // start happens before SaveSettings, while the configuration pulse below comes
                // after it.
                if (!isRunning)
                    System.Diagnostics.Process.Start(strApplication, String.Empty);
            }

            // The question is asked only when FTouchSL scrolling is on (its Disable flag is
            // false), the native-scrolling node exists and its value is true. Answering Yes writes
            // 0 into that node, and SaveSettings then stores it, so this step must stay before the
            // save.
            if (System.Convert.ToBoolean(stnScrolling.Value) == false && stnDisableNativeScrolling != null && System.Convert.ToBoolean(stnDisableNativeScrolling.Value))
            {
                if (MessageBox.Show(
                    FTouchSL.Properties.Resources.WarningDisableTouchFLO,
                    FTouchSL.Properties.Resources.Warning,
                    MessageBoxButtons.YesNo,
                    MessageBoxIcon.Exclamation,
                    MessageBoxDefaultButton.Button1) == DialogResult.Yes)
                {
                    stnDisableNativeScrolling.Value = 0;
                }
            }

            // Walks the whole tree. Keyless nodes such as the root and the startup node are
            // skipped, but their children are still saved.
            SaveSettings(stnFTouchSL);

            // Auto-reset, initially unsignalled named event. If another process already created
            // it, CreateEvent returns a handle to that same event.
            IntPtr hEvent = CreateEvent(IntPtr.Zero,
                                    false,
                                    false,
                                    @"FTouchSL_ConfigurationChanged");
            if (hEvent != IntPtr.Zero)
            {
                // The pulse comes only after every value has been written by SaveSettings, so
                // anything woken by it reads the new configuration.
                EventModify(hEvent, EventFunction.EVENT_PULSE);
                CloseHandle(hEvent);
            }
            // This runs after the creation step above, so the shortcut survives only when both the
            // root and the startup node are true.
            if (!System.Convert.ToBoolean(stnFTouchSL.Value) || !System.Convert.ToBoolean(stnEnableAtStartup.Value))
            {
                FileInfo fi = new FileInfo(strShortcut);
                if (fi.Exists)
                {
                    // Read-only and other attributes are cleared first, because FileInfo.Delete
                    // throws on a read-only file.
                    fi.Attributes = FileAttributes.Normal;
                    fi.Delete();
                }
            }

            // FTouchSL is stopped only when it was running when the window opened and the user has
            // now turned it off.
            if (isRunning && !System.Convert.ToBoolean(stnFTouchSL.Value))
            {
                // Quit FTouchSL
                foreach (Process p in Process.GetProcesses())
                {
                    // The executable name is compared without regard to case, and the loop kills
                    // the first match only.
                    if (p.Name.Equals("FTouchSL.exe", StringComparison.OrdinalIgnoreCase))
                    {
                        p.Kill();
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Closes the setting window.
        /// </summary>
        private void mnuDone_Click(object sender, EventArgs e)
        {
            // Close raises Closing, which saves, pulses the configuration event and starts or
            // stops FTouchSL; this is the normal exit path.
            this.Close();
        }

        /// <summary>
        /// Quits the settings without saving anything.
        /// </summary>
        private void mnuCancel_Click(object sender, EventArgs e)
        {
            // Application.Exit raises Closing here, whose handler would save everything.
            this.Closing -= new CancelEventHandler(this.FTouchSLSettings_Closing);
            // Besides skipping the save, this exit pulses no event, creates or deletes no
            // shortcut, and starts or stops no process.
            Application.Exit();
        }

        /// <summary>
        /// Displays the Quick Start Guide.
        /// </summary>
        private void mnuQuickStart_Click(object sender, EventArgs e)
        {
            // Launches the guide from this program's own directory with no arguments.
            System.Diagnostics.Process.Start(Path.Combine(Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location)
                , "FTouchSLQuickStart.exe"),
                                              String.Empty);
        }

        /// <summary>
        /// Shows the About window.
        /// </summary>
        private void mnuAbout_Click(object sender, EventArgs e)
        {
            // Shown modally, so the settings window waits until About closes.
            About about = new About();
            about.ShowDialog();
        }

        /// <summary>
        /// Resets the settings to default.
        /// </summary>
        private void mnuRestoreDefaults_Click(object sender, EventArgs e)
        {
            // Restores every node except the entries under Exceptions, whose children
            // RestoreSettings does not visit. The change is in memory only until Closing saves.
            RestoreSettings(stnFTouchSL);

            // Refresh
            DisplaySetting((SettingTreeNode)tvwSettings.SelectedNode);
        }
        
        /// <summary>
        /// Exports the current settings to a file.
        /// </summary>
        private void mnuExportSettings_Click(object sender, EventArgs e)
        {
            // Nothing is written if the save dialog is cancelled.
            if (sfdExportSettings.ShowDialog() == DialogResult.OK)
            {
                try
                {
                    // The file holds three header lines, then one tab-separated line per node that
                    // has a registry key. mnuImportSettings_Click skips exactly three lines, so
                    // the two methods must agree on the header count.
                    using (StreamWriter sw = new StreamWriter(sfdExportSettings.FileName))
                    {
                        // The version comes from FTouchSL.exe beside this program, not from the
                        // settings assembly.
                        System.Diagnostics.FileVersionInfo fileVersionInfo =  System.Diagnostics.FileVersionInfo.GetVersionInfo(Path.Combine(Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location), "FTouchSL.exe"));
                        DeviceID deviceID = new DeviceID(@"FTouchFloSL");
                    
                        // The default path is written when the InstallPath value is not present
                        // under the GeneralConfig key.
                        sw.WriteLine("Install path: {0}", Microsoft.Win32.Registry.GetValue(keyGeneralConfig, "InstallPath", "\\Program Files\\FTouchSL"));
                        // Writes the product version as major.minor.build.private.
                        sw.WriteLine("Product version: {0}.{1}.{2}.{3}", fileVersionInfo.ProductMajorPart, fileVersionInfo.ProductMinorPart, fileVersionInfo.ProductBuildPart, fileVersionInfo.ProductPrivatePart);
                        sw.WriteLine("Device ID: {0}", deviceID.GetDeviceID());

                        // Recursion starts at the root, so every node in the tree, exception
                        // entries included, is considered.
                        ExportSettings(stnFTouchSL, sw);
                    }
                }
                catch (Exception ex)
                {
                    // Any failure, including an I/O error in the middle of writing, ends here;
                    // lines already written stay in the file.
                    MessageBox.Show(FTouchSL.Properties.Resources.ErrorExportSettings,
                        FTouchSL.Properties.Resources.Error,
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Hand,
                        MessageBoxDefaultButton.Button1);

                    // The exception is logged after the user closes the message box.
                    ErrorLog.Write(ex);
                }
            }
        }

        /// <summary>
        /// Imports the settings from a file.
        /// </summary>
        private void mnuImportSettings_Click(object sender, EventArgs e)
        {
            if (ofdImportSettings.ShowDialog() == DialogResult.OK)
            {
                try
                {
                    // Expects the layout that export writes: three header lines, then key, value
                    // name, data and type separated by tabs, for example
                    // HKEY_LOCAL_MACHINE\Software\FTouchSL\GeneralConfig, Timeout, 100, DW.
                    using (StreamReader sr = new StreamReader(ofdImportSettings.FileName))
                    {
                        string line;
                        string[] fields;

                        // Discards the install path, version and device ID lines without reading
                        // their contents.
                        sr.ReadLine();
                        sr.ReadLine();
                        sr.ReadLine();

                        while ((line = sr.ReadLine()) != null)
                        {
                            // A line with fewer than four fields throws and lands in the catch.
                            // Values written by earlier lines stay in the registry.
                            fields = line.Split('\t');
                            // Each line is written straight to the registry under whatever key it
                            // names. The type marker SZ makes a string value and any other marker
                            // a DWORD.
                            Microsoft.Win32.Registry.SetValue(fields[0], fields[1], fields[2], fields[3]=="SZ"?Microsoft.Win32.RegistryValueKind.String:Microsoft.Win32.RegistryValueKind.DWord);
                        }
                    }

                    // The old tree is dropped and rebuilt from the registry, so edits not yet
                    // saved are lost. The root's value still comes from isRunning, not from the
                    // file.
                    tvwSettings.Nodes.Clear();

                    ReadSettings();

                    // Same expansion rule as at load: a category opens only while its Disable flag
                    // is false.
                    stnFTouchSL.Expand();
                    if (System.Convert.ToBoolean(stnScrolling.Value) == false)
                        stnScrolling.Expand();
                    if (System.Convert.ToBoolean(stnGestures.Value) == false)
                        stnGestures.Expand();
                    if (System.Convert.ToBoolean(stnActiveCorners.Value) == false)
                        stnActiveCorners.Expand();
                    stnExceptions.Expand();

                    tvwSettings.SelectedNode = stnFTouchSL;
                }
                catch (Exception ex)
                {
                    MessageBox.Show(FTouchSL.Properties.Resources.ErrorImportSettings,
                        FTouchSL.Properties.Resources.Error,
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Hand,
                        MessageBoxDefaultButton.Button1);

                    ErrorLog.Write(ex);
                }

            }
        }

        #region Context Menus

        /// <summary>
        /// Displays the context menu.
        /// </summary>
        private void mnuContext_Popup(object sender, EventArgs e)
        {
            // Walks up through the parents from the selected node. A null selection, or reaching
            // the top without meeting stnExceptions, leaves node null.
            SettingTreeNode node = (SettingTreeNode)tvwSettings.SelectedNode;

            while (node != null && node != stnExceptions)
                node = (SettingTreeNode)node.Parent;

            // Per-node restore is offered for stnExceptions and the nodes beneath it; the other
            // settings are reset only through Restore Defaults.
            mnuRestoreDefault.Enabled = (node == stnExceptions);
        }

        /// <summary>
        /// Restores the default settings of the selected node.
        /// </summary>
        private void mnuRestoreDefault_Click(object sender, EventArgs e)
        {
            ((SettingTreeNode)tvwSettings.SelectedNode).RestoreValue();
        }

        #endregion

        #region Item Editors

        /// <summary>
        /// Displays the selected setting item.
        /// </summary>
        private void tvwSettings_AfterSelect(object sender, TreeViewEventArgs e)
        {
            // Runs after SelectedNode has changed. The change handlers fired while DisplaySetting
            // fills the controls therefore write the value just read back into the new node, not
            // the previous one.
            DisplaySetting((SettingTreeNode)e.Node);
        }

        /// <summary>
        /// Saves the boolean setting.
        /// </summary>
        private void radValue_CheckedChanged(object sender, EventArgs e)
        {
            ((SettingTreeNode)tvwSettings.SelectedNode).Value = radTrueValue.Checked;
        }

        /// <summary>
        /// Saves the numeric setting.
        /// </summary>
        private void nudValue_ValueChanged(object sender, EventArgs e)
        {
            ((SettingTreeNode)tvwSettings.SelectedNode).Value = nudNumericValue.Value;
        }

        /// <summary>
        /// Saves the string setting.
        /// </summary>
        private void txtStringValue_TextChanged(object sender, EventArgs e)
        {
            ((SettingTreeNode)tvwSettings.SelectedNode).Value = txtStringValue.Text;
        }

        /// <summary>
        /// Saves the range setting.
        /// </summary>
        private void tkbRange_ValueChanged(object sender, EventArgs e)
        {
            ((SettingTreeNode)tvwSettings.SelectedNode).Value = tkbRange.Value;
        }

        /// <summary>
        /// Saves the sound file setting.
        /// </summary>
        private void txtSoundFile_TextChanged(object sender, EventArgs e)
        {
            // Text reaches the node only while the box is ticked. DisplaySetting sets the text
            // before the checkbox, so at that moment the tick left over from the previous display
            // decides.
            if (chkEnableSound.Checked)
                ((SettingTreeNode)tvwSettings.SelectedNode).Value = txtSoundFile.Text;
        }

        /// <summary>
        /// Enables or disables the sound notification and saves the setting.
        /// </summary>
        private void chkEnableSound_CheckStateChanged(object sender, EventArgs e)
        {
            // Unticking stores an empty string, the value DisplaySetting reads as sound off. The
            // typed path stays in the box so ticking again restores it.
            if (chkEnableSound.Checked)
            {
                ((SettingTreeNode)tvwSettings.SelectedNode).Value = txtSoundFile.Text;

                txtSoundFile.Enabled = true;
                btnSelectSoundFile.Enabled = true;
            }
            else
            {
                ((SettingTreeNode)tvwSettings.SelectedNode).Value = String.Empty;

                txtSoundFile.Enabled = false;
                btnSelectSoundFile.Enabled = false;
            }
        }

        /// <summary>
        /// Selects a sound file.
        /// </summary>
        private void btnSelectSoundFile_Click(object sender, EventArgs e)
        {
            // The browser is limited to .wav files. Setting the text raises TextChanged, which
            // stores the path if sound is enabled.
            FileBrowser fileBrowser = new FileBrowser("*.wav");
            if (fileBrowser.ShowDialog() == DialogResult.OK)
            {
                txtSoundFile.Text = fileBrowser.FilePath;
            }
        }

        /// <summary>
        /// Enables or disables vibration and saves the setting.
        /// </summary>
        private void chkEnableVibration_CheckStateChanged(object sender, EventArgs e)
        {
            // Ticking stores the current duration. Unticking stores 0, the value DisplaySetting
            // treats as vibration off.
            if (chkEnableVibration.Checked)
            {
                ((SettingTreeNode)tvwSettings.SelectedNode).Value = nudVibrationDuration.Value;

                nudVibrationDuration.Enabled = true;
            }
            else
            {
                ((SettingTreeNode)tvwSettings.SelectedNode).Value = 0;
                nudVibrationDuration.Enabled = false;
            }
        }

        /// <summary>
        /// Modifies the vibration duration setting.
        /// </summary>
        private void nudVibrationDuration_ValueChanged(object sender, EventArgs e)
        {
            // Duration changes are ignored while vibration is off, so the stored 0 is kept.
            if (chkEnableVibration.Checked)
                ((SettingTreeNode)tvwSettings.SelectedNode).Value = nudVibrationDuration.Value;
        }

        /// <summary>
        /// Enables or disables the Shift key modifier.
        /// </summary>
        private void chkShift_CheckStateChanged(object sender, EventArgs e)
        {
            // The current mask is read so that only this checkbox's bit changes. Example: mask 5
            // (Shift and Alt); unticking Shift gives 5 & 6 = 4. The clearing mask keeps only bits
            // 1 and 2, so any bit above 2 is dropped as well.
            int keyModifiers = System.Convert.ToInt32(((SettingTreeNode)tvwSettings.SelectedNode).Value);

            if (chkShift.Checked)
                ((SettingTreeNode)tvwSettings.SelectedNode).Value = keyModifiers | (1 << 0);
            else
                ((SettingTreeNode)tvwSettings.SelectedNode).Value = keyModifiers & ((1 << 1) | (1 << 2));
        }

        /// <summary>
        /// Enables or disables the Ctrl key modifier.
        /// </summary>
        private void chkCtrl_CheckStateChanged(object sender, EventArgs e)
        {
            // Ctrl is bit 1. Ticking it with mask 4 gives 4 | 2 = 6; unticking keeps only bits 0
            // and 2, so 6 & 5 = 4.
            int keyModifiers = System.Convert.ToInt32(((SettingTreeNode)tvwSettings.SelectedNode).Value);

            if (chkCtrl.Checked)
                ((SettingTreeNode)tvwSettings.SelectedNode).Value = keyModifiers | (1 << 1);
            else
                ((SettingTreeNode)tvwSettings.SelectedNode).Value = keyModifiers & ((1 << 0) | (1 << 2));
        }

        /// <summary>
        /// Enables or disables the Alt key modifier.
        /// </summary>
        private void chkAlt_CheckStateChanged(object sender, EventArgs e)
        {
            // Alt is bit 2. Ticking it with mask 3 gives 3 | 4 = 7; unticking keeps only bits 0
            // and 1, so 7 & 3 = 3.
            int keyModifiers = System.Convert.ToInt32(((SettingTreeNode)tvwSettings.SelectedNode).Value);

            if (chkAlt.Checked)
                ((SettingTreeNode)tvwSettings.SelectedNode).Value = keyModifiers | (1 << 2);
            else
                ((SettingTreeNode)tvwSettings.SelectedNode).Value = keyModifiers & ((1 << 0) | (1 << 1));
        }

        /// <summary>
        /// Edits the dimensions of a region.
        /// </summary>
        private void btnDefineDimensions_Click(object sender, EventArgs e)
        {
            // The dimensions group is recognised by its display text compared with the resource
            // strings, and its children are read by position. The child order built in
            // ReadSettings is therefore part of this method's contract.
            SettingTreeNode node = (SettingTreeNode)tvwSettings.SelectedNode;
            DefineDimensions dlgDefineDimensions;

            if (node.Text == FTouchSL.Properties.Resources.LaunchZoneDimensions)
            {
                // Launch zone children are left, right, top and bottom, at indexes 0 to 3.
                dlgDefineDimensions = new DefineDimensions(
                    System.Convert.ToInt32(((SettingTreeNode)node.Nodes[0]).Value),
                    System.Convert.ToInt32(((SettingTreeNode)node.Nodes[1]).Value),
                    System.Convert.ToInt32(((SettingTreeNode)node.Nodes[2]).Value),
                    System.Convert.ToInt32(((SettingTreeNode)node.Nodes[3]).Value));

                // The nodes change only on OK; cancelling leaves all four untouched.
                if (dlgDefineDimensions.ShowDialog() == DialogResult.OK)
                {
                    ((SettingTreeNode)node.Nodes[0]).Value = dlgDefineDimensions.LaunchZoneLeftWidth;
                    ((SettingTreeNode)node.Nodes[1]).Value = dlgDefineDimensions.LaunchZoneRightWidth;
                    ((SettingTreeNode)node.Nodes[2]).Value = dlgDefineDimensions.LaunchZoneTopHeight;
                    ((SettingTreeNode)node.Nodes[3]).Value = dlgDefineDimensions.LaunchZoneBottomHeight;
                }
            }
            else if (node.Text == FTouchSL.Properties.Resources.ActiveCornerDimensions)
            {
                // Corners use the two-argument constructor, with width at index 0 and height at
                // index 1.
                dlgDefineDimensions = new DefineDimensions(
                    System.Convert.ToInt32(((SettingTreeNode)node.Nodes[0]).Value),
                    System.Convert.ToInt32(((SettingTreeNode)node.Nodes[1]).Value));

                if (dlgDefineDimensions.ShowDialog() == DialogResult.OK)
                {
                    ((SettingTreeNode)node.Nodes[0]).Value = dlgDefineDimensions.ActiveCornerWidth;
                    ((SettingTreeNode)node.Nodes[1]).Value = dlgDefineDimensions.ActiveCornerHeight;
                }
            }
        }

        /// <summary>
        /// Selects the color of the motion path.
        /// </summary>
        private void btnSelectColor_Click(object sender, EventArgs e)
        {
            // The picker opens on the color the button currently shows.
            ColorDialog dlgColor = new ColorDialog(btnSelectColor.BackColor);

            if (dlgColor.ShowDialog() == DialogResult.OK)
            {
                // The button keeps the full color, while the node stores only the low 24 bits. For
                // example, opaque red, ARGB 0xFFFF0000, is stored as 0xFF0000.
                btnSelectColor.BackColor = dlgColor.Color;
                ((SettingTreeNode)tvwSettings.SelectedNode).Value = dlgColor.Color.ToArgb() & 0xFFFFFF;
            }
        }

        /// <summary>
        /// Defines the action of a gesture or a gesture region.
        /// </summary>
        private void btnDefineAction_Click(object sender, EventArgs e)
        {
            // The Action panel is shown only for Action nodes, so the current selection is one.
            DefineAction((SettingTreeNode)tvwSettings.SelectedNode);
        }

        #endregion

        #region Exception List
 
        /// <summary>
        /// Adds a new program name in the exception list.
        /// </summary>
        private void btnAddProgramName_Click(object sender, EventArgs e)
        {
            // An entry is added only on OK, and the typed name is passed to AddException
            // unchanged.
            AddProgramName program = new AddProgramName();
            if (program.ShowDialog() == DialogResult.OK)
            {
                AddException(program.ProgramName);
            }
        }

        /// <summary>
        /// Adds a new window title in the exception list.
        /// </summary>
        private void btnAddWindowTitle_Click(object sender, EventArgs e)
        {
            // Same flow as adding a program name; a window title becomes an exception entry in the
            // same way.
            AddWindowTitle window = new AddWindowTitle();
            if (window.ShowDialog() == DialogResult.OK)
            {
                AddException(window.WindowTitle);
            }
        }

        /// <summary>
        /// Removes the exception in which the application is listed.
        /// </summary>
        private void btnRemoveAppSettings_Click(object sender, EventArgs e)
        {
            // Deletes immediately rather than at save time. It removes the whole AppConfig subkey
            // named by the entry's Description, with all its values, and then the tree node.
            if (MessageBox.Show(FTouchSL.Properties.Resources.ConfirmationDeleteAppSettings,
                FTouchSL.Properties.Resources.Confirmation,
                MessageBoxButtons.YesNo,
                MessageBoxIcon.Question,
                MessageBoxDefaultButton.Button1) == DialogResult.Yes)
            {
                Microsoft.Win32.Registry.LocalMachine.DeleteSubKeyTree(@"Software\FTouchSL\AppConfig\" + ((SettingTreeNode)tvwSettings.SelectedNode).Description);
                tvwSettings.SelectedNode.Remove();
            }
        }

        #endregion

        #region Gesture and Active Corner Action Lists

        /// <summary>
        /// Shows a list of gestures and active corners that don't have actions and
        /// lets the user select a gesture or corner.
        /// </summary>
        private void btnAddAction_Click(object sender, EventArgs e)
        {
            // Both submenus are rebuilt on every click. Entries for gestures and corners that
            // already have an action are then removed, so only unassigned ones can be picked.
            mnuGestures.MenuItems.Clear();
            mnuActiveCorners.MenuItems.Clear();

            // The menu text is the only link to mnuAddAction_Click, which maps the clicked text
            // back to a value name. The text here and there must come from the same resource
            // strings.
            MenuItem mnuDownSlide = new MenuItem();
            mnuDownSlide.Text = FTouchSL.Properties.Resources.DownSlide;
            mnuDownSlide.Click += new EventHandler(mnuAddAction_Click);
            mnuGestures.MenuItems.Add(mnuDownSlide);

            MenuItem mnuDownLeftSlide = new MenuItem();
            mnuDownLeftSlide.Text = FTouchSL.Properties.Resources.DownLeftSlide;
            mnuDownLeftSlide.Click += new EventHandler(mnuAddAction_Click);
            mnuGestures.MenuItems.Add(mnuDownLeftSlide);

            MenuItem mnuDownRightSlide = new MenuItem();
            mnuDownRightSlide.Text = FTouchSL.Properties.Resources.DownRightSlide;
            mnuDownRightSlide.Click += new EventHandler(mnuAddAction_Click);
            mnuGestures.MenuItems.Add(mnuDownRightSlide);

            MenuItem mnuUpLeftSlide = new MenuItem();
            mnuUpLeftSlide.Text = FTouchSL.Properties.Resources.UpLeftSlide;
            mnuUpLeftSlide.Click += new EventHandler(mnuAddAction_Click);
            mnuGestures.MenuItems.Add(mnuUpLeftSlide);

            MenuItem mnuUpRightSlide = new MenuItem();
            mnuUpRightSlide.Text = FTouchSL.Properties.Resources.UpRightSlide;
            mnuUpRightSlide.Click += new EventHandler(mnuAddAction_Click);
            mnuGestures.MenuItems.Add(mnuUpRightSlide);

            MenuItem mnuUpSlide = new MenuItem();
            mnuUpSlide.Text = FTouchSL.Properties.Resources.UpSlide;
            mnuUpSlide.Click += new EventHandler(mnuAddAction_Click);
            mnuGestures.MenuItems.Add(mnuUpSlide);

            MenuItem mnuRightSlide = new MenuItem();
            mnuRightSlide.Text = FTouchSL.Properties.Resources.RightSlide;
            mnuRightSlide.Click += new EventHandler(mnuAddAction_Click);
            mnuGestures.MenuItems.Add(mnuRightSlide);

            MenuItem mnuLeftSlide = new MenuItem();
            mnuLeftSlide.Text = FTouchSL.Properties.Resources.LeftSlide;
            mnuLeftSlide.Click += new EventHandler(mnuAddAction_Click);
            mnuGestures.MenuItems.Add(mnuLeftSlide);

            MenuItem mnuTopLeft = new MenuItem();
            mnuTopLeft.Text = FTouchSL.Properties.Resources.TopLeft;
            mnuTopLeft.Click += new EventHandler(mnuAddAction_Click);
            mnuActiveCorners.MenuItems.Add(mnuTopLeft);

            MenuItem mnuTopRight = new MenuItem();
            mnuTopRight.Text = FTouchSL.Properties.Resources.TopRight;
            mnuTopRight.Click += new EventHandler(mnuAddAction_Click);
            mnuActiveCorners.MenuItems.Add(mnuTopRight);

            MenuItem mnuBottomLeft = new MenuItem();
            mnuBottomLeft.Text = FTouchSL.Properties.Resources.BottomLeft;
            mnuBottomLeft.Click += new EventHandler(mnuAddAction_Click);
            mnuActiveCorners.MenuItems.Add(mnuBottomLeft);

            MenuItem mnuBottomRight = new MenuItem();
            mnuBottomRight.Text = FTouchSL.Properties.Resources.BottomRight;
            mnuBottomRight.Click += new EventHandler(mnuAddAction_Click);
            mnuActiveCorners.MenuItems.Add(mnuBottomRight);

            // The selection is an application entry whose children are, in order, visual
            // notification, scrolling, gestures and active corners. Index 2 therefore holds
            // gesture actions and index 3 corner actions.
            foreach (SettingTreeNode node in tvwSettings.SelectedNode.Nodes[2].Nodes)
            {
                // Value names and labels pair as in ReadSettings: UpDownAction is the down slide,
                // DownUpAction the up slide, LeftRightAction the right slide and RightLeftAction
                // the left slide.
                switch (node.ValueName)
                {
                    case "UpDownAction":
                        mnuGestures.MenuItems.Remove(mnuDownSlide);
                        break;

                    case "DownLeftSlideAction":
                        mnuGestures.MenuItems.Remove(mnuDownLeftSlide);
                        break;

                    case "DownRightSlideAction":
                        mnuGestures.MenuItems.Remove(mnuDownRightSlide);
                        break;

                    case "DownUpAction":
                        mnuGestures.MenuItems.Remove(mnuUpSlide);
                        break;

                    case "UpLeftSlideAction":
                        mnuGestures.MenuItems.Remove(mnuUpLeftSlide);
                        break;

                    case "UpRightSlideAction":
                        mnuGestures.MenuItems.Remove(mnuUpRightSlide);
                        break;

                    case "LeftRightAction":
                        mnuGestures.MenuItems.Remove(mnuRightSlide);
                        break;

                    case "RightLeftAction":
                        mnuGestures.MenuItems.Remove(mnuLeftSlide);
                        break;
                }
            }

            // Corner actions are filtered the same way, using the active corners child at index 3.
            foreach (SettingTreeNode node in tvwSettings.SelectedNode.Nodes[3].Nodes)
            {
                switch (node.ValueName)
                {
                    case "TopLeftAction":
                        mnuActiveCorners.MenuItems.Remove(mnuTopLeft);
                        break;

                    case "TopRightAction":
                        mnuActiveCorners.MenuItems.Remove(mnuTopRight);
                        break;

                    case "BottomLeftAction":
                        mnuActiveCorners.MenuItems.Remove(mnuBottomLeft);
                        break;

                    case "BottomRightAction":
                        mnuActiveCorners.MenuItems.Remove(mnuBottomRight);
                        break;
                }
            }
            
            // Drops the menu just below the button. The two submenu headers appear even when every
            // entry has been removed.
            mnuActions.Show(btnAddAction, new Point(0, btnAddAction.Height));
        }

        /// <summary>
        /// Shows a list of gestures and active corners which have actions and lets
        /// the user delete the action by selecting a gesture or corner.
        /// </summary>
        private void btnDeleteAction_Click(object sender, EventArgs e)
        {
            // The inverse of the add menu: items are created only for gestures and corners that
            // already have an action node.
            mnuGestures.MenuItems.Clear();
            mnuActiveCorners.MenuItems.Clear();

            // Indexes 2 and 3 rely on the child order built by ReadSettings and AddException.
            foreach (SettingTreeNode node in tvwSettings.SelectedNode.Nodes[2].Nodes)
            {
                switch (node.ValueName)
                {
                    case "UpDownAction":
                        // Each item is wired to mnuDeleteAction_Click, which recognises it again
                        // by its text.
                        MenuItem mnuDownSlide = new MenuItem();
                        mnuDownSlide.Text = FTouchSL.Properties.Resources.DownSlide;
                        mnuDownSlide.Click += new EventHandler(mnuDeleteAction_Click);
                        mnuGestures.MenuItems.Add(mnuDownSlide);
                        break;
                    case "DownLeftSlideAction":
                        MenuItem mnuDownLeftSlide = new MenuItem();
                        mnuDownLeftSlide.Text = FTouchSL.Properties.Resources.DownLeftSlide;
                        mnuDownLeftSlide.Click += new EventHandler(mnuDeleteAction_Click);
                        mnuGestures.MenuItems.Add(mnuDownLeftSlide);
                        break;
                    case "DownRightSlideAction":
                        MenuItem mnuDownRightSlide = new MenuItem();
                        mnuDownRightSlide.Text = FTouchSL.Properties.Resources.DownRightSlide;
                        mnuDownRightSlide.Click += new EventHandler(mnuDeleteAction_Click);
                        mnuGestures.MenuItems.Add(mnuDownRightSlide);
                        break;
                    case "DownUpAction":
                        MenuItem mnuUpSlide = new MenuItem();
                        mnuUpSlide.Text = FTouchSL.Properties.Resources.UpSlide;
                        mnuUpSlide.Click += new EventHandler(mnuDeleteAction_Click);
                        mnuGestures.MenuItems.Add(mnuUpSlide);
                        break;
                    case "UpLeftSlideAction":
                        MenuItem mnuUpLeftSlide = new MenuItem();
                        mnuUpLeftSlide.Text = FTouchSL.Properties.Resources.UpLeftSlide;
                        mnuUpLeftSlide.Click += new EventHandler(mnuDeleteAction_Click);
                        mnuGestures.MenuItems.Add(mnuUpLeftSlide);
                        break;
                    case "UpRightSlideAction":
                        MenuItem mnuUpRightSlide = new MenuItem();
                        mnuUpRightSlide.Text = FTouchSL.Properties.Resources.UpRightSlide;
                        mnuUpRightSlide.Click += new EventHandler(mnuDeleteAction_Click);
                        mnuGestures.MenuItems.Add(mnuUpRightSlide);
                        break;
                    case "LeftRightAction":
                        MenuItem mnuRightSlide = new MenuItem();
                        mnuRightSlide.Text = FTouchSL.Properties.Resources.RightSlide;
                        mnuRightSlide.Click += new EventHandler(mnuDeleteAction_Click);
                        mnuGestures.MenuItems.Add(mnuRightSlide);
                        break;

                    case "RightLeftAction":
                        MenuItem mnuLeftSlide = new MenuItem();
                        mnuLeftSlide.Text = FTouchSL.Properties.Resources.LeftSlide;
                        mnuLeftSlide.Click += new EventHandler(mnuDeleteAction_Click);
                        mnuGestures.MenuItems.Add(mnuLeftSlide);
                        break;
                }
            }

            // Corner items are built the same way from the active corners child.
            foreach (SettingTreeNode node in tvwSettings.SelectedNode.Nodes[3].Nodes)
            {
                switch (node.ValueName)
                {
                    case "TopLeftAction":
                        MenuItem mnuTopLeft = new MenuItem();
                        mnuTopLeft.Text = FTouchSL.Properties.Resources.TopLeft;
                        mnuTopLeft.Click += new EventHandler(mnuDeleteAction_Click);
                        mnuActiveCorners.MenuItems.Add(mnuTopLeft);
                        break;

                    case "TopRightAction":
                        MenuItem mnuTopRight = new MenuItem();
                        mnuTopRight.Text = FTouchSL.Properties.Resources.TopRight;
                        mnuTopRight.Click += new EventHandler(mnuDeleteAction_Click);
                        mnuActiveCorners.MenuItems.Add(mnuTopRight);
                        break;

                    case "BottomLeftAction":
                        MenuItem mnuBottomLeft = new MenuItem();
                        mnuBottomLeft.Text = FTouchSL.Properties.Resources.BottomLeft;
                        mnuBottomLeft.Click += new EventHandler(mnuDeleteAction_Click);
                        mnuActiveCorners.MenuItems.Add(mnuBottomLeft);
                        break;

                    case "BottomRightAction":
                        MenuItem mnuBottomRight = new MenuItem();
                        mnuBottomRight.Text = FTouchSL.Properties.Resources.BottomRight;
                        mnuBottomRight.Click += new EventHandler(mnuDeleteAction_Click);
                        mnuActiveCorners.MenuItems.Add(mnuBottomRight);
                        break;
                }
            }

            // Shown below the Delete button; with no actions defined, only the empty submenu
            // headers appear.
            mnuActions.Show(btnDeleteAction, new Point(0, btnDeleteAction.Height));
        }

        /// <summary>
        /// Adds the selected action to the selected gesture. Initializes the gesture
        /// with the default settings and invokes the DefineAction dialog.
        /// </summary>
        private void mnuAddAction_Click(object sender, EventArgs e)
        {
            // Maps the clicked label to three things: a registry value name, the number pair used
            // for its node, and the category's child index (2 for gestures, 3 for active corners).
            // An unrecognised label returns without changing anything.
            string strValueName;
            int nActionId;
            int nCategory;

            if (((MenuItem)sender).Text == FTouchSL.Properties.Resources.DownSlide)
            {
                strValueName = "UpDownAction";
                nActionId = 11;
                nCategory = 2;
            }
            else if (((MenuItem)sender).Text == FTouchSL.Properties.Resources.DownLeftSlide)
            {
                strValueName = "DownLeftSlideAction";
                nActionId = 20;
                nCategory = 2;
            }
            else if (((MenuItem)sender).Text == FTouchSL.Properties.Resources.DownRightSlide)
            {
                strValueName = "DownRightSlideAction";
                nActionId = 21;
                nCategory = 2;
            }
            else if (((MenuItem)sender).Text == FTouchSL.Properties.Resources.UpSlide)
            {
                strValueName = "DownUpAction";
                nActionId = 12;
                nCategory = 2;
            }
            else if (((MenuItem)sender).Text == FTouchSL.Properties.Resources.UpLeftSlide)
            {
                strValueName = "UpLeftSlideAction";
                nActionId = 22;
                nCategory = 2;
            }
            else if (((MenuItem)sender).Text == FTouchSL.Properties.Resources.UpRightSlide)
            {
                strValueName = "UpRightSlideAction";
                nActionId = 23;
                nCategory = 2;
            }
            else if (((MenuItem)sender).Text == FTouchSL.Properties.Resources.RightSlide)
            {
                strValueName = "LeftRightAction";
                nActionId = 13;
                nCategory = 2;
            }
            else if (((MenuItem)sender).Text == FTouchSL.Properties.Resources.LeftSlide)
            {
                strValueName = "RightLeftAction";
                nActionId = 14;
                nCategory = 2;
            }
            else if (((MenuItem)sender).Text == FTouchSL.Properties.Resources.TopLeft)
            {
                strValueName = "TopLeftAction";
                nActionId = 16;
                nCategory = 3;
            }
            else if (((MenuItem)sender).Text == FTouchSL.Properties.Resources.TopRight)
            {
                strValueName = "TopRightAction";
                nActionId = 17;
                nCategory = 3;
            }
            else if (((MenuItem)sender).Text == FTouchSL.Properties.Resources.BottomLeft)
            {
                strValueName = "BottomLeftAction";
                nActionId = 18;
                nCategory = 3;
            }
            else if (((MenuItem)sender).Text == FTouchSL.Properties.Resources.BottomRight)
            {
                strValueName = "BottomRightAction";
                nActionId = 19;
                nCategory = 3;
            }
            else
                return;

            ((SettingTreeNode)tvwSettings.SelectedNode.Nodes[nCategory]).Value = 0;

            // The line above sets the category's Disable flag to 0, so adding an action also
            // enables gestures or corners for this application. The new node lives under the
            // entry's AppConfig subkey, named by its Description, and starts at value 0 with the
            // same number pair ReadSettings uses.
            SettingTreeNode node = new SettingTreeNode(((MenuItem)sender).Text,
                ValueType.Action,
                0,
                keyAppConfig + "\\" + ((SettingTreeNode)tvwSettings.SelectedNode).Description,
                strValueName,
                nActionId,
                nActionId);

            // Selecting the new node makes it the target of the change handlers before the dialog
            // opens.
            tvwSettings.SelectedNode.Nodes[nCategory].Nodes.Add(node);
            tvwSettings.SelectedNode = node;

            // If the dialog is cancelled, the node keeps value 0 and has no child settings.
            DefineAction(node);
        }

        /// <summary>
        /// Deletes the action of the gesture or active corner corresponding to the
        /// menu item selected.
        /// </summary>
        private void mnuDeleteAction_Click(object sender, EventArgs e)
        {
            // The prefix removes every value whose name starts with it. For example, UpDown clears
            // UpDownAction together with UpDownAppPath, UpDownKeyCode and the other names
            // ReadAction derives from it.
            string gestureOrCorner;
            int category;

            if (((MenuItem)sender).Text == FTouchSL.Properties.Resources.DownSlide)
            {
                gestureOrCorner = "UpDown";
                category = 2;
            }
            else if (((MenuItem)sender).Text == FTouchSL.Properties.Resources.DownLeftSlide)
            {
                gestureOrCorner = "DownLeftSlide";
                category = 2;
            }
            else if (((MenuItem)sender).Text == FTouchSL.Properties.Resources.DownRightSlide)
            {
                gestureOrCorner = "DownRightSlide";
                category = 2;
            }
            else if (((MenuItem)sender).Text == FTouchSL.Properties.Resources.UpSlide)
            {
                gestureOrCorner = "DownUp";
                category = 2;
            }
            else if (((MenuItem)sender).Text == FTouchSL.Properties.Resources.UpLeftSlide)
            {
                gestureOrCorner = "UpLeftSlide";
                category = 2;
            }
            else if (((MenuItem)sender).Text == FTouchSL.Properties.Resources.UpRightSlide)
            {
                gestureOrCorner = "UpRightSlide";
                category = 2;
            }
            else if (((MenuItem)sender).Text == FTouchSL.Properties.Resources.RightSlide)
            {
                gestureOrCorner = "LeftRight";
                category = 2;
            }
            else if (((MenuItem)sender).Text == FTouchSL.Properties.Resources.LeftSlide)
            {
                gestureOrCorner = "RightLeft";
                category = 2;
            }
            else if (((MenuItem)sender).Text == FTouchSL.Properties.Resources.TopLeft)
            {
                gestureOrCorner = "TopLeft";
                category = 3;
            }
            else if (((MenuItem)sender).Text == FTouchSL.Properties.Resources.TopRight)
            {
                gestureOrCorner = "TopRight";
                category = 3;
            }
            else if (((MenuItem)sender).Text == FTouchSL.Properties.Resources.BottomLeft)
            {
                gestureOrCorner = "BottomLeft";
                category = 3;
            }
            else if (((MenuItem)sender).Text == FTouchSL.Properties.Resources.BottomRight)
            {
                gestureOrCorner = "BottomRight";
                category = 3;
            }
            else
                return;

            // Opened writable so values can be deleted. A null key, as for an entry not yet saved,
            // skips straight to the tree update. The registry change is immediate, not deferred to
            // Closing.
            Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"Software\FTouchSL\AppConfig\" + ((SettingTreeNode)tvwSettings.SelectedNode).Description, true);
            if (key != null)
            {
                foreach (string valueName in key.GetValueNames())
                    if (valueName.StartsWith(gestureOrCorner))
                        key.DeleteValue(valueName);
                key.Close();
            }

            // Removes the first child whose value name has the prefix and stops there.
            foreach (SettingTreeNode node in tvwSettings.SelectedNode.Nodes[category].Nodes)
                if (node.ValueName.StartsWith(gestureOrCorner))
                {
                    node.Remove();
                    break;
                }
        }

        #endregion

        #endregion

        #region Utility Functions

        /// <summary>
        /// Reads the parameter settings from the config database.
        /// </summary>
        private void ReadSettings()
        {
            // The root has no key, so SaveSettings and ExportSettings skip it. Its value says
            // whether FTouchSL was running when the window opened; it is not a stored setting.
            stnFTouchSL = new SettingTreeNode(
                FTouchSL.Properties.Resources.EnableFTouchSL,
                ValueType.Boolean,
                isRunning,
                null,
                null,
                1,
                0);

            // Also keyless: its value is whether the startup shortcut exists, and Closing creates
            // or deletes that shortcut to match it.
            stnEnableAtStartup = new SettingTreeNode(
                FTouchSL.Properties.Resources.EnableAtStartup,
                ValueType.Boolean,
                File.Exists(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Startup), "FTouchSL.lnk")),
                null,
                null,
                1,
                0);
            stnFTouchSL.Nodes.Add(stnEnableAtStartup);

            // From here on, nodes carry a full-hive key and a value name, with the third argument
            // as the default.
            stnFTouchSL.Nodes.Add(new SettingTreeNode(
                FTouchSL.Properties.Resources.Timeout,
                ValueType.Delay,
                defaultTimeout,
                keyGeneralConfig,
                "Timeout",
                2,
                2));

            stnFTouchSL.Nodes.Add(new SettingTreeNode(
                FTouchSL.Properties.Resources.DisableOnSIPActive,
                ValueType.Boolean,
                defaultDisableOnSIPActive,
                keyGeneralConfig,
                "DisableOnSIPActive",
                1,
                0));

            // Visual & Audio Notification
            stnVisualNotification = new SettingTreeNode(
                FTouchSL.Properties.Resources.VisualNotification,
                ValueType.Boolean,
                defaultEnableVisualNotification,
                keyGeneralConfig,
                "EnableVisualNotification",
                1,
                0);
            stnFTouchSL.Nodes.Add(stnVisualNotification);

            stnSound = new SettingTreeNode(
                FTouchSL.Properties.Resources.Sound,
                ValueType.Boolean,
                defaultEnableSound,
                keyGeneralConfig,
                "EnableSound",
                1,
                0);
            stnFTouchSL.Nodes.Add(stnSound);

            // Scrolling
            stnScrolling = new SettingTreeNode(
                FTouchSL.Properties.Resources.Scrolling,
                ValueType.Boolean,
                defaultDisableScrolling,
                keyGeneralConfig,
                "DisableScrolling",
                0,
                1);
            // The stored value is DisableScrolling, so true is shown as Disabled and false as
            // Enabled.
            stnScrolling.TrueValue = FTouchSL.Properties.Resources.Disabled;
            stnScrolling.FalseValue = FTouchSL.Properties.Resources.Enabled;

            // The native-scrolling node is built only when this OEM value exists. Its labels are
            // No for true and Yes for false.
            if (Microsoft.Win32.Registry.GetValue(@"HKEY_LOCAL_MACHINE\Software\OEM\TFLOSettings", "EnableScroll", null) != null)
            {
                stnDisableNativeScrolling = new SettingTreeNode(
                    FTouchSL.Properties.Resources.DisableNativeScrolling,
                    ValueType.Boolean,
                    defaultDisableTouchFLOScrolling,
                    @"HKEY_LOCAL_MACHINE\Software\OEM\TFLOSettings",
                    "EnableScroll",
                    0,
                    1);
                stnDisableNativeScrolling.TrueValue = FTouchSL.Properties.Resources.No;
                stnDisableNativeScrolling.FalseValue = FTouchSL.Properties.Resources.Yes;

                stnScrolling.Nodes.Add(stnDisableNativeScrolling);
            }
            else
                stnDisableNativeScrolling = null;

            stnScrolling.Nodes.Add(new SettingTreeNode(
                FTouchSL.Properties.Resources.EnableKineticScrolling,
                ValueType.Boolean,
                defaultEnableKineticScrolling,
                keyGeneralConfig,
                "EnableKineticScrolling",
                1,
                0));

            // Range node, edited with the track bar, whose limits come from the form's resources.
            stnScrolling.Nodes.Add(new SettingTreeNode(
                FTouchSL.Properties.Resources.KineticScrollingSensitivity,
                ValueType.Range,
                defaultKineticScrollingSensitivity,
                keyGeneralConfig,
                "KineticScrollingSensitivity",
                24,
                24));

            // Scrolling is attached to the root only after its children have been added.
            stnFTouchSL.Nodes.Add(stnScrolling);

            // Gestures
            stnGestures = new SettingTreeNode(
                FTouchSL.Properties.Resources.Gestures,
                ValueType.Boolean,
                defaultDisableGestures,
                keyGeneralConfig,
                "DisableLauncher",
                0,
                1);
            // Stored as DisableLauncher, so the labels are inverted as for Scrolling.
            stnGestures.TrueValue = FTouchSL.Properties.Resources.Disabled;
            stnGestures.FalseValue = FTouchSL.Properties.Resources.Enabled;

            stnGestures.Nodes.Add(new SettingTreeNode(
                FTouchSL.Properties.Resources.GestureTimeout,
                ValueType.Delay,
                defaultGestureTimeout,
                keyGeneralConfig,
                "GestureTimeout",
                2,
                2));

            // Group node with no key of its own. btnDefineDimensions_Click expects its four
            // children in the order added below.
            SettingTreeNode stnLaunchZone = new SettingTreeNode(
                FTouchSL.Properties.Resources.LaunchZoneDimensions,
                ValueType.Dimensions,
                null,
                null,
                null,
                10,
                10);
            stnLaunchZone.Nodes.Add(new SettingTreeNode(
                FTouchSL.Properties.Resources.LeftWidth,
                ValueType.Size,
                defaultLaunchZoneLeftWidth,
                keyGeneralConfig,
                "LaunchZoneLeftWidth",
                3,
                3));
            stnLaunchZone.Nodes.Add(new SettingTreeNode(
                FTouchSL.Properties.Resources.RightWidth,
                ValueType.Size,
                defaultLaunchZoneRightWidth,
                keyGeneralConfig,
                "LaunchZoneRightWidth",
                3,
                3));
            stnLaunchZone.Nodes.Add(new SettingTreeNode(
                FTouchSL.Properties.Resources.TopHeight,
                ValueType.Size,
                defaultLaunchZoneTopHeight,
                keyGeneralConfig,
                "LaunchZoneTopHeight",
                3,
                3));
            stnLaunchZone.Nodes.Add(new SettingTreeNode(
                FTouchSL.Properties.Resources.BottomHeight,
                ValueType.Size,
                defaultLaunchZoneBottomHeight,
                keyGeneralConfig,
                "LaunchZoneBottomHeight",
                3,
                3));
            stnGestures.Nodes.Add(stnLaunchZone);

            // Action nodes start at 0. ReadAction then adds the two child settings that belong to
            // the node's action type.
            SettingTreeNode stnAction = new SettingTreeNode(
                FTouchSL.Properties.Resources.DownSlide,
                ValueType.Action,
                0,
                keyGeneralConfig,
                "UpDownAction",
                11,
                11);
            ReadAction(stnAction);
            stnGestures.Nodes.Add(stnAction);

            stnAction = new SettingTreeNode(
                FTouchSL.Properties.Resources.DownLeftSlide,
                ValueType.Action,
                0,
                keyGeneralConfig,
                "DownLeftSlideAction",
                20,
                20);
            ReadAction(stnAction);
            stnGestures.Nodes.Add(stnAction);

            stnAction = new SettingTreeNode(
                FTouchSL.Properties.Resources.DownRightSlide,
                ValueType.Action,
                0,
                keyGeneralConfig,
                "DownRightSlideAction",
                21,
                21);
            ReadAction(stnAction);
            stnGestures.Nodes.Add(stnAction);			

            stnAction = new SettingTreeNode(
                FTouchSL.Properties.Resources.UpSlide,
                ValueType.Action,
                0,
                keyGeneralConfig,
                "DownUpAction",
                12,
                12);
            ReadAction(stnAction);
            stnGestures.Nodes.Add(stnAction);

            stnAction = new SettingTreeNode(
                FTouchSL.Properties.Resources.UpLeftSlide,
                ValueType.Action,
                0,
                keyGeneralConfig,
                "UpLeftSlideAction",
                22,
                22);
            ReadAction(stnAction);
            stnGestures.Nodes.Add(stnAction);
			
            stnAction = new SettingTreeNode(
                FTouchSL.Properties.Resources.UpRightSlide,
                ValueType.Action,
                0,
                keyGeneralConfig,
                "UpRightSlideAction",
                23,
                23);
            ReadAction(stnAction);
            stnGestures.Nodes.Add(stnAction);			

            stnAction = new SettingTreeNode(
                FTouchSL.Properties.Resources.RightSlide,
                ValueType.Action,
                0,
                keyGeneralConfig,
                "LeftRightAction",
                13,
                13);
            ReadAction(stnAction);
            stnGestures.Nodes.Add(stnAction);

            stnAction = new SettingTreeNode(
                FTouchSL.Properties.Resources.LeftSlide,
                ValueType.Action,
                0,
                keyGeneralConfig,
                "RightLeftAction",
                14,
                14);
            ReadAction(stnAction);
            stnGestures.Nodes.Add(stnAction);			

            // Gestures joins the root after its timeout, launch zone and every gesture action have
            // been attached.
            stnFTouchSL.Nodes.Add(stnGestures);

            // Corners actions
            stnActiveCorners = new SettingTreeNode(
                FTouchSL.Properties.Resources.ActiveCorners,
                ValueType.Boolean,
                defaultDisableActiveCorners,
                keyGeneralConfig,
                "DisableActiveCorners",
                0,
                1);
            // Active corners also sets explicit image indexes for each state, unlike the other
            // Disable-flag nodes.
            stnActiveCorners.TrueValue = FTouchSL.Properties.Resources.Disabled;
            stnActiveCorners.TrueImageIndex = 0;
            stnActiveCorners.FalseValue = FTouchSL.Properties.Resources.Enabled;
            stnActiveCorners.FalseImageIndex = 1;

            // Delay
            stnActiveCorners.Nodes.Add(new SettingTreeNode(
                FTouchSL.Properties.Resources.Delay,
                ValueType.Delay,
                defaultActiveCornerDelay,
                keyGeneralConfig,
                "ActiveCornerDelay",
                2,
                2));
            
            // Keyless group; btnDefineDimensions_Click reads its width child at index 0 and its
            // height child at index 1.
            SettingTreeNode stnActiveCornerDimensions = new SettingTreeNode(
                FTouchSL.Properties.Resources.ActiveCornerDimensions,
                ValueType.Dimensions,
                null,
                null,
                null,
                15,
                15);
            stnActiveCornerDimensions.Nodes.Add(new SettingTreeNode(
                FTouchSL.Properties.Resources.Width,
                ValueType.Size,
                defaultActiveCornerWidth,
                keyGeneralConfig,
                "ActiveCornerWidth",
                3,
                3));
            stnActiveCornerDimensions.Nodes.Add(new SettingTreeNode(
                FTouchSL.Properties.Resources.Height,
                ValueType.Size,
                defaultActiveCornerHeight,
                keyGeneralConfig,
                "ActiveCornerHeight",
                3,
                3));
            stnActiveCorners.Nodes.Add(stnActiveCornerDimensions);

            stnAction = new SettingTreeNode(
                FTouchSL.Properties.Resources.TopLeft,
                ValueType.Action,
                0,
                keyGeneralConfig,
                "TopLeftAction",
                16,
                16);
            ReadAction(stnAction);
            stnActiveCorners.Nodes.Add(stnAction);

            stnAction = new SettingTreeNode(
                FTouchSL.Properties.Resources.TopRight,
                ValueType.Action,
                0,
                keyGeneralConfig,
                "TopRightAction",
                17,
                17);
            ReadAction(stnAction);
            stnActiveCorners.Nodes.Add(stnAction);

            stnAction = new SettingTreeNode(
                FTouchSL.Properties.Resources.BottomLeft,
                ValueType.Action,
                0,
                keyGeneralConfig,
                "BottomLeftAction",
                18,
                18);
            ReadAction(stnAction);
            stnActiveCorners.Nodes.Add(stnAction);

            stnAction = new SettingTreeNode(
                FTouchSL.Properties.Resources.BottomRight,
                ValueType.Action,
                0,
                keyGeneralConfig,
                "BottomRightAction",
                19,
                19);
            ReadAction(stnAction);
            stnActiveCorners.Nodes.Add(stnAction);
            
            // Active corners joins the root after its delay, dimensions and four corner actions.
            stnFTouchSL.Nodes.Add(stnActiveCorners);

            // Exceptions
            stnExceptions = new SettingTreeNode(
                FTouchSL.Properties.Resources.Exceptions,
                ValueType.Exceptions,
                null,
                null,
                null,
                7,
                7);

            // Each subkey of AppConfig is one exception entry, named after the subkey.
            Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"Software\FTouchSL\AppConfig");

            if (key != null)
            {
                foreach (string subKeyName in key.GetSubKeyNames())
                {
                    // An entry's three flags default to the global values read above, so the
                    // general nodes must be built before this loop.
                    SettingTreeNode stnExcScrolling = new SettingTreeNode(FTouchSL.Properties.Resources.Scrolling,
                        ValueType.Boolean,
                        stnScrolling.Value,
                        keyAppConfig + "\\" + subKeyName,
                        "DisableScrolling",
                        0,
                        1);
                    stnExcScrolling.TrueValue = FTouchSL.Properties.Resources.Disabled;
                    stnExcScrolling.FalseValue = FTouchSL.Properties.Resources.Enabled;

                    SettingTreeNode stnExcGestures = new SettingTreeNode(FTouchSL.Properties.Resources.Gestures,
                        ValueType.Boolean,
                        stnGestures.Value,
                        keyAppConfig + "\\" + subKeyName,
                        "DisableLauncher",
                        0,
                        1);
                    stnExcGestures.TrueValue = FTouchSL.Properties.Resources.Disabled;
                    stnExcGestures.FalseValue = FTouchSL.Properties.Resources.Enabled;

                    SettingTreeNode stnExcActiveCorners = new SettingTreeNode(FTouchSL.Properties.Resources.ActiveCorners,
                        ValueType.Boolean,
                        stnActiveCorners.Value,
                        keyAppConfig + "\\" + subKeyName,
                        "DisableActiveCorners",
                        0,
                        1);
                    stnExcActiveCorners.TrueValue = FTouchSL.Properties.Resources.Disabled;
                    stnExcActiveCorners.FalseValue = FTouchSL.Properties.Resources.Enabled;


                     // Only action values present in the subkey get nodes. Gesture actions go
                     // under the entry's gestures node and corner actions under its active corners
                     // node.
                     Microsoft.Win32.RegistryKey subKey = key.OpenSubKey(subKeyName);
                    if (subKey != null)
                    {
                        foreach (string valueName in subKey.GetValueNames())
                        {
                            switch (valueName)
                            {
                                case "UpDownAction":
                                    SettingTreeNode stnDownSlideGstAct = new SettingTreeNode(
                                        FTouchSL.Properties.Resources.DownSlide,
                                        ValueType.Action,
                                        0,
                                        keyAppConfig + "\\" + subKeyName,
                                        "UpDownAction",
                                        11,
                                        11);
                                    ReadAction(stnDownSlideGstAct);
                                    stnExcGestures.Nodes.Add(stnDownSlideGstAct);
                                    break;

                                case "DownLeftSlideAction":
                                    SettingTreeNode stnDownLeftSlideGstAct = new SettingTreeNode(
                                        FTouchSL.Properties.Resources.DownLeftSlide,
                                        ValueType.Action,
                                        0,
                                        keyAppConfig + "\\" + subKeyName,
                                        "DownLeftSlideAction",
                                        20,
                                        20);
                                    ReadAction(stnDownLeftSlideGstAct);
                                    stnExcGestures.Nodes.Add(stnDownLeftSlideGstAct);
                                    break;

                                case "DownRightSlideAction":
                                    SettingTreeNode stnDownRightSlideGstAct = new SettingTreeNode(
                                        FTouchSL.Properties.Resources.DownRightSlide,
                                        ValueType.Action,
                                        0,
                                        keyAppConfig + "\\" + subKeyName,
                                        "DownRightSlideAction",
                                        21,
                                        21);
                                    ReadAction(stnDownRightSlideGstAct);
                                    stnExcGestures.Nodes.Add(stnDownRightSlideGstAct);
                                    break;


                                case "DownUpAction":
                                    SettingTreeNode stnUpSlideGstAct = new SettingTreeNode(
                                        FTouchSL.Properties.Resources.UpSlide,
                                        ValueType.Action,
                                        0,
                                        keyAppConfig + "\\" + subKeyName,
                                        "DownUpAction",
                                        12,
                                        12);
                                    ReadAction(stnUpSlideGstAct);
                                    stnExcGestures.Nodes.Add(stnUpSlideGstAct);
                                    break;

                                case "UpLeftSlideAction":
                                    SettingTreeNode stnUpLeftSlideGstAct = new SettingTreeNode(
                                        FTouchSL.Properties.Resources.UpLeftSlide,
                                        ValueType.Action,
                                        0,
                                        keyAppConfig + "\\" + subKeyName,
                                        "UpLeftSlideAction",
                                        22,
                                        22);
                                    ReadAction(stnUpLeftSlideGstAct);
                                    stnExcGestures.Nodes.Add(stnUpLeftSlideGstAct);
                                    break;

                                case "UpRightSlideAction":
                                    SettingTreeNode stnUpRightSlideGstAct = new SettingTreeNode(
                                        FTouchSL.Properties.Resources.UpRightSlide,
                                        ValueType.Action,
                                        0,
                                        keyAppConfig + "\\" + subKeyName,
                                        "UpRightSlideAction",
                                        23,
                                        23);
                                    ReadAction(stnUpRightSlideGstAct);
                                    stnExcGestures.Nodes.Add(stnUpRightSlideGstAct);
                                    break;

                                case "LeftRightAction":
                                    SettingTreeNode stnRightSlideGstAct = new SettingTreeNode(
                                        FTouchSL.Properties.Resources.RightSlide,
                                        ValueType.Action,
                                        0,
                                        keyAppConfig + "\\" + subKeyName,
                                        "LeftRightAction",
                                        13,
                                        13);
                                    ReadAction(stnRightSlideGstAct);
                                    stnExcGestures.Nodes.Add(stnRightSlideGstAct);
                                    break;

                                case "RightLeftAction":
                                    SettingTreeNode stnLeftSlideGstAct = new SettingTreeNode(
                                        FTouchSL.Properties.Resources.LeftSlide,
                                        ValueType.Action,
                                        0,
                                        keyAppConfig + "\\" + subKeyName,
                                        "RightLeftAction",
                                        14,
                                        14);
                                    ReadAction(stnLeftSlideGstAct);
                                    stnExcGestures.Nodes.Add(stnLeftSlideGstAct);
                                    break;

                                case "TopLeftAction":
                                    SettingTreeNode stnTopLeftCornerAct = new SettingTreeNode(
                                        FTouchSL.Properties.Resources.TopLeft,
                                        ValueType.Action,
                                        0,
                                        keyAppConfig + "\\" + subKeyName,
                                        "TopLeftAction",
                                        16,
                                        16);
                                    ReadAction(stnTopLeftCornerAct);
                                    stnExcActiveCorners.Nodes.Add(stnTopLeftCornerAct);
                                    break;

                                case "TopRightAction":
                                    SettingTreeNode stnTopRightCornerAct = new SettingTreeNode(
                                        FTouchSL.Properties.Resources.TopRight,
                                        ValueType.Action,
                                        0,
                                        keyAppConfig + "\\" + subKeyName,
                                        "TopRightAction",
                                        17,
                                        17);
                                    ReadAction(stnTopRightCornerAct);
                                    stnExcActiveCorners.Nodes.Add(stnTopRightCornerAct);
                                    break;

                                case "BottomLeftAction":
                                    SettingTreeNode stnBottomLeftCornerAct = new SettingTreeNode(FTouchSL.Properties.Resources.BottomLeft,
                                        ValueType.Action,
                                        0,
                                        keyAppConfig + "\\" + subKeyName,
                                        "BottomLeftAction",
                                        18,
                                        18);
                                    ReadAction(stnBottomLeftCornerAct);
                                    stnExcActiveCorners.Nodes.Add(stnBottomLeftCornerAct);
                                    break;

                                case "BottomRightAction":
                                    SettingTreeNode stnBottomRightCornerAct = new SettingTreeNode(FTouchSL.Properties.Resources.BottomRight,
                                        ValueType.Action,
                                        0,
                                        keyAppConfig + "\\" + subKeyName,
                                        "BottomRightAction",
                                        19,
                                        19);
                                    ReadAction(stnBottomRightCornerAct);
                                    stnExcActiveCorners.Nodes.Add(stnBottomRightCornerAct);
                                    break;
                            }
                        }

                        // Closed inside the null check, so only a subkey that actually opened is
                        // closed.
                        subKey.Close();
                    }


                    // The entry's value is true only when all three features are disabled. For
                    // example, DisableScrolling 1, DisableLauncher 1 and DisableActiveCorners 0
                    // give false.
                    SettingTreeNode stnApplication = new SettingTreeNode(subKeyName,
                        ValueType.Application,
                        System.Convert.ToBoolean(stnExcScrolling.Value) &&
                        System.Convert.ToBoolean(stnExcGestures.Value) &&
                        System.Convert.ToBoolean(stnExcActiveCorners.Value),
                        null,
                        null,
                        8,
                        9);

                    // Children are added in the fixed order visual notification, scrolling,
                    // gestures, active corners, because the add and delete action menus index them
                    // by position.
                    stnApplication.Nodes.Add(new SettingTreeNode(FTouchSL.Properties.Resources.VisualNotification,
                        ValueType.Boolean,
                        0,
                        keyAppConfig + "\\" + subKeyName,
                        "EnableVisualNotification",
                        1,
                        0));

                    stnApplication.Nodes.Add(stnExcScrolling);
                    stnApplication.Nodes.Add(stnExcGestures);
                    stnApplication.Nodes.Add(stnExcActiveCorners);

                    stnExceptions.Nodes.Add(stnApplication);
                }

                key.Close();
            }

            // Exceptions is the last child of the root.
            stnFTouchSL.Nodes.Add(stnExceptions);

            // The tree view receives the root only once it is fully built.
            tvwSettings.Nodes.Add(stnFTouchSL);
        }

        /// <summary>
        /// Saves the parameter settings in the registry.
        /// </summary>
        /// <param name="stnNode">First node of the setting tree to be saved in the registry.</param>
        private void SaveSettings(SettingTreeNode stnNode)
        {
            // Keyless nodes are skipped, but their children are still visited, so the recursion
            // reaches every stored value. Nodes removed from the tree are not visited, and nothing
            // is deleted from the registry here.
            if (stnNode.KeyName != null)
            {
                stnNode.SaveValue();
            }

            foreach (SettingTreeNode node in stnNode.Nodes)
            {
                SaveSettings(node);
            }
        }

        /// <summary>
        /// Restores the settings to the default parameters.
        /// </summary>
        /// <param name="stnNode">First node of the settings tree to be restored.</param>
        private void RestoreSettings(SettingTreeNode stnNode)
        {
            // The node itself is always restored, stnExceptions included. The check below only
            // stops descent into the exception entries.
            stnNode.RestoreValue();

            foreach (SettingTreeNode node in stnNode.Nodes)
                if (stnNode != stnExceptions)
                    RestoreSettings(node);
        }

        /// <summary>
        /// Exports the settings in a text file.
        /// </summary>
        /// <param name="stnNode">First node of the settings tree to be exported.</param>
        /// <param name="sw">Stream where to write the setting parameters.</param>
        private void ExportSettings(SettingTreeNode stnNode, StreamWriter sw)
        {
            // String nodes are written as text marked SZ and every other type as a 32-bit integer
            // marked DW. For example, a true boolean becomes 1 and the Timeout default becomes
            // 100. Keyless nodes write nothing, but their children are still exported.
            if (stnNode.KeyName != null)
                sw.WriteLine("{0}\t{1}\t{2}\t{3}",
                    stnNode.KeyName,
                    stnNode.ValueName,
                    stnNode.Type == ValueType.String ? stnNode.Value : System.Convert.ToInt32(stnNode.Value),
                    stnNode.Type == ValueType.String ? "SZ" : "DW");

            foreach (SettingTreeNode node in stnNode.Nodes)
            {
                ExportSettings(node, sw);
            }
        }

        /// <summary>
        /// Display the editing interface according to the setting chosen.
        /// </summary>
        /// <param name="stnNode">Setting tree node selected by the user.</param>
        private void DisplaySetting(SettingTreeNode stnNode)
        {
            // The label shows the node's Description followed by a colon.
            lblDescription.Text = stnNode.Description + ":";
            // Every panel is hidden first, so afterwards exactly one is visible, or none for a
            // type the switch does not handle.
            pnlStringValue.Hide();
            pnlBooleanValue.Hide();
            pnlNumericValue.Hide();
            pnlSound.Hide();
            pnlVibration.Hide();
            pnlRange.Hide();
            pnlDimensions.Hide();
            pnlColor.Hide();
            pnlAction.Hide();
            pnlExceptions.Hide();
            pnlApplication.Hide();
            pnlKeyModifiers.Hide();
            
            switch (stnNode.Type)
            {
                case ValueType.String:
                    // Setting the text raises TextChanged, which writes the same string back to
                    // the node.
                    txtStringValue.Text = System.Convert.ToString(stnNode.Value);
                    pnlStringValue.Show();
                    break;

                case ValueType.Boolean:
                    radTrueValue.Text = stnNode.TrueValue;
                    // Each Checked assignment raises radValue_CheckedChanged, which stores
                    // radTrueValue.Checked. Both therefore store the value that was just read.
                    radTrueValue.Checked = System.Convert.ToBoolean(stnNode.Value);
                    radFalseValue.Text = stnNode.FalseValue;
                    radFalseValue.Checked = !(System.Convert.ToBoolean(stnNode.Value));
                    pnlBooleanValue.Show();
                    break;

                case ValueType.Delay:
                    // Assigning Value raises nudValue_ValueChanged, which stores the number back
                    // as a decimal. Increment is set afterwards, so it affects only later clicks.
                    nudNumericValue.Value = System.Convert.ToUInt32(stnNode.Value);
                    nudNumericValue.Increment = 10;
                    lblUnit.Text = FTouchSL.Properties.Resources.Milliseconds;
                    pnlNumericValue.Show();
                    break;

                case ValueType.Sound:
                    string strSoundFile = System.Convert.ToString(stnNode.Value);

                    txtSoundFile.Text = strSoundFile;
                    // An empty string means sound off.
                    chkEnableSound.Checked = !(strSoundFile==String.Empty);
                    pnlSound.Show();
                    break;

                case ValueType.Vibration:
                    int nVibrateDuration = System.Convert.ToInt32(stnNode.Value);

                    // Zero means off: the spinner shows its minimum of 10 while the unticked box
                    // keeps the stored 0.
                    if (nVibrateDuration == 0)
                    {
                        nudVibrationDuration.Value = nudVibrationDuration.Minimum;
                        chkEnableVibration.Checked = false;
                    }
                    else
                    {
                        // A nonzero duration ticks the box, and its handler stores the spinner
                        // value, the same number just read.
                        nudVibrationDuration.Value = nVibrateDuration;
                        chkEnableVibration.Checked = true;
                    }

                    pnlVibration.Show();
                    break;

                case ValueType.Range:
                    // TrackBar.Value throws if the stored number lies outside the Minimum to
                    // Maximum range taken from resources.
                    tkbRange.Value = System.Convert.ToInt32(stnNode.Value);
                    pnlRange.Show();
                    break;

                case ValueType.Size:
                    // Same spinner as Delay, but in pixels with a step of 1.
                    nudNumericValue.Value = System.Convert.ToUInt32(stnNode.Value);
                    nudNumericValue.Increment = 1;
                    lblUnit.Text = FTouchSL.Properties.Resources.Pixels;
                    pnlNumericValue.Show();
                    break;

                case ValueType.Dimensions:
                    pnlDimensions.Show();
                    break;

                case ValueType.Color:
                    btnSelectColor.BackColor = Color.FromArgb(System.Convert.ToInt32(stnNode.Value));
                    pnlColor.Show();
                    break;

                case ValueType.Action:
                    // Shows the button that opens the editor of the action.
                    pnlAction.Show();

                    break;

                case ValueType.KeyCode:
                    // Key codes reuse the numeric spinner with no unit text.
                    nudNumericValue.Value = System.Convert.ToUInt32(stnNode.Value);
                    nudNumericValue.Increment = 1;
                    lblUnit.Text = String.Empty;
                    pnlNumericValue.Show();
                    break;

                case ValueType.KeyModifiers:
                    // Each checkbox is set from its own bit; for example, mask 6 ticks Ctrl and
                    // Alt. Each assignment raises that checkbox's handler, which recomputes the
                    // mask from the node and leaves bits 0 to 2 unchanged.
                    int keyModifiers = System.Convert.ToInt32(stnNode.Value);
                    chkShift.Checked = ((keyModifiers & (1 << 0)) == (1 << 0));
                    chkCtrl.Checked = ((keyModifiers & (1 << 1)) == (1 << 1));
                    chkAlt.Checked = ((keyModifiers & (1 << 2)) == (1 << 2));
                    pnlKeyModifiers.Show();
                    break;

                // Exception and application nodes show only their buttons; their values are not
                // edited here.
                case ValueType.Exceptions:
                    pnlExceptions.Show();
                    break;

                case ValueType.Application:
                    pnlApplication.Show();
                    break;
            }
        }

        /// <summary>
        /// Reads the action of a gesture or corner and displays the appropriate settings.
        /// </summary>
        /// <param name="stnAction">Tree node corresponding to the action of a gesture or corner.</param>
        private void ReadAction(SettingTreeNode stnAction)
        {
            // Only three action types get child settings; any other action type adds none.
            switch ((ActionType)stnAction.Value)
            {
                case ActionType.LaunchApplication:
                    // Child value names come from the parent's name by replacing Action.
                    // TopLeftAction gives TopLeftAppPath and TopLeftAppParameters, under the same
                    // key. DefineAction relies on the path being child 0, and
                    // mnuDeleteAction_Click relies on the shared prefix.
                    stnAction.Nodes.Add(new SettingTreeNode(FTouchSL.Properties.Resources.ApplicationPath,
                        ValueType.String,
                        string.Empty,
                        stnAction.KeyName,
                        stnAction.ValueName.Replace("Action", "AppPath"),
                        4,
                        4));
                    stnAction.Nodes.Add(new SettingTreeNode(FTouchSL.Properties.Resources.ApplicationParameters,
                        ValueType.String,
                        string.Empty,
                        stnAction.KeyName,
                        stnAction.ValueName.Replace("Action", "AppParameters"),
                        4,
                        4));
                    break;

                case ActionType.SendKey:
                    // The key code goes at index 0 and the modifier mask at index 1, for example
                    // UpDownKeyCode and UpDownKeyModifiers.
                    stnAction.Nodes.Add(new SettingTreeNode(FTouchSL.Properties.Resources.KeyCode,
                        ValueType.KeyCode,
                        0,
                        stnAction.KeyName,
                        stnAction.ValueName.Replace("Action", "KeyCode"),
                        5,
                        5));
                    stnAction.Nodes.Add(new SettingTreeNode(FTouchSL.Properties.Resources.KeyModifiers,
                        ValueType.KeyModifiers,
                        0,
                        stnAction.KeyName,
                        stnAction.ValueName.Replace("Action", "KeyModifiers"),
                        5,
                        5));
                    break;

                case ActionType.ExecutePlugin:
                    // Plugin path at index 0 and parameters at index 1, named in the same way,
                    // such as TopLeftPluginPath.
                    stnAction.Nodes.Add(new SettingTreeNode(FTouchSL.Properties.Resources.PluginPath,
                        ValueType.String,
                        string.Empty,
                        stnAction.KeyName,
                        stnAction.ValueName.Replace("Action", "PluginPath"),
                        6,
                        6));
                    stnAction.Nodes.Add(new SettingTreeNode(FTouchSL.Properties.Resources.PluginParameters,
                        ValueType.String,
                        string.Empty,
                        stnAction.KeyName,
                        stnAction.ValueName.Replace("Action", "PluginParameters"),
                        6,
                        6));
                    break;
            }
        }

        /// <summary>
        /// Invokes the DefineAction dialog and saves the settings.
        /// </summary>
        private void DefineAction(SettingTreeNode stnNode)
        {
            // The dialog is prefilled from the node's current type and its two children, which
            // ReadAction placed at indexes 0 and 1.
            DefineAction dlgDefineAction = new DefineAction(stnNode.Description);
            ActionType action = (ActionType)stnNode.Value;

            switch (action)
            {
                case ActionType.None:
                    dlgDefineAction.ActionType = ActionType.None;
                    break;

                case ActionType.LaunchApplication:
                    dlgDefineAction.ActionType = ActionType.LaunchApplication;
                    dlgDefineAction.ApplicationPath = System.Convert.ToString(((SettingTreeNode)stnNode.Nodes[0]).Value);
                    dlgDefineAction.ApplicationParameters = System.Convert.ToString(((SettingTreeNode)stnNode.Nodes[1]).Value);
                    break;

                case ActionType.SendKey:
                    dlgDefineAction.ActionType = ActionType.SendKey;
                    dlgDefineAction.KeyCode = System.Convert.ToInt32(((SettingTreeNode)stnNode.Nodes[0]).Value);
                    dlgDefineAction.KeyModifiers = System.Convert.ToInt32(((SettingTreeNode)stnNode.Nodes[1]).Value);
                    break;

                case ActionType.ExecutePlugin:
                    dlgDefineAction.ActionType = ActionType.ExecutePlugin;
                    dlgDefineAction.PluginPath = System.Convert.ToString(((SettingTreeNode)stnNode.Nodes[0]).Value);
                    dlgDefineAction.PluginParameters = System.Convert.ToString(((SettingTreeNode)stnNode.Nodes[1]).Value);
                    break;
            }

            // On OK the old children are discarded, rebuilt for the chosen type and filled from
            // the dialog. Rebuilding is needed because each action type has different child value
            // names. Cancelling changes nothing.
            if (dlgDefineAction.ShowDialog() == DialogResult.OK)
            {
                stnNode.Value = dlgDefineAction.ActionType;
                stnNode.Nodes.Clear();
                ReadAction(stnNode);

                switch (dlgDefineAction.ActionType)
                {
                    case ActionType.LaunchApplication:
                        ((SettingTreeNode)stnNode.Nodes[0]).Value = dlgDefineAction.ApplicationPath;
                        ((SettingTreeNode)stnNode.Nodes[1]).Value = dlgDefineAction.ApplicationParameters;
                        break;

                    case ActionType.SendKey:
                        ((SettingTreeNode)stnNode.Nodes[0]).Value = dlgDefineAction.KeyCode;
                        ((SettingTreeNode)stnNode.Nodes[1]).Value = dlgDefineAction.KeyModifiers;
                        break;

                    case ActionType.ExecutePlugin:
                        ((SettingTreeNode)stnNode.Nodes[0]).Value = dlgDefineAction.PluginPath;
                        ((SettingTreeNode)stnNode.Nodes[1]).Value = dlgDefineAction.PluginParameters;
                        break;
                }
            }
        }
        
        /// <summary>
        /// Adds an application name or window title to the exception list.
        /// </summary>
        /// <param name="name">Program name or window title to insert in the exception list.</param>
        private void AddException(string name)
        {
            // A new entry starts with value true and all three Disable flags at 1, which matches
            // how ReadSettings computes an entry's value. Visual notification starts at 0.
            SettingTreeNode stnApplication = new SettingTreeNode(
                name,
                ValueType.Application,
                true,
                null,
                null,
                8,
                9);

            SettingTreeNode stnExcScrolling = new SettingTreeNode(
                FTouchSL.Properties.Resources.Scrolling,
                ValueType.Boolean,
                1,
                keyAppConfig + "\\" + name,
                "DisableScrolling",
                0,
                1);
            stnExcScrolling.TrueValue = FTouchSL.Properties.Resources.Disabled;
            stnExcScrolling.FalseValue = FTouchSL.Properties.Resources.Enabled;

            SettingTreeNode stnExcGestures = new SettingTreeNode(
                FTouchSL.Properties.Resources.Gestures,
                ValueType.Boolean,
                1,
                keyAppConfig + "\\" + name,
                "DisableLauncher",
                0,
                1);
            stnExcGestures.TrueValue = FTouchSL.Properties.Resources.Disabled;
            stnExcGestures.FalseValue = FTouchSL.Properties.Resources.Enabled;

            SettingTreeNode stnExcActiveCorners = new SettingTreeNode(
                FTouchSL.Properties.Resources.ActiveCorners,
                ValueType.Boolean,
                1,
                keyAppConfig + "\\" + name,
                "DisableActiveCorners",
                0,
                1);
            stnExcActiveCorners.TrueValue = FTouchSL.Properties.Resources.Disabled;
            stnExcActiveCorners.FalseValue = FTouchSL.Properties.Resources.Enabled;

            // Children must be added in this order, because the add and delete action menus use
            // indexes 2 and 3.
            stnApplication.Nodes.Add(new SettingTreeNode(
                FTouchSL.Properties.Resources.VisualNotification, 
                ValueType.Boolean, 
                0, 
                keyAppConfig + "\\" + name,
                "EnableVisualNotification",
                1,
                0));
            stnApplication.Nodes.Add(stnExcScrolling);
            stnApplication.Nodes.Add(stnExcGestures);
            stnApplication.Nodes.Add(stnExcActiveCorners);

            // Nothing is written until Closing saves. A name already in the list is not checked
            // for, so a second entry with the same AppConfig subkey path is added and both save to
            // it.
            stnExceptions.Nodes.Add(stnApplication);

            // Selecting the entry raises AfterSelect, which shows its application panel; focus
            // then returns to the tree.
            tvwSettings.SelectedNode = stnApplication;
            tvwSettings.Focus();
        }

        #endregion
    }
}
