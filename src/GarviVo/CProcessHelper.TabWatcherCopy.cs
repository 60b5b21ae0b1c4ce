/*
 * Starts, finds and kills processes by executable path or name, and moves or focuses top-level
 * windows through user32 calls. Lookups go through CProcessList.GetProcessList and its find
 * methods, and paths pass through CCommon.GetSeperateFileAndPathFromFullPath before use. The
 * start-if-missing and kill-all helpers are built on the basic StartProcess and KillProcess
 * overloads, and no method keeps state between calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.Drawing;


namespace GarviVo
{
    public class CProcessHelper
    {
        private static readonly IntPtr HWND_TOPMOST = new IntPtr(-1);
        private const short SWP_NOMOVE = 0x0002;
        private const short SWP_NOSIZE = 1;
        private const short SWP_NOZORDER = 0x0004;
        private const int SWP_SHOWWINDOW = 0x0040;

        [DllImport("user32.dll")]
        private static extern bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int X, int Y,
           int cx, int cy, uint uFlags);

        [DllImport("user32.dll")]
        public static extern long GetWindowRect(int hWnd, ref Rectangle lpRect);

        [DllImport("user32.dll")]
        public static extern bool MoveWindow(IntPtr hWnd, int x, int y, int width, int height, bool bRepaint);

        [DllImport("user32.dll", SetLastError = true)]
        private static extern bool SetForegroundWindow(IntPtr hWnd);


        public static bool StartProcess(string processFullPath)
        {
            return StartProcess(processFullPath, "");
        }

        /// <summary>
        /// Starts the file-name part of the path with the folder part as working directory and
        /// returns false on any start exception; the finally disposes only this Process object, not
        /// the program it started.
        /// </summary>
        public static bool StartProcess(string processFullPath, string commandLineArgsStr)
        {
            string processEXE = "notset";
            string processFolderPath = "notset";
            CCommon.GetSeperateFileAndPathFromFullPath(processFullPath, ref processFolderPath, ref processEXE);
            
            Process process = new Process();
            process.StartInfo.FileName = processEXE;
            process.StartInfo.WorkingDirectory = processFolderPath;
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
        /// With bAllowMultipleInstances false, nothing starts when a process matching the path's
        /// file name is found; true always tries a new start.
        /// </summary>
        public static bool StartProcess(string processFullPath, bool bAllowMultipleInstances)
        {
            if (bAllowMultipleInstances)
                return StartProcess(processFullPath);

            CProcessList processList = CProcessList.GetProcessList();

            string processFolderPath = "";
            string processEXE = "";
            CCommon.GetSeperateFileAndPathFromFullPath(processFullPath, ref processFolderPath, ref processEXE);

            Process processPtr = null;
            bool started = GetProcess_andStartNewInstIfNecessary(processList, processFullPath, processEXE, ref processPtr);
            return started;
        }

        /// <summary>
        /// Only the file-name part is passed to FindProcessName, so the folder of a running copy is
        /// not compared here.
        /// </summary>
        public static bool IsProcessCurrentlyRunning(string processFullPath)
        {
            CProcessList processList = CProcessList.GetProcessList();

            string processFolderPath = "";
            string processEXE = "";
            CCommon.GetSeperateFileAndPathFromFullPath(processFullPath, ref processFolderPath, ref processEXE);

            string winName           = "zzzz";
            string processNameToSend = "zzzz";
            Process processPtr       = null;
                      
            bool found = processList.FindProcessName(processEXE, ref winName, ref processNameToSend, ref processPtr);
            return found;
        }

        /// <summary>
        /// Scans every process and keeps the last whose main window title contains wName,
        /// case-sensitive, so it can differ from WinGetHandle_fromWinTitle, which returns the
        /// first; returns IntPtr.Zero when none match.
        /// </summary>
        public static IntPtr GetWindowHandleWithTitleContainingThisString(string wName)
        {
            IntPtr handle = IntPtr.Zero;
            foreach(Process pList in Process.GetProcesses())
            {
                if(pList.MainWindowTitle.Contains(wName))
                {
                    handle = pList.MainWindowHandle;
                }
            }
            return handle;
        }   


        public static bool OpenFileWithDefaultApp(string fileFullPath)
        {
            string fileName   = "notset";
            string folderPath = "notset";
            CCommon.GetSeperateFileAndPathFromFullPath(fileFullPath, ref folderPath, ref fileName);

            // UseShellExecute with the OPEN verb makes the shell launch the program registered for
            // the file's type; false is returned if that throws.
            ProcessStartInfo startInfo = new ProcessStartInfo(fileFullPath);
            startInfo.Arguments = Path.GetFileName(fileFullPath);
            startInfo.UseShellExecute = true;
            startInfo.WorkingDirectory = Path.GetDirectoryName(folderPath);
            startInfo.FileName = fileFullPath;
            startInfo.Verb = "OPEN";

            try
            {
                Process.Start(startInfo);
                return true;
            }
            catch
            {
                return false;
            }
        }


        /// <summary>
        /// Any exception from Kill, such as the process having already exited, is written to Trace
        /// with the same text and not rethrown.
        /// </summary>
        public static void KillProcess(Process process)
        {
            try
            {
                process.Kill();
            }
            catch
            {
                System.Diagnostics.Trace.WriteLine("Killing process.  Access denied exception");
            }
        }


        /// <summary>
        /// Kills only the one process FindProcessName returns, and returns true when one was found
        /// even if the kill failed.
        /// </summary>
        public static bool KillProcess(string processName)
        {        
            CProcessList processList = CProcessList.GetProcessList();
            
            string winName           = "zzzz";
            string processNameToSend = "zzzz";
            Process processPtr       = null;

            bool found = processList.FindProcessName(processName, ref winName, ref processNameToSend, ref processPtr);
            
            if(found)
                KillProcess(processPtr);
        
            return found;
        }

        /// <summary>
        /// Loops until no match is found that has not been killed yet; a process still listed
        /// after its kill, because it cannot be killed or is still dying, is not tried again.
        /// </summary>
        public static void KillAllProcessesWithMatchingName(string processName)
        {        
            // Process ids already tried. Example: a pass that finds ids 10 and 12 kills both; if
            // the next pass still lists 12, it is skipped, finished stays true and the loop ends.
            List<int> killedIds = new List<int>();
            bool finished = false;
            while(finished == false)
            {
                List<CProcessInfo> matches = new List<CProcessInfo>();
                CProcessList.GetProcessList().FindProcessesWithMatchingName(processName, ref matches);
                finished = true;
                foreach(CProcessInfo match in matches)
                {
                    if(!killedIds.Contains(match.m_process.Id))
                    {
                        killedIds.Add(match.m_process.Id);
                        KillProcess(match.m_process);
                        finished = false;
                    }
                }
            }
        }

        public static IntPtr WinGetHandle_fromWinTitle(string wName)
        {
            foreach(Process pList in Process.GetProcesses())
            {
                if(pList.MainWindowTitle.Contains(wName))
                {
                    var handle = pList.MainWindowHandle;
                    return handle;
                }
            }
            return IntPtr.Zero;
        }

        /// <summary>
        /// An empty processExeToCheckFor means the exe name from the path is looked up, otherwise
        /// the given name is. Returns true both when found and when newly started, and processPtr
        /// is set only by the lookup.
        /// </summary>
        public static bool GetProcess_andStartNewInstIfNecessary(CProcessList processList, string processFullPathToStartUp, string processExeToCheckFor, ref Process processPtr)
        {
            string processEXE = "notset";
            string processFolderPath = "notset";
            CCommon.GetSeperateFileAndPathFromFullPath(processFullPathToStartUp, ref processFolderPath, ref processEXE);
            
            string winName           = "zzzz";
            string processNameToSend = "zzzz";

            bool found = false;
            if(processExeToCheckFor == "")
                found = processList.FindProcessName(processEXE, ref winName, ref processNameToSend, ref processPtr);
            else
                found = processList.FindProcessName(processExeToCheckFor, ref winName, ref processNameToSend, ref processPtr);
            
            if(found)
                return true;

            bool started = StartProcess(processFullPathToStartUp);

            return started;
        }

        public static void PositionWindow(IntPtr winHandle,  Rectangle rect)
        {
            if (winHandle != IntPtr.Zero)
            {
                // SWP_NOZORDER makes SetWindowPos ignore the insert-after handle and
                // SWP_SHOWWINDOW shows the window; rect.Width and rect.Height give the new size. A
                // zero handle is skipped.
                SetWindowPos( winHandle, IntPtr.Zero, rect.Left, rect.Top, rect.Width, rect.Height, SWP_SHOWWINDOW | SWP_NOZORDER);
            }
        }

        public static Rectangle GetWindowRectangle(IntPtr handle)
        {
            Rectangle res = default(Rectangle);
            // GetWindowRect fills screen coordinates as left, top, right, bottom, so the
            // Rectangle is rebuilt from those edges.
            GetWindowRect((int)handle, ref res);
            // Example: edges left 100, top 50, right 900, bottom 650 arrive in X, Y, Width, Height
            // and give a Rectangle at (100, 50) sized 800 by 600.
            return Rectangle.FromLTRB(res.X, res.Y, res.Width, res.Height);
        }

        public static void SetWindowRectangle(IntPtr handle, Rectangle rect)
        {
            // MoveWindow takes a size rather than edges, so width and height are the edge
            // differences; true asks for a repaint.
            MoveWindow(handle, rect.Left, rect.Top, rect.Right - rect.Left, rect.Bottom - rect.Top, true);
        }

        public static  void BringWindowToFront(IntPtr handle)
        {
            // The bool result is dropped, so callers cannot tell whether the window came to the
            // front.
            SetForegroundWindow(handle);
        }

    }
}
