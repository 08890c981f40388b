/*
 * Declares Windows API calls from user32 and kernel32 for showing and foregrounding windows and
 * ending processes, plus a COORD structure of two 16-bit coordinates.
 */
using System;
using System.Runtime.InteropServices;

namespace sekaibrowser
{
    public static class Win32API
    {
        [StructLayout(LayoutKind.Sequential)]
        public struct COORD
        {
            public short X;
            public short Y;
        }

        [DllImport("user32.dll")]
        public static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

        [DllImport("user32.dll")]
        public static extern bool SetForegroundWindow(IntPtr hWnd);

        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern bool TerminateProcess(IntPtr hProcess, uint uExitCode);
    }
}
