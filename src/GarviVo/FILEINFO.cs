/*
 * Holds a file's name, folder and size (-1 until set). It can copy another instance, and it merges
 * lists in place when FileIO collects directory trees.
 */
using System;
using System.Collections.Generic;

namespace GarviVo
{
    public class FILEINFO
    {
        public String m_fileName = "";
        public String m_path = "";
        public Int64 m_fileSize = -1;

        public FILEINFO()
        {
        }

        public FILEINFO(FILEINFO src)
        {
            CopyFromSrc(src);
        }

        public void CopyFromSrc(FILEINFO src)
        {
            m_fileName = src.m_fileName;
            m_path = src.m_path;
            m_fileSize = src.m_fileSize;
        }

        /// <summary>
        /// Appends list2's items to list1 and returns list1. If either list is null the other is
        /// returned, so null comes back only when both are null.
        /// </summary>
        public static List<FILEINFO> combineFILEINFOlists(List<FILEINFO> list1, List<FILEINFO> list2)
        {
            if (list1 == null)
                return list2;
            if (list2 == null)
                return list1;

            for (int i = 0; i < list2.Count; i++)
            {
                list1.Add(list2[i]);
            }
            return list1;
        }
    }    
}
