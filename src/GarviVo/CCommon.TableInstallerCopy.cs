/*
 * Static helpers for text files, path splitting, slicing strings around a marker character,
 * integer parsing, date and time text, and rectangles. Several helpers build on one another.
 * GetPathFromFileAndPath calls GetSeperateFileAndPathFromFullPath, and the equals-sign and colon
 * helpers call GetStringBeforeCharacter or GetStringAfterCharacter. GetIntListFromString passes
 * each split piece through GetIntFromString, which in turn calls GetIntFromPositiveString.
 * DateTimeToString and StringToDateTime share one day-first layout, so text written by one can be
 * read back by the other. The only shared state is a public counter that GetNextMessageLine
 * increments.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Windows.Forms;
using System.Drawing;

namespace GarviVo
{
    //********************************************************************************
    public static class CCommon
    {
        /// <summary>
        /// Incremented by GetNextMessageLine on every call; nothing in this class reads it.
        /// </summary>
        public static int m_debugCounter = 0;

        //statics
        public static string GetFileContentsAsString(string pathAndFile)
        {
            StringBuilder sb = new StringBuilder();

            // A missing file, or a read error after opening, gives "".
            StreamReader sr = null;
            try
            {
                sr = new StreamReader(pathAndFile);
                // Read returns -1 at the end of the stream, which ends the loop; every other value
                // is one decoded character.
                var data = sr.Read();
                while (data >= 0)
                {
                    sb.Append((char)data);
                    data = sr.Read();
                }
                // On success sr stays non-null, and the check after the try block uses that to
                // tell success from failure.
                sr.Close();
            }
            catch
            {
                if (sr != null)
                    sr.Close();
                // Nulling sr is the failure marker that makes the method return "" below,
                // discarding any characters already read.
                sr = null;
            }

            if (sr == null)
                return "";


            string str = sb.ToString();
            return str;
        }

        //statics
        public static void WriteStringToFile(string outputPath, string str)
        {
            // StreamWriter overwrites any file that already exists at outputPath. If a write
            // throws, the file is still closed.
            using (StreamWriter sw = new StreamWriter(outputPath))
            {
                // The text is written character by character exactly as given, with no newline
                // added.
                for (int ii = 0; ii < str.Length; ii++)
                {
                    sw.Write(str[ii]);
                }
            }
        }

        //-------------------------------------------------------------
        public static void CreatePathIfNotExist(string path)
        {
            // Directory.CreateDirectory also creates any missing parent folders, so a nested path
            // needs only this one call.
            bool exists = System.IO.Directory.Exists(path);

            if (!exists)
                System.IO.Directory.CreateDirectory(path);
        }

        //-------------------
        public static string GetPathFromFileAndPath(string inStr)
        {
            String tempFile = "notset";
            String tempStr = "notset";
            // Both placeholders are overwritten on every path through the call, including the
            // "error" result for inputs of zero or one character.
            CCommon.GetSeperateFileAndPathFromFullPath(inStr, ref tempStr, ref tempFile);

            // Only the folder part is returned, without the trailing separator: "C:\logs\a.txt"
            // gives "C:\logs".
            return tempStr;
        }

        //-------------------------------------------
        public static void GetSeperateFileAndPathFromFullPath(string fullPathIn, ref string pathOut, ref string fileOut)
        {
            //find last '/' or '\'
            int ii = fullPathIn.Length - 1;

            if (ii <= 0)        //dont need to go below first character - and don't want to do that at all
            {
                pathOut = "error";
                fileOut = "error";
                return;
            }

            // Walks back from the last character to the last '/' or '\'. If none is found, ii
            // stops at 0. For "dir\f.txt", ii stops at 3, so the path is "dir".
            while (fullPathIn[ii] != '/' && fullPathIn[ii] != '\\' && ii >= 1) //find first "/\" from the end
                ii--;

            //have path
            pathOut = fullPathIn.Substring(0, ii);

            //now need to find just the filename
            int modifier = Globals.iNOTSET;
            // With a separator, a modifier of 1 skips it, so "dir\f.txt" gives the file "f.txt".
            // With none, ii and the modifier are both 0, so the path is "" and the whole input
            // becomes the file name.
            if (ii == 0)
                modifier = 0;
            else
                modifier = 1;

            int numCharsinFilename = fullPathIn.Length - (ii + modifier);
            fileOut = fullPathIn.Substring(ii + modifier, numCharsinFilename);
        }

        //------------------
        public static string GetFileNameStrippedOfFileExtension(string inStr)  //filename.ext will give "filename"
        {
            // Cuts at the first dot, so "a.b.txt" gives "a"; a name with no dot comes back whole.
            return GetStringBeforeCharacter(inStr, '.');
        }

        //-------------------
        public static string GetTimeStrWithMSecs(DateTime dateTime)
        {
            // Fields are not zero-padded and two spaces come before the milliseconds: 9:05:03.007
            // gives "9:5:3  7".
            string tempStr = string.Format("{0}:{1}:{2}  {3}", dateTime.Hour, dateTime.Minute, dateTime.Second, dateTime.Millisecond);

            return tempStr;
        }

        //-------------------
        public static string GetTimespanStrWithMsecs(TimeSpan timeSpan)
        {
            // Uses the component values, so days are dropped: a span of 1 day and 2 hours gives
            // "2:0:0  0".
            string tempStr = string.Format("{0}:{1}:{2}  {3}", timeSpan.Hours, timeSpan.Minutes, timeSpan.Seconds, timeSpan.Milliseconds);

            return tempStr;
        }

        //-------------------
        public static string GetTrueFalseStr(Boolean b)
        {
            if (b)
                return "true";
            else
                return "false";

        }

        //-------------------
        public static string DateTimeToString(DateTime dateTime)
        {
            // Day, month and year come first, then hour, minute and second, then milliseconds
            // after a space, none of them padded. StringToDateTime parses this exact layout.
            String str = String.Format("{0}:{1}:{2} {3}:{4}:{5} {6}", dateTime.Day, dateTime.Month, dateTime.Year,
                dateTime.Hour, dateTime.Minute, dateTime.Second, dateTime.Millisecond);

            return str;
        }

        //-------------------------------
        public static DateTime StringToDateTime(string inString)
        {
            try
            {
                List<int> resultsList = new List<int>();

                CSscanf.Scan(ref inString, "{0}:{1}:{2} {3}:{4}:{5} {6}", ref resultsList);

                // The DateTime constructor takes year, month, day, hour, minute, second and
                // millisecond, so indexes 2, 1 and 0 turn the day-first text back into that order.
                DateTime date = new DateTime(resultsList[2], resultsList[1], resultsList[0], resultsList[3], resultsList[4], resultsList[5], resultsList[6]);

                return date;
            }
            catch (Exception e)
            {
                // Any failure, such as fewer than seven numbers or an out-of-range field, is
                // logged, and the caller gets the current time instead of an exception.
                CLogging.WriteMessageToLog(CLogging.ALLOW_NEWLINES, "ERROR. time format wrong. " + e.ToString());
                return DateTime.Now;
            }

        }

        //----------------
        public static void SetRectangletoNotSet(ref Rectangle rect)
        {
            // The same marker is passed for left, top, right and bottom, so the width and height
            // both come out as 0.
            SetRectangle(ref rect, Globals.iNOTSET, Globals.iNOTSET, Globals.iNOTSET, Globals.iNOTSET);
        }

        //----------------
        public static void SetRectangle(ref Rectangle rect, int left, int top, int right, int bottom)
        {
            // Takes edges rather than a size: left 10 and right 50 give a width of 40. A right
            // edge below the left gives a negative width.
            int width = right - left;
            int height = bottom - top;

            rect = new Rectangle(left, top, width, height);
        }

        //----------------
        public static void SwapRectangles(ref Rectangle pRect1, ref Rectangle pRect2)
        {
            // Rectangle is a value type, so tempRect is an independent copy and the two-way swap
            // cannot overwrite the value it saved.
            Rectangle tempRect = new Rectangle(pRect1.Left, pRect1.Top, pRect1.Width, pRect1.Height);

            pRect1 = new Rectangle(pRect2.Left, pRect2.Top, pRect2.Width, pRect2.Height);
            pRect2 = new Rectangle(tempRect.Left, tempRect.Top, tempRect.Width, tempRect.Height);
        }

        //--------------------
        //a helper method which makes remaining parts of C# easier to compare with C++...
        public static string StringLeft(this String str, int length)
        {
            // Math.Min makes a length past the end return the whole string instead of throwing, so
            // "abc".StringLeft(5) gives "abc". Being an extension method, it can also be called as
            // lineStr.StringLeft(n).
            return str.Substring(0, Math.Min(length, str.Length));
        }

        //--------------------
        public static string GetStringAfterEqualsSign(string inString)
        {
            // Only the first '=' splits the string, so "a=b=c" gives "b=c".
            return GetStringAfterCharacter(inString, '=').Trim();
        }

        //------------------
        public static string GetStringAfterCharacter(string inString, char searchChar )
        {
            //search for the character
            Boolean foundEqualsSign = false;
            // ii is declared outside the loop so that the index of the first match survives the
            // break.
            int ii = 0;
            for (; ii < inString.Length; ii++)
            {
                if (inString[ii] == searchChar)
                {
                    foundEqualsSign = true;
                    break;
                }
            }

            // When the character is absent the result is "", whereas GetStringBeforeCharacter
            // returns the whole input in that case.
            if (foundEqualsSign)
            {
                string targetString = "";
                // Spaces around the value are removed, and spaces inside it kept. For example
                // "a = b c" gives "b c".
                for (int jj = ii + 1; jj < inString.Length; jj++)
                {
                    targetString += inString[jj];
                }

                return targetString.Trim();
            }
            else
                return "";
        }

        //------------------
        public static string GetStringBeforeEqualsSign(string inString)
        {
            // No trimming is done, so "key = value" gives "key " with the trailing space kept.
            return GetStringBeforeCharacter(inString, '=');
        }

        //------------------
        public static string GetStringBeforeColon(string inString)
        {
            return GetStringBeforeCharacter(inString, ':');
        }

        //------------------
        public static string GetStringBeforeCharacter(string inString, char searchChar)
        {
            // Returns the text before the first match, "" when the match is at index 0, or the
            // whole input when the character never appears.
            int ii = 0;
            StringBuilder sb = new StringBuilder();

            for (; ii < inString.Length; ii++)
            {
                Char c = inString[ii];

                if (c == searchChar)
                    return sb.ToString();

                sb.Append(c);
            }
            return inString;
        }

        //-----------------------------
        public static string GetNextMessageLine(
          ref string wholeMessage,
          ref int startCharIndex)
        {
            m_debugCounter++;

            // startCharIndex is both input and output: it points at the first character of the
            // line to read, and on return it points just past that line's '\n'.
            int ss = startCharIndex;
            StringBuilder sb = new StringBuilder();

            // At or past the end, the method returns "" and leaves startCharIndex unchanged. An
            // empty line in the middle also gives "", but it advances the index.
            if (ss >= wholeMessage.Length)
                return "";


            char thisChar = wholeMessage[ss];
            // Copies up to the next '\n' and drops any '\r', so "\r\n" and "\n" endings give the
            // same text. Reading "ab\r\ncd" from 0 returns "ab" and sets the index to 4.
            while (thisChar != '\n' && ss < wholeMessage.Length)
            {
                if (thisChar != '\r')
                    sb.Append(thisChar);
                ss++;

                if (ss < wholeMessage.Length)
                    thisChar = wholeMessage[ss];
            }

            // Steps over the '\n'. On a last line with no newline, this moves the index one past
            // the length, which the check above then treats as the end.
            ss++;
            startCharIndex = ss;
            return sb.ToString();
        }


        //-----------------------------
        public static string IntListToString(ref List<int> list, string seperatorStr)
        {
            // The separator goes only between items: {1,2,3} with ", " gives "1, 2, 3", and an
            // empty list gives "".
            StringBuilder sb = new StringBuilder();

            for (int ii = 0; ii < list.Count; ii++)
            {
                if (ii > 0)
                    sb.Append(seperatorStr);

                sb.Append(list[ii].ToString());
            }

            return sb.ToString();
        }

        //-----------------------------
        //splits on dots/commas/spaces so can have a list of ints with different seperators
        public static List<int> GetIntListFromString(string inString)
        {
            List<int> list = new List<int>();

            // '-' also separates, so a minus sign is split off and "-5" yields 5. Empty or
            // non-numeric pieces are skipped, so "1.2, 3" gives {1, 2, 3}.
            string[] strs = inString.Split(new Char[]{ '.', ' ', ',', '-', '<' });

            int val = Globals.iNOTSET;
            for (int ii = 0; ii < strs.Length; ii++)
            {
                if (GetIntFromString(strs[ii], ref val))
                {
                    list.Add(val);
                }
            }
            return list;
        }

        //-----------------------
        //search string for ' ' or '=' sign.. return everything after that
        public static Boolean GetSecondPartOfLine_afterEqualsSign(string lineStr, string leftString, ref string resultString)
        {
            //left string is (for eg) "colourTable"
            if (string.Equals(StringLeft(lineStr, leftString.Length), leftString)) //if start of line matches leftstring
            {
                // Only a prefix is checked, so leftString "colour" also matches a line starting
                // "colourTable". A line with the prefix but no '=' still returns true, with an
                // empty result.
                resultString = CCommon.GetStringAfterEqualsSign(lineStr);
                return true;
            }
            return false;
        }

        //-----------------------
        public static Boolean GetIntFromString(string str, ref int val)
        {
            if (str.Length == 0)
                return false;

            Boolean bRetVal = false;
            Boolean negative = false;
            char firstChar = str[0];

            // A leading '-' is stripped, the rest is parsed as a positive number, and the value is
            // then negated below.
            if (firstChar == '-')
            {
                negative = true;

                string temp = str.Substring(1);
                bRetVal = GetIntFromPositiveString(temp, ref val);
            }
            else
            {
                bRetVal = GetIntFromPositiveString(str, ref val);
            }

            if (negative)
                val = -val;

            return bRetVal;
        }

        //------------------
        public static Boolean GetIntFromPositiveString(string str, ref int val)
        {
            if (str.Length == 0)
                return false;

            char firstChar = str[0];
            int result;

            // The first-character check rejects a leading '+' or space, which Int32.Parse would
            // otherwise accept, so " 5" returns false.
            if (firstChar >= '0' && firstChar <= '9')
            {
                try
                {
                    result = Int32.Parse(str);
                    val = result;
                    return true;
                }
                catch (System.FormatException)
                {
                    return false;
                }
                catch
                {
                    // This bare catch takes OverflowException among others, so "3000000000"
                    // returns false and leaves val unchanged.
                    return false;
                }

            }
            else
                return false;
        }

        //------------------
        public static string GetStringBeforeBracketPart(string inString)
        {
            // Stops at the first '(' and then trims, so "Name (x)" gives "Name"; with no '(' the
            // whole string is returned trimmed.
            string retStr = "";
            for (int ii = 0; ii < inString.Length; ii++)
            {
                char c = inString[ii];
                if (c == '(')
                    break;

                retStr += c;
            }

            retStr = retStr.Trim();  //cut off space before '('
            return retStr;
        }

        //------------------
        public static string ReplaceAllInstancesOfChar(string inStr, char inChar, char outChar)
        {
            // Builds a new string and leaves inStr unchanged: replacing '\' with '/' in "a\b"
            // gives "a/b".
            string retStr = "";
            for (int ii = 0; ii < inStr.Length; ii++)
            {
                if (inStr[ii] == inChar)
                    retStr += outChar;
                else
                    retStr += inStr[ii];
            }
            return retStr;
        }

    }//end of class CCommon

}//end of namespace GarviVo
