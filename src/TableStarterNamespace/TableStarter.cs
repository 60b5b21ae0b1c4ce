/*
 * Runs a table display's helper actions from a polling worker thread. UI handlers store a status
 * message and put one action code in m_delayedAction. The worker loops about every 10 ms, takes
 * and clears that code, and runs the matching action: starting or killing the on-screen keyboard,
 * running the screen rotation program and waiting for it, or launching the table app. The same
 * loop fetches the latest published version number every ten minutes and looks for a keyboard
 * window every three seconds. Program paths are built from m_startupPath, and flags are re-read
 * from a params text file whenever one is asked for.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Diagnostics;
using GarviVo;
using System.Windows.Forms;
using System.Drawing;


namespace TableStarterNamespace
{
    public class TableStarter
    {
        public static string websiteRootURL = "http://www.garvetia.co.uk/";

        /// <summary>
        /// These codes are held in m_delayedAction. Only one action can be pending, so a second
        /// request made before the worker runs replaces the first.
        /// </summary>
        public const int DELAYEDACTION_none = 0;
        public const int DELAYEDACTION_startTableOverlay = 1;
        public const int DELAYEDACTION_rotateScreen = 2;
        public const int DELAYEDACTION_openOrToggleKeyboard = 3;

        public const int ROTATEDIRECTION_rot0orSameAsAreNow = 10;		// this is actually provided as a command line parameter to the rotation app
        public const int ROTATEDIRECTION_rot1relativeToNow = 11;        // this is actually provided as a command line parameter to the rotation app
        public const int ROTATEDIRECTION_rot2relativeToNow = 12;        // this is actually provided as a command line parameter to the rotation app
        public const int ROTATEDIRECTION_rot3relativeToNow = 13;        // this is actually provided as a command line parameter to the rotation app
        /// <summary>
        /// This value is never passed to the rotation program; DoRotateScreenOnceAction starts the
        /// program with no argument for it.
        /// </summary>
        public const int ROTATEDIRECTION_90degreesFromCurrent = 1000;

        /// <summary>
        /// StartMainWorkerThread sets this to false and TerminateMainWorkerThread sets it to true.
        /// The worker checks it once per pass.
        /// </summary>
        public volatile bool m_bEndMainWorkerThreadNow;
        public volatile bool m_bMainWorkerThreadRunning;
        protected Thread m_mainWorkerThread;

        /// <summary>
        /// Static, and set when a pass of the worker throws; nothing in this class clears it.
        /// </summary>
        public static bool m_bBeenSeriousError = false;
        /// <summary>
        /// Set when the table app fails to start; this class never resets it.
        /// </summary>
        public static bool m_bOverlayRefusingToStart = false;
        public int m_directionToRotateTo = ROTATEDIRECTION_90degreesFromCurrent;

        public int m_delayedAction;

        /// <summary>
        /// Built once, when the type is first used, from the SystemDrive environment variable
        /// followed by a fixed folder.
        /// </summary>
        public static string m_startupPath = Environment.GetEnvironmentVariable("SystemDrive") + "\\ProgramData\\Telremex\\RunFolder";

        protected DateTime m_lastGiantKeyboardCheckTime = System.DateTime.Now;

        protected bool m_bDateTimeBeedReadOnce = false;
        /// <summary>
        /// This time is static, but the read-once flag belongs to each instance, so every new
        /// instance still reads the version on its first pass.
        /// </summary>
        protected static DateTime latestTimeWebsiteVersionRead = System.DateTime.Now;
        public int m_latestWebsiteUpdateVersionNumber = Globals.iNOTSET;

        private string m_statusMessage = "";
        private DateTime m_timeWhenStatusMessageDisplayed = System.DateTime.Now;
        private TimeSpan m_durationToShowMessages = new TimeSpan(0, 0, 5);   // default to 5 secs

        /// <summary>
        /// Re-reads the params file on every call. The two getters below work the same way, each
        /// returning one of the three parsed values.
        /// </summary>
        public bool ShouldTelremexBeRestartedOnWakeup()
        {
            bool bShouldRestartTableOverlayOnWakeup = false;
            bool bIndDebugMode = false;
            int serialNum = Globals.iNOTSET;

            ReadParamsFile(ref bShouldRestartTableOverlayOnWakeup, ref bIndDebugMode, ref serialNum);
            return bShouldRestartTableOverlayOnWakeup;
        }

        public int GetCurrentInstalledVersionNumber()
        {
            return 39;
        }
        public bool AreInDebugMode()
        {
            bool bShouldRestartTableOverlayOnWakeup = false;
            bool bInDebugMode = false;
            int serialNum = Globals.iNOTSET;

            ReadParamsFile(ref bShouldRestartTableOverlayOnWakeup, ref bInDebugMode, ref serialNum);
            return bInDebugMode;
        }
        public int GetSerialNum()
        {
            bool bShouldRestartTableOverlayOnWakeup = false;
            bool bInDebugMode = false;
            int serialNum = Globals.iNOTSET;

            ReadParamsFile(ref bShouldRestartTableOverlayOnWakeup, ref bInDebugMode, ref serialNum);
            return serialNum;
        }


        /// <summary>
        /// All three outputs are reset first, so when no path is available they stay false, false
        /// and Globals.iNOTSET. Each line is tried against all three patterns, and a later matching
        /// line overrides an earlier one. Example: "Debug = 1" sets bInDebugMode true, and "SN = 0"
        /// sets serialNum to 0.
        /// </summary>
        protected void ReadParamsFile(ref bool bShouldRestartTableOverlayOnWakeup, ref bool bInDebugMode, ref int serialNum)
        {
            bShouldRestartTableOverlayOnWakeup = false;
            bInDebugMode = false;
            serialNum = Globals.iNOTSET;

            string fullPath = "notset";
            bool b = GetParamsFileFullPath(ref fullPath);
            if (b == false)
                return;
            string paramsStr = CCommon.GetFileContentsAsString(fullPath);
            int startCharIndex = 0;
            List<int> scannedVals = new List<int>();
            // Because this is a do-while, an empty file still gets one pass; the loop ends once
            // startCharIndex reaches the end of the text.
            do
            {
                string lineStr = CCommon.GetNextMessageLine(ref paramsStr, ref startCharIndex);
                if (CSscanf.Scan(ref lineStr, "Start Table App When Resume From Sleep = {0}", ref scannedVals) == 1)
                {
                    // Any nonzero value counts as true.
                    bShouldRestartTableOverlayOnWakeup = (scannedVals[0] != 0);
                }
                if (CSscanf.Scan(ref lineStr, "Debug = {0}", ref scannedVals) == 1)
                {
                    bInDebugMode = (scannedVals[0] != 0);
                }
                if (CSscanf.Scan(ref lineStr, "SN = {0}", ref scannedVals) == 1)
                {
                    serialNum = scannedVals[0];
                }
            }
            while (startCharIndex < paramsStr.Length);
        }


        //************** trim point ********for GarviVo
        public void StartMainWorkerThread()
        {
            // Only the first call makes a thread, and the field is never set back to null, so a
            // terminated worker is not restarted. This is not a background thread, so it keeps the
            // process alive until it ends.
            if (m_mainWorkerThread == null)
            {
                m_bEndMainWorkerThreadNow = false;
                m_mainWorkerThread = new Thread(DoMainWorkerThreadWork);
                m_mainWorkerThread.Start();
            }
        }

        public void TerminateMainWorkerThread()
        {
            // Returns after at least one 50 ms sleep. It then stops either as soon as the worker
            // clears its running flag or after 5000 ms in all, and it does not wait for the thread
            // beyond that.
            m_bEndMainWorkerThreadNow = true;

            int maxTime = 5 * 1000;
            int timeElapsed = 0;

            do
            {
                System.Threading.Thread.Sleep(50);
                timeElapsed += 50;
            }
            while ((timeElapsed < maxTime) && (m_bMainWorkerThreadRunning == true));
        }

        // Top of the loop is here
        protected void DoMainWorkerThreadWork()
        {
            // The outer handler makes sure the running flag below is still cleared if anything
            // escapes the loop.
            try
            {
                m_bMainWorkerThreadRunning = true;
                while (m_bEndMainWorkerThreadNow == false)
                {
                    // An exception in one pass is recorded in m_bBeenSeriousError and the loop
                    // goes on, but that pass skips the 10 ms sleep.
                    try
                    {
                        // Within a pass, the pending action runs first, so a long action such as a
                        // rotation wait delays the version check and the keyboard poll.
                        DoDelayedClickActions();
                        OccassionallyReadVersionNumberFromWebsite();
                        KillWeirdGiantKeyboard();

                        System.Threading.Thread.Sleep(10);
                    }
                    catch
                    {
                        TableStarter.m_bBeenSeriousError = true;
                    }
                }
            }
            catch
            {
            }
            m_bMainWorkerThreadRunning = false;
        }


        protected void KillWeirdGiantKeyboard()
        {
            TimeSpan pollWeirdGiantKeyboardInterval = new TimeSpan(0, 0, 3);
            // Throttled to one check every three seconds, measured from the time of the last
            // check.
            if (DateTime.Now < m_lastGiantKeyboardCheckTime + pollWeirdGiantKeyboardInterval)
                return;

            m_lastGiantKeyboardCheckTime = DateTime.Now;
            IntPtr pHandleWeirdKeyboard = CProcessHelper.GetWindowHandleWithTitleContainingThisString("Free Virtual Keyboard");
            // The window's rectangle is read only when the title search returns a nonzero handle.
            if (pHandleWeirdKeyboard != System.IntPtr.Zero)
            {
                Rectangle screenKeyboardRectangle = CProcessHelper.GetWindowRectangle(pHandleWeirdKeyboard);
            }
        }


        // Touch Planet MTouch is used for mult-capable touch screen on the Windows8 table
        protected void StartTouchGraph()
        {
            // The button is clicked only when StartMTouchController returns true, after a 3000 ms
            // wait that gives its window time to appear.
            bool bStarted = StartMTouchController();
            // the next step is to click the button so the current graph is displayed (instead of the sample graph we don't need).
            if (bStarted)
            {
                Thread.Sleep(3000);
                ClickTheGraphButton();
            }
        }
        protected bool StartMTouchController()
        {
            CProcessList processList = CProcessList.GetProcessList();
            Process processController = null;
            bool bRes = CProcessHelper.GetProcess_andStartNewInstIfNecessary(processList, "C:\\Program Files\\Touch Planet\\MTouch\\Controller.exe",
                                                                    "Controller.exe", ref processController);
            return bRes;
        }
        protected void ClickTheGraphButton()
        {
            IntPtr pWin = CProcessHelper.WinGetHandle_fromWinTitle("MTouch Controller");

            // first move the MTouch controller window to the second screen (Mtouch Controller always goes on the pimary display) , and make it the size of the whole screen
            Rectangle projectedScreenRect = new Rectangle();
            // With fewer than two screens the window is not moved. The message box then blocks
            // this thread until it is dismissed, and the clicks below still run afterwards.
            bool bResult = GetTopLeftCoordsOfSecondScreen(ref projectedScreenRect);
            if (bResult)
            {
                Rectangle rect2 = new Rectangle(projectedScreenRect.X, projectedScreenRect.Y, projectedScreenRect.Width, projectedScreenRect.Height);
                CProcessHelper.PositionWindow(pWin, rect2);
            }
            else
            {
                MessageBox.Show("window error");
            }
            // Before each click the window is brought to the front. The fixed point is converted
            // for screen number 0 each time.
            for (int i = 0; i < 3; i++)       // we click the graph button three times, two seconds apart.
            {
                CProcessHelper.BringWindowToFront(pWin);
                System.Threading.Thread.Sleep(2000);        // sometimes quicker on the button press if it 'falls through'
                int x1 = 251;
                int y1 = 194;
                Point rawPoint = new Point(x1, y1);
                int screenNum = 0;
                Point graphButtonCoord = MouseStuff.ScreenPointToMouseScreenCoord(rawPoint, screenNum);
                MouseStuff.MoveMouse(graphButtonCoord);
                MouseStuff.ClickMouse(graphButtonCoord);
            }
        }

        protected void StartVirtualMachines()
        {
            string fileShortcut = "virtualPC1shortcut";
            CProcessHelper.OpenFileWithDefaultApp(fileShortcut);
        }


        protected bool GetKeyboardProcessNameAndFullPath(ref string processName, ref string fullPath)
        {
            // Each path getter returns false only when m_startupPath equals Globals.PATHNOTSET.
            // Otherwise it appends a fixed file name to that folder.
            if (m_startupPath == Globals.PATHNOTSET)
                return false;

            processName = "FreeVK.exe";
            fullPath = m_startupPath + "\\" + processName;
            return true;
        }

        public bool GetTelremexAppFullPath(ref string fullPath)
        {
            if (m_startupPath == Globals.PATHNOTSET)
                return false;

            fullPath = m_startupPath + "\\TelremexApp.exe";
            return true;
        }

        protected bool GetTableStarterFullPath(ref string fullPath)
        {
            if (m_startupPath == Globals.PATHNOTSET)
                return false;

            fullPath = m_startupPath + "\\TBLstarter.exe";
            return true;
        }

        protected bool GetScreenRotatorFullPath(ref string fullPath)
        {
            if (m_startupPath == Globals.PATHNOTSET)
                return false;

            fullPath = m_startupPath + "\\ScreenRotator.exe";
            return true;
        }
        protected bool GetParamsFileFullPath(ref string fullPath)
        {
            if (m_startupPath == Globals.PATHNOTSET)
                return false;

            fullPath = m_startupPath + "\\params.txt";
            return true;
        }

        public void DoDelayedClickActions()
        {
            // so this function allows for light-bitmap fading to occur before table app is revealed.
            // (e.g. because light bitmaps are triggered on mouse action repsonses).
            // The action is taken and reset in one step, so a click made meanwhile is kept.
            int delayedAction = Interlocked.Exchange(ref m_delayedAction, DELAYEDACTION_none);
            // Code none, or any value not listed here, does nothing.
            if (delayedAction == DELAYEDACTION_startTableOverlay)
            {
                DoOpenTableOverlayActions();

            }
            else if (delayedAction == DELAYEDACTION_rotateScreen)
            {
                DoRotateScreenOnceAction(m_directionToRotateTo);
                // An empty message with zero seconds makes the next UpdateStatusMessages call
                // clear the rotating message once the rotation wait has ended.
                ShowStatusMessage("", 0);
            }
            else if (delayedAction == DELAYEDACTION_openOrToggleKeyboard)
            {
                OpenOrCloseKeyboard(false, false, true);
            }
        }
        public void DoSwitchToTableViewButtonClickAction()
        {
            ShowStatusMessage("Switching to table view...", 5);
            // A plain write that the worker picks up on its next pass, about 10 ms later unless it
            // is still busy with an earlier action.
            m_delayedAction = DELAYEDACTION_startTableOverlay;
        }
        public void DoStartTableOverlayDueToWakeUpAction()
        {
            // The overlay start is queued only when the params file asks for a restart on wake;
            // otherwise no message is shown and no action is queued.
            bool bShouldLaunchTelremexApp = ShouldTelremexBeRestartedOnWakeup();
            if (bShouldLaunchTelremexApp)
            {
                ShowStatusMessage("Switching to table view...", 5);
                m_delayedAction = DELAYEDACTION_startTableOverlay;
            }
        }
        public void DoRotateScreenButtonClickAction(int direction)
        {
            ShowStatusMessage("Rotating screen...", 3);
            // The direction is stored before the action code, because the worker reads
            // m_directionToRotateTo only after it takes the rotate action.
            m_directionToRotateTo = direction;
            m_delayedAction = DELAYEDACTION_rotateScreen;
        }
        public void DoShowKeyboardButtonPressAction()
        {
            string keyboardProcessName = "zzz";
            string fullPath = "zzz";
            GetKeyboardProcessNameAndFullPath(ref keyboardProcessName, ref fullPath);
            // The message is chosen from the keyboard's state now, but the toggle checks that
            // state again when the worker runs it.
            bool bIsRunning = CProcessHelper.IsProcessCurrentlyRunning(fullPath);

            if (!bIsRunning)
                ShowStatusMessage("Launching keyboard...", 3);
            else
                ShowStatusMessage("Closing keyboard...", 2);

            m_delayedAction = DELAYEDACTION_openOrToggleKeyboard;
        }

        protected void StartTelremexSoftware()
        {
            string fullPath = "notset";
            bool b = GetTelremexAppFullPath( ref fullPath);
            if (b == false)
                return;
            // A failed start sets m_bOverlayRefusingToStart; a missing path returns without
            // setting it.
            bool bRes = CProcessHelper.StartProcess(fullPath);
            if (bRes == false)
                m_bOverlayRefusingToStart = true;
        }


        // this finds the top left coord of the table pc screen. We need to know this so we can project windows correctly
        // and so display the right radial menu .
        protected bool GetTopLeftCoordsOfSecondScreen(ref Rectangle rectForCaller)
        {
            // Always uses the second entry in Screen.AllScreens. Example: a working area at (1920,
            // 40) sized 1920 by 1040 gives the rectangle (1920, 0, 1920, 1040), since the top
            // minus itself is always 0.
            if (Screen.AllScreens.Length < 2)
                return false;
            Screen projectedScreen = Screen.AllScreens[1];
            Rectangle screenRect = projectedScreen.WorkingArea;     // remember - this doesn't include the portion of the 
            // screen the task bar occupies
            int taskBarHeight = screenRect.Top;     // this is rough - but we do need the taskbar height at least 
                                                    // initially - because we are now going to be moving the window
                                                    // so we need to know where it is so that its made of sufficient height.

            rectForCaller = new Rectangle(screenRect.Left, screenRect.Top - taskBarHeight, screenRect.Width, screenRect.Height);
            return true;
        }

        public void UpdateStatusMessages(Label messageLabel)
        {
            // Once the display time has passed, the label is cleared. Within that time, the first
            // call sets the message and each later call adds one dot until the text is 50
            // characters long. Example: "Rotating screen..." is 18 characters, so 32 calls fill it
            // to 50.
            if (DateTime.Now > m_timeWhenStatusMessageDisplayed + m_durationToShowMessages)
            {
                // Because of the StartsWith check, a new message replaces an old one still on the
                // label instead of gaining dots after it.
                if (messageLabel.Text.Length > 0)
                {
                    messageLabel.Text = "";
                }
            }
            else
            {
                // set label
                if ((messageLabel.Text.Length > 0) && messageLabel.Text.StartsWith(m_statusMessage))
                {
                    // message is now displaying
                    if (messageLabel.Text.Length < 50)
                        messageLabel.Text += '.';
                }
                else
                {
                    // message has not been set yet
                    messageLabel.Text = m_statusMessage;
                }
            }
        }

        public void ShowStatusMessage(string messageStr, int numSeconds)
        {
            m_timeWhenStatusMessageDisplayed = System.DateTime.Now;
            // Example: ShowStatusMessage("", 0) gives a zero duration, so the next
            // UpdateStatusMessages call clears the label.
            m_durationToShowMessages = new TimeSpan(0, 0, numSeconds);
            m_statusMessage = messageStr;
        }

        protected void DoOpenTableOverlayActions()
        {
            // The keyboard is closed, and the rotation program is run with argument 0 and waited
            // on, before the table app is started, so the app starts in that orientation.
            OpenOrCloseKeyboard(false, true, false);
            RotateScreenBackToNormalRotation();
            StartTelremexSoftware();
        }

        protected void RotateScreenBackToNormalRotation()
        {
            string argsStr = "0";
            string fullPath = "notset";
            bool bFuncResult = GetScreenRotatorFullPath(ref fullPath);
            if (bFuncResult == false)
                return;
            // first put it back to the normal rotation because otherwise you might be in a different rotation
            // whilst in the table app process and it probably looks a little silly .
            CProcessHelper.StartProcess(fullPath, argsStr);
            WaitForScreenRotationToFinished();
        }

        protected void WaitForScreenRotationToFinished()
        {
            System.Threading.Thread.Sleep(500);       // just a little sleep because the program appears to die immediately
            // After the first 500 ms wait there are up to 30 checks a second apart, so this blocks
            // the worker for about 30.5 seconds at most. It returns at once if the path is
            // unavailable.
            bool bIsRunning = true;
            // and then restarts so we miss it if we don't sleep very briefly.
            for (int i = 0; (bIsRunning && (i < 30)); i++)
            {
                string fullPath = "notset";
                bool bFuncResult = GetScreenRotatorFullPath(ref fullPath);
                if (bFuncResult == false)
                    return;
                bIsRunning = CProcessHelper.IsProcessCurrentlyRunning(fullPath);
                if (bIsRunning)
                    System.Threading.Thread.Sleep(1000);
            }
        }


        protected void DoRotateScreenOnceAction(int direction)
        {
            string fullPath = "notset";
            bool bFuncResult = GetScreenRotatorFullPath(ref fullPath);
            if (bFuncResult == false)
                return;
            // Example: direction 12 runs the program with argument "12", and 1000 runs it with no
            // arguments. Any other value starts nothing but still reaches the wait below, which
            // then ends after its first check if the program is not running.
            if (direction >= ROTATEDIRECTION_rot0orSameAsAreNow && direction <= ROTATEDIRECTION_rot3relativeToNow)
            {
                // the rotation one with arguments passed sets to an exact position ignoring
                // the current rotation
                string argsStr = "zzz";
                if (direction == ROTATEDIRECTION_rot0orSameAsAreNow)
                    argsStr = "10";
                else if (direction == ROTATEDIRECTION_rot1relativeToNow)
                    argsStr = "11";
                else if (direction == ROTATEDIRECTION_rot2relativeToNow)
                    argsStr = "12";
                else if (direction == ROTATEDIRECTION_rot3relativeToNow)
                    argsStr = "13";
                else
                    argsStr = "";

                bool b = CProcessHelper.StartProcess(fullPath, argsStr);
                // A failed start returns without waiting, as there is no rotation to wait for.
                if (b == false)
                    return;
            }
            else if (direction == ROTATEDIRECTION_90degreesFromCurrent)
            {
                // the rotation one without args rotates just 90 degrees clockwise relative to
                // the current orientation
                bool b = CProcessHelper.StartProcess(fullPath);
                if (b == false)
                    return;
            }
            WaitForScreenRotationToFinished();
        }


        // Opens, closes or toggles the on-screen keyboard.
        protected void OpenOrCloseKeyboard(bool bOpen, bool bClose, bool bToggle)
        {
            string keyboardProcessName = "zzz";
            string fullPath = "zzz";
            GetKeyboardProcessNameAndFullPath(ref keyboardProcessName, ref fullPath);
            bool bKeyboardIsRunning = CProcessHelper.IsProcessCurrentlyRunning(fullPath);

            // One request is honoured: bOpen takes priority over bClose, and bClose over bToggle.
            // Nothing happens if the keyboard is already in the wanted state.
            bool bRequestOpenKeyboard = false;
            bool bRequestCloseKeyboard = false;
            if (bOpen)		// we wan't it open
            {
                if (!bKeyboardIsRunning)
                {
                    bRequestOpenKeyboard = true;
                }
            }
            else if (bClose)		// we wan't it closed
            {
                if (bKeyboardIsRunning)
                {
                    bRequestCloseKeyboard = true;
                }
            }
            else if (bToggle)		// we wan't it opposite of what it is
            {
                if (bKeyboardIsRunning)
                {
                    bRequestCloseKeyboard = true;
                }
                else
                {
                    bRequestOpenKeyboard = true;
                }
            }

            if (bRequestOpenKeyboard)
            {

                CProcessHelper.StartProcess(fullPath, false);
            }


            if (bRequestCloseKeyboard)
            {
                // Whether the keyboard runs is checked by its full path, but closing it kills by
                // process name.
                CProcessHelper.KillProcess(keyboardProcessName);
            }
        }

        protected void OccassionallyReadVersionNumberFromWebsite()
        {
            // The web site now contains an up to date version number.
            // It is read every 10 minutes.
            TimeSpan webSitePollInterval = new TimeSpan(0, 10, 0);
            // The per-instance flag makes the first pass read at once, since the stored time
            // starts at load. The timestamp is set before the download, so a failed or throwing
            // download still waits ten minutes before the next try.
            if (m_bDateTimeBeedReadOnce == false || DateTime.Now > latestTimeWebsiteVersionRead + webSitePollInterval)
            {
                m_bDateTimeBeedReadOnce = true;
                latestTimeWebsiteVersionRead = DateTime.Now;
                int latestUpdateAvailableFromWebsite = Globals.iNOTSET;
                bool bGotVersion = GetLatestSoftwareVersionFromWebsite(ref latestUpdateAvailableFromWebsite);
                if (bGotVersion)
                {
                    m_latestWebsiteUpdateVersionNumber = latestUpdateAvailableFromWebsite;
                }
            }
        }

        protected bool GetLatestSoftwareVersionFromWebsite(ref int versionForCaller)
        {
            versionForCaller = Globals.iNOTSET;
            // WebClient.DownloadString throws on network or server errors. The exception leaves
            // this method, and the worker loop catches it; the using block disposes the client
            // either way.
            using (System.Net.WebClient wc = new System.Net.WebClient())
            {
                string fullUrl = websiteRootURL + "updates.html";
                string updatesFileContentsFromWebsite = wc.DownloadString(fullUrl);

                int i = 0;
                bool bSearchString = false;
                string str = "LATESTUPDATEVERSION=";
                string matchStr = "";
                // Scans one character at a time for the marker text. On a mismatch it starts
                // matching again, keeping the current character if it begins the marker. When the
                // marker is found, i stays on its final '=', and the digit scan starts from there.
                for (; i < updatesFileContentsFromWebsite.Length; i++)
                {
                    char c = updatesFileContentsFromWebsite[i];
                    char ref1 = str[matchStr.Length];
                    if (c == ref1)
                    {
                        matchStr += c;
                        if (matchStr.Length == str.Length)
                        {
                            bSearchString = true;   // found the search string
                            break;
                        }
                    }
                    else
                    {
                        matchStr = "";
                        if (c == str[0])
                            matchStr += c;
                    }
                }
                if (bSearchString == true)
                {
                    string valueStr = "";
                    // Skips any non-digits and then parses the first run of digits after the
                    // marker. Example: "LATESTUPDATEVERSION= 41<br>" gives 41.
                    for (; i < updatesFileContentsFromWebsite.Length; i++)
                    {
                        char c = updatesFileContentsFromWebsite[i];
                        if (c >= '0' && c <= '9')
                        {
                            valueStr += c;
                        }
                        else
                        {
                            if (valueStr.Length > 0)
                            {
                                int foundVal = int.Parse(valueStr);
                                versionForCaller = foundVal;
                                return true;
                            }
                        }
                    }
                    // The digits may end the page.
                    if (valueStr.Length > 0)
                    {
                        versionForCaller = int.Parse(valueStr);
                        return true;
                    }
                }
            }
            return false;
        }

        public void GetFileNameAndURLofUpdateDownload(int versionNum, ref string fileName, ref string fullURL)
        {
            // Example: version 41 gives "TableInstaller_v41.exe", which is appended to the site
            // root after "/Updates/".
            fileName = string.Format("TableInstaller_v{0}.exe", versionNum);
            fullURL = websiteRootURL + "/Updates/" + fileName;
        }
    }
}
