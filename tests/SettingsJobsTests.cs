/*
 * Drives the FTouchSLSettings window through its private controls and handlers, using Helpers to
 * reach fields by reflection and to answer the dialogs and message boxes that handlers open
 * modally. Each test starts with a freshly shown form over a cleared registry, and Dispose clears
 * the registry again. Tests that need values present at load time write the registry first,
 * dispose the shared form and build their own. Selecting a node in tvwSettings binds the matching
 * editor to it, so most steps select a node, change an editor control and then check the node's
 * caption, icon or value, or the registry.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

namespace FTouchSL.Tests
{
    /// <summary>
    /// Jobs of the settings window: defining actions, export and import, cancel.
    /// </summary>
    public class SettingsJobsTests : IDisposable
    {
        /// <summary>
        /// Shown in the constructor so its handlers run against a live window. Several tests
        /// dispose it early and work with their own form instead.
        /// </summary>
        readonly FTouchSLSettings settings;

        public SettingsJobsTests()
        {
            Helpers.ClearRegistry();
            settings = new FTouchSLSettings();
            settings.Show();
        }

        public void Dispose()
        {
            settings.Dispose();
            // Cleared again so that values written by the test or saved by the window do not
            // outlast it.
            Helpers.ClearRegistry();
        }

        /// <summary>
        /// Selecting the node is what switches the window's editor to it. A null valueName picks a
        /// child that has no value name.
        /// </summary>
        SettingTreeNode Select(SettingTreeNode parent, string valueName)
        {
            SettingTreeNode node = Child(parent, valueName);
            Helpers.Field<TreeView>(settings, "tvwSettings").SelectedNode = node;
            return node;
        }

        SettingTreeNode Gesture(string valueName)
        {
            return Select(Helpers.Field<SettingTreeNode>(settings, "stnGestures"), valueName);
        }

        /// <summary>
        /// Clicks Define action and hands the DefineAction dialog to define, which must close it.
        /// The assert fails if the dialog never opened.
        /// </summary>
        void DefineAction(Action<DefineAction> define)
        {
            Assert.True(Helpers.WhenShown("DefineAction", form => define((DefineAction)form),
                () => Helpers.Call(settings, "btnDefineAction_Click", null, EventArgs.Empty)));
        }

        /// <summary>
        /// Runs an export or import handler and answers its file dialog with the file. It asserts
        /// that the dialog opened and that no message box appeared, so a failed write or read would
        /// show up as non-null text.
        /// </summary>
        void Menu(string handler, string file)
        {
            Assert.Null(Helpers.AnswerMessageBox(() => Assert.True(Helpers.ChooseFile(file,
                () => Helpers.Call(settings, handler, null, EventArgs.Empty)))));
        }

        [Fact]
        public void LaunchApplicationActionRefusesEmptyPathAndStoresBrowsedOne()
        {
            // The program's own assembly file is used as a path that surely exists to browse to.
            string program = typeof(About).Assembly.Location;
            // UpDownAction is the gesture captioned Down slide, as the final checks expect.
            SettingTreeNode downSlide = Gesture("UpDownAction");
            DefineAction(dialog =>
            {
                dialog.ActionType = ActionType.LaunchApplication;
                MenuItem ok = Helpers.Field<MenuItem>(dialog, "mnuOK");
                // OK with no path must show this message and leave the dialog open, so the steps
                // below still act on it.
                Assert.Equal("Please enter the path of the application to launch.", Helpers.AnswerMessageBox(ok.PerformClick));
                dialog.ApplicationPath = "/usr/bin/xterm";
                // The typed path is then replaced by browsing, which proves the browse button
                // overwrites ApplicationPath.
                Assert.True(Helpers.ChooseFile(program, () => Helpers.Call(dialog, "btnSelectApplication_Click", null, EventArgs.Empty)));
                Assert.Equal(program, dialog.ApplicationPath);
                dialog.ApplicationParameters = "-e top";
                ok.PerformClick();
            });

            // Closing with OK is expected to caption the gesture Launch application and give it
            // two children, path first and parameters second.
            Assert.Equal("Down slide: Launch application", downSlide.Text);
            Assert.Equal("Application path: " + program, downSlide.Nodes[0].Text);
            Assert.Equal("Application parameters: -e top", downSlide.Nodes[1].Text);
        }

        [Fact]
        public void ExportThenImportBringsChangedValuesBack()
        {
            // A fixed temp file, deleted first so a leftover from an earlier run cannot make the
            // import pass.
            string file = Path.Combine(Path.GetTempPath(), "ftouchsl-roundtrip.fsf");
            File.Delete(file);
            SettingTreeNode notification = Select(Helpers.Field<SettingTreeNode>(settings, "stnFTouchSL"), "EnableVisualNotification");
            // Checking the true radio button while the notification node is selected sets it to
            // true. The restore below expects false, so this change is one the import must undo.
            Helpers.Field<RadioButton>(settings, "radTrueValue").Checked = true;
            SettingTreeNode downSlide = Gesture("UpDownAction");
            DefineAction(dialog =>
            {
                dialog.ActionType = ActionType.SendKey;
                dialog.KeyCode = 65;
                dialog.KeyModifiers = 2;
                Helpers.Field<MenuItem>(dialog, "mnuOK").PerformClick();
            });

            Menu("mnuExportSettings_Click", file);
            // Resetting to defaults between export and import makes the import's effect
            // observable.
            Helpers.Call(settings, "mnuRestoreDefaults_Click", null, EventArgs.Empty);
            Assert.False(Convert.ToBoolean(notification.Value));
            Menu("mnuImportSettings_Click", file);

            // Nodes are fetched anew after the import instead of reusing the earlier references,
            // so the checks read what the tree holds now.
            SettingTreeNode stnFTouchSL = Helpers.Field<SettingTreeNode>(settings, "stnFTouchSL");
            // The imported boolean is expected back as the integer 1.
            Assert.Equal(1, Child(stnFTouchSL, "EnableVisualNotification").Value);
            downSlide = Gesture("UpDownAction");
            Assert.Equal("Down slide: Send key", downSlide.Text);
            Assert.Equal("Key code: 65", downSlide.Nodes[0].Text);
            // Key code 65 with modifiers 2 is expected to read back as Ctrl, keeping the caption's
            // trailing space.
            Assert.Equal("Key modifiers: Ctrl ", downSlide.Nodes[1].Text);
        }

        [Fact]
        public void CancelLeavesRegistryAsItWas()
        {
            // The shared form is closed; this test needs a form that owns its own message loop.
            settings.Dispose();
            // The stored 250 is the baseline that cancel must leave in place.
            Registry.SetValue(Helpers.Key, "Timeout", 250, RegistryValueKind.DWord);
            Exception failure = null;
            // Run as the program runs it, so Application.Exit ends this form's own message loop.
            Thread thread = new Thread(() =>
            {
                try
                {
                    using (FTouchSLSettings changed = new FTouchSLSettings())
                    {
                        // The edit and the cancel run once the form is shown, inside the running
                        // loop. The new value is a decimal, the type a NumericUpDown editor gives.
                        changed.Shown += delegate
                        {
                            Child(Helpers.Field<SettingTreeNode>(changed, "stnFTouchSL"), "Timeout").Value = 300m;
                            Helpers.Call(changed, "mnuCancel_Click", null, EventArgs.Empty);
                        };
                        Application.Run(changed);
                    }
                }
                catch (Exception e)
                {
                    // The exception is kept for the assert after Join, so that the test thread
                    // reports it.
                    failure = e;
                }
            });
            thread.Start();
            // Join returns only after cancel has ended the message loop; otherwise the test hangs
            // here.
            thread.Join();
            Assert.Null(failure);
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"Software\FTouchSL\GeneralConfig"))
            {
                Assert.Equal(250, key.GetValue("Timeout"));
                // Timeout keeps 250 rather than the edited 300, and GestureTimeout was never
                // written, so cancel saved nothing.
                Assert.Null(key.GetValue("GestureTimeout"));
            }
        }

        /// <summary>
        /// Replays a press at the first point, a move to each point and a release at the last one
        /// through the form's protected handlers. The first move lands on the press point itself.
        /// </summary>
        static void Drag(Form form, MouseButtons button, params Point[] points)
        {
            Helpers.Call(form, "OnMouseDown", new MouseEventArgs(button, 1, points[0].X, points[0].Y, 0));
            foreach (Point point in points)
                Helpers.Call(form, "OnMouseMove", new MouseEventArgs(button, 0, point.X, point.Y, 0));
            Helpers.Call(form, "OnMouseUp", new MouseEventArgs(button, 1, points[points.Length - 1].X, points[points.Length - 1].Y, 0));
        }

        [Fact]
        public void DimensionsFollowDragAndKeys()
        {
            // Null picks the child without a value name, the launch zone, whose four children are
            // widths and heights.
            SettingTreeNode launchZone = Select(Helpers.Field<SettingTreeNode>(settings, "stnGestures"), null);
            Assert.True(Helpers.WhenShown("DefineDimensions", form =>
            {
                // The release points give the expected sizes. The drag from the left edge ends at
                // x 70, giving a left width of 70. The drag from the top ends at y 55, giving a
                // top height of 55. The right width stays at 40, since no drag touches it.
                Drag(form, MouseButtons.Left, new Point(3, 200), new Point(50, 200), new Point(70, 210));
                Drag(form, MouseButtons.Left, new Point(100, 2), new Point(100, 55));
                // 10 pixels above the bottom edge of what the form shows.
                Drag(form, MouseButtons.Left, new Point(100, form.ClientSize.Height - 10));
                // A plain move with no button, then releasing F1, must close the dialog with the
                // dragged values kept, as the assertion below expects.
                Helpers.Call(form, "OnMouseMove", new MouseEventArgs(MouseButtons.None, 0, 100, 100, 0));
                Helpers.Call(form, "OnKeyUp", new KeyEventArgs(Keys.F1));
            }, () => Helpers.Call(settings, "btnDefineDimensions_Click", null, EventArgs.Empty)));
            Assert.Equal(new[] { "Left width: 70 pixels", "Right width: 40 pixels", "Top height: 55 pixels", "Bottom height: 10 pixels" },
                launchZone.Nodes.Cast<TreeNode>().Select(n => n.Text));

            // Active corners carry a single width, set here by one press near the bottom right and
            // then the Right key.
            SettingTreeNode corners = Select(Helpers.Field<SettingTreeNode>(settings, "stnActiveCorners"), null);
            Assert.True(Helpers.WhenShown("DefineDimensions", form =>
            {
                Drag(form, MouseButtons.Left, new Point(form.Width - 30, form.Height - 20));
                Helpers.Call(form, "OnKeyUp", new KeyEventArgs(Keys.Right));
            }, () => Helpers.Call(settings, "btnDefineDimensions_Click", null, EventArgs.Empty)));
            Assert.Equal("Width: 40 pixels", corners.Nodes[0].Text);
        }

        [Fact]
        public void ExceptionActionsAddDeleteRemoveAndRestore()
        {
            // An exception for calc.exe is written before the form loads, with scrolling set to 0
            // and a stored Left slide action of 0.
            string key = @"HKEY_LOCAL_MACHINE\Software\FTouchSL\AppConfig\calc.exe";
            Registry.SetValue(key, "DisableScrolling", 0, RegistryValueKind.DWord);
            Registry.SetValue(key, "RightLeftAction", 0, RegistryValueKind.DWord);
            settings.Dispose();
            using (FTouchSLSettings form = new FTouchSLSettings())
            {
                form.Show();
                TreeView tree = Helpers.Field<TreeView>(form, "tvwSettings");
                // Single also asserts that exactly one exception was loaded.
                SettingTreeNode exception = Helpers.Field<SettingTreeNode>(form, "stnExceptions").Nodes.Cast<SettingTreeNode>().Single();
                tree.SelectedNode = exception;
                MenuItem gestures = Helpers.Field<MenuItem>(form, "mnuGestures");
                ContextMenu actions = Helpers.Field<ContextMenu>(form, "mnuActions");

                // Add action pops up the actions menu. PopUp hides it shortly after so that the
                // handler returns, leaving gestures filled with the gestures still free to add.
                Helpers.PopUp(form, actions, () => Helpers.Call(form, "btnAddAction_Click", null, EventArgs.Empty));
                string[] offered = gestures.MenuItems.Cast<MenuItem>().Select(m => m.Text).ToArray();
                // Seven are offered because Left slide is already set for this exception.
                Assert.Equal(7, offered.Length);
                Assert.DoesNotContain("Left slide", offered);
                Assert.True(Helpers.WhenShown("DefineAction", dialog =>
                {
                    ((DefineAction)dialog).ActionType = ActionType.SendKey;
                    ((DefineAction)dialog).KeyCode = 13;
                    Helpers.Field<MenuItem>(dialog, "mnuOK").PerformClick();
                }, () => gestures.MenuItems.Cast<MenuItem>().First(m => m.Text == "Up slide").PerformClick()));
                // Nodes[2] holds the exception's actions; the new Up slide is listed after the
                // stored Left slide.
                Assert.Equal(new[] { "Left slide: No action", "Up slide: Send key" },
                    exception.Nodes[2].Nodes.Cast<TreeNode>().Select(n => n.Text));

                tree.SelectedNode = exception;
                // Delete action reuses the same menu, which now lists the gestures the exception
                // has. Clicking the first entry removes Left slide from both the registry and the
                // tree.
                Helpers.PopUp(form, actions, () => Helpers.Call(form, "btnDeleteAction_Click", null, EventArgs.Empty));
                Assert.Equal(new[] { "Left slide", "Up slide" }, gestures.MenuItems.Cast<MenuItem>().Select(m => m.Text));
                gestures.MenuItems[0].PerformClick();
                Assert.Null(Registry.GetValue(key, "RightLeftAction", null));
                Assert.Equal(new[] { "Up slide: Send key" }, exception.Nodes[2].Nodes.Cast<TreeNode>().Select(n => n.Text));

                SettingTreeNode scrolling = (SettingTreeNode)exception.Nodes[1];
                tree.SelectedNode = scrolling;
                // The popup handler is invoked directly so the menu's enabled state follows the
                // selected node.
                Helpers.Call(form, "mnuContext_Popup", null, EventArgs.Empty);
                Assert.True(Helpers.Field<MenuItem>(form, "mnuRestoreDefault").Enabled);
                Helpers.Field<MenuItem>(form, "mnuRestoreDefault").PerformClick();
                // Restore default must be offered for an exception's setting and must leave it
                // false.
                Assert.False(Convert.ToBoolean(scrolling.Value));

                tree.SelectedNode = exception;
                // Answering Yes must delete the registry key and the exception's node.
                Assert.Equal("Do you want to remove this exception and all its settings?", Helpers.AnswerMessageBox(
                    () => Helpers.Call(form, "btnRemoveAppSettings_Click", null, EventArgs.Empty), DialogResult.Yes));
                Assert.Null(Registry.LocalMachine.OpenSubKey(@"Software\FTouchSL\AppConfig\calc.exe"));
                Assert.Empty(Helpers.Field<SettingTreeNode>(form, "stnExceptions").Nodes);

                tree.SelectedNode = Helpers.Field<SettingTreeNode>(form, "stnScrolling");
                Helpers.Call(form, "mnuContext_Popup", null, EventArgs.Empty);
                // The Scrolling node itself is expected to offer no restore default.
                Assert.False(Helpers.Field<MenuItem>(form, "mnuRestoreDefault").Enabled);
            }
        }

        /// <summary>
        /// Matches ValueName with ==, so null finds a child without one. First throws when nothing
        /// matches, which fails the test.
        /// </summary>
        static SettingTreeNode Child(TreeNode parent, string valueName)
        {
            return parent.Nodes.Cast<SettingTreeNode>().First(n => n.ValueName == valueName);
        }

        [Fact]
        public void EditorsChangeValueCaptionAndIcon()
        {
            // These stored actions make UpDownAction come up with Key code and Key modifiers
            // children, and DownUpAction with an Application path child, as used below.
            Registry.SetValue(Helpers.Key, "UpDownAction", 2, RegistryValueKind.DWord);
            Registry.SetValue(Helpers.Key, "DownUpAction", 1, RegistryValueKind.DWord);
            settings.Dispose();
            using (FTouchSLSettings form = new FTouchSLSettings())
            {
                form.Show();
                TreeView tree = Helpers.Field<TreeView>(form, "tvwSettings");
                SettingTreeNode root = Helpers.Field<SettingTreeNode>(form, "stnFTouchSL");
                SettingTreeNode gestures = Helpers.Field<SettingTreeNode>(form, "stnGestures");
                NumericUpDown number = Helpers.Field<NumericUpDown>(form, "nudNumericValue");
                Label unit = Helpers.Field<Label>(form, "lblUnit");

                SettingTreeNode node = (SettingTreeNode)(tree.SelectedNode = Child(root, "EnableVisualNotification"));
                Helpers.Field<RadioButton>(form, "radTrueValue").Checked = true;
                // Setting it to true is expected to switch the icon index to 1.
                Assert.Equal(1, node.ImageIndex);

                node = (SettingTreeNode)(tree.SelectedNode = Child(root, "Timeout"));
                number.Value = 250;
                Assert.Equal("Timeout: 250 ms", node.Text);
                Assert.Equal("ms", unit.Text);

                // The first child of the launch zone, the gestures' second node, is expected to be
                // Left width.
                node = (SettingTreeNode)(tree.SelectedNode = gestures.Nodes[1].Nodes[0]);
                number.Value = 30;
                Assert.Equal("Left width: 30 pixels", node.Text);

                SettingTreeNode sendKey = Child(gestures, "UpDownAction");
                node = (SettingTreeNode)(tree.SelectedNode = sendKey.Nodes[0]);
                // Key code shows no unit, unlike the ms of Timeout.
                Assert.Equal("", unit.Text);
                number.Value = 66;
                Assert.Equal("Key code: 66", node.Text);
                node = (SettingTreeNode)(tree.SelectedNode = sendKey.Nodes[1]);
                // Clicks go through the protected OnClick handler. Shift then Alt gives each name
                // followed by a space.
                Helpers.Call(Helpers.Field<CheckBox>(form, "chkShift"), "OnClick", EventArgs.Empty);
                Helpers.Call(Helpers.Field<CheckBox>(form, "chkAlt"), "OnClick", EventArgs.Empty);
                Assert.Equal("Key modifiers: Shift Alt ", node.Text);

                node = (SettingTreeNode)(tree.SelectedNode = Child(Helpers.Field<SettingTreeNode>(form, "stnScrolling"), "KineticScrollingSensitivity"));
                // Moving the track bar updates the range caption with the bare number.
                Helpers.Field<TrackBar>(form, "tkbRange").Value = 8;
                Assert.Equal("Kinetic scrolling sensitivity: 8", node.Text);

                node = (SettingTreeNode)(tree.SelectedNode = Child(gestures, "DownUpAction").Nodes[0]);
                // The text editor writes its text straight into the caption.
                Helpers.Field<TextBox>(form, "txtStringValue").Text = "/bin/ls";
                Assert.Equal("Application path: /bin/ls", node.Text);
            }
        }

        [Fact]
        public void ColorSoundAndVibrationEditorsWorkWhenOpened()
        {
            TreeView tree = Helpers.Field<TreeView>(settings, "tvwSettings");
            SettingTreeNode root = Helpers.Field<SettingTreeNode>(settings, "stnFTouchSL");
            // Extra nodes with no registry key are added to reach the vibration, sound and color
            // editors.
            SettingTreeNode vibration = new SettingTreeNode("Vibration", ValueType.Vibration, 0, null, null, 1, 1);
            SettingTreeNode sound = new SettingTreeNode("Sound file", ValueType.Sound, "", null, null, 1, 1);
            SettingTreeNode color = new SettingTreeNode("Color", ValueType.Color, 0x64FF64, null, null, 1, 1);
            root.Nodes.AddRange(new TreeNode[] { vibration, sound, color });

            tree.SelectedNode = vibration;
            // Vibration starts at 0, shown as Disabled, so it is enabled before the duration is
            // set.
            Helpers.Call(Helpers.Field<CheckBox>(settings, "chkEnableVibration"), "OnClick", EventArgs.Empty);
            Helpers.Field<NumericUpDown>(settings, "nudVibrationDuration").Value = 200;
            Assert.Equal("Vibration: 200 ms", vibration.Text);

            tree.SelectedNode = sound;
            Helpers.Call(Helpers.Field<CheckBox>(settings, "chkEnableSound"), "OnClick", EventArgs.Empty);
            Helpers.Field<TextBox>(settings, "txtSoundFile").Text = "alert.wav";
            Assert.Equal("Sound file: alert.wav", sound.Text);

            tree.SelectedNode = color;
            // Blue in 0x64FF64 is cleared through the dialog's blue field, and OK closes it,
            // giving 64FF00.
            Assert.True(Helpers.WhenShown("ColorDialog", dialog =>
            {
                NumericUpDown blue = Helpers.Field<NumericUpDown>(dialog, "nudB");
                blue.Focus();
                blue.Value = 0;
                Helpers.Field<MenuItem>(dialog, "mnuOK").PerformClick();
            }, () => Helpers.Call(settings, "btnSelectColor_Click", null, EventArgs.Empty)));
            Assert.Equal("Color: 64FF00", color.Text);
        }
    }
}
