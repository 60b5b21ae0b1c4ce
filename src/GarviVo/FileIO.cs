/*
 * Static helpers for walking folder trees, splitting paths, and reading, copying and moving files.
 * GetTreeFILEINFOs walks subfolders recursively, joining names with '\\', and GetTreeFiles turns
 * its result into full path strings. The path-splitting helpers mostly treat only '\\' as a
 * separator. Tree walking and file reading catch exceptions and report null or false, while the
 * folder listing, copy, rename and move helpers let file system exceptions reach the caller.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace GarviVo
{
    public class FileIO
    {
        /// <summary>
        /// Returns null only when GetTreeFILEINFOs returns null for the top folder.
        /// </summary>
        public static List<String> GetTreeFiles(String currDir)
        {
            List<FILEINFO> filelist = GetTreeFILEINFOs(currDir);
            if (filelist == null)
                return null;

            //make List<String>
            List<String> Fileslist = new List<String>();
            for (int i = 0; i < filelist.Count; i++)
            {
                string path = filelist[i].m_path + "\\" + filelist[i].m_fileName;
                Fileslist.Add(path);
            }
            return Fileslist;
        }

        public static List<FILEINFO> GetTreeFILEINFOs(String currDir)
        {
            List<FILEINFO> retval = new List<FILEINFO>();

            // The files of this folder come first, then each subfolder's files, depth first.
            try
            {
                //get files in this directory
                DirectoryInfo d1src = new DirectoryInfo(currDir);
                FileInfo[] Files = d1src.GetFiles();

                foreach (FileInfo file in Files)
                {
                    FILEINFO fileInfoVal = new FILEINFO();
                    fileInfoVal.m_fileName = file.Name;
                    fileInfoVal.m_path = currDir;
                    fileInfoVal.m_fileSize = file.Length;
                    retval.Add(fileInfoVal);
                }

                //recurse, for each sub-dir
                DirectoryInfo di = new DirectoryInfo(currDir);
                foreach (DirectoryInfo subDirectory in di.GetDirectories())
                {
                    string newPath = currDir + "\\" + subDirectory.Name;
                    // A subfolder whose walk fails returns null and adds nothing, because
                    // combineFILEINFOlists then keeps retval. Only a failure at this level makes
                    // the whole call return null.
                    List<FILEINFO> newFileList = FileIO.GetTreeFILEINFOs(newPath);
                    retval = FILEINFO.combineFILEINFOlists(retval, newFileList);
                }
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("exception: " + e);
                return null;
            }
            return retval;
        }

        public static List<String> GetListOfFoldersInThisFolder(String currDir)
        {
            List<String> retVal = new List<String>();
            DirectoryInfo d1src = new DirectoryInfo(currDir);
            foreach (DirectoryInfo subDirectory in d1src.GetDirectories())
            {
                string newPath = currDir + "\\" + subDirectory.Name;
                retVal.Add(newPath);
            }
            return retVal;
        }

        /// <summary>
        /// Strips the extension only when the name has exactly one dot: "a.txt" gives "a", while
        /// "a.b.txt" and "noext" come back unchanged.
        /// </summary>
        public static string RemoveFileExtension(string str)
        {
            string[] words = str.Split('.');; 
            if (words.Length != 2)
                return str;
            return words[0];
       }

        /// <summary>
        /// Splits only on '\\'. For example, "C:\\dir\\f.txt" gives path "C:\\dir" and file
        /// "f.txt". A name with no backslash gives path ".", and a trailing backslash leaves file
        /// empty.
        /// </summary>
        public static void GetPathAndFileFromFullPath(string fullPath, ref string path, ref string file)
        {
            string[] words = fullPath.Split('\\');
            if (words.Length > 1)
            {                
                file = words[(words.Length - 1)];
                path = "";
                for (int i = 0; i < words.Length - 2; i++)
                {
                    path += words[i];
                    path += "\\";
                }
                path += words[words.Length - 2];
            }
            else
            {
                file = fullPath;
                path = ".";
            }
        }

        public static Boolean ReadFileToByteArray(ref byte[] fileBytes, string pathAndFileName)
        {
            try
            {
                using (FileStream fileStream = File.OpenRead(pathAndFileName))
                {
                    // fileBytes is replaced only after the file has opened. Any exception returns
                    // false.
                    fileBytes = new byte[fileStream.Length];
                    // One Read call with an int length; files of 2 GB or more cannot fit
                    // here.
                    fileStream.Read(fileBytes, 0, fileBytes.Length);
                    fileStream.Close();
                    return true;
                }
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Walks back to the last '/' or '\\' and returns everything before it, so "a/b/c.txt"
        /// gives "a/b". Strings of length 0 or 1 give "error", and a string with no separator, or
        /// with one only at index 0, gives "".
        /// </summary>
        public static string GetPathFromFileAndPath(string inStr)
        {
            int i = inStr.Length - 1;
            if (i <= 0)
                return "error";
            while (((inStr[i] != '/') && (inStr[i] != '\\')) && (i >= 1))
            {
                i--;
            }
            string retStr = inStr.Substring(0, i);
            return retStr;
        }

        public static void CopyAllFilesInDirToDir(string pathFrom, string pathTo, bool filesOnly)
        {            
            Directory.CreateDirectory(pathTo);
            foreach (string currFile in Directory.GetFiles(pathFrom))
            {
                // Files already in the destination are overwritten.
                File.Copy(currFile, System.IO.Path.Combine(pathTo, System.IO.Path.GetFileName(currFile)), true);
            }

            // When filesOnly is false, each subfolder is recreated under pathTo and copied
            // recursively.
            if(!filesOnly)
            {
                foreach (string subDir in Directory.GetDirectories(pathFrom))
                {
                    string newPathTo = System.IO.Path.Combine(pathTo, new DirectoryInfo(subDir).Name);
                    string newPathFrom = System.IO.Path.Combine(pathFrom, new DirectoryInfo(subDir).Name);
                    if (!Directory.Exists(newPathTo))
                    {
                        Directory.CreateDirectory(newPathTo);
                    }
                    CopyAllFilesInDirToDir(newPathFrom, newPathTo, filesOnly);
                }
            }

        }

        public static void RenameFile(string oldFileName, string newFileName)
        {
            // The target is deleted first because File.Move fails when the destination exists;
            // File.Delete does not throw when the file is absent.
            File.Delete(newFileName);
            File.Move(oldFileName, newFileName);
        }

        public static void MoveFileAndOverwriteOld(string srcFileWithPath, string destFileWithPath)
        {
            if (File.Exists(destFileWithPath))
                File.Delete(destFileWithPath);
            File.Move(srcFileWithPath, destFileWithPath);
        }
    }
}
