/*
 * Chooses a mode from the first argument. /register shows the About form, /uninstall cleans up and
 * exits, and any other argument or none opens the settings form. Uninstall deletes the startup
 * shortcut and the stored settings key, unless the second argument is /keep. If the native
 * EnableScroll value exists and is 0, it asks whether to set that value to 1. Any exception not
 * handled deeper shows a message and is logged through ErrorLog.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Microsoft.Win32;

namespace FTouchSL
{
    /// <summary>
    /// General program class
    /// </summary>
    static class Program
    {
        #region Methods

        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [MTAThread]
        static void Main(string[] args)
        {
            try
            {
                if (args.Length > 0)
                {
                    switch (args[0])
                    {
                        case "/register":
                            Application.Run(new About());
                            return;
                        case "/uninstall":
                            try
                            {
                                FileInfo fi = new FileInfo(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Startup), "FTouchSL.lnk"));

                                if (fi.Exists)
                                {
                                    // Resetting the attributes lets a read-only shortcut be
                                    // deleted.
                                    fi.Attributes = FileAttributes.Normal;
                                    fi.Delete();
                                }

                                // "/uninstall /keep" keeps the settings key; any other second
                                // argument, or none, deletes it.
                                if (args.Length == 1 || args[1] != "/keep")
                                {
                                    try
                                    {
                                        // Failures such as a missing key are swallowed so the
                                        // uninstall continues.
                                        Registry.LocalMachine.DeleteSubKeyTree(@"Software\FTouchSL");
                                    }
                                    catch (Exception)
                                    {
                                    }
                                }

                                // The && order means the prompt appears only when the value exists
                                // and is exactly 0.
                                if (Registry.GetValue(@"HKEY_LOCAL_MACHINE\Software\OEM\TFLOSettings", "EnableScroll", null) != null &&
                                    Convert.ToInt32(Registry.GetValue(@"HKEY_LOCAL_MACHINE\Software\OEM\TFLOSettings", "EnableScroll", -1)) == 0 &&
                                    MessageBox.Show(Properties.Resources.QuestionEnableNativeScrolling, Properties.Resources.Question,
                                    MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) == DialogResult.Yes)
                                {
                                    Registry.SetValue(@"HKEY_LOCAL_MACHINE\Software\OEM\TFLOSettings", "EnableScroll", 1, RegistryValueKind.DWord);
                                }
                            }
                            catch (IOException err)
                            {
                                // Only IOException is reported here; other exceptions reach the
                                // outer handler.
                                MessageBox.Show("Error during uninstallation!" + err, "Error", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
                            }
                            return;
                    }
                }

                Application.Run(new FTouchSLSettings());
            }
            catch (Exception ex)
            {
                MessageBox.Show("An unexcepted error occurred!",
                    "Fatal error", MessageBoxButtons.OK,
                    MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1);
                ErrorLog.Write(ex);
            }
        }

        #endregion
    }
}
