/*
 * A hidden Windows Forms window takes WM_COPYDATA messages from other processes and unpacks each
 * into a tag and a data string through the native WmCpyDta library. It hands both strings to the
 * OnMessageReceived callback. Create must be called so that the window handle exists; no messages
 * can arrive before that.
 */
using System.Windows.Forms;
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace MA.Utility
{
    public class InterprocessMessages : Form
    {
        private const string WmCpyDta = "WmCpyDtav3.dll";
        /// <summary>
        /// Win32 message number of WM_COPYDATA, the only message this window intercepts.
        /// </summary>
        private const int WM_COPYDATA = 0x004A;

        /// <summary>
        /// Called on the window's thread from inside WndProc; while it is null, successfully
        /// unpacked messages are still consumed and then dropped.
        /// </summary>
        public OnMessageReceivedDelegate OnMessageReceived;

        [DllImport(WmCpyDta, CharSet = CharSet.Unicode)]
        static extern int WmCpyDta_MaxTagLen();
        [DllImport(WmCpyDta, CharSet = CharSet.Unicode)]
        static extern int WmCpyDta_MaxDataLen();
        [DllImport(WmCpyDta, CharSet = CharSet.Unicode)]
        static extern bool WmCpyDta_GetMessage_sTagData(int hReceiver, int hSender, int lParam, StringBuilder lpTag, StringBuilder lpData);
        [DllImport(WmCpyDta, CharSet = CharSet.Unicode)]
        static extern void WmCpyDta_SetEncrypt(char c);
        [DllImport(WmCpyDta, CharSet = CharSet.Unicode)]
        static extern int WmCpyDta_BaseDefaultMsgId();
        [DllImport(WmCpyDta, CharSet = CharSet.Unicode)]
        static extern void WmCpyDta_SetMessageId(int iMsgId);

        public delegate void OnMessageReceivedDelegate(string tag, String messsage);

        public InterprocessMessages()
        {
            InitializeComponent();
        }

        protected override void WndProc(ref Message m)
        {
            if (m.Msg == WM_COPYDATA)
            {
                bool bTagData = false;
                // The encryption character and the message id are set again before every read.
                WmCpyDta_SetEncrypt('d');

                //
                // For thru this application we expect to receive the base default message id
                // Set it so that the non-not methods return correct values
                //

                WmCpyDta_SetMessageId(WmCpyDta_BaseDefaultMsgId());

                //
                // Get the length of our buffers as the string buffers are passed by reference and
                // once internal buffer overflow problems occur these need to be set explicitly
                // 

                StringBuilder sTag = new StringBuilder(WmCpyDta_MaxTagLen());
                // Both buffers are sized to the library's reported maximums so that a full tag and
                // full data fit.
                StringBuilder sData = new StringBuilder(WmCpyDta_MaxDataLen());

                // Receiver and sender are passed as 0; only LParam, which points at the copied
                // data, is used.
                bTagData = WmCpyDta_GetMessage_sTagData(0, 0, m.LParam.ToInt32(), sTag, sData);

                if (bTagData)
                {
                    if (OnMessageReceived != null)
                    {
                        OnMessageReceived(sTag.ToString(), sData.ToString());
                    }
                }
                // A successful unpack skips base.WndProc; a failed one falls through to default
                // handling.
                if (bTagData)
                {
                    return;
                }
            }
            base.WndProc(ref m);
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // InterprocessMessages
            // 
            this.ClientSize = new System.Drawing.Size(284, 264);
            this.Name = "InterprocessMessages";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Text = "FLAPBRAMEVIORECEIVER" + System.Environment.UserName;
            this.ResumeLayout(false);

        }
        public void Create()
        {
            this.Visible = false;
            // Reading Handle forces the window to be created if it does not exist yet.
            IntPtr test = this.Handle; // to recreate handle after destruction during Boot process !
        }
    }
}
