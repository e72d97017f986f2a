using System.Windows.Forms;

namespace MA.UI
{
    /// <summary>
    /// A message with an OK button that does not block the caller.
    /// </summary>
    class MsgOK : Form
    {
        private Label label = new Label();
        private Button buttonOK = new Button();

        /// <summary>
        /// Shown with Show rather than ShowDialog so the caller keeps running; OK closes it.
        /// </summary>
        public MsgOK()
        {
            Text = ResourceText.ProgramName;
            ClientSize = new System.Drawing.Size(320, 100);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            label.SetBounds(12, 12, 296, 48);
            buttonOK.SetBounds(233, 66, 75, 23);
            buttonOK.Text = "OK";
            buttonOK.Click += delegate { Close(); };
            Controls.Add(label);
            Controls.Add(buttonOK);
            // Enter closes the message as OK does.
            AcceptButton = buttonOK;
        }

        public void setMsg(string msg)
        {
            label.Text = msg;
        }
    }
}
