using GarviVo;

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

namespace TableInstaller
{
    /// <summary>
    /// Runs the whole install on one background thread. Progress goes into m_installProgressStr as
    /// text for another thread to read.
    /// </summary>
    public class InstallThread
    {
        /// <summary>
        /// Fields are not zero-padded, so month 3 gives "3", not "03", and names do not sort
        /// correctly as text. The '-' and '_' separators are what GetDateTimeFromRunFolderName
        /// splits on, so changing them stops old backups from being pruned.
        /// </summary>
        const string DATETIMEFORMAT = "{0}-{1}-{2}_{3}-{4}-{5}";

        public static readonly string m_destInstallFolder = Environment.GetEnvironmentVariable("SystemDrive") + @"\ProgramData\Telremex";
        public static readonly string m_tmpExtractPath = Environment.GetEnvironmentVariable("SystemDrive") + @"\tmp\extracted";

        public string m_installProgressStr = "progress";

        public bool m_DOING_DEBUG_TEST = false;

        public volatile bool m_bEndMainWorkerThreadNow = false;
        public volatile bool m_bMainWorkerThreadRunning = false;
        protected Thread m_mainWorkerThread = null;
        public bool m_installProcedureIsCompleteOrFailed = false;

        public bool m_bMainFormIsClosing = false;

        public void DoInstallProcedureInBackgroundThead()
        {
            // Only the first call starts a thread. Later calls do nothing, even after that thread
            // has finished, so the procedure runs at most once per instance.
            if (m_mainWorkerThread == null)
            { 
                m_mainWorkerThread = new Thread( DoMainWorkerThreadWork );
                m_mainWorkerThread.Start();
            }
        }

        protected void DoMainWorkerThreadWork()
        {
            try
            {
                m_bEndMainWorkerThreadNow = false;
                m_bMainWorkerThreadRunning = true;

                DoInstallProcedure();
            }
            catch(Exception ex)
            {
                // Any exception ends the procedure here, and the message box is shown from the
                // worker thread.
                CLogging.WriteMessageToLog(CLogging.ALLOW_NEWLINES, "ERROR. installation failed. {0}", ex.ToString());
                MessageBox.Show("Error with installation");
            }
            
            // Set after success and after failure alike, so anything waiting on these flags always
            // sees an end.
            m_bMainWorkerThreadRunning = false;
            m_installProcedureIsCompleteOrFailed = true;
        }

        /// <summary>
        /// end of this function there is nothing going on with accessing ther eunning directory. can do a move
        /// or copy of run folder to modify it.
        /// </summary>
        public void GetRunFolderPathAndBackupRunFolderPath( ref string runFolderPath, ref string backupRunFolderPath)
        {
            // The backup name uses the current second, so two calls within the same second return
            // the same backup path.
            runFolderPath = m_destInstallFolder + @"\RunFolder";
            string dateAndTime = GetTimeAndDateNowString();
            backupRunFolderPath = runFolderPath + "_before_" + dateAndTime;
        }


        public String GetTimeAndDateNowString()
        {
            DateTime now = System.DateTime.Now;
            String returnStr = String.Format(DATETIMEFORMAT, now.Year, now.Month, now.Day, now.Hour, now.Minute, now.Second);
            return returnStr;
        }

        protected void KillAllOtherTableProcesses()
        {
            // KillProcess(string) kills only the first process found with each name. A second
            // instance of the same exe keeps running.
            m_installProgressStr = "Closing processes 1/8";
            CProcessHelper.KillProcess("TabWatcher.exe");

            m_installProgressStr = "Closing processes 2/8";
            CProcessHelper.KillProcess("64bitHelper.exe");

            m_installProgressStr = "Closing processes 3/8";
            CProcessHelper.KillProcess("PCSleep.exe");

            m_installProgressStr = "Closing processes 4/8";
            CProcessHelper.KillProcess("ScreenRotator.exe");

            m_installProgressStr = "Closing processes 5/8";
            CProcessHelper.KillProcess("TelremexApp.exe");

            m_installProgressStr = "Closing processes 6/8";
            CProcessHelper.KillProcess("TBLstarter.exe");

            m_installProgressStr = "Closing processes 7/8";
            CProcessHelper.KillProcess("TriInput.exe");

            m_installProgressStr = "Closing processes 8/8";
            CProcessHelper.KillProcess("WinTouchDriver.exe");

            m_installProgressStr = "Closing processes - done";
            // Process.Kill does not wait for exit. This pause gives the processes time to release
            // their files before they are copied over.
            Thread.Sleep(500);
        }

