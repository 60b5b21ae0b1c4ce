using System;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Windows.Forms;


namespace GarviVo
{
    /// <summary>
    /// P/Invoke declarations for user32 window, hook and input calls.
    /// </summary>
    public class NativeWin32
    {
        // Import SetWindowLong function.
        [DllImport("user32.dll")]
        public static extern int SetWindowLong(IntPtr hWnd, int nIndex, IntPtr dwNewLong);

        // Import GetWindowLong function.
        [DllImport("user32.dll", SetLastError = true)]
        public static extern uint GetWindowLong(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll")]
        public static extern IntPtr SetWindowsHookEx( int code, HookProc func, IntPtr hInstance, int threadID);

        [DllImport("user32.dll")]
        public static extern bool UnhookWindowsHookEx(IntPtr hhk);

        [DllImport("user32.dll")]
        public static extern int CallNextHookEx(IntPtr hhk, int nCode, IntPtr wParam, IntPtr lParam);

        [DllImport("user32.dll", EntryPoint = "keybd_event")]
        public static extern bool Keybd_Event(int dwKey, byte bScan, int dwFlags, int dwExtraInfo);

        [DllImport("User32.DLL")]
        public static extern uint SendInput(uint nInputs, InputKeys[] inputs, int cbSize);

        [DllImport("user32.dll")]
        public static extern uint SendInput(uint nInputs, ref INPUT pInputs, int cbSize);

        /// <summary>
        /// INPUT_KEYBOARD is the input type for SendInput. The KEYEVENTF flags mark extended keys
        /// and key release.
        /// </summary>
        public const uint INPUT_KEYBOARD    = 1;
        public const uint KEYEVENTF_EXTENDEDKEY = 0x0001;
        public const uint KEYEVENTF_KEYUP = 0x0002;
    }
}
