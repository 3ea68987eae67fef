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
            Helpers.ClearRegistry();
        }

        SettingTreeNode Select(SettingTreeNode parent, string valueName)
        {
            SettingTreeNode node = parent.Nodes.Cast<SettingTreeNode>().First(n => n.ValueName == valueName);
            Helpers.Field<TreeView>(settings, "tvwSettings").SelectedNode = node;
            return node;
        }

        SettingTreeNode Gesture(string valueName)
        {
            return Select(Helpers.Field<SettingTreeNode>(settings, "stnGestures"), valueName);
        }

        void DefineAction(Action<DefineAction> define)
        {
            Assert.True(Helpers.WhenShown("DefineAction", form => define((DefineAction)form),
                () => Helpers.Call(settings, "btnDefineAction_Click", null, EventArgs.Empty)));
        }

        void Menu(string handler, string file)
        {
            Assert.Null(Helpers.AnswerMessageBox(() => Assert.True(Helpers.ChooseFile(file,
                () => Helpers.Call(settings, handler, null, EventArgs.Empty)))));
        }

        [Fact]
        public void LaunchApplicationActionRefusesEmptyPathAndStoresBrowsedOne()
        {
            string program = typeof(About).Assembly.Location;
            SettingTreeNode downSlide = Gesture("UpDownAction");
            DefineAction(dialog =>
            {
                dialog.ActionType = ActionType.LaunchApplication;
                MenuItem ok = Helpers.Field<MenuItem>(dialog, "mnuOK");
                Assert.Equal("Please enter the path of the application to launch.", Helpers.AnswerMessageBox(ok.PerformClick));
                dialog.ApplicationPath = "/usr/bin/xterm";
                Assert.True(Helpers.ChooseFile(program, () => Helpers.Call(dialog, "btnSelectApplication_Click", null, EventArgs.Empty)));
                Assert.Equal(program, dialog.ApplicationPath);
                dialog.ApplicationParameters = "-e top";
                ok.PerformClick();
            });

            Assert.Equal("Down slide: Launch application", downSlide.Text);
            Assert.Equal("Application path: " + program, downSlide.Nodes[0].Text);
            Assert.Equal("Application parameters: -e top", downSlide.Nodes[1].Text);
        }

        [Fact]
        public void ExportThenImportBringsChangedValuesBack()
        {
            string file = Path.Combine(Path.GetTempPath(), "ftouchsl-roundtrip.fsf");
            File.Delete(file);
            SettingTreeNode notification = Select(Helpers.Field<SettingTreeNode>(settings, "stnFTouchSL"), "EnableVisualNotification");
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
            Helpers.Call(settings, "mnuRestoreDefaults_Click", null, EventArgs.Empty);
            Assert.False(Convert.ToBoolean(notification.Value));
            Menu("mnuImportSettings_Click", file);

            SettingTreeNode stnFTouchSL = Helpers.Field<SettingTreeNode>(settings, "stnFTouchSL");
            Assert.Equal(1, stnFTouchSL.Nodes.Cast<SettingTreeNode>().First(n => n.ValueName == "EnableVisualNotification").Value);
            downSlide = Gesture("UpDownAction");
            Assert.Equal("Down slide: Send key", downSlide.Text);
            Assert.Equal("Key code: 65", downSlide.Nodes[0].Text);
            Assert.Equal("Key modifiers: Ctrl ", downSlide.Nodes[1].Text);
        }

        [Fact]
        public void CancelLeavesRegistryAsItWas()
        {
            settings.Dispose();
            Registry.SetValue(Helpers.Key, "Timeout", 250, RegistryValueKind.DWord);
            Exception failure = null;
            // Run as the program runs it, so Application.Exit ends this form's own message loop.
            Thread thread = new Thread(() =>
            {
                try
                {
                    using (FTouchSLSettings changed = new FTouchSLSettings())
                    {
                        changed.Shown += delegate
                        {
                            Helpers.Field<SettingTreeNode>(changed, "stnFTouchSL").Nodes.Cast<SettingTreeNode>().First(n => n.ValueName == "Timeout").Value = 300m;
                            Helpers.Call(changed, "mnuCancel_Click", null, EventArgs.Empty);
                        };
                        Application.Run(changed);
                    }
                }
                catch (Exception e)
                {
                    failure = e;
                }
            });
            thread.Start();
            thread.Join();
            Assert.Null(failure);
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"Software\FTouchSL\GeneralConfig"))
            {
                Assert.Equal(250, key.GetValue("Timeout"));
                Assert.Null(key.GetValue("GestureTimeout"));
            }
        }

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
            SettingTreeNode launchZone = Select(Helpers.Field<SettingTreeNode>(settings, "stnGestures"), null);
            Assert.True(Helpers.WhenShown("DefineDimensions", form =>
            {
                Drag(form, MouseButtons.Left, new Point(3, 200), new Point(50, 200), new Point(70, 210));
                Drag(form, MouseButtons.Left, new Point(100, 2), new Point(100, 55));
                Helpers.Call(form, "OnMouseMove", new MouseEventArgs(MouseButtons.None, 0, 100, 100, 0));
                Helpers.Call(form, "OnKeyUp", new KeyEventArgs(Keys.F1));
            }, () => Helpers.Call(settings, "btnDefineDimensions_Click", null, EventArgs.Empty)));
            Assert.Equal(new[] { "Left width: 70 pixels", "Right width: 40 pixels", "Top height: 55 pixels", "Bottom height: 40 pixels" },
                launchZone.Nodes.Cast<TreeNode>().Select(n => n.Text));

            SettingTreeNode corners = Select(Helpers.Field<SettingTreeNode>(settings, "stnActiveCorners"), null);
            Assert.True(Helpers.WhenShown("DefineDimensions", form =>
            {
                Drag(form, MouseButtons.Left, new Point(form.Width - 30, form.Height - 20));
                Helpers.Call(form, "OnKeyUp", new KeyEventArgs(Keys.Right));
            }, () => Helpers.Call(settings, "btnDefineDimensions_Click", null, EventArgs.Empty)));
            Assert.Equal("Width: 40 pixels", corners.Nodes[0].Text);
        }
    }
}
