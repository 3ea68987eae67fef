using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

namespace FTouchSL.Tests
{
    /// <summary>
    /// The settings window, About and uninstall as they meet the engine, its events, the startup
    /// shortcut and the registry.
    /// </summary>
    public class EngineTests : IDisposable
    {
        [DllImport("coredll.dll")]
        static extern IntPtr CreateEvent(IntPtr attributes, bool manualReset, bool initialState, string name);

        [DllImport("coredll.dll")]
        static extern IntPtr OpenEvent(uint access, bool inherit, string name);

        [DllImport("coredll.dll")]
        static extern bool EventModify(IntPtr handle, int function);

        [DllImport("coredll.dll")]
        static extern bool CloseHandle(IntPtr handle);

        static readonly string folder = Path.GetDirectoryName(typeof(About).Assembly.Location);
        readonly string workFolder = Path.Combine(Path.GetTempPath(), "ftouchsl-tests");

        public EngineTests()
        {
            Helpers.ClearRegistry();
            Directory.CreateDirectory(workFolder);
            // The startup folder is "" here, so the shortcut lands in the working folder.
            Directory.SetCurrentDirectory(workFolder);
            File.Delete("FTouchSL.lnk");
        }

        public void Dispose()
        {
            StopEngine();
            Helpers.ClearRegistry();
        }

        static void StopEngine()
        {
            foreach (Process process in Process.GetProcesses())
                if (process.Name == "FTouchSL.exe")
                    process.Kill();
            WaitFor(() => !EngineRunning());
        }

        static bool EngineRunning()
        {
            IntPtr handle = OpenEvent(0, false, "FTouchSL_Running");
            CloseHandle(handle);
            return handle != IntPtr.Zero;
        }

        static bool WaitFor(Func<bool> condition)
        {
            for (int i = 0; i < 100 && !condition(); i++)
            {
                Application.DoEvents();
                Thread.Sleep(50);
            }
            return condition();
        }

        static System.Diagnostics.Process StartEngine()
        {
            System.Diagnostics.Process engine = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(
                "mono", Path.Combine(folder, "FTouchSL.exe")) { UseShellExecute = false, RedirectStandardOutput = true });
            Assert.True(WaitFor(EngineRunning));
            return engine;
        }

        static string Caption(FTouchSLSettings settings, string description)
        {
            return Find(Helpers.Field<SettingTreeNode>(settings, "stnFTouchSL"), description).Text;
        }

        static SettingTreeNode Find(SettingTreeNode node, string description)
        {
            if (node.Description == description)
                return node;
            return node.Nodes.Cast<SettingTreeNode>().Select(child => Find(child, description)).FirstOrDefault(found => found != null);
        }

        static string RegistrationStatus(out bool askToRegister)
        {
            using (About about = new About())
            {
                about.Show();
                askToRegister = Helpers.Field<Label>(about, "lblRegistration").Visible;
                return Helpers.Field<Label>(about, "lblRegistrationStatus").Text;
            }
        }

        static void RunProgram(params string[] args)
        {
            typeof(About).Assembly.EntryPoint.Invoke(null, new object[] { args });
        }

        [Fact]
        public void TreeIsBuiltFromRegistryAndDefaults()
        {
            Registry.SetValue(Helpers.Key, "Timeout", 250, RegistryValueKind.DWord);
            Registry.SetValue(Helpers.Key, "UpDownAction", 2, RegistryValueKind.DWord);
            Registry.SetValue(Helpers.Key, "UpDownKeyCode", 65, RegistryValueKind.DWord);
            using (FTouchSLSettings settings = new FTouchSLSettings())
            {
                settings.Show();
                Assert.Equal("Timeout: 250 ms", Caption(settings, "Timeout"));
                Assert.Equal("Gesture timeout: 500 ms", Caption(settings, "Gesture timeout"));
                Assert.Equal("Down slide: Send key", Caption(settings, "Down slide"));
                Assert.Equal("Key code: 65", Caption(settings, "Key code"));
                Assert.Equal("Up slide: No action", Caption(settings, "Up slide"));
                Assert.Null(Find(Helpers.Field<SettingTreeNode>(settings, "stnFTouchSL"), "Disable native scrolling"));
                Assert.False((bool)Helpers.Field<SettingTreeNode>(settings, "stnFTouchSL").Value);
            }
        }

