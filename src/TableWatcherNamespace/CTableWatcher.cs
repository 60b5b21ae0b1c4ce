using GarviVo;
using System;

namespace TableWatcherNamespace
{
    /// <summary>
    /// Called periodically to keep the table's helper programs running and to restart TelremexApp
    /// after a 30 second gap in its pings.
    /// </summary>
    public class CTableWatcher
    {
        /// <summary>
        /// All timestamps use local time, so a clock change can shorten or lengthen the measured
        /// gaps.
        /// </summary>
        DateTime m_timeOfLastTelremexAppPing   = DateTime.Now;
        DateTime m_timeOfTelremexAppKillProcess    = DateTime.Now;
        DateTime m_timeOfTelremexAppRestartProcess = DateTime.Now;

        public static readonly string m_runFolder                = Environment.GetEnvironmentVariable("SystemDrive") + @"\ProgramData\Telremex\RunFolder\";
        public static readonly string m_triInputEXEfullPath      = m_runFolder + "TriInput.exe";
        public static readonly string m_TBLstarterEXEfullPath    = m_runFolder + "TBLstarter.exe";
        public static readonly string m_winTouchDriverEXEfullPath= m_runFolder + "WinTouchDriver.exe";
        public static readonly string m_telremexEXEfullPath       = m_runFolder + "TelremexApp.exe";

        //if TelremexApp has been running, and then we dont receive a Ping over the network after 30 seconds, we assume it has crashed, and so restart it
        //in stage 1 we wait 10 seconds for it to die before starting up TelremexApp
        const int RESTART_TELREMEXAPP_STATE_notActive = 0;
        const int RESTART_TELREMEXAPP_STATE_waitingForItToDie = 1;
        const int RESTART_TELREMEXAPP_STATE_waitingForItToRestart = 2;

        bool m_bFirstTelremexAppPingReceived = false;
        /// <summary>
        /// Holds one of the RESTART_TELREMEXAPP_STATE values; it starts in notActive.
        /// </summary>
        int m_telremexRestartState = RESTART_TELREMEXAPP_STATE_notActive;

        protected void CheckForSingleAppInstance_andStartIfNecessary(string fullPath)
        {   
            bool bIsRunning = GarviVo.CProcessHelper.IsProcessCurrentlyRunning(fullPath);
            if(bIsRunning == false)
                GarviVo.CProcessHelper.StartProcess(fullPath);
        }

        /// <summary>
        /// Each ping restarts the 30 second window; the first one also arms the restart check.
        /// </summary>
        public void NewTelremexAppPingReceived()
        {
            m_timeOfLastTelremexAppPing = DateTime.Now;

            if(!m_bFirstTelremexAppPingReceived)
            {
                m_bFirstTelremexAppPingReceived = true;
            }
        }

        public void CheckTableProcessesAreRunning()
        {            
           
            CheckForSingleAppInstance_andStartIfNecessary(m_triInputEXEfullPath);
            CheckForSingleAppInstance_andStartIfNecessary(m_TBLstarterEXEfullPath);


            // While a restart is in progress the touch driver is left alone, so it is not started
            // in the gap after TelremexApp dies.
            if(m_telremexRestartState == RESTART_TELREMEXAPP_STATE_notActive)
            {
                //only start the touch driver when neither it nor TelremexApp is running
                bool bWinTouchDriverIsRunning = GarviVo.CProcessHelper.IsProcessCurrentlyRunning(m_winTouchDriverEXEfullPath);
                bool bTelremexAppIsRunning     = GarviVo.CProcessHelper.IsProcessCurrentlyRunning(m_telremexEXEfullPath);
                // A running TelremexApp also blocks starting the driver.
                if(bWinTouchDriverIsRunning == false && bTelremexAppIsRunning == false)
                {
                    GarviVo.CProcessHelper.StartProcess(m_winTouchDriverEXEfullPath);
                }
            }

            RestartTelremexAppIfPingsNotReceived();
        }


