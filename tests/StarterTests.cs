using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using GarviVo;
using TableStarterNamespace;
using Xunit;

namespace GarviVo.Tests
{
    public class StarterTests : IDisposable
    {
        static readonly string[] StandIns = { "TelremexApp", "ScreenRotator", "FreeVK" };
        TableStarter m_starter;

        public StarterTests()
        {
            TestDrive.Prepare();
            TestDrive.NewFolder("ProgramData");
            TestDrive.CopyStandIns(TestDrive.RunFolder, StandIns);
            m_starter = new TableStarter();
        }

        public void Dispose()
        {
            TestDrive.KillStandIns(StandIns);
        }

        [Fact]
        public void TableView_ClosesTheKeyboardRotatesBackAndStartsTelremexApp()
        {
            CProcessHelper.StartProcess(TestDrive.RunFolder + "\\FreeVK.exe");
            Assert.True(TestDrive.WaitFor(() => TestDrive.IsRunning("FreeVK"), 5));

            m_starter.DoSwitchToTableViewButtonClickAction();
            // A click only records an action. DoDelayedClickActions carries it out, and the tests
            // call it directly.
            m_starter.DoDelayedClickActions();

            Assert.True(TestDrive.WaitFor(() => !TestDrive.IsRunning("FreeVK"), 5));
            Assert.True(TestDrive.WaitFor(() => TestDrive.IsRunning("TelremexApp"), 5));
            // The keyboard is closed first, then the rotator runs with 0, then the app starts.
            Assert.Equal(new[] { "FreeVK.exe", "ScreenRotator.exe 0", "TelremexApp.exe" }, TestDrive.StandInLog(TestDrive.RunFolder));
        }

        [Fact]
        public void RotateScreen_TurnsOrSetsTheRotationWithAGrowingStatusMessage()
        {
            Label status = new Label();
            m_starter.DoRotateScreenButtonClickAction(TableStarter.ROTATEDIRECTION_90degreesFromCurrent);
            // While the action is pending, each update lengthens the message. It is cleared once
            // the action has run.
            m_starter.UpdateStatusMessages(status);
            m_starter.UpdateStatusMessages(status);
            Assert.Equal("Rotating screen....", status.Text);

            m_starter.DoDelayedClickActions();
            m_starter.UpdateStatusMessages(status);
            Assert.Equal("", status.Text);
            m_starter.DoRotateScreenButtonClickAction(TableStarter.ROTATEDIRECTION_rot1relativeToNow);
            m_starter.DoDelayedClickActions();

            // ROTATEDIRECTION_90degreesFromCurrent starts the rotator without arguments;
            // rot1relativeToNow passes 11.
            Assert.Equal(new[] { "ScreenRotator.exe", "ScreenRotator.exe 11" }, TestDrive.StandInLog(TestDrive.RunFolder));
            Assert.False(TestDrive.IsRunning("ScreenRotator"));
        }

        [Fact]
        public void Keyboard_TogglesOpenThenClosed()
        {
            m_starter.DoShowKeyboardButtonPressAction();
            m_starter.DoDelayedClickActions();
            Assert.True(TestDrive.WaitFor(() => TestDrive.IsRunning("FreeVK"), 5));

            m_starter.DoShowKeyboardButtonPressAction();
            m_starter.DoDelayedClickActions();
            Assert.True(TestDrive.WaitFor(() => !TestDrive.IsRunning("FreeVK"), 5));
        }

        [Fact]
        public void ParamsFile_DecidesTheWakeUpAction()
        {
            // Without params.txt: no restart on wake-up, no debug mode, serial -99, and no delayed
            // action.
            Assert.False(m_starter.ShouldTelremexBeRestartedOnWakeup());
            Assert.False(m_starter.AreInDebugMode());
            Assert.Equal(-99, m_starter.GetSerialNum());
            m_starter.DoStartTableOverlayDueToWakeUpAction();
            Assert.Equal(TableStarter.DELAYEDACTION_none, m_starter.m_delayedAction);

            // params.txt is read on each call, so writing it after construction still takes
            // effect.
            File.WriteAllText(TestDrive.RunFolder + "/params.txt", "Start Table App When Resume From Sleep = 1\r\nDebug = 1\r\nSN = 1234");
            Assert.True(m_starter.ShouldTelremexBeRestartedOnWakeup());
            Assert.True(m_starter.AreInDebugMode());
            Assert.Equal(1234, m_starter.GetSerialNum());
            m_starter.DoStartTableOverlayDueToWakeUpAction();
            Assert.Equal(TableStarter.DELAYEDACTION_startTableOverlay, m_starter.m_delayedAction);
        }

        [Fact]
        public void WorkerThread_ReadsTheVersionFromTheWebsite()
        {
            // Port 0 picks a free port, which is released for HttpListener to bind.
            TcpListener portFinder = new TcpListener(IPAddress.Loopback, 0);
            portFinder.Start();
            int port = ((IPEndPoint)portFinder.LocalEndpoint).Port;
            portFinder.Stop();
            byte[] page = File.ReadAllBytes(TestDrive.StandInFolder + "/../website/updates.html");
            HttpListener website = new HttpListener();
            website.Prefixes.Add("http://127.0.0.1:" + port + "/");
            website.Start();
            // Only one request is answered; any other path gets 404.
            website.BeginGetContext(result =>
            {
                HttpListenerContext context = website.EndGetContext(result);
                context.Response.StatusCode = context.Request.Url.AbsolutePath == "/updates.html" ? 200 : 404;
                context.Response.OutputStream.Write(page, 0, page.Length);
                context.Response.Close();
            }, null);
            string oldURL = TableStarter.websiteRootURL;
            // websiteRootURL is static, so it is restored in finally for the other tests.
            TableStarter.websiteRootURL = "http://127.0.0.1:" + port + "/";
            try
            {
                m_starter.StartMainWorkerThread();
                Assert.True(TestDrive.WaitFor(() => m_starter.m_latestWebsiteUpdateVersionNumber == 40, 10));
                m_starter.TerminateMainWorkerThread();
                Assert.False(m_starter.m_bMainWorkerThreadRunning);

                string fileName = "", fullURL = "";
                m_starter.GetFileNameAndURLofUpdateDownload(40, ref fileName, ref fullURL);
                Assert.Equal("TableInstaller_v40.exe", fileName);
                Assert.Equal(TableStarter.websiteRootURL + "/Updates/TableInstaller_v40.exe", fullURL);
            }
            finally
            {
                TableStarter.websiteRootURL = oldURL;
                website.Close();
            }
        }
    }
}
