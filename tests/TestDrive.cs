using System;
using System.IO;
using System.Linq;
using System.Threading;
using GarviVo;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GarviVo.Tests
{
    /// <summary>
    /// This test run's own SystemDrive, with the run folder on PATH so that Mono finds the
    /// stand-ins that the code starts by name; each run starts it afresh. Call Prepare before a
    /// class reads SystemDrive.
    /// </summary>
    static class TestDrive
    {
        public static readonly string Root = Path.Combine(Path.GetTempPath(), "garvivotests");
        public static readonly string Telremex = Root + "/ProgramData/Telremex";
        public static readonly string RunFolder = Telremex + "/RunFolder";
        /// <summary>
        /// Static field initializers run in order before the static constructor body, so the repo
        /// root is located the first time TestDrive is touched.
        /// </summary>
        public static readonly string StandInFolder = FindRepoRoot() + "/stubs/bin";

        static TestDrive()
        {
            // Deleting first keeps files from an earlier run out of this one.
            if (Directory.Exists(Root))
                Directory.Delete(Root, true);
            Directory.CreateDirectory(Root);
            Environment.SetEnvironmentVariable("SystemDrive", Root);
            // The colon is the Unix PATH separator, as used under Mono.
            Environment.SetEnvironmentVariable("PATH", RunFolder + ":" + Environment.GetEnvironmentVariable("PATH"));
        }

        /// <summary>
        /// The body is empty. The call alone makes the runtime run the static constructor, at most
        /// once.
        /// </summary>
        public static void Prepare() { }

        static string FindRepoRoot()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            // Walks up one parent folder per pass until one holds GarviVo.sln.
            while (!File.Exists(Path.Combine(dir, "GarviVo.sln")))
                dir = Path.GetDirectoryName(dir.TrimEnd('/'));
            return dir;
        }

        /// <summary>An empty folder of this name under the test drive.</summary>
        public static string NewFolder(string name)
        {
            string path = Path.Combine(Root, name);
            if (Directory.Exists(path))
                Directory.Delete(path, true);
            Directory.CreateDirectory(path);
            return path;
        }

        public static void CopyStandIns(string folder, params string[] names)
        {
            Directory.CreateDirectory(folder);
            foreach (string name in names)
                File.Copy(Path.Combine(StandInFolder, name + ".exe"), Path.Combine(folder, name + ".exe"), true);
        }

        public static void KillStandIns(params string[] names)
        {
            foreach (string name in names)
            {
                CProcessHelper.KillAllProcessesWithMatchingName(name + ".exe");
                // The result of WaitFor is ignored, so a process still alive after 10 seconds does
                // not stop the loop.
                WaitFor(() => !IsRunning(name), 10);
            }
        }

        /// <summary>The lines that the stand-ins wrote into stubs.log in that folder.</summary>
        public static string[] StandInLog(string folder)
        {
            string path = Path.Combine(folder, "stubs.log");
            return File.Exists(path) ? File.ReadAllLines(path) : new string[0];
        }

        public static bool WaitFor(Func<bool> condition, int seconds)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            // The condition is tried at least once. With seconds = 10 it is polled about 50 times,
            // once every 200 ms.
            while (!condition())
            {
                if (DateTime.Now > end)
                    return false;
                Thread.Sleep(200);
            }
            return true;
        }

        public static bool IsRunning(string name)
        {
            return CProcessHelper.IsProcessCurrentlyRunning(RunFolder + "\\" + name + ".exe");
        }
    }
}