        protected void RestartTelremexApps()
        {
            string runFolderPath = "notset";
            string backupRunFolderPath = "notset";

            // Only runFolderPath is used here. The backup path is discarded.
            GetRunFolderPathAndBackupRunFolderPath(ref runFolderPath, ref backupRunFolderPath);

            //start the various programs
            m_installProgressStr = "Restarting processes 1/4";
            CProcessHelper.StartProcess(runFolderPath + @"\TriInput.exe");

            m_installProgressStr = "Restarting processes 2/4";
            CProcessHelper.StartProcess(runFolderPath + @"\WinTouchDriver.exe");

            m_installProgressStr = "Restarting processes 3/4";
            CProcessHelper.StartProcess(runFolderPath + @"\TBLstarter.exe");

            m_installProgressStr = "Restarting processes 4/4";
            CProcessHelper.StartProcess(runFolderPath + @"\TabWatcher.exe");
        }


        /// <summary>
        /// an entire procedure itself.
        /// </summary>
        protected void DoInstallProcedure()
        {
            // Programs are closed first so that files in the run folder are not in use while being
            // backed up and overwritten.
            KillAllOtherTableProcesses();
                       

            //extract the files.  at the moment
            m_installProgressStr = "Extracting files";

            // Each run stages into its own timestamped folder. The update files are taken from the
            // current working directory.
            string dateAndTimeNow = GetTimeAndDateNowString();             
            String extractionFolder = m_tmpExtractPath + @"\" + dateAndTimeNow;


            // With the debug flag set, neither copy into staging nor into the run folder happens.
            // Backup, ArrangeFiles and pruning still run.
            if( !m_DOING_DEBUG_TEST )
                FileIO.CopyAllFilesInDirToDir( "." , extractionFolder , false );

            // The closing flag is only checked between steps, so a step in progress always
            // finishes. Returning early also skips the restart, which leaves the programs closed.
            if (m_bMainFormIsClosing)
                return;

            //backup certain files / rename the running one
            m_installProgressStr = "Backing up previous install";

            string runFolderPath = "notset";
            string backupRunFolderPath = "notset";            
            GetRunFolderPathAndBackupRunFolderPath(ref runFolderPath, ref backupRunFolderPath);
            // The backup is taken before anything is overwritten. If there is no run folder, an
            // empty one is created so the install copy has a target.
            if (Directory.Exists(runFolderPath))
            {
                Directory.CreateDirectory(backupRunFolderPath);
                FileIO.CopyAllFilesInDirToDir(runFolderPath, backupRunFolderPath, false);
            }       
            else
            {
                Directory.CreateDirectory(runFolderPath);
            }

            if (m_bMainFormIsClosing)
                return;

            //copy the file different stuff
            m_installProgressStr = "Installing update";
            if ( !m_DOING_DEBUG_TEST )
                FileIO.CopyAllFilesInDirToDir(extractionFolder, runFolderPath , false );

            ArrangeFiles(runFolderPath);

            if (m_bMainFormIsClosing)
                return;

            m_installProgressStr = "Removing old backups";
            // Pruning runs after the new backup exists, so that backup counts toward the two kept.
            DeleteOldBackupRunFolders();

            if (m_bMainFormIsClosing)
                return;

            m_installProgressStr = "Restarting processes";
            RestartTelremexApps();

            m_installProgressStr = "Complete";
        }

