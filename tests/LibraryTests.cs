using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using GarviVo;
using Xunit;

namespace GarviVo.Tests
{
    public class LibraryTests
    {
        public LibraryTests()
        {
            TestDrive.Prepare();
        }

        [Fact]
        public void ProcessHelper_StartsFindsAndKillsAStandInByName()
        {
            TestDrive.CopyStandIns(TestDrive.RunFolder, "TriInput");
            string fullPath = TestDrive.RunFolder + "\\TriInput.exe";
            try
            {
                Assert.True(CProcessHelper.StartProcess(fullPath, "a b"));
                Assert.True(TestDrive.WaitFor(() => CProcessHelper.IsProcessCurrentlyRunning(fullPath), 5));
                Assert.Contains("TriInput.exe a b", TestDrive.StandInLog(TestDrive.RunFolder));

                Assert.True(CProcessHelper.KillProcess("TriInput.exe"));
                Assert.True(TestDrive.WaitFor(() => !CProcessHelper.IsProcessCurrentlyRunning(fullPath), 5));
                // A second kill finds no process and returns false rather than throwing.
                Assert.False(CProcessHelper.KillProcess("TriInput.exe"));
                Assert.False(CProcessHelper.StartProcess(TestDrive.RunFolder + "\\NoSuchProgram.exe"));

                // a killed TriInput stays listed until its parent reaps it: killing all still ends
                ProcessStartInfo keeperInfo = new ProcessStartInfo("python3", "-c \"import subprocess,sys; p = subprocess.Popen('TriInput.exe'); sys.stdin.read(); p.wait()\"");
                // Shell execute has to be off to redirect stdin. The keeper blocks reading stdin,
                // so it never reaps its killed child until stdin is closed.
                keeperInfo.UseShellExecute = false;
                keeperInfo.RedirectStandardInput = true;
                keeperInfo.WorkingDirectory = TestDrive.RunFolder;
                Process keeper = Process.Start(keeperInfo);
                Assert.True(TestDrive.WaitFor(() => CProcessHelper.IsProcessCurrentlyRunning(fullPath), 5));
                CProcessHelper.KillProcess("TriInput.exe");
                // The kill-all runs on a background thread with a 10 s join. A hang then fails the
                // test instead of blocking the run.
                Thread killAll = new Thread(() => CProcessHelper.KillAllProcessesWithMatchingName("TriInput.exe")) { IsBackground = true };
                killAll.Start();
                bool ended = killAll.Join(10000);
                // stdin is closed only after the join, so the unreaped child exists for the whole
                // kill-all call.
                keeper.StandardInput.Close();
                keeper.WaitForExit();
                Assert.True(ended);
            }
            finally
            {
                TestDrive.KillStandIns("TriInput");
            }
        }

        [Fact]
        public void ProcessList_IsSavedAndReloaded()
        {
            string folder = TestDrive.NewFolder("processlist");
            string oldDir = Environment.CurrentDirectory;
            Environment.CurrentDirectory = folder;
            try
            {
                CProcessList processList = CProcessList.GetProcessList();
                processList.WriteProcessListFile();
                CProcessList reloaded = new CProcessList();
                reloaded.ReadProcessFile();

                // The list is saved to and read from the current directory.
                Assert.True(CProcessList.AreProcessListsTheSame(new CProcessList(processList), reloaded));
                reloaded.DeleteAll();
                Assert.False(CProcessList.AreProcessListsTheSame(processList, reloaded));

                CProcessInfo first = new CProcessInfo { name = "a", creationDateTime = new DateTime(2024, 3, 7, 9, 5, 3) };
                // Two entries that differ only by 2 s of creation time must compare unequal.
                CProcessInfo later = new CProcessInfo(first) { creationDateTime = first.creationDateTime.AddSeconds(2) };
                Assert.False(CProcessInfo.AreProcessInfosTheSame(first, later));
            }
            finally
            {
                Environment.CurrentDirectory = oldDir;
            }
        }

        [Fact]
        public void TextHelpers_ParseLinesValuesPathsAndTags()
        {
            string message = "Debug = 1\r\nSN = 1234";
            int charIndex = 0;
            Assert.Equal("Debug = 1", CCommon.GetNextMessageLine(ref message, ref charIndex));
            string line = CCommon.GetNextMessageLine(ref message, ref charIndex);
            // After the last line the index sits one past the end: for a 9-character remainder it
            // becomes 10.
            Assert.Equal(message.Length + 1, charIndex);

            List<int> ints = new List<int>();
            Assert.Equal(1, CSscanf.Scan(ref line, "SN = {0}", ref ints));
            Assert.Equal(1234, ints[0]);
            // A literal prefix that does not match yields 0 values.
            Assert.Equal(0, CSscanf.Scan(ref line, "Debug = {0}", ref ints));
            string point = "x=1.5 y=-2.25";
            List<double> doubles = new List<double>();
            Assert.Equal(2, CSscanf.Scan(ref point, "x={0} y={1}", ref doubles));
            Assert.Equal(new[] { 1.5, -2.25 }, doubles);
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            // German culture uses a comma as decimal separator. Scanning must still read "1.5" and
            // "-2.25".
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                Assert.Equal(2, CSscanf.Scan(ref point, "x={0} y={1}", ref doubles));
                Assert.Equal(new[] { 1.5, -2.25 }, doubles);
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }

            string path = "", file = "";
            CCommon.GetSeperateFileAndPathFromFullPath(@"C:\a\b\TriInput.exe", ref path, ref file);
            // The path comes back without a trailing backslash.
            Assert.Equal(@"C:\a\b", path);
            Assert.Equal("TriInput.exe", file);
            Assert.Equal("TriInput", CCommon.GetFileNameStrippedOfFileExtension(file));
            Assert.Equal("a+b+c", CCommon.ReplaceAllInstancesOfString("a, b, c", ", ", "+"));
            DateTime time = new DateTime(2024, 3, 7, 9, 5, 3, 42);
            // The string form keeps milliseconds; the 42 ms survive the round trip.
            Assert.Equal(time, CCommon.StringToDateTime(CCommon.DateTimeToString(time)));

            List<string> tags = new List<string> { "name:", "nick:", "age:" };
            List<string> data = null;
            // Missing tags give "". A tab after a tag comes back as a space, so "age:\t42" yields
            // " 42".
            TagFileReader.ReadFileString("name:Bob;age:\t42;", ref tags, ref data, ';');
            Assert.Equal(new[] { "Bob", "", " 42" }, data);
            List<string> shortTags = new List<string> { "x", "y=" };
            TagFileReader.ReadFileString("x5;y=6;", ref shortTags, ref data, ';');
            Assert.Equal(new[] { "5", "6" }, data);
        }

        [Fact]
        public void Logging_WritesTheDaysFileInItsMonthFolder()
        {
            string folder = TestDrive.NewFolder("logs");
            // The path needs its trailing separator. Files go into a year-month subfolder, e.g.
            // 2024-03/2024-03-07-logFile.txt.
            CLogging.m_LoggingPath = folder + "\\";
            // REMOVE_NEWLINES turns "\n" into ",". Each line gets a hh:mm:ss-mmm prefix.
            CLogging.WriteMessageToLog(CLogging.REMOVE_NEWLINES, "value {0}\nnext", 7);
            // ONLY_PRINT_BLANK_LINE writes an empty line and drops the text.
            CLogging.WriteMessageToLog(CLogging.ONLY_PRINT_BLANK_LINE, "dropped");

            DateTime now = DateTime.Now;
            string path = string.Format("{0}/{1:0000}-{2:00}/{1:0000}-{2:00}-{3:00}-logFile.txt", folder, now.Year, now.Month, now.Day);
            string[] lines = File.ReadAllLines(path);
            Assert.Matches(@"^\d\d:\d\d:\d\d-\d\d\d value 7,next$", lines[0]);
            Assert.Equal("", lines[1]);

            // neither the log folder nor the fallback file can be written: the caller goes on
            File.WriteAllText(folder + "/notAFolder", "");
            // A folder named like the fallback file blocks the fallback. The test passes when the
            // call returns without throwing.
            Directory.CreateDirectory(TestDrive.Root + "/watcherTestLog.txt");
            CLogging.m_LoggingPath = folder + "/notAFolder/";
            try
            {
                CLogging.WriteMessageToLog(CLogging.ALLOW_NEWLINES, "lost");
            }
            finally
            {
                Directory.Delete(TestDrive.Root + "/watcherTestLog.txt");
            }
        }

