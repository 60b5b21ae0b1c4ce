/*
 * Static helpers for reading and writing whole text files, splitting paths, pulling values out of
 * "key = value" lines, parsing integer lists and walking a message line by line. DateTimeToString
 * and StringToDateTime are a matched pair that share one colon-and-space layout, and parse
 * failures are logged through CLogging. The only shared state is m_debugCounter, which
 * GetNextMessageLine bumps. GetNextMessageLine is meant to be called repeatedly with the same
 * index variable, which each call advances.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;		// for reading files
using System.Text;
using System.Drawing;


namespace GarviVo
{
    public static class CCommon
    {
        public static int m_debugCounter = 0;       // serves no useful purpose, just used as a debugging counter to ref from debugger
        /// <summary>
        /// Reads one character at a time. A missing file, a read error and an empty file all give
        /// "", so callers cannot tell these apart.
        /// </summary>
        public static string GetFileContentsAsString(string pathAndFile)
        {
            StringBuilder stringBuilder = new StringBuilder();

            StreamReader streamReader = null;
            try
            {
                streamReader = new StreamReader(pathAndFile);

                int nextChar = streamReader.Read();
                while (nextChar >= 0)
                {
                    stringBuilder.Append((char)nextChar);
                    nextChar = streamReader.Read();
                }
                streamReader.Close();
            }
            catch
            {
                if (streamReader != null)
                    streamReader.Close();
                // Setting the reader to null is the failure flag tested below; without it, a read
                // that failed partway would return the partial text.
                streamReader = null;
            }
            if (streamReader == null)
                return "";
            return stringBuilder.ToString();
        }


        /// <summary>
        /// Unlike the reader above, errors such as a bad path or a missing folder are not caught
        /// and reach the caller.
        /// </summary>
        public static void WriteStringToFile(string outputPath, string str)
        {
            using (StreamWriter sw = new StreamWriter(outputPath))
            {
                for (int i = 0; i < str.Length; i++)
                {
                    sw.Write(str[i]);
                }
            }
        }

        public static void CreatePathIfNotExist(string path)
        {
            bool bExists = System.IO.Directory.Exists(path);
            if (!bExists)
                System.IO.Directory.CreateDirectory(path);
        }


        public static string GetPathFromFileAndPath(string inStr)
        {
            string fileName = "notset";
            string path = "notset";
            GetSeperateFileAndPathFromFullPath(inStr, ref path, ref fileName);
            return path;
        }


        public static void  GetSeperateFileAndPathFromFullPath(string fullPathIn, ref string pathOut, ref string fileOut)
        {
            // first find us the slash between the path and the file
            int i = fullPathIn.Length - 1;
            // A one-character input such as "x" has i = 0 and ends here.
            if (i <= 0)
            {
                pathOut = "error";
                fileOut = "error";
                return;
            }
            // Trace "C:\dir\f.txt" (length 12): i starts at 11 and stops at the slash at 6, giving
            // path "C:\dir" and file "f.txt". A trailing slash, as in "dir\", stops at once and
            // gives path "dir" and file "".
            for (; (fullPathIn[i] != '/') && (fullPathIn[i] != '\\') && i >= 1; i--)
            {
            }
            pathOut = fullPathIn.Substring(0, i);

            int fileCharPos = Globals.iNOTSET;
            // When i reaches 0 the character there is kept in the file name even if it is a slash,
            // so "\f.txt" gives path "" and file "\f.txt".
            if (i == 0)
                fileCharPos = 0;
            else
                fileCharPos = i + 1;
            int numOfFileChars = fullPathIn.Length - fileCharPos;

            fileOut = fullPathIn.Substring(fileCharPos, numOfFileChars);
        }

        public static string GetFileNameStrippedOfFileExtension(string inStr)
        {
            // Cuts at the first dot, so "a.b.txt" gives "a", and a full path with a dot in a
            // folder name is cut inside the folder.
            string outStr = GetStringBeforeCharacter(inStr, '.');
            return outStr;
        }

        public static string GetTimeStrWithMSecs(DateTime dateTime)
        {
            // Fields are not zero-padded, so 9 h 5 min 3 s 7 ms gives "9:5:3  7".
            return string.Format("{0}:{1}:{2}  {3}",
                    dateTime.Hour, dateTime.Minute, dateTime.Second, dateTime.Millisecond);
        }
        public static string GetTimespanStrWithMsecs(TimeSpan timeSpan)
        {
            // Hours is the hours part only, so a span of 26 hours shows 2 and the day is dropped.
            return string.Format("{0}:{1}:{2}  {3}",
                    timeSpan.Hours, timeSpan.Minutes, timeSpan.Seconds, timeSpan.Milliseconds);
        }
        public static string GetTrueFalseStr(bool b)
        {
            if (b)
                return "true";
            return "false";
        }
        public static string DateTimeToString(DateTime dateTime)
        {
            string s = string.Format("{0}:{1}:{2} {3}:{4}:{5} {6}",
                   dateTime.Day, dateTime.Month, dateTime.Year, dateTime.Hour, dateTime.Minute, dateTime.Second, dateTime.Millisecond);
            return s;
        }
        public static DateTime StringToDateTime(string inString)
        {
            try
            {
                List<int> ints = new List<int>();
                CSscanf.Scan(ref inString, "{0}:{1}:{2} {3}:{4}:{5} {6}", ref ints);
                // Any exception, including an index out of range when fewer than seven numbers
                // come back, or an invalid month or day, goes to the catch below.
                DateTime dateTime = new DateTime(ints[2], ints[1], ints[0], ints[3], ints[4], ints[5], ints[6]);
                return dateTime;
            }
            catch (Exception exc)
            {
                CLogging.WriteMessageToLog(CLogging.ALLOW_NEWLINES, "ERROR. time format wrong. " + exc.ToString());

                return System.DateTime.Now;
            }
        }
        public static void SetRectangletoNotSet(ref Rectangle rect)
        {
            // All four edges are equal, so the result has width and height 0, placed at iNOTSET.
            SetRectangle(ref rect, Globals.iNOTSET, Globals.iNOTSET, Globals.iNOTSET, Globals.iNOTSET);
        }


        public static void SetRectangle(ref Rectangle rect, int left, int top, int right, int bottom)
        {
            // Edges left 10, top 20, right 110, bottom 70 give width 100 and height 50. Right
            // below left gives a negative width, which is not checked.
            int width = right - left;
            int height = bottom - top;
            rect = new Rectangle(left, top, width, height);
        }
        public static void SwapRectangles(ref Rectangle pRect1, ref Rectangle pRect2)
        {
            Rectangle rectFor2 = new Rectangle(pRect1.Left, pRect1.Top, pRect1.Width, pRect1.Height);
            pRect1 = new Rectangle(pRect2.Left, pRect2.Top, pRect2.Width, pRect2.Height);
            pRect2 = new Rectangle(rectFor2.Left, rectFor2.Top, rectFor2.Width, rectFor2.Height);
        }

        // serves the same purpose as VB 'LEFT$() function
        public static string StringLeft(this string str, int length)
        {
            // A negative length still reaches Substring and throws.
            return str.Substring(0, Math.Min(length, str.Length));
        }

        public static string GetStringAfterEqualsSign(string inString)
        {
            return GetStringAfterCharacter(inString, '=').Trim();
        }

        public static string GetStringAfterCharacter(string inString, char searchChar)
        {
            bool bfound = false;
            int i = 0;
            // Stops at the first match, so "a=b=c" gives "b=c"; a missing character gives "".
            while (!bfound && i < inString.Length)
            {
                if (inString[i] == searchChar)
                {
                    bfound = true;
                }
                else
                {
                    i++;
                }
            }
            if (bfound)
            {
                string outString = "";
                for (int i2 = i + 1; i2 < inString.Length; i2++)
                {
                    outString += inString[i2];
                }
                return outString.Trim();
            }
            return "";
        }

        public static string GetStringBeforeEqualsSign(string inString)
        {
            return GetStringBeforeCharacter(inString, '=');
        }
        public static string GetStringBeforeColon(string inString)
        {
            return GetStringBeforeCharacter(inString, ':');
        }
        public static string GetStringBeforeCharacter(string inString, char searchChar)
        {
            int i = 0;
            StringBuilder outString = new StringBuilder();
            // "key=v" gives "key" and "=v" gives "", because a match at index 0 returns the empty
            // builder.
            while (i < inString.Length)
            {
                char c = inString[i];
                if (c == searchChar)
                {
                    return outString.ToString();
                }
                outString.Append(c);
                i++;
            }
            return inString;
        }


        // Here is where we strip the carriage return and line feed characters from the line.
        public static string GetNextMessageLine(ref string wholeMessage, ref int startCharIndex)
        {
            m_debugCounter += 1;
            int currPos = startCharIndex;
            StringBuilder lineStr = new StringBuilder();

            // An empty line also returns "", so reaching the end is best detected by comparing
            // startCharIndex with wholeMessage.Length.
            if (currPos >= wholeMessage.Length)
                return "";
            char nextChar = wholeMessage[currPos];
            // Trace "ab\r\ncd" from 0: the first call returns "ab" and sets the index to 4, the
            // second returns "cd" and sets it to 7. At the last character nextChar is not
            // refreshed, so the bounds test ends the loop.
            while (nextChar != '\n' && currPos < wholeMessage.Length)
            {
                if (nextChar != '\r')
                {
                    lineStr.Append(nextChar);
                }
                currPos += 1;
                if (currPos < wholeMessage.Length)
                    nextChar = wholeMessage[currPos];
            }
            currPos += 1;
            startCharIndex = currPos;
            return lineStr.ToString();
        }
        //*****************************************************************************
        public static string IntListToString(ref List<int> list, string seperatorStr)
        {
            StringBuilder str = new StringBuilder();
            // The list [1, 2, 3] with ", " gives "1, 2, 3", and an empty list gives "".
            for (int i = 0; i < list.Count; i++)
            {
                if (i > 0)
                {
                    str.Append(seperatorStr);
                }
                str.Append(list[i].ToString());
            }
            return str.ToString();
        }

        // ******************** trim point for GarviVo    ************************
        public static List<int> GetIntListFromString(string inString)
        {
            List<int> intList = new List<int>();

            // "1.2, -3<4" splits into "1", "2", "", "", "3", "4" and yields [1, 2, 3, 4].
            string [] strList = inString.Split(new char[] { '.', ' ', ',', '-', '<' });

            int valOut = Globals.iNOTSET;
            for (int i = 0; i < strList.Length; i++)
            {
                if (GetIntFromString(strList[i], ref valOut))
                {
                    intList.Add(valOut);
                }
            }
            return intList;
        }


        public static bool GetSecondPartOfLine_afterEqualsSign(string lineStr, string leftString,
                                    ref string resultString)
        {
            // LEFT$ function sews up the potential anomaly if one string is shorter than the other.
            if(String.Equals(lineStr.StringLeft(leftString.Length), leftString)) 
            {
                resultString = CCommon.GetStringAfterEqualsSign(lineStr);
                return true;
            }
            return false;
        }

        // Returns true if no errors occurred
        // returns false if the string was empty or any error detected. (e.g. non digit character)
        public static bool GetIntFromString(string str, ref int val)
        {
            // val is only meaningful when the result is true. "--5" fails because the second '-'
            // is not a digit, and "-2147483648" fails because 2147483648 overflows before the sign
            // is applied.
            if (str.Length == 0)
                return false;
            bool bRes = false;
            bool bNeg = false;
            char c = str[0];
            if (c == '-')
            {
                bNeg = true;
                string posStr = str.Substring(1);
                bRes = GetIntFromPositiveString(posStr, ref val);
            }
            else
            {
                bRes = GetIntFromPositiveString(str, ref val);
            }
            if (bNeg)
            {
                val = -val;
            }
            return bRes;
        }

        public static bool GetIntFromPositiveString(string str, ref int val)
        {
            if (str.Length == 0)
                return false;
            char c = str[0];
            Int32 v;
            bool bRes;
            // "12abc" passes the first-digit test but int.Parse throws FormatException, so the
            // result is false. An out-of-range number such as "99999999999" throws
            // OverflowException, which the second catch turns into false.
            if (c >= '0' && c <= '9')
            {
                try
                {
                    v = int.Parse(str);
                    val = (int)v;
                    bRes = true;
                }
                catch (FormatException)
                {
                    bRes = false;
                }
                catch
                {
                    bRes = false;
                }
            }
            else
                return false;
            return bRes;
        }


        //*******************************************************************
        public static string GetStringBeforeBracketPart(string inString)
        {
            string outStr = "";
            for (int i = 0; i < inString.Length; i++)
            {
                char c = inString[i];
                if (c == '(')
                    break;  // we have hit the page ref (e.g. page xx) part of line
                outStr += c;
            }
            // "Title (page 4)" gives "Title", and a line with no bracket is returned whole after
            // trimming.
            outStr = outStr.Trim();
            return outStr;
        }

        public static string ReplaceAllInstancesOfChar(string inStr, char inChar, char outChar)
        {
            string outStr = "";

            // For example "a-b-c" with '-' and '_' gives "a_b_c".
            for (int j = 0; j < inStr.Length; j++)
            {
                if (inStr[j] == inChar)
                    outStr = outStr + outChar;
                else
                    outStr = outStr + inStr[j];
            }
            return outStr;
        }
        public static string ReplaceAllInstancesOfString(string srcString, string strToRemove, string strToReplaceWith)
        {
            string[] strs = new string[] { strToRemove };
            // Split always returns at least one element, so the last-element access below stays in
            // range.
            string[] words = srcString.Split(strs, StringSplitOptions.None);
            string outStr = "";
            // The replacement goes between each pair of pieces: "a--b--c" with "--" and "+" gives
            // "a+b+c", and "ab--" gives "ab+".
            for (int i = 0; i < words.Length - 1; i++)
            {
                outStr = outStr + words[i] + strToReplaceWith;
            }
            outStr = outStr + words[words.Length - 1];
            return outStr;
        }
    }
}
