/*
 * Declares a hook callback delegate signature and a five-field keyboard input record.
 */
using System;


namespace GarviVo
{
    public delegate int HookProc(int code, IntPtr wParam, IntPtr lParam);

    public struct KEYBDINPUT
    {
        public ushort wVk;
        public ushort wScan;
        public uint dwFlags;
        public long time;
        public uint dwExtraInfo;
    }
}
