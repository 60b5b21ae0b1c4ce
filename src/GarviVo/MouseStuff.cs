using System;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Windows.Forms;

namespace GarviVo
{
    public class MouseStuff
    {
        public enum MouseEventDataXButtons : uint
        {
            XBUTTON1 = 0x00000001,
            XBUTTON2 = 0x00000002
        }

        [Flags]
        public enum MouseEventFlags : uint
        {
            LEFTDOWN = 0x00000002,
            LEFTUP = 0x00000004,
            MIDDLEDOWN = 0x00000020,
            MIDDLEUP = 0x00000040,
            MOVE = 0x00000001,
            ABSOLUTE = 0x00008000,
            RIGHTDOWN = 0x00000008,
            RIGHTUP = 0x00000010,
            WHEEL = 0x00000800,
            XDOWN = 0x00000080,
            XUP = 0x00000100
        }

        [DllImport("user32.dll")]
        private static extern void mouse_event(MouseEventFlags dwFlags, uint dx, uint dy, uint dwData, int dwExtraInfo);

        public static void MoveMouse(Point screenCoords)
        { 
            // MOVE | ABSOLUTE: in absolute mode, dx and dy are normalized to 0–65535 across the
            // screen, not pixels. Pass the result of ScreenPointToMouseScreenCoord.
            mouse_event(MouseEventFlags.MOVE | MouseEventFlags.ABSOLUTE, (uint)screenCoords.X , (uint)screenCoords.Y, 0, 0 );
        }

        ///also can call this one with (0,0) etc to move position.
        /// <param name="screenCoords">pixel screen coords, absolute screen position will start at 0 and be clicked</param>
        public static void ClickMouse(Point screenCoords)
        {             
            // One call moves the cursor, then presses and releases the left button.
            mouse_event(MouseEventFlags.LEFTDOWN | MouseEventFlags.LEFTUP | MouseEventFlags.ABSOLUTE | MouseEventFlags.MOVE, (uint)screenCoords.X, (uint)screenCoords.Y, 0, 0);
        }

        /// <summary>
        /// Scales a pixel point to the 0–65535 absolute range of one screen. For example, x = 960
        /// on a 1920-wide screen gives 960 * 65535 / 1920 = 32767 after integer division. Only
        /// Width and Height affect the result. A screenNum outside Screen.AllScreens throws.
        /// </summary>
        public static Point ScreenPointToMouseScreenCoord(Point pt, int screenNum)
        {
            var rectOld = Screen.AllScreens[screenNum].Bounds;

            //attempt to make the code work when total bounds is not [0,0] top left.
            int offsetTop = rectOld.Top;
            Rectangle rect = new Rectangle(rectOld.Left, rectOld.Top - offsetTop, rectOld.Width, rectOld.Height);

            uint x = (uint)(pt.X * 65535 / rect.Width);
            uint y = (uint)(pt.Y * 65535 / rect.Height);

            Point ret = new Point((int)x, (int)y);
            return ret;
        }

    }
}
