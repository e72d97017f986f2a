using System.Windows.Forms;

namespace MA.UI
{
    /// <summary>
    /// A window of the main window: made on first use, owned by ParentForm, hidden instead of
    /// closed, so it can be shown again.
    /// </summary>
    class Subwindow<T> where T : Form, new()
    {
        public Form ParentForm;
        private T subForm;

        public T SubForm
        {
            get
            {
                if (subForm == null)
                {
                    subForm = new T();
                    subForm.Owner = ParentForm;
                    subForm.FormClosing += delegate(object sender, FormClosingEventArgs e)
                    {
                        if (e.CloseReason == CloseReason.UserClosing)
                        {
                            e.Cancel = true;
                            subForm.Hide();
                        }
                    };
                }
                return subForm;
            }
        }

        public void Show()
        {
            SubForm.Show();
            SubForm.Activate();
        }
    }
}
