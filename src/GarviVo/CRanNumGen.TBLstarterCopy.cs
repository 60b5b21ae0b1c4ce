/*
 * Produces pseudo-random integers by multiplying a state by 7 modulo 101, or modulo 103 when the
 * seed's decimal digits include 1 or 2.
 */
using System;

namespace GarviVo
{
    public class CRanNumGen
    {
        protected int m_seed = Globals.iNOTSET;
        protected int m_modulus = 101;		// modulus should be prime number
        protected int m_internal = 1;

        public CRanNumGen()     // Constructor
        {            // vanilla
        }
        public CRanNumGen(int val)      // Constructor
        {
            if (val < 0)
            {
                val = -val;
            }
            else
            {
                Globals.m_junk = 1;
            }
            m_seed = val;
            // Example: seed 12 contains '1', so the modulus is 103 and the starting state is 1 +
            // 12 % 102 = 13.
            if (DoesNumContainChars(m_seed))
            {
                m_modulus = 103;
            }

            // The state starts between 1 and m_modulus - 1, never at 0, where it would stay.
            m_internal += m_seed % (m_modulus - 1);
            m_internal %= m_modulus;

            if (m_internal < 0)
            {
                Globals.m_junk = 1;
            }
        }
        //
        public int GetNext(int max)
        {
            if (max <= 0)
                return Globals.iNOTSET;

            // A state from 1 to modulus - 1 stays in that range, because the modulus is prime.
            // Example: the default state 1 gives 7, then 49, then 343 % 101 = 40.
            m_internal *= 7;
            m_internal %= m_modulus;
            if (m_internal < 0)
                m_internal = 0;

            int nextVal = m_internal % max;

            return nextVal;
        }
        //
        private bool DoesNumContainChars(int val)
        {
            string str = val.ToString();
            bool bFlag = false;
            for (int i = 0; i < str.Length; i++)
            {
                int valu = System.Convert.ToInt32(str[i]);
                if (valu == '1' || valu == '2')
                    bFlag = true;
            }
            return bFlag;
        }
    }		// end of class
}
