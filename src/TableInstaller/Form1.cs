using System;
using System.Drawing;
using System.Windows.Forms;

namespace TableInstaller
{
    /// <summary>
    /// Runs one InstallThread when shown and shows its progress until it completes or fails.
    /// </summary>
    public class Form1 : Form
    {
        InstallThread m_installThread = new InstallThread();
        Label m_progressLabel = new Label();
        Timer m_progressTimer = new Timer();

        public Form1()
        {
            Text = "Table Installer";
            ClientSize = new Size(360, 100);
            m_progressLabel.Dock = DockStyle.Fill;
            m_progressLabel.TextAlign = ContentAlignment.MiddleCenter;
            Controls.Add(m_progressLabel);

            m_progressTimer.Interval = 100;
            m_progressTimer.Tick += ProgressTimer_Tick;
            Shown += Form1_Shown;
            FormClosing += Form1_FormClosing;
        }

        void Form1_Shown(object sender, EventArgs e)
        {
            // The install starts only once the window is on screen, and the timer starts after it.
            m_installThread.DoInstallProcedureInBackgroundThead();
            m_progressTimer.Start();
        }

        void ProgressTimer_Tick(object sender, EventArgs e)
        {
            // This is read every 100 ms on the UI thread, so the label is only changed from there.
            m_progressLabel.Text = m_installThread.m_installProgressStr;
            if (m_installThread.m_installProcedureIsCompleteOrFailed)
                Close();
        }

        void Form1_FormClosing(object sender, FormClosingEventArgs e)
        {
            // This is set on every close, including the one made by the timer after the install
            // completes or fails.
            m_installThread.m_bMainFormIsClosing = true;
        }
    }
}
