using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Drawing;

namespace GarviVo
{
    /// <summary>
    /// Static helpers around System.Diagnostics.Process and user32 window calls.
    /// </summary>
    public class CProcessHelper
    {
        /// <summary>
        /// Only SWP_NOZORDER | SWP_SHOWWINDOW is used, in PositionWindow: the window is moved and
        /// sized and its z-order is left unchanged.
        /// </summary>
        const short SWP_NOMOVE = 0X2;
        const short SWP_NOSIZE = 1;
        const short SWP_NOZORDER = 0X4;
        const int SWP_SHOWWINDOW = 0x0040;
        private static readonly IntPtr HWND_TOPMOST = new IntPtr(-1);

        [DllImport("user32.dll")]
        private static extern bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int X, int Y, int cx, int cy, uint uFlags);

        [DllImport("user32.dll")]
        public static extern long GetWindowRect( int hWnd,  ref Rectangle lpRect);

        [DllImport("user32.dll")]
        public static extern bool MoveWindow(IntPtr hWnd, int x, int y, int width, int height, bool bRepaint);

        [DllImport("user32.dll", SetLastError = true)]
        static extern bool SetForegroundWindow(IntPtr hWnd);


        public static bool StartProcess(string processFullPath)
        {
            return StartProcess( processFullPath, "" );
        }

        /// <summary>
        /// On .NET Framework, UseShellExecute defaults to true, and then the bare file name is
        /// looked up in WorkingDirectory. That is why the path is split into folder and file. Any
        /// start failure returns false instead of throwing.
        /// </summary>
        public static bool StartProcess(string processFullPath, string commandLineArgsStr)
        {
            string fileName = "notset";
            string pathOnly = "notset";
            CCommon.GetSeperateFileAndPathFromFullPath(processFullPath, ref pathOnly, ref fileName);

            Process process = new Process();
            process.StartInfo.FileName = fileName;
            process.StartInfo.WorkingDirectory = pathOnly;
            process.EnableRaisingEvents = true;
            process.StartInfo.Arguments = commandLineArgsStr;
            
            try
            {
                process.Start();
                return true;
            }
            catch
            {
                return false;
            }
            finally
            {
                process.Dispose();
            }
        }

        /// <summary>
        /// When multiple instances are not allowed, the program is started only if no running
        /// process matches its exe name.
        /// </summary>
        public static bool StartProcess(string processFullPath, bool bAllowMultipleInstances)
        {
            if (bAllowMultipleInstances)
            {
                return StartProcess(processFullPath);
            }

            CProcessList pList = CProcessList.GetProcessList();

            string pathOnly = "";
            string processExeToCheckFor = "";
            CCommon.GetSeperateFileAndPathFromFullPath( processFullPath, ref pathOnly, ref processExeToCheckFor );

            Process pDummyPtr = null;
            bool retBool = GetProcess_andStartNewInstIfNecessary(pList, processFullPath, processExeToCheckFor, ref pDummyPtr);
            return retBool;
        }

        /// <summary>
        /// Matches by exe name only, so a program with the same name started from another folder
        /// also counts as running.
        /// </summary>
        public static bool IsProcessCurrentlyRunning(string processFullPath)
        {
            CProcessList processList = CProcessList.GetProcessList();

            string pathOnly = "";
            string processExeToCheckFor = "";
            CCommon.GetSeperateFileAndPathFromFullPath(processFullPath, ref pathOnly, ref processExeToCheckFor);

            string pDummyString = "zzzz";
            string pDummyString2 = "zzzz";

            Process pDummyPtr = null;
            bool retBool = processList.FindProcessName(processExeToCheckFor, ref pDummyString, ref pDummyString2, ref pDummyPtr);

            return retBool;
        }

        /// <summary>
        /// Returns the last process whose main window title contains wName, with a case-sensitive
        /// match. WinGetHandle_fromWinTitle returns the first one instead. An empty wName matches
        /// every process.
        /// </summary>
        public static IntPtr GetWindowHandleWithTitleContainingThisString(string wName)
        {
            IntPtr result = IntPtr.Zero;

            foreach (var proc in Process.GetProcesses())
            {
                if (proc.MainWindowTitle.Contains(wName))
                {                    
                    result = proc.MainWindowHandle;
                }
            }

            return result;
        }



