/*
 * Holds a process's name, path and creation time, and converts them to and from a one-line tagged
 * text form. WriteProcessInfoToFile writes each field between an opening and a closing tag and
 * ends the line with "\n". GetProcessListFromText reads such text back with a small
 * character-driven state machine into a new instance. Creation times go through
 * CCommon.DateTimeToString and CCommon.StringToDateTime, which keep whole milliseconds.
 * AreProcessInfosTheSame compares all three fields at that precision.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Windows.Forms;

namespace GarviVo
{
    //**************************************************
    public class CProcessInfo
    {
        /// <summary>
        /// Neither constructor sets this, so it is null on copies and on records read from text.
        /// </summary>
        public Process m_process = null;
        public String name = "";
        public String path = "unknown";
        public DateTime creationDateTime;

        //----------------------------
        public CProcessInfo()
        {
        }

        //----------------------------
        public CProcessInfo(CProcessInfo src) //use this as creating processes list duing scanning for processes
        {
            // Copies only the three fields that the text form holds.
            name = src.name;
            path = src.path;
            creationDateTime = src.creationDateTime;
        }

        //----------------------------
        public void WriteProcessInfoToFile(StreamWriter sw)
        {
            // The reader takes each value only up to its first '<', so a value is read back whole
            // only if it contains no '<'.
            sw.Write("<NAME>" + name + "</NAME>");
            sw.Write("<PATH>" + path + "</PATH>");
            sw.Write("<CREATIONTIME>" + CCommon.DateTimeToString(creationDateTime) + "</CREATIONTIME>");
            sw.Write("\n");
        }

        //----------------------------
        public static CProcessInfo GetProcessListFromText(string inStr)
        {
            // One object is returned. If a tag appears more than once, its last value wins; a
            // missing tag leaves its default, "" for the name and "unknown" for the path.
            CProcessInfo retProcInfo = new CProcessInfo();
            String[] processPropertyTagStrs = { "<NAME>", "<PATH>", "<CREATIONTIME>" };
            int propertyTagIndex = Globals.iNOTSET;

            // k is the state. In state 0 the parser looks for the first character of a tag. In
            // state 1 it matches the rest of a candidate tag, with ii as the position inside that
            // tag. In state 2 it reads the value.
            int k = 0;
            int jj = 0;
            int ii = 0;

            for (int pos = 0; pos < inStr.Length; pos++)
            {
                char c = inStr[pos];
                switch (k)
                {
                    case 0:

                        Boolean matchedStart = false;
                        // Every tag starts with '<', so "<NAME>" is always picked first; state 1
                        // switches to another tag when a later character differs.
                        for (jj = 0; jj < processPropertyTagStrs.Length; jj++)
                        {
                            if (!matchedStart)
                            {
                                if (c == processPropertyTagStrs[jj][0])
                                {
                                    k = 1;
                                    propertyTagIndex = jj;
                                    ii = 1;

                                    //we may have a match - but might be, eg <PATH> or <POSITION>. ie: need to keep checking and discard this start tag if subsequent characters dont match.
                                    matchedStart = true;
                                }
                            }
                        }
                        break;
                    case 1: //possible match
                        if (c == processPropertyTagStrs[propertyTagIndex][ii]) //match
                        {
                            ii++;
                            if (ii == processPropertyTagStrs[propertyTagIndex].Length)//we matched the whole type string
                            {
                                k = 2;
                            }
                        }
                        else //no match so far. lets see if there is another type that could match
                        {
                            // On a mismatch, the parser looks for another tag whose first ii+1
                            // characters equal the matched prefix plus c. For "<PATH>", at 'P' the
                            // prefix "<P" matches the third tag's neighbour "<PATH>", so matching
                            // carries on there. If several tags match, the last one wins.
                            Boolean foundMatch = false;
                            int tempJj = Globals.iNOTSET;
                            for (jj = 0; jj < processPropertyTagStrs.Length; jj++)
                            {
                                if (jj != propertyTagIndex)
                                {
                                    String matchCandidateStr = processPropertyTagStrs[jj].Substring(0, Math.Min(ii + 1, processPropertyTagStrs[jj].Length));
                                    String targetStr = processPropertyTagStrs[propertyTagIndex].Substring(0, Math.Min(ii, processPropertyTagStrs[propertyTagIndex].Length)) + c;

                                    if (String.Compare(matchCandidateStr, targetStr) == 0) //found new match
                                    {
                                        foundMatch = true;
                                        tempJj = jj;
                                    }
                                }
                            }

                            if (foundMatch)
                            {
                                propertyTagIndex = tempJj;
                                ii++;
                                if (ii == processPropertyTagStrs[propertyTagIndex].Length)//we matched the whole type string
                                {
                                    k = 2;
                                }
                            }
                            else
                                k = 0;
                        }
                        break;

                    case 2: //match - now get data up to closing tag
                        String tempStr = "";
                        // State 2 begins on the character after the tag's '>', so the value starts
                        // here. The copy stops at the next '<' and never includes the last
                        // character of inStr. The for loop's pos++ then skips that '<', and the
                        // closing tag's remaining characters pass through state 0 unmatched
                        // because none of them is '<'.
                        if (inStr[pos] == '>')
                            pos++;

                        while (pos < inStr.Length - 1 && inStr[pos] != '<') //need to check < for next tag characters
                        {
                            tempStr += inStr[pos];
                            pos++;
                        }

                        if (processPropertyTagStrs[propertyTagIndex] == "<NAME>")
                        {
                            retProcInfo.name = tempStr;
                        }
                        else if (processPropertyTagStrs[propertyTagIndex] == "<PATH>")
                        {
                            retProcInfo.path = tempStr;
                        }
                        else if (processPropertyTagStrs[propertyTagIndex] == "<CREATIONTIME>")
                        {
                            // A malformed time becomes the current time, which StringToDateTime
                            // also logs.
                            retProcInfo.creationDateTime = CCommon.StringToDateTime(tempStr);
                        }


                        k = 0;

                        break;
                }
            }

            return retProcInfo;
        }

        //--------------------------------------
        public static Boolean AreProcessInfosTheSame(CProcessInfo proc1, CProcessInfo proc2)
        {
            // string.Equals is ordinal and case-sensitive, so paths that differ only in letter
            // case count as different.
            if (!string.Equals(proc1.name, proc2.name))
                return false;

            if (!string.Equals(proc1.path, proc2.path))
                return false;

            TimeSpan timeSpanDiff = proc2.creationDateTime - proc1.creationDateTime;
            // Compared to the whole millisecond, the precision that the process list file keeps.
            if ((Int64)timeSpanDiff.TotalMilliseconds != 0)
                return false;

            return true;
        }
    }

}//end of namespace
