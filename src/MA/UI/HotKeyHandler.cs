using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace MA.UI
{
    public class HotKeyPressedEventArgs : EventArgs
    {
    }

    /// <summary>
    /// Registers one system-wide hotkey with user32 on a hidden window of its own, and raises
    /// HotKeyPressed when that window gets WM_HOTKEY.
    /// </summary>
    class HotKeyHandler : Form
    {
        [DllImport("user32.dll")]
        static extern bool RegisterHotKey(IntPtr hWnd, int id, uint fsModifiers, uint vk);

        [DllImport("user32.dll")]
        static extern bool UnregisterHotKey(IntPtr hWnd, int id);

        private const int WM_HOTKEY = 0x0312;
        /// <summary>
        /// The only id this window uses, so Unregister removes whatever Register set.
        /// </summary>
        private const int HotKeyId = 1;

        [Flags]
        public enum Modifiers : uint
        {
            MOD_ALT = 0x1,
            MOD_CONTROL = 0x2,
            MOD_SHIFT = 0x4,
            MOD_WIN = 0x8
        }

        public delegate void HotKeyPressedEventHandler(object sender, HotKeyPressedEventArgs e);
        public event HotKeyPressedEventHandler HotKeyPressed;

        public HotKeyHandler()
        {
            ShowInTaskbar = false;
            // Reading Handle creates the window now, so Register has a handle without the form
            // ever being shown.
            IntPtr handle = Handle;
        }

        public void Register(Keys key, Modifiers modifiers)
        {
            RegisterHotKey(Handle, HotKeyId, (uint)modifiers, (uint)key);
        }

        public void Unregister()
        {
            UnregisterHotKey(Handle, HotKeyId);
            // Also disposes the form, so this handler cannot be registered again afterwards.
            Dispose();
        }

        protected override void WndProc(ref Message m)
        {
            if (m.Msg == WM_HOTKEY)
            {
                if (HotKeyPressed != null)
                    HotKeyPressed(this, new HotKeyPressedEventArgs());
                // WM_HOTKEY is consumed here and not passed to the base.
                return;
            }
            base.WndProc(ref m);
        }
    }
}