        public static bool OpenFileWithDefaultApp(string fileFullPath)
        {         
            string workingDir = "notset";
            string fileName   = "notset";

            CCommon.GetSeperateFileAndPathFromFullPath(fileFullPath, ref workingDir, ref fileName);
                       
            ProcessStartInfo x = new ProcessStartInfo(fileFullPath);
            x.Arguments        = Path.GetFileName(fileFullPath);
            x.UseShellExecute  = true;
            x.WorkingDirectory = Path.GetDirectoryName(workingDir);
            x.FileName         = fileFullPath;//this dont seem to matter.
            // Shell execute with the open verb starts whichever application is registered for the
            // file type.
            x.Verb             = "OPEN";
            
            try
            {
                Process.Start(x);
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Exceptions are swallowed and traced, for example when access is denied or the process
        /// has already exited.
        /// </summary>
        public static void KillProcess(Process process)
        {
            try
            {
                process.Kill();
            }
            catch (Exception)
            {
                System.Diagnostics.Trace.WriteLine("Killing process.  Access denied exception");
            }
        }

        /// <summary>
        /// Returns true whenever a match was found, even if killing it then failed. The process
        /// list is re-read on every call.
        /// </summary>
        public static bool KillProcess(string processName)
        {
            CProcessList processList = CProcessList.GetProcessList();

            string pDummyString  = "zzzz";
            string pDummyString3 = "zzzz";

            Process processPtr = null;
            bool retBool = processList.FindProcessName(processName, ref pDummyString, ref pDummyString3, ref processPtr);
            if (retBool)
            {
                KillProcess(processPtr);
            }
            return retBool;
        }

        public static void KillAllProcessesWithMatchingName(string processName)
        {
            // Repeats until no process with the name is found that has not been killed yet. A
            // process that is still listed after its kill, because it cannot be killed or is still
            // dying, is not tried again.
            List<int> killedIds = new List<int>();
            bool endLoop = false;
            while (!endLoop)
            {
                List<CProcessInfo> matches = new List<CProcessInfo>();
                CProcessList.GetProcessList().FindProcessesWithMatchingName(processName, ref matches);
                endLoop = true;
                foreach (CProcessInfo match in matches)
                {
                    if (!killedIds.Contains(match.m_process.Id))
                    {
                        killedIds.Add(match.m_process.Id);
                        KillProcess(match.m_process);
                        endLoop = false;
                    }
                }
            }
        }

        public static IntPtr WinGetHandle_fromWinTitle(string wName)
        {
            foreach (var proc in Process.GetProcesses())
            {
                if (proc.MainWindowTitle.Contains(wName))
                {
                    IntPtr result = proc.MainWindowHandle;
                    return result;
                }
            }

            return IntPtr.Zero;
        }

        /// <summary>
        /// An empty processExeToCheckFor means the file name from the start path is searched for.
        /// processPtr is set only when an existing process is found.
        /// </summary>
        public static bool GetProcess_andStartNewInstIfNecessary(CProcessList processList,
                                                                 String processFullPathToStartUp,
                                                                 String processExeToCheckFor,
                                                                 ref Process processPtr)
        {
            String pathOnly = "notset";
            String fileName = "notset";
            CCommon.GetSeperateFileAndPathFromFullPath(processFullPathToStartUp, ref pathOnly , ref fileName);

            string dummy1 = "zzzz";
            string dummy2 = "zzzz";

            bool retBool = false;
            if ( processExeToCheckFor == "" )
            {
                retBool = processList.FindProcessName(fileName, ref dummy1, ref dummy2, ref processPtr);
            }
            else
            {
                retBool = processList.FindProcessName(processExeToCheckFor, ref dummy1, ref dummy2, ref processPtr);
            }

            if ( retBool )
            {
                //process found, successfull
                return true;
            }
            else
            {
                //process not found. so startup the process.
                bool processStarted = StartProcess(processFullPathToStartUp);
                return processStarted;
            }
        }

        public static void PositionWindow(IntPtr winHandle, Rectangle rect)
        {
            // A zero handle is ignored.
            if (winHandle != IntPtr.Zero)
            {
                SetWindowPos(winHandle, IntPtr.Zero, rect.Left, rect.Top, rect.Width, rect.Height, (uint)(SWP_NOZORDER | SWP_SHOWWINDOW));
            }
        }

        public static Rectangle GetWindowRectangle(IntPtr handle)
        {
            var rect = new Rectangle();
            GetWindowRect( (int)handle, ref rect );

            // The native RECT holds left, top, right and bottom.
            return Rectangle.FromLTRB(rect.X, rect.Y, rect.Width, rect.Height);
        }

        public static void SetWindowRectangle(IntPtr handle, Rectangle rect)
        {
            MoveWindow(handle, rect.Left, rect.Top, (rect.Right - rect.Left), (rect.Bottom - rect.Top), true);
        }

        public static void BringWindowToFront(IntPtr handle)
        {
            // Windows may refuse the foreground change under its foreground-lock rules. The result
            // is ignored.
            SetForegroundWindow( handle );
        }
    }
}
