/*
 * Brings an already running instance of the current program to the front by its window title.
 * ShowPrevProcessByWindowTitle finds a top-level window whose title matches exactly and takes its
 * process id. It accepts that process only if it has the current process's name and a different
 * id. It then has EnumerateWindows walk every top-level window to find one owned by that process
 * with the same title, and restores and activates that window.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Diagnostics;

namespace RalneVia
{
	public static class Win32
	{
		/// <summary>
		/// 指定したウィンドウのタイトルを元にウィンドウハンドルを取得します。
		/// </summary>
		[DllImport("user32", EntryPoint = "FindWindow")]
		public static extern int FindWindowA(string lpClassName, string lpWindowName);
		
		/// <summary>
		/// 子ウィンドウを含む最上位ウィンドウの表示状態を設定し、アクティブにします。
		/// </summary>
		/// <remarks>win32 API : BOOL SetForegroundWindow(HWND hWnd);</remarks>
		[DllImport("user32.dll", EntryPoint="SetForegroundWindow")]
		public static extern bool SetForegroundWindow(IntPtr hWnd);
		
		/// <summary>
		/// ウィンドウの表示状態を設定します。
		/// </summary>
		/// <remarks>win32 API : BOOL ShowWindow(HWND hWnd, int nCmdShow);</remarks>
		[DllImport("user32.dll", CharSet = CharSet.Auto)]
		public static extern int ShowWindow(IntPtr hWnd, int nCmdShow);
		
		/// <summary>
		/// 指定したアプリケーションのウィンドウのプロセスIDを取得します。
		/// </summary>
		[DllImport("user32.dll")]
		public static extern int GetWindowThreadProcessId(IntPtr hWnd, out int ProcessId);

		public static bool ShowPrevProcessByWindowTitle(string windowTitle)
		{
			IntPtr hWnd = (IntPtr)FindWindowA(null, windowTitle);
			// FindWindow yields 0 when no top-level window has this title.
			if (hWnd.ToInt32() == 0)
			{
				return false;
			}
			
			int processId;
			GetWindowThreadProcessId(hWnd, out processId);
			if (processId == 0)
			{
				return false;
			}
			
			Process myProcess = Process.GetCurrentProcess();
		    // Only processes that share the current process name are candidates. A window of
		    // another program with the same title is ignored, and so is this process's own window.
		    Process[] procs = Process.GetProcessesByName(myProcess.ProcessName);
            int myId = myProcess.Id;
		    
		    foreach (Process proc in procs)
            {
                if ((proc.Id != myId) && (proc.Id == processId))
                {
                    // The handle is found again through enumeration, with the same process and
                    // title conditions, rather than reusing hWnd.
                    IntPtr hwnd = Win32.GetWindowHandle(proc, windowTitle);
                    if (IntPtr.Zero != hwnd)
                    {
                        // SW_NORMAL is 1, the ShowWindow value that restores a minimized or
                        // maximized window before it is activated.
                        ShowWindow(hwnd, SW_NORMAL);
					    SetForegroundWindow(hwnd);
					    return true;
                    }
                }
            }
            
            return false;
		}
		
		public static IntPtr GetWindowHandle(Process proc, string windowTitle)
		{
		    EnumerateWindows wnd = new EnumerateWindows(proc, windowTitle);
		    return wnd.GetWindowHandle();
		}

		public static int WM_USER = 0x0400;
		public static int SW_NORMAL = 1;
		public static int SW_SHOWNORMAL = 1;
		public static int SW_SHOW = 5;

		class EnumerateWindows
		{
		    [DllImport("user32.DLL")]
			private static extern uint GetWindowThreadProcessId(IntPtr hWnd, ref uint procId);
		    
		    [DllImport("user32.DLL")]
			private static extern int EnumWindows(EnumerateWindowsDelegate lpEnumFunc, int lParam);
		    
		    [DllImport("user32.DLL")]
			private static extern int GetWindowText(IntPtr hWnd, StringBuilder lpString, int nMaxCount);

		    private IntPtr targetHwnd = IntPtr.Zero;
		    private readonly Process targetProc;
		    private readonly string targetWindowTitle = string.Empty;

		    public EnumerateWindows (Process proc, string windowTitle)
		    {
		        this.targetProc = proc;
		        this.targetWindowTitle = windowTitle;
		    }

		    public IntPtr GetWindowHandle ()
		    {
		        // EnumWindows calls the callback for each top-level window until the callback
		        // returns 0. targetHwnd stays IntPtr.Zero when nothing matched.
		        EnumWindows(new EnumerateWindowsDelegate(EnumerateWindowsCallback), 0);
		        return targetHwnd;
		    }

		    private int EnumerateWindowsCallback (IntPtr hWnd, int lParam)
		    {
		        uint procId = 0;

		        GetWindowThreadProcessId(hWnd, ref procId);

		        if ((long)procId == targetProc.Id)
		        {
		            // GetWindowText copies at most 255 characters here, so only titles that fit
		            // can equal targetWindowTitle.
		            StringBuilder sb = new StringBuilder(256);
		            GetWindowText(hWnd, sb, sb.Capacity);

		            if (sb.ToString() == targetWindowTitle)
		            {
		                targetHwnd = hWnd;
		                // Returning 0 stops the enumeration at the first match, and returning 1
		                // continues it.
		                return 0;
		            }
		        }
		        return 1;
		    }

		    private delegate int EnumerateWindowsDelegate (IntPtr hWnd, int lParam);
		}
	}
}
