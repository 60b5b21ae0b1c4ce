/*
 * Pulls numbers out of a string by matching it against a format pattern, much like C's sscanf. The
 * format's "{0}"-style placeholders are first rewritten as "%d". The format is then split into
 * literal and value blocks, and the input into alternating text and number runs. A match needs
 * both block lists to have the same length and every pair to agree: value with value, and text
 * with identical text. Values are parsed as doubles, and the int overload casts them. Any mismatch
 * returns 0.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace GarviVo
{
    public class CSscanf
    {
        /// <summary>
        /// A block holds either a value or a run of literal text; length and str matter only for
        /// text blocks, and val only for value blocks built from the input.
        /// </summary>
        public class STRINGBLOCK
        {
            public bool m_bIsVALUEblock = false;
            public double val = Globals.dNOTSET;
            public int length = Globals.iNOTSET;
            public string str = "";

            /// <summary>
            /// Two value blocks always match, whatever their values. Two text blocks match only
            /// when their length and exact ordinal text are equal.
            /// </summary>
            public static bool AreBlocksTheSame(STRINGBLOCK block1, STRINGBLOCK block2)
            {
                if (block1.m_bIsVALUEblock != block2.m_bIsVALUEblock)
                    return false;
                //both are VALUE blocks
                if (block1.m_bIsVALUEblock)
                    return true;
                //both are not VALUEblocks
                else
                {
                    if (block1.length != block2.length)
                        return false;
                    bool blocksAreTheSame = String.Equals(block1.str, block2.str);
                    return blocksAreTheSame;
                }
            }
        }

        /// <summary>
        /// Rewrites only three-character groups: '{', one character accepted by IsNum, then '}'.
        /// For example, "x={0},y={1}" becomes "x=%d,y=%d", while "{10}" stays literal text. The
        /// caller gets the result through the return value, not through the ref parameter.
        /// </summary>
        protected static string ReplaceCSharpArgsFormatingWithLegacyFormatting(ref string inStr, bool bScanningDoubles)
        {
            System.Text.StringBuilder stringBuilder = new StringBuilder();
            for (int i = 0; i < inStr.Length; i++)
            {
                // This bound keeps i + 2 inside the string; the last two characters are always
                // copied as they are.
                if (i < inStr.Length - 2)
                {
                    if ((inStr[i] == '{') && (IsNum(inStr[i + 1], bScanningDoubles)) && (inStr[i + 2] == '}'))
                    {
                        // replace {0} with %d, etc.
                        stringBuilder.Append("%d");
                        i += 2;
                    }
                    else
                        stringBuilder.Append(inStr[i]);
                }
                else
                    stringBuilder.Append(inStr[i]);
            }
            return stringBuilder.ToString();
        }

        /// <summary>
        /// Splits the rewritten format at each "%d" into a text block for any literal text before
        /// it, followed by a value block. Any text left after the last "%d" becomes a final text
        /// block. For example, "x=%d,y=%d" gives [text "x=", value, text ",y=", value] and returns
        /// 2. A "%d" written directly in the format counts the same way.
        /// </summary>
        protected static int ScanArgsStringForInts(ref string argsStr, ref List<STRINGBLOCK> argsStringStructure, bool bScanningDoubles)
        {
            // Scan passes in its own parameter by ref, so the rewritten format does not reach
            // Scan's caller.
            argsStr = ReplaceCSharpArgsFormatingWithLegacyFormatting(ref argsStr, bScanningDoubles);

                
                int ctFound = 0;
                int ss = 0;
                bool needMorePartsOfArgsStr = false;
                string scanStr = "%d";
                // The loop ends once no further "%d" is found or the position passes the end of
                // the string.
                while ((needMorePartsOfArgsStr == false) && (ss < argsStr.Length))
                {
                    int foundPos = argsStr.IndexOf(scanStr, ss);
                    if (foundPos >= 0)
                    {
                        if (foundPos - ss > 0)
                        {
                            STRINGBLOCK stringblock = new STRINGBLOCK();
                            stringblock.m_bIsVALUEblock = false;
                            stringblock.length = foundPos - ss;
                            stringblock.str = argsStr.Substring(ss, stringblock.length);
                            argsStringStructure.Add(stringblock);
                        }
                        {
                            STRINGBLOCK stringblock = new STRINGBLOCK();
                            stringblock.m_bIsVALUEblock = true;
                            argsStringStructure.Add(stringblock);
                        }
                        ctFound++;
                        // Skips past the two characters of "%d".
                        ss = foundPos + 2;
                    }
                    else
                    {
                        needMorePartsOfArgsStr = true;
                        if ((argsStr.Length - ss) > 0)
                        {
                            STRINGBLOCK stringblock = new STRINGBLOCK();
                            stringblock.m_bIsVALUEblock = false;
                            stringblock.length = argsStr.Length - ss;
                            stringblock.str = argsStr.Substring(ss, stringblock.length);
                            argsStringStructure.Add(stringblock);
                        }
                        
                    }
                }
                return ctFound;            
        }

        /// <summary>
        /// Digits and '-' always count as numeric, and '.' counts only when scanning doubles. So a
        /// dash inside text, as in "a-b", starts a number run.
        /// </summary>
        protected static bool IsNum(char thisChar, bool scanningDoubles)
        {
            if (thisChar == '-')
                return true;
            if ((scanningDoubles == true) && (thisChar == '.'))
                return true;
            if ((thisChar < '0') || (thisChar > '9'))
                return false;
            return true;
        }

        //*************************************************************************************
        //*************************************************************************************
        protected static int ScanSearchStringForInts(ref string searchStr, ref List<STRINGBLOCK> searchStringStructure, bool bScanningDoubles)
        {

            int continueCode = 1;
            int intsFoundCtr = 0;
            try
            {
                int s = 0;
                string intStr = "";
                if (searchStr.Length > 0)
                {
                    // State=0, scanning for NON NUM char, recording numbers
                    // State=1, scanning for NUM char, recording strings
                    int scanState = 1;
                    // The state starts from the first character, so an input that begins with a
                    // digit opens a number run at once.
                    if (IsNum(searchStr[0], bScanningDoubles) == true)
                        scanState = 0;

                    for (int i = 0; i < searchStr.Length; i++)
                    {
                        // currently scanning for text/strings
                        if (scanState == 1)
                        {
                            // In the text state, the first numeric character closes the preceding
                            // text block, if there is one, and starts collecting a number.
                            if (IsNum(searchStr[i], bScanningDoubles) == true)
                            {
                                if ((i - s) > 0)
                                {
                                    STRINGBLOCK stringblock = new STRINGBLOCK();
                                    stringblock.m_bIsVALUEblock = false;
                                    stringblock.length = i - s;
                                    stringblock.str = searchStr.Substring(s, stringblock.length);
                                    searchStringStructure.Add(stringblock);
                                }
                                s = i;
                                scanState = 0;
                                intStr = "" + searchStr[i];
                            }
                        }
                        else
                        {
                            // In the number state, the first non-numeric character ends the run.
                            // The run is parsed with the invariant culture so that '.' is always
                            // the decimal point, and the current character becomes the start of
                            // the next text block.
                            if (IsNum(searchStr[i], bScanningDoubles) == false)
                            {
                                STRINGBLOCK stringblock = new STRINGBLOCK();
                                stringblock.m_bIsVALUEblock = true;
                                stringblock.val = Convert.ToDouble(intStr, System.Globalization.CultureInfo.InvariantCulture);
                                searchStringStructure.Add(stringblock);
                                intsFoundCtr++;
                                s = i;
                                scanState = 1;
                            }
                            else
                                intStr += searchStr[i];

                        }
                    }
                    // Flushes the run still open when the input ends. For example, "x=12,y=-3"
                    // yields [text "x=", 12, text ",y=", -3] and returns 2.
                    if (s < searchStr.Length)
                    {
                        if (scanState == 1)
                        {
                            STRINGBLOCK stringblock = new STRINGBLOCK();
                            stringblock.m_bIsVALUEblock = false;
                            stringblock.length = searchStr.Length - s;
                            stringblock.str = searchStr.Substring(s, stringblock.length);
                            searchStringStructure.Add(stringblock);
                        }
                        else
                        {
                            STRINGBLOCK stringblock = new STRINGBLOCK();
                            stringblock.m_bIsVALUEblock = true;
                            stringblock.val = Convert.ToDouble(intStr, System.Globalization.CultureInfo.InvariantCulture);
                            searchStringStructure.Add(stringblock);
                            intsFoundCtr++;
                        }
                    }


                }
            }
            catch
            {
                continueCode++;
            }
            return intsFoundCtr;
        }

        //*************************************************************************************
        //*************************************************************************************
        public static int Scan(ref string searchString, string formatString, ref List<int> intList)
        {
            List<double> doubleList = new List<double>();
            int ctFound = Scan(ref searchString, ref formatString, ref doubleList, false);
            // intList is cleared even when the scan returns 0. Each value is cast toward zero, but
            // in int mode '.' is not numeric, so "2.9" arrives as 2, the text ".", then 9.
            intList.Clear();
            for (int i = 0; i < doubleList.Count; i++)
            {
                int intval = (int)doubleList[i];
                intList.Add(intval);
            }
            return ctFound;
        }

        //*************************************************************************************
        //*************************************************************************************
        public static int Scan(ref string searchString, string formatString, ref List<double> doubleList)
        {
            // On the two quick early returns the caller's list is left as it was; otherwise it is
            // cleared first.
            return Scan(ref searchString, ref formatString, ref doubleList, true);
        }

        //*************************************************************************************
        //*************************************************************************************
        protected static int Scan(ref string searchString, ref string formatString, ref List<double> doubleList, bool bScanningDoubles)
        {
            // Count() counts characters, so an empty input or an empty format returns 0.
            if ((searchString.Count() == 0) || (formatString.Count() == 0))
                return 0;
            // Quick reject when the format starts with literal text whose first character differs
            // from the input; a format may start with "{n}" or "%d".
            if ((formatString[0] != '{') && (formatString[0] != '%') && (searchString[0] != formatString[0]))
                return 0;

            doubleList.Clear();

            List<STRINGBLOCK> stringblock = new List<STRINGBLOCK>();
            int formatHits = ScanArgsStringForInts(ref formatString, ref stringblock, bScanningDoubles);

            List<STRINGBLOCK> searchStringBlocks = new List<STRINGBLOCK>();
            ScanSearchStringForInts(ref searchString, ref searchStringBlocks, bScanningDoubles);

            // Blocks are compared by position, so the input must break into exactly as many text
            // and number runs as the format.
            if (stringblock.Count != searchStringBlocks.Count)
                return 0;
            if (stringblock.Count == 0)
                return 0;
            for (int ss = 0; ss < stringblock.Count; ss++)
            {
                // search for non {} statements match
                if ((STRINGBLOCK.AreBlocksTheSame(searchStringBlocks[ss], stringblock[ss])) == false)
                {
                    // Values appended before the mismatched block stay in doubleList even though 0
                    // is returned.
                    return 0;   // break out of the scan
                }
                
                // {} args and search STRINGBLOCKS match
                if ((searchStringBlocks[ss].m_bIsVALUEblock == true) )
                {
                    double newIntVal = searchStringBlocks[ss].val;
                    doubleList.Add(newIntVal);
                }    
            }
                    
            // This returns the number of "%d" placeholders, which equals the number of values
            // appended once every block has matched.
            return formatHits;
        }        
    }
}