        [Fact]
        public void FileCache_WritesItsBatchAsAColouredRtfDocument()
        {
            string folder = TestDrive.NewFolder("rtflogs");
            CFileCache cache = new CFileCache();
            // The worker must be running before lines are queued.
            Assert.True(TestDrive.WaitFor(() => cache.m_bLogWorkerThreadRunning, 5));
            // The colour argument n becomes \cf(n+1), and 99 falls back to \cf0. Braces in the
            // text are escaped.
            cache.AddLogToCache(folder + "/a.rtf", "first {line}", 1);
            cache.AddLogToCache(folder + "/b.rtf", "other file", 3);
            cache.AddLogToCache(folder + "/a.rtf", "second", 99);
            // Terminating flushes the queued lines to their files.
            cache.TerminateMainWorkerThread();

            string a = File.ReadAllText(folder + "/a.rtf");
            Assert.StartsWith(@"{\rtf1", a);
            Assert.Contains("\\cf2 first \\{line\\}\\par\n\\cf0 second\\par\n}", a);
            Assert.EndsWith("}", a);
            Assert.Contains("\\cf4 other file\\par\n}", File.ReadAllText(folder + "/b.rtf"));

            FileLogs nextBatch = new FileLogs(folder + "/a.rtf");
            nextBatch.GiveLogLine("third", 0);
            nextBatch.WriteAllLinesToFile();
            string again = File.ReadAllText(folder + "/a.rtf");
            // A second batch is inserted before the closing brace. The file keeps exactly one
            // {\rtf1 header.
            Assert.Equal(1, again.Split(new[] { @"{\rtf1" }, StringSplitOptions.None).Length - 1);
            Assert.EndsWith("\\cf0 second\\par\n\\cf1 third\\par\n}", again);

            // a cache that is never terminated does not keep the process alive
            CacheProbe forgotten = new CacheProbe();
            Assert.False(forgotten.KeepsProcessAlive());
            forgotten.TerminateMainWorkerThread();
        }

        class CacheProbe : CFileCache
        {
            /// <summary>
            /// This reads the worker thread field through a subclass.
            /// </summary>
            public bool KeepsProcessAlive() { return !m_logWorkerThread.IsBackground; }
        }

        [Fact]
        public void FileIO_CopiesAFolderTree()
        {
            string from = TestDrive.NewFolder("copyfrom");
            Directory.CreateDirectory(from + "/sub/deeper");
            File.WriteAllText(from + "/top.txt", "top");
            File.WriteAllText(from + "/sub/deeper/low.txt", "low");
            string to = TestDrive.NewFolder("copyto");
            File.WriteAllText(to + "/top.txt", "old");

            // With false, subfolders are copied too and the existing top.txt is overwritten. With
            // true, only top-level files are copied.
            FileIO.CopyAllFilesInDirToDir(from, to, false);

            Assert.Equal("top", File.ReadAllText(to + "/top.txt"));
            Assert.Equal("low", File.ReadAllText(to + "/sub/deeper/low.txt"));
            // Only files are counted, not folders. A missing folder gives null, not an empty list.
            Assert.Equal(2, FileIO.GetTreeFILEINFOs(to).Count);
            Assert.Null(FileIO.GetTreeFILEINFOs(to + "/missing"));

            string onlyFiles = TestDrive.NewFolder("copyfiles");
            FileIO.CopyAllFilesInDirToDir(from, onlyFiles, true);
            Assert.False(Directory.Exists(onlyFiles + "/sub"));
        }

        [Fact]
        public void Image_DrawsScalesRecoloursAndGreys()
        {
            CImage image = new CImage();
            image.Create(20, 10, 32, Colour.Black());
            image.DrawLine(new CLine { m_start = new POS2D(0, 0), m_end = new POS2D(19, 9) });
            // The line includes both endpoints; (10,4) lies on the drawn diagonal.
            Assert.Equal(Color.FromArgb(255, 255, 255).ToArgb(), image.m_Bitmap.GetPixel(19, 9).ToArgb());
            Assert.Equal(Color.FromArgb(255, 255, 255).ToArgb(), image.m_Bitmap.GetPixel(10, 4).ToArgb());
            Assert.Equal(Color.Black.ToArgb(), image.m_Bitmap.GetPixel(0, 9).ToArgb());

            // Only non-black pixels take the new colour; black stays black.
            CImage.RecolourCImage(ref image, new Colour(200, 100, 0));
            Color recoloured = image.m_Bitmap.GetPixel(19, 9);
            Assert.Equal(new[] { 200, 100, 0 }, new[] { (int)recoloured.R, recoloured.G, recoloured.B });
            Assert.Equal(Color.Black.ToArgb(), image.m_Bitmap.GetPixel(0, 9).ToArgb());

            CImage greyed = CImage.GetGreyedCopyOfCImage(ref image);
            Color grey = greyed.m_Bitmap.GetPixel(19, 9);
            // 118 is 0.299*200 + 0.587*100 + 0.114*0 = 118.5, truncated. The source image is left
            // unchanged.
            Assert.Equal(new[] { 118, 118, 118 }, new[] { (int)grey.R, grey.G, grey.B });
            Assert.Equal(200, image.m_Bitmap.GetPixel(19, 9).R);

            // Width scales in proportion: 20x10 becomes 40x20.
            CImage scaled = image.CreateImageScaledToHeight(20);
            Assert.Equal(40, scaled.GetWidth());
            Assert.Equal(20, scaled.GetHeight());

            // a loaded file gets the requested size on a 32 bpp canvas of the key colour
            string folder = TestDrive.NewFolder("images");
            Directory.CreateDirectory(folder + "/work");
            using (Bitmap bitmap = new Bitmap(4, 3, PixelFormat.Format24bppRgb))
            {
                bitmap.SetPixel(0, 0, Color.Red);
                bitmap.Save(folder + "/red.png", ImageFormat.Png);
            }
            string oldDir = Environment.CurrentDirectory;
            // red.png lies one folder above the working directory.
            Environment.CurrentDirectory = folder + "/work";
            CImage loaded = null;
            // The 4x3 image is not stretched. The rest of the 6x5 canvas, e.g. (5,4), stays the
            // black key colour.
            CImage.LoadImage(ref loaded, "red.png", 6, 5);
            Environment.CurrentDirectory = oldDir;
            Assert.Equal(new[] { 6, 5 }, new[] { loaded.GetWidth(), loaded.GetHeight() });
            Assert.Equal(PixelFormat.Format32bppArgb, loaded.m_Bitmap.PixelFormat);
            Assert.Equal(Color.Red.ToArgb(), loaded.m_Bitmap.GetPixel(0, 0).ToArgb());
            Assert.Equal(Color.Black.ToArgb(), loaded.m_Bitmap.GetPixel(5, 4).ToArgb());
        }

