/*
 * Keeps ints with a logical size that Clear resets without freeing storage, so later Adds
 * overwrite old slots before the list grows.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace GarviVo
{
    public class INTLIST
    {
        protected List<int> m_intList;
        protected int m_listSize = Globals.iNOTSET;

        public INTLIST()	// constructor
        {
            m_intList = new List<int>();
            m_listSize = 0;
        }
        public void Clear()
        {
            m_listSize = 0;
        }
        public void Add(int val)
        {
            if (m_listSize > m_intList.Count)
            {
                Globals.m_junk = 1;
                return;
            }
            if (m_listSize == m_intList.Count)
            {
                m_intList.Add(val);
                m_listSize += 1;
                return;
            }
            else
            {
                m_intList[m_listSize] = val;
                m_listSize += 1;
                return;
            }
        }
        public int GetNth(int index)
        {
            // Reads the storage directly, so after Clear it can return values from before the
            // reset. An index at or past the storage count throws.
            return m_intList[index];
        }
    }		// end of class
}
