/*
 * Takes a snapshot of running processes as CProcessInfo entries, each holding the process name,
 * the path of its first module, that file's creation time and the Process object itself. A
 * snapshot can be copied entry by entry, compared in order against another, saved to and reloaded
 * from list.txt, and searched by process name. Entries are stored in the order they were added.
 * That order matters for comparison, and name searches return matches in that order.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Collections.Generic;

namespace GarviVo
{
    public class CProcessList
    {
        /// <summary>
        /// Order of entries is significant: AreProcessListsTheSame compares by index, and
        /// FindProcessName uses the first match.
        /// </summary>
        private List<CProcessInfo> m_processList = new List<CProcessInfo>();

        public CProcessList()
        {

        }

        public CProcessList(CProcessList src)
        {
            m_processList.Clear();
            for (int m = 0; m < src.m_processList.Count(); m++)
            {
                // Each entry goes through the CProcessInfo copy constructor rather than being
                // added as the same reference.
                CProcessInfo newSrc = new CProcessInfo(src.m_processList[m]);
                m_processList.Add(newSrc);
            }
        }
        public void WriteProcessListFile()
        {
            // The relative name resolves against the current working directory, and StreamWriter
            // replaces any existing file there.
            StreamWriter processListStreamWriter = new StreamWriter("list.txt");
            for (int m = 0; m < m_processList.Count; m++)
            {
                CProcessInfo thisProcess = m_processList[m];
                thisProcess.WriteProcessInfoToFile(processListStreamWriter);
            }
            processListStreamWriter.Close();
        }

        public void ReadProcessFile()
        {
            // Clearing first makes reading replace the list rather than append to it. Each line
            // read yields one entry, so an empty file leaves the list empty.
            m_processList.Clear();
            StreamReader processListStreamReader = new StreamReader("list.txt");
            string thisLine = "";
            while ((thisLine = processListStreamReader.ReadLine()) != null)
            {
                CProcessInfo processInfo = CProcessInfo.GetProcessListFromText(thisLine);
                m_processList.Add(processInfo);
            }
            processListStreamReader.Close();

        }

        public void AddProcessToList(CProcessInfo newProcess)
        {
            m_processList.Add(newProcess);
        }

        public void DeleteAll()
        {
            m_processList.Clear();
        }



        /// <summary>
        /// Any exception while reading the modules, such as denied access to the process, gives the
        /// placeholder path "NONE" instead of failing the whole enumeration.
        /// </summary>
        protected static string GetProcessPath(Process thisProcess)
        {
            // The first module should be the .exe of the process.
            try
            {
                ProcessModule processModule = thisProcess.Modules[0];
                string path = processModule.FileName;
                return path;
            }
            catch
            {

                return "NONE";
            }
        }



        public static CProcessList GetProcessList()
        {
            CProcessList processList = new CProcessList();
            try
            {
                Process[] processlist = Process.GetProcesses();

                foreach (Process process in processlist)
                {
                    // Idle has no filename

                    if (!String.Equals(process.ProcessName, "Idle"))
                    {
                        string path = GetProcessPath(process);
                        // For a path to a file that doesn't exist, such as "NONE", GetCreationTime
                        // returns a fixed placeholder time instead of throwing, so such processes
                        // still get entries.
                        DateTime creationTime = System.IO.File.GetCreationTime(path);
                        CProcessInfo processinfo = new CProcessInfo();
                        processinfo.name = process.ProcessName;
                        processinfo.path = path;
                        processinfo.creationDateTime = creationTime;
                        // The Process object is kept so FindProcessName can hand it back to the
                        // caller.
                        processinfo.m_process = process;

                        processList.AddProcessToList(processinfo);
                    }
                }
                return processList;
            }
            catch (Exception e)
            {
                // An exception stops the loop, and the entries added before the failure are still
                // returned.
                CLogging.WriteMessageToLog(CLogging.ALLOW_NEWLINES, "ERROR: " + e.ToString());
                return processList;
            }
        }

        public static bool AreProcessListsTheSame(CProcessList list1, CProcessList list2)
        {
            // Equal counts are required before the pairwise check. The same processes in a
            // different order, for example [a,b] against [b,a] with a and b differing, return
            // false at index 0.
            if (list1.m_processList.Count() != list2.m_processList.Count())
            {
                return false;
            }
            for (int m = 0; m < list1.m_processList.Count(); m++)
            {
                CProcessInfo process1 = list1.m_processList[m];
                CProcessInfo process2 = list2.m_processList[m];
                if (!CProcessInfo.AreProcessInfosTheSame(process1, process2))
                {
                    return false;
                }
            }
            return true;
        }

        public bool FindProcessName(string processFilenameStr, ref string currentRunPath, ref string fileVersionStr, ref Process process)
        {
            // returns true if process found, else false
            // if multiple instances running, only works on one.

            // a process with the same name can run from a different path
            List<CProcessInfo> processPtrList = new List<CProcessInfo>();
            FindProcessesWithMatchingName(processFilenameStr, ref processPtrList);
            if (processPtrList.Count > 0)
            {
                // Only the first match is reported, even if several entries share the name.
                process = processPtrList[0].m_process;
                currentRunPath = processPtrList[0].path;
                try
                {
                    FileVersionInfo myFileVersionInfo = FileVersionInfo.GetVersionInfo(processPtrList[0].path);
                    Console.WriteLine("File: " + myFileVersionInfo.FileDescription + '\n' + "Version number: " + myFileVersionInfo.FileVersion);

                    fileVersionStr = myFileVersionInfo.FileVersion;
                }
                catch (System.Exception e)
                {
                    // A failed version lookup is only logged. The method still returns true, and
                    // fileVersionStr keeps whatever value the caller passed in.
                    CLogging.WriteMessageToLog(CLogging.ALLOW_NEWLINES, "Exception: " + e.ToString());
                    // no problem, some files may not have version and cannot be accessed in this way.
                }
                return true;
            }
            else
            {

                // When nothing matches, all outputs are overwritten with null or "notset".
                process = null;
                currentRunPath = "notset";
                fileVersionStr = "notset";
                return false;
            }
        }

        public void FindProcessesWithMatchingName(string processFilenameStr, ref List<CProcessInfo> processPtrList)
        {
            // The caller's list is cleared so it holds only the matches from this search.
            processPtrList.Clear();
            string processFilenameStrStripped = CCommon.GetFileNameStrippedOfFileExtension(processFilenameStr);
            for (int m = 0; m < m_processList.Count; m++)
            {
                // Stored names are compared with ==, which is an exact, case-sensitive match
                // against the stripped search name.
                if (m_processList[m].name == processFilenameStrStripped)
                {
                    processPtrList.Add(m_processList[m]);
                }
            }
        }
    }
}
