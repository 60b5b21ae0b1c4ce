using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using GarviVo;
using Xunit;

namespace GarviVo.Tests
{
    public class WatcherTests
    {
        public WatcherTests()
        {
            TestDrive.Prepare();
        }

        [Fact]
        public void TabWatcher_KeepsTheProgramsRunningAndRestartsTelremexAppWhenPingsStop()
        {
            string[] standIns = { "TriInput", "TBLstarter", "WinTouchDriver", "TelremexApp" };
            TestDrive.NewFolder("ProgramData");
            TestDrive.CopyStandIns(TestDrive.RunFolder, standIns);

            ProcessStartInfo startInfo = new ProcessStartInfo("mono", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "TabWatcher.exe"));
            startInfo.UseShellExecute = false;
            startInfo.WorkingDirectory = TestDrive.RunFolder;
            Process watcher = Process.Start(startInfo);
            try
            {
                Assert.True(TestDrive.WaitFor(() => standIns.Take(3).All(TestDrive.IsRunning), 10));

                // with TelremexApp running, a stopped touch driver is not started again
                CProcessHelper.StartProcess(TestDrive.RunFolder + "\\TelremexApp.exe");
                Assert.True(TestDrive.WaitFor(() => TestDrive.IsRunning("TelremexApp"), 5));
                CProcessHelper.KillProcess("WinTouchDriver.exe");
                // Gives the watcher time to restart the driver if it were going to, so the next
                // assertion means something.
                System.Threading.Thread.Sleep(3000);
                Assert.False(TestDrive.IsRunning("WinTouchDriver"));
                Assert.True(TestDrive.IsRunning("TriInput"));

                // A single ping, never repeated, so the watcher sees pings begin and then stop.
                using (UdpClient ping = new UdpClient())
                    ping.Send(new byte[] { 1 }, 1, "127.0.0.1", TableWatcherNamespace.Program.TELREMEXAPP_PING_PORT);
                // Two log entries mean the test's own start plus one restart by the watcher after
                // the single ping is not followed by another.
                Assert.True(TestDrive.WaitFor(() => TestDrive.StandInLog(TestDrive.RunFolder).Count(l => l == "TelremexApp.exe") == 2, 50));
                Assert.True(TestDrive.WaitFor(() => TestDrive.IsRunning("TelremexApp"), 5));
                Assert.False(watcher.HasExited);
            }
            finally
            {
                watcher.Kill();
                watcher.WaitForExit();
                TestDrive.KillStandIns(standIns);
            }
        }
    }
}
