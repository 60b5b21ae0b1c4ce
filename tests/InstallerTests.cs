using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using TableInstaller;
using Xunit;

namespace GarviVo.Tests
{
    public class InstallerTests
    {
        public InstallerTests()
        {
            // xUnit builds a new instance for every test, so each test starts from a freshly
            // prepared drive.
            TestDrive.Prepare();
        }

        [Fact]
        public void InstallThread_InstallsTheUpdateKeepsTwoBackupsAndRestartsThePrograms()
        {
            string[] standIns = { "TriInput", "WinTouchDriver", "TBLstarter" };
            TestDrive.NewFolder("ProgramData");
            // Only TriInput is present and running before the install. It must be stopped and
            // restarted, which is why the log below lists TriInput.exe twice.
            TestDrive.CopyStandIns(TestDrive.RunFolder, "TriInput");
            File.WriteAllText(TestDrive.RunFolder + "/old.txt", "old");
            // Three older backups exist. Afterwards only two remain: the newest of these and the
            // one made by this install, which sorts after it by name.
            foreach (string date in new[] { "2020-1-1_0-0-0", "2021-6-5_4-3-2", "2022-12-31_23-59-58" })
                Directory.CreateDirectory(TestDrive.Telremex + "/RunFolder_before_" + date);
            // A sibling folder next to the backups must survive the clean-up of old backups.
            Directory.CreateDirectory(TestDrive.Telremex + "/Manuals");

            string update = TestDrive.NewFolder("update");
            TestDrive.CopyStandIns(update, standIns);
            Directory.CreateDirectory(update + "/graphics/buttons");
            File.WriteAllText(update + "/new.txt", "new");
            // The images are placed at the top of the update. The installer is expected to move
            // them into graphics/buttons, not leave them in RunFolder.
            foreach (string image in new[] { "youtube.png", "facebookButton.png" })
                using (Bitmap bitmap = new Bitmap(4, 4))
                    bitmap.Save(update + "/" + image, ImageFormat.Png);

            string oldDir = Environment.CurrentDirectory;
            // The installer takes its files from the current directory. This is process-wide, so
            // it is restored in finally.
            Environment.CurrentDirectory = update;
            try
            {
                CProcessHelper.StartProcess(TestDrive.RunFolder + "\\TriInput.exe");
                Assert.True(TestDrive.WaitFor(() => TestDrive.IsRunning("TriInput"), 5));

                InstallThread installThread = new InstallThread();
                installThread.DoInstallProcedureInBackgroundThead();
                // The flag is set on failure as well as success, so the progress string is checked
                // separately.
                Assert.True(TestDrive.WaitFor(() => installThread.m_installProcedureIsCompleteOrFailed, 60));
                Assert.Equal("Complete", installThread.m_installProgressStr);

                Assert.Equal("new", File.ReadAllText(TestDrive.RunFolder + "/new.txt"));
                Assert.True(File.Exists(TestDrive.RunFolder + "/graphics/buttons/youtube.png"));
                Assert.True(File.Exists(TestDrive.RunFolder + "/graphics/buttons/facebookButton.png"));
                Assert.False(File.Exists(TestDrive.RunFolder + "/youtube.png"));

                string[] backups = Directory.GetDirectories(TestDrive.Telremex, "RunFolder_before_*").Select(Path.GetFileName).OrderBy(n => n).ToArray();
                Assert.Equal(2, backups.Length);
                Assert.Equal("RunFolder_before_2022-12-31_23-59-58", backups[0]);
                // The new backup holds the RunFolder as it was before copying: old.txt present,
                // new.txt absent.
                Assert.Equal("old", File.ReadAllText(TestDrive.Telremex + "/" + backups[1] + "/old.txt"));
                Assert.False(File.Exists(TestDrive.Telremex + "/" + backups[1] + "/new.txt"));
                Assert.True(Directory.Exists(TestDrive.Telremex + "/Manuals"));

                Assert.True(TestDrive.WaitFor(() => standIns.All(TestDrive.IsRunning), 5));
                Assert.Equal(new[] { "TBLstarter.exe", "TriInput.exe", "TriInput.exe", "WinTouchDriver.exe" }, TestDrive.StandInLog(TestDrive.RunFolder).OrderBy(l => l));
            }
            finally
            {
                Environment.CurrentDirectory = oldDir;
                TestDrive.KillStandIns(standIns);
            }
        }

        [Fact]
        public void InstallThread_StopsBeforeTouchingTheRunFolderWhenTheWindowIsClosing()
        {
            TestDrive.NewFolder("ProgramData");
            File.WriteAllText(TestDrive.NewFolder("ProgramData/Telremex/RunFolder") + "/old.txt", "old");
            string update = TestDrive.NewFolder("closingupdate");
            File.WriteAllText(update + "/new.txt", "new");

            string oldDir = Environment.CurrentDirectory;
            Environment.CurrentDirectory = update;
            try
            {
                InstallThread installThread = new InstallThread();
                // With the closing flag set before start, the procedure must stop at the extract
                // stage. No backup is made and RunFolder is untouched.
                installThread.m_bMainFormIsClosing = true;
                installThread.DoInstallProcedureInBackgroundThead();
                Assert.True(TestDrive.WaitFor(() => installThread.m_installProcedureIsCompleteOrFailed, 30));

                Assert.Equal("Extracting files", installThread.m_installProgressStr);
                Assert.False(File.Exists(TestDrive.RunFolder + "/new.txt"));
                Assert.Empty(Directory.GetDirectories(TestDrive.Telremex, "RunFolder_before_*"));
            }
            finally
            {
                Environment.CurrentDirectory = oldDir;
            }
        }
    }
}
