using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace GarviVo
{
    /// <summary>
    /// Minimal sscanf-like matcher: both strings are split into alternating text and number blocks
    /// that must line up one to one.
    /// </summary>
    public class CSscanf
    {
        public class STRINGBLOCK
        {
            public bool    m_bIsVALUEblock = false;
            public double  val = Globals.dNOTSET;
            public string  str = "";
            public int     length = 0;

            /// <summary>
            /// Two value blocks always match whatever their numbers; text blocks must match
            /// exactly, case included.
            /// </summary>
            public static bool AreBlocksTheSame(STRINGBLOCK block1, STRINGBLOCK block2)
            {
                if(block1.m_bIsVALUEblock != block2.m_bIsVALUEblock)
                    return false;

                if(block1.m_bIsVALUEblock)
                    return true;//if both are INTEGERS then they are the same (both are value "%d"

                //if both are strings... return if both have the same length, and hold the same string data
                if(block1.length != block2.length)
                    return false;
                bool match = string.Equals(block1.str, block2.str);
                return match;
                
            }
        }

        //note this version will process {0} even if it is not at the start of the format string
        protected static string ReplaceCSharpArgsFormatingWithLegacyFormatting(ref string inStr, bool bScanningDoubles)
        {
            // Turns a single-character placeholder such as {0} into %d, so "x={0}" becomes "x=%d";
            // {10} stays as literal text.
            StringBuilder strBuilder = new StringBuilder();
            for(int s = 0; s < inStr.Length; s++)
            {                 
                // The bound s < Length - 2 ensures s+2 is a valid index before the closing brace
                // is tested.
                if(s < inStr.Length - 2 && inStr[s] == '{' && IsNum(inStr[s+1], bScanningDoubles) && inStr[s+2] == '}') 
                {
                    strBuilder.Append("%d");
                    s += 2;
                }
                else
                    strBuilder.Append(inStr[s]);
            }
            return strBuilder.ToString();
        }

        /// <summary>
        /// Rewrites argsStr in place and appends the blocks to the list; returns the count of %d
        /// value blocks.
        /// </summary>
        protected static int ScanArgsStringForInts(ref string argsStr, ref List<STRINGBLOCK> argsStringStructure, bool bScanningDoubles)
        {
            argsStr = ReplaceCSharpArgsFormatingWithLegacyFormatting(ref argsStr, bScanningDoubles);

            int foundValueCount = 0;
            int skipCount = 0;
            bool quit = false;

            string findThis = "%d";

            while(!quit && skipCount < argsStr.Length)
            {
                //Returns the index position of value, if that string is found. 
                //The search begins at index skipCount.
                //returns minus 1 if not found
                int next = argsStr.IndexOf(findThis, skipCount);
                if(next >= 0)
                {
                    //there is more string to grab...
                    if(next - skipCount > 0)
                    {
                        //the length of the string is number of characters between skipCount and nextinstance of 1st character [found character]
                        STRINGBLOCK newStr = new STRINGBLOCK();
                        newStr.m_bIsVALUEblock = false;
                        newStr.length = next - skipCount;
                        newStr.str = argsStr.Substring(skipCount, newStr.length);//start at skipCount and send back next - skipCount letters
                        argsStringStructure.Add(newStr);
                    }

                    STRINGBLOCK newInt = new STRINGBLOCK();
                    newInt.m_bIsVALUEblock = true;
                    argsStringStructure.Add(newInt);

                    foundValueCount++;
                    // Skips the two characters of %d, so the next search starts right after it.
                    skipCount = next + 2;            
                }
                else
                {
                    quit = true;
                    //add the end string... i.e. after the last `%d`
                    if(argsStr.Length - skipCount > 0)
                    {
                        STRINGBLOCK newStr = new STRINGBLOCK();
                        newStr.m_bIsVALUEblock = false;
                        newStr.length = argsStr.Length - skipCount;
                        newStr.str = argsStr.Substring(skipCount, newStr.length);//start at skipCount and send back next - skipCount letters
                        argsStringStructure.Add(newStr);
                    }
                }
            }

            return foundValueCount;
        }

        //*****************
        protected static bool IsNum(char thisChar, bool scanningDoubles)
        {
            //'-' always counts as part of a number, '.' only when scanningDoubles
            if(thisChar == '-')
                return true;

            if(scanningDoubles && thisChar == '.')
                return true;

            return (thisChar >= '0') && (thisChar <= '9');
        }

        /// <summary>
        /// Splits searchStr into runs of number characters and runs of other text; for "a12,b3"
        /// this gives "a", 12, ",b", 3.
        /// </summary>
        protected static int ScanSearchStringForInts(ref string searchStr, ref List<STRINGBLOCK> searchStringStructure, bool bScanningDoubles)
        {
            int isFailure = 1;
            int foundValueCount = 0;
            try
            {
                int startCurrentBlock = 0;
                // Any run of digits, '-' and, for doubles, '.' counts as one number, so "1-2" is
                // read as a single token.
                string newNum = "";

                if(searchStr.Length > 0)
                {
                    //so if the first character is the start of a number, we will be trying to grab the number
                    //otherwise... we start off looking for string
                    int status = 1;//0 = scanning ints   NOT 0 = scanning string
                    if(IsNum(searchStr[0], bScanningDoubles))
                        status = 0;

                    for(int s = 0; s < searchStr.Length; s++)
                    {
                        char thisChar = searchStr[s];
                        switch(status)
                        {
                            case 1:
                            {
                                //looking for first character of a number to start grabbing the number
                                if(IsNum(searchStr[s], bScanningDoubles))
                                {
                                    if(s - startCurrentBlock > 0)
                                    {
                                        //the length of the string is number of characters between startCurrentBlock and nextinstance of 1st character [a-zA-Z]
                                        STRINGBLOCK newStr = new STRINGBLOCK();
                                        newStr.m_bIsVALUEblock = false;
                                        newStr.length = s - startCurrentBlock;
                                        newStr.str = searchStr.Substring(startCurrentBlock, newStr.length);//start at startCurrentBlock and send back next - startCurrentBlock letters
                                        searchStringStructure.Add(newStr);
                                    }

                                    startCurrentBlock = s;
                                    status = 0;
                                    newNum = "" + searchStr[s];
                                }
                                break;
                            }
                            case 0:
                            {
                                //just grab the number
                                if(!IsNum(searchStr[s], bScanningDoubles))
                                {
                                    STRINGBLOCK newInt = new STRINGBLOCK();
                                    newInt.m_bIsVALUEblock = true;

                                    // A run that is not a valid number, such as "-" alone, throws
                                    // here; the catch keeps the blocks added so far and returns
                                    // the count found.
                                    newInt.val = Convert.ToDouble(newNum, System.Globalization.CultureInfo.InvariantCulture);
                                    searchStringStructure.Add(newInt);

                                    foundValueCount++;

                                    startCurrentBlock = s;
                                    status = 1;
                                }
                                else
                                {
                                    newNum += searchStr[s];
                                }

                                break;
                            }
                        }
                    }

                    //finalise the last block we were working on
                    if(startCurrentBlock < searchStr.Length)
                    {
                        if(status == 1)
                        {
                            STRINGBLOCK newStr = new STRINGBLOCK();
                            newStr.m_bIsVALUEblock = false;
                            newStr.length = searchStr.Length - startCurrentBlock;
                            newStr.str = searchStr.Substring(startCurrentBlock , newStr.length);//start at startCurrentBlock and send back next - startCurrentBlock letters
                            searchStringStructure.Add(newStr);
                        }
                        else
                        {
                            STRINGBLOCK newInt = new STRINGBLOCK();
                            newInt.m_bIsVALUEblock = true;

                            newInt.val = Convert.ToDouble(newNum, System.Globalization.CultureInfo.InvariantCulture);
                            searchStringStructure.Add(newInt);

                            foundValueCount++;
                        }
                    }
                }
            }
            catch
            {
                isFailure++;
            }
            return foundValueCount;
        }

        /// <summary>
        /// Values are scanned as doubles and truncated toward zero, so 3.9 becomes 3 and -3.9
        /// becomes -3.
        /// </summary>
        public static int Scan(ref string searchString, string formatString, ref List<int> intList)
        {
            List<double> dList = new List<double>();
            int numFound = Scan(ref searchString, ref formatString, ref dList, false);

            intList.Clear();
            for(int i = 0; i < dList.Count; i++)
            {
                // A value outside the int range does not throw here; unchecked casting gives an
                // unspecified int.
                int ival = (int)dList[i];
                intList.Add(ival);
            }

            return numFound;
        }

        public static int Scan(ref string searchString, string formatString, ref List<double> doubleList)
        {
            return Scan(ref searchString, ref formatString, ref doubleList, true);
        }

        protected static int Scan(ref string searchString, ref string formatString, ref List<double> doubleList, bool bScanningDoubles)
        {
            //a blank searchString or formatString finds nothing
            if( searchString.Count() == 0 || formatString.Count() == 0)
                return (0);

            //make sure the 1st character matches up to start this function... 
            //unless the format string starts with '{x}' or '%d' which are valid
            if(formatString[0] != '{' && formatString[0] != '%' && searchString[0] != formatString[0])
                return 0;

            doubleList.Clear();

            List<STRINGBLOCK> argsStringStructure = new List<STRINGBLOCK>();
            // formatString is rewritten in place by this call, but the caller keeps its own copy
            // because it passed the string by value.
            int foundValueCount = ScanArgsStringForInts(ref formatString, ref argsStringStructure, bScanningDoubles);


            List<STRINGBLOCK> searchStringStructure = new List<STRINGBLOCK>();
            ScanSearchStringForInts(ref searchString, ref searchStringStructure, bScanningDoubles);

            // The block counts must match exactly, so any extra text or number on either side
            // fails the whole scan.
            if(argsStringStructure.Count != searchStringStructure.Count)
                return 0;
            if(argsStringStructure.Count == 0)
                return 0;

    
            // Returns 0 on the first mismatch, but values found before it remain in doubleList.
            for(int i = 0; i < argsStringStructure.Count; i++)
            {
                //if for example first one is an int, and 2nd is a string, they dont match
                if(!STRINGBLOCK.AreBlocksTheSame(searchStringStructure[i], argsStringStructure[i]))
                    return 0;

                if(searchStringStructure[i].m_bIsVALUEblock)
                {
                    double val = searchStringStructure[i].val;
                    doubleList.Add(val);
                }
            }

            // The result is the placeholder count, which equals the values added only when every
            // block matched.
            int out_numSscanfMatches = foundValueCount;

            return out_numSscanfMatches;
        }
         
    }// END CSscanf
}//end namespace GarviVo
