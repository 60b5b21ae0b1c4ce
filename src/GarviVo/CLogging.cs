/*
 * Appends timestamped lines to a daily log file kept in one folder per month under a static root
 * path. WriteMessageToLog formats the message and builds the folder and file names from the
 * current local time. It can turn newlines into commas through StringWithoutNewLines, then writes
 * under a shared static lock so callers in the same process do not interleave their appends. Write
 * failures go to a fallback file at the system drive root, and a failure there is swallowed.
 * Callers can reassign the public path and file name fields before logging.
 */
using System;
using System.IO;

namespace GarviVo
{
    public class CLogging
    {
        /// <summary>
        /// Shared by every call as the lock target; only its identity matters, since the class has
        /// no members.
        /// </summary>
        protected static CLoggingLock m_LoggingLock = new CLoggingLock();
        /// <summary>
        /// Root folder for all log output, ending in a backslash because folder names are appended
        /// to it directly.
        /// </summary>
        public static string m_LoggingPath = Environment.GetEnvironmentVariable("SystemDrive") + @"\logPathNotSetGarviVo\";
        /// <summary>
        /// Each day's file puts a date prefix in front of this name.
        /// </summary>
        public static string m_LoggingFileName = "logFile.txt";
        /// <summary>
        /// No code tests for ALLOW_NEWLINES; any setting other than 1 or 2 leaves the message
        /// unchanged.
        /// </summary>
        public const int ALLOW_NEWLINES = 0;
        public const int REMOVE_NEWLINES = 1;
        public const int ONLY_PRINT_BLANK_LINE = 2;
        static int lastYear = Globals.iNOTSET;
        static int lastMonth = Globals.iNOTSET;
        public const bool VERBOSE_LOGGING = false;

        //*************************************************************************************
        //*************************************************************************************        
        public static void WriteMessageToLog(int newLineSetting, string format, params object[] args)
        {
            try
            {
                DateTime datetimeNow = DateTime.Now;

                // A format that refers to more arguments than were passed throws here, and the
                // outer catch sends it to the fallback file.
                string s = string.Format(format, args);

                string dir = m_LoggingPath;
                // CreateDirectory does nothing when the folder already exists, so calling it on
                // every message is harmless.
                Directory.CreateDirectory(dir);
                string smonth = string.Format("{0}", datetimeNow.Month);
                // Pads the month to two digits: month 3 becomes "03", which gives the folder
                // "<root><year>-03\".
                if(smonth.Length<2)
                    smonth = "0" +smonth;
                string syear = string.Format("{0}-", datetimeNow.Year);
                dir = dir + syear + smonth + @"\";
                Directory.CreateDirectory(dir);

                //- prepare for next loop
                lastYear = datetimeNow.Year;
                lastMonth = datetimeNow.Month;                

                // The zero-padded date prefix gives file names such as "<year>-03-07-logFile.txt"
                // inside that month's folder.
                string dateStubStr = string.Format("{0:0000}-{1:00}-{2:00}-", datetimeNow.Year, datetimeNow.Month, datetimeNow.Day);
                String fileStr = dateStubStr + m_LoggingFileName;
                String path = dir + fileStr;
                if (newLineSetting == REMOVE_NEWLINES)
                    s = StringWithoutNewLines(s);

                // The timestamp and the file append both run inside the lock, and the file is
                // opened and closed for each message.
                lock (m_LoggingLock)
                {
                    // A blank-line request drops the message text and writes an empty line with no
                    // timestamp.
                    if (newLineSetting == ONLY_PRINT_BLANK_LINE)
                        s = "";
                    else
                    {
                        // The time prefix has the form "09:05:02-045 ": hours, minutes, seconds,
                        // then milliseconds padded to three digits.
                        string timeStubStr = string.Format("{0:00}:{1:00}:{2:00}-{3:000} ", datetimeNow.Hour, datetimeNow.Minute, datetimeNow.Second, datetimeNow.Millisecond);
                        s = timeStubStr + s;
                    }
                    try
                    {
                        // In append mode StreamWriter creates the file if it does not exist.
                        bool bAppendToFile = true;
                        using (StreamWriter sw = new StreamWriter(path, bAppendToFile))
                            sw.WriteLine(s);
                    }
                    catch (Exception e)
                    {
                        // If this fallback write also throws, the exception leaves this catch and
                        // reaches the outer catch, which tries the same file again with a
                        // different prefix.
                        string errorlogPath = Environment.GetEnvironmentVariable("SystemDrive") + "/watcherTestLog.txt";
                        StreamWriter sw = new StreamWriter(errorlogPath, true);
                        sw.WriteLine("exception writing regular log entry (2): " + e.ToString());
                        sw.Close();
                    }
                }
            }
            catch (Exception e)
            {
                // When the fallback file cannot be written either, the message is dropped rather
                // than thrown at the caller.
                try
                {
                    string errorlogPath = Environment.GetEnvironmentVariable("SystemDrive") + "/watcherTestLog.txt";
                    StreamWriter sw = new StreamWriter(errorlogPath, true);
                    sw.WriteLine("exception writing regular log entry: " + e.ToString());
                    sw.Close();
                }
                catch
                {
                }
            }
        }

        //*************************************************************************************
        //*************************************************************************************
        public static string StringWithoutNewLines(string str)
        {
            // Replaces only '\n'. A "\r\n" pair becomes "\r,", and an empty input returns "".
            String retStr = "";
            for (int i = 0; i < str.Length; i++)
            {
                if (str[i] == '\n')
                    retStr += ",";
                else
                    retStr += str[i];
            }
            return retStr;
        }
    }
}
