/*
 * Holds the lines queued for one output file and writes them in order after making sure the file's
 * folder exists.
 */
using System.Collections.Generic;
using System.IO;

namespace GarviVo
{
    public class FileLogs
    {
        protected List<LogLine> m_logList = new List<LogLine>();
        protected string m_filePath = "";

        public FileLogs(string filePath)		// used for output log files
        {
            m_filePath = filePath;
        }

        public void GiveLogLine(string str, int colCode)
        {
            m_logList.Add(new LogLine(str, colCode));
        }

        public bool IsFilePathMatch(string inStr)
        {
            if (inStr == m_filePath)
                return true;
            return false;
        }

        public void WriteAllLinesToFile()
        {
            string path = CCommon.GetPathFromFileAndPath(m_filePath);
            CCommon.CreatePathIfNotExist(path);

            FileStream fs = null;

            // One FileStream variable is passed by reference to every write, so each call sees the
            // value the previous call left in it. Every line except the last asks for a line
            // ending.
            for (int i = 0; i < m_logList.Count; i++)
            {
                LogLine logLine = m_logList[i];
                bool bAddLineEnding = (i < m_logList.Count-1);
                RtfLogging.WriteLogToFile(ref m_filePath, ref logLine.m_log, logLine.m_colCode, ref fs, bAddLineEnding);
            }
            // Emptying the list means a second call writes nothing more.
            m_logList.Clear();
        }
    }
}
