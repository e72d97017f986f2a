/*
 * Registers a configured global shortcut and raises HotkeySelected when it is used. Depending on
 * configuration it registers Ctrl plus a letter through HotKeyHandler, or installs a keyboard hook
 * that fires when the same Ctrl key is released twice within 300 ms. Setup calls Close first, so
 * calling it again replaces the earlier registration.
 */
using System;

using System.Windows.Forms;

namespace MA.UI
{
    class GlobalHotkey
    {
        private HotKeyHandler HotKey;

        private gma.System.Windows.UserActivityHook hook = null;

        public delegate void VoidDelegate();
        public VoidDelegate HotkeySelected;

        /// <summary>
        /// Time of the last Ctrl release; any other key resets it to MinValue, so Ctrl, another
        /// key, Ctrl does not fire.
        /// </summary>
        private DateTime lastCtrlPressed = DateTime.MinValue;
        private bool lastLeft = false;

        private void HotKey_HotKeyPressed(object sender, HotKeyPressedEventArgs e)
        {
            if (HotkeySelected != null)
                HotkeySelected();
        }

        public void Close()
        {
            if (HotKey != null)
                HotKey.Unregister();
            if (hook != null)
                hook.Stop();
        }

        public string GetHotkeyString()
        {
            if (MA.Configuration.Instance.HotkeyDoubleModifier)
                return "Ctrl+Ctrl";
            return "Ctrl+" + MA.Configuration.Instance.HotkeyLetter;
        }

        public void Setup()
        {
            string c = MA.Configuration.Instance.HotkeyLetter;
            Close();
            // The letter must be exactly one character; anything else falls back to "Q".
            if ((c.Length == 0) || (c.Length > 1))
            {
                c = "Q";
            }

            if (MA.Configuration.Instance.HotkeyDoubleModifier)
            {
                hook = new gma.System.Windows.UserActivityHook();
                hook.KeyUp += new KeyEventHandler(hook_Key);                
                hook.Start(false, true);
            }
            else
            {
                HotKey = new HotKeyHandler();
                System.Windows.Forms.Keys k = System.Windows.Forms.Keys.Q;
                // Matches the upper-cased letter against Keys names: "w" gives Keys.W, while "5"
                // matches nothing (the name is D5) and stays Q.
                for (int a = 0; a < 0x87; a++)
                {
                    if (c.ToUpper().Equals(((System.Windows.Forms.Keys)a).ToString()))
                    {
                        k = (System.Windows.Forms.Keys)a;
                    }
                }
                HotKey.Register(k, HotKeyHandler.Modifiers.MOD_CONTROL);
                HotKey.HotKeyPressed += new HotKeyHandler.HotKeyPressedEventHandler(HotKey_HotKeyPressed);
            }
        }

        private void hook_Key(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.RControlKey || e.KeyCode == Keys.LControlKey)
            {
                bool left = e.KeyCode == Keys.LControlKey;
                // Both releases must be on the same side: left then left 200 ms apart fires, left
                // then right does not.
                if (lastLeft == left)
                {
                    TimeSpan ts = new TimeSpan(DateTime.Now.Ticks - lastCtrlPressed.Ticks);
                    if (ts.TotalMilliseconds < 300)
                    {
                        HotkeySelected();
                    }                    
                }
                lastCtrlPressed = DateTime.Now;
                lastLeft = left;                
            }
            else
                lastCtrlPressed = DateTime.MinValue;
        }
    }
}
