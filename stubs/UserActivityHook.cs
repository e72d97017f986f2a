// Stand-in for gma.System.Windows.UserActivityHook, the third-party global keyboard and mouse
// hook: only the members GlobalHotkey calls. It installs a low-level keyboard hook through user32
// (SetWindowsHookEx) and raises KeyUp for each key released anywhere.
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace gma.System.Windows
{
    public class UserActivityHook
    {
        private delegate int HookProc(int nCode, int wParam, IntPtr lParam);

        [DllImport("user32.dll")]
        private static extern IntPtr SetWindowsHookEx(int idHook, HookProc lpfn, IntPtr hMod, int dwThreadId);

        [DllImport("user32.dll")]
        private static extern bool UnhookWindowsHookEx(IntPtr idHook);

        [DllImport("user32.dll")]
        private static extern int CallNextHookEx(IntPtr idHook, int nCode, int wParam, IntPtr lParam);

        private const int WH_KEYBOARD_LL = 13;
        private const int WM_KEYUP = 0x101;
        private const int WM_SYSKEYUP = 0x105;

        public event KeyEventHandler KeyUp;

        private IntPtr keyboardHook = IntPtr.Zero;
        private HookProc keyboardProc;

        public void Start(bool installMouseHook, bool installKeyboardHook)
        {
            if (installKeyboardHook && keyboardHook == IntPtr.Zero)
            {
                keyboardProc = KeyboardHookProc;
                keyboardHook = SetWindowsHookEx(WH_KEYBOARD_LL, keyboardProc, IntPtr.Zero, 0);
            }
        }

        public void Stop()
        {
            if (keyboardHook != IntPtr.Zero)
                UnhookWindowsHookEx(keyboardHook);
            keyboardHook = IntPtr.Zero;
        }

        /// <summary>
        /// lParam points to a KBDLLHOOKSTRUCT, whose first field is the virtual key code.
        /// </summary>
        private int KeyboardHookProc(int nCode, int wParam, IntPtr lParam)
        {
            if (nCode >= 0 && KeyUp != null && (wParam == WM_KEYUP || wParam == WM_SYSKEYUP))
                KeyUp(this, new KeyEventArgs((Keys)Marshal.ReadInt32(lParam)));
            return CallNextHookEx(keyboardHook, nCode, wParam, lParam);
        }
    }
}
