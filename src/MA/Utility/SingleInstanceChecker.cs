/*
 * Detects another running copy of the program for the same user through a named auto-reset event,
 * and lets a second copy signal the first. The process that creates the event starts a thread that
 * waits on it forever and, on each signal, brings the UI to the front or, after
 * DisableBringToFront, shows a shutting-down message. A later process finds the event, optionally
 * sets it and gets true. Dispose acts only where the thread was started.
 */
using System;
using MA.Utility;
using System.Windows.Forms;
using System.Threading;
using MA.UI;

namespace MA.Utility
{
    class SingleInstanceChecker : IDisposable
    {
        private EventWaitHandle globalInstanceEvent;
        
        public void Dispose()
        {
            if (waitForOtherProcessesNotifications != null)
            {
                waitForOtherProcessesNotifications.Abort();
                globalInstanceEvent.Close();
            }
        }

        private string GlobalEventName = "BramevioUniqueInstanceDetectingEvent";

        private Thread waitForOtherProcessesNotifications;

        private bool disableBringToFront = false;

        private void WaitForOtherProcessesNotifications()
        {
            while (true)
            {
                // Auto-reset, so each Set wakes this wait once.
                globalInstanceEvent.WaitOne();
                if (!disableBringToFront)
                {
                    BramevioController.Instance.BringProgramUIToFront();
                }
                else
                {
                    MessageBox.Show(ResourceText.WaitForProgramShuttingDown);
                }
            }
        }


        private string GetEventName()
        {
            // Appending the user name gives each user a separate event.
            return GlobalEventName + System.Environment.UserName;
        }

        public void DisableBringToFront()
        {
            disableBringToFront = true;
        }

        public bool CheckOtherInstanceRunning(bool bringToFrontIfRunning)
        {
            globalInstanceEvent = null;

            // it throws Exception of type 'System.Threading.WaitHandleCannotBeOpenedException'
            // if the event does not exist yet
            try
            {
                // Succeeds when another process already holds the event, and the else branch then
                // reports a running copy.
                globalInstanceEvent = EventWaitHandle.OpenExisting(GetEventName());
            }
            catch (WaitHandleCannotBeOpenedException)  
            {
                globalInstanceEvent = null;
            }

			// Autoreset event
            if (globalInstanceEvent == null)
            {
                globalInstanceEvent = new EventWaitHandle(false, EventResetMode.AutoReset, GetEventName());

                waitForOtherProcessesNotifications = new Thread(WaitForOtherProcessesNotifications);
                waitForOtherProcessesNotifications.Start();

                // abbiamo aperto noi l'evento nuovo
                return false;
            }
            else
            {
                if (bringToFrontIfRunning)
                {
                    globalInstanceEvent.Set();
                }
                // ne abbiamo trovato uno già aperto
                return true;
            }
        }
    }
}
