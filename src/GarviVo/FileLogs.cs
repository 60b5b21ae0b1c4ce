using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Windows.Forms;

namespace GarviVo
{
    //
    //A LogLine is the information needed to store an entry into the log - which is basically the file path, the log string and for rtf files, the colour code.
    //
    public class LogLine
    {
        public string m_filePath = "";
        public string m_log = "";
        /// <summary>
        /// -99 means no colour code has been given.
        /// </summary>
        public int m_colCode = Globals.iNOTSET;

        /// <summary>
        /// m_filePath is left empty here. FileLogs uses this constructor because it keeps the path
        /// once for all of its lines.
        /// </summary>
        public LogLine(string logStr, int colCode)
        {
            m_log = logStr;
            m_colCode = colCode;
        }

        public LogLine(string filePath, string logStr, int colCode)
        {
            m_filePath = filePath;
            m_log = logStr;
            m_colCode = colCode;
        }
    }

    //
    //a FileLogs is the list of LogLines for a particular logfile.
    //
    public class FileLogs
    {
        protected List<LogLine> m_logList = new List<LogLine>();
        protected string m_filePath = "";

        /// <summary>
        /// Groups lines that all go to one file path, so that they can be written in a single
        /// batch.
        /// </summary>
        public FileLogs(string filePath)
        {
            m_filePath = filePath;
        }

        public void GiveLogLine(string str, int colCode)
        {
            m_logList.Add(new LogLine(str, colCode));
        }

        public Boolean IsFilePathMatch(string inStr)
        {
            // This is an ordinal string compare. Paths that differ only in case or slash style
            // count as different files.
            return inStr == m_filePath;
        }

        public void WriteAllLinesToFile()
        {
            string path = CCommon.GetPathFromFileAndPath(m_filePath);
            // The directory is created first so that writing to a new log folder does not fail.
            CCommon.CreatePathIfNotExist(path);

            FileStream fs = null;

            for (int ii = 0; ii < m_logList.Count; ii++ )
            {
                LogLine line = m_logList[ii];
                // Only the last line lets the file be closed. Earlier lines ask for it to stay
                // open, so each batch costs one open and one close.
                Boolean keepFileOpen = ((ii < m_logList.Count - 1));

                RtfLogging.WriteLogToFile(ref m_filePath, ref line.m_log, line.m_colCode, ref fs, keepFileOpen);
            }

            // Clearing the list means a second call does not write the same lines again.
            m_logList.Clear();
        }
    }

    //
    //**********************************************************************************
    //
    //A CFileCache stores a list of LogLines, allowing us to defer our file open/close process for logging until we have enough logLines. 
    //
    public class CFileCache
    {
        protected Thread m_logWorkerThread = null;
        public volatile Boolean m_bEndLogWorkerThreadNow = false;
        public volatile Boolean m_bLogWorkerThreadRunning = false;

        public List<LogLine> m_allLogs = new List<LogLine>();
        public CLock m_allLogsLock = new CLock();

        //-------------------------------------------------------------------------
        public CFileCache()
        {
            // The worker thread starts as soon as the cache is created. It is a background thread,
            // so it does not keep the process alive; lines not yet written when the process ends
            // are lost unless TerminateMainWorkerThread is called first.
            StartMainWorkerThread();
        }

        //-------------------------------------------------------------------------
        ~CFileCache()
        {
            // The finalizer waits up to 5 seconds for the worker thread. It never runs while the
            // thread is still alive, because the running thread holds a reference to this object.
            TerminateMainWorkerThread();
        }

        //-------------------------------------------------------------------------
        public void AddLogToCache(string filePath, string logStr, int colourCode)
        {
            // The lock is needed because callers add lines while the worker thread swaps the list
            // out.
            lock (m_allLogsLock)
            {
                m_allLogs.Add(new LogLine(filePath, logStr, colourCode));
            }
        }

        //-------------------------------------------------------------------------
        public void StartMainWorkerThread()
        {
            //start the log worker thread
            if (m_logWorkerThread == null)
            {
                m_logWorkerThread = new Thread(this.DoLogWorkerThreadWork);
                m_logWorkerThread.IsBackground = true;
                m_logWorkerThread.Start();
            }
        }

        //-------------------------------------------------------------------------
        public void TerminateMainWorkerThread()
        {
            // set flag for worker thread to close
            m_bEndLogWorkerThreadNow = true;

            //wait until the log worker thread has finished
            int ms = 0;
            // Polls every 50 ms for at most 5000 ms, then returns even if the worker is still
            // writing.
            do
            {
                //leave time for thread to update
                Thread.Sleep(50);
                ms += 50;
            }
            while ((ms < 5 * 1000) && m_bLogWorkerThreadRunning);
        }

        //--------------------------------
        protected void DoLogWorkerThreadWork()
        {
            m_bLogWorkerThreadRunning = true;
            while (!m_bEndLogWorkerThreadNow)
            {
                // The 10 second wait is made of 1 second sleeps, so a stop request is seen within
                // about 1 second.
                for (int ii = 0; ii < 10; ii++)
                {
                    if (m_bEndLogWorkerThreadNow)
                        break;

                    //leave time for main thread
                    Thread.Sleep(1000);
                }

                List<LogLine> tempList;
                lock (m_allLogsLock)
                {
                    // The list is swapped while the lock is held, so the slow file writing below
                    // happens outside the lock and callers are not blocked.
                    tempList = m_allLogs;
                    m_allLogs = new List<LogLine>();
                }

                List<FileLogs> fileLogsList = new List<FileLogs>();

                for (int ii = 0; ii < tempList.Count; ii++)
                {
                    LogLine logLine = tempList[ii];
                    AllocateLogToFileList(fileLogsList, ref logLine);
                }

                for (int ii = 0; ii < fileLogsList.Count; ii++)
                {
                    fileLogsList[ii].WriteAllLinesToFile();
                }
            }//end of main loop

            // Lines added after the last swap are never written, because the loop exits without
            // flushing them.
            m_bLogWorkerThreadRunning = false;
        }

        //--------------------------------
        public void AllocateLogToFileList(List<FileLogs> fileLogsList, ref LogLine logLine)
        {
            Boolean matched = false;

            for (int ii = 0; ii < fileLogsList.Count; ii++)
            {
                // A new FileLogs is made only for a path not already in the list, so at most one
                // entry ever matches.
                if (fileLogsList[ii].IsFilePathMatch(logLine.m_filePath))
                {
                    matched = true;
                    fileLogsList[ii].GiveLogLine(logLine.m_log, logLine.m_colCode);
                }
            }

            if (!matched)
            {
                FileLogs tempLog = new FileLogs(logLine.m_filePath);
                tempLog.GiveLogLine(logLine.m_log, logLine.m_colCode);
                fileLogsList.Add(tempLog);
            }
        }
    };
}

//namespace  GarviVo
