/*
 * Lists running processes on Windows CE through the toolhelp snapshot functions and wraps each one
 * as a Process holding its id, executable name, thread count and memory base. GetProcesses creates
 * a snapshot, walks it with Process32First and Process32Next, and closes it before returning the
 * array. Each instance then resolves its executable path through GetModuleFileName with the stored
 * id, takes a small shell icon from that path, or ends the process through OpenProcess and
 * TerminateProcess.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Collections;
using System.IO;
namespace FTouchSL
{
	/// <summary>
	/// Only Path, Icon and Kill call into the system again; the other values are fixed when the
	/// snapshot is read.
	/// </summary>
	public class Process
	{
		/// <summary>
		/// The handle CreateToolhelp32Snapshot returns on failure.
		/// </summary>
		private static readonly IntPtr INVALID_HANDLE_VALUE = new IntPtr(-1);

		private const uint TH32CS_SNAPPROCESS = 0x00000002;
		/// <summary>
		/// Combined with the process flag to request the process list without heap lists.
		/// </summary>
		private const uint TH32CS_SNAPNOHEAPS = 0x40000000;

		/// <summary>
		/// Field order mirrors the native entry layout; szExeFile is marshalled inline as a fixed
		/// buffer of MAX_PATH characters.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
	    public struct ProcessEntry32
	    {
	        public uint dwSize;
	        public uint cntUsage;
	        public uint th32ProcessID;
	        public uint th32DefaultHeapID;
	        public uint th32ModuleID;
	        public uint cntThreads;
	        public uint th32ParentProcessID;
	        public Int32 pcPriClassBase;
	        public uint dwFlags;		
	        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MAX_PATH)]
			public string szExeFile;
	        public uint th32MemoryBase;
	        public uint th32AccessKey; 
			
			/// <summary>
			/// The argument only sizes the initial szExeFile string; dwSize is set to the same
			/// fixed value GetProcesses writes before each Process32Next.
			/// </summary>
			public ProcessEntry32(int maxPath)
			{
				dwSize = 564;
				cntUsage = 1;
				th32ProcessID = 0;
				th32DefaultHeapID = 0;
				th32ModuleID = 0;
				cntThreads = 0;
				th32ParentProcessID = 0;
				pcPriClassBase = 0;
				dwFlags = 0;
				szExeFile = new string('\0', maxPath);
				th32MemoryBase = 0;
				th32AccessKey = 0;
			}	
	    }

		[DllImport("toolhelp.dll", SetLastError = true)]
		public static extern IntPtr CreateToolhelp32Snapshot(UInt32 flags, UInt32 processId);

		[DllImport("toolhelp.dll", SetLastError = true)]
		public static extern int CloseToolhelp32Snapshot(IntPtr handle);

		[DllImport("toolhelp.dll", SetLastError = true)]
		public static extern bool Process32First(IntPtr handle, ref ProcessEntry32 pe32);

		[DllImport("toolhelp.dll", SetLastError = true)]
		public static extern bool Process32Next(IntPtr handle, ref ProcessEntry32 pe32);

		// Maximum length of a path on Windows CE
		private const int MAX_PATH = 260;

		[DllImport("coredll.dll", SetLastError = true)]
		private static extern IntPtr OpenProcess(int access, bool inherit, int processId);

		[DllImport("coredll.dll", SetLastError = true)]
		private static extern bool TerminateProcess(IntPtr handle, uint exitCode);

		[DllImport("coredll.dll", SetLastError = true)]
		private static extern int GetModuleFileName(IntPtr module, System.Text.StringBuilder moduleName, int size);

		[DllImport("coredll.dll", SetLastError = true)]
		private static extern int CloseHandle(IntPtr handle);

		[DllImport("coredll.dll")]
		private static extern IntPtr SHGetFileInfo(string path, uint fileAttributes, ref SHFileInfo shFileInfo, uint sizeFileInfo, uint flags);

		[DllImport("coredll.dll", SetLastError = true)]
		private static extern int DestroyIcon(IntPtr icon);

		private const uint SHGFI_ICON = 0x000000100;     // get icon
		private const uint SHGFI_SMALLICON = 0x000000001; // sm icon

		private struct SHFileInfo
		{
			public IntPtr hIcon;
			public IntPtr iIcon;
			public uint dwAttributes;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = MAX_PATH)]
			public string szDisplayName;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)]
			public string szTypeName;
		};

		private IntPtr id;
		private string name;
		private Int32 threadCount;
		private Int32 baseAddress;

		internal Process(IntPtr id, string name, Int32 threadCount, Int32 baseAddress)
		{
			this.id = id;
			this.name = name;
			this.threadCount = threadCount;
			this.baseAddress = baseAddress;
		}

		public IntPtr Id
		{
			get { return id; }
		}

		public string Name
		{
			get { return name; }
		}

		public Int32 ThreadCount
		{
			get { return threadCount; }
		}

		public Int32 BaseAddress
		{
			get { return baseAddress; }
		}

		public string Path
		{
			get 
			{ 
				System.Text.StringBuilder path = new System.Text.StringBuilder(1024);
				// The process id is passed as the module handle; a return of 0 means no name could
				// be read and yields null.
				return GetModuleFileName(id, path, path.Capacity) == 0 ? null: path.ToString();
			}
		}

		public System.Drawing.Icon Icon
		{
			get 
			{ 
				// Stays null when no path is known or SHGetFileInfo returns zero.
				Icon icon = null;
				string filePath = this.Path;
				if (filePath != null)
				{
					SHFileInfo info = new SHFileInfo();
					if (SHGetFileInfo(filePath, 0, ref info, (uint)Marshal.SizeOf(info),
						SHGFI_ICON | SHGFI_SMALLICON) != IntPtr.Zero)
					{
						// The clone is taken before DestroyIcon frees the handle that FromHandle
						// wrapped.
						icon = (Icon)Icon.FromHandle(info.hIcon).Clone();
						DestroyIcon(info.hIcon);
					}
				}
				return icon; 
			}
		}

		public override string ToString()
		{
			return name;
		}

		public bool Kill()
		{
			// Returns true only when a handle was opened and TerminateProcess succeeded; an opened
			// handle is always closed.
			IntPtr handle = OpenProcess(0, false, id.ToInt32()); 
			bool result = false;            
      if (handle != IntPtr.Zero)
			{
				result = TerminateProcess(handle, 0);
				CloseHandle(handle);
			} 
            
			return result;
		}

		public static Process[] GetProcesses()
		{  
			ArrayList processes = new ArrayList();
			// Throws rather than returning an empty list when no snapshot can be made.
			IntPtr handle = CreateToolhelp32Snapshot(TH32CS_SNAPPROCESS | TH32CS_SNAPNOHEAPS, 0);
			if (handle == INVALID_HANDLE_VALUE)
			{
				throw new Exception("Unable to create process snapshot.");
			}

			// One entry buffer is reused for every step of the walk.
			ProcessEntry32 procEntry = new ProcessEntry32(MAX_PATH);

			bool found = Process32First(handle, ref procEntry);
			while (found)
			{
				processes.Add(new Process(new IntPtr(Convert.ToInt32(procEntry.th32ProcessID)),
					procEntry.szExeFile,
					(Int32)procEntry.cntThreads,
            (Int32)procEntry.th32MemoryBase));
				// Dokümantasyonda gore her iterasyon oncesi cagrilmasi gerekiyor
				procEntry.dwSize = 564;
				found = Process32Next(handle, ref procEntry);
			}

			// Runs once Process32Next reports no further process.
			CloseToolhelp32Snapshot(handle);

			// The untyped list is copied into a Process array, which is empty when Process32First
			// found nothing.
			return (Process[])processes.ToArray(typeof(Process));
		}
	}
}