        //this function can return false
        private bool GetDateTimeFromRunFolderName(string folderStr, ref DateTime dateTimeForCaller )
        {
            try
            {
                // The last six space-separated words are read as year, month, day, hour, minute,
                // second. For example, "RunFolder_before_Y-M-D_h-m-s" becomes "RunFolder before Y
                // M D h m s". Fewer than six words returns false. Non-numeric words or
                // out-of-range values throw, are logged, and return false.
                folderStr = CCommon.ReplaceAllInstancesOfChar(folderStr, '-', ' ');
                folderStr = CCommon.ReplaceAllInstancesOfChar(folderStr, '_', ' ');
                var words = folderStr.Split(' ');
                if (words.Length >= 6)
                {
                    var numsAr = new List<int>();
                    for (int i = 0; i < 6; i++)
                    {
                        int num = int.Parse(words[words.Length - 6 + i]);
                        numsAr.Add(num);
                    }

                    dateTimeForCaller = new DateTime(numsAr[0], numsAr[1], numsAr[2], numsAr[3], numsAr[4], numsAr[5]);
                    return true;
                }

                return false;
            }
            catch(Exception ex)
            {
                CLogging.WriteMessageToLog(CLogging.ALLOW_NEWLINES, "ERROR. datetime format wrong. " + ex.ToString());
                return false;
            }
        }

        protected void DeleteOldBackupRunFolders()
        {
            var folderList = FileIO.GetListOfFoldersInThisFolder(m_destInstallFolder );

            // With fewer than three subfolders in total, nothing is pruned. This count includes
            // RunFolder and any folder without a date.
            int keepMaxNumOldFolders = 2;
            if (folderList.Count  < keepMaxNumOldFolders + 1)
                return;

            //get a list of folders which are date and time coded
            var datedFolders = new List<FolderInfo>();
            for (int j = 0; j < folderList.Count; j++)
            {
                DateTime folderDateTime = new DateTime(0);
                if (GetDateTimeFromRunFolderName(folderList[j], ref folderDateTime))
                {
                    FolderInfo folderInfo = new FolderInfo(folderList[j], folderDateTime);
                    datedFolders.Add(folderInfo);
                }
            }

            //sort that folder list based on date/time
            datedFolders.Sort((x,y) => x.m_dateTime.CompareTo(y.m_dateTime));

            //delete the oldest ones, if need be
            int deleteErrorCount = 1;
            // After the ascending sort, all but the newest two dated folders are deleted. With 5
            // dated folders, indices 0 to 2 are deleted. Any folder whose name ends in six numeric
            // words counts as dated.
            for(int j = 0;  j < datedFolders.Count - keepMaxNumOldFolders; j++)
            {
                string folderPath = datedFolders[j].m_folderName;

                folderPath = CCommon.ReplaceAllInstancesOfChar(folderPath, '\\', '/');

                // If one folder cannot be deleted, the rest are still attempted.
                try
                {
                    Directory.Delete(folderPath, true); 
                }
                catch (Exception)
                { 
                    deleteErrorCount++;
                }
            }
        }

        private struct FolderInfo
        {
            public string m_folderName;
            public DateTime m_dateTime;

            public FolderInfo(string name, DateTime dateTime)
            {
                m_folderName = name;
                m_dateTime = dateTime;
            }
        }

        /// <summary>
        /// Moves two images from the run folder root into graphics\buttons after the update copy.
        /// </summary>
        private void ArrangeFiles(string runFolderPath)
        { 
            //move some files around to where they need to be.
            FileIO.MoveFileAndOverwriteOld(runFolderPath + @"\youtube.png", runFolderPath + @"\graphics\buttons\youtube.png");
            FileIO.MoveFileAndOverwriteOld(runFolderPath + @"\facebookButton.png", runFolderPath + @"\graphics\buttons\facebookButton.png");
        }
    }
}
