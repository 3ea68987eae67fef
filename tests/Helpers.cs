using System.Reflection;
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
            return (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
        }

        public static object Call(object owner, string name, params object[] args)
        {
            return owner.GetType().GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(owner, args);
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
