using System;
using System.Collections;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Text;
namespace FTouchSL
{
	public class Window
	{
		private const uint GW_HWNDNEXT = 2;
		private const uint GW_CHILD = 5;

		[DllImport("coredll.dll")]
		private static extern IntPtr GetDesktopWindow();

		[DllImport("coredll.dll")]
		private static extern IntPtr GetWindow(IntPtr hWnd, uint cmd);

		[DllImport("coredll.dll")]
		private static extern bool IsWindowVisible(IntPtr hWnd);

		[DllImport("coredll.dll")]
		private static extern int GetWindowText(IntPtr hWnd, StringBuilder text, int maxCount);

		[DllImport("coredll.dll")]
		private static extern uint GetWindowThreadProcessId(IntPtr hWnd, out uint processId);

		private string text;
		private Process process;

		internal Window(string text, Process process)
		{
			this.text = text;
			this.process = process;
		}

		public string Text
		{
			get { return text; }
		}

		public string Path
		{
			get { return process.Path; }
		}

		public Icon Icon
		{
			get { return process.Icon; }
		}

		public static Window[] GetTopWindows()
		{
			ArrayList windows = new ArrayList();
			StringBuilder text = new StringBuilder(256);

			for (IntPtr hWnd = GetWindow(GetDesktopWindow(), GW_CHILD); hWnd != IntPtr.Zero; hWnd = GetWindow(hWnd, GW_HWNDNEXT))
			{
				if (IsWindowVisible(hWnd) && GetWindowText(hWnd, text, text.Capacity) > 0)
				{
					uint processId;
					GetWindowThreadProcessId(hWnd, out processId);
					windows.Add(new Window(text.ToString(),
						new Process(new IntPtr((int)processId), null, 0, 0)));
				}
			}

			return (Window[])windows.ToArray(typeof(Window));
		}
	}
}