        [Fact]
        public void Geometry_AnglesAndRotations()
        {
            // Angles count counterclockwise from +x, so (-1,-1) gives 225.
            Assert.Equal(225.0, MATH.XYtoAngleDegrees(-1, -1), 6);
            // Moving towards smaller y gives 180.
            Assert.Equal(180.0, MATH.GetAngleToTargetPosition(new POS2D(5, 5), new POS2D(5, 0)), 3);
            // The change takes the shorter way across 0/360: 350 to 10 is +20, and 10 to 350 is
            // -20.
            Assert.Equal(20.0, MATH.GetAngleChangeToTarget(350, 10), 6);
            Assert.Equal(-20.0, MATH.GetAngleChangeToTarget(10, 350), 6);
            Assert.Equal(0.0, MATH.GetAngleChangeToTarget(90, 90), 6);
            Assert.Equal(0.0, MATH.GetAngleDifference(45, 45), 6);
            // This helper returns radians, not degrees.
            Assert.Equal(Math.PI / 2, MATH.GetAngleFromPosToPos(new POS2D(0, 0), new POS2D(0, 3)), 3);

            // A 90-degree turn is counterclockwise: (2,1) about (1,1) gives (1,2).
            POS2D rotated = POS2D.RotatePointAboutPoint(new POS2D(2, 1), new POS2D(1, 1), 90);
            Assert.Equal(1.0, rotated.x, 6);
            Assert.Equal(2.0, rotated.y, 6);
            Assert.Equal(5.0, POS2D.GetDiagDistBetweenPoints(new POS2D(0, 0), new POS2D(3, 4)), 6);
        }

        [Fact]
        public void Network_AddressesAndEndPoints()
        {
            IPADDRESS address = new IPADDRESS("192.168.1.20");
            Assert.Equal("IP:192.168.1.20", address.GetAsString());
            Assert.Equal(IPAddress.Parse("192.168.1.20"), address.GetAsIPAddress());
            IPADDRESS unchanged = new IPADDRESS("1.2.3");
            // A malformed address leaves the fields at -99.
            Assert.Equal(-99, unchanged.a);

            IPENDPOINT endPoint = new IPENDPOINT(new IPEndPoint(IPAddress.Parse("192.168.1.20"), 4000));
            IPENDPOINT copy = new IPENDPOINT(endPoint);
            Assert.True(endPoint.IsMatch(copy));
            // Copying an endpoint also copies its address object.
            Assert.NotSame(endPoint.m_IPaddress, copy.m_IPaddress);
            Assert.True(endPoint.IsThisALocalEP());
            Assert.Equal(new IPEndPoint(IPAddress.Parse("192.168.1.20"), 4000), copy.GetAsIPEndPoint());
            copy.m_port = 4001;
            Assert.False(endPoint.IsMatch(copy));
            // Address matching ignores the port.
            Assert.True(IPENDPOINT.DoIPaddressesMatch(endPoint, copy));
            Assert.True(new IPENDPOINT(new IPADDRESS(203, 0, 113, 5), 53).IsThisAPublicEP());
        }

        [Fact]
        public void RanNumGen_NeverSticksAtZero()
        {
            // 403 + 1 is a multiple of the modulus 101
            CRanNumGen generator = new CRanNumGen(403);
            int[] values = Enumerable.Range(0, 5).Select(i => generator.GetNext(1000)).ToArray();
            Assert.Contains(values, v => v != 0);
        }
    }
}
