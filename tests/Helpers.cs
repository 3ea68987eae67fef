using System;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace FTouchSL.Tests
{
    /// <summary>
    /// Reaches the private controls of the program's forms, and clears the registry keys the tests touch.
    /// </summary>
    static class Helpers
    {
        public const string Key = @"HKEY_LOCAL_MACHINE\Software\FTouchSL\GeneralConfig";

        public static T Field<T>(object owner, string name)
        {
            Type type = owner.GetType();
            while (type.GetField(name, BindingFlags.NonPublic | BindingFlags.Instance) == null)
                type = type.BaseType;
            return (T)type.GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
        }

        public static object Call(object owner, string name, params object[] args)
        {
            return owner.GetType().GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(owner, args);
        }

        /// <summary>
        /// Runs the action and answers the first message box it shows with the given button;
        /// returns the box's text, or null when it showed none.
        /// </summary>
        public static string AnswerMessageBox(Action action, DialogResult answer = DialogResult.OK)
        {
            string text = null;
            WhenShown("MessageBoxForm", form =>
            {
                text = Field<string>(form, "msgbox_text");
                form.DialogResult = answer;
            }, action);
            return text;
        }

        /// <summary>
        /// Runs the action; the first form of the named type that it opens is handed to handle,
        /// which closes it (by DialogResult, say). Returns whether such a form opened.
        /// </summary>
        public static bool WhenShown(string typeName, Action<Form> handle, Action action)
        {
            bool shown = false;
            Timer timer = new Timer { Interval = 50 };
            timer.Tick += delegate
            {
                foreach (Form form in Application.OpenForms)
                {
                    if (form.GetType().Name == typeName && form.Visible)
                    {
                        timer.Stop();
                        shown = true;
                        handle(form);
                        return;
                    }
                }
            };
            timer.Start();
            try
            {
                action();
            }
            finally
            {
                timer.Dispose();
            }
            return shown;
        }

        /// <summary>
        /// Runs the action and answers the file dialog it opens with the path.
        /// </summary>
        public static bool ChooseFile(string path, Action action)
        {
            return WhenShown("DialogForm", form =>
            {
                FileDialog dialog = Field<FileDialog>(form, "owner");
                Field<ComboBox>(dialog, "fileNameComboBox").Text = path;
                Field<Button>(dialog, "openSaveButton").PerformClick();
            }, action);
        }

        /// <summary>
        /// Runs the action, which pops the menu up over the form, and closes the menu once it is
        /// shown. (The menu's loop here runs no Windows Forms timers, but invoked calls.)
        /// </summary>
        public static void PopUp(Form form, ContextMenu menu, Action action)
        {
            using (new System.Threading.Timer(state => form.BeginInvoke((MethodInvoker)(() => Call(menu, "Hide"))),
                null, 50, System.Threading.Timeout.Infinite))
            {
                action();
            }
        }

        public static void ClearRegistry()
        {
            using (RegistryKey software = Registry.LocalMachine.CreateSubKey("Software"))
            {
                if (software.OpenSubKey("FTouchSL") != null)
                    software.DeleteSubKeyTree("FTouchSL");
                if (software.OpenSubKey(@"OEM\TFLOSettings") != null)
                    software.DeleteSubKeyTree(@"OEM\TFLOSettings");
            }
        }
    }
}
