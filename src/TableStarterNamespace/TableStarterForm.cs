using System;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Win32;

namespace TableStarterNamespace
{
    /// <summary>
    /// The TBLstarter window: its buttons and status line drive one TableStarter.
    /// </summary>
    public class TableStarterForm : Form
    {
        /// <summary>
        /// The form owns exactly one TableStarter. The buttons, the status timer and the power
        /// events all act on this instance.
        /// </summary>
        TableStarter m_tableStarter = new TableStarter();
        Label m_statusLabel = new Label();
        Label m_versionLabel = new Label();
        Timer m_statusTimer = new Timer();

        public TableStarterForm()
        {
            Text = "TBLstarter";
            ClientSize = new Size(480, 200);
            AddButton("Table view", 10, (s, e) => m_tableStarter.DoSwitchToTableViewButtonClickAction());
            AddButton("Rotate screen", 160, (s, e) => m_tableStarter.DoRotateScreenButtonClickAction(TableStarter.ROTATEDIRECTION_90degreesFromCurrent));
            AddButton("Keyboard", 310, (s, e) => m_tableStarter.DoShowKeyboardButtonPressAction());
            m_statusLabel.SetBounds(10, 70, 460, 30);
            m_versionLabel.SetBounds(10, 110, 460, 80);
            Controls.Add(m_statusLabel);
            Controls.Add(m_versionLabel);

            // The timer fires four times a second. Each tick rebuilds both labels, so a status
            // message that grows per update gains one step every 250 ms.
            m_statusTimer.Interval = 250;
            m_statusTimer.Tick += StatusTimer_Tick;
            // The worker thread is started in Load, not in the constructor, so it only runs once
            // the window is actually being shown.
            Load += TableStarterForm_Load;
            // Shutdown order matters: unhook the power event, stop the timer, then end the worker.
            FormClosing += TableStarterForm_FormClosing;
            // SystemEvents is static and holds a reference to this handler. It must be removed
            // again in FormClosing, or the closed form stays reachable and keeps receiving
            // wake-ups.
            SystemEvents.PowerModeChanged += SystemEvents_PowerModeChanged;
        }

        void AddButton(string text, int left, EventHandler click)
        {
            Button button = new Button();
            button.Text = text;
            button.SetBounds(left, 10, 140, 45);
            button.Click += click;
            Controls.Add(button);
        }

        void TableStarterForm_Load(object sender, EventArgs e)
        {
            m_tableStarter.StartMainWorkerThread();
            m_statusTimer.Start();
        }

        void TableStarterForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            SystemEvents.PowerModeChanged -= SystemEvents_PowerModeChanged;
            m_statusTimer.Stop();
            m_tableStarter.TerminateMainWorkerThread();
        }

        void SystemEvents_PowerModeChanged(object sender, PowerModeChangedEventArgs e)
        {
            // Only a resume from sleep acts; suspend and other power status changes are ignored.
            if (e.Mode == PowerModes.Resume)
                m_tableStarter.DoStartTableOverlayDueToWakeUpAction();
        }

        void StatusTimer_Tick(object sender, EventArgs e)
        {
            m_tableStarter.UpdateStatusMessages(m_statusLabel);

            int installedVersion = m_tableStarter.GetCurrentInstalledVersionNumber();
            int websiteVersion = m_tableStarter.m_latestWebsiteUpdateVersionNumber;
            string versionText = string.Format("Installed version: {0}\nWebsite version: {1}", installedVersion, websiteVersion);
            // The download line appears only when the website number is strictly higher. An equal
            // number shows just the two version lines.
            if (websiteVersion > installedVersion)
            {
                string fileName = "notset";
                string fullURL = "notset";
                m_tableStarter.GetFileNameAndURLofUpdateDownload(websiteVersion, ref fileName, ref fullURL);
                versionText += string.Format("\nUpdate available: {0}\n{1}", fileName, fullURL);
            }
            m_versionLabel.Text = versionText;
        }
    }
}
