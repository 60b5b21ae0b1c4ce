/*
 * Keeps a static cache of monitor working areas sorted by left edge, and answers screen-count and
 * screen-rectangle queries from it. Every public query first calls RefreshMonitorList, which
 * rereads Screen.AllScreens and sorts again, so results follow monitors added or removed between
 * calls. Two further methods start DisplaySwitch.exe through CProcessHelper, to extend the desktop
 * onto other displays or return it to the internal one.
 */
using System.Windows.Forms;
using System.Drawing;

namespace GarviVo
{
    public class ScreenStuff
    {
        const int MAX_MONITORS = 8;
        static Rectangle[] m_monitorRectArr = null;
        static int m_numMonitors;

        //--------------------------------------------------------------------------------------
        static void RefreshMonitorList() //updates screen RECTANGLEs
        {
            // The array is reallocated only when more screens are present than it can hold. It
            // never shrinks, and slots past m_numMonitors keep stale values.
            if ((m_monitorRectArr == null) || (m_monitorRectArr.Length < Screen.AllScreens.Length))
            {
                // The array holds MAX_MONITORS screens, or more when more are connected.
                m_monitorRectArr = new Rectangle[System.Math.Max(MAX_MONITORS, Screen.AllScreens.Length)];
                for (int i = 0; i < m_monitorRectArr.Length; i++)
                {
                    m_monitorRectArr[i] = new Rectangle();
                }
            }

            m_numMonitors = Screen.AllScreens.Length;

            for (int count = 0; count < m_numMonitors; count++)
            {
                Screen screen = Screen.AllScreens[count];
                // WorkingArea excludes taskbars and docked toolbars, so it can be smaller than the
                // screen's full Bounds.
                m_monitorRectArr[count] = screen.WorkingArea;
            }//end of count loop -count

            SortMonitorRectArray();
        }

        //---------------------------------------------------------------------
        //order the array from left to right. Need this to ensure the main table screen is in front (first)
        static void SortMonitorRectArray()
        {

            // Bubble sort over the first m_numMonitors entries only. A pass with no swap means the
            // order is final and ends the sort early, and monitors with equal Left keep their
            // order.
            for (int jj = 0; jj < m_numMonitors; jj++)
            {
                bool swapped = false;
                for (int ii = 0; ii < m_numMonitors - 1; ii++)
                {
                    if (m_monitorRectArr[ii].Left > m_monitorRectArr[ii + 1].Left)
                    {
                        swapped = true;
                        CCommon.SwapRectangles(ref m_monitorRectArr[ii], ref m_monitorRectArr[ii + 1]);
                    }
                }
                if (!swapped)
                    return;
            }
        }

        //---------------------------------------------------------------------
        public static int GetNumScreens()
        {
            RefreshMonitorList();
            return m_numMonitors;
        }

        //---------------------------------------------------------------------
        public static Rectangle GetMainTableMonitorRect()
        {
            RefreshMonitorList();
            // Index 0 is the leftmost working area after sorting, which need not be the primary
            // screen.
            return m_monitorRectArr[0];
        }

        //---------------------------------------------------------------------
        public static Rectangle GetNthTableMonitorRect(int n)
        {
            RefreshMonitorList();
            // An out-of-range n gives a rectangle whose left and top hold the not-set marker and
            // whose width and height are 0.
            if (n >= 0 && n < m_numMonitors)
            {
                return m_monitorRectArr[n];
            }

            Rectangle rect = new Rectangle();
            CCommon.SetRectangletoNotSet(ref rect);
            return rect;
        }

        //---------------------------------------------------------------------
        public static void AttachAdditionalScreens()
        {
            string path = "DisplaySwitch.exe";
            string arguments = "/extend";
            // The "/extend" switch of the Windows DisplaySwitch tool spreads the desktop across
            // all connected displays, and "/internal" below keeps only the internal display.
            CProcessHelper.StartProcess(path, arguments);
        }

        //---------------------------------------------------------------------
        public static void UnattachAdditionalScreens()
        {
            string path = "DisplaySwitch.exe";
            string arguments = "/internal";
            CProcessHelper.StartProcess(path, arguments);
        }
 
	};//end of ScreenStuff

}//end of namespace
