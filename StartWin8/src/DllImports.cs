namespace StartWin8
{
    using System;
    using System.Runtime.InteropServices;

    public static class DllImports
    {
        [DllImport("user32.dll")]
        private static extern IntPtr GetForegroundWindow();
        [DllImport("user32.dll")]
        private static extern uint GetWindowThreadProcessId(IntPtr hWnd, IntPtr lpdwProcessId);
        [DllImport("kernel32.dll")]
        private static extern uint GetCurrentThreadId();
        [DllImport("user32.dll")]
        private static extern bool AttachThreadInput(uint idAttach, uint idAttachTo, bool fAttach);
        [DllImport("user32.dll")]
        private static extern bool SetForegroundWindow(IntPtr hWnd);

        /// <summary>
        /// Brings the window to the foreground, sharing the input of the thread that holds it now,
        /// since Windows refuses the foreground to a process that does not have it.
        /// </summary>
        public static bool ActivateWindow(IntPtr hwnd)
        {
            uint foreground = GetWindowThreadProcessId(GetForegroundWindow(), IntPtr.Zero);
            uint current = GetCurrentThreadId();
            bool attached = foreground != current && AttachThreadInput(current, foreground, true);
            bool ret = SetForegroundWindow(hwnd);
            if (attached)
            {
                AttachThreadInput(current, foreground, false);
            }
            return ret;
        }
    }
}