        protected void RestartTelremexAppIfPingsNotReceived()
        { 
            // Timespans are built as days, hours, minutes, seconds, so these are 30, 10 and 10
            // seconds.
            TimeSpan no_network_TBLapp_ping_received_allowable_period = new TimeSpan(0, 0, 0, 30);
            TimeSpan max_allowable_period_for_TBLapp_to_die = new TimeSpan(0, 0, 0, 10);
            TimeSpan max_allowable_period_for_TBLapp_to_run = new TimeSpan(0, 0, 0, 10);
            switch(m_telremexRestartState)
            {
                case RESTART_TELREMEXAPP_STATE_notActive :

                //we dont know we have been running until TBLstarter has finished and starts telremexApp
                //so just dont start pinging us until TelremexApp has finished it's boot up procedures.
                    if(m_bFirstTelremexAppPingReceived)
                    {
                        bool bTelremexAppIsRunning = GarviVo.CProcessHelper.IsProcessCurrentlyRunning(m_telremexEXEfullPath);
                        if(bTelremexAppIsRunning)
                        {
                            TimeSpan ts = DateTime.Now - m_timeOfLastTelremexAppPing;
                            // A ping older than 30 seconds is treated as a hang only while the
                            // process still exists.
                            if(ts > no_network_TBLapp_ping_received_allowable_period)
                            {
                                //kill TelremexApp and give it 10 seconds to die, then restart it
                                GarviVo.CProcessHelper.KillProcess("TelremexApp.exe");                
                                m_timeOfTelremexAppKillProcess = DateTime.Now;
                                // Clearing the flag means the next check waits for a fresh ping
                                // before timing again, so the restarted app has time to boot.
                                m_bFirstTelremexAppPingReceived = false;
                                m_telremexRestartState = RESTART_TELREMEXAPP_STATE_waitingForItToDie;
                            }
                        }
                    }
                    break;

                case RESTART_TELREMEXAPP_STATE_waitingForItToDie :
                    {
                        bool bTelremexAppIsRunning = GarviVo.CProcessHelper.IsProcessCurrentlyRunning(m_telremexEXEfullPath);
                        if(bTelremexAppIsRunning)
                        {
                            TimeSpan ts = DateTime.Now - m_timeOfTelremexAppKillProcess;
                            // After 10 seconds the restart is abandoned; with the ping flag
                            // cleared, no new kill happens until a ping arrives.
                            if(ts > max_allowable_period_for_TBLapp_to_die)
                            {
                                //10 seconds of waiting for it to die is over... give up on waiting for it to die
                                m_telremexRestartState = RESTART_TELREMEXAPP_STATE_notActive;
                            }
                        }
                        else
                        {
                            //restart TelremexApp and give it 10 seconds to restart
                            GarviVo.CProcessHelper.StartProcess(m_telremexEXEfullPath);                
                            m_timeOfTelremexAppRestartProcess = DateTime.Now;
                            m_telremexRestartState = RESTART_TELREMEXAPP_STATE_waitingForItToRestart;

                        }
                    }
                    break;
                   
                case RESTART_TELREMEXAPP_STATE_waitingForItToRestart :
                    {
                        bool bTelremexAppIsRunning = GarviVo.CProcessHelper.IsProcessCurrentlyRunning(m_telremexEXEfullPath);
                        if(bTelremexAppIsRunning)
                        {
                            //success... finished
                            m_telremexRestartState = RESTART_TELREMEXAPP_STATE_notActive;
                        }
                        else
                        {
                            TimeSpan ts = DateTime.Now - m_timeOfTelremexAppRestartProcess;
                            // If the app has not appeared within 10 seconds the state resets; the
                            // driver branch in CheckTableProcessesAreRunning can then start the
                            // touch driver.
                            if(ts > max_allowable_period_for_TBLapp_to_run)
                            {
                                //10 seconds over... give up waiting for it to restart
                                m_telremexRestartState = RESTART_TELREMEXAPP_STATE_notActive;
                            }
                        }
                    }
                    break;
            }
        }
    }
}
