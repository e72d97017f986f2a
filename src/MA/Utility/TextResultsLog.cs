using System;
using System.Windows.Forms;
using MA.Model;
using MA.UI;

namespace MA.Utility
{
    /// <summary>
    /// The result log as text, one line a message, newest last. Closing hides it, so it keeps
    /// collecting and can be shown again.
    /// </summary>
    class TextResultsLog : Form
    {
        private delegate void AppendDelegate(string line);
        private TextBox textBox = new TextBox();

        public TextResultsLog()
        {
            Text = ResourceText.ProgramName;
            ClientSize = new System.Drawing.Size(600, 400);
            textBox.Multiline = true;
            textBox.ReadOnly = true;
            textBox.ScrollBars = ScrollBars.Both;
            textBox.WordWrap = false;
            textBox.Dock = DockStyle.Fill;
            Controls.Add(textBox);
            // Reading Handle creates the window now, so InvokeRequired and BeginInvoke work for
            // log events from other threads before the form is first shown.
            IntPtr handle = Handle;
            // The singleton keeps these handlers, and with them this form, for the life of the
            // program.
            ResultLog.Instance.OnLogPosted += delegate(EventLog log) { Append(log.filename + ": " + log.statusDescriptionString); };
            ResultLog.Instance.OnLogUpdateStatus += delegate(string path, ResultCode resultCode, ErrorLevel errorLevel)
            {
                Append(path + ": " + EventLog.GetResultCodeString(resultCode, errorLevel));
            };
            ResultLog.Instance.OnMessagePosted += delegate(string message) { Append(message); };
            ResultLog.Instance.OnPathMessagePosted += delegate(string path, string message) { Append(path + ": " + message); };
            FormClosing += delegate(object sender, FormClosingEventArgs e)
            {
                // Only a close by the user hides the form; shutdown and other reasons close it.
                if (e.CloseReason == CloseReason.UserClosing)
                {
                    e.Cancel = true;
                    Hide();
                }
            };
        }

        private void Append(string line)
        {
            if (InvokeRequired)
            {
                // BeginInvoke does not wait, so a logging thread is never blocked on the UI
                // thread.
                BeginInvoke(new AppendDelegate(Append), line);
                return;
            }
            textBox.AppendText(DateTime.Now.ToLongTimeString() + " " + line + Environment.NewLine);
        }
    }
}