        [Fact]
        public void RestoreDefaultsResetsAllButExceptions()
        {
            Registry.SetValue(Helpers.Key, "Timeout", 250, RegistryValueKind.DWord);
            Registry.SetValue(@"HKEY_LOCAL_MACHINE\Software\FTouchSL\AppConfig\calc.exe", "DisableScrolling", 0, RegistryValueKind.DWord);
            using (FTouchSLSettings settings = new FTouchSLSettings())
            {
                settings.Show();
                Helpers.Call(settings, "mnuRestoreDefaults_Click", null, EventArgs.Empty);
                Assert.Equal("Timeout: 100 ms", Caption(settings, "Timeout"));
                Assert.Equal("calc.exe", Caption(settings, "calc.exe"));
            }
        }

        [Fact]
        public void AboutAndSettingsSeeTheEngine()
        {
            bool askToRegister;
            Assert.Equal("FTouchSL is not running", RegistrationStatus(out askToRegister));
            Assert.True(askToRegister);

            IntPtr running = CreateEvent(IntPtr.Zero, false, false, "FTouchSL_Running");
            IntPtr registered = CreateEvent(IntPtr.Zero, false, false, "FTouchSL_Registered");
            try
            {
                Assert.Equal("Unregistered version", RegistrationStatus(out askToRegister));
                Assert.True(askToRegister);

                EventModify(registered, 3);
                Assert.Equal("Registered version", RegistrationStatus(out askToRegister));
                Assert.False(askToRegister);

                using (FTouchSLSettings settings = new FTouchSLSettings())
                {
                    settings.Show();
                    Assert.True((bool)Helpers.Field<SettingTreeNode>(settings, "stnFTouchSL").Value);
                }
            }
            finally
            {
                CloseHandle(registered);
                CloseHandle(running);
            }
        }

        [Fact]
        public void AboutShowsEngineVersionAndDeviceId()
        {
            using (About about = new About())
            {
                Assert.Equal("1.0", Helpers.Field<TextBox>(about, "txtProductVersion").Text);
                Assert.Matches("^[0-9A-F]{8}$", Helpers.Field<TextBox>(about, "txtDeviceID").Text);
            }
        }

        [Fact]
        public void ProgramFromProcessListBecomesException()
        {
            StartEngine();
            using (System.Diagnostics.Process sleep = System.Diagnostics.Process.Start("sleep", "30"))
            using (FTouchSLSettings settings = new FTouchSLSettings())
            {
                settings.Show();
                string[] listed = null;
                Assert.True(Helpers.WhenShown("AddProgramName", form =>
                {
                    ListView list = Helpers.Field<ListView>(form, "lvwActivePrograms");
                    listed = list.Items.Cast<ListViewItem>().Select(item => item.Text).ToArray();
                    ListViewItem sleepItem = list.Items.Cast<ListViewItem>().First(item => item.Text == "sleep");
                    Assert.True(sleepItem.ImageIndex >= 0);
                    sleepItem.Selected = true;
                    form.DialogResult = DialogResult.OK;
                }, () => Helpers.Call(settings, "btnAddProgramName_Click", null, EventArgs.Empty)));
                sleep.Kill();

                Assert.DoesNotContain("FTouchSL.exe", listed);
                Assert.Equal("sleep (excluded)", Caption(settings, "sleep"));
            }
        }

        [Fact]
        public void DoneStartsEngineWithShortcutAndUninstallCleansUp()
        {
            using (FTouchSLSettings settings = new FTouchSLSettings())
            {
                settings.Show();
                Helpers.Field<SettingTreeNode>(settings, "stnFTouchSL").Value = true;
                Helpers.Field<SettingTreeNode>(settings, "stnEnableAtStartup").Value = true;
                settings.Close();
            }
            string target = "\"" + Path.Combine(folder, "FTouchSL.exe") + "\"";
            Assert.Equal(target.Length + "#" + target, File.ReadAllText("FTouchSL.lnk"));
            Assert.True(WaitFor(EngineRunning));
            Assert.Equal(100, Registry.GetValue(Helpers.Key, "Timeout", null));

            RunProgram("/uninstall", "/keep");
            Assert.False(File.Exists("FTouchSL.lnk"));
            Assert.NotNull(Registry.LocalMachine.OpenSubKey(@"Software\FTouchSL"));
            RunProgram("/uninstall");
            Assert.Null(Registry.LocalMachine.OpenSubKey(@"Software\FTouchSL"));
        }

