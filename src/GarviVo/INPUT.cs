using System.Runtime.InteropServices;

namespace GarviVo
{
    /// <summary>
    /// The Win32 INPUT record for keyboard input, as NativeWin32.SendInput takes it.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct INPUT
    {
        public uint type;
        public KEYBDINPUT ki;
    }

    /// <summary>
    /// One element of the INPUT array that the array form of NativeWin32.SendInput takes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct InputKeys
    {
        public uint type;
        public KEYBDINPUT ki;
    }
}
