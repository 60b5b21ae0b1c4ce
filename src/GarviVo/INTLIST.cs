using System.Collections.Generic;

namespace GarviVo
{
    //--------------------------------------
    public class INTLIST
    {
        protected List<int> m_intList;
        /// <summary>
        /// Logical element count; it can be less than m_intList.Count, which never shrinks.
        /// </summary>
        protected int m_listSize = Globals.iNOTSET;

        //-----------
        public INTLIST()
        {
            m_intList = new List<int>();
            m_listSize = 0;
        }

        //-----------
        public void Clear()
        {
            // Stored values stay, and later Adds overwrite them from index 0. After three Adds,
            // then Clear and Add(9), index 0 holds 9, size is 1 and Count stays 3.
            m_listSize = 0;
        }

        //-----------
        public void Add(int val)
        {
            if (m_listSize > m_intList.Count)		//this shouldnt happen. implies size is where no element is allocated. (0 size, but nothing allocated at 0 index)
            {
                Globals.m_junk = 1;

            }
            else if (m_listSize == m_intList.Count)	//this is ok. Need to add a new element to the list
            {
                m_intList.Add(val);
                m_listSize++;

            }
            else //(listSize < m_intList.Count) - we can just replace an existing element. 
            {
                m_intList[m_listSize] = val;
                m_listSize++;
            }

        }//end of Add

        //-----------
        public int GetNth(int index)
        {
            // Indexes the underlying storage, not the logical size. After Clear, old values can
            // still be read.
            return m_intList[index];
        }

    };
}