        [Fact]
        public void DoneTellsTheEngineAndStopsItWhenDisabled()
        {
            System.Diagnostics.Process engine = StartEngine();
            string printed = "";
            engine.OutputDataReceived += (sender, e) => { lock (engine) printed += e.Data + "\n"; };
            engine.BeginOutputReadLine();
            File.WriteAllText("FTouchSL.lnk", "shortcut");
            using (FTouchSLSettings settings = new FTouchSLSettings())
            {
                settings.Show();
                Find(Helpers.Field<SettingTreeNode>(settings, "stnFTouchSL"), "Timeout").Value = 300m;
                settings.Close();
            }
            Assert.True(WaitFor(() => { lock (engine) return printed.Contains("Timeout = 300"); }));
            Assert.True(File.Exists("FTouchSL.lnk"));
            Assert.False(engine.HasExited);

            using (FTouchSLSettings settings = new FTouchSLSettings())
            {
                settings.Show();
                Helpers.Field<SettingTreeNode>(settings, "stnFTouchSL").Value = false;
                settings.Close();
            }
            Assert.True(WaitFor(() => engine.HasExited));
            Assert.False(File.Exists("FTouchSL.lnk"));
        }

        [Fact]
        public void WindowTitleFromOpenWindowsBecomesException()
        {
            using (System.Diagnostics.Process guide = System.Diagnostics.Process.Start("mono", Path.Combine(folder, "FTouchSLQuickStart.exe")))
            using (FTouchSLSettings settings = new FTouchSLSettings())
            {
                settings.Show();
                string title = "FTouchSL Quick Start Guide";
                Assert.True(WaitFor(() => Window.GetTopWindows().Any(window => window.Text == title)));
                Assert.True(Helpers.WhenShown("AddWindowTitle", form =>
                {
                    ListViewItem item = Helpers.Field<ListView>(form, "lvwActiveWindows").Items.Cast<ListViewItem>().First(i => i.Text == title);
                    Assert.True(item.ImageIndex >= 0);
                    item.Selected = true;
                    form.DialogResult = DialogResult.OK;
                }, () => Helpers.Call(settings, "btnAddWindowTitle_Click", null, EventArgs.Empty)));
                guide.Kill();

                Assert.Equal(title + " (excluded)", Caption(settings, title));
            }
        }

        [Fact]
        public void ExportWritesVersionAndDeviceIdOrLogsItsError()
        {
            string file = Path.Combine(workFolder, "export.fsf");
            string log = Path.Combine(folder, "ErrorLog.txt");
            File.Delete(file);
            File.Delete(log);
            using (FTouchSLSettings settings = new FTouchSLSettings())
            {
                settings.Show();
                Assert.True(Helpers.ChooseFile(file, () => Helpers.Call(settings, "mnuExportSettings_Click", null, EventArgs.Empty)));
                string[] lines = File.ReadAllLines(file);
                Assert.Equal("Product version: 1.0.0.0", lines[1]);
                Assert.Equal("Device ID: " + new DeviceID("FTouchFloSL").GetDeviceID(), lines[2]);

                Assert.Equal("The settings could not be exported.", Helpers.AnswerMessageBox(() =>
                    Helpers.ChooseFile(Path.Combine(workFolder, "missing", "export.fsf"),
                        () => Helpers.Call(settings, "mnuExportSettings_Click", null, EventArgs.Empty))));
                Assert.Contains("Could not find a part of the path", File.ReadAllText(log));
            }
        }

        [Fact]
        public void DoneAndUninstallAskAboutNativeScrolling()
        {
            const string oem = @"HKEY_LOCAL_MACHINE\Software\OEM\TFLOSettings";
            Registry.SetValue(oem, "EnableScroll", 1, RegistryValueKind.DWord);
            using (FTouchSLSettings settings = new FTouchSLSettings())
            {
                settings.Show();
                Assert.Equal("Disable native scrolling", Caption(settings, "Disable native scrolling"));
                Assert.StartsWith("Native scrolling is still enabled", Helpers.AnswerMessageBox(settings.Close, DialogResult.Yes));
            }
            Assert.Equal(0, Registry.GetValue(oem, "EnableScroll", null));

            Assert.Equal("Native scrolling is disabled. Do you want to enable it?",
                Helpers.AnswerMessageBox(() => RunProgram("/uninstall"), DialogResult.Yes));
            Assert.Equal(1, Registry.GetValue(oem, "EnableScroll", null));
        }
    }
}
