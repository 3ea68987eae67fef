using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace FTouchSL.Tests
{
    public class FormsTests
    {
        [Fact]
        public void SendKeyOkRefusesATextKeyCodeAndAcceptsANumber()
        {
            using (DefineAction dialog = new DefineAction("Down slide"))
            {
                dialog.ActionType = ActionType.SendKey;
                ComboBox keyCode = Helpers.Field<ComboBox>(dialog, "cboKeyCode");
                MenuItem ok = Helpers.Field<MenuItem>(dialog, "mnuOK");

                keyCode.Text = "abc";
                Assert.Equal("abc is not a valid key code.", Helpers.AnswerMessageBox(ok.PerformClick));
                Assert.NotEqual(DialogResult.OK, dialog.DialogResult);

                keyCode.Text = "65";
                Assert.Null(Helpers.AnswerMessageBox(ok.PerformClick));
                Assert.Equal(DialogResult.OK, dialog.DialogResult);

                // picked from the list, while the list keeps the focus: the text is the key's name.
                keyCode.SelectedItem = Keys.B;
                Assert.Null(Helpers.AnswerMessageBox(ok.PerformClick));
                Assert.Equal((int)Keys.B, dialog.KeyCode);
                keyCode.Text = "67";
                Assert.Equal(67, dialog.KeyCode);
            }
        }

        [Fact]
        public void CaptureKeyKeepsTheReleasedKeyAndCloses()
        {
            using (CaptureKey capture = new CaptureKey())
            using (Timer release = new Timer { Interval = 200 })
            using (Timer giveUp = new Timer { Interval = 5000 })
            {
                // Without a window manager X gives Mono no active window, so SendKeys reaches
                // nothing; the release is raised through the form's KeyUp event instead, while the
                // dialog runs, and giveUp ends a dialog that did not close.
                release.Tick += delegate { release.Stop(); Helpers.Call(capture, "OnKeyUp", new KeyEventArgs(Keys.F1)); };
                giveUp.Tick += delegate { giveUp.Stop(); capture.Close(); };
                release.Start();
                giveUp.Start();
                capture.ShowDialog();

                Assert.True(giveUp.Enabled, "The key release did not close the prompt.");
                Assert.Equal((int)Keys.F1, capture.KeyCode);
            }
        }

        [Fact]
        public void ExecutePluginActionIsStoredAndShownAgain()
        {
            Helpers.ClearRegistry();
            string plugins = Path.Combine(Path.GetDirectoryName(typeof(DefineAction).Assembly.Location), "Plugins");
            string example = Path.Combine(plugins, "Example.dll");
            File.WriteAllText(Path.Combine(plugins, "notaplugin.dll"), "text");
            try
            {
                using (FTouchSLSettings settings = new FTouchSLSettings())
                {
                    settings.Show();
                    SettingTreeNode downSlide = Helpers.Field<SettingTreeNode>(settings, "stnGestures").Nodes.Cast<SettingTreeNode>().First(n => n.ValueName == "UpDownAction");
                    Helpers.Field<TreeView>(settings, "tvwSettings").SelectedNode = downSlide;
                    Assert.True(Helpers.WhenShown("DefineAction", form =>
                    {
                        DefineAction dialog = (DefineAction)form;
                        dialog.ActionType = ActionType.ExecutePlugin;
                        Assert.Equal(new[] { "Example" }, Helpers.Field<ComboBox>(dialog, "cboPlugin").Items.Cast<string>());
                        Assert.Equal(new[] { "Hello", "Hello, world", "42" },
                            Helpers.Field<ComboBox>(dialog, "cboPluginParameters").Items.Cast<string>());
                        Assert.StartsWith("Example version 1.2\r\n", Helpers.AnswerMessageBox(() =>
                            Helpers.Call(dialog, "btnPluginInfo_Click", null, EventArgs.Empty)));
                        dialog.PluginParameters = "42";
                        Helpers.Field<MenuItem>(dialog, "mnuOK").PerformClick();
                    }, () => Helpers.Call(settings, "btnDefineAction_Click", null, EventArgs.Empty)));

                    Assert.Equal("Down slide: Execute plug-in", downSlide.Text);
                    Assert.Equal("Plug-in path: " + example, downSlide.Nodes[0].Text);
                    Assert.Equal("Plug-in parameters: 42", downSlide.Nodes[1].Text);

                    Assert.True(Helpers.WhenShown("DefineAction", form =>
                    {
                        DefineAction dialog = (DefineAction)form;
                        Assert.Equal(example, dialog.PluginPath);
                        Assert.Equal("42", dialog.PluginParameters);
                        form.DialogResult = DialogResult.Cancel;
                    }, () => Helpers.Call(settings, "btnDefineAction_Click", null, EventArgs.Empty)));
                }
            }
            finally
            {
                File.Delete(Path.Combine(plugins, "notaplugin.dll"));
            }
        }
    }
}
