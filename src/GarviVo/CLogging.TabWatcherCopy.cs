/*
 * Appends timestamped lines to a daily log file inside a per-month subfolder of m_LoggingPath, and
 * serializes the writes with one shared static lock object. WriteMessageToLog formats the message,
 * creates the folders, optionally flattens newlines with StringWithoutNewLines, then appends under
 * the lock; any failure goes to a fixed fallback file on drive C instead of reaching the caller.
 */
using System;
using System.IO;

namespace GarviVo
{
    public class CLoggingLock
    {
    }
    
    public class CLogging
    {
        protected static CLoggingLock m_LoggingLock = new CLoggingLock();

        /// <summary>
        /// Folder prefix used with no separator added, so it must end in a backslash, as the
        /// default does.
        /// </summary>
        public static String m_LoggingPath     = "C:\\logPathNotSetGarviVo\\";
        public static String m_LoggingFileName = "logFile.txt";

        private static int lastYear  = Globals.iNOTSET;
        private static int lastMonth = Globals.iNOTSET;

        /// <summary>
        /// Values for newLineSetting; any other value, including ALLOW_NEWLINES, writes the message
        /// unchanged with its timestamp.
        /// </summary>
        public const int ALLOW_NEWLINES = 0;
        public const int REMOVE_NEWLINES = 1;
        public const int ONLY_PRINT_BLANK_LINE = 2;

        public const Boolean VERBOSE_LOGGING = false;

        public static void WriteMessageToLog(int newLineSetting, String format, params Object[] args)
        {
            try
            {
                DateTime d = DateTime.Now;
                // Formatting runs inside the try, so a format string that does not fit args is
                // caught below and reported to the fallback file.
                String s = String.Format(format, args);
                String folder = m_LoggingPath;
                Directory.CreateDirectory(folder);

                // Pads the month to two digits, so month 3 gives "03" and the subfolder name ends
                // in "-03".
                String monthStr = String.Format("{0}", d.Month);
                if(monthStr.Length < 2)
                    monthStr = "0" + monthStr;

                String yearStr = String.Format("{0}-", d.Year);
                folder += yearStr + monthStr + "\\";
                Directory.CreateDirectory(folder);
                lastYear  = d.Year;
                lastMonth = d.Month;

                // Month and day are padded to two digits, so day 5 of month 3 gives a file name
                // ending "-03-05-logFile.txt" with the default file name.
                String fileNameWithDate =  String.Format("{0:0000}-{1:00}-{2:00}-", d.Year, d.Month, d.Day) + m_LoggingFileName;
                folder = folder + fileNameWithDate;

                if(newLineSetting == CLogging.REMOVE_NEWLINES)
                {
                    s = CLogging.StringWithoutNewLines(s);
                }

                    lock (CLogging.m_LoggingLock)
                    {
                        // A blank-line request drops the formatted text and writes an empty line
                        // with no timestamp.
                        if(newLineSetting == CLogging.ONLY_PRINT_BLANK_LINE)
                        {
                            s = "";
                        }
                        else
                        {
                            String timeStr = String.Format("{0:00}:{1:00}:{2:00}-{3:000} ", d.Hour, d.Minute, d.Second, d.Millisecond);
                            s = timeStr + s;
                        }

                        try
                        {
                            Boolean b = true;
                            // Append mode creates the file if it is missing; opening it inside the
                            // lock keeps lines from threads of this process from interleaving.
                            using (StreamWriter stream = new StreamWriter(folder, b))
                                stream.WriteLine(s);
                        }
                        catch(Exception e2)
                        {
                            String logFolder = @"C:\watcherTestLog.txt";
                            StreamWriter stream2 = new StreamWriter(logFolder, true);
                            stream2.WriteLine("exception writing regular log entry (2): " + e2.ToString());
                            stream2.Close();  
                        }


                    }
            }
            catch(Exception e)
            {
                // When the fallback file cannot be written either, the message is dropped rather
                // than thrown at the caller.
                try
                {
                    String logFolder = @"C:\watcherTestLog.txt";
                    StreamWriter stream2 = new StreamWriter(logFolder, true);
                    stream2.WriteLine("exception writing regular log entry: " + e.ToString());
                    stream2.Close();
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Replaces each '\n' with a comma and leaves '\r' in place, so "a\r\nb" becomes "a\r,b"; a
        /// null str throws.
        /// </summary>
        public static String StringWithoutNewLines(String str)
        {
            String newStr = "";
            for(int i = 0; i < str.Length; i++)
            {
                if(str[i] == '\n')
                    newStr += ",";
                else
                    newStr = newStr + str[i];
            }

            return newStr;
        }
    }
}
