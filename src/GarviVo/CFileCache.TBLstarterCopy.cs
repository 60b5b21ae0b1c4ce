/*
 * Buffers log lines in memory and writes them to their files from one background thread. Callers
 * add lines under m_allLogsLock. About every ten seconds the worker swaps the whole list for an
 * empty one under that lock, groups the lines it took by file path into FileLogs objects and
 * writes each group. Writing happens outside the lock, so adding a line never waits on file
 * output.
 */
using System.Collections.Generic;
using System.Threading;


namespace GarviVo
{
    public class CFileCache
    {
        public volatile bool m_bEndLogWorkerThreadNow = false;
        public volatile bool m_bLogWorkerThreadRunning = false;
        protected Thread m_logWorkerThread;
        public List<LogLine> m_allLogs = new List<LogLine>();
        public CLock m_allLogsLock = new CLock();

        public CFileCache()
        {
            StartMainWorkerThread();
        }
        ~CFileCache()		// destructor
        {
            TerminateMainWorkerThread();
        }

        public void AddLogToCache(string filePath, string logStr, int colourCode)
        {
            lock (m_allLogsLock)
            {
                m_allLogs.Add(new LogLine(filePath, logStr, colourCode));
            }
        }

        public void StartMainWorkerThread()
        {
            if (m_logWorkerThread == null)
            {
                m_logWorkerThread = new Thread(DoLogWorkerThreadWork);
                m_logWorkerThread.IsBackground = true;
                m_logWorkerThread.Start();
            }
        }
        // Request that the main worker thread terminates itself.
        // This function returns after the thread has terminated or after 5 seconds.
        public void TerminateMainWorkerThread()
        {
            // The do-while always sleeps at least 50 ms. It returns as soon as the worker clears
            // its running flag, or after 100 polls of 50 ms.
            m_bEndLogWorkerThreadNow = true;

            int maxTime = 5 * 1000;
            int timeElapsed = 0;

            do
            {
                System.Threading.Thread.Sleep(50);
                timeElapsed += 50;
            }
            while ((timeElapsed < maxTime) && (m_bLogWorkerThreadRunning == true));
        }
        protected void DoLogWorkerThreadWork()
        {
            m_bLogWorkerThreadRunning = true;
            while (!m_bEndLogWorkerThreadNow)
            {
                // Sleeps in one-second steps so a stop request is seen within about a second
                // rather than after all ten.
                for (int i = 0; (i < 10 && !m_bEndLogWorkerThreadNow); i++)
                {
                    Thread.Sleep(1000);
                }
                // When a stop is requested, the sleep loop ends but this swap and write still run
                // once, so lines queued before the request are flushed before the thread exits.
                List<LogLine> allLinesTaken = null;
                lock (m_allLogsLock)
                {
                    allLinesTaken = m_allLogs;
                    m_allLogs = new List<LogLine>();
                }

                List<FileLogs> fileLogsList = new List<FileLogs>();
                for (int i = 0; i < allLinesTaken.Count; i++)
                {
                    LogLine logLine = allLinesTaken[i];
                    AllocateLogToFileList(fileLogsList, ref logLine);
                }
                for (int i = 0; i < fileLogsList.Count; i++)
                {
                    fileLogsList[i].WriteAllLinesToFile();
                }
            }
            m_bLogWorkerThreadRunning = false;
        }
        
        public void AllocateLogToFileList(List<FileLogs> fileLogsList, ref LogLine logLine)
        {
            // Paths match only by exact string equality. A group is made only when no match
            // exists, so each line goes into exactly one group, and lines keep their queued order
            // within a file.
            bool bFoundMatch = false;
            for (int i = 0; i < fileLogsList.Count; i++)
            {
                if (fileLogsList[i].IsFilePathMatch(logLine.m_filePath))
                {
                    bFoundMatch = true;
                    fileLogsList[i].GiveLogLine(logLine.m_log, logLine.m_colCode);
                }
            }
            if (bFoundMatch == false)		// make a new entry in the list
            {
                FileLogs newFileLog = new FileLogs(logLine.m_filePath);
                newFileLog.GiveLogLine(logLine.m_log, logLine.m_colCode);
                fileLogsList.Add(newFileLog);
            }
        }

    }		// end of class
}
