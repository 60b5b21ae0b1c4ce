using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Net;

namespace GarviVo
{
    /// <summary>
    /// A small deterministic sequence: each step multiplies by 7 modulo 101, or modulo 103. The
    /// same seed always gives the same sequence.
    /// </summary>
    public class CRanNumGen
    {
        /// <summary>
        /// Default instances start at state 1 and modulus 101, so the first GetNext returns 7 %
        /// max.
        /// </summary>
        protected int m_seed = Globals.iNOTSET;
        protected int m_modulus = 101;
        protected int m_internal = 1;

        //-------------
        public CRanNumGen() { }

        //-------------
        public CRanNumGen(int val)
        {
            // Negating int.MinValue overflows and stays negative, so the seed can still be
            // negative after this step.
            if (val < 0)
                val = -val;
            else
                Globals.m_junk = 1;

            m_seed = val;

            // Any digit 1 or 2 in the seed selects modulus 103: seed 12 uses 103, seed 5 uses 101.
            if (DoesNumContainChars(m_seed))
                m_modulus = 103;

            // For example, seed 5 gives m_internal = 6 % 101 = 6, so the first GetNext returns 42
            // % max. The state starts between 1 and m_modulus - 1, never at 0, where it would stay.
            m_internal += m_seed % (m_modulus - 1);
            m_internal %= m_modulus;

            if (m_internal < 0)
                Globals.m_junk = 1;
        }

        //-------------
        public int GetNext(int max)
        {

            // A max of zero or less returns -99, which avoids modulo by zero.
            if (max <= 0)
                return Globals.iNOTSET;

            // A state from 1 to modulus - 1 stays nonzero here, since both moduli are prime.
            m_internal *= 7;
            m_internal %= m_modulus;

            if (m_internal < 0)
                m_internal = 0;

            // A max above the modulus still yields only values below the modulus.
            int retNum = m_internal % max;
            return retNum;
        }

        //-------------
        private Boolean DoesNumContainChars(int val)
        {
            // A minus sign in the text matches neither digit.
            String temp = val.ToString();

            Boolean foundChar = false;
            for (int ii = 0; ii < temp.Length; ii++)
            {
                int charIntVal = System.Convert.ToInt32(temp[ii]);  //could use Char.IsSymbol(temp[ii]) but that considers a broader range eg french chars.. taking '1' or '2' as param. These range 48 -57 inclusive
                if (charIntVal == '1' || charIntVal == '2')
                    foundChar = true;
            }

            return foundChar;
        }
    };
}//end of namespace
