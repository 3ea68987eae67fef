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
    }
}
