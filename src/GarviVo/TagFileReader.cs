/*
 * Pulls tagged values out of a text string. Each entry of tagStrings is a tag, and the text after
 * it, up to endDataChar, is appended to the matching slot of dataStrings. A three-state machine
 * walks the string once: state 0 looks for a character that starts any tag, state 1 matches the
 * rest of the tag and can switch to another tag with the same prefix, and state 2 collects data.
 * Tabs are read as spaces.
 */
using System;
using System.Collections.Generic;
namespace GarviVo
{
    public class TagFileReader
    {
        /// <summary>
        /// dataStrings is replaced with one empty string per tag. A tag absent from the text leaves
        /// its slot empty, and a tag that appears twice gets both data runs joined. Every tag needs
        /// at least one character, because its first character is read directly.
        /// </summary>
        public static void ReadFileString(String fileStr, ref List<String> tagStrings, ref List<String> dataStrings, char endDataChar)
        {
            dataStrings = new List<String>(); 
            int c;

            for (c = 0; c < tagStrings.Count; c++)
            {
                dataStrings.Add("");
            }
            if (fileStr.Length == 0)
            {
                return;
            }
            int theTagStringsCount = tagStrings.Count;

            int numAssignedTagArr = 0;
            // 0 means seeking a tag start, 1 means matching the rest of a tag, and 2 means
            // collecting data.
            int currentState = 0;
            int charIndex = 0;

            for (int fileIndex = 0; fileIndex < fileStr.Length; fileIndex++)
            {
                char fileChar = fileStr[fileIndex];
                if (fileChar == '\t') { fileChar = ' '; }
                switch (currentState)
                {
                    case 0:
                        {
                            // The loop does not stop at a match, so when several tags share a
                            // first character, the last one in the list is chosen. State 1
                            // corrects the choice if later characters disagree.
                            for (c = 0; c < theTagStringsCount; c++)
                            {
                                if (fileChar == tagStrings[c][0])//does a 'comp.cf' for example have equal chars to any of the stored 'c:'
                                {
                                    currentState = 1;
                                    numAssignedTagArr = c;
                                    charIndex = 1;
                                }
                            }
                            // A one-character tag is already whole, so its data follows at once.
                            if ((currentState == 1) && (tagStrings[numAssignedTagArr].Length == 1))
                            {
                                currentState = 2;
                                charIndex = 0;
                            }
                        }
                        break;
                    case 1:
                        {
                            bool bFoundChar = false;
                            if (fileChar == tagStrings[numAssignedTagArr][charIndex])//if the file char equals the char in tagStrings[numAssignedTagArr][charoffset]
                            {
                                bFoundChar = true;


                            }
                            else
                            {
                                // Example: with tags "co:" at 0 and "c:" at 1, reading "co:" first
                                // picks "c:" on 'c'. Then 'o' fails against ':', and this search
                                // finds that "co:" has 'o' at index 1 with the same prefix "c", so
                                // matching continues on "co:". The first qualifying tag in list
                                // order wins.
                                for (int tagStrInd = 0; tagStrInd < theTagStringsCount; tagStrInd++)
                                {
                                    if (tagStrings[tagStrInd].Length > charIndex)
                                    {
                                        if (fileChar == tagStrings[tagStrInd][charIndex])//if the file char equals the char in tagStrings[c][charoffset]
                                        {
                                            //WATCH OUT - otherwise extended strings closer to the start of the tage string array will stole the show, 
                                            //me must strings.subtr before comparing them.. 
                                            String a = tagStrings[numAssignedTagArr].Substring(0, charIndex);
                                            String b = tagStrings[tagStrInd].Substring(0, charIndex);
                                            if (String.Equals(a, b))
                                            {
                                                numAssignedTagArr = tagStrInd;
                                                bFoundChar = true;
                                                break;
                                            }
                                        }
                                    }
                                }

                            }


                            if (bFoundChar == true)
                            {
                                charIndex++;
                                // Once the whole tag has matched, the following characters are
                                // collected as its data.
                                if (charIndex == tagStrings[numAssignedTagArr].Length)
                                {
                                    currentState = 2;
                                    charIndex = 0;
                                }
                            }
                            else
                            {
                                // The failing character is scanned again in state 0, as it may
                                // begin a tag itself.
                                currentState = 0;
                                fileIndex--;
                            }
                        }
                        break;

                    case 2:
                        {
                            // The end character is not stored. Stepping fileIndex back makes state
                            // 0 examine it again, so it can also start the next tag.
                            if (fileChar == endDataChar)//gotta leave this otherwize infinite loop
                            {
                                currentState = 0;
                                fileIndex--;
                            }
                            else
                            {
                                // Data goes to the most recently matched tag. If the string ends
                                // before endDataChar, everything after the tag becomes its data.
                                dataStrings[numAssignedTagArr] = dataStrings[numAssignedTagArr] + fileChar;
                                charIndex++;
                            }
                        }
                        break;
                }
            }
        }
    }
}
