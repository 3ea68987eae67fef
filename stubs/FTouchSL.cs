/*
 * Stand-in for the FTouchSL engine (FTouchSL.exe), the phone program whose settings the settings
 * program edits. While it runs it holds the named events FTouchSL_Running and
 * FTouchSL_Registered (never set: this stand-in is unregistered) and waits on
 * FTouchSL_ConfigurationChanged; at each pulse it prints the values under
 * HKEY_LOCAL_MACHINE\Software\FTouchSL\GeneralConfig as "name = value" lines.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using Microsoft.Win32;

[assembly: AssemblyTitle("FTouchSL")]
[assembly: AssemblyProduct("FTouchSL")]
[assembly: AssemblyVersion("1.0.0.0")]
[assembly: AssemblyFileVersion("1.0.0.0")]
[assembly: AssemblyInformationalVersion("1.0.0.0")]

static class Engine
{
    [DllImport("coredll.dll", SetLastError = true)]
    static extern IntPtr CreateEvent(IntPtr attributes, bool manualReset, bool initialState, string name);

    [DllImport("coredll.dll")]
    static extern int WaitForSingleObject(IntPtr handle, int milliseconds);

    const int INFINITE = -1;
    const int WAIT_OBJECT_0 = 0;
    const string GeneralConfig = @"Software\FTouchSL\GeneralConfig";

    static int Main()
    {
        IntPtr running = CreateEvent(IntPtr.Zero, false, false, "FTouchSL_Running");
        IntPtr registered = CreateEvent(IntPtr.Zero, false, false, "FTouchSL_Registered");
        IntPtr changed = CreateEvent(IntPtr.Zero, false, false, "FTouchSL_ConfigurationChanged");
        if (running == IntPtr.Zero || registered == IntPtr.Zero || changed == IntPtr.Zero)
        {
            Console.Error.WriteLine("FTouchSL: cannot create its events");
            return 1;
        }

        // The handles stay open until the process ends, which drops them.
        while (true)
        {
            if (WaitForSingleObject(changed, INFINITE) == WAIT_OBJECT_0)
                PrintConfiguration();
        }
    }

    static void PrintConfiguration()
    {
        using (RegistryKey key = Registry.LocalMachine.OpenSubKey(GeneralConfig))
        {
            if (key != null)
            {
                foreach (string name in key.GetValueNames())
                    Console.WriteLine("{0} = {1}", name, key.GetValue(name));
            }
        }
        Console.Out.Flush();
    }
}
